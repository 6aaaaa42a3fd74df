/*
 * Checks the settings helpers against the database: connection settings from the config file,
 * values kept as xm/sm rows in sm_sysinfo, the paths derived from webpath and the trace switch. It
 * also checks the operation log writer and the helpers that fill combo boxes from a table. The
 * settings test saves sm_sysinfo first and restores it in a finally block, because its steps
 * rewrite and delete those rows.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Linq;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    /// <summary>
    /// LINQ to SQL mapping for sm_sysinfo, keyed by xm, used to read a setting through the default
    /// DataContext.
    /// </summary>
    [Table(Name = "sm_sysinfo")]
    public class SysInfo
    {
        [Column(IsPrimaryKey = true)]
        public string xm { get; set; }

        [Column]
        public string sm { get; set; }
    }

    /// <summary>
    /// GlobalRunParms, the settings rows, the operation log and the combo helpers against the
    /// SQL Server stand-in.
    /// </summary>
    public class RunParmsTests
    {
        /// <summary>
        /// Replaces one setting; a null value leaves the key absent, which the webpath check below
        /// relies on.
        /// </summary>
        private static void Setting(string xm, string sm)
        {
            GlobalSqlHelper.ExecuteSQL("delete from sm_sysinfo where xm = '" + xm + "'");
            if (sm != null)
            {
                GlobalSqlHelper.ExecuteSQL("insert into sm_sysinfo (xm, sm) values ('" + xm + "', '" + sm + "')");
            }
        }

        [Fact]
        public void SettingsComeFromConfigAndSysinfo()
        {
            Assert.Contains("127.0.0.1", GlobalRunParms.PubdataConncetionString);
            // The tests' config file has no WebLoginPath; the example's web.config has one.
            Assert.Equal("~\\login.aspx", GlobalRunParms.LoginPagePath);
            // The property hands back an already opened connection, which the using block closes.
            using (SqlConnection connection = GlobalRunParms.PubdataConncetion)
            {
                Assert.Equal(ConnectionState.Open, connection.State);
            }

            // The example's settings rows are put back afterwards.
            DataTable saved = GlobalSqlHelper.ExecuteSQLToDataTable("select xm, sm from sm_sysinfo");
            try
            {
                Setting("systemname", "演示系统");
                Setting("webpath", "/frame/");
                Setting("Enabletrace", "On");
                Assert.Equal("演示系统", GlobalRunParms.SystemName);
                Assert.Equal("演示系统", GlobalFunctions.GetSysinfo("systemname"));
                // Both paths are webpath plus the page name, so /frame/ gives /frame/main.aspx.
                Assert.Equal("/frame/", GlobalRunParms.WebPath);
                Assert.Equal("/frame/main.aspx", GlobalRunParms.MainPagePath);
                Assert.Equal("/frame/error.aspx", GlobalRunParms.ErrorPagePath);
                Assert.True(GlobalRunParms.EnableTrace);

                // Only the exact text On turns tracing on; lower-case on reads as off.
                Setting("Enabletrace", "on");
                Assert.False(GlobalRunParms.EnableTrace);
                Setting("webpath", null);
                // With no webpath row, reading a derived path throws a plain Exception carrying
                // this message.
                Assert.Equal("无法定位网站路径！请联系管理员！", Assert.Throws<Exception>(() => GlobalRunParms.ErrorPagePath).Message);

                using (DataContext context = GlobalRunParms.GetDefaultDataContext())
                {
                    SysInfo row = context.GetTable<SysInfo>().Where(s => s.xm == "systemname").Single();
                    Assert.Equal("演示系统", row.sm);
                }
            }
            finally
            {
                // Restores every saved row with parameters, whatever the asserts above did.
                GlobalSqlHelper.ExecuteSQL("delete from sm_sysinfo");
                foreach (DataRow row in saved.Rows)
                {
                    GlobalSqlHelper.ExcuteSQLScalar("insert into sm_sysinfo (xm, sm) values (@xm, @sm)", new SqlParameter("@xm", row["xm"]), new SqlParameter("@sm", row["sm"]));
                }
            }
        }

        [Fact]
        public void WriteLogDataWritesOneRowWithItsWords()
        {
            string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Each call returns true and adds one row; the user type is stored as A or B and the
            // action as its word, with the module and note as given.
            Assert.True(GlobalFunctions.WriteLogData(user, UserType.InnerUsers, "登录", ActionType.Login, "signed in"));
            Assert.True(GlobalFunctions.WriteLogData(user, UserType.Customers, "商品", ActionType.Delete, "removed"));

            DataTable rows = GlobalSqlHelper.ExecuteSQLToDataTable("select * from sm_log where czr = @czr order by logid", new SqlParameter("@czr", user));
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("A", rows.Rows[0]["czrsf"]);
            Assert.Equal("登入", rows.Rows[0]["czfs"]);
            Assert.Equal("登录", rows.Rows[0]["czmk"]);
            Assert.Equal("signed in", rows.Rows[0]["sm"]);
            // The log time is taken when writing, so it must lie within a minute of now.
            Assert.True(Math.Abs((DateTime.Now - (DateTime)rows.Rows[0]["fsrq"]).TotalMinutes) < 1);
            Assert.Equal("B", rows.Rows[1]["czrsf"]);
            Assert.Equal("删除", rows.Rows[1]["czfs"]);
        }

        [Fact]
        public void ComboHelpersFillItemsFromATable()
        {
            GlobalSqlHelper.ExecuteSQL("delete from t_maxid");
            GlobalSqlHelper.ExecuteSQL("insert into t_maxid (xm, maxid) values ('goods', 41)");
            GlobalSqlHelper.ExecuteSQL("insert into t_maxid (xm, maxid) values ('orders', 7)");

            ASPxComboBox combo = new ASPxComboBox();
            // The third argument names the text column and the fourth the value column; values
            // arrive as strings, so maxid 41 becomes "41".
            GlobalFunctions.InitComboBox(combo, "t_maxid", "xm", "maxid");
            Assert.Equal(new[] { "goods", "orders" }, combo.Items.Select(i => i.Text));
            Assert.Equal(new object[] { "41", "7" }, combo.Items.Select(i => i.Value));

            GridViewDataComboBoxColumn column = new GridViewDataComboBoxColumn();
            // The column helper takes the same argument order, so swapping the names swaps text
            // and value.
            GlobalFunctions.InitComboBoxColumn(column, "t_maxid", "maxid", "xm");
            Assert.Equal(new[] { "41", "7" }, column.PropertiesComboBox.Items.Select(i => i.Text));
            Assert.Equal(new object[] { "goods", "orders" }, column.PropertiesComboBox.Items.Select(i => i.Value));
        }
    }
}
