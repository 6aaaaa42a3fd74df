/*
 * Exercises uDataSet against the database reached through GlobalSqlHelper. Each test first adds
 * rows to t_goods under a fresh random name, so its counts see only its own rows. It then loads
 * those rows through the constructors and Retrieve, changes, adds and deletes them, saves them
 * with the Update overloads, and checks the stored result with Count. Transactions come from
 * uSQLCA: changes count only after Commit, and a Rollback leaves the rows as they were.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    /// <summary>
    /// uDataSet loading and saving against the SQL Server stand-in.
    /// </summary>
    public class DataSetTests
    {
        /// <summary>
        /// Inserts count rows under a name made of "d" and 12 hex digits, with qty running from 1
        /// to count, and returns that name; for example, count 3 gives qty 1, 2 and 3.
        /// </summary>
        private static string AddGoods(int count)
        {
            string name = "d" + Guid.NewGuid().ToString("N").Substring(0, 12);
            for (int i = 1; i <= count; i++)
            {
                GlobalSqlHelper.ExecuteSQL("insert into t_goods (name, qty) values ('" + name + "', " + i + ")");
            }
            return name;
        }

        /// <summary>
        /// where is pasted into the SQL as it is, so callers must quote their own values.
        /// </summary>
        private static object Count(string where)
        {
            return GlobalSqlHelper.ExcuteSQLScalar("select count(*) from t_goods where " + where);
        }

        [Fact]
        public void ConstructorsAndRetrieveLoadRows()
        {
            string name = AddGoods(2);
            string sql = "select * from t_goods where name = '" + name + "'";
            SqlParameter param = new SqlParameter("@name", name);
            string byParam = "select * from t_goods where name = @name";

            Assert.Equal(2, new uDataSet(sql).Tables[0].Rows.Count);
            Assert.Equal(2, new uDataSet(byParam, param).Tables[0].Rows.Count);
            uDataSet named = new uDataSet(sql, "goods");
            Assert.Equal("goods", named.TheMainTableName);
            Assert.Equal(2, named.Tables["goods"].Rows.Count);
            Assert.Equal(2, new uDataSet(byParam, "goods", new SqlParameter("@name", name)).Tables["goods"].Rows.Count);
            using (uSQLCA ca = new uSQLCA())
            {
                uDataSet onTransaction = new uDataSet(ca.SqlConn, ca.SqlTran, byParam, "goods", new SqlParameter("@name", name));
                Assert.Equal(2, onTransaction.Tables["goods"].Rows.Count);
            }

            // The extra row with qty 9 is added after loading, so only the Retrieve that reruns
            // the stored query sees it, giving 3 rows.
            uDataSet stored = new uDataSet(byParam, "goods", new SqlParameter("@name", name));
            AddGoodsNamed(name);
            Assert.Equal(3, stored.Retrieve());
            Assert.Equal(3, stored.Tables["goods"].Rows.Count);
            // Other SQL refills the same main table, here with no rows, and the table keeps the
            // name goods.
            Assert.Equal(0, stored.Retrieve("select * from t_goods where 1=2"));
            Assert.Equal("goods", stored.Tables[0].TableName);

            uDataSet whole = new uDataSet();
            whole.LoadDateFormTable("t_maxid");
            Assert.Equal("t_maxid", whole.TheMainTableName);
            Assert.Equal("select * from t_maxid", whole.UpdateSql);
        }

        private static void AddGoodsNamed(string name)
        {
            GlobalSqlHelper.ExecuteSQL("insert into t_goods (name, qty) values ('" + name + "', 9)");
        }

        [Fact]
        public void UpdatesInsertChangeAndDeleteRows()
        {
            string name = AddGoods(3);
            // Ordering by qty fixes which row each index means: Rows[0] is qty 1 and Rows[1] is
            // qty 2. After the edits the stored rows are qty 10, 3 and 20.
            string sql = "select * from t_goods where name = '" + name + "' order by qty";

            uDataSet plain = new uDataSet(sql);
            plain.Tables[0].Rows[0]["qty"] = 10;
            plain.Tables[0].Rows[1].Delete();
            DataRow added = plain.Tables[0].NewRow();
            added["name"] = name;
            added["qty"] = 20;
            added["made"] = new DateTime(2026, 12, 14, 8, 30, 0);
            plain.Tables[0].Rows.Add(added);
            Assert.Equal(0, plain.Update());
            Assert.Equal(1, Count("name = '" + name + "' and qty = 10"));
            Assert.Equal(0, Count("name = '" + name + "' and qty = 2"));
            // The datetime is compared as text in the yyyy-MM-dd HH:mm:ss.fff form.
            Assert.Equal(1, Count("name = '" + name + "' and qty = 20 and made = '2026-12-14 08:30:00.000'"));

            uDataSet bySelect = new uDataSet(sql);
            bySelect.Tables[0].Rows[0]["qty"] = 11;
            Assert.Equal(0, bySelect.Update("select * from t_goods"));
            Assert.Equal(1, Count("name = '" + name + "' and qty = 11"));

            using (uSQLCA ca = new uSQLCA())
            {
                // Reloaded by qty, the rows are 10, 11 and 20. The three updates give 12, then 21
                // in place of 11, then 13 in place of 12, so the stored rows are 13, 20 and 21.
                uDataSet inTransaction = new uDataSet(sql);
                inTransaction.Tables[0].Rows[0]["qty"] = 12;
                Assert.Equal(0, inTransaction.Update(ca.SqlTran));
                inTransaction.Tables[0].Rows[1]["qty"] = 21;
                Assert.Equal(0, inTransaction.Update(ca.SqlConn, ca.SqlTran));
                inTransaction.Tables[0].Rows[0]["qty"] = 13;
                Assert.Equal(0, inTransaction.Update("select * from t_goods", ca.SqlConn, ca.SqlTran));
                Assert.Equal(0, inTransaction.ExcuteSQL("update t_goods set active = 1 where name = '" + name + "'", ca.SqlConn, ca.SqlTran));
                ca.Commit();
            }
            Assert.Equal(1, Count("name = '" + name + "' and qty = 13"));
            Assert.Equal(1, Count("name = '" + name + "' and qty = 21"));
            Assert.Equal(3, Count("name = '" + name + "' and active = 1"));

            using (uSQLCA ca = new uSQLCA())
            {
                // The delete is sent inside the transaction, and the Rollback undoes it, so all 3
                // rows remain.
                uDataSet rolledBack = new uDataSet(sql);
                rolledBack.Tables[0].Rows[0].Delete();
                rolledBack.Update(ca.SqlTran);
                ca.Rollback();
            }
            Assert.Equal(3, Count("name = '" + name + "'"));

            using (uSQLCA ca = new uSQLCA())
            {
                // The rows are now 13, 20 and 21, so Rows[0] becomes 30. The explicit command
                // takes @qty and @id from the qty and id columns and doubles the value, storing
                // 60.
                uDataSet explicitCommand = new uDataSet(sql);
                explicitCommand.Tables[0].Rows[0]["qty"] = 30;
                SqlParameter[] parms =
                {
                    new SqlParameter("@qty", SqlDbType.Int, 0, "qty"),
                    new SqlParameter("@id", SqlDbType.Int, 0, "id")
                };
                Assert.Equal(0, explicitCommand.Update(sql, "update t_goods set qty = @qty * 2 where id = @id", parms, ca.SqlConn, ca.SqlTran));
                ca.Commit();
            }
            Assert.Equal(1, Count("name = '" + name + "' and qty = 60"));
        }

        [Fact]
        public void RetrieveAndUpdateKeepToTheMainTableBesideOtherTables()
        {
            string name = AddGoods(2);
            string sql = "select * from t_goods where name = '" + name + "' order by qty";

            uDataSet named = new uDataSet(sql, "goods");
            // The extra table is added after the main table, and Retrieve and Update still work on
            // goods.
            named.Tables.Add(new DataTable("extra"));
            Assert.Equal(2, named.Retrieve());
            named.Tables["goods"].Rows[0]["qty"] = 40;
            Assert.Equal(0, named.Update());
            Assert.Equal(1, Count("name = '" + name + "' and qty = 40"));

            uDataSet unnamed = new uDataSet(sql);
            // Retrieve with SQL refills the main table only, and the extra table stays in the set.
            unnamed.Tables.Add(new DataTable("extra"));
            Assert.Equal(2, unnamed.Retrieve(sql));
            Assert.Equal(2, unnamed.Tables.Count);
            Assert.True(unnamed.Tables.Contains("extra"));
        }
    }
}
