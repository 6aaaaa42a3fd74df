// Stand-in for Microsoft SQL Server, which does not run on these machines: a small TDS
// listener on 127.0.0.1 that hands every statement to a SQLite database file.
//
//   dotnet SqlServerStandIn.dll <port> <database file> [T-SQL scripts to run first]
//
// Scripts are split into batches at lines that hold only GO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn <port> <database file> [scripts...]");
                return 2;
            }
            int port = int.Parse(args[0]);
            string database = Path.GetFullPath(args[1]);

            // WAL journal mode is kept in the SQLite file itself, so setting it once on this
            // short-lived connection also applies to the Session and to each per-client Connection
            // that later opens the same file.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + database + ";Pooling=False"))
            {
                connection.Open();
                using (SqliteCommand wal = connection.CreateCommand())
                {
                    wal.CommandText = "PRAGMA journal_mode=WAL";
                    wal.ExecuteNonQuery();
                }
            }

            using (Session session = new Session(database))
            {
                for (int i = 2; i < args.Length; i++)
                {
                    foreach (string batch in Regex.Split(File.ReadAllText(args[i]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        try
                        {
                            session.ExecuteBatch(batch, null, new List<StatementResult>());
                        }
                        catch (SqlFailure ex)
                        {
                            Console.Error.WriteLine(args[i] + ": " + ex.Message);
                            return 1;
                        }
                    }
                }
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SqlServerStandIn listening on 127.0.0.1:" + port + " (" + database + ")");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(() => new Connection(client, database).Run());
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }
}
