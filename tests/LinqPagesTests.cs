/*
 * Exercises the example's LINQ to SQL pages over HTTP as the admin user. These are the supplier
 * grid, the edit pages reached by a handed record, as new or by KeyID, the read-only view and the
 * filtered base-info grid. Each test seeds its own GUID-named supplier through direct SQL, drives
 * the pages with Get, Post and grid callbacks, and reads the outcome back from ex_suppliers.
 * Success and failure show up as alert scripts or messages in the returned HTML, matched
 * literally.
 */
using System;
using System.Data.SqlClient;
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    /// <summary>
    /// The example's LINQ to SQL pages, over HTTP: SimpleEditPage, DetailEditPage (by a handed
    /// record, new, by KeyID), DetailViewPage and FliterBIEditBasePage.
    /// </summary>
    public class LinqPagesTests
    {
        private readonly Browser mAdmin = new Browser().SignIn("admin", "admin123");

        /// <summary>
        /// Inserts with phone '1' and credit 100 and returns the new id, looked up by the unique
        /// name.
        /// </summary>
        private static int AddSupplier(string name, bool active)
        {
            GlobalSqlHelper.ExcuteSQLScalar("insert into ex_suppliers (name, phone, credit, active) values (@name, '1', 100, @active)",
                new SqlParameter("@name", name), new SqlParameter("@active", active));
            return (int)Supplier("id", name);
        }

        /// <summary>
        /// The column is pasted into the SQL, so pass a literal name; null means no such supplier.
        /// </summary>
        private static object Supplier(string column, string name)
        {
            return GlobalSqlHelper.ExcuteSQLScalar("select " + column + " from ex_suppliers where name = @name", new SqlParameter("@name", name));
        }

        private static string NewName()
        {
            return "s" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void EditPageListsItsQueryAndSavesGridChanges()
        {
            string name = NewName();
            int id = AddSupplier(name, false);
            // The default list hides inactive suppliers, but the mincredit list shows this
            // inactive credit-100 row at mincredit=100, so rows at the bound are included; 6000
            // drops a seeded supplier.
            Assert.DoesNotContain(name, mAdmin.Get("suppliers.aspx").Html);
            Assert.Contains(name, mAdmin.Get("suppliers.aspx?mincredit=100").Html);
            Assert.DoesNotContain("华联超市", mAdmin.Get("suppliers.aspx?mincredit=6000").Html);
            Assert.Contains("<td>" + name + "</td>", mAdmin.Get("suppliers.aspx?all=1").Html);

            // EDIT and UPDATE follow the all=1 list loaded above; a negative credit on update
            // shows the failure message and the stored credit stays 150.
            mAdmin.Grid("EDIT|" + id);
            Assert.Contains("<td>" + name + "</td><td>2</td><td>150</td>", mAdmin.Grid("UPDATE", "id", id.ToString(), "name", name, "phone", "2", "credit", "150", "active", "False"));
            Assert.Equal(150m, Supplier("credit", name));
            mAdmin.Grid("EDIT|" + id);
            Assert.Contains("更新失败！", mAdmin.Grid("UPDATE", "id", id.ToString(), "name", name, "phone", "2", "credit", "-1", "active", "False"));
            Assert.Equal(150m, Supplier("credit", name));

            mAdmin.Grid("NEW");
            Assert.Contains("<td>" + name + "n</td>", mAdmin.Grid("UPDATE", "name", name + "n", "phone", "3", "credit", "10", "active", "True"));
            Assert.Equal(10m, Supplier("credit", name + "n"));
            Assert.Contains("<td>" + name + "n</td>", mAdmin.Get("suppliers.aspx?all=1").Html);
            mAdmin.Grid("NEW");
            // A new supplier with a negative credit is not stored.
            mAdmin.Grid("UPDATE", "name", name + "x", "phone", "3", "credit", "-5", "active", "True");
            Assert.Null(Supplier("id", name + "x"));

            // Deleting the inactive supplier removes it, while the delete of the active one leaves
            // its row in place.
            Assert.DoesNotContain("<td>" + name + "</td>", mAdmin.Grid("DELETE|" + id));
            Assert.Null(Supplier("id", name));
            int active = (int)Supplier("id", name + "n");
            mAdmin.Grid("DELETE|" + active);
            Assert.Equal(active, Supplier("id", name + "n"));
        }

        [Fact]
        public void HandedRecordIsEditedAndTheContextBringsTheUserBack()
        {
            string name = NewName();
            int id = AddSupplier(name, true);
            // The list hands the record to supplier_edit.aspx, which shows it with the credit at
            // two decimals; saving alerts and returns to suppliers.aspx.
            mAdmin.Get("suppliers.aspx?edit=" + id);
            Assert.EndsWith("/supplier_edit.aspx", mAdmin.Address.AbsolutePath);
            Assert.Contains("value=\"" + name + "\"", mAdmin.Html);
            Assert.Contains("value=\"100.00\"", mAdmin.Html);
            string html = mAdmin.Post("Edit_name", name + "e", "Edit_phone", "9", "Edit_credit", "321.5", "SubmitBtn", "保存").Html;
            Assert.Contains("alert(\"保存成功！\");location.href=\"suppliers.aspx\";", html);
            Assert.Equal(321.5m, Supplier("credit", name + "e"));
            // Opened with no handed record, the edit page sends the user back to the list.
            Assert.EndsWith("/suppliers.aspx", mAdmin.Get("supplier_edit.aspx").Address.AbsolutePath);

            mAdmin.Get("suppliers.aspx?edit=" + id);
            Assert.Contains("value=\"" + name + "e\"", mAdmin.Html);
            // Id 1 is a seeded supplier, so the handed record follows the query string each time.
            mAdmin.Get("suppliers.aspx?edit=1");
            Assert.Contains("value=\"华联超市\"", mAdmin.Html);

            mAdmin.Get("supplier_new.aspx");
            Assert.Contains("alert(\"新增成功！\")", mAdmin.Post("Edit_name", name + "new", "Edit_phone", "8", "Edit_credit", "12", "Edit_since", "2026-12-01", "SubmitBtn", "保存").Html);
            Assert.Equal(12m, Supplier("credit", name + "new"));
            Assert.Equal(new DateTime(2026, 12, 1), Supplier("since", name + "new"));
        }

        [Fact]
        public void KeyPageAndViewPageWorkOnOneRecord()
        {
            string name = NewName();
            int id = AddSupplier(name, true);
            // With a KeyID the page edits that row and an empty since date is stored as NULL;
            // without one it inserts, and an empty name yields the error alert with the same
            // return address.
            mAdmin.Get("supplier_key.aspx?KeyID=" + id);
            Assert.Contains("value=\"" + name + "\"", mAdmin.Html);
            Assert.Contains("alert(\"修改成功！\");location.href=\"suppliers.aspx?all=1\";",
                mAdmin.Post("Edit_name", name, "Edit_phone", "7", "Edit_credit", "77", "Edit_since", "", "SubmitBtn", "保存").Html);
            Assert.Equal(77m, Supplier("credit", name));
            Assert.Equal(DBNull.Value, Supplier("since", name));

            mAdmin.Get("supplier_key.aspx");
            Assert.Contains("alert(\"新增成功！\")", mAdmin.Post("Edit_name", name + "k", "Edit_phone", "6", "Edit_credit", "66", "SubmitBtn", "保存").Html);
            Assert.Equal(66m, Supplier("credit", name + "k"));
            mAdmin.Get("supplier_key.aspx");
            Assert.Matches("alert\\(\"操作发生错误[^\"\n]*\"\\);location.href=\"suppliers.aspx\\?all=1\";", mAdmin.Post("Edit_name", "", "Edit_phone", "6", "Edit_credit", "66", "SubmitBtn", "保存").Html);

            // The view page renders each field as a span, with the credit again at two decimals.
            string view = mAdmin.Get("supplier_view.aspx?id=" + id).Html;
            Assert.Contains("<span id=\"View_name\">" + name + "</span>", view);
            Assert.Contains("<span id=\"View_credit\">77.00</span>", view);
        }

        [Fact]
        public void BaseInfoPageListsFilteredRowsAndSavesThroughItsSource()
        {
            string name = NewName();
            int id = AddSupplier(name, false);
            // The base page lists only active suppliers and names active as its combo column; a
            // plain postback renders the NEW command once, with its quotes HTML-encoded.
            string html = mAdmin.Get("supplier_base.aspx").Html;
            Assert.DoesNotContain(name, html);
            Assert.Contains("<td>华联超市</td>", html);
            Assert.Contains("<span id=\"ComboColumns\">active;</span>", html);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(mAdmin.Post().Html, "&#39;NEW&#39;"));

            mAdmin.Get("supplier_base.aspx?all=1");
            // The all=1 variant also lists inactive rows, with the active flag shown by its
            // centred combo text.
            Assert.Contains("<td style=\"text-align:center;\">否</td>", mAdmin.Grid("EDIT|" + id).Replace("\n", ""));
            mAdmin.Grid("UPDATE", "name", name, "phone", "5", "credit", "55", "active", "True");
            Assert.Equal(55m, Supplier("credit", name));
            Assert.Contains(name, mAdmin.Get("supplier_base.aspx").Html);
            mAdmin.Grid("NEW");
            mAdmin.Grid("UPDATE", "name", name + "b", "phone", "4", "credit", "44", "active", "True");
            Assert.Equal(44m, Supplier("credit", name + "b"));
            // The row is active after the update above, yet this page's delete removes it, unlike
            // the supplier grid.
            mAdmin.Grid("DELETE|" + id);
            Assert.Null(Supplier("id", name));
        }
    }
}
