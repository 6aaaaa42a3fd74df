/*
 * Static helpers shared by the web pages: SQL text escaping and clause splicing, number and
 * barcode check-digit tests, DES and Base64 string encryption, combo box and grid setup, client
 * alert scripts, audit log rows, grid export to the response, and type lookup by name.
 * InsertSqlCondition relies on f_GetToken to split a query into its clauses, and IsPlu relies on
 * gen_paritybit. GetSysinfo and the table-based combo box loaders read through GlobalSqlHelper.
 * The alert and export helpers write to the current page's response. The grid handler added by
 * AddGridViewEvent raises the static OnGlobalComboxColumnLoad event, so its subscribers serve
 * every grid wired that way.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Reflection;
using DevExpress.Utils;
using DevExpress.Web.Data;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView.Export;

namespace Frame.Global
{
    /// <summary>
    /// global 的摘要说明
    /// </summary>
    public abstract class GlobalFunctions
    {
        [DllImport("encipher.dll", EntryPoint = "encipher")]
        public static extern int encipher(StringBuilder str);
        
        /// <summary>
        /// Trims surrounding whitespace and doubles each single quote so the text can sit inside a
        /// single-quoted SQL literal; for example " it's " becomes "it''s". A null argument throws
        /// NullReferenceException.
        /// </summary>
        public static string SqlPramsTrim(string PramsString)
        {
            string retValue = PramsString.Trim().Replace("'", "''");
            return retValue;
        }

        public static string GetSysinfo(string sysxm)
        {
            // The lookup value goes through SqlPramsTrim before it is placed between the quotes of
            // the literal.
            string sqlstring = "select sm from sm_sysinfo where xm='" + SqlPramsTrim(sysxm) + "'";
            try
            {
                return GlobalSqlHelper.ExcuteSQLScalar(sqlstring).ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public static bool IsNumber(string strNumber)
        {
            // First gate: any character other than a digit, a point or a minus sign fails the
            // whole check.
            Regex notNumberReg = new Regex(@"[^0-9.-]");
            // Matches two points with only digits between and around them, so "1.2.3" is rejected.
            Regex twoPointReg = new Regex(@"[0-9]*[.][0-9]*[.][0-9]*");
            // Same idea for two minus signs, so "-1-2" is rejected.
            Regex twoMinusReg = new Regex(@"[0-9]*[-][0-9]*[-][0-9]*");
            // Decimal shape: a first character that is a minus, a point or a digit, then digits,
            // then optional points, then at least one closing digit; "-12.5" and ".5" fit, "5."
            // does not.
            string neg = @"^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]+$";
            // Integer shape: an optional leading minus followed by digits; a lone "-" also fits
            // this pattern and so passes IsNumber.
            string reallyPoint = @"^([-]|[0-9])[0-9]*$";
            Regex realNumberReg = new Regex("(" + neg + ")|(" + reallyPoint + ")");


            // A number needs no forbidden character, no double point or double minus, and one of
            // the two shapes. An empty string fails the shape test, and null makes IsMatch throw
            // ArgumentNullException.
            return ((!notNumberReg.IsMatch(strNumber)) && (!twoPointReg.IsMatch(strNumber)) && (!twoMinusReg.IsMatch(strNumber)) && realNumberReg.IsMatch(strNumber));
        }

        /*
        ** 名称: getToken 
        ** 功能: 根据分隔符，获得字符窜 
        ** 输入参数: 要检索的字符串 
        ** 输出参数: 检索结果字符串 
               此函数改变了输入参数,将检索结果去掉
        */
        public static string f_GetToken(ref string pStr, string pStrToken)
        {
            // Case-insensitive ordinal search, so "ORDER BY" and "order by" both split. The
            // delimiter itself is dropped from both parts.
            int indexint = pStr.IndexOf(pStrToken, StringComparison.OrdinalIgnoreCase);
            int j = pStrToken.Length;
            int k = pStr.Length;
            // A delimiter found at index 0 counts as absent. Example: pStr "a order by b" with
            // token "order by" gives indexint 2, so the result is "a " and pStr becomes " b".
            if (indexint > 0)
            {
                string Result = pStr.Substring(0, indexint);
                pStr = pStr.Substring(indexint + j, k - indexint - j);
                return Result;
            }
            else
            {
                // With no usable delimiter the whole string is the token and the ref argument is
                // emptied; callers detect a missing keyword by that empty remainder.
                string Result = pStr.ToString();
                pStr = "";
                return Result;
            }
        }

        /*
         ** 名称: getToken 
         ** 功能: 根据分隔符，获得字符窜 
         ** 输入参数: 要检索的字符串 
         ** 输出参数: 检索结果字符串 
                此函数有两个输出参数： 返回值是检索结果，pStrRet 是原字符串
                被处理过的剩余字符串
         */
        public static string f_GetToken(string pStr, string pStrToken, ref string pStrRet)
        {
            // Unlike the ref overload, this IndexOf is case-sensitive and culture-sensitive. Index
            // 0 again counts as not found.
            int i = pStr.IndexOf(pStrToken);
            int j = pStrToken.Length;
            int k = pStr.Length;
            if (i > 0)
            {
                pStrRet = pStr.Substring(i + j, k - i - j);
                return pStr.Substring(0, i);
            }
            else
            {
                pStrRet = "";
                return pStr;
            }
        }

        /// <summary>
        /// 使用内部默认密钥进行加密
        /// </summary>
        /// <param name="sToDES"></param>
        /// <returns></returns>
        public static string EnCodeDES(string sToDES)
        {
            // One fixed text supplies both the key and the IV, so equal plaintexts always give
            // equal ciphertexts. Its ASCII bytes must number exactly eight or the DES Key setter
            // throws.
            string sKey="CHANGEME";
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                byte[] inputByteArray = Encoding.UTF8.GetBytes(sToDES);
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);

                MemoryStream ms = new MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock writes the padded last block; without it the trailing
                    // partial block would never reach ms.
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                // Closing the CryptoStream also closes ms, but MemoryStream.ToArray still works on
                // a closed stream.
                string str = Convert.ToBase64String(ms.ToArray());
                ms.Close();
                return str;
            }
        }

        /// <summary>
        /// 使用用户外部密钥进行加密(保密性低，多次加密格式不变)
        /// </summary>
        /// <param name="sToDES"></param>
        /// <returns></returns>
        public static string EnCodeDES(string pKey, string sToDES)
        {
            // pKey is reused as the IV and must encode to exactly eight ASCII bytes.
            string sKey = pKey;
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                byte[] inputByteArray = Encoding.UTF8.GetBytes(sToDES);
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);

                MemoryStream ms = new MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {

                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                string str = Convert.ToBase64String(ms.ToArray());
                ms.Close();
                return str;

            }
        }

        /// <summary>
        /// 使用内部默认密钥进行解密
        /// </summary>
        /// <param name="sOfDES"></param>
        /// <returns></returns>
        public static string DeCodeDES(string sOfDES)
        {
            string sKey="CHANGEME";
            // Base64 decoding happens before any crypto work, so malformed input throws
            // FormatException here.
            byte[] inputByteArray = Convert.FromBase64String(sOfDES);

            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);
                MemoryStream ms = new MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock checks and strips the padding; a wrong key or altered data
                    // normally fails here with CryptographicException.
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                // UTF-8 mirrors the encoding used by EnCodeDES, so a round trip with the same key
                // returns the original text.
                string str = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                return str;
            }
        }

        /// <summary>
        /// 使用用户外部密钥进行解密
        /// </summary>
        /// <param name="pKey"></param>
        /// <param name="sOfDES"></param>
        /// <returns></returns>
        public static string DeCodeDES(string pKey, string sOfDES)
        {
            string sKey = pKey;
            // Needs the same eight-character key that the matching EnCodeDES call used; it serves
            // as the IV as well.
            byte[] inputByteArray = Convert.FromBase64String(sOfDES);

            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);
                MemoryStream ms = new MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                {

                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                string str = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                return str;

            }
        }

        public static string MD5(string sToMd5)
        {
            // HashPasswordForStoringInConfigFile returns uppercase hexadecimal; lowering it gives
            // the 32-character lowercase form.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(sToMd5, "MD5").ToLower();
        }

        public static string  InsertSqlCondition(string sSqlString, string sCondition)
        {
            // An empty condition returns the query untouched. A null condition is not equal to "",
            // so it is spliced in as an empty pair of parentheses.
            if (sCondition == "")
            {
                return sSqlString;
            }
            string s;
            string s0 = sSqlString;
            // The query is peeled from the end. Each f_GetToken call moves the text before its
            // keyword into s and leaves the text after it in the ref variable, and the next
            // keyword is searched only in that front part. Only the first occurrence of each
            // keyword counts, so a keyword inside a subquery also splits the text.
            s = f_GetToken(ref s0, "order by");
            string s1 = s;
            s = f_GetToken(ref s1, "group by");
            string s2 = s;
            s = f_GetToken(ref s2, "having");
            // 解析出 order by , group by , having
            string s3 = s;
            s = f_GetToken(ref s3, "where");
            // 解析出 where
            // 现在 s=where 之前的语句, s0=order by #, s1=group by #, s2=having #, s3=where #
            if (s3 != "")
            {
                // Both conditions are parenthesised so an OR in either cannot bind across the AND.
                // Example: "select * from t where a=1 order by b" with "c=2" gives "select * from
                // t  where (c=2) and ( a=1 ) order by  b".
                s = s + " where (" + sCondition + ") and (" + s3 + ")";
            }
            else
            {
                s = s + " where (" + sCondition +")";
            }
            if (s1 != "")
            {
                // The remaining clauses are reattached in SQL order, each one only when its text
                // is non-empty.
                s = s + " group by " + s1;
            }
            if (s2 != "")
            {
                s = s + " having " + s2;
            }
            if (s0 != "")
            {
                s = s + " order by " + s0;
            }
            return s;
        }

        public static bool IsPlu(string sPlu)
        {
            // Only codes of 8 or 13 characters are checked, and the last character must equal the
            // check digit computed from the others. A non-digit character makes gen_paritybit
            // throw FormatException, and null throws.
            int intLen=sPlu.Length; 
            //国际或国家统一码8位或者13位
            if (intLen == 8 || intLen == 13)
            {
                string Before = sPlu.Substring(0, intLen - 1);
                string After = sPlu.Substring(intLen - 1, 1);
                if (gen_paritybit(Before) == After)
                    return true;
            }
            return false;
        }

        /* 名称: gen_paritybit 
         * 功能: 计算校验位 
         * as_string: 输入数据
         * 输入参数: as_string 
         * 输出参数: 
         */
        public static string gen_paritybit(string as_string)
        {
            string as_liushui, ls_code;
            int li_j;
            int ltotal = 0;
            //计算条码总长度
            int li_len = as_string.Length;    //首先将检验位置为除外
            //计算奇数之和；
            li_j = li_len - 1;
            // Weights run from the right: the last digit and every second digit before it are
            // summed and tripled, and the others are added once. Example "9638507": 7+5+3+9=24,
            // times 3 is 72, plus 0+8+6 gives 86, so the digit is 10-6=4.
            while (li_j >= 0)
            {
                as_liushui = as_string.Substring(li_j, 1);
                ltotal += Convert.ToInt32(as_liushui);
                li_j -= 2;
            }
            //偶数之和，并乘以3
            ltotal *= 3;

            li_j = li_len - 2;
            while (li_j >= 0)
            {
                as_liushui = as_string.Substring(li_j, 1);
                ltotal += Convert.ToInt32(as_liushui);
                li_j -= 2;
            }

            // When the total is a multiple of ten this yields "10"; taking its last character
            // turns that into "0".
            ls_code = (10 - ltotal % 10).ToString();
            //将计算的校验位截取最后一个赋值返回
            ls_code = ls_code.Substring(ls_code.Length - 1, 1);

            return ls_code;
        }


        public static void InitComboBoxColumn(GridViewColumn Column, string TableName, string TextField, string ValueField)
        {
            // Column must be a combo box column; otherwise the as-cast gives null and adding an
            // item throws NullReferenceException.
            GridViewDataComboBoxColumn combox = Column as GridViewDataComboBoxColumn;

            // Table and field names go straight into the statement text, so they must be valid
            // identifiers. Rows are then read back by the same field names.
            DataTable dt = GlobalSqlHelper.ExecuteSQLToDataTable(string.Format("select {0},{1} from {2}", TextField, ValueField, TableName));

            foreach (DataRow dr in dt.Rows)
            {
                // Items are appended, so calling this twice on the same column lists every row
                // twice.
                combox.PropertiesComboBox.Items.Add(new ListEditItem(dr[TextField].ToString(), dr[ValueField].ToString()));
            }
        }

        public static void InitComboBoxColumn(GridViewColumn Column, string[] TextArray, string[] ValueArray)
        {
            GridViewDataComboBoxColumn combox = Column as GridViewDataComboBoxColumn;
            // Texts and values pair by index; ValueArray must be at least as long as TextArray or
            // indexing throws.
            for (int i = 0; i < TextArray.Length; i++)
            {
                combox.PropertiesComboBox.Items.Add(new ListEditItem(TextArray[i], ValueArray[i]));
            }
        }
        
        public static void InitComboBox(ASPxComboBox combobox, string[] TextArray, string[] ValueArray)
        {
            for (int i = 0; i < TextArray.Length; i++)
            {
                combobox.Items.Add(new ListEditItem(TextArray[i], ValueArray[i]));
            }
        }

        public static void InitComboBox(ASPxComboBox combobox, string TableName, string TextField, string ValueField)
        {
            // Same query shape as the grid-column overload; items are appended to whatever the box
            // already holds.
            DataTable dt = GlobalSqlHelper.ExecuteSQLToDataTable(string.Format("select {0},{1} from {2}",TextField, ValueField, TableName));

            foreach (DataRow dr in dt.Rows)
            {
                combobox.Items.Add(new ListEditItem(dr[TextField].ToString(), dr[ValueField].ToString()));
            }
        }

        public static void AlertToUrl(string Msg,string url)
        {
            // JavaScriptStringEncode escapes quotes, backslashes and line breaks, so neither value
            // can end the string literal early.
            Msg = "alert(\"" + HttpUtility.JavaScriptStringEncode(Msg) + "\");location.href=\"" + HttpUtility.JavaScriptStringEncode(url) + "\";";
            // The current handler must be a Page; from any other handler the cast throws
            // InvalidCastException.
            Page thisPage = (Page)(HttpContext.Current.Handler);
            // The script text also serves as the registration key, so the same message registered
            // twice on one page runs once. The true argument wraps the script in script tags.
            thisPage.ClientScript.RegisterStartupScript(typeof(string), Msg, Msg, true);
        }

        public static void Alert(string Msg)
        {
            Msg = "alert(\"" + HttpUtility.JavaScriptStringEncode(Msg) + "\");";
            Page thisPage = (Page)(HttpContext.Current.Handler);
            thisPage.ClientScript.RegisterStartupScript(typeof(string), Msg, Msg, true);
        }
        

        public static void SetGridView(ASPxGridView TheGridView, bool IsAddCommandCol) 
        {
            // Sets the grid's command and status texts plus fixed defaults: page size 20, no
            // column drag and drop, and delete confirmation on.
            TheGridView.SettingsText.CommandCancel = "取消";
            TheGridView.SettingsText.CommandClearFilter = "清除筛选条件";
            TheGridView.SettingsText.CommandDelete = "删除";
            TheGridView.SettingsText.CommandEdit = "修改";
            TheGridView.SettingsText.CommandNew = "新增";
            TheGridView.SettingsText.CommandSelect = "选择";
            TheGridView.SettingsText.CommandUpdate = "更新";
            TheGridView.SettingsText.ConfirmDelete = "确实要进行删除？";
            TheGridView.SettingsText.EmptyDataRow = "没有可显示的数据";
            TheGridView.SettingsText.EmptyHeaders = "";
            TheGridView.SettingsText.PopupEditFormCaption = "";

            TheGridView.SettingsLoadingPanel.Text = "读取中...";
            // The placeholders are filled with the page index, the page count and the row count.
            TheGridView.SettingsPager.Summary.Text = "当前第{0}页，共{1}页，{2}条记录";

            TheGridView.SettingsBehavior.AllowDragDrop = false;

            TheGridView.Font.Size=FontUnit.Parse("10pt");
            TheGridView.SettingsPager.PageSize = 20;
            TheGridView.SettingsBehavior.ConfirmDelete = true;

            if (IsAddCommandCol)
            {
                // The name check stops repeated calls from adding a second command column.
                if (TheGridView.Columns["inputcmdcol"] == null)
                {
                    GridViewCommandColumn CommandCol = new GridViewCommandColumn();
                    CommandCol.Name = "inputcmdcol";
                    CommandCol.ClearFilterButton.Visible = true;
                    CommandCol.ClearFilterButton.Text = "清除过滤信息";
                    CommandCol.ShowSelectCheckbox = false;
                    CommandCol.EditButton.Visible = true;
                    CommandCol.EditButton.Text = "编辑";
                    CommandCol.DeleteButton.Visible = true;
                    CommandCol.DeleteButton.Text = "删除";
                    CommandCol.NewButton.Visible = true;
                    CommandCol.NewButton.Text = "新增";
                    CommandCol.UpdateButton.Visible = true;
                    CommandCol.UpdateButton.Text = "更新";
                    CommandCol.CancelButton.Visible = true;
                    CommandCol.CancelButton.Text = "取消";
                    CommandCol.CellStyle.Wrap = DefaultBoolean.False;
                    CommandCol.Caption = "操作";

                    TheGridView.Columns.Add(CommandCol);
                }
            }

            // Runs after the command column is added, so its header is centred too; combo box
            // columns also get centred cells.
            foreach (GridViewColumn Col in TheGridView.Columns)
            {
                Col.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
                if (Col is GridViewDataComboBoxColumn)
                {
                    Col.CellStyle.HorizontalAlign = HorizontalAlign.Center;
                }
            }
        }

        public delegate void GlobalComboxColumnEventHandler(GlobalComboxColumnEventArgs e);
        public class GlobalComboxColumnEventArgs
        {
            public GridViewDataComboBoxColumn Column { get; set; }
        }
        /// <summary>
        /// Static, so a handler subscribed once runs for grids on every page and request until it
        /// is removed.
        /// </summary>
        public static event GlobalComboxColumnEventHandler OnGlobalComboxColumnLoad;

        public static void AddGridViewEvent(ASPxGridView  TheGridView)
        {
            // Each time the grid binds, the event is raised once for each combo box column, with
            // that column in the arguments. With no subscribers nothing happens.
            TheGridView.DataBound += delegate(object sender, EventArgs e)
            {
                foreach (GridViewColumn Col in TheGridView.Columns)
                {
                    if (Col is GridViewDataComboBoxColumn)
                    {
                        if (OnGlobalComboxColumnLoad != null)
                        {
                            OnGlobalComboxColumnLoad(new GlobalComboxColumnEventArgs() {Column= Col as GridViewDataComboBoxColumn});
                        }
                    }
                }
            };
            TheGridView.CellEditorInitialize += delegate(object sender, ASPxGridViewEditorEventArgs e)
            { 
            
            };
        }

        public static bool WriteLogData(string User, UserType sUserType, string Module, ActionType sActionType, string ActionDescribe) 
        {
            // The always-false filter returns no rows, only the sm_log schema that the new row is
            // built from.
            using(uDataSet TheSet=new uDataSet("select * from sm_log where 1=2"))
            {
                // logid values are generated locally, so the caller need not supply one.
                TheSet.Tables[0].Columns["logid"].AutoIncrement = true;
                DataRow Row = TheSet.Tables[0].NewRow();
                Row["fsrq"] = DateTime.Now;
                Row["czr"] = User;
                // Customers are stored as "B" and inner users as "A"; any other type is stored as
                // the text 未知用户.
                switch (sUserType)
                {
                    case UserType.Customers:
                        Row["czrsf"] = "B";
                        break;
                    case UserType.InnerUsers:
                        Row["czrsf"] = "A";
                        break;
                    default:
                        Row["czrsf"] = "未知用户";
                        break;
                }
                Row["czmk"] = Module;
                switch (sActionType)
                {
                    case ActionType.Login:
                        Row["czfs"] = "登入";
                        break;
                    case ActionType.Logout:
                        Row["czfs"] = "登出";
                        break;
                    case ActionType.Delete:
                        Row["czfs"] = "删除";
                        break;
                    case ActionType.Update:
                        Row["czfs"] = "更新";
                        break;
                    case ActionType.Insert:
                        Row["czfs"] = "新增";
                        break;
                    case ActionType.Gen:
                        Row["czfs"] = "批量生成";
                        break;
                    default:
                        Row["czfs"] = "未知操作";
                        break;
                }
                Row["sm"] = ActionDescribe;

                TheSet.Tables[0].Rows.Add(Row);
                // Returns true only when Update() returns 0; any other value gives false.
                if (TheSet.Update() == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// GridView控件全部数据导出
        /// </summary>
        /// <param name="saveAs">保存为挡</param>
        /// <param name="page">页面</param>
        /// <param name="agvExporter">ASPxGridViewExporter控件</param>
        /// <param name="sType">导出类型</param>
        /// <param name="sFileName">文件名</param>
        public static void GridViewExport(bool saveAs,System.Web.UI.Page page, ASPxGridViewExporter agvExporter,ExportType sType,string sFileName)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                string fileType="";
                string fileName="";
                // An ExportType with no case here leaves the stream, the content type and the file
                // name empty, so an empty body is sent.
                switch (sType)
                {
                    case ExportType.Excel:
                        fileType = "application/ms-excel";
                        fileName = sFileName + ".xls";
                        agvExporter.WriteXls(stream);
                        break;
                    case ExportType.Rtf:
                        fileType = "text/enriched";
                        fileName = sFileName + ".rtf";
                        agvExporter.WriteRtf(stream);
                        break;
                    case ExportType.Pdf:
                        fileType = "application/pdf";
                        fileName = sFileName + ".pdf";
                        agvExporter.WritePdf(stream);
                        break;
                } 
                byte[] Bytes = stream.ToArray();
                // "attachment" asks the browser to save the file, while "inline" lets it display
                // the file.
                string disposition = saveAs ? "attachment" : "inline";
                page.Response.Clear();
                page.Response.Buffer = false;
                page.Response.AppendHeader("Content-Type", fileType);
                page.Response.AppendHeader("Content-Transfer-Encoding", "binary");
                page.Response.AppendHeader("Content-Disposition", disposition + "; filename=" + fileName);
                page.Response.BinaryWrite(Bytes);
                // Response.End ends the request by throwing ThreadAbortException; the using block
                // still disposes the stream as that exception unwinds.
                page.Response.End();
            }
        }


        /// <summary>
        /// 获取类的Type
        /// </summary>
        /// <param name="p_TypeFullName">类的全名</param>
        /// <returns></returns>
        public static Type GetType(string p_TypeFullName)
        {
            // Type.GetType finds only types in the calling assembly or mscorlib unless the name is
            // assembly-qualified. Loaded assemblies are therefore scanned next, and the first
            // match wins; the result is null when none has the type. Assemblies that are not yet
            // loaded are never searched.
            Type type = Type.GetType(p_TypeFullName);
            if (type != null)
                return type;

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i != assemblies.Length; ++i)
            {
                type = assemblies[i].GetType(p_TypeFullName);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
