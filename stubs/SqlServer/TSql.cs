// Stand-in for Microsoft SQL Server: the part of T-SQL that Frame, LINQ to SQL and
// SqlCommandBuilder send, split into statements and turned into SQLite's dialect.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// One piece of T-SQL text: a word, a literal, a bracketed name, white space or a sign.
    /// </summary>
    internal sealed class Token
    {
        public string Text;
        public bool IsWord;
        public bool IsSpace;

        public Token(string text, bool isWord, bool isSpace)
        {
            Text = text;
            IsWord = isWord;
            IsSpace = isSpace;
        }

        public bool Is(string word)
        {
            return IsWord && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// 语句拆分与方言转换
    /// </summary>
    internal static class TSql
    {
        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "CREATE", "DROP", "ALTER"
        };

        public static List<Token> Tokenize(string sql)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i]))
                    {
                        i++;
                    }
                    tokens.Add(new Token(sql.Substring(start, i - start), false, true));
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n')
                    {
                        i++;
                    }
                    tokens.Add(new Token(" ", false, true));
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    tokens.Add(new Token(" ", false, true));
                }
                else if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == close)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == close)
                            {
                                i += 2;
                                continue;
                            }
                            break;
                        }
                        i++;
                    }
                    i = Math.Min(i + 1, sql.Length);
                    tokens.Add(new Token(sql.Substring(start, i - start), false, false));
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
                    {
                        i++;
                    }
                    if (i < sql.Length && sql[i] == '.' && char.IsDigit(c))
                    {
                        i++;
                        while (i < sql.Length && char.IsDigit(sql[i]))
                        {
                            i++;
                        }
                    }
                    tokens.Add(new Token(sql.Substring(start, i - start), true, false));
                }
                else
                {
                    i++;
                    tokens.Add(new Token(c.ToString(), false, false));
                }
            }
            return tokens;
        }

        /// <summary>
        /// 把一个批拆成语句：分号处，或者在最外层出现新语句的开头词处
        /// </summary>
        public static List<List<Token>> Split(string sql)
        {
            List<List<Token>> statements = new List<List<Token>>();
            List<Token> current = new List<Token>();
            int depth = 0;
            bool procedure = false;
            Token first = null;
            Token previous = null;
            bool sawValues = false;

            foreach (Token t in Tokenize(sql))
            {
                if (!procedure && depth == 0 && t.Text == ";")
                {
                    Flush(statements, ref current);
                    first = null;
                    previous = null;
                    sawValues = false;
                    continue;
                }
                if (!procedure && depth == 0 && first != null && t.IsWord && StatementStarts.Contains(t.Text) && !Continues(first, previous, t, sawValues))
                {
                    Flush(statements, ref current);
                    first = null;
                    previous = null;
                    sawValues = false;
                }
                if (t.Text == "(")
                {
                    depth++;
                }
                else if (t.Text == ")")
                {
                    depth--;
                }
                if (!t.IsSpace)
                {
                    if (first == null)
                    {
                        first = t;
                    }
                    else if (first.Is("CREATE") && previous == first && (t.Is("PROCEDURE") || t.Is("PROC")))
                    {
                        procedure = true;
                    }
                    if (t.Is("VALUES"))
                    {
                        sawValues = true;
                    }
                    previous = t;
                }
                current.Add(t);
            }
            Flush(statements, ref current);
            return statements;
        }

        private static bool Continues(Token first, Token previous, Token word, bool sawValues)
        {
            if (word.Is("SELECT"))
            {
                return previous.Is("UNION") || previous.Is("ALL") || previous.Is("EXCEPT") || previous.Is("INTERSECT")
                    || (first.Is("INSERT") && !sawValues);
            }
            if (word.Is("SET"))
            {
                return first.Is("UPDATE");
            }
            return false;
        }

        private static void Flush(List<List<Token>> statements, ref List<Token> current)
        {
            if (current.Exists(t => !t.IsSpace))
            {
                statements.Add(current);
            }
            current = new List<Token>();
        }

        public static string Join(List<Token> tokens)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Token t in tokens)
            {
                sb.Append(t.Text);
            }
            return sb.ToString().Trim();
        }

        public static List<Token> Words(List<Token> tokens)
        {
            return tokens.FindAll(t => !t.IsSpace);
        }

        /// <summary>
        /// 把一条T-SQL语句转成SQLite的写法
        /// </summary>
        public static string ToSqlite(List<Token> statement)
        {
            List<Token> tokens = new List<Token>(statement);

            // [dbo].table 与 dbo.table 去掉架构名
            for (int i = 0; i + 1 < tokens.Count; i++)
            {
                if ((tokens[i].Is("dbo") || tokens[i].Text.Equals("[dbo]", StringComparison.OrdinalIgnoreCase)) && tokens[i + 1].Text == ".")
                {
                    tokens.RemoveRange(i, 2);
                    i--;
                }
            }

            // SCOPE_IDENTITY() 与 @@IDENTITY
            for (int i = 0; i < tokens.Count; i++)
            {
                // Both functions become last_insert_rowid, the rowid of the connection's latest
                // insert. So the difference in scope that SQL Server keeps between SCOPE_IDENTITY
                // and @@IDENTITY is lost.
                if (tokens[i].Is("SCOPE_IDENTITY"))
                {
                    tokens[i] = new Token("last_insert_rowid", true, false);
                }
                else if (tokens[i].Is("@@IDENTITY"))
                {
                    tokens[i] = new Token("last_insert_rowid()", true, false);
                }
            }

            for (int i = 0; i < tokens.Count; i++)
            {
                // SELECT TOP (n) ... 改为 ... LIMIT n，写在这一层SELECT的末尾
                if (tokens[i].Is("TOP"))
                {
                    int j = NextWord(tokens, i);
                    if (j < 0)
                    {
                        continue;
                    }
                    int end = j;
                    string limit;
                    if (tokens[j].Text == "(")
                    {
                        end = Matching(tokens, j);
                        limit = Join(tokens.GetRange(j + 1, end - j - 1));
                    }
                    else
                    {
                        limit = tokens[j].Text;
                    }
                    tokens.RemoveRange(i, end - i + 1);
                    int close = i;
                    for (int depth = 0; close < tokens.Count; close++)
                    {
                        if (tokens[close].Text == "(")
                        {
                            depth++;
                        }
                        else if (tokens[close].Text == ")" && depth-- == 0)
                        {
                            break;
                        }
                    }
                    tokens.Insert(close, new Token(" LIMIT " + limit + " ", false, false));
                    i--;
                }
                // CONVERT(type, expr) 改为 CAST(expr AS type)
                else if (tokens[i].Is("CONVERT"))
                {
                    int open = NextWord(tokens, i);
                    if (open < 0 || tokens[open].Text != "(")
                    {
                        continue;
                    }
                    int close = Matching(tokens, open);
                    int comma = -1;
                    int depth = 0;
                    for (int k = open + 1; k < close; k++)
                    {
                        if (tokens[k].Text == "(")
                        {
                            depth++;
                        }
                        else if (tokens[k].Text == ")")
                        {
                            depth--;
                        }
                        else if (tokens[k].Text == "," && depth == 0)
                        {
                            comma = k;
                            break;
                        }
                    }
                    if (comma < 0)
                    {
                        continue;
                    }
                    string type = Join(tokens.GetRange(open + 1, comma - open - 1));
                    List<Token> expr = tokens.GetRange(comma + 1, close - comma - 1);
                    List<Token> cast = new List<Token> { new Token("CAST", true, false), new Token("(", false, false) };
                    cast.AddRange(expr);
                    cast.Add(new Token(" AS " + CastType(type), false, false));
                    cast.Add(new Token(")", false, false));
                    tokens.RemoveRange(i, close - i + 1);
                    tokens.InsertRange(i, cast);
                }
            }

            string sql = Join(tokens);
            if (Words(statement).Count > 1 && statement.Find(t => !t.IsSpace).Is("CREATE") && Words(statement)[1].Is("TABLE"))
            {
                // Only an int or bigint IDENTITY column declared PRIMARY KEY becomes an
                // AUTOINCREMENT rowid, and its seed and increment are dropped. So IDENTITY(100, 5)
                // numbers rows 1, 2, 3 as SQLite does, where SQL Server would start at 100 and
                // step by 5.
                sql = Identity.Replace(sql, "$1 INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            return sql;
        }

        /// <summary>
        /// IDENTITY列：SQLite的自增主键
        /// </summary>
        private static readonly Regex Identity = new Regex(
            @"(\[?\w+\]?)\s+(?:int|bigint)\s+(?:not\s+null\s+)?identity\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?\s*(?:not\s+null\s+)?primary\s+key(?:\s+clustered)?",
            RegexOptions.IgnoreCase);

        private static string CastType(string type)
        {
            string t = type.Trim().ToLowerInvariant();
            if (t.Contains("date") || t.Contains("time") || t.Contains("char") || t.Contains("text"))
            {
                return "TEXT";
            }
            if (t.StartsWith("int") || t.StartsWith("bigint") || t.StartsWith("smallint") || t.StartsWith("tinyint") || t == "bit")
            {
                return "INTEGER";
            }
            // Decimal, numeric and money casts land here as REAL, a binary float, while SQL Server
            // keeps them exact.
            return "REAL";
        }

        private static int NextWord(List<Token> tokens, int i)
        {
            for (int j = i + 1; j < tokens.Count; j++)
            {
                if (!tokens[j].IsSpace)
                {
                    return j;
                }
            }
            return -1;
        }

        private static int Matching(List<Token> tokens, int open)
        {
            int depth = 0;
            for (int k = open; k < tokens.Count; k++)
            {
                if (tokens[k].Text == "(")
                {
                    depth++;
                }
                else if (tokens[k].Text == ")" && --depth == 0)
                {
                    return k;
                }
            }
            return tokens.Count - 1;
        }

        /// <summary>
        /// 去掉名字的方括号或引号
        /// </summary>
        public static string Unquote(string name)
        {
            if (name.Length >= 2 && (name[0] == '[' || name[0] == '"'))
            {
                // A doubled ]] inside the brackets stays doubled here, whereas SQL Server reads it
                // as one ].
                return name.Substring(1, name.Length - 2);
            }
            return name;
        }
    }
}
