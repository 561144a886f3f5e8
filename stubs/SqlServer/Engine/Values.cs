// Part of the SQL Server stand-in (for this project's tests and runs), written from the callers and public documentation.
// T-SQL types, value conversions and the SQLite functions that give SQLite SQL Server's behaviour.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine;

/// <summary>An error with a SQL Server number and message; the batch stops on it.</summary>
public sealed class TsqlException : Exception
{
    public readonly int Number;
    public TsqlException(int number, string message) : base(message) { Number = number; }
    public static TsqlException Unsupported(string what) =>
        new(50000, "The SQL Server stand-in does not support this T-SQL: " + what);
    /// <summary>Message form used inside SQLite functions, so the number survives SQLite's error text.</summary>
    public string Encoded => "\u0001" + Number + "\u0001" + Message;
}

/// <summary>A T-SQL data type: the name as SQL Server writes it, its length / precision / scale and its SqlKind.</summary>
internal sealed class TypeSpec
{
    public readonly string Base;      // lower case: int, nvarchar, decimal, datetime ...
    public readonly int Length;       // characters or bytes; -1 = max; 0 = not given
    public readonly byte Precision, Scale;
    public readonly SqlKind Kind;

    static readonly ConcurrentDictionary<string, TypeSpec> Cache = new(StringComparer.OrdinalIgnoreCase);
    public static readonly TypeSpec Int = Parse("int"), BigInt = Parse("bigint"), Bit = Parse("bit"),
        Float = Parse("float"), DateTime = Parse("datetime"), NVarChar = Parse("nvarchar(4000)"),
        VarChar = Parse("varchar(8000)"), Ident = Parse("decimal(38,0)"), Guid = Parse("uniqueidentifier");

    TypeSpec(string b, int len, byte p, byte s)
    {
        Base = b; Length = len; Precision = p; Scale = s;
        Kind = b switch
        {
            "int" or "integer" => SqlKind.Int, "bigint" => SqlKind.BigInt, "smallint" => SqlKind.SmallInt,
            "tinyint" => SqlKind.TinyInt, "bit" => SqlKind.Bit, "decimal" or "numeric" => SqlKind.Decimal,
            "money" or "smallmoney" => SqlKind.Money, "float" => SqlKind.Float, "real" => SqlKind.Real,
            "smalldatetime" => SqlKind.SmallDateTime,
            "datetime" or "datetime2" or "date" or "time" or "datetimeoffset" => SqlKind.DateTime,
            "varchar" => SqlKind.VarChar, "nchar" => SqlKind.NChar, "char" => SqlKind.Char,
            "ntext" or "xml" => SqlKind.NText, "text" => SqlKind.Text, "uniqueidentifier" => SqlKind.UniqueIdentifier,
            "varbinary" or "binary" or "timestamp" or "rowversion" => SqlKind.VarBinary, "image" => SqlKind.Image,
            _ => SqlKind.NVarChar
        };
    }

    /// <summary>Reads a declared type such as "nvarchar(50)", "decimal(18, 2)", "varchar(max)", "INTEGER".</summary>
    public static TypeSpec Parse(string decl)
    {
        if (string.IsNullOrWhiteSpace(decl)) return null;
        return Cache.GetOrAdd(decl, d =>
        {
            var m = Regex.Match(d.Trim().ToLowerInvariant(), @"^\[?([a-z0-9_ ]+?)\]?\s*(?:\(\s*(max|-?\d+)\s*(?:,\s*(\d+)\s*)?\))?$");
            if (!m.Success) return new TypeSpec("nvarchar", 4000, 0, 0);
            string b = m.Groups[1].Value.Trim();
            if (b == "double precision") b = "float";
            if (b == "sysname") return new TypeSpec("nvarchar", 128, 0, 0);
            if (b == "character varying") b = "varchar";
            string a1 = m.Groups[2].Value, a2 = m.Groups[3].Value;
            int len = a1 == "max" ? -1 : a1 == "" ? 0 : int.Parse(a1);
            switch (b)
            {
                case "decimal": case "numeric": case "dec":
                    return new TypeSpec(b == "dec" ? "decimal" : b, 0, (byte)(a1 == "" ? 18 : len), (byte)(a2 == "" ? 0 : int.Parse(a2)));
                case "money": return new TypeSpec(b, 0, 19, 4);
                case "smallmoney": return new TypeSpec(b, 0, 10, 4);
                case "varchar": case "nvarchar": case "char": case "nchar": case "varbinary": case "binary":
                    return new TypeSpec(b, len == 0 ? 1 : len, 0, 0);
                default: return new TypeSpec(b, len, 0, 0);
            }
        });
    }

    /// <summary>A type as written in a CAST/CONVERT/DECLARE/CREATE TABLE: CONVERT(varchar, x) has length 30.</summary>
    public static TypeSpec FromRef(DataTypeReference dt, bool inConvert = false)
    {
        string name = dt.Name.BaseIdentifier.Value;
        var ps = dt is ParameterizedDataTypeReference p ? p.Parameters : null;
        if (ps == null || ps.Count == 0)
        {
            string b = name.ToLowerInvariant();
            if (inConvert && (b is "varchar" or "nvarchar" or "char" or "nchar" or "varbinary")) return Parse(name + "(30)");
            return Parse(name);
        }
        return Parse(name + "(" + string.Join(",", ps.Select(x => x is MaxLiteral ? "max" : x.Value)) + ")");
    }

    public static TypeSpec FromKind(SqlKind k, int length, byte precision, byte scale) => k switch
    {
        SqlKind.Decimal => Parse($"decimal({Math.Max((int)precision, 1)},{scale})"),
        SqlKind.NVarChar or SqlKind.VarChar or SqlKind.NChar or SqlKind.Char or SqlKind.VarBinary =>
            Parse(k.ToString().ToLowerInvariant() + "(" + (length <= 0 ? "max" : length.ToString()) + ")"),
        _ => Parse(k.ToString().ToLowerInvariant())
    };

    public bool IsString => Base is "varchar" or "nvarchar" or "char" or "nchar" or "text" or "ntext" or "xml";
    public bool IsUnicode => Base is "nvarchar" or "nchar" or "ntext" or "xml";
    public bool IsNumeric => Kind is SqlKind.Int or SqlKind.BigInt or SqlKind.SmallInt or SqlKind.TinyInt or SqlKind.Bit
        or SqlKind.Decimal or SqlKind.Money or SqlKind.Float or SqlKind.Real;
    public bool IsInteger => Kind is SqlKind.Int or SqlKind.BigInt or SqlKind.SmallInt or SqlKind.TinyInt or SqlKind.Bit;
    public bool IsDate => Kind is SqlKind.DateTime or SqlKind.SmallDateTime;
    public bool IsBinary => Kind is SqlKind.VarBinary or SqlKind.Image;

    /// <summary>SQL Server's data type precedence: the higher wins in an expression.</summary>
    public int Rank => Base switch
    {
        "datetimeoffset" => 30, "datetime2" => 29, "datetime" => 28, "smalldatetime" => 27, "date" => 26, "time" => 25,
        "float" => 24, "real" => 23, "decimal" or "numeric" => 22, "money" => 21, "smallmoney" => 20, "bigint" => 19,
        "int" or "integer" => 18, "smallint" => 17, "tinyint" => 16, "bit" => 15, "ntext" => 14, "text" => 13,
        "image" => 12, "uniqueidentifier" => 11, "nvarchar" => 10, "nchar" => 9, "varchar" => 8, "char" => 7,
        _ => 1
    };

    public static TypeSpec Higher(TypeSpec a, TypeSpec b) => a == null ? b : b == null ? a : b.Rank > a.Rank ? b : a;

    public override string ToString() => Base switch
    {
        "decimal" or "numeric" => $"{Base}({Precision},{Scale})",
        _ when Length != 0 && (IsString || Base is "varbinary" or "binary") && Base is not ("text" or "ntext" or "xml") =>
            $"{Base}({(Length < 0 ? "max" : Length.ToString())})",
        _ => Base
    };

    public ColumnInfo ToColumn(string name)
    {
        var c = new ColumnInfo { Name = name, Kind = Kind, Length = -1, Precision = Precision, Scale = Scale };
        if (Kind is SqlKind.NVarChar or SqlKind.VarChar or SqlKind.NChar or SqlKind.Char or SqlKind.VarBinary)
            c.Length = Length == 0 ? (Kind == SqlKind.NVarChar || Kind == SqlKind.NChar ? 4000 : 8000) : Length;
        if (Kind == SqlKind.Money) { c.Precision = 19; c.Scale = 4; }
        if (Kind == SqlKind.Decimal && Precision == 0) c.Precision = 18;
        return c;
    }
}

/// <summary>Conversions between .NET values, SQLite storage values and SQL Server's rules.</summary>
internal static class Values
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>A .NET value (parameter) as SQLite stores it: long, double, string, byte[] or null.</summary>
    public static object ToDb(object v) => v switch
    {
        null or DBNull => null,
        string s => s,
        int or long or short or byte or sbyte or uint or ushort => Convert.ToInt64(v),
        ulong u => (long)u,
        bool b => b ? 1L : 0L,
        decimal d => d == Math.Round(d) && Math.Abs(d) < long.MaxValue ? (object)(long)d : (double)d,
        double or float => Convert.ToDouble(v),
        DateTime dt => dt.ToString(DateFormat, Inv),
        DateTimeOffset dto => dto.DateTime.ToString(DateFormat, Inv),
        TimeSpan ts => new DateTime(1900, 1, 1).Add(ts).ToString(DateFormat, Inv),
        Guid g => g.ToString("D").ToUpperInvariant(),
        byte[] bytes => bytes,
        char c => c.ToString(),
        _ => v.ToString()
    };

    /// <summary>A SQLite value as the .NET type of the SQL Server type (what the client receives).</summary>
    public static object FromDb(object v, TypeSpec t)
    {
        if (v == null || v is DBNull) return DBNull.Value;
        switch (t.Kind)
        {
            case SqlKind.Int: return checked((int)ToLong(v, t));
            case SqlKind.BigInt: return ToLong(v, t);
            case SqlKind.SmallInt: return checked((short)ToLong(v, t));
            case SqlKind.TinyInt: return checked((byte)ToLong(v, t));
            case SqlKind.Bit: return ToBit(v) != 0;
            case SqlKind.Decimal: return WithScale(ToDecimal(v, t), t.Scale);
            case SqlKind.Money: return WithScale(ToDecimal(v, t), 4);
            case SqlKind.Float: return ToDouble(v, t);
            case SqlKind.Real: return (float)ToDouble(v, t);
            case SqlKind.DateTime: case SqlKind.SmallDateTime: return ToDate(v);
            case SqlKind.UniqueIdentifier: return v is byte[] gb ? new Guid(gb) : Guid.Parse(ToText(v, null));
            case SqlKind.VarBinary: case SqlKind.Image: return v is byte[] b ? b : Encoding.UTF8.GetBytes(ToText(v, null));
            default: return ToText(v, null);
        }
    }

    /// <summary>Fits a value to a column or variable type, as SQL Server converts on INSERT/UPDATE/SET.
    /// strict: a too long string is an error (columns); otherwise it is cut (variables).</summary>
    public static object Store(object v, TypeSpec t, bool strict)
    {
        if (v == null || v is DBNull) return null;
        switch (t.Kind)
        {
            case SqlKind.Int: case SqlKind.BigInt: case SqlKind.SmallInt: case SqlKind.TinyInt:
            {
                long l = ToLong(v, t);
                bool ok = t.Kind switch { SqlKind.Int => l is >= int.MinValue and <= int.MaxValue, SqlKind.SmallInt => l is >= short.MinValue and <= short.MaxValue, SqlKind.TinyInt => l is >= 0 and <= 255, _ => true };
                if (!ok) throw new TsqlException(8115, $"Arithmetic overflow error converting expression to data type {t.Base}.");
                return l;
            }
            case SqlKind.Bit: return ToBit(v);
            case SqlKind.Decimal: case SqlKind.Money:
            {
                decimal d = Math.Round(ToDecimal(v, t), t.Kind == SqlKind.Money ? 4 : t.Scale, MidpointRounding.AwayFromZero);
                if (t.Kind == SqlKind.Decimal && t.Precision > 0 && t.Precision < 29 && Math.Abs(d) >= Pow10(t.Precision - t.Scale))
                    throw new TsqlException(8115, "Arithmetic overflow error converting numeric to data type numeric.");
                return d == Math.Round(d) && Math.Abs(d) < long.MaxValue ? (object)(long)d : (double)d;
            }
            case SqlKind.Float: case SqlKind.Real: return ToDouble(v, t);
            case SqlKind.DateTime: case SqlKind.SmallDateTime: return ToDate(v).ToString(DateFormat, Inv);
            case SqlKind.UniqueIdentifier:
                if (v is byte[] gb && gb.Length == 16) return new Guid(gb).ToString("D").ToUpperInvariant();
                if (!Guid.TryParse(ToText(v, null), out var g))
                    throw new TsqlException(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
                return g.ToString("D").ToUpperInvariant();
            case SqlKind.VarBinary: case SqlKind.Image:
                return v is byte[] ? v : Encoding.UTF8.GetBytes(ToText(v, null));
            default:
            {
                string s = ToText(v, null);
                if (t.Length > 0)
                {
                    bool wide = t.IsUnicode;
                    int len = wide ? s.Length : ByteLength(s);
                    if (len > t.Length)
                    {
                        if (strict) throw new TsqlException(8152, "String or binary data would be truncated.");
                        s = wide ? s.Substring(0, t.Length) : CutBytes(s, t.Length);
                    }
                }
                return s;
            }
        }
    }

    /// <summary>Rounded to the scale and carrying it (3000.5 as decimal(18,2) is 3000.50), as SqlClient gives it.</summary>
    static decimal WithScale(decimal d, int scale) =>
        Math.Round(d, scale, MidpointRounding.AwayFromZero) + new decimal(0, 0, 0, false, (byte)Math.Min(scale, 28));

    static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }

    /// <summary>Bytes a varchar needs (Chinese_PRC code page: two bytes for a non-ASCII character).</summary>
    public static int ByteLength(string s) { int n = 0; foreach (char c in s) n += c < 128 ? 1 : 2; return n; }
    static string CutBytes(string s, int max) { int n = 0, i = 0; for (; i < s.Length; i++) { n += s[i] < 128 ? 1 : 2; if (n > max) break; } return s.Substring(0, i); }

    public static long ToLong(object v, TypeSpec t = null)
    {
        switch (v)
        {
            case long l: return l;
            case double d: return (long)Math.Truncate(d);
            case byte[] b: { long r = 0; foreach (var x in b) r = (r << 8) | x; return r; }
        }
        string s = ToText(v, null).Trim();
        if (s.Length == 0) return 0;
        if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out long n)) return n;
        if (IsStoredDate(s)) return (long)(ToDate(s) - new DateTime(1900, 1, 1)).TotalDays;
        throw new TsqlException(245, $"Conversion failed when converting the varchar value '{s}' to data type {t?.Base ?? "int"}.");
    }

    static long ToBit(object v)
    {
        if (v is string s)
        {
            s = s.Trim();
            if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
            if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0;
            if (double.TryParse(s, NumberStyles.Float, Inv, out double d)) return d != 0 ? 1 : 0;
            throw new TsqlException(245, $"Conversion failed when converting the varchar value '{s}' to data type bit.");
        }
        return ToDouble(v, null) != 0 ? 1 : 0;
    }

    public static decimal ToDecimal(object v, TypeSpec t)
    {
        switch (v)
        {
            case long l: return l;
            case double d: return (decimal)d;
        }
        string s = ToText(v, null).Trim();
        if (s.Length == 0 && t != null && t.Kind == SqlKind.Money) return 0;
        if (decimal.TryParse(s, NumberStyles.Float, Inv, out decimal r)) return r;
        throw new TsqlException(8114, "Error converting data type varchar to numeric.");
    }

    public static double ToDouble(object v, TypeSpec t)
    {
        switch (v)
        {
            case long l: return l;
            case double d: return d;
        }
        string s = ToText(v, null).Trim();
        if (s.Length == 0) return 0;
        if (double.TryParse(s, NumberStyles.Float, Inv, out double r)) return r;
        throw new TsqlException(8114, "Error converting data type varchar to float.");
    }

    /// <summary>A SQLite value as text; numbers the way SQL Server writes them (decimal with its scale).</summary>
    public static string ToText(object v, TypeSpec src)
    {
        switch (v)
        {
            case null: return null;
            case string s: return s;
            case long l: return src != null && src.Kind == SqlKind.Decimal && src.Scale > 0 ? ((decimal)l).ToString("F" + src.Scale, Inv)
                : src != null && src.Kind == SqlKind.Money ? ((decimal)l).ToString("F2", Inv) : l.ToString(Inv);
            case double d:
                if (src != null && src.Kind == SqlKind.Decimal) return Math.Round((decimal)d, src.Scale, MidpointRounding.AwayFromZero).ToString("F" + src.Scale, Inv);
                if (src != null && src.Kind == SqlKind.Money) return Math.Round((decimal)d, 2, MidpointRounding.AwayFromZero).ToString("F2", Inv);
                if (src != null && src.Kind is SqlKind.Float or SqlKind.Real) return d.ToString("G6", Inv).Replace("E+", "e+0").Replace("E-", "e-0");
                return d.ToString("R", Inv);
            case byte[] b: return Encoding.UTF8.GetString(b);
            default: return Convert.ToString(v, Inv);
        }
    }

    // ---------- dates ----------
    static readonly Regex StoredDate = new(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$", RegexOptions.Compiled);
    static readonly Regex YmdDate = new(@"^(\d{4})[-/.](\d{1,2})[-/.](\d{1,2})(?:[ T]+(.*))?$", RegexOptions.Compiled);
    static readonly Regex MdyDate = new(@"^(\d{1,2})[-/.](\d{1,2})[-/.](\d{4})(?:[ T]+(.*))?$", RegexOptions.Compiled);
    static readonly Regex CompactDate = new(@"^(\d{4})(\d\d)(\d\d)(?:[ T]+(.*))?$", RegexOptions.Compiled);
    static readonly Regex TimePart = new(@"^(\d{1,2}):(\d{1,2})(?::(\d{1,2})(?:[.:](\d{1,7}))?)?\s*([AaPp][Mm])?$", RegexOptions.Compiled);

    public static bool IsStoredDate(string s) => s.Length == 23 && StoredDate.IsMatch(s);

    /// <summary>A value as a date-time, by SQL Server's rules for strings (us_english, mdy) and numbers (days after 1900-01-01).</summary>
    public static DateTime ToDate(object v)
    {
        switch (v)
        {
            case long l: return new DateTime(1900, 1, 1).AddDays(l);
            case double d: return new DateTime(1900, 1, 1).AddDays(d);
            case DateTime dt: return dt;
        }
        string s = ToText(v, null).Trim();
        if (IsStoredDate(s))
            return new DateTime(int.Parse(s[..4]), int.Parse(s[5..7]), int.Parse(s[8..10]), int.Parse(s[11..13]), int.Parse(s[14..16]), int.Parse(s[17..19]), int.Parse(s[20..23]));
        if (s.Length == 0) return new DateTime(1900, 1, 1);
        int y, mo, da; string time;
        Match m;
        if ((m = YmdDate.Match(s)).Success) { y = int.Parse(m.Groups[1].Value); mo = int.Parse(m.Groups[2].Value); da = int.Parse(m.Groups[3].Value); time = m.Groups[4].Value; }
        else if ((m = MdyDate.Match(s)).Success) { mo = int.Parse(m.Groups[1].Value); da = int.Parse(m.Groups[2].Value); y = int.Parse(m.Groups[3].Value); time = m.Groups[4].Value; }
        else if ((m = CompactDate.Match(s)).Success) { y = int.Parse(m.Groups[1].Value); mo = int.Parse(m.Groups[2].Value); da = int.Parse(m.Groups[3].Value); time = m.Groups[4].Value; }
        else if (TimePart.IsMatch(s)) { y = 1900; mo = 1; da = 1; time = s; }
        else if (DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out var any)) return any;
        else throw new TsqlException(241, "Conversion failed when converting date and/or time from character string.");
        int h = 0, mi = 0, se = 0, ms = 0;
        if (!string.IsNullOrEmpty(time))
        {
            var t = TimePart.Match(time.Trim().TrimEnd('Z'));
            if (!t.Success) throw new TsqlException(241, "Conversion failed when converting date and/or time from character string.");
            h = int.Parse(t.Groups[1].Value); mi = int.Parse(t.Groups[2].Value);
            if (t.Groups[3].Success) se = int.Parse(t.Groups[3].Value);
            if (t.Groups[4].Success) ms = (int)Math.Round(double.Parse("0." + t.Groups[4].Value, Inv) * 1000);
            if (t.Groups[5].Success)
            {
                bool pm = char.ToUpperInvariant(t.Groups[5].Value[0]) == 'P';
                if (h > 12) throw new TsqlException(241, "Conversion failed when converting date and/or time from character string.");
                if (h == 12) h = 0;
                if (pm) h += 12;
            }
        }
        if (y < 1753 || y > 9999 || mo < 1 || mo > 12 || da < 1 || da > DateTime.DaysInMonth(y, mo) || h > 23 || mi > 59 || se > 59)
            throw new TsqlException(242, "The conversion of a varchar data type to a datetime data type resulted in an out-of-range value.");
        return new DateTime(y, mo, da, h, mi, se).AddMilliseconds(Math.Min(ms, 999));
    }

    static readonly string[] Mon = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

    /// <summary>CONVERT(varchar, datetime, style).</summary>
    public static string FormatDate(DateTime d, int style)
    {
        string hm12 = $"{(d.Hour % 12 == 0 ? 12 : d.Hour % 12),2}:{d.Minute:00}{(d.Hour < 12 ? "AM" : "PM")}".TrimStart();
        return style switch
        {
            1 => d.ToString("MM/dd/yy", Inv), 101 => d.ToString("MM/dd/yyyy", Inv),
            2 => d.ToString("yy.MM.dd", Inv), 102 => d.ToString("yyyy.MM.dd", Inv),
            3 => d.ToString("dd/MM/yy", Inv), 103 => d.ToString("dd/MM/yyyy", Inv),
            4 => d.ToString("dd.MM.yy", Inv), 104 => d.ToString("dd.MM.yyyy", Inv),
            5 => d.ToString("dd-MM-yy", Inv), 105 => d.ToString("dd-MM-yyyy", Inv),
            6 => d.ToString("dd ", Inv) + Mon[d.Month - 1] + d.ToString(" yy", Inv), 106 => d.ToString("dd ", Inv) + Mon[d.Month - 1] + d.ToString(" yyyy", Inv),
            7 => Mon[d.Month - 1] + d.ToString(" dd, yy", Inv), 107 => Mon[d.Month - 1] + d.ToString(" dd, yyyy", Inv),
            8 or 24 or 108 => d.ToString("HH:mm:ss", Inv),
            10 => d.ToString("MM-dd-yy", Inv), 110 => d.ToString("MM-dd-yyyy", Inv),
            11 => d.ToString("yy/MM/dd", Inv), 111 => d.ToString("yyyy/MM/dd", Inv),
            12 => d.ToString("yyMMdd", Inv), 112 => d.ToString("yyyyMMdd", Inv),
            14 or 114 => d.ToString("HH:mm:ss:fff", Inv),
            20 or 120 => d.ToString("yyyy-MM-dd HH:mm:ss", Inv),
            21 or 25 or 121 => d.ToString(DateFormat, Inv),
            23 => d.ToString("yyyy-MM-dd", Inv),
            126 or 127 => d.ToString(d.Millisecond == 0 ? "yyyy-MM-ddTHH:mm:ss" : "yyyy-MM-ddTHH:mm:ss.fff", Inv),
            9 or 109 => $"{Mon[d.Month - 1]} {d.Day,2} {d.Year} {(d.Hour % 12 == 0 ? 12 : d.Hour % 12),2}:{d.Minute:00}:{d.Second:00}:{d.Millisecond:000}{(d.Hour < 12 ? "AM" : "PM")}",
            _ => $"{Mon[d.Month - 1]} {d.Day,2} {d.Year} {(d.Hour % 12 == 0 ? 12 : d.Hour % 12),2}:{d.Minute:00}{(d.Hour < 12 ? "AM" : "PM")}"
        };
    }

    /// <summary>CAST / CONVERT(target, value, style) on SQLite values; src is the type of the value when known.</summary>
    public static object ConvertTo(object v, TypeSpec target, int style, TypeSpec src)
    {
        if (v == null) return null;
        if (target.IsString)
        {
            string s;
            if (src != null && src.IsDate || src == null && v is string vs && IsStoredDate(vs))
                s = FormatDate(ToDate(v), style);
            else if (src != null && src.Kind == SqlKind.Bit) s = ToBit(v).ToString(Inv);
            else s = ToText(v, src);
            return Store(s, target, false);
        }
        if (target.IsInteger && target.Kind != SqlKind.Bit && v is string str && !string.IsNullOrWhiteSpace(str) && !long.TryParse(str.Trim(), out _))
        {
            // SQL Server: '5.5' -> int fails; a decimal value (not a string) is truncated.
            if (!IsStoredDate(str)) throw new TsqlException(245, $"Conversion failed when converting the varchar value '{str}' to data type {target.Base}.");
        }
        return Store(v, target, false);
    }

    // ---------- date parts ----------
    public static string DatePart(string p) => p.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year", "quarter" or "qq" or "q" => "quarter", "month" or "mm" or "m" => "month",
        "dayofyear" or "dy" or "y" => "dayofyear", "day" or "dd" or "d" => "day", "week" or "wk" or "ww" => "week",
        "weekday" or "dw" or "w" => "weekday", "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute",
        "second" or "ss" or "s" => "second", "millisecond" or "ms" => "millisecond",
        _ => throw new TsqlException(155, $"'{p}' is not a recognized datepart option.")
    };

    static long DateDiff(string part, DateTime a, DateTime b) => part switch
    {
        "year" => b.Year - a.Year,
        "quarter" => (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3,
        "month" => (b.Year - a.Year) * 12 + b.Month - a.Month,
        "day" or "dayofyear" or "weekday" => (long)(b.Date - a.Date).TotalDays,
        "week" => (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7),
        "hour" => (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour,
        "minute" => (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute,
        "second" => (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond,
        _ => (long)(b - a).TotalMilliseconds
    };
    static long Trunc(DateTime d, long unit) => d.Ticks - d.Ticks % unit;

    static DateTime DateAdd(string part, long n, DateTime d) => part switch
    {
        "year" => d.AddYears((int)n), "quarter" => d.AddMonths((int)n * 3), "month" => d.AddMonths((int)n),
        "day" or "dayofyear" or "weekday" => d.AddDays(n), "week" => d.AddDays(7 * n), "hour" => d.AddHours(n),
        "minute" => d.AddMinutes(n), "second" => d.AddSeconds(n), _ => d.AddMilliseconds(n)
    };

    static long DatePartOf(string part, DateTime d) => part switch
    {
        "year" => d.Year, "quarter" => (d.Month - 1) / 3 + 1, "month" => d.Month, "dayofyear" => d.DayOfYear,
        "day" => d.Day, "week" => (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1,
        "weekday" => (int)d.DayOfWeek + 1, "hour" => d.Hour, "minute" => d.Minute, "second" => d.Second, _ => d.Millisecond
    };

    // ---------- object ids ----------
    /// <summary>A stable id for an object name (case-insensitive), as OBJECT_ID gives.</summary>
    public static long ObjectId(string name)
    {
        uint h = 2166136261;
        foreach (char c in name.ToLowerInvariant()) { h ^= c; h *= 16777619; }
        return (h & 0x3FFFFFFF) + 1000;
    }

    /// <summary>The base name of 'x', '[dbo].[x]', 'db.dbo.x'.</summary>
    public static string ObjectName(string s)
    {
        if (s == null) return null;
        s = s.Trim();
        int i = s.Length;
        // last part, honouring [ ] and " "
        var parts = Regex.Matches(s, @"\[(?:[^\]]|\]\])*\]|""(?:[^""]|"""")*""|[^.]+");
        if (parts.Count == 0) return s;
        string last = parts[^1].Value;
        if (last.StartsWith('[')) last = last[1..^1].Replace("]]", "]");
        else if (last.StartsWith('"')) last = last[1..^1].Replace("\"\"", "\"");
        return last;
    }

    // ---------- SQLite functions ----------
    static object Wrap(Func<object> f)
    {
        try { return f(); }
        catch (TsqlException e) { throw new InvalidOperationException(e.Encoded); }
        catch (OverflowException) { throw new InvalidOperationException(new TsqlException(8115, "Arithmetic overflow error converting expression to data type int.").Encoded); }
    }

    static string Str(object v) => v == null ? null : ToText(v, null);
    static long? Num(object v) => v == null ? null : ToLong(v);

    /// <summary>Registers on one connection the functions the translated SQL calls.</summary>
    public static void Register(SqliteConnection c)
    {
        c.CreateFunction<object, object, object>("tsql_add", (a, b) => Wrap(() => Add(a, b)), true);
        c.CreateFunction<object, object, long, object>("tsql_div", (a, b, mode) => Wrap(() => Div(a, b, mode)), true);
        c.CreateFunction<object, string, object>("tsql_store", (v, t) => Wrap(() => Store(v, TypeSpec.Parse(t), true)), true);
        c.CreateFunction<object, object>("tsql_datetime", v => Wrap(() => v == null ? null : ToDate(v).ToString(DateFormat, Inv)), true);
        c.CreateFunction<object, object>("tsql_num", v => Wrap(() => v switch
        {
            null => null, long or double => v,
            _ => long.TryParse(Str(v).Trim(), out long l) ? l : Str(v).Trim().Length == 0 ? 0L : (object)ToDecimalAsDouble(Str(v))
        }), true);
        c.CreateFunction<object, string, long, string, object>("tsql_convert", (v, t, style, src) =>
            Wrap(() => ConvertTo(v, TypeSpec.Parse(t), (int)style, TypeSpec.Parse(src))), true);
        c.CreateFunction<object, object>("tsql_len", v => Wrap(() => v == null ? null : (object)(long)Str(v).TrimEnd(' ').Length), true);
        c.CreateFunction<object, object>("tsql_datalength", v => Wrap(() => v switch
        {
            null => null, byte[] b => (long)b.Length, long => 8L, double => 8L, _ => (object)(long)(Str(v).Length * 2)
        }), true);
        c.CreateFunction<object, object, object>("tsql_charindex", (n, h) => Wrap(() => CharIndex(n, h, 1)), true);
        c.CreateFunction<object, object, object, object>("tsql_charindex", (n, h, s) => Wrap(() => CharIndex(n, h, s == null ? 1 : ToLong(s))), true);
        c.CreateFunction<object, object, object, object>("tsql_substring", (s, st, ln) => Wrap(() => Substring(s, st, ln)), true);
        c.CreateFunction<object, object, object>("tsql_left", (s, n) => Wrap(() => s == null || n == null ? null : Substring(s, 1L, n)), true);
        c.CreateFunction<object, object, object>("tsql_right", (s, n) => Wrap(() =>
        {
            if (s == null || n == null) return null;
            string x = Str(s); long k = ToLong(n);
            if (k < 0) throw new TsqlException(536, "Invalid length parameter passed to the right function.");
            return k >= x.Length ? x : x.Substring(x.Length - (int)k);
        }), true);
        c.CreateFunction<object, object, object, object>("tsql_replace", (s, a, b) => Wrap(() =>
            s == null || a == null || b == null ? null : Str(a).Length == 0 ? Str(s) : Str(s).Replace(Str(a), Str(b), StringComparison.OrdinalIgnoreCase)), true);
        c.CreateFunction<object, object>("tsql_reverse", s => Wrap(() => s == null ? null : new string(Str(s).Reverse().ToArray())), true);
        c.CreateFunction<object, object, object>("tsql_replicate", (s, n) => Wrap(() =>
            s == null || n == null || ToLong(n) < 0 ? null : string.Concat(Enumerable.Repeat(Str(s), (int)ToLong(n)))), true);
        c.CreateFunction<object, object, object, object, object>("tsql_stuff", (s, st, ln, ins) => Wrap(() =>
        {
            if (s == null || st == null || ln == null) return null;
            string x = Str(s); long a = ToLong(st), l = ToLong(ln);
            if (a < 1 || a > x.Length || l < 0) return null;
            int from = (int)a - 1, cut = (int)Math.Min(l, x.Length - from);
            return x.Substring(0, from) + (Str(ins) ?? "") + x.Substring(from + cut);
        }), true);
        c.CreateFunction<object, object, object, object>("tsql_datediff", (p, a, b) => Wrap(() =>
            a == null || b == null ? null : (object)DateDiff(DatePart(Str(p)), ToDate(a), ToDate(b))), true);
        c.CreateFunction<object, object, object, object>("tsql_dateadd", (p, n, d) => Wrap(() =>
            n == null || d == null ? null : DateAdd(DatePart(Str(p)), ToLong(n), ToDate(d)).ToString(DateFormat, Inv)), true);
        c.CreateFunction<object, object, object>("tsql_datepart", (p, d) => Wrap(() =>
            d == null ? null : (object)DatePartOf(DatePart(Str(p)), ToDate(d))), true);
        c.CreateFunction<object, object, object>("tsql_datename", (p, d) => Wrap(() =>
        {
            if (d == null) return null;
            string part = DatePart(Str(p)); var dt = ToDate(d);
            return part == "month" ? CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(dt.Month)
                : part == "weekday" ? dt.DayOfWeek.ToString() : DatePartOf(part, dt).ToString(Inv);
        }), true);
        c.CreateFunction<object, object, object>("tsql_round", (x, n) => Wrap(() =>
        {
            if (x == null || n == null) return null;
            int k = (int)ToLong(n);
            if (x is long l) { if (k >= 0) return l; decimal f = Pow10(-k); return (long)(Math.Round(l / f, MidpointRounding.AwayFromZero) * f); }
            double d = ToDouble(x, null);
            if (k >= 0) return (double)Math.Round((decimal)d, Math.Min(k, 28), MidpointRounding.AwayFromZero);
            decimal g = Pow10(-k); return (double)(Math.Round((decimal)d / g, MidpointRounding.AwayFromZero) * g);
        }), true);
        c.CreateFunction("tsql_newid", () => System.Guid.NewGuid().ToString("D").ToUpperInvariant());
        c.CreateFunction<object, object>("tsql_isnumeric", v => v switch
        {
            null => 0L, long or double => 1L,
            _ => decimal.TryParse(Str(v).Trim(), NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol, Inv, out _) ? 1L : 0L
        }, true);
        c.CreateFunction<object, object>("tsql_objid", v => v == null ? null : ObjectId(Str(v)), true);
        c.CreateFunction<object, object>("tsql_objname", v => v == null ? null : ObjectName(Str(v)), true);
        c.CreateFunction<object, object>("tsql_typelen", v =>
        {
            var t = TypeSpec.Parse(Str(v) ?? "");
            if (t == null) return null;
            if (t.IsString || t.IsBinary) return t.Length < 0 ? -1L : (long)(t.IsUnicode ? t.Length * 2 : t.Length);
            return t.Kind switch { SqlKind.BigInt or SqlKind.Float or SqlKind.DateTime or SqlKind.Money => 8L, SqlKind.SmallInt => 2L, SqlKind.TinyInt or SqlKind.Bit => 1L, SqlKind.Decimal => 9L, SqlKind.UniqueIdentifier => 16L, _ => 4L };
        }, true);
    }

    static double ToDecimalAsDouble(string s) => (double)ToDecimal(s, null);

    /// <summary>SQL Server's +: numbers add, strings join, a number and a string add as numbers; NULL gives NULL.</summary>
    static object Add(object a, object b)
    {
        if (a == null || b == null) return null;
        if (a is string sa && b is string sb) return sa + sb;
        if (a is byte[] || b is byte[]) return Str(a) + Str(b);
        object x = a is string ? NumOf((string)a, b) : a, y = b is string ? NumOf((string)b, a) : b;
        if (x is long l1 && y is long l2) return checked(l1 + l2);
        return ToDouble(x, null) + ToDouble(y, null);
    }

    static object NumOf(string s, object other)
    {
        s = s.Trim();
        if (other is long)
        {
            if (s.Length == 0) return 0L;
            if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out long l)) return l;
            throw new TsqlException(245, $"Conversion failed when converting the varchar value '{s}' to data type int.");
        }
        if (s.Length == 0) return 0.0;
        if (double.TryParse(s, NumberStyles.Float, Inv, out double d)) return d;
        throw new TsqlException(8114, "Error converting data type varchar to numeric.");
    }

    /// <summary>mode 1: integer division (int / int), 0: decimal division, 2: by the values.</summary>
    static object Div(object a, object b, long mode)
    {
        if (a == null || b == null) return null;
        if (a is string sa) a = NumOf(sa, b is long ? 0L : 0.0);
        if (b is string sb) b = NumOf(sb, a is long ? 0L : 0.0);
        if (ToDouble(b, null) == 0) throw new TsqlException(8134, "Divide by zero error encountered.");
        if (mode != 0 && a is long x && b is long y) return x / y;
        if (mode == 1) return (long)Math.Truncate(ToDouble(a, null) / ToDouble(b, null));
        return ToDouble(a, null) / ToDouble(b, null);
    }

    static object CharIndex(object needle, object hay, long start)
    {
        if (needle == null || hay == null) return null;
        string n = Str(needle), h = Str(hay);
        if (n.Length == 0) return 0L;
        int from = (int)Math.Max(start, 1) - 1;
        if (from >= h.Length) return 0L;
        return (long)(h.IndexOf(n, from, StringComparison.OrdinalIgnoreCase) + 1);
    }

    static object Substring(object s, object start, object len)
    {
        if (s == null || start == null || len == null) return null;
        long st = ToLong(start), ln = ToLong(len);
        if (ln < 0) throw new TsqlException(537, "Invalid length parameter passed to the LEFT or SUBSTRING function.");
        if (s is byte[] b)
        {
            long bf = Math.Max(st, 1), be = Math.Min(st + ln, b.Length + 1);
            return be <= bf ? Array.Empty<byte>() : b.Skip((int)bf - 1).Take((int)(be - bf)).ToArray();
        }
        string x = Str(s);
        long from = Math.Max(st, 1), end = Math.Min(st + ln, x.Length + 1);
        return end <= from ? "" : x.Substring((int)from - 1, (int)(end - from));
    }
}
