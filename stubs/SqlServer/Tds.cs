// Stand-in for Microsoft SQL Server: the TDS 7.4 messages and tokens that SqlClient sends
// and reads (pre-login, login, SQL batch, RPC, transaction manager, attention).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    internal static class Tds
    {
        public const byte SqlBatch = 0x01;
        public const byte Rpc = 0x03;
        public const byte Reply = 0x04;
        public const byte Attention = 0x06;
        public const byte TransactionManager = 0x0E;
        public const byte Login7 = 0x10;
        public const byte PreLogin = 0x12;

        public const ushort DoneMore = 0x01;
        public const ushort DoneError = 0x02;
        public const ushort DoneCount = 0x10;
        public const ushort DoneAttention = 0x20;

        public const int PacketSize = 4096;

        /// <summary>
        /// Latin1_General_CI_AS
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    }

    /// <summary>
    /// 读一个消息的内容（小端）
    /// </summary>
    internal sealed class TdsReader
    {
        private readonly byte[] mData;
        private int mPos;

        public TdsReader(byte[] data)
        {
            mData = data;
        }

        public int Position
        {
            get { return mPos; }
            set { mPos = value; }
        }

        public bool AtEnd
        {
            get { return mPos >= mData.Length; }
        }

        public byte Byte()
        {
            return mData[mPos++];
        }

        public ushort UShort()
        {
            ushort v = BitConverter.ToUInt16(mData, mPos);
            mPos += 2;
            return v;
        }

        public int Int()
        {
            int v = BitConverter.ToInt32(mData, mPos);
            mPos += 4;
            return v;
        }

        public byte[] Bytes(int count)
        {
            byte[] v = new byte[count];
            Array.Copy(mData, mPos, v, 0, count);
            mPos += count;
            return v;
        }

        public string Unicode(int chars)
        {
            string v = Encoding.Unicode.GetString(mData, mPos, chars * 2);
            mPos += chars * 2;
            return v;
        }

        public string BVarChar()
        {
            return Unicode(Byte());
        }

        public byte[] UShortBytes()
        {
            ushort len = UShort();
            return len == 0xFFFF ? null : Bytes(len);
        }

        /// <summary>
        /// 分块（PLP）的值
        /// </summary>
        public byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(mData, mPos);
            mPos += 8;
            if (total == ulong.MaxValue)
            {
                return null;
            }
            MemoryStream ms = new MemoryStream();
            int chunk;
            while ((chunk = Int()) != 0)
            {
                ms.Write(mData, mPos, chunk);
                mPos += chunk;
            }
            return ms.ToArray();
        }

        /// <summary>
        /// 跳过ALL_HEADERS
        /// </summary>
        public void SkipAllHeaders()
        {
            int total = BitConverter.ToInt32(mData, mPos);
            mPos += total;
        }
    }

    /// <summary>
    /// 写一个应答消息的内容（小端）
    /// </summary>
    internal sealed class TdsWriter
    {
        private readonly MemoryStream mStream = new MemoryStream();

        public void Byte(byte v)
        {
            mStream.WriteByte(v);
        }

        public void UShort(ushort v)
        {
            Bytes(BitConverter.GetBytes(v));
        }

        public void Int(int v)
        {
            Bytes(BitConverter.GetBytes(v));
        }

        public void Long(long v)
        {
            Bytes(BitConverter.GetBytes(v));
        }

        public void Bytes(byte[] v)
        {
            mStream.Write(v, 0, v.Length);
        }

        public void Unicode(string v)
        {
            Bytes(Encoding.Unicode.GetBytes(v));
        }

        public void BVarChar(string v)
        {
            Byte((byte)v.Length);
            Unicode(v);
        }

        public void UsVarChar(string v)
        {
            UShort((ushort)v.Length);
            Unicode(v);
        }

        public int Length
        {
            get { return (int)mStream.Length; }
        }

        public byte[] ToArray()
        {
            return mStream.ToArray();
        }

        #region 令牌
        public void Done(byte token, ushort status, ushort command, long count)
        {
            Byte(token);
            UShort((ushort)(status | (count >= 0 ? Tds.DoneCount : 0)));
            UShort(command);
            Long(Math.Max(count, 0));
        }

        public void Error(string message, int number)
        {
            TdsWriter body = new TdsWriter();
            body.Int(number);
            // State 1 and severity 16 are fixed for every error, and the line number below is
            // always 1. SQL Server sends each error's own state, severity and line.
            body.Byte(1);
            body.Byte(16);
            body.UsVarChar(message);
            body.BVarChar("SqlServerStandIn");
            body.BVarChar("");
            body.Int(1);
            Byte(0xAA);
            UShort((ushort)body.Length);
            Bytes(body.ToArray());
        }

        /// <summary>
        /// ENVCHANGE：新值与旧值都是带长度的字节
        /// </summary>
        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort((ushort)(3 + newValue.Length + oldValue.Length));
            Byte(type);
            Byte((byte)newValue.Length);
            Bytes(newValue);
            Byte((byte)oldValue.Length);
            Bytes(oldValue);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            TdsWriter body = new TdsWriter();
            body.Byte(type);
            body.BVarChar(newValue);
            body.BVarChar(oldValue);
            Byte(0xE3);
            UShort((ushort)body.Length);
            Bytes(body.ToArray());
        }

        /// <summary>
        /// COLMETADATA，浏览模式下再加TABNAME与COLINFO
        /// </summary>
        public void Columns(List<ResultColumn> columns, bool browse)
        {
            Byte(0x81);
            UShort((ushort)columns.Count);
            foreach (ResultColumn c in columns)
            {
                Int(0);
                // Every column is sent as nullable, so its values always carry their length.
                ushort flags = (ushort)(0x01 | (c.BaseTable != null ? 0x08 : 0) | (c.Identity ? 0x10 : 0));
                UShort(flags);
                Values.WriteTypeInfo(this, c);
                BVarChar(c.Name);
            }
            if (!browse)
            {
                return;
            }
            List<string> tables = new List<string>();
            foreach (ResultColumn c in columns)
            {
                if (c.BaseTable != null && !tables.Contains(c.BaseTable))
                {
                    tables.Add(c.BaseTable);
                }
            }
            TdsWriter names = new TdsWriter();
            foreach (string table in tables)
            {
                names.Byte(1);
                names.UsVarChar(table);
            }
            Byte(0xA4);
            UShort((ushort)names.Length);
            Bytes(names.ToArray());

            TdsWriter info = new TdsWriter();
            for (int i = 0; i < columns.Count; i++)
            {
                ResultColumn c = columns[i];
                info.Byte((byte)(i + 1));
                info.Byte((byte)(tables.IndexOf(c.BaseTable) + 1));
                bool different = c.BaseColumn != null && c.BaseColumn != c.Name;
                info.Byte((byte)((c.BaseTable == null ? 0x04 : 0) | (c.Key ? 0x08 : 0) | (different ? 0x20 : 0)));
                if (different)
                {
                    info.BVarChar(c.BaseColumn);
                }
            }
            Byte(0xA5);
            UShort((ushort)info.Length);
            Bytes(info.ToArray());
        }

        public void Row(List<ResultColumn> columns, object[] row)
        {
            Byte(0xD1);
            for (int i = 0; i < columns.Count; i++)
            {
                Values.WriteValue(this, columns[i], row[i]);
            }
        }
        #endregion
    }

    /// <summary>
    /// 按TDS包收发消息
    /// </summary>
    internal sealed class TdsStream
    {
        private readonly NetworkStream mStream;

        public TdsStream(NetworkStream stream)
        {
            mStream = stream;
        }

        /// <summary>
        /// 读一个完整消息；连接关闭时返回null
        /// </summary>
        public byte[] Read(out byte type, out byte status)
        {
            type = 0;
            status = 0;
            MemoryStream payload = new MemoryStream();
            byte[] header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!Fill(header, 8))
                {
                    return null;
                }
                if (first)
                {
                    type = header[0];
                    status = header[1];
                    first = false;
                }
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!Fill(body, body.Length))
                {
                    return null;
                }
                payload.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return payload.ToArray();
                }
            }
        }

        private bool Fill(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = mStream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        public void Write(byte type, byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                // Packets are always cut at 4096 bytes, while SQL Server uses the packet size
                // agreed at login.
                int size = Math.Min(Tds.PacketSize - 8, payload.Length - offset);
                bool last = offset + size >= payload.Length;
                byte[] packet = new byte[size + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                // Bytes 4 and 5, which carry the server process ID in SQL Server's packets, stay
                // zero here, as does the window byte.
                packet[6] = packetId++;
                Array.Copy(payload, offset, packet, 8, size);
                mStream.Write(packet, 0, packet.Length);
                offset += size;
            }
            while (offset < payload.Length);
        }
    }
}
