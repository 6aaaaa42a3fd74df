/*
 * Wraps CssSQLHelper in static methods that supply the connection string from GlobalRunParms, so
 * callers pass only SQL text or a procedure name plus parameters. Calls without a transaction give
 * the helper the connection string, and transactional calls give it the SqlTransaction, or an
 * explicit connection and transaction. BeginTransaction() opens its own connection, which only
 * Commit or Rollback(sqltrans) close; the savepoint methods leave it open, so a transaction must
 * end in one of those two. Write methods reduce the affected-row count to a bool. Query methods
 * return a DataTable, DataSet, scalar or reader, optionally renaming the table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Frame.DataHelper;
namespace Frame.Global
{
    /// <summary>
    /// Holds only static members and is abstract, so it is used through the class name and never
    /// instantiated.
    /// </summary>
    public abstract class GlobalSqlHelper
    {
        #region 构建连接
        /// <summary>
        /// 创建新的连接
        /// </summary>
        /// <returns>新的数据连接</returns>
        public static SqlConnection NewConnection()
        {
            // The connection is returned unopened; the caller opens, closes and disposes it.
            SqlConnection conn = new SqlConnection(GlobalRunParms.PubdataConncetionString);
            return conn;
        }
        #endregion
        #region 事务

        /// <summary>
        /// 开始事务 存在由数据库连接对象开始事务的问题
        /// 暂不打算使用
        /// </summary>
        /// <param name="conn">存在开始事务的数据库连接</param>
        /// <returns>事务对象</returns>
        public static SqlTransaction BeginTransaction(SqlConnection conn)
        {
            // Opening only when the state is not Open lets the caller pass either a fresh or an
            // already open connection. Commit and Rollback(sqltrans) close sqltrans.Connection,
            // which here is the caller's own connection.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            return conn.BeginTransaction();
        }
        /// <summary>
        /// 开始事务
        /// </summary>
        /// <returns>事务对象</returns>
        public static SqlTransaction BeginTransaction()
        {
            // The connection opened here is reachable only through sqltrans.Connection; Commit and
            // Rollback close it when the transaction ends.
            SqlConnection Conn = new SqlConnection(GlobalRunParms.PubdataConncetionString);
            Conn.Open();
            SqlTransaction sqltrans = Conn.BeginTransaction();
            return sqltrans;
        }
        /// <summary>
        /// 提交事务
        /// </summary>
        /// <param name="sqltrans">要提交的事务</param>
        public static void Commit(SqlTransaction sqltrans)
        {
            // The connection is read before Commit because a completed SqlTransaction no longer
            // returns its connection, so afterwards it could not be closed through sqltrans.
            SqlConnection conn = sqltrans.Connection;
            sqltrans.Commit();
            conn.Close();
        }
        /// <summary>
        /// 回滚事务
        /// </summary>
        /// <param name="sqltrans">要回滚的事务</param>
        public static void Rollback(SqlTransaction sqltrans)
        {
            // Same order as Commit: the connection is read first because it is not reachable
            // through the transaction after the rollback.
            SqlConnection conn = sqltrans.Connection;
            sqltrans.Rollback();
            conn.Close();
        }
        /// <summary>
        /// 回滚到保存点
        /// </summary>
        /// <param name="sqltrans">有保存点的事务</param>
        /// <param name="Pointname">保存点名称</param>
        public static void Rollback(SqlTransaction sqltrans, string Pointname)
        {
            // Undoes work back to a savepoint made by SavePoint. The transaction stays active and
            // its connection open, so it still has to end with Commit or Rollback(sqltrans).
            sqltrans.Rollback(Pointname);
        }
        /// <summary>
        /// 给事务添加保存点
        /// </summary>
        /// <param name="sqltrans">被添加保存点的事务</param>
        /// <param name="Pointname">保存点名称</param>
        public static void SavePoint(SqlTransaction sqltrans, string Pointname)
        {
            // Pointname is the name later given to Rollback(sqltrans, Pointname). Work done before
            // this call is kept when rolling back to it.
            sqltrans.Save(Pointname);
        }
        #endregion

        #region 使用sql语句
        /// <summary>
        /// 执行sql命令
        /// </summary>
        /// <param name="sqlstr">sql语句</param>
        public static bool ExecuteSQL(string sqlstr)
        {
            try
            {
                // The helper's result is the affected-row count: 3 updated rows gives true, while
                // an UPDATE whose WHERE matches nothing gives 0 and therefore false. A failing
                // statement throws instead of returning false.
                int rnum = CssSQLHelper.CssExecuteNonQuery(GlobalRunParms.PubdataConncetionString, CommandType.Text, sqlstr, null);
                if (rnum>0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 在事务中执行sql
        /// </summary>
        /// <param name="sqlstr">sql语句</param>
        /// <param name="sqltrans">已有的事务</param>
        public static bool ExecuteSQL(string sqlstr, SqlTransaction sqltrans)
        {
            try
            {
                // Runs on the transaction and its connection, so the change becomes permanent only
                // when the transaction is committed. The bool rule is the same as in the overload
                // above.
                int rnum = CssSQLHelper.CssExecuteNonQuery(sqltrans, CommandType.Text, sqlstr, null);
                if (rnum > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 存储过程
        /// <summary>
        /// 执行proc
        /// </summary>
        /// <param name="Procname">Proc名</param>
        /// <param name="parms">参数</param>
        public static bool ExecuteProc(string Procname, params SqlParameter[] parms)
        {
            try
            {
                // Procname is taken as a procedure name, not as SQL text. If the helper passes
                // through the ADO.NET count, a procedure running with SET NOCOUNT ON reports -1,
                // and this returns false even when it succeeded.
                int rnum = CssSQLHelper.CssExecuteNonQuery(GlobalRunParms.PubdataConncetionString, CommandType.StoredProcedure, Procname, parms);
                if (rnum > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 在事务中执行proc
        /// </summary>
        /// <param name="Procname">Proc名</param>
        /// <param name="sqltrans">事务</param>
        /// <param name="parms">参数</param>
        public static bool ExecuteProc(string Procname, SqlTransaction sqltrans, params SqlParameter[] parms)
        {
            try
            {
                // Transactional form of ExecuteProc: the work joins sqltrans and follows the same
                // true-only-when-rows-changed rule.
                int rnum = CssSQLHelper.CssExecuteNonQuery(sqltrans, CommandType.StoredProcedure, Procname, parms);
                if (rnum > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region ExecuteTotTable

        /// <summary>
        /// 执行sql返回Datatalbe
        /// </summary>
        /// <param name="sqlstr">sql语句</param>
        /// <returns>Datatable</returns>
        public static DataTable ExecuteSQLToDataTable(string sqlstr)
        {
            try
            {
                // Passing null as the parameter array runs the text without parameters, so any
                // values must already be in sqlstr.
                return CssSQLHelper.CssExecuteQueryToDataTable(GlobalRunParms.PubdataConncetionString, CommandType.Text, sqlstr, null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 执行sql返回Datatalbe
        /// </summary>
        /// <param name="sqlstr">sql语句</param>
        /// <param name="TableName">Datatable名</param>
        /// <returns>Datatable</returns>
        public static DataTable ExecuteSQLToDataTable(string sqlstr, string TableName)
        {
            try
            {
                DataTable dt = CssSQLHelper.CssExecuteQueryToDataTable(GlobalRunParms.PubdataConncetionString, CommandType.Text, sqlstr, null);
                // The name is set after the query and does not affect the SQL. The page classes
                // and the DataSet overloads look tables up by this name, as SimpleQueryPage does
                // with SQueryTableName.
                dt.TableName = TableName;
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 执行sql返回Datatalbe
        /// </summary>
        /// <param name="sqlstr">sql语句</param>
        /// <param name="sqlparm">参数</param>
        /// <returns>Datatable</returns>
        public static DataTable ExecuteSQLToDataTable(string sqlstr, params SqlParameter[] sqlparm)
        {
            try
            {
                // Values go in sqlparm and are referenced by name in sqlstr, for example "@id"
                // with new SqlParameter("@id", 5). A call with only two strings binds to the
                // TableName overload above, not to this one.
                return CssSQLHelper.CssExecuteQueryToDataTable(GlobalRunParms.PubdataConncetionString, CommandType.Text, sqlstr, sqlparm);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 执行sql返回Datatalbe
        /// </summary>
        /// <param name="sqlstr">sql语句</param>
        /// <param name="sqlparm">参数</param>
        /// <returns>Datatable</returns>
        public static DataTable ExecuteSQLToDataTable(string sqlstr, string TableName, params SqlParameter[] sqlparm)
        {
            try
            {
                // Combines the named and parameterised forms; the rename again happens only after
                // the rows are loaded.
                DataTable dt = CssSQLHelper.CssExecuteQueryToDataTable(GlobalRunParms.PubdataConncetionString, CommandType.Text,
                    sqlstr, sqlparm);
                dt.TableName = TableName;
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 执行sql返回Datatalbe
        /// </summary>
        /// <param name="myConnection">数据库连接</param>
        /// <param name="myTransaction">事务</param>
        /// <param name="sqlstr">sql语句</param>
        /// <param name="TableName">Datatable名</param>
        /// <param name="sqlparm">参数</param>
        /// <returns>Datatable</returns>
        public static DataTable ExecuteSQLToDataTable(SqlConnection myConnection, SqlTransaction myTransaction,string sqlstr,string TableName,params SqlParameter[] sqlparm)
        {
            try
            {
                // The caller supplies both the connection and the transaction, and the transaction
                // must belong to that connection. A read done this way sees rows written earlier
                // in the same transaction.
                DataTable dt = CssSQLHelper.CssExecuteQueryToDataTable(myConnection,myTransaction ,CommandType.Text,
                    sqlstr, sqlparm);
                dt.TableName = TableName;
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region ExecuteDataSet
        /// <summary>
        /// 执行sql返回DataSet
        /// </summary>
        /// <param name="sqlstr">sql字符串</param>
        /// <returns>dataset</returns>
        public static DataSet ExecuteSQLToDataSet(string sqlstr)
        {
            try
            {
                DataSet Dataset = new DataSet();
                // The helper's DataSet is merged into a new DataSet rather than returned directly,
                // unlike ExecuteProcToDataSet, which returns the helper's set as is.
                Dataset.Merge(CssSQLHelper.CssExecuteQueryToDataSet(GlobalRunParms.PubdataConncetionString, CommandType.Text, sqlstr, null));
                return Dataset;
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 执行sql返回DataSet
        /// </summary>
        /// <param name="sqlstr">sql字符串</param>
        /// <param name="TableName">Dataset中DataTable的名称</param>
        /// <returns>dataset</returns>
        public static DataSet ExecuteSQLToDataSet(string sqlstr,string TableName)
        {
            try
            {
                // The text is read through the DataTable helper, so the resulting set holds that
                // single table under the name TableName.
                DataTable dt = CssSQLHelper.CssExecuteQueryToDataTable(GlobalRunParms.PubdataConncetionString, CommandType.Text, sqlstr, null);
                dt.TableName = TableName;
                DataSet Dataset = new DataSet();
                Dataset.Merge(dt);
                return Dataset;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// 执行sql写到第一行第一列，返回object
        /// </summary>
        /// <param name="sqlstr">sql语句</param>
        /// <returns>object</returns>
        public static object ExcuteSQLScalar(string sqlstr)
        {

            // There is no try/catch here, so errors reach the caller unchanged. Callers that call
            // ToString on the result, such as GlobalRunParms.EnableTrace, depend on the query
            // returning a value.
            return CssSQLHelper.CssExecuteScalar(GlobalRunParms.PubdataConncetionString, CommandType.Text, sqlstr, null);

        }

        /// <summary>
        /// 执行sql写到第一行第一列，返回object
        /// </summary>
        /// <param name="sqlstr">sql语句</param>
        /// <param name="parms">参数</param>
        /// <returns>object</returns>
        public static object ExcuteSQLScalar(string sqlstr, params SqlParameter[] parms)
        {

            // Parameterised form; sqlstr refers to the parameters by name.
            return CssSQLHelper.CssExecuteScalar(GlobalRunParms.PubdataConncetionString, CommandType.Text, sqlstr, parms);

        }
        #endregion

        #region 使用proc返回Datatable


        /// <summary>
        /// 执行proc返回Datatalbe
        /// </summary>
        /// <param name="Procname">proc名称</param>
        /// <param name="parms">参数</param>
        /// <returns>Datatable</returns>
        public static DataTable ExecuteProcToDataTable(string Procname, params SqlParameter[] parms)
        {
            try
            {
                // CommandType.StoredProcedure makes Procname a procedure name, and parms bind to
                // its parameters by name.
                return CssSQLHelper.CssExecuteQueryToDataTable(GlobalRunParms.PubdataConncetionString, CommandType.StoredProcedure, Procname, parms);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 执行procc返回Datatalbe并给他命名
        /// </summary>
        /// <param name="Procname">procname名</param>
        /// <param name="TableName">table名称</param>
        /// <param name="parms">参数</param>
        /// <returns>返回Datatable</returns>
        public static DataTable ExecuteProcToDataTable(string Procname, string TableName, params SqlParameter[] parms)
        {
            try
            {
                // Same call as above; the returned table is renamed so that it can be looked up as
                // TableName.
                DataTable dt = CssSQLHelper.CssExecuteQueryToDataTable(GlobalRunParms.PubdataConncetionString, CommandType.StoredProcedure, Procname, parms);
                dt.TableName = TableName;
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 使用proc返回Dataset

        /// <summary>
        /// 执行proc返回Dataset
        /// </summary>
        /// <param name="Procname">proc名称</param>
        /// <param name="parms">参数</param>
        /// <returns>Dataset</returns>
        public static DataSet ExecuteProcToDataSet(string Procname, params SqlParameter[] parms)
        {
            try
            {
                // Returns the helper's DataSet directly, with whatever tables and names it holds.
                return CssSQLHelper.CssExecuteQueryToDataSet(GlobalRunParms.PubdataConncetionString, CommandType.StoredProcedure, Procname, parms);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 执行proc返回Dataset
        /// </summary>
        /// <param name="Procname">proc名称</param>
        /// <param name="TableName">Dataset中DataTable的名称</param>
        /// <param name="parms">参数</param>
        /// <returns>Dataset</returns>
        public static DataSet ExecuteProcToDataSet(string Procname,string TableName,params SqlParameter[] parms)
        {
            try
            {
                // Builds the set from the single table returned by the DataTable helper, after
                // renaming it to TableName, so the result always holds exactly one table.
                DataTable dt = CssSQLHelper.CssExecuteQueryToDataTable(GlobalRunParms.PubdataConncetionString, CommandType.StoredProcedure, Procname, parms);
                dt.TableName = TableName;
                DataSet ds = new DataSet();
                ds.Merge(dt);
                return ds;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region ExecuteProcScalar
        /// <summary>
        /// 执行proc写到第一行第一列，返回object
        /// </summary>
        /// <param name="Procname">proc名称</param>
        /// <param name="parms">参数</param>
        /// <returns>object</returns>
        public static object ExcuteProcScalar(string Procname, params SqlParameter[] parms)
        {

            // Procedure form of ExcuteSQLScalar, also without a try/catch.
            return CssSQLHelper.CssExecuteScalar( GlobalRunParms.PubdataConncetionString, CommandType.StoredProcedure, Procname, parms);

        }
        #endregion

        #region ExecuteReader
        /// <summary>
        /// 执行sql返回SqlDataReader
        /// </summary>
        /// <param name="SqlStr">Sql语句</param>
        /// <returns>SqlDataReader</returns>
        public static SqlDataReader GetSQLDataReader(string SqlStr)
        {
            // The reader is returned while it is still positioned on results, so the caller must
            // close or dispose it when done, typically in a using block.
            return CssSQLHelper.CssExecuteReader(GlobalRunParms.PubdataConncetionString,CommandType.Text, SqlStr,null);
        }
        /// <summary>
        /// 执行sql返回SqlDataReader
        /// </summary>
        /// <param name="SqlStr">Sql语句</param>
        /// <param name="parms">参数</param>
        /// <returns>SqlDataReader</returns>
        public static SqlDataReader GetSQLDataReader(string SqlStr, params SqlParameter[] parms)
        {
            return CssSQLHelper.CssExecuteReader(GlobalRunParms.PubdataConncetionString, CommandType.Text, SqlStr, parms);
        }
        /// <summary>
        /// 执行proc返回SqlDataReader
        /// </summary>
        /// <param name="Procname">Proc名称</param>
        /// <param name="parms">参数</param>
        /// <returns>SqlDataReader</returns>
        public static SqlDataReader GetProcDataReader(string Procname,params SqlParameter[] parms)
        {
            // Procedure form of GetSQLDataReader; the same rule of closing the reader applies.
            return CssSQLHelper.CssExecuteReader(GlobalRunParms.PubdataConncetionString,CommandType.StoredProcedure,Procname,parms);
        }

        #endregion

        #region Dataset反向更新数据库
        /// <summary>
        /// 使用dataset反向更新数据库
        /// dataset的tablename要从事先查询获得
        /// 如果要进行增删改的表涉及到外键，则该表应单独进行更新
        /// </summary>
        /// <param name="selectCmd">数据适配器中的selectcmd属性</param>
        /// <param name="srcTable">被更新的表</param>
        /// <param name="updateDataSet">被更新的dataset</param>
        /// <returns>是否更新成功</returns>
        public static bool UpdateByDataSet(string selectCmd,string srcTable,DataSet updateDataSet)
        {
            // selectCmd is used as the data adapter's select command, and srcTable names the table
            // in updateDataSet whose pending row changes are written. That name has to match the
            // one the DataSet was filled with.
            return CssSQLHelper.CssUpdateByDataSet(GlobalRunParms.PubdataConncetionString, selectCmd, srcTable, updateDataSet);
        }
        /// <summary>
        /// 在事务中使用dataset反向更新数据库
        /// </summary>
        /// <param name="selectCmd">数据适配器中的selectcmd属性</param>
        /// <param name="srcTable">被更新的表</param>
        /// <param name="updateDataSet">被更新的dataset</param>
        /// <param name="sqlconnect">数据库连接</param>
        /// <param name="pTr">事务</param>
        /// <returns></returns>
        public static bool UpdateByDataSet(string selectCmd, string srcTable, DataSet updateDataSet, SqlConnection sqlconnect, SqlTransaction pTr)
        {
            // The argument order differs from the helper, which takes the connection first and the
            // transaction last; both are supplied by the caller.
            return CssSQLHelper.CssUpdateByDataSet(sqlconnect, selectCmd, srcTable, updateDataSet, pTr);
        }
        /// <summary>
        /// Like the overload above, but also passes an explicit update command text and its
        /// parameters to the helper.
        /// </summary>
        public static bool UpdateByDataSet(string selectCmd, string srcTable,string UpdateCmd,SqlParameter[] srcSqlParameter, DataSet updateDataSet, SqlConnection sqlconnect, SqlTransaction pTr)
        {
            return CssSQLHelper.CssUpdateByDataSet(sqlconnect, selectCmd, srcTable, UpdateCmd, srcSqlParameter, updateDataSet, pTr);
        }
        #endregion
    }
}
