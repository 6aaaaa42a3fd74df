/*
 * Runs SQL Server commands for the framework. Every public method builds its command through
 * PrepareCommand, which opens the connection if needed and attaches the given parameters. The
 * command then runs as a non-query, a scalar, a DataTable, a DataSet, a reader or a DataSet
 * write-back. Overloads taking a connection string open and dispose their own connection; those
 * given a connection or transaction use the transaction's connection when there is one and never
 * close it. Each method clears the parameters it attached once the command has run, so the same
 * SqlParameter objects can be added to another command, which ADO.NET otherwise refuses.
 */
using System.Data;
using System.Data.SqlClient;

namespace Frame.DataHelper
{
    /// <summary>
    /// 数据库访问帮助类，所有命令都通过System.Data.SqlClient执行
    /// </summary>
    public abstract class CssSQLHelper
    {
        #region 构建命令
        /// <summary>
        /// 建立命令并加入参数，参数为null时不加参数
        /// </summary>
        private static SqlCommand PrepareCommand(SqlConnection conn, SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            // A connection that is already open, such as a transaction's, is used as it is.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SqlCommand cmd = new SqlCommand(cmdText, conn, trans);
            cmd.CommandType = cmdType;
            if (cmdParms != null)
            {
                cmd.Parameters.AddRange(cmdParms);
            }
            return cmd;
        }
        #endregion

        #region ExecuteNonQuery
        /// <summary>
        /// 执行命令，返回影响的行数
        /// </summary>
        public static int CssExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, cmdParms);
                int val = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return val;
            }
        }

        /// <summary>
        /// 在事务中执行命令，返回影响的行数
        /// </summary>
        public static int CssExecuteNonQuery(SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            // Runs on trans.Connection and leaves it open; commit, rollback and closing stay with
            // the caller.
            SqlCommand cmd = PrepareCommand(trans.Connection, trans, cmdType, cmdText, cmdParms);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// 执行命令，返回第一行第一列
        /// </summary>
        public static object CssExecuteScalar(string connectionString, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, cmdParms);
                // ExecuteScalar gives null when no row comes back and DBNull.Value when the first
                // column is a database null.
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
        }
        #endregion

        #region ExecuteQuery
        /// <summary>
        /// 执行查询，返回DataTable
        /// </summary>
        public static DataTable CssExecuteQueryToDataTable(string connectionString, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                return CssExecuteQueryToDataTable(conn, null, cmdType, cmdText, cmdParms);
            }
        }

        /// <summary>
        /// 在已有连接和事务中执行查询，返回DataTable
        /// </summary>
        public static DataTable CssExecuteQueryToDataTable(SqlConnection conn, SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            // A given transaction wins over conn, which is then ignored.
            SqlCommand cmd = PrepareCommand(trans != null ? trans.Connection : conn, trans, cmdType, cmdText, cmdParms);
            DataTable dt = new DataTable();
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                // Fill leaves an already open connection open, so conn stays usable after this
                // call.
                da.Fill(dt);
            }
            cmd.Parameters.Clear();
            return dt;
        }

        /// <summary>
        /// 执行查询，返回DataSet
        /// </summary>
        public static DataSet CssExecuteQueryToDataSet(string connectionString, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, cmdParms);
                DataSet ds = new DataSet();
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    // Each result set of the command becomes its own table in the DataSet.
                    da.Fill(ds);
                }
                cmd.Parameters.Clear();
                return ds;
            }
        }

        /// <summary>
        /// 执行查询，返回打开的SqlDataReader，关闭它时连接随之关闭
        /// </summary>
        public static SqlDataReader CssExecuteReader(string connectionString, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            // Not in a using block: the reader needs the connection open after return, and
            // CloseConnection closes it when the caller closes the reader.
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, cmdParms);
                SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return rdr;
            }
            catch
            {
                // The connection is closed here only on failure; throw keeps the original stack
                // trace.
                conn.Close();
                throw;
            }
        }
        #endregion

        #region UpdateByDataSet
        /// <summary>
        /// 用DataSet中指定表的新增、修改、删除行反向更新数据库
        /// </summary>
        public static bool CssUpdateByDataSet(string connectionString, string selectCmd, string srcTable, DataSet updateDataSet)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                return CssUpdateByDataSet(conn, selectCmd, srcTable, null, null, updateDataSet, null);
            }
        }

        /// <summary>
        /// 在事务中用DataSet反向更新数据库
        /// </summary>
        public static bool CssUpdateByDataSet(SqlConnection conn, string selectCmd, string srcTable, DataSet updateDataSet, SqlTransaction trans)
        {
            return CssUpdateByDataSet(conn, selectCmd, srcTable, null, null, updateDataSet, trans);
        }

        /// <summary>
        /// 在事务中用DataSet反向更新数据库，修改行使用给定的更新命令
        /// </summary>
        public static bool CssUpdateByDataSet(SqlConnection conn, string selectCmd, string srcTable, string updateCmd, SqlParameter[] updateParms, DataSet updateDataSet, SqlTransaction trans)
        {
            SqlConnection useConn = trans != null ? trans.Connection : conn;
            // The select command opens the connection and gives SqlCommandBuilder the table
            // schema; it must return a primary key or unique column for the builder to create
            // update and delete commands.
            using (SqlDataAdapter da = new SqlDataAdapter(PrepareCommand(useConn, trans, CommandType.Text, selectCmd, null)))
            using (SqlCommandBuilder builder = new SqlCommandBuilder(da))
            {
                da.InsertCommand = builder.GetInsertCommand();
                da.DeleteCommand = builder.GetDeleteCommand();
                if (updateCmd != null)
                {
                    // A custom update command uses updateParms as given for every changed row, so
                    // only parameters with a SourceColumn take values from the rows.
                    da.UpdateCommand = PrepareCommand(useConn, trans, CommandType.Text, updateCmd, updateParms);
                }
                else
                {
                    da.UpdateCommand = builder.GetUpdateCommand();
                }
                da.InsertCommand.Transaction = trans;
                da.DeleteCommand.Transaction = trans;
                // Rows of srcTable are applied by RowState: added rows are inserted, modified rows
                // updated and deleted rows removed; a row that affects no database row raises
                // DBConcurrencyException by default.
                da.Update(updateDataSet, srcTable);
                da.UpdateCommand.Parameters.Clear();
                // True whenever Update returns; failures surface as exceptions instead.
                return true;
            }
        }
        #endregion
    }
}
