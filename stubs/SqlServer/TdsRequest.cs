// SQL Server stand-in: reading the client's messages ([MS-TDS] 2.2.6): LOGIN7 fields and RPC parameters.
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>A cursor over one client message (all its packets joined).</summary>
sealed class TdsRequest
{
    public readonly byte[] Data;
    public int Pos;
    public TdsRequest(byte[] data) { Data = data; }
    public bool More => Pos < Data.Length;

    public byte Byte() => Data[Pos++];
    public ushort UShort() { Pos += 2; return (ushort)(Data[Pos - 2] | Data[Pos - 1] << 8); }
    public int Int() { Pos += 4; return BitConverter.ToInt32(Data, Pos - 4); }
    public long Long() { Pos += 8; return BitConverter.ToInt64(Data, Pos - 8); }
    public byte[] Bytes(int n)
    {
        if (n < 0 || Pos + n > Data.Length) throw new InvalidDataException("message too short");
        var b = new byte[n]; Array.Copy(Data, Pos, b, 0, n); Pos += n; return b;
    }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Unicode(Byte());

    /// <summary>ALL_HEADERS (TDS 7.2+) before a batch, an RPC or a transaction request: skipped.</summary>
    public void SkipAllHeaders()
    {
        if (Data.Length < 4) return;
        int total = BitConverter.ToInt32(Data, 0);
        if (total >= 4 && total <= Data.Length) Pos = total;
    }

    /// <summary>One RPC parameter: B_VARCHAR name, status flags, TYPE_INFO, value.</summary>
    public (Parameter p, byte[] collation) Param()
    {
        var p = new Parameter { Name = BVarChar() };
        p.IsOutput = (Byte() & 1) != 0;
        byte type = Byte();
        int len = 0; byte timeScale = 0; byte[] coll = null;
        switch (type)
        {
            case Tds.NULLTYPE: len = 0; break;
            case Tds.INT1: case Tds.BIT: len = 1; break;
            case Tds.INT2: len = 2; break;
            case Tds.INT4: case Tds.DATETIM4: case Tds.FLT4: case Tds.MONEY4: len = 4; break;
            case Tds.MONEY: case Tds.DATETIME: case Tds.FLT8: case Tds.INT8: len = 8; break;
            case Tds.GUID: case Tds.INTN: case Tds.BITN: case Tds.FLTN: case Tds.MONEYN: case Tds.DATETIMN:
            case Tds.VARBINARY: case Tds.BINARY: case Tds.VARCHAR: case Tds.CHAR:
                len = Byte(); break;
            case Tds.DECIMAL: case Tds.NUMERIC: case Tds.DECIMALN: case Tds.NUMERICN:
                len = Byte(); p.Precision = Byte(); p.Scale = Byte(); break;
            case Tds.DATEN: break;
            case Tds.TIMEN: case Tds.DATETIME2N: case Tds.DATETIMEOFFSETN: timeScale = Byte(); break;
            case Tds.BIGVARBINARY: case Tds.BIGBINARY: len = UShort(); break;
            case Tds.BIGVARCHAR: case Tds.BIGCHAR: case Tds.NVARCHAR: case Tds.NCHAR: len = UShort(); coll = Bytes(5); break;
            case Tds.IMAGE: len = Int(); break;
            case Tds.TEXT: case Tds.NTEXT: len = Int(); coll = Bytes(5); break;
            default: throw new NotSupportedException($"parameter {p.Name}: TDS type 0x{type:X2} is not supported");
        }
        bool plp = len == 0xFFFF && type is Tds.BIGVARBINARY or Tds.BIGVARCHAR or Tds.NVARCHAR;
        p.Kind = type switch
        {
            Tds.INT1 => SqlKind.TinyInt, Tds.INT2 => SqlKind.SmallInt, Tds.INT4 => SqlKind.Int, Tds.INT8 => SqlKind.BigInt,
            Tds.INTN => len switch { 1 => SqlKind.TinyInt, 2 => SqlKind.SmallInt, 8 => SqlKind.BigInt, _ => SqlKind.Int },
            Tds.BIT or Tds.BITN => SqlKind.Bit,
            Tds.DECIMAL or Tds.NUMERIC or Tds.DECIMALN or Tds.NUMERICN => SqlKind.Decimal,
            Tds.MONEY or Tds.MONEY4 or Tds.MONEYN => SqlKind.Money,
            Tds.FLT4 => SqlKind.Real, Tds.FLT8 => SqlKind.Float,
            Tds.FLTN => len == 4 ? SqlKind.Real : SqlKind.Float,
            Tds.DATETIM4 => SqlKind.SmallDateTime,
            Tds.DATETIMN => len == 4 ? SqlKind.SmallDateTime : SqlKind.DateTime,
            Tds.GUID => SqlKind.UniqueIdentifier,
            Tds.NVARCHAR => SqlKind.NVarChar, Tds.NCHAR => SqlKind.NChar,
            Tds.BIGVARCHAR or Tds.VARCHAR => SqlKind.VarChar, Tds.BIGCHAR or Tds.CHAR => SqlKind.Char,
            Tds.NTEXT => SqlKind.NText, Tds.TEXT => SqlKind.Text, Tds.IMAGE => SqlKind.Image,
            Tds.BIGVARBINARY or Tds.BIGBINARY or Tds.VARBINARY or Tds.BINARY => SqlKind.VarBinary,
            Tds.NULLTYPE => SqlKind.NVarChar,
            _ => SqlKind.DateTime // date, time, datetime2, datetimeoffset
        };
        p.Length = type switch
        {
            Tds.NVARCHAR or Tds.NCHAR => plp ? -1 : len / 2,
            Tds.BIGVARCHAR or Tds.BIGCHAR or Tds.VARCHAR or Tds.CHAR or Tds.BIGVARBINARY or Tds.BIGBINARY or Tds.VARBINARY or Tds.BINARY => plp ? -1 : len,
            _ => -1
        };

        // the value
        byte[] v;
        if (plp) v = Plp();
        else switch (type)
        {
            case Tds.NULLTYPE: v = null; break;
            case Tds.INT1: case Tds.BIT: case Tds.INT2: case Tds.INT4: case Tds.DATETIM4: case Tds.FLT4: case Tds.MONEY4:
            case Tds.MONEY: case Tds.DATETIME: case Tds.FLT8: case Tds.INT8:
                v = Bytes(len); break;
            case Tds.BIGVARBINARY: case Tds.BIGBINARY: case Tds.BIGVARCHAR: case Tds.BIGCHAR: case Tds.NVARCHAR: case Tds.NCHAR:
                { int n = UShort(); v = n == 0xFFFF ? null : Bytes(n); break; }
            case Tds.IMAGE: case Tds.TEXT: case Tds.NTEXT:
                { int n = Int(); v = n == -1 ? null : Bytes(n); break; }
            default:
                { int n = Byte(); v = n == 0 && type is not (Tds.VARCHAR or Tds.CHAR or Tds.VARBINARY or Tds.BINARY) ? null : Bytes(n); break; }
        }
        p.Value = v == null ? DBNull.Value : Decode(type, p, v, coll, timeScale);
        return (p, coll);
    }

    /// <summary>PLP_BODY: total length, chunks, terminator.</summary>
    byte[] Plp()
    {
        long total = Long();
        if (total == -1) return null;
        var ms = new MemoryStream();
        while (true)
        {
            int n = Int();
            if (n == 0) break;
            ms.Write(Data, Pos, n); Pos += n;
        }
        return ms.ToArray();
    }

    static object Decode(byte type, Parameter p, byte[] v, byte[] coll, byte timeScale)
    {
        switch (p.Kind)
        {
            case SqlKind.TinyInt: return v[0];
            case SqlKind.SmallInt: return BitConverter.ToInt16(v);
            case SqlKind.Int: return BitConverter.ToInt32(v);
            case SqlKind.BigInt: return BitConverter.ToInt64(v);
            case SqlKind.Bit: return v[0] != 0;
            case SqlKind.Real: return BitConverter.ToSingle(v);
            case SqlKind.Float: return BitConverter.ToDouble(v);
            case SqlKind.Money:
                return v.Length == 4 ? BitConverter.ToInt32(v) / 10000m
                    : ((long)BitConverter.ToInt32(v, 0) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m;
            case SqlKind.Decimal:
                {
                    var mag = new BigInteger(v.AsSpan(1), isUnsigned: true);
                    decimal d;
                    if (mag.GetByteCount(true) <= 12)
                    {
                        var b = new byte[12]; mag.TryWriteBytes(b, out _, isUnsigned: true);
                        d = new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), false, p.Scale);
                    }
                    else d = (decimal)((double)mag / Math.Pow(10, p.Scale));
                    return v[0] == 0 ? -d : d;
                }
            case SqlKind.SmallDateTime:
                return Tds.Epoch1900.AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2));
            case SqlKind.DateTime:
                if (type is Tds.DATETIME or Tds.DATETIMN)
                    return Tds.Epoch1900.AddDays(BitConverter.ToInt32(v, 0))
                        .AddTicks((long)Math.Round(BitConverter.ToUInt32(v, 4) * (TimeSpan.TicksPerSecond / 300.0)));
                return NewDate(type, timeScale, v);
            case SqlKind.UniqueIdentifier: return new Guid(v);
            case SqlKind.NVarChar: case SqlKind.NChar: case SqlKind.NText: return Encoding.Unicode.GetString(v);
            case SqlKind.VarChar: case SqlKind.Char: case SqlKind.Text: return CodePage(coll).GetString(v);
            default: return v;
        }
    }

    /// <summary>date, time, datetime2, datetimeoffset (the offset is dropped: local time of the value).</summary>
    static DateTime NewDate(byte type, byte scale, byte[] v)
    {
        int tlen = type == Tds.DATEN ? 0 : scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
        long t = 0;
        for (int i = tlen - 1; i >= 0; i--) t = t << 8 | v[i];
        long ticks = t * (long)Math.Pow(10, 7 - scale);
        if (type == Tds.TIMEN) return Tds.Epoch1900.AddTicks(ticks);
        int days = v[tlen] | v[tlen + 1] << 8 | v[tlen + 2] << 16;
        var d = DateTime.MinValue.AddDays(days).AddTicks(ticks);
        if (type == Tds.DATETIMEOFFSETN) d = d.AddMinutes(BitConverter.ToInt16(v, tlen + 3));
        return d;
    }

    /// <summary>The code page of a collation (its LCID), 936 when unknown.</summary>
    static Encoding CodePage(byte[] coll)
    {
        try
        {
            if (coll != null && coll[4] == 0)
            {
                int lcid = coll[0] | coll[1] << 8 | (coll[2] & 0x0F) << 16;
                int cp = System.Globalization.CultureInfo.GetCultureInfo(lcid).TextInfo.ANSICodePage;
                if (cp > 0) return Encoding.GetEncoding(cp);
            }
        }
        catch (Exception) { }
        return Encoding.GetEncoding(936);
    }
}
