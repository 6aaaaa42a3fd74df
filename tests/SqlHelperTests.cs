/*
 * Exercises GlobalSqlHelper against the test database: plain statements, stored procedures, errors
 * and transactions, each checked by reading the effect back with the same helper. Rows are tagged
 * with a GUID-based name, so counts see only this test's rows. The assembly attribute below turns
 * off xUnit's parallel runs for the whole test assembly, so the test classes, which share one
 * database, run one at a time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Frame.Global;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Frame.Tests
{
    /// <summary>
    /// GlobalSqlHelper against the SQL Server stand-in.
    /// </summary>
    public class SqlHelperTests
    {
        private static string NewName()
        {
            return "g" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        [Fact]
        public void StatementsRunAndReadBack()
        {
            string name = NewName();
            // ExecuteSQL returns true when rows were affected and false, not an error, when none
            // were.
            Assert.True(GlobalSqlHelper.ExecuteSQL("insert into t_goods (name, price, qty) values ('" + name + "', 2.5, 3)"));
            Assert.False(GlobalSqlHelper.ExecuteSQL("update t_goods set qty = 0 where name = 'nobody'"));

            // Values come back typed, the price as decimal 2.5 and qty as int 3; the overloads
            // differ only in table name and parameters.
            DataTable plain = GlobalSqlHelper.ExecuteSQLToDataTable("select name, price, qty from t_goods where name = '" + name + "'");
            Assert.Equal(2.5m, plain.Rows[0]["price"]);
            Assert.Equal(3, plain.Rows[0]["qty"]);
            Assert.Equal("goods", GlobalSqlHelper.ExecuteSQLToDataTable("select * from t_goods", "goods").TableName);

            SqlParameter[] byName = { new SqlParameter("@name", name) };
            Assert.Single(GlobalSqlHelper.ExecuteSQLToDataTable("select * from t_goods where name = @name", byName).Rows);
            DataTable named = GlobalSqlHelper.ExecuteSQLToDataTable("select * from t_goods where name = @name", "goods", new SqlParameter("@name", name));
            Assert.Equal("goods", named.TableName);
            Assert.Single(named.Rows);

            DataSet set = GlobalSqlHelper.ExecuteSQLToDataSet("select * from t_goods where name = '" + name + "'");
            Assert.Single(set.Tables[0].Rows);
            Assert.Equal("goods", GlobalSqlHelper.ExecuteSQLToDataSet("select * from t_goods", "goods").Tables[0].TableName);

            // ExcuteSQLScalar returns the first column of the first row, and null rather than
            // DBNull when no row matches.
            Assert.Equal(3, GlobalSqlHelper.ExcuteSQLScalar("select qty from t_goods where name = '" + name + "'"));
            Assert.Equal(1, GlobalSqlHelper.ExcuteSQLScalar("select count(*) from t_goods where name = @name", new SqlParameter("@name", name)));
            Assert.Null(GlobalSqlHelper.ExcuteSQLScalar("select qty from t_goods where name = 'nobody'"));

            // The reader is the caller's to dispose, hence the using blocks; the unique name gives
            // exactly one row.
            using (SqlDataReader reader = GlobalSqlHelper.GetSQLDataReader("select name from t_goods where name = '" + name + "'"))
            {
                Assert.True(reader.Read());
                Assert.Equal(name, reader.GetString(0));
            }
            using (SqlDataReader reader = GlobalSqlHelper.GetSQLDataReader("select qty from t_goods where name = @name", new SqlParameter("@name", name)))
            {
                Assert.True(reader.Read());
                Assert.Equal(3, reader.GetInt32(0));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void ProceduresRunAndReadBack()
        {
            string name = NewName();
            Assert.True(GlobalSqlHelper.ExecuteProc("p_goods_add", new SqlParameter("@name", name), new SqlParameter("@price", 7.25m)));
            // DBNull.Value passes SQL NULL, so the second row has no price.
            GlobalSqlHelper.ExecuteProc("p_goods_add", new SqlParameter("@name", name), new SqlParameter("@price", DBNull.Value));

            DataTable table = GlobalSqlHelper.ExecuteProcToDataTable("p_goods_named", new SqlParameter("@name", name));
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(7.25m, table.Rows[0]["price"]);
            Assert.Equal(DBNull.Value, table.Rows[1]["price"]);
            Assert.Equal("goods", GlobalSqlHelper.ExecuteProcToDataTable("p_goods_named", "goods", new SqlParameter("@name", name)).TableName);
            Assert.Equal(2, GlobalSqlHelper.ExecuteProcToDataSet("p_goods_named", new SqlParameter("@name", name)).Tables[0].Rows.Count);
            Assert.Equal("goods", GlobalSqlHelper.ExecuteProcToDataSet("p_goods_named", "goods", new SqlParameter("@name", name)).Tables[0].TableName);

            // At least the two rows above; other tests may have added more.
            Assert.True((int)GlobalSqlHelper.ExcuteProcScalar("p_goods_count") >= 2);
            using (SqlDataReader reader = GlobalSqlHelper.GetProcDataReader("p_goods_named", new SqlParameter("@name", name)))
            {
                Assert.True(reader.Read());
                Assert.Equal(name, reader["name"]);
            }
        }

        [Fact]
        public void BadStatementsRaiseSqlException()
        {
            // Failures surface as SqlException instead of a false or empty result.
            Assert.Throws<SqlException>(() => GlobalSqlHelper.ExecuteSQL("select * from no_such_table"));
            Assert.Throws<SqlException>(() => GlobalSqlHelper.ExecuteSQLToDataTable("select no_such_column from t_goods"));
            Assert.Throws<SqlException>(() => GlobalSqlHelper.ExecuteProc("p_no_such_procedure"));
        }

        [Fact]
        public void TransactionsCommitRollBackAndSave()
        {
            string name = NewName();
            string count = "select count(*) from t_goods where name = '" + name + "'";

            // BeginTransaction opens its own connection. The connection is kept before Rollback
            // because a finished SqlTransaction no longer exposes it, and Rollback must leave it
            // closed.
            SqlTransaction rolledBack = GlobalSqlHelper.BeginTransaction();
            Assert.True(GlobalSqlHelper.ExecuteSQL("insert into t_goods (name) values ('" + name + "')", rolledBack));
            // Statements and procedures both accept the transaction, so both inserts vanish with
            // the rollback.
            Assert.True(GlobalSqlHelper.ExecuteProc("p_goods_add", rolledBack, new SqlParameter("@name", name), new SqlParameter("@price", 1m)));
            SqlConnection connection = rolledBack.Connection;
            GlobalSqlHelper.Rollback(rolledBack);
            Assert.Equal(ConnectionState.Closed, connection.State);
            Assert.Equal(0, GlobalSqlHelper.ExcuteSQLScalar(count));

            SqlTransaction saved = GlobalSqlHelper.BeginTransaction();
            GlobalSqlHelper.ExecuteSQL("insert into t_goods (name) values ('" + name + "')", saved);
            // Rolling back to the savepoint drops only the second insert, so the commit keeps one
            // row and the count goes from 0 to 1.
            GlobalSqlHelper.SavePoint(saved, "before_second");
            GlobalSqlHelper.ExecuteSQL("insert into t_goods (name) values ('" + name + "')", saved);
            GlobalSqlHelper.Rollback(saved, "before_second");
            connection = saved.Connection;
            GlobalSqlHelper.Commit(saved);
            Assert.Equal(ConnectionState.Closed, connection.State);
            Assert.Equal(1, GlobalSqlHelper.ExcuteSQLScalar(count));

            // On a caller's connection the transaction uses that connection and the using block
            // disposes it; the count reaches 2.
            using (SqlConnection own = GlobalSqlHelper.NewConnection())
            {
                SqlTransaction onOwn = GlobalSqlHelper.BeginTransaction(own);
                GlobalSqlHelper.ExecuteSQL("insert into t_goods (name) values ('" + name + "')", onOwn);
                GlobalSqlHelper.Commit(onOwn);
            }
            Assert.Equal(2, GlobalSqlHelper.ExcuteSQLScalar(count));

            // uSQLCA supplies its own transaction through SqlTran; its Rollback discards the
            // insert and its Commit keeps one, so the count ends at 3.
            using (uSQLCA ca = new uSQLCA())
            {
                GlobalSqlHelper.ExecuteSQL("insert into t_goods (name) values ('" + name + "')", ca.SqlTran);
                ca.Rollback();
            }
            using (uSQLCA ca = new uSQLCA())
            {
                GlobalSqlHelper.ExecuteSQL("insert into t_goods (name) values ('" + name + "')", ca.SqlTran);
                ca.Commit();
            }
            Assert.Equal(3, GlobalSqlHelper.ExcuteSQLScalar(count));
        }
    }
}
