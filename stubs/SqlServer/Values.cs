// Stand-in for Microsoft SQL Server: SQL Server column types from SQLite's declared types,
// and values between SQLite's storage and TDS.
using System;
using System.Globalization;
using System.Numerics;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class Values
    {
        private static readonly Regex DeclaredType = new Regex(@"^\s*(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?", RegexOptions.Compiled);

        /// <summary>
        /// 日期时间在SQLite中存为文本，精度与SQL Server的datetime相同（1/300秒）
        /// </summary>
        public static string DateTimeText(DateTime value)
        {
            return FromTdsDateTime(ToTdsDateTime(value)).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static long ToTdsDateTime(DateTime value)
        {
            int days = (int)(value.Date - new DateTime(1900, 1, 1)).TotalDays;
            long ticks = (long)Math.Round(value.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
            if (ticks >= 300L * 86400)
            {
                days++;
                ticks -= 300L * 86400;
            }
            return ((long)days << 32) | (uint)ticks;
        }

        public static DateTime FromTdsDateTime(long value)
        {
            int days = (int)(value >> 32);
            uint ticks = (uint)value;
            return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * (double)TimeSpan.TicksPerSecond / 300 / TimeSpan.TicksPerMillisecond) * TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        /// 由声明类型定列的SQL Server类型；没有声明类型时留待按值推断
        /// </summary>
        public static void SetKind(ResultColumn column, string declared)
        {
            column.Size = -1;
            if (declared == null)
            {
                return;
            }
            Match m = DeclaredType.Match(declared.ToLowerInvariant());
            string name = m.Groups[1].Value;
            string arg = m.Groups[2].Value;
            int size;
            switch (name)
            {
                case "int":
                case "integer":
                    column.Kind = ColumnKind.Int;
                    column.Size = 4;
                    break;
                case "bigint":
                    column.Kind = ColumnKind.Int;
                    column.Size = 8;
                    break;
                case "smallint":
                    column.Kind = ColumnKind.Int;
                    column.Size = 2;
                    break;
                case "tinyint":
                    column.Kind = ColumnKind.Int;
                    column.Size = 1;
                    break;
                case "bit":
                    column.Kind = ColumnKind.Bit;
                    column.Size = 1;
                    break;
                case "decimal":
                case "numeric":
                    column.Kind = ColumnKind.Decimal;
                    column.Size = 17;
                    column.Precision = (byte)(int.TryParse(arg, out size) ? size : 18);
                    column.Scale = (byte)(m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0);
                    break;
                // money is reported as decimal(19,4) in this stub; SQL Server has a money type of
                // its own with four decimal places.
                case "money":
                    column.Kind = ColumnKind.Decimal;
                    column.Size = 17;
                    column.Precision = 19;
                    column.Scale = 4;
                    break;
                // real gets 8 bytes here, like float; in SQL Server real is a 4-byte
                // single-precision type.
                case "float":
                case "real":
                case "double":
                    column.Kind = ColumnKind.Float;
                    column.Size = 8;
                    break;
                // date and smalldatetime are both given the 8-byte datetime type in this stub,
                // while SQL Server keeps them as types of their own: date has no time part, and
                // smalldatetime is rounded to the minute.
                case "datetime":
                case "smalldatetime":
                case "date":
                    column.Kind = ColumnKind.DateTime;
                    column.Size = 8;
                    break;
                // binary(n) and image both become varbinary of up to 8000 bytes here, whatever
                // length is declared; in SQL Server binary(n) is fixed-length and image can hold
                // far more than 8000 bytes.
                case "varbinary":
                case "binary":
                case "image":
                case "blob":
                    column.Kind = ColumnKind.VarBinary;
                    column.Size = 8000;
                    break;
                // Any other declared name, varchar and char included, becomes nvarchar in this
                // stub, whereas SQL Server keeps varchar and char as non-Unicode types.
                default:
                    column.Kind = ColumnKind.NVarChar;
                    column.Size = int.TryParse(arg, out size) ? Math.Min(size * 2, 8000) : 8000;
                    break;
            }
        }

        /// <summary>
        /// 没有声明类型的列（表达式）按值推断类型
        /// </summary>
        public static void FixKinds(StatementResult result)
        {
            for (int i = 0; i < result.Columns.Count; i++)
            {
                ResultColumn column = result.Columns[i];
                if (column.Size >= 0)
                {
                    continue;
                }
                column.Kind = ColumnKind.Int;
                column.Size = 4;
                foreach (object[] row in result.Rows)
                {
                    object value = row[i];
                    if (value is long && column.Kind == ColumnKind.Int)
                    {
                        if ((long)value > int.MaxValue || (long)value < int.MinValue)
                        {
                            column.Size = 8;
                        }
                    }
                    else if (value is double && (column.Kind == ColumnKind.Int || column.Kind == ColumnKind.Float))
                    {
                        column.Kind = ColumnKind.Float;
                        column.Size = 8;
                    }
                    else if (value is string)
                    {
                        column.Kind = ColumnKind.NVarChar;
                        column.Size = 8000;
                    }
                    else if (value is byte[])
                    {
                        column.Kind = ColumnKind.VarBinary;
                        column.Size = 8000;
                    }
                }
            }
        }

        /// <summary>
        /// 写出一列的TYPE_INFO
        /// </summary>
        public static void WriteTypeInfo(TdsWriter w, ResultColumn column)
        {
            switch (column.Kind)
            {
                case ColumnKind.Int:
                    w.Byte(0x26);
                    w.Byte((byte)column.Size);
                    break;
                case ColumnKind.Bit:
                    w.Byte(0x68);
                    w.Byte(1);
                    break;
                case ColumnKind.Decimal:
                    w.Byte(0x6A);
                    w.Byte(17);
                    w.Byte(column.Precision);
                    w.Byte(column.Scale);
                    break;
                case ColumnKind.Float:
                    w.Byte(0x6D);
                    w.Byte(8);
                    break;
                case ColumnKind.DateTime:
                    w.Byte(0x6F);
                    w.Byte(8);
                    break;
                case ColumnKind.VarBinary:
                    w.Byte(0xA5);
                    w.UShort((ushort)column.Size);
                    break;
                default:
                    w.Byte(0xE7);
                    w.UShort((ushort)column.Size);
                    w.Bytes(Tds.Collation);
                    break;
            }
        }

        /// <summary>
        /// 按列的类型写出一个值
        /// </summary>
        public static void WriteValue(TdsWriter w, ResultColumn column, object value)
        {
            if (value == null)
            {
                if (column.Kind == ColumnKind.NVarChar || column.Kind == ColumnKind.VarBinary)
                {
                    w.UShort(0xFFFF);
                }
                else
                {
                    w.Byte(0);
                }
                return;
            }
            switch (column.Kind)
            {
                case ColumnKind.Int:
                    long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    w.Byte((byte)column.Size);
                    for (int i = 0; i < column.Size; i++)
                    {
                        w.Byte((byte)(number >> (8 * i)));
                    }
                    break;
                case ColumnKind.Bit:
                    w.Byte(1);
                    w.Byte((byte)(Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0 ? 1 : 0));
                    break;
                case ColumnKind.Decimal:
                    decimal d = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    BigInteger scaled = new BigInteger(Math.Round(d * (decimal)Math.Pow(10, column.Scale)));
                    w.Byte(17);
                    w.Byte((byte)(scaled.Sign < 0 ? 0 : 1));
                    byte[] magnitude = BigInteger.Abs(scaled).ToByteArray();
                    for (int i = 0; i < 16; i++)
                    {
                        w.Byte(i < magnitude.Length ? magnitude[i] : (byte)0);
                    }
                    break;
                case ColumnKind.Float:
                    w.Byte(8);
                    w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
                    break;
                case ColumnKind.DateTime:
                    long dt = ToTdsDateTime(value is string ? DateTime.Parse((string)value, CultureInfo.InvariantCulture) : Convert.ToDateTime(value, CultureInfo.InvariantCulture));
                    w.Byte(8);
                    w.Int((int)(dt >> 32));
                    w.Int((int)(uint)dt);
                    break;
                case ColumnKind.VarBinary:
                    byte[] bytes = value as byte[] ?? System.Text.Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    w.UShort((ushort)bytes.Length);
                    w.Bytes(bytes);
                    break;
                default:
                    string text = value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                    w.UShort((ushort)(text.Length * 2));
                    w.Unicode(text);
                    break;
            }
        }

        /// <summary>
        /// 读出RPC参数的TYPE_INFO与值，转成SQLite能绑定的值
        /// </summary>
        public static object ReadParameter(TdsReader r)
        {
            byte type = r.Byte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                {
                    r.Byte();
                    int len = r.Byte();
                    if (len == 0)
                    {
                        return null;
                    }
                    long v = 0;
                    for (int i = 0; i < len; i++)
                    {
                        v |= (long)r.Byte() << (8 * i);
                    }
                    if (len < 8)
                    {
                        int shift = 64 - 8 * len;
                        v = type == 0x68 ? v : (v << shift) >> shift;
                    }
                    return v;
                }
                // Decimal and numeric parameters come back as a double here, so digits beyond a
                // double's precision are lost; SQL Server keeps the exact value.
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                {
                    r.Byte();
                    r.Byte();
                    int scale = r.Byte();
                    int len = r.Byte();
                    if (len == 0)
                    {
                        return null;
                    }
                    bool positive = r.Byte() == 1;
                    byte[] magnitude = new byte[len];
                    for (int i = 0; i < len - 1; i++)
                    {
                        magnitude[i] = r.Byte();
                    }
                    double v = (double)new BigInteger(magnitude) / Math.Pow(10, scale);
                    return positive ? v : -v;
                }
                case 0x6D: // FLTN
                {
                    r.Byte();
                    int len = r.Byte();
                    if (len == 0)
                    {
                        return null;
                    }
                    return len == 4 ? (double)BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.ToDouble(r.Bytes(8), 0);
                }
                case 0x6F: // DATETIMN
                {
                    r.Byte();
                    int len = r.Byte();
                    if (len == 0)
                    {
                        return null;
                    }
                    long high = r.Int();
                    long low = (uint)r.Int();
                    return DateTimeText(FromTdsDateTime((high << 32) | low));
                }
                case 0xE7: // NVARCHAR
                case 0xA7: // BIGVARCHAR
                case 0xA5: // BIGVARBINARY
                {
                    ushort max = r.UShort();
                    bool binary = type == 0xA5;
                    if (!binary)
                    {
                        r.Bytes(5);
                    }
                    byte[] data = max == 0xFFFF ? r.Plp() : r.UShortBytes();
                    if (data == null)
                    {
                        return null;
                    }
                    if (binary)
                    {
                        return data;
                    }
                    // varchar parameters are decoded as Latin-1 here whatever collation they
                    // carry, while SQL Server uses the collation's code page.
                    return type == 0xE7 ? System.Text.Encoding.Unicode.GetString(data) : System.Text.Encoding.Latin1.GetString(data);
                }
                default:
                    throw new SqlFailure("Unsupported parameter type 0x" + type.ToString("X2") + ".");
            }
        }
    }
}
