// Stand-in for Microsoft SQL Server: one client connection, its messages and replies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    internal sealed class Connection
    {
        private static long sTransactionCounter;

        private readonly TcpClient mClient;
        private readonly string mDatabase;
        private Session mSession;
        private byte[] mDescriptor = new byte[8];

        public Connection(TcpClient client, string database)
        {
            mClient = client;
            mDatabase = database;
        }

        public void Run()
        {
            try
            {
                using (mClient)
                using (mSession = new Session(mDatabase))
                {
                    TdsStream stream = new TdsStream(mClient.GetStream());
                    byte type;
                    byte status;
                    byte[] payload;
                    while ((payload = stream.Read(out type, out status)) != null)
                    {
                        TdsWriter w = new TdsWriter();
                        if ((status & 0x18) != 0)
                        {
                            mSession.Reset((status & 0x10) != 0);
                            w.EnvChange(18, new byte[0], new byte[0]);
                        }
                        TdsReader r = new TdsReader(payload);
                        switch (type)
                        {
                            case Tds.PreLogin:
                                PreLogin(w);
                                break;
                            case Tds.Login7:
                                Login(r, w);
                                break;
                            case Tds.SqlBatch:
                                r.SkipAllHeaders();
                                Batch(r.Unicode((payload.Length - r.Position) / 2), w);
                                break;
                            case Tds.Rpc:
                                r.SkipAllHeaders();
                                Rpc(r, payload, w);
                                break;
                            case Tds.TransactionManager:
                                r.SkipAllHeaders();
                                Transaction(r, w);
                                break;
                            case Tds.Attention:
                                w.Done(0xFD, Tds.DoneAttention, 0, -1);
                                break;
                            default:
                                return;
                        }
                        stream.Write(Tds.Reply, w.ToArray());
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        private static void PreLogin(TdsWriter w)
        {
            byte[][] options =
            {
                new byte[] { 11, 0, 0x08, 0x34, 0, 0 },  // VERSION 11.0.2100
                new byte[] { 0x02 },                     // ENCRYPTION: not supported
                new byte[] { 0x00 },                     // INSTOPT
                new byte[] { 0, 0, 0, 0 },               // THREADID
                new byte[] { 0x00 }                      // MARS off
            };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Byte((byte)i);
                w.Byte((byte)(offset >> 8));
                w.Byte((byte)offset);
                w.Byte(0);
                w.Byte((byte)options[i].Length);
                offset += options[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] option in options)
            {
                w.Bytes(option);
            }
        }

        private static void Login(TdsReader r, TdsWriter w)
        {
            // Only the database name is read from the login record, and the user name and password
            // are never checked, so any credentials are accepted here, unlike SQL Server, which
            // rejects a failed login. The requested database is echoed back even if it does not
            // exist, while the session keeps the database given to the constructor.
            r.Position = 68;
            int offset = r.UShort();
            int length = r.UShort();
            r.Position = offset;
            string database = length > 0 ? r.Unicode(length) : "master";

            w.EnvChange(1, database, "master");
            w.EnvChange(7, Tds.Collation, new byte[0]);

            TdsWriter ack = new TdsWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 11, 0, 0x08, 0x34 });
            w.Byte(0xAD);
            w.UShort((ushort)ack.Length);
            w.Bytes(ack.ToArray());

            w.EnvChange(4, Tds.PacketSize.ToString(), Tds.PacketSize.ToString());
            w.Done(0xFD, 0, 0, -1);
        }

        private void Batch(string sql, TdsWriter w)
        {
            List<StatementResult> results = new List<StatementResult>();
            string error = null;
            try
            {
                mSession.ExecuteBatch(sql, null, results);
            }
            catch (SqlFailure ex)
            {
                error = ex.Message;
            }
            for (int i = 0; i < results.Count; i++)
            {
                WriteResult(w, results[i]);
                bool last = i == results.Count - 1 && error == null;
                w.Done(0xFD, last ? (ushort)0 : Tds.DoneMore, results[i].Command, results[i].Count);
            }
            if (error != null)
            {
                // Every failure is reported with error number 50000, the number SQL Server keeps
                // for user-defined messages, whereas the real server gives each kind of error its
                // own number.
                w.Error(error, 50000);
                w.Done(0xFD, Tds.DoneError, 0, -1);
            }
            else if (results.Count == 0)
            {
                w.Done(0xFD, 0, 0, -1);
            }
        }

        private void WriteResult(TdsWriter w, StatementResult result)
        {
            if (result.Columns != null)
            {
                w.Columns(result.Columns, result.Browse);
                foreach (object[] row in result.Rows)
                {
                    w.Row(result.Columns, row);
                }
            }
        }

        /// <summary>
        /// RPC：sp_executesql（编号10）或者按名调用的存储过程，一个消息中可有多个
        /// </summary>
        private void Rpc(TdsReader r, byte[] payload, TdsWriter w)
        {
            while (!r.AtEnd)
            {
                ushort nameLength = r.UShort();
                string procedure = null;
                int procedureId = 0;
                if (nameLength == 0xFFFF)
                {
                    procedureId = r.UShort();
                }
                else
                {
                    procedure = r.Unicode(nameLength);
                }
                r.UShort();

                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                string error = null;
                while (!r.AtEnd)
                {
                    if (payload[r.Position] == 0x80 || payload[r.Position] == 0xFF)
                    {
                        r.Byte();
                        break;
                    }
                    string name = r.BVarChar();
                    r.Byte();
                    try
                    {
                        parameters.Add(new KeyValuePair<string, object>(name, Values.ReadParameter(r)));
                    }
                    catch (SqlFailure ex)
                    {
                        error = ex.Message;
                        r.Position = payload.Length;
                    }
                }

                List<StatementResult> results = new List<StatementResult>();
                if (error == null)
                {
                    try
                    {
                        Dictionary<string, object> named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        if (procedureId == 10)
                        {
                            for (int i = 2; i < parameters.Count; i++)
                            {
                                named[parameters[i].Key] = parameters[i].Value;
                            }
                            mSession.ExecuteBatch((string)parameters[0].Value, named, results);
                        }
                        else if (procedure != null)
                        {
                            foreach (KeyValuePair<string, object> p in parameters)
                            {
                                named[p.Key.StartsWith("@") ? p.Key : "@" + p.Key] = p.Value;
                            }
                            mSession.ExecuteProcedure(procedure, named, results);
                        }
                        else
                        {
                            // Of the numbered system procedures only 10, sp_executesql, runs here;
                            // SQL Server also accepts the other numbered ids, such as sp_prepare
                            // and sp_execute.
                            throw new SqlFailure("Unsupported procedure id " + procedureId + ".");
                        }
                    }
                    catch (SqlFailure ex)
                    {
                        error = ex.Message;
                    }
                }
                foreach (StatementResult result in results)
                {
                    WriteResult(w, result);
                    w.Done(0xFF, Tds.DoneMore, result.Command, result.Count);
                }
                if (error != null)
                {
                    w.Error(error, 50000);
                }
                w.Byte(0x79);
                w.Int(error == null ? 0 : -6);
                w.Done(0xFE, (ushort)((error != null ? Tds.DoneError : 0) | (r.AtEnd ? 0 : Tds.DoneMore)), 0, -1);
            }
        }

        /// <summary>
        /// 事务名：长度按字节计
        /// </summary>
        private static string TransactionName(TdsReader r)
        {
            return r.Unicode(r.Byte() / 2);
        }

        /// <summary>
        /// 事务管理请求：开始、提交、回滚（或回滚到保存点）、保存点
        /// </summary>
        private void Transaction(TdsReader r, TdsWriter w)
        {
            ushort request = r.UShort();
            try
            {
                switch (request)
                {
                    case 5:
                        r.Byte();
                        TransactionName(r);
                        mSession.Begin();
                        mDescriptor = BitConverter.GetBytes(Interlocked.Increment(ref sTransactionCounter));
                        w.EnvChange(8, mDescriptor, new byte[0]);
                        break;
                    case 7:
                        TransactionName(r);
                        mSession.Commit();
                        w.EnvChange(9, new byte[0], mDescriptor);
                        break;
                    case 8:
                        mSession.Rollback(TransactionName(r));
                        if (!mSession.InTransaction)
                        {
                            w.EnvChange(10, new byte[0], mDescriptor);
                        }
                        break;
                    case 9:
                        mSession.Save(TransactionName(r));
                        break;
                    default:
                        // Only begin, commit, rollback and save are handled here; SQL Server also
                        // serves the other transaction manager requests, such as those for
                        // distributed transactions, which this stub answers with an error.
                        throw new SqlFailure("Unsupported transaction manager request " + request + ".");
                }
                w.Done(0xFD, 0, 0, -1);
            }
            catch (SqlFailure ex)
            {
                w.Error(ex.Message, 50000);
                w.Done(0xFD, Tds.DoneError, 0, -1);
            }
        }
    }
}
