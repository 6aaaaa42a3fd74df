/*
 * A DataSet that fills itself from SQL through GlobalSqlHelper and writes its edits back the same
 * way. Each query constructor runs the select, adds the result as a table and keeps the select
 * text in QueryStringOld. It also keeps the parameters, and the main table name when one is given.
 * Retrieve reruns that text to replace the main table. The Update overloads pass the main table,
 * with UpdateSql or a given statement, to GlobalSqlHelper.UpdateByDataSet and return 0 on success
 * and -1 otherwise. ExportToExcel and ExportToXml stream Tables[0] to the browser and end the
 * response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Runtime.Serialization;

namespace Frame.Global
{
    /// <summary>
    /// 数据集类
    /// </summary>
    [Serializable]
    [System.ComponentModel.DesignerCategory("Code")]
    public class uDataSet : System.Data.DataSet
    {
        /// <summary>
        /// 有参数时的Select语句
        /// </summary>
        public string UpdateSql
        {
            // Falls back to the constructor's select text until a non-empty text is assigned. For
            // example, after new uDataSet("select * from A") with no assignment, UpdateSql is that
            // same text.
            get { return (string.IsNullOrEmpty(QueryString) ? QueryStringOld : QueryString); }
            set { QueryString = value; }
        }
        private string QueryString = "";
        /// <summary>
        /// 无参数时的Select语句
        /// </summary>
        public string SelectSql
        {
            get { return QueryStringOld; }
        }
        private string QueryStringOld = "";
        private string _MainTableName = string.Empty;
        /// <summary>
        /// 当前数据集主表的名字
        /// </summary>
        public string TheMainTableName
        {
            get { return _MainTableName; }
        }
        private SqlParameter[] QueryParams;
        /// <summary>
        /// Select语句的参数集合
        /// </summary>
        public SqlParameter[] SqlParams
        {
            get { return QueryParams; }
            set { QueryParams = value; }
        }

        public uDataSet()
        {
        }
        private uDataSet(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            //call基类构造函数。
        }

        public uDataSet(string pStrQueryString)
            : base()
        {
            QueryStringOld = pStrQueryString;
            this.Tables.Add(GlobalSqlHelper.ExecuteSQLToDataTable(pStrQueryString));
        }

        public uDataSet(string pStrQueryString, params SqlParameter[] parms)
            : base()
        {
            QueryStringOld = pStrQueryString;
            QueryParams = parms;
            this.Tables.Add(GlobalSqlHelper.ExecuteSQLToDataTable(pStrQueryString, parms));
        }

        public uDataSet(string pStrQueryString, string pStrTableName)
            : base()
        {
            QueryStringOld = pStrQueryString;
            _MainTableName = pStrTableName;
            this.Tables.Add(GlobalSqlHelper.ExecuteSQLToDataTable(pStrQueryString, pStrTableName));
            // The data set was empty before the Add, so Tables[0] is the table just filled.
            // Renaming it makes Tables[TableName] and TheMainTableName refer to the same table.
            this.Tables[0].TableName = pStrTableName;
        }

        public uDataSet(string pStrQueryString, string pStrTableName, params SqlParameter[] parms)
            : base()
        {
            QueryStringOld = pStrQueryString;
            QueryParams = parms;
            _MainTableName = pStrTableName;
            this.Tables.Add(GlobalSqlHelper.ExecuteSQLToDataTable(pStrQueryString, pStrTableName, parms));
            this.Tables[0].TableName = pStrTableName;
        }

        /// <summary>
        /// Passes the caller's connection and transaction to the helper for the read as well as the
        /// select text and parameters.
        /// </summary>
        public uDataSet(SqlConnection myConnection, SqlTransaction myTransaction,
            string pStrQueryString, string pStrTableName,
            params SqlParameter[] parms)
            : base()
        {
            QueryStringOld = pStrQueryString;
            QueryParams = parms;
            _MainTableName = pStrTableName;
            this.Tables.Add(GlobalSqlHelper.ExecuteSQLToDataTable(myConnection, myTransaction,
                                               pStrQueryString, pStrTableName, parms));
            this.Tables[0].TableName = pStrTableName;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="pStrQueryString"></param>
        /// <returns></returns>
        public int Retrieve(string pStrQueryString)
        {

            // Only the select text is replaced. QueryParams are kept for a later Retrieve(), even
            // though this query runs without them.
            QueryStringOld = pStrQueryString;

            // With several tables only the main one is replaced; without a main table name that is
            // the first table.
            if (Tables.Count > 1)
            {
                // DataTableCollection.Remove by name throws when no such table exists, so with
                // several tables the main table must be present. The new table is appended at the
                // end: with tables A (main) and B, the result is B, A, and Tables[0] becomes B.
                Tables.Remove(string.IsNullOrEmpty(this._MainTableName) ? Tables[0].TableName : this._MainTableName);
            }
            else
            {
                Tables.Clear();
            }
            DataTable dt = GlobalSqlHelper.ExecuteSQLToDataTable(pStrQueryString);
            // With a main table name, the new table takes that name. Either way the returned count
            // is the number of rows just read.
            if (!string.IsNullOrEmpty(this.TheMainTableName))
            {
                dt.TableName = this.TheMainTableName;
                Tables.Add(dt);

                return Tables[this.TheMainTableName].Rows.Count;
            }
            else
            {
                Tables.Add(dt);
                return dt.Rows.Count;
            }
        }
        /// <summary>
        /// Reruns SelectSql with the stored parameters and replaces the main table the same way as
        /// Retrieve(string).
        /// </summary>
        public int Retrieve()
        {
            if (Tables.Count > 1)
            {
                Tables.Remove(string.IsNullOrEmpty(this._MainTableName) ? Tables[0].TableName : this._MainTableName);
            }
            else
            {
                Tables.Clear();
            }
            DataTable dt = GlobalSqlHelper.ExecuteSQLToDataTable(this.SelectSql, QueryParams);
            if (!string.IsNullOrEmpty(this.TheMainTableName))
            {
                dt.TableName = this.TheMainTableName;
                Tables.Add(dt);

                return Tables[this.TheMainTableName].Rows.Count;
            }
            else
            {
                Tables.Add(dt);
                return dt.Rows.Count;
            }
        }
        /// <summary>
        /// 根据表名查询
        /// </summary>
        /// <param name="TableName"></param>
        public void LoadDateFormTable(string TableName)
        {
            // Clearing first leaves no tables, so the Retrieve below takes its Clear branch and
            // the table read becomes the only one, named TableName.
            this.Tables.Clear();
            QueryParams = null;
            _MainTableName = TableName;
            // Both texts are set so that UpdateSql and SelectSql agree for later Update and
            // Retrieve calls.
            this.QueryString = "select * from " + TableName;
            this.QueryStringOld = "select * from " + TableName;
            this.Retrieve();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <returns></returns>
        public int Update()
        {
            // Updates target the main table, or the first table when no main table name is set.
            string strtablename = string.IsNullOrEmpty(TheMainTableName) ? this.Tables[0].TableName : TheMainTableName;

            // UpdateByDataSet reports success as true, which is mapped here to 0; false maps to
            // -1.
            if (GlobalSqlHelper.UpdateByDataSet(UpdateSql, strtablename, this))
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Same as Update(), except that the given statement goes to the helper in place of
        /// UpdateSql.
        /// </summary>
        public int Update(string pUpdateSql)
        {
            string strtablename = string.IsNullOrEmpty(TheMainTableName) ? this.Tables[0].TableName : TheMainTableName;

            if (GlobalSqlHelper.UpdateByDataSet(pUpdateSql, strtablename, this))
            {
                return 0;
            }
            return -1;
        }

        public int Update(SqlTransaction pTr)
        {
            string strtablename = string.IsNullOrEmpty(TheMainTableName) ? this.Tables[0].TableName : TheMainTableName;
            // The connection is taken from the transaction itself, so the write is handed pTr and
            // its own connection.
            bool blnIsUpdate = GlobalSqlHelper.UpdateByDataSet(UpdateSql,
                                strtablename,
                                this, pTr.Connection, pTr);
            return blnIsUpdate ? 0 : -1;
        }

        public int Update(SqlConnection sqlconnect, SqlTransaction pTr)
        {
            string strtablename = string.IsNullOrEmpty(TheMainTableName) ? this.Tables[0].TableName : TheMainTableName;
            if (GlobalSqlHelper.UpdateByDataSet(UpdateSql,
               strtablename,
               this, sqlconnect, pTr))
            {
                return 0;
            }
            return -1;
        }

        public int Update(string pUpdateSql, SqlConnection sqlconnect, SqlTransaction pTr)
        {
            string strtablename = string.IsNullOrEmpty(TheMainTableName) ? this.Tables[0].TableName : TheMainTableName;
            if (GlobalSqlHelper.UpdateByDataSet(pUpdateSql,
               strtablename,
               this, sqlconnect, pTr))
            {
                return 0;
            }
            return -1;
        }

        public int Update(string pSqlSelect, string pSqlUpdate,
            SqlParameter[] pSqlParamerter,
            SqlConnection sqlconnect, SqlTransaction pTr)
        {
            string strtablename = string.IsNullOrEmpty(TheMainTableName) ? this.Tables[0].TableName : TheMainTableName;
            // Passes a separate select text, update text and parameter set to the helper, along
            // with the main table name and the caller's transaction.
            if (GlobalSqlHelper.UpdateByDataSet(pSqlSelect, strtablename, pSqlUpdate, pSqlParamerter,
                            this, sqlconnect, pTr))
            {
                return 0;
            }
            return -1;
        }


        public int ExcuteSQL(string pSqlCmd, SqlConnection sqlconnect, SqlTransaction pTr)
        {
            // Only the transaction is handed to the helper, so the command runs through pTr.
            if (GlobalSqlHelper.ExecuteSQL(pSqlCmd, pTr))
            {
                return 0;
            }
            return -1;
        }


        public void ExportToExcel(System.Web.UI.Page pPage, string FileName)
        {
            // In CreateExcel, "1" selects tab-separated text and "2" selects the data set's XML.
            this.CreateExcel(pPage, "1", FileName);
        }
        public void ExportToXml(System.Web.UI.Page pPage, string FileName)
        {
            this.CreateExcel(pPage, "2", FileName);
        }
        private void CreateExcel(System.Web.UI.Page pPage, string typeid, string FileName)
        {
            System.Web.HttpResponse objResponse = pPage.Response;
            // The body is encoded as GB2312, and the browser is told to download it as FileName.
            objResponse.ContentEncoding = System.Text.Encoding.GetEncoding("GB2312");
            objResponse.AppendHeader("Content-Disposition", "attachment;filename=" + FileName);
            string strRowString = "";
            string strContent = "";
            int iColCount;
            // Exports Tables[0] whatever the main table name is. Select with an empty filter
            // returns all of its rows.
            DataTable objData = this.Tables[0];
            DataRow[] objDataRows = objData.Select("");

            if (typeid == "1")
            {

                // 加入列名
                for (iColCount = 0; iColCount < objData.Columns.Count; iColCount++)
                {
                    // Each header cell is a column caption followed by a tab, except the last,
                    // which ends the line: columns A and B give "A\tB\n".
                    if (iColCount == (objData.Columns.Count - 1))
                    {
                        strRowString += objData.Columns[iColCount].Caption.ToString() + "\n";
                    }
                    else
                    {
                        strRowString += objData.Columns[iColCount].Caption.ToString() + "\t";
                    }

                }
                objResponse.Write(strRowString);

                for (int iLoop = 0; iLoop < objDataRows.Length; iLoop++)
                {
                    for (iColCount = 0; iColCount < objData.Columns.Count; iColCount++)
                    {
                        if (iColCount == (objData.Columns.Count - 1))
                        {
                            strContent += objDataRows[iLoop][iColCount].ToString() + "\n";
                        }
                        else
                        {
                            strContent += objDataRows[iLoop][iColCount].ToString() + "\t";
                        }
                    }

                    // Each row is written as soon as it is built, and strContent is reset so that
                    // the next row starts empty.
                    objResponse.Write(strContent);

                    strContent = "";
                }
            }
            else if (typeid == "2")
            {
                objResponse.Write(GetXml());
            }

            // Any typeid other than "1" or "2" sends only the headers. Response.End stops the
            // request after writing.
            objResponse.End();
        }
    }
}
