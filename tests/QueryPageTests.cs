/*
 * Drives the example's query page over HTTP as the admin user. It covers the listing with its
 * query-string filter and combo columns, and the cached mode that holds results in the session
 * until a requery. It also covers postbacks from a session with no stored result, the exports
 * chosen by export= and the alert scripts. Assertions match literal HTML, headers and body text.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    /// <summary>
    /// The example's query page (SimpleQueryPage) and its exports, over HTTP.
    /// </summary>
    public class QueryPageTests
    {
        private readonly Browser mAdmin = new Browser().SignIn("admin", "admin123");

        [Fact]
        public void ListsTheRowsOfItsQueryWithCombos()
        {
            // minqty=10 drops a low-stock seeded row; kind and active show their combo texts, the
            // 备注 header is absent and the whole result fits on one page.
            string html = mAdmin.Get("query.aspx?minqty=10").Html;
            Assert.Contains("<td>苹果</td><td style=\"text-align:center;\">食品</td><td>5.50</td><td>100</td><td style=\"text-align:center;\">启用</td>", html);
            Assert.Contains("<td>面包</td>", html);
            Assert.DoesNotContain("<td>铅笔</td>", html);
            Assert.DoesNotContain("备注", html);
            Assert.Matches("<option value=\"2\">\\s*文具\\s*</option>", html);
            Assert.Matches("<option value=\"False\">\\s*停用\\s*</option>", html);
            Assert.Contains("<span id=\"ComboColumns\">kind;active;</span>", html);
            Assert.Contains("当前第1页，共1页", html);
        }

        [Fact]
        public void CacheModeKeepsItsRowsUntilRequery()
        {
            string name = "q" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The first cached load stores the rows, so the row inserted next stays hidden on
            // reload until a requery, which also keeps kind 2 selected; a fresh session queries at
            // once.
            mAdmin.Get("query.aspx?cache=1");
            GlobalSqlHelper.ExcuteSQLScalar("insert into ex_goods (id, name, qty) values (900, @name, 50)", new SqlParameter("@name", name));
            try
            {
                Assert.DoesNotContain(name, mAdmin.Get("query.aspx?cache=1").Html);
                Assert.Contains(name, mAdmin.Post("ReQueryButton", "重新查询", "KindBox", "2").Html);
                Assert.Matches("<option value=\"2\" selected=\"selected\">\\s*文具", mAdmin.Html);
                Assert.Contains(name, new Browser().SignIn("admin", "admin123").Get("query.aspx").Html);
            }
            finally
            {
                GlobalSqlHelper.ExecuteSQL("delete from ex_goods where id = 900");
            }
        }

        [Fact]
        public void PostbackQueriesAgainWhenTheSessionHoldsNoResult()
        {
            foreach (string page in new[] { "query.aspx", "query.aspx?cache=1" })
            {
                // A second session posts the first one's page, so its own session holds no result;
                // both modes must query again rather than fail.
                Browser other = new Browser().SignIn("admin", "admin123");
                other.Address = mAdmin.Get(page).Address;
                other.Html = mAdmin.Html;
                Assert.Contains("<td>苹果</td>", other.Post().Html);
            }
        }

        /// <summary>
        /// Each case gives an export kind, its headers, one row in that format's own text and the
        /// exact ending, checked ordinally so nothing follows the document.
        /// </summary>
        [Theory]
        [InlineData("xls", "application/ms-excel", "attachment; filename=goods.xls", "<td>苹果</td><td>食品</td>", "</html>")]
        [InlineData("global-rtf", "text/enriched", "attachment; filename=goods.rtf", @"\intbl \u-32007?\u26524?\cell", "}")]
        [InlineData("pdf", "application/pdf", "attachment; filename=goods.pdf", "<82F9679C> Tj", "%%EOF\n")]
        [InlineData("global-pdf", "application/pdf", "inline; filename=goods.pdf", "<82F9679C> Tj", "%%EOF\n")]
        public void GridExportsSendTheRowsAndNothingMore(string kind, string type, string disposition, string row, string end)
        {
            mAdmin.Get("query.aspx?export=" + kind);
            Assert.Equal(type, mAdmin.Headers["Content-Type"]);
            Assert.Equal(disposition, mAdmin.Headers["Content-Disposition"]);
            Assert.Contains(row, mAdmin.Html);
            Assert.EndsWith(end, mAdmin.Html, StringComparison.Ordinal);
        }

        [Fact]
        public void DataSetExportsSendTextAndXml()
        {
            // The DataSet exports are GB2312 bytes: tab-separated text with a header line, prices
            // at two decimals and booleans as True, or XML with one element per column.
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            foreach (string kind in new[] { "ds-xls", "page-1" })
            {
                mAdmin.Get("query.aspx?export=" + kind);
                Assert.Equal("attachment;filename=goods.xls", mAdmin.Headers["Content-Disposition"]);
                Assert.StartsWith("id\tname\tkind\tprice\tqty\tactive\n", gb2312.GetString(mAdmin.Body));
                Assert.Contains("\n1\t苹果\t1\t5.50\t100\tTrue\n", gb2312.GetString(mAdmin.Body));
            }
            foreach (string kind in new[] { "ds-xml", "page-2" })
            {
                Assert.Contains("<name>苹果</name>", gb2312.GetString(mAdmin.Get("query.aspx?export=" + kind).Body));
            }
        }

        [Fact]
        public void AlertsGoIntoTheStartupScript()
        {
            mAdmin.Get("query.aspx");
            // Both alerts go into the startup script, the second followed by a redirect to
            // main.aspx.
            Assert.Matches("alert\\(\"共\\d+种商品\"\\);", mAdmin.Post("AlertButton", "提示").Html);
            Assert.Contains("alert(\"返回主页\");location.href=\"main.aspx\";", mAdmin.Post("AlertToUrlButton", "回主页").Html);
        }
    }
}
