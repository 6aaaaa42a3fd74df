// Stand-in for Microsoft SQL Server: one client's session. Every statement goes to SQLite
// (Microsoft.Data.Sqlite and its SQLitePCL handle); results carry SQL Server column types
// taken from the declared column types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    internal enum ColumnKind
    {
        Int,
        Bit,
        Decimal,
        Float,
        DateTime,
        NVarChar,
        VarBinary
    }

    /// <summary>
    /// 结果列：SQL Server的类型与浏览信息
    /// </summary>
    internal sealed class ResultColumn
    {
        public string Name;
        public ColumnKind Kind;
        public int Size;
        public byte Precision;
        public byte Scale;
        public bool Identity;
        public bool Key;
        public string BaseTable;
        public string BaseColumn;
    }

    /// <summary>
    /// 一条语句的结果：结果集，或者影响的行数
    /// </summary>
    internal sealed class StatementResult
    {
        public List<ResultColumn> Columns;
        public List<object[]> Rows = new List<object[]>();
        public long Count = -1;
        public ushort Command;
        public bool Browse;
    }

    /// <summary>
    /// 语句出错：作为SQL Server的错误返回给客户端
    /// </summary>
    internal sealed class SqlFailure : Exception
    {
        public SqlFailure(string message)
            : base(message)
        {
        }
    }

    internal sealed class Session : IDisposable
    {
        public const ushort CmdSelect = 0xC1;
        public const ushort CmdInsert = 0xC3;
        public const ushort CmdDelete = 0xC4;
        public const ushort CmdUpdate = 0xC5;

        private readonly SqliteConnection mConnection;
        private readonly sqlite3 mDb;
        private readonly List<string> mSavepoints = new List<string>();
        private bool mFmtOnly;
        private bool mNoCount;

        public Session(string databaseFile)
        {
            mConnection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databaseFile, Pooling = false }.ToString());
            mConnection.Open();
            mConnection.DefaultTimeout = 30;
            mDb = mConnection.Handle;
            raw.sqlite3_busy_timeout(mDb, 30000);
            mConnection.CreateFunction("getdate", () => Values.DateTimeText(DateTime.Now));
            Exec("CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT)", null);
        }

        /// <summary>
        /// 浏览模式（SET NO_BROWSETABLE ON）：结果带上基表与主键信息
        /// </summary>
        public bool Browse { get; private set; }

        public bool InTransaction { get; private set; }

        #region 事务
        /// <summary>
        /// 开始事务：与SQL Server一样，到第一次写时才加锁
        /// </summary>
        public void Begin()
        {
            Exec("BEGIN", null);
            InTransaction = true;
            mSavepoints.Clear();
        }

        public void Commit()
        {
            Exec("COMMIT", null);
            InTransaction = false;
        }

        /// <summary>
        /// 回滚整个事务，或者回滚到一个保存点
        /// </summary>
        public void Rollback(string name)
        {
            // A non-empty name that no SAVEPOINT here has recorded rolls back the whole
            // transaction. SQL Server instead raises an error when no transaction or savepoint has
            // that name.
            if (!string.IsNullOrEmpty(name) && mSavepoints.Contains(name))
            {
                Exec("ROLLBACK TO \"" + name.Replace("\"", "\"\"") + "\"", null);
                return;
            }
            Exec("ROLLBACK", null);
            InTransaction = false;
        }

        public void Save(string name)
        {
            Exec("SAVEPOINT \"" + name.Replace("\"", "\"\"") + "\"", null);
            mSavepoints.Add(name);
        }

        /// <summary>
        /// 连接池重用连接时重置会话
        /// </summary>
        public void Reset(bool keepTransaction)
        {
            if (InTransaction && !keepTransaction)
            {
                Rollback(null);
            }
            mFmtOnly = false;
            mNoCount = false;
            Browse = false;
        }
        #endregion

        #region 执行
        /// <summary>
        /// 执行一个批，结果逐条加入results；出错时抛出SqlFailure，之前的结果已在results中
        /// </summary>
        public void ExecuteBatch(string sql, IDictionary<string, object> parameters, List<StatementResult> results)
        {
            // Here the first failing statement ends the batch. SQL Server ends only the statement
            // for many errors, such as a constraint violation, and runs the rest of the batch
            // unless XACT_ABORT is on.
            foreach (List<Token> statement in TSql.Split(sql))
            {
                StatementResult result = ExecuteStatement(statement, parameters);
                if (result != null)
                {
                    results.Add(result);
                }
            }
        }

        /// <summary>
        /// 按名执行存储过程
        /// </summary>
        public void ExecuteProcedure(string name, IDictionary<string, object> parameters, List<StatementResult> results)
        {
            string body = null;
            Exec("SELECT body FROM __procedures WHERE name = @name", new Dictionary<string, object> { { "@name", TSql.Unquote(name.Replace("[dbo].", "").Replace("dbo.", "")) } },
                row => body = (string)row[0]);
            if (body == null)
            {
                throw new SqlFailure("Could not find stored procedure '" + name + "'.");
            }
            ExecuteBatch(body, parameters, results);
        }

        private StatementResult ExecuteStatement(List<Token> statement, IDictionary<string, object> parameters)
        {
            List<Token> words = TSql.Words(statement);
            Token first = words[0];
            // Only FMTONLY, NO_BROWSETABLE and NOCOUNT are taken with ON or OFF. Any other option,
            // such as XACT_ABORT or ANSI_NULLS, gives an error here, though SQL Server accepts it.
            if (first.Is("SET") && words.Count == 3 && (words[2].Is("ON") || words[2].Is("OFF")))
            {
                bool on = words[2].Is("ON");
                if (words[1].Is("FMTONLY"))
                {
                    mFmtOnly = on;
                }
                else if (words[1].Is("NO_BROWSETABLE"))
                {
                    Browse = on;
                }
                else if (words[1].Is("NOCOUNT"))
                {
                    mNoCount = on;
                }
                else
                {
                    throw new SqlFailure("Unsupported SET option " + words[1].Text + ".");
                }
                return null;
            }
            if (first.Is("CREATE") && words.Count > 2 && (words[1].Is("PROCEDURE") || words[1].Is("PROC")))
            {
                CreateProcedure(statement);
                return new StatementResult();
            }

            ushort command = first.Is("SELECT") ? CmdSelect : first.Is("INSERT") ? CmdInsert : first.Is("UPDATE") ? CmdUpdate : first.Is("DELETE") ? CmdDelete : (ushort)0;
            if (mFmtOnly && command != CmdSelect)
            {
                return new StatementResult();
            }

            using (sqlite3_stmt stmt = Prepare(TSql.ToSqlite(statement), parameters))
            {
                StatementResult result = new StatementResult { Command = command, Browse = Browse };
                int count = raw.sqlite3_column_count(stmt);
                if (count > 0)
                {
                    result.Columns = Describe(stmt, count);
                    if (!mFmtOnly)
                    {
                        Step(stmt, result.Rows.Add);
                    }
                    Values.FixKinds(result);
                    result.Count = result.Rows.Count;
                }
                else
                {
                    Check(raw.sqlite3_step(stmt));
                    if (command != 0 && command != CmdSelect)
                    {
                        result.Count = raw.sqlite3_changes(mDb);
                    }
                }
                if (mNoCount)
                {
                    result.Count = -1;
                }
                return result;
            }
        }

        /// <summary>
        /// CREATE PROCEDURE name @p type, ... AS body：保存过程体，调用时执行
        /// </summary>
        private void CreateProcedure(List<Token> statement)
        {
            List<Token> words = TSql.Words(statement);
            int asIndex = statement.FindIndex(t => t.Is("AS"));
            if (asIndex < 0)
            {
                throw new SqlFailure("Incorrect syntax near '" + words[2].Text + "'.");
            }
            List<Token> body = TSql.Words(statement.GetRange(asIndex + 1, statement.Count - asIndex - 1));
            int bodyStart = statement.IndexOf(body[0]);
            int bodyEnd = statement.Count;
            if (body[0].Is("BEGIN") && body[body.Count - 1].Is("END"))
            {
                bodyStart++;
                bodyEnd = statement.IndexOf(body[body.Count - 1]);
            }
            // INSERT OR REPLACE overwrites a procedure of the same name, where SQL Server refuses
            // a name that is already taken. The parameter list before AS is not stored, so
            // defaults declared there never apply: every parameter the body uses must come from
            // the caller, or Bind throws.
            Exec("INSERT OR REPLACE INTO __procedures (name, body) VALUES (@name, @body)",
                new Dictionary<string, object> { { "@name", TSql.Unquote(words[2].Text) }, { "@body", TSql.Join(statement.GetRange(bodyStart, bodyEnd - bodyStart)) } });
        }

        private void Check(int rc)
        {
            if (rc != raw.SQLITE_DONE && rc != raw.SQLITE_ROW)
            {
                throw new SqlFailure(raw.sqlite3_errmsg(mDb).utf8_to_string());
            }
        }

        private void Exec(string sql, IDictionary<string, object> parameters, Action<object[]> onRow = null)
        {
            using (sqlite3_stmt stmt = Prepare(sql, parameters))
            {
                Step(stmt, onRow ?? delegate { });
            }
        }

        /// <summary>
        /// 编译一条SQLite语句并绑定参数
        /// </summary>
        private sqlite3_stmt Prepare(string sql, IDictionary<string, object> parameters)
        {
            sqlite3_stmt stmt;
            string tail;
            if (raw.sqlite3_prepare_v2(mDb, sql, out stmt, out tail) != raw.SQLITE_OK)
            {
                throw new SqlFailure(raw.sqlite3_errmsg(mDb).utf8_to_string());
            }
            try
            {
                Bind(stmt, parameters);
            }
            catch
            {
                stmt.Dispose();
                throw;
            }
            return stmt;
        }

        /// <summary>
        /// 执行到底，每一行交给onRow
        /// </summary>
        private void Step(sqlite3_stmt stmt, Action<object[]> onRow)
        {
            int rc;
            while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
            {
                object[] row = new object[raw.sqlite3_column_count(stmt)];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = Column(stmt, i);
                }
                onRow(row);
            }
            Check(rc);
        }

        private static void Bind(sqlite3_stmt stmt, IDictionary<string, object> parameters)
        {
            int count = raw.sqlite3_bind_parameter_count(stmt);
            for (int i = 1; i <= count; i++)
            {
                string name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
                object value;
                if (parameters == null || !parameters.TryGetValue(name, out value))
                {
                    throw new SqlFailure("Must declare the scalar variable \"" + name + "\".");
                }
                if (value == null || value is DBNull)
                {
                    raw.sqlite3_bind_null(stmt, i);
                }
                else if (value is long)
                {
                    raw.sqlite3_bind_int64(stmt, i, (long)value);
                }
                else if (value is double)
                {
                    raw.sqlite3_bind_double(stmt, i, (double)value);
                }
                else if (value is byte[])
                {
                    raw.sqlite3_bind_blob(stmt, i, (byte[])value);
                }
                else
                {
                    raw.sqlite3_bind_text(stmt, i, Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }

        private static object Column(sqlite3_stmt stmt, int i)
        {
            switch (raw.sqlite3_column_type(stmt, i))
            {
                case raw.SQLITE_INTEGER:
                    return raw.sqlite3_column_int64(stmt, i);
                case raw.SQLITE_FLOAT:
                    return raw.sqlite3_column_double(stmt, i);
                case raw.SQLITE_TEXT:
                    return raw.sqlite3_column_text(stmt, i).utf8_to_string();
                case raw.SQLITE_BLOB:
                    return raw.sqlite3_column_blob(stmt, i).ToArray();
                default:
                    return null;
            }
        }

        /// <summary>
        /// 由声明类型与表信息描述结果列
        /// </summary>
        private List<ResultColumn> Describe(sqlite3_stmt stmt, int count)
        {
            List<ResultColumn> columns = new List<ResultColumn>();
            for (int i = 0; i < count; i++)
            {
                ResultColumn column = new ResultColumn { Name = raw.sqlite3_column_name(stmt, i).utf8_to_string() };
                Values.SetKind(column, raw.sqlite3_column_decltype(stmt, i).utf8_to_string());
                string table = raw.sqlite3_column_table_name(stmt, i).utf8_to_string();
                string origin = raw.sqlite3_column_origin_name(stmt, i).utf8_to_string();
                if (table != null && origin != null)
                {
                    string dataType;
                    string collation;
                    int notNull;
                    int primaryKey;
                    int autoIncrement;
                    raw.sqlite3_table_column_metadata(mDb, "main", table, origin, out dataType, out collation, out notNull, out primaryKey, out autoIncrement);
                    column.BaseTable = table;
                    column.BaseColumn = origin;
                    column.Key = primaryKey != 0;
                    column.Identity = autoIncrement != 0;
                }
                columns.Add(column);
            }
            return columns;
        }
        #endregion

        public void Dispose()
        {
            if (InTransaction)
            {
                try
                {
                    Rollback(null);
                }
                catch (SqlFailure)
                {
                }
            }
            mConnection.Dispose();
        }
    }
}
