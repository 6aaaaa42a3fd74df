/*
 * Drives the example's grid input pages over HTTP as the admin user and checks with direct SQL
 * what reached the ex_goods, ex_maxid and ex_kinds tables. Each test loads a page with Get, then
 * sends grid callbacks through the Browser helper and reads the returned HTML. The callbacks are
 * NEW, UPDATE with field pairs, EDIT|id and DELETE|id. Rows get a GUID-based name or a fixed id,
 * so a test can find its own row.
 */
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    /// <summary>
    /// The example's input pages (SimpleInputPage) driving the grid, over HTTP.
    /// </summary>
    public class InputPageTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own freshly
        /// signed-in session.
        /// </summary>
        private readonly Browser mAdmin = new Browser().SignIn("admin", "admin123");

        /// <summary>
        /// The column name is pasted into the SQL, so pass only a literal column; the result is
        /// null when no row has that name.
        /// </summary>
        private static object Goods(string column, string name)
        {
            return GlobalSqlHelper.ExcuteSQLScalar("select " + column + " from ex_goods where name = @name", new SqlParameter("@name", name));
        }

        [Fact]
        public void InsertTakesTheKeyFromTheCounterRow()
        {
            string name = "i" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The insert must take its id from this counter row and bump it: with maxid 41 the new
            // row gets id 42 and the counter reads 42.
            int maxId = (int)GlobalSqlHelper.ExcuteSQLScalar("select maxid from ex_maxid where xm = 'ex_goods'");
            mAdmin.Get("input.aspx");
            Assert.Contains("name=\"gridView$DXEditor_qty\" value=\"0\"", mAdmin.Grid("NEW"));
            string html = mAdmin.Grid("UPDATE", "name", name, "kind", "2", "price", "3.5", "qty", "7");
            // Kind 2 is shown by its combo text and the price with two decimals, so 3.5 appears as
            // 3.50.
            Assert.Contains("<td>" + name + "</td><td style=\"text-align:center;\">文具</td><td>3.50</td><td>7</td>", html);
            Assert.Equal(maxId + 1, Goods("id", name));
            Assert.Equal(maxId + 1, GlobalSqlHelper.ExcuteSQLScalar("select maxid from ex_maxid where xm = 'ex_goods'"));

            mAdmin.Grid("NEW");
            // A negative quantity is refused: the row is neither rendered nor stored.
            Assert.DoesNotContain(name + "x", mAdmin.Grid("UPDATE", "name", name + "x", "kind", "1", "price", "1", "qty", "-1"));
            Assert.Null(Goods("id", name + "x"));

            mAdmin.Grid("NEW");
            // After an insert with an empty name, editing the row saved above must still work and
            // show the new quantity.
            mAdmin.Grid("UPDATE", "name", "", "kind", "1", "price", "1", "qty", "1");
            mAdmin.Grid("EDIT|" + (maxId + 1));
            Assert.Contains("<td>" + name + "</td><td style=\"text-align:center;\">文具</td><td>3.50</td><td>8</td>", mAdmin.Grid("UPDATE", "name", name, "kind", "2", "price", "3.5", "qty", "8"));
        }

        [Fact]
        public void UpdateSavesTheEditedRowOrShowsTheError()
        {
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GlobalSqlHelper.ExcuteSQLScalar("insert into ex_goods (id, name, kind, price, qty) values (901, @name, 1, 2, 5)", new SqlParameter("@name", name));
            mAdmin.Get("input.aspx");
            Assert.Contains("value=\"" + name + "\"", mAdmin.Grid("EDIT|901"));
            Assert.Contains("<td>" + name + "</td><td style=\"text-align:center;\">食品</td><td>2.50</td><td>6</td>", mAdmin.Grid("UPDATE", "name", name, "kind", "1", "price", "2.5", "qty", "6"));
            Assert.Equal(6, Goods("qty", name));

            mAdmin.Grid("EDIT|901");
            // A negative quantity on update shows the failure message and leaves the stored
            // quantity at 6.
            Assert.Contains("更新失败！", mAdmin.Grid("UPDATE", "name", name, "kind", "1", "price", "2.5", "qty", "-3"));
            Assert.Equal(6, Goods("qty", name));
            GlobalSqlHelper.ExecuteSQL("delete from ex_goods where id = 901");
        }

        [Fact]
        public void DeleteRemovesOnlyRowsTheRuleAllows()
        {
            string name = "d" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GlobalSqlHelper.ExcuteSQLScalar("insert into ex_goods (id, name, qty) values (902, @name, 4)", new SqlParameter("@name", name));
            mAdmin.Get("input.aspx");
            // With stock left the delete is refused and the row stays listed; once its quantity is
            // 0 the same callback removes it.
            Assert.Contains(name, mAdmin.Grid("DELETE|902"));
            Assert.Equal(902, Goods("id", name));

            GlobalSqlHelper.ExecuteSQL("update ex_goods set qty = 0 where id = 902");
            mAdmin.Get("input.aspx");
            Assert.DoesNotContain(name, mAdmin.Grid("DELETE|902"));
            Assert.Null(Goods("id", name));
        }

        [Fact]
        public void FooterRefreshAndSettingsHoldAcrossPostbacks()
        {
            mAdmin.Get("input.aspx");
            string html = mAdmin.Post("PostBackButton", "刷新").Html;
            // The refresh renders two Sum footers and one Count footer, and the in-stock setting
            // must survive the next refresh postback.
            Assert.Equal(2, Regex.Matches(html, "Sum=").Count);
            Assert.Single(Regex.Matches(html, "Count="));
            Assert.Contains("<td>铅笔</td>", html);
            mAdmin.Post("InStockButton", "只看有库存");
            Assert.DoesNotContain("<td>铅笔</td>", mAdmin.Post("PostBackButton", "刷新").Html);

            string name = "k" + Guid.NewGuid().ToString("N").Substring(0, 8);
            mAdmin.Get("kinds.aspx");
            Assert.Single(Regex.Matches(mAdmin.Post().Html, "NEW"));
            Assert.Contains("确实要进行删除？", mAdmin.Html);
            Assert.Contains("class=\"dxgvPopupEditForm\"", mAdmin.Grid("NEW"));
            Assert.Contains("<td>" + name + "</td>", mAdmin.Grid("UPDATE", "name", name));
            Assert.Equal(1, GlobalSqlHelper.ExcuteSQLScalar("select count(*) from ex_kinds where name = @name", new SqlParameter("@name", name)));
        }
    }
}
