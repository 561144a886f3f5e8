// SQL Server stand-in: the contract between the TDS front end (Tds*.cs, Program.cs)
// and the T-SQL engine that runs the statements on SQLite (Engine/*.cs).
namespace SqlServerStandIn;

/// <summary>SQL Server column / parameter types the stand-in reports.</summary>
public enum SqlKind
{
    Int, BigInt, SmallInt, TinyInt, Bit, Decimal, Money, Float, Real,
    DateTime, SmallDateTime, NVarChar, VarChar, NChar, Char, NText, Text,
    UniqueIdentifier, VarBinary, Image
}

/// <summary>One column of a result set. Length is in characters/bytes (-1 = max), Precision/Scale for decimal.</summary>
public sealed class ColumnInfo
{
    public string Name = "";
    public SqlKind Kind;
    public int Length = -1;
    public byte Precision = 18;
    public byte Scale;
    public bool Nullable = true;
}

/// <summary>
/// Values are .NET objects: int, long, short, byte, bool, decimal, double, float, DateTime,
/// string, Guid, byte[]; DBNull.Value for NULL.
/// </summary>
public sealed class ResultSet
{
    public List<ColumnInfo> Columns = new();
    public List<object[]> Rows = new();
}

/// <summary>A DONE of a statement that changed rows (INSERT/UPDATE/DELETE) or any statement with a count.</summary>
public sealed class RowCount
{
    public long Count;
    public RowCount(long count) { Count = count; }
}

/// <summary>An error raised by a statement; the batch stops after it.</summary>
public sealed class SqlError
{
    public int Number = 50000;
    public byte Class = 16;
    public byte State = 1;
    public string Message = "";
    public int Line = 1;
}

public sealed class Parameter
{
    public string Name = "";          // with the leading @
    public SqlKind Kind = SqlKind.NVarChar;
    public int Length = -1;
    public byte Precision = 18;
    public byte Scale;
    public object Value = DBNull.Value;
    public bool IsOutput;
}

/// <summary>What one batch or procedure call produced, in order.</summary>
public sealed class ExecResult
{
    /// <summary>ResultSet, RowCount or SqlError items, in the order they happened.</summary>
    public List<object> Items = new();
    /// <summary>Final values of OUTPUT parameters, by name with @.</summary>
    public Dictionary<string, object> OutputValues = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>RETURN value of a stored procedure (0 when it ends without RETURN).</summary>
    public int? ReturnStatus;
}

/// <summary>One client connection: its database and its transaction.</summary>
public interface ISqlSession : IDisposable
{
    string Database { get; set; }
    ExecResult ExecuteBatch(string sql, IList<Parameter> parameters);
    ExecResult ExecuteProcedure(string name, IList<Parameter> parameters);
    void BeginTransaction();
    void CommitTransaction();
    void RollbackTransaction();
    bool InTransaction { get; }
}

/// <summary>The engine: opens sessions on the database file.</summary>
public interface ISqlEngine
{
    ISqlSession OpenSession();
}
