// SQL Server stand-in: the token stream of a TDS response ([MS-TDS] 2.2.7) and the wire form of values.
using System.Numerics;
using System.Text;
using System.Globalization;

namespace SqlServerStandIn;

/// <summary>The wire type of a column or parameter (TYPE_INFO).</summary>
sealed class WireType
{
    public byte Type;     // TDS type code
    public int MaxLen;    // length byte / USHORTLEN / LONGLEN value of TYPE_INFO
    public byte Precision, Scale;
    public bool Plp => MaxLen == 0xFFFF && (Type == Tds.NVARCHAR || Type == Tds.BIGVARBINARY);

    /// <summary>Maps the engine's kind to what the client sees. All character types go out as Unicode.</summary>
    public static WireType Of(SqlKind kind, int length, byte precision, byte scale)
    {
        WireType T(byte t, int len, byte p = 0, byte s = 0) => new WireType { Type = t, MaxLen = len, Precision = p, Scale = s };
        switch (kind)
        {
            case SqlKind.Int: return T(Tds.INTN, 4);
            case SqlKind.BigInt: return T(Tds.INTN, 8);
            case SqlKind.SmallInt: return T(Tds.INTN, 2);
            case SqlKind.TinyInt: return T(Tds.INTN, 1);
            case SqlKind.Bit: return T(Tds.BITN, 1);
            case SqlKind.Decimal:
                {
                    byte p = precision < 1 ? (byte)18 : Math.Min(precision, (byte)38);
                    byte s = Math.Min(scale, p);
                    return T(Tds.DECIMALN, p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17, p, s);
                }
            case SqlKind.Money: return T(Tds.MONEYN, 8);
            case SqlKind.Float: return T(Tds.FLTN, 8);
            case SqlKind.Real: return T(Tds.FLTN, 4);
            case SqlKind.DateTime: return T(Tds.DATETIMN, 8);
            case SqlKind.SmallDateTime: return T(Tds.DATETIMN, 4);
            case SqlKind.NChar:
            case SqlKind.Char:
                return length > 0 && length <= 4000 ? T(Tds.NCHAR, length * 2) : T(Tds.NVARCHAR, 0xFFFF);
            case SqlKind.NVarChar:
            case SqlKind.VarChar:
                return T(Tds.NVARCHAR, length > 0 && length <= 4000 ? length * 2 : 0xFFFF);
            case SqlKind.NText:
            case SqlKind.Text: return T(Tds.NTEXT, 0x7FFFFFFE);
            case SqlKind.UniqueIdentifier: return T(Tds.GUID, 16);
            case SqlKind.VarBinary: return T(Tds.BIGVARBINARY, length > 0 && length <= 8000 ? length : 0xFFFF);
            case SqlKind.Image: return T(Tds.IMAGE, 0x7FFFFFFF);
        }
        throw new NotSupportedException("type " + kind);
    }

    public static WireType Of(ColumnInfo c) => Of(c.Kind, c.Length, c.Precision, c.Scale);
    public static WireType Of(Parameter p) => Of(p.Kind, p.Length, p.Precision, p.Scale);
}

static class Tds
{
    // type codes
    public const byte NULLTYPE = 0x1F, INT1 = 0x30, BIT = 0x32, INT2 = 0x34, INT4 = 0x38, DATETIM4 = 0x3A, FLT4 = 0x3B,
        MONEY = 0x3C, DATETIME = 0x3D, FLT8 = 0x3E, MONEY4 = 0x7A, INT8 = 0x7F,
        GUID = 0x24, INTN = 0x26, DECIMAL = 0x37, NUMERIC = 0x3F, BITN = 0x68, DECIMALN = 0x6A, NUMERICN = 0x6C,
        FLTN = 0x6D, MONEYN = 0x6E, DATETIMN = 0x6F, DATEN = 0x28, TIMEN = 0x29, DATETIME2N = 0x2A, DATETIMEOFFSETN = 0x2B,
        CHAR = 0x2F, VARCHAR = 0x27, BINARY = 0x2D, VARBINARY = 0x25,
        BIGVARBINARY = 0xA5, BIGVARCHAR = 0xA7, BIGBINARY = 0xAD, BIGCHAR = 0xAF, NVARCHAR = 0xE7, NCHAR = 0xEF,
        TEXT = 0x23, IMAGE = 0x22, NTEXT = 0x63;
    // DONE status
    public const ushort DONE_FINAL = 0, DONE_MORE = 1, DONE_ERROR = 2, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
    public const byte TOKEN_DONE = 0xFD, TOKEN_DONEPROC = 0xFE, TOKEN_DONEINPROC = 0xFF;
    /// <summary>Chinese_PRC_CI_AS: LCID 0x0804, ignore case/kana/width, sort id 0.</summary>
    public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    public static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
}

/// <summary>Builds the token stream of one response in memory.</summary>
sealed class TdsResponse
{
    readonly MemoryStream ms = new();
    public int Length => (int)ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public void Truncate(int length) { ms.SetLength(length); ms.Position = length; }

    public void Byte(int b) => ms.WriteByte((byte)b);
    public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
    public void UShort(int v) { Byte(v); Byte(v >> 8); }
    public void Int(int v) { UShort(v); UShort(v >> 16); }
    public void Long(long v) { Int((int)v); Int((int)(v >> 32)); }
    /// <summary>B_VARCHAR: length in characters (one byte), UTF-16.</summary>
    public void BVarChar(string s) { s ??= ""; if (s.Length > 255) s = s[..255]; Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    /// <summary>US_VARCHAR: length in characters (two bytes), UTF-16.</summary>
    public void USVarChar(string s) { s ??= ""; if (s.Length > 65535) s = s[..65535]; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>Writes a token with a two-byte length before its body.</summary>
    void Sized(byte token, Action body)
    {
        Byte(token);
        long at = ms.Position;
        UShort(0);
        body();
        long end = ms.Position;
        int len = (int)(end - at - 2);
        ms.Position = at; UShort(len); ms.Position = end;
    }

    public void EnvChange(byte type, string newValue, string oldValue) =>
        Sized(0xE3, () => { Byte(type); BVarChar(newValue); BVarChar(oldValue); });

    public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue) =>
        Sized(0xE3, () => { Byte(type); Byte(newValue.Length); Bytes(newValue); Byte(oldValue.Length); Bytes(oldValue); });

    public void LoginAck(uint tdsVersion) => Sized(0xAD, () =>
    {
        Byte(1); // SQL_TSQL
        Byte((int)(tdsVersion >> 24)); Byte((int)(tdsVersion >> 16)); Byte((int)(tdsVersion >> 8)); Byte((int)tdsVersion);
        BVarChar("Microsoft SQL Server");
        Byte(15); Byte(0); Byte(0x07); Byte(0xD0); // 15.0.2000
    });

    public void Error(SqlError e, string proc) => Sized(0xAA, () =>
    {
        Int(e.Number); Byte(e.State); Byte(e.Class);
        USVarChar(e.Message); BVarChar("SQLSTANDIN"); BVarChar(proc ?? ""); Int(e.Line);
    });

    public void Done(byte token, ushort status, ushort curCmd, long count)
    {
        Byte(token); UShort(status); UShort(curCmd); Long(count);
    }

    public void ReturnStatus(int value) { Byte(0x79); Int(value); }

    public void ReturnValue(int ordinal, string name, WireType t, object value)
    {
        Byte(0xAC); UShort(ordinal); BVarChar(name); Byte(1); Int(0); UShort(1);
        TypeInfo(t); Value(t, value);
    }

    public void TypeInfo(WireType t)
    {
        Byte(t.Type);
        switch (t.Type)
        {
            case Tds.NVARCHAR: case Tds.NCHAR: UShort(t.MaxLen); Bytes(Tds.Collation); break;
            case Tds.BIGVARBINARY: UShort(t.MaxLen); break;
            case Tds.NTEXT: Int(t.MaxLen); Bytes(Tds.Collation); break;
            case Tds.IMAGE: Int(t.MaxLen); break;
            case Tds.DECIMALN: Byte(t.MaxLen); Byte(t.Precision); Byte(t.Scale); break;
            default: Byte(t.MaxLen); break;
        }
    }

    /// <summary>A result set: COLMETADATA, one ROW per row, then the DONE the caller writes.</summary>
    public void Rows(ResultSet rs)
    {
        var types = rs.Columns.Select(WireType.Of).ToArray();
        // a value longer than the declared length makes its column (max); a wider decimal widens its precision
        for (int i = 0; i < types.Length; i++)
        {
            var t = types[i];
            if (t.Type is not (Tds.NVARCHAR or Tds.NCHAR or Tds.BIGVARBINARY or Tds.DECIMALN) || t.Plp) continue;
            foreach (var row in rs.Rows)
            {
                object v = i < row.Length ? row[i] : DBNull.Value;
                if (v == null || v is DBNull) continue;
                if (t.Type == Tds.DECIMALN)
                {
                    int digits = Math.Abs(Math.Truncate(Dec(v))).ToString(CultureInfo.InvariantCulture).TrimStart('0').Length + t.Scale;
                    if (digits > t.Precision) types[i] = t = WireType.Of(SqlKind.Decimal, 0, (byte)Math.Min(38, digits), t.Scale);
                    continue;
                }
                int bytes = t.Type == Tds.BIGVARBINARY ? (v as byte[])?.Length ?? 16 : Str(v).Length * 2;
                if (bytes > t.MaxLen) { types[i] = new WireType { Type = t.Type == Tds.NCHAR ? Tds.NVARCHAR : t.Type, MaxLen = 0xFFFF }; break; }
            }
        }
        Byte(0x81);
        UShort(types.Length);
        for (int i = 0; i < types.Length; i++)
        {
            Int(0); // user type
            UShort(rs.Columns[i].Nullable ? 0x0009 : 0x0008); // nullable, updateable unknown
            TypeInfo(types[i]);
            if (types[i].Type is Tds.NTEXT or Tds.IMAGE) Byte(0); // no table name parts
            BVarChar(rs.Columns[i].Name);
        }
        foreach (var row in rs.Rows)
        {
            Byte(0xD1);
            for (int i = 0; i < types.Length; i++) Value(types[i], i < row.Length ? row[i] : DBNull.Value);
        }
    }

    static string Str(object v) => v switch
    {
        string s => s,
        DateTime d => d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
        bool b => b ? "1" : "0",
        byte[] b => Encoding.Unicode.GetString(b),
        _ => Convert.ToString(v, CultureInfo.InvariantCulture)
    };

    static long Int64(object v) => v switch
    {
        bool b => b ? 1 : 0,
        string s => long.Parse(s.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture),
        double or float or decimal => (long)Math.Truncate(Convert.ToDecimal(v, CultureInfo.InvariantCulture)),
        _ => Convert.ToInt64(v, CultureInfo.InvariantCulture)
    };

    static decimal Dec(object v) => v switch
    {
        bool b => b ? 1 : 0,
        string s => decimal.Parse(s.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture),
        _ => Convert.ToDecimal(v, CultureInfo.InvariantCulture)
    };

    static DateTime Date(object v) => v switch
    {
        DateTime d => d,
        string s => DateTime.Parse(s, CultureInfo.InvariantCulture),
        _ => Tds.Epoch1900.AddDays(Convert.ToDouble(v, CultureInfo.InvariantCulture))
    };

    /// <summary>One value in the wire form of its type (ROW / RETURNVALUE).</summary>
    public void Value(WireType t, object v)
    {
        bool isNull = v == null || v is DBNull;
        switch (t.Type)
        {
            case Tds.INTN:
                if (isNull) { Byte(0); break; }
                long n = Int64(v);
                if (t.MaxLen < 8 && (t.MaxLen == 1 ? n is < 0 or > 255 : n != (t.MaxLen == 2 ? (short)n : (int)n)))
                    throw new OverflowException($"Arithmetic overflow error converting expression to data type {(t.MaxLen == 1 ? "tinyint" : t.MaxLen == 2 ? "smallint" : "int")} (value {n}).");
                Byte(t.MaxLen);
                for (int i = 0; i < t.MaxLen; i++) Byte((int)(n >> (8 * i)));
                break;
            case Tds.BITN:
                if (isNull) { Byte(0); break; }
                Byte(1);
                Byte(v is string bs ? (bs.Trim() is "0" or "" || bs.Trim().Equals("false", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                                    : Convert.ToBoolean(v, CultureInfo.InvariantCulture) ? 1 : 0);
                break;
            case Tds.DECIMALN:
                {
                    if (isNull) { Byte(0); break; }
                    decimal d = Math.Round(Dec(v), t.Scale, MidpointRounding.AwayFromZero);
                    int[] bits = decimal.GetBits(d);
                    int sc = (bits[3] >> 16) & 0xFF;
                    var mag = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                    mag *= BigInteger.Pow(10, t.Scale - sc);
                    var mb = mag.ToByteArray(isUnsigned: true, isBigEndian: false);
                    Byte(t.MaxLen); Byte(d < 0 ? 0 : 1);
                    for (int i = 0; i < t.MaxLen - 1; i++) Byte(i < mb.Length ? mb[i] : 0);
                    break;
                }
            case Tds.MONEYN:
                {
                    if (isNull) { Byte(0); break; }
                    long m = (long)Math.Round(Dec(v) * 10000m, MidpointRounding.AwayFromZero);
                    Byte(8); Int((int)(m >> 32)); Int((int)m);
                    break;
                }
            case Tds.FLTN:
                if (isNull) { Byte(0); break; }
                double f = v is string fs ? double.Parse(fs.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture) : Convert.ToDouble(v, CultureInfo.InvariantCulture);
                Byte(t.MaxLen);
                Bytes(t.MaxLen == 4 ? BitConverter.GetBytes((float)f) : BitConverter.GetBytes(f));
                break;
            case Tds.DATETIMN:
                {
                    if (isNull) { Byte(0); break; }
                    DateTime d = Date(v);
                    if (d < Tds.Epoch1900 && t.MaxLen == 4) d = Tds.Epoch1900;
                    int days = (d.Date - Tds.Epoch1900).Days;
                    if (t.MaxLen == 4)
                    {
                        int min = (int)Math.Round(d.TimeOfDay.TotalMinutes);
                        if (min >= 1440) { days++; min = 0; }
                        Byte(4); UShort(days); UShort(min);
                    }
                    else
                    {
                        long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        Byte(8); Int(days); Int((int)ticks);
                    }
                    break;
                }
            case Tds.GUID:
                if (isNull) { Byte(0); break; }
                Byte(16);
                Bytes(v is Guid g ? g.ToByteArray() : v is byte[] gb && gb.Length == 16 ? gb : Guid.Parse(Str(v)).ToByteArray());
                break;
            case Tds.NVARCHAR:
            case Tds.NCHAR:
            case Tds.BIGVARBINARY:
                {
                    byte[] data = isNull ? null : t.Type == Tds.BIGVARBINARY ? Bin(v) : Encoding.Unicode.GetBytes(Str(v));
                    if (t.Plp)
                    {
                        if (data == null) { Long(-1); break; }
                        Long(data.Length);
                        if (data.Length > 0) { Int(data.Length); Bytes(data); }
                        Int(0);
                    }
                    else if (data == null) UShort(0xFFFF);
                    else { UShort(data.Length); Bytes(data); }
                    break;
                }
            case Tds.NTEXT:
            case Tds.IMAGE:
                {
                    if (isNull) { Byte(0); break; }
                    byte[] data = t.Type == Tds.IMAGE ? Bin(v) : Encoding.Unicode.GetBytes(Str(v));
                    Byte(16); Bytes(new byte[16]); Bytes(new byte[8]); // text pointer, timestamp
                    Int(data.Length); Bytes(data);
                    break;
                }
            default: throw new NotSupportedException("wire type " + t.Type);
        }
    }

    static byte[] Bin(object v) => v switch
    {
        byte[] b => b,
        Guid g => g.ToByteArray(),
        string s => Encoding.Unicode.GetBytes(s),
        _ => throw new InvalidCastException("not binary: " + v.GetType().Name)
    };
}
