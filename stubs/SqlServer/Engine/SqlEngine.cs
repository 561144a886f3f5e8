// Part of the SQL Server stand-in (for this project's tests and runs), written from the callers and public documentation.
// The T-SQL engine behind Contract.cs: batches and procedures are interpreted here (IF, BEGIN/END, DECLARE/SET, EXEC,
// RETURN, transactions); each query or change becomes one SQLite statement (Translator.cs).
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SQLitePCL;

namespace SqlServerStandIn.Engine;

public sealed class SqlEngine : ISqlEngine
{
    readonly string file;
    readonly ConcurrentDictionary<string, TableMeta> tables = new(StringComparer.OrdinalIgnoreCase);
    readonly ConcurrentDictionary<string, ProcedureStatementBody> procs = new();
    int sessions;
    internal EngineSession Writer;

    /// <summary>Opens dbFile; when it does not exist, creates it and runs every *.sql of scriptsDir in name order.</summary>
    public SqlEngine(string dbFile, string scriptsDir)
    {
        file = Path.GetFullPath(dbFile);
        if (File.Exists(file)) { using var s = new EngineSession(this, file, 0); s.EnsureCatalog(); return; }
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        string tmp = file + ".creating";
        foreach (var f in new[] { tmp, tmp + "-wal", tmp + "-shm", tmp + "-journal" }) File.Delete(f);
        using (var s = new EngineSession(this, tmp, 0))
        {
            s.RawExec("PRAGMA journal_mode=WAL");
            s.EnsureCatalog();
            var scripts = Directory.Exists(scriptsDir) ? Directory.GetFiles(scriptsDir, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal) : Enumerable.Empty<string>();
            foreach (var script in scripts)
            {
                var err = s.RunScript(File.ReadAllText(script));
                if (err != null)
                {
                    s.Dispose();
                    foreach (var f in new[] { tmp, tmp + "-wal", tmp + "-shm" }) File.Delete(f);
                    throw new InvalidOperationException($"{Path.GetFileName(script)}, line {err.Line}: Msg {err.Number}: {err.Message}");
                }
            }
            s.RawExec("PRAGMA wal_checkpoint(TRUNCATE)");
        }
        File.Move(tmp, file);
        tables.Clear();
    }

    public ISqlSession OpenSession() => new EngineSession(this, file, Interlocked.Increment(ref sessions) + 50);

    internal TableMeta GetTable(EngineSession s, string name)
    {
        if (name.StartsWith('#')) return s.LoadTable(name);
        if (tables.TryGetValue(name, out var t)) return t;
        t = s.LoadTable(name);
        if (t != null) tables[name] = t;
        return t;
    }

    internal void SchemaChanged() => tables.Clear();

    internal ProcedureStatementBody ParseProc(string text) => procs.GetOrAdd(text, t =>
    {
        var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(t), out var errs);
        if (errs.Count > 0) throw new TsqlException(102, errs[0].Message);
        return (ProcedureStatementBody)script.Batches[0].Statements[0];
    });
}

internal sealed class Variable
{
    public TypeSpec Type; public object Value;
    public Variable(TypeSpec t, object v) { Type = t; Value = v; }
}

/// <summary>One batch or procedure: its variables, its NOCOUNT setting, the text its statements come from.</summary>
internal sealed class Ctx
{
    public readonly ExecResult Result;
    public readonly Dictionary<string, Variable> Vars = new(StringComparer.OrdinalIgnoreCase);
    public bool NoCount;
    public string Text;
    public Ctx(ExecResult r, string text, bool noCount) { Result = r; Text = text; NoCount = noCount; }
    public Variable Get(string name) =>
        Vars.TryGetValue(name, out var v) ? v : throw new TsqlException(137, $"Must declare the scalar variable \"{name}\".");
}

sealed class ReturnSignal : Exception { public readonly int Value; public ReturnSignal(int v) { Value = v; } }
sealed class LoopSignal : Exception { public readonly bool Break; public LoopSignal(bool b) { Break = b; } }

/// <summary>One client connection: its own SQLite connection (WAL, 10 s busy timeout) and transaction.</summary>
internal sealed class EngineSession : ISqlSession
{
    readonly SqlEngine engine;
    readonly SqliteConnection conn;
    readonly sqlite3 db;
    readonly TSql160Parser parser = new(true);
    public string Database { get; set; } = "master";
    public readonly int Id;
    public object LastIdentity;
    public long RowCount;
    public int TranCount;
    public bool FmtOnly;
    public readonly HashSet<string> IdentityInsert = new(StringComparer.OrdinalIgnoreCase);
    internal readonly object Gate = new();
    /// <summary>Changes of other sessions made inside this session's transaction (see Dml).</summary>
    readonly List<(string Sql, List<object> Params)> Swallowed = new();

    internal EngineSession(SqlEngine e, string file, int id)
    {
        engine = e; Id = id;
        conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false }.ToString());
        conn.Open();
        db = conn.Handle;
        raw.sqlite3_db_config(db, 1013, 0, out _);   // SQLITE_DBCONFIG_DQS_DML: "x" is never a string
        raw.sqlite3_db_config(db, 1014, 0, out _);   // SQLITE_DBCONFIG_DQS_DDL
        RawExec("PRAGMA busy_timeout=10000");
        RawExec("PRAGMA trusted_schema=ON");
        Values.Register(conn);
    }

    public bool InTransaction => TranCount > 0;

    internal TableMeta GetTable(string name) => engine.GetTable(this, name);

    public void Dispose()
    {
        lock (Gate)
        {
            try { if (TranCount > 0) RollbackTransaction(); } catch { }
            conn.Dispose();
        }
    }

    public void BeginTransaction()
    {
        lock (Gate) SetTranCount(TranCount + 1);
    }

    public void CommitTransaction()
    {
        lock (Gate)
        {
            if (TranCount == 0) throw new TsqlException(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (TranCount == 1 && Holds) RawExec("COMMIT");
            if (TranCount == 1) Swallowed.Clear();
            SetTranCount(TranCount - 1);
        }
    }

    public void RollbackTransaction()
    {
        lock (Gate)
        {
            if (TranCount == 0) throw new TsqlException(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            try { if (Holds) RawExec("ROLLBACK"); }
            finally { SetTranCount(0); }
            // What other sessions changed inside this transaction (see Dml) was theirs, and stays.
            foreach (var (sql, pars) in Swallowed) try { Exec(sql, pars, ""); } catch (TsqlException) { }
            Swallowed.Clear();
        }
    }

    void SetTranCount(int n)
    {
        TranCount = n;
        if (n == 0) Interlocked.CompareExchange(ref engine.Writer, null, this);
    }

    /// <summary>This session's SQLite transaction is open: it holds the write lock.</summary>
    bool Holds => raw.sqlite3_get_autocommit(db) == 0;

    /// <summary>SQLite has one writer: a transaction takes its lock at its first change, as SQL Server locks only what a
    /// transaction changes, and is then the engine's Writer (see Dml). A transaction that changed nothing holds up no one.</summary>
    void Hold()
    {
        if (TranCount == 0 || Holds) return;
        if (raw.sqlite3_exec(db, "BEGIN IMMEDIATE", out string err) != raw.SQLITE_OK) throw MapError(err ?? raw.sqlite3_errmsg(db).utf8_to_string(), "");
        engine.Writer = this;
    }

    // ================= entry points =================

    public ExecResult ExecuteBatch(string sql, IList<Parameter> parameters)
    {
        lock (Gate) return Batch(sql, parameters);
    }

    public ExecResult ExecuteProcedure(string name, IList<Parameter> parameters)
    {
        lock (Gate) return Procedure(name, parameters);
    }

    ExecResult Batch(string sql, IList<Parameter> parameters)
    {
        var res = new ExecResult();
        var c = new Ctx(res, sql, false);
        try
        {
            foreach (var p in parameters ?? Array.Empty<Parameter>())
            {
                var t = TypeSpec.FromKind(p.Kind, p.Length, p.Precision, p.Scale);
                c.Vars[p.Name] = new Variable(t, Values.Store(Values.ToDb(p.Value), t, false));
            }
            RunText(sql, c);
        }
        catch (TsqlException e) { res.Items.Add(ToError(e)); }
        catch (ReturnSignal) { }
        foreach (var p in parameters ?? Array.Empty<Parameter>())
            if (p.IsOutput && c.Vars.TryGetValue(p.Name, out var v))
                res.OutputValues[p.Name] = Values.FromDb(v.Value, TypeSpec.FromKind(p.Kind, p.Length, p.Precision, p.Scale));
        return res;
    }

    ExecResult Procedure(string name, IList<Parameter> parameters)
    {
        var res = new ExecResult();
        parameters ??= Array.Empty<Parameter>();
        var args = parameters.Select(p => new Arg
        {
            Name = string.IsNullOrEmpty(p.Name) ? null : p.Name, Value = Values.ToDb(p.Value), IsOutput = p.IsOutput,
            Type = TypeSpec.FromKind(p.Kind, p.Length, p.Precision, p.Scale)
        }).ToList();
        try
        {
            res.ReturnStatus = CallProc(Values.ObjectName(name), args, res, false);
            foreach (var (p, a) in parameters.Zip(args))
                if (p.IsOutput) res.OutputValues[p.Name] = Values.FromDb(a.Value, a.Type);
        }
        catch (TsqlException e) { res.Items.Add(ToError(e)); }
        return res;
    }

    static SqlError ToError(TsqlException e) => new() { Number = e.Number, Message = e.Message, Line = e.Data["line"] is int l ? l : 1, Class = 16 };

    /// <summary>Runs a script of GO-separated batches; returns the first error (with the script's line) or null.</summary>
    internal SqlError RunScript(string text)
    {
        var script = (TSqlScript)parser.Parse(new StringReader(text), out var errs);
        if (errs.Count > 0) return new SqlError { Number = 102, Message = errs[0].Message, Line = errs[0].Line };
        foreach (var batch in script.Batches)
        {
            var c = new Ctx(new ExecResult(), text, false);
            try { RunList(batch.Statements, c); }
            catch (TsqlException e) { var err = ToError(e); return err; }
            catch (ReturnSignal) { }
        }
        return null;
    }

    void RunText(string sql, Ctx c)
    {
        var script = (TSqlScript)parser.Parse(new StringReader(sql), out var errs);
        if (errs.Count > 0)
        {
            var ex = new TsqlException(102, errs[0].Message);
            ex.Data["line"] = errs[0].Line;
            throw ex;
        }
        foreach (var batch in script.Batches) RunList(batch.Statements, c);
    }

    // ================= statements =================

    void RunList(IList<TSqlStatement> list, Ctx c) { foreach (var st in list) Run(st, c); }

    void Run(TSqlStatement st, Ctx c)
    {
        try { RunOne(st, c); }
        catch (TsqlException e) when (!e.Data.Contains("line")) { e.Data["line"] = st.StartLine; throw; }
    }

    void RunOne(TSqlStatement st, Ctx c)
    {
        switch (st)
        {
            case SelectStatement ss: Select(ss, c); break;
            case InsertStatement ins:
                if (ins.WithCtesAndXmlNamespaces != null) throw TsqlException.Unsupported("WITH");
                Dml(c, "INSERT", tr => (tr.Insert(ins.InsertSpecification, out var t), t)); break;
            case UpdateStatement up:
                if (up.WithCtesAndXmlNamespaces != null) throw TsqlException.Unsupported("WITH");
                Dml(c, "UPDATE", tr => (tr.Update(up.UpdateSpecification, out var t), t)); break;
            case DeleteStatement del:
                if (del.WithCtesAndXmlNamespaces != null) throw TsqlException.Unsupported("WITH");
                Dml(c, "DELETE", tr => (tr.Delete(del.DeleteSpecification, out var t), t)); break;
            case IfStatement ifs:
                if (Test(ifs.Predicate, c)) Run(ifs.ThenStatement, c);
                else if (ifs.ElseStatement != null) Run(ifs.ElseStatement, c);
                break;
            case WhileStatement ws:
                while (Test(ws.Predicate, c))
                {
                    try { Run(ws.Statement, c); }
                    catch (LoopSignal l) { if (l.Break) break; }
                }
                break;
            case BreakStatement: throw new LoopSignal(true);
            case ContinueStatement: throw new LoopSignal(false);
            case BeginEndBlockStatement be: RunList(be.StatementList.Statements, c); break;
            case TryCatchStatement tc:
                try { RunList(tc.TryStatements.Statements, c); }
                catch (TsqlException) { RunList(tc.CatchStatements.Statements, c); }
                break;
            case DeclareVariableStatement dv:
                foreach (var d in dv.Declarations)
                {
                    if (c.Vars.ContainsKey(d.VariableName.Value))
                        throw new TsqlException(134, $"The variable name '{d.VariableName.Value}' has already been declared. Variable names must be unique within a query batch or stored procedure.");
                    if (d.DataType is null || d is ProcedureParameter) throw TsqlException.Unsupported("this DECLARE");
                    var t = TypeSpec.FromRef(d.DataType);
                    object v = d.Value == null ? null : Values.Store(Eval(d.Value, c, out _), t, false);
                    c.Vars[d.VariableName.Value] = new Variable(t, v);
                }
                break;
            case SetVariableStatement sv:
            {
                if (sv.CursorDefinition != null || sv.Expression == null) throw TsqlException.Unsupported("SET with a cursor or method");
                var v = c.Get(sv.Variable.Name);
                ScalarExpression e = sv.Expression;
                if (sv.AssignmentKind != AssignmentKind.Equals)
                    e = new BinaryExpression
                    {
                        BinaryExpressionType = sv.AssignmentKind switch
                        {
                            AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract,
                            AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, AssignmentKind.DivideEquals => BinaryExpressionType.Divide,
                            _ => throw TsqlException.Unsupported(sv.AssignmentKind.ToString())
                        },
                        FirstExpression = sv.Variable, SecondExpression = sv.Expression
                    };
                v.Value = Values.Store(Eval(e, c, out _), v.Type, false);
                RowCount = 1;
                break;
            }
            case ReturnStatement rs:
                throw new ReturnSignal(rs.Expression == null ? 0 : (int)Values.ToLong(Eval(rs.Expression, c, out _) ?? 0L));
            case PrintStatement: break;
            case RaiseErrorStatement re:
            {
                string msg = Values.ToText(Eval(re.FirstParameter, c, out _), null) ?? "";
                var args = re.OptionalParameters.Select(p => Eval(p, c, out _)).ToList();
                int k = 0;
                msg = Regex.Replace(msg, @"%[-+ 0#]*\d*(?:\.\d+)?[disuxXoc]", m => k < args.Count ? Values.ToText(args[k++], null) ?? "(null)" : m.Value);
                long sev = Values.ToLong(Eval(re.SecondParameter, c, out _) ?? 16L);
                if (sev >= 11) throw new TsqlException(50000, msg);
                break;
            }
            case ThrowStatement th:
                if (th.ErrorNumber == null) throw TsqlException.Unsupported("THROW without arguments");
                throw new TsqlException((int)Values.ToLong(Eval(th.ErrorNumber, c, out _)), Values.ToText(Eval(th.Message, c, out _), null));
            case PredicateSetStatement ps:
                if (ps.Options.HasFlag(SetOptions.NoCount)) c.NoCount = ps.IsOn;
                if (ps.Options.HasFlag(SetOptions.FmtOnly)) FmtOnly = ps.IsOn;
                break;
            case SetIdentityInsertStatement si:
            {
                string name = Translator.TableName(si.Table);
                if (si.IsOn) IdentityInsert.Add(name); else IdentityInsert.Remove(name);
                break;
            }
            case SetTransactionIsolationLevelStatement: case SetCommandStatement: case SetTextSizeStatement:
            case SetStatisticsStatement: case SetOffsetsStatement:
                break;
            case SetRowCountStatement rc:
                if (rc.NumberRows is IntegerLiteral { Value: "0" }) break;
                throw TsqlException.Unsupported("SET ROWCOUNT");
            case UseStatement us: Database = us.DatabaseName.Value; break;
            case BeginTransactionStatement: BeginTransaction(); break;
            case CommitTransactionStatement: CommitTransaction(); break;
            case RollbackTransactionStatement rb:
                if (rb.Name != null) throw TsqlException.Unsupported("ROLLBACK to a savepoint");
                RollbackTransaction(); break;
            case ExecuteStatement es: Execute(es, c); break;
            case CreateTableStatement ct:
            {
                var tr = new Translator(this, c);
                string sql = tr.CreateTable(ct, out string name, out long seed);
                if (engine.GetTable(this, name) != null) throw new TsqlException(2714, $"There is already an object named '{name}' in the database.");
                RawExec(sql);
                if (seed != 1) Exec("INSERT INTO sqlite_sequence(name, seq) VALUES (@p0, @p1)", new List<object> { name, seed - 1 }, "INSERT");
                engine.SchemaChanged();
                break;
            }
            case AlterTableAddTableElementStatement at:
            {
                string name = Translator.TableName(at.SchemaObjectName);
                if (engine.GetTable(this, name) == null) throw new TsqlException(4902, $"Cannot find the object \"{name}\" because it does not exist or you do not have permissions.");
                if (at.Definition.TableConstraints.Any(x => x is not (CheckConstraintDefinition or ForeignKeyConstraintDefinition)))
                    throw TsqlException.Unsupported("ALTER TABLE ADD CONSTRAINT (declare keys and defaults in CREATE TABLE)");
                foreach (var cd in at.Definition.ColumnDefinitions)
                    RawExec("ALTER TABLE " + Translator.Q(name) + " ADD COLUMN " + new Translator(this, c).ColumnSql(cd));
                engine.SchemaChanged();
                break;
            }
            case CreateIndexStatement ci:
            {
                string table = Translator.TableName(ci.OnName);
                RawExec("CREATE " + (ci.Unique ? "UNIQUE " : "") + "INDEX " + Translator.Q(table + "$" + ci.Name.Value) + " ON " + Translator.Q(table) + " ("
                        + string.Join(", ", ci.Columns.Select(x => Translator.Q(x.Column.MultiPartIdentifier.Identifiers[^1].Value) + (x.SortOrder == SortOrder.Descending ? " DESC" : ""))) + ")");
                break;
            }
            case CreateViewStatement cv: CreateView(cv, c, false); break;
            case AlterViewStatement av: CreateView(av, c, true); break;
            case CreateOrAlterViewStatement cav: CreateView(cav, c, true); break;
            case CreateProcedureStatement cp: SaveProc(cp, c, 0); break;
            case CreateOrAlterProcedureStatement cap: SaveProc(cap, c, 2); break;
            case AlterProcedureStatement ap: SaveProc(ap, c, 1); break;
            case DropTableStatement dt: Drop(dt.Objects, dt.IsIfExists, "table", c); break;
            case DropViewStatement dv: Drop(dv.Objects, dv.IsIfExists, "view", c); break;
            case DropProcedureStatement dp: Drop(dp.Objects, dp.IsIfExists, "procedure", c); break;
            case TruncateTableStatement tt:
            {
                string name = Translator.TableName(tt.TableName);
                var t = engine.GetTable(this, name) ?? throw new TsqlException(4701, $"Cannot find the object \"{name}\" because it does not exist or you do not have permissions.");
                Exec("DELETE FROM " + Translator.Q(t.Name), new List<object>(), "DELETE");
                if (t.Identity != null) Exec("DELETE FROM sqlite_sequence WHERE name = @p0", new List<object> { t.Name }, "DELETE");
                break;
            }
            default: throw TsqlException.Unsupported(st.GetType().Name);
        }
    }

    void Select(SelectStatement ss, Ctx c)
    {
        if (ss.Into != null) throw TsqlException.Unsupported("SELECT ... INTO");
        if (ss.WithCtesAndXmlNamespaces != null) throw TsqlException.Unsupported("WITH (common table expressions)");
        if (ss.ComputeClauses.Count > 0) throw TsqlException.Unsupported("COMPUTE");
        var tr = new Translator(this, c);
        var assigns = new List<(string Var, int Index)>();
        string sql = tr.Query(ss.QueryExpression, out var cols, assigns);
        if (assigns.Count > 0)
        {
            if (ss.QueryExpression is not QuerySpecification qs || qs.SelectElements.Count != assigns.Count)
                throw new TsqlException(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
            long n = 0;
            foreach (var row in Rows(sql, tr.Params))
            {
                foreach (var (name, i) in assigns) { var v = c.Get(name); v.Value = Values.Store(row[i], v.Type, false); }
                n++;
            }
            RowCount = n;
            return;
        }
        var rs = Query(sql, tr.Params, cols);
        RowCount = rs.Rows.Count;
        if (FmtOnly) rs.Rows.Clear();
        c.Result.Items.Add(rs);
    }

    void Dml(Ctx c, string verb, Func<Translator, (string Sql, TableMeta Table)> build)
    {
        var tr = new Translator(this, c);
        var (sql, table) = build(tr);
        if (FmtOnly) return;
        // Another session's open transaction holds SQLite's only write lock. On SQL Server this change (of other rows)
        // would not wait for it, and the client often waits for this change before it commits that transaction
        // (a second connection of the same request): when that session is idle, the change joins its transaction,
        // and is done again on its own when that transaction is rolled back. (Temporary #tables live on this session's own connection.)
        var holder = engine.Writer;
        if (TranCount == 0 && holder != null && holder != this && !sql.Contains("\"#") && Monitor.TryEnter(holder.Gate))
        {
            try { if (holder.TranCount > 0 && holder.Holds) { Apply(holder); holder.Swallowed.Add((sql, tr.Params)); return; } }
            finally { Monitor.Exit(holder.Gate); }
        }
        Apply(this);

        void Apply(EngineSession s)
        {
            long n = s.Exec(sql, tr.Params, verb);
            RowCount = n;
            if (verb == "INSERT" && table.Identity != null && n > 0) LastIdentity = raw.sqlite3_last_insert_rowid(s.db);
            if (!c.NoCount) c.Result.Items.Add(new RowCount(n));
        }
    }


    bool Test(BooleanExpression b, Ctx c)
    {
        var tr = new Translator(this, c);
        return Values.ToLong(Rows(tr.Condition(b), tr.Params).First()[0]) == 1;
    }

    /// <summary>The value of a scalar expression, as SQLite stores it.</summary>
    object Eval(ScalarExpression e, Ctx c, out TypeSpec t)
    {
        switch (e)
        {
            case VariableReference vr: { var v = c.Get(vr.Name); t = v.Type; return v.Value; }
            case NullLiteral: t = null; return null;
            case StringLiteral s: t = TypeSpec.Parse((s.IsNational ? "nvarchar(" : "varchar(") + Math.Max(1, s.Value.Length) + ")"); return s.Value;
            case IntegerLiteral i: t = TypeSpec.Int; return long.Parse(i.Value);
        }
        var tr = new Translator(this, c);
        string sql = tr.Scalar(e, out t);
        return Rows(sql, tr.Params).First()[0];
    }

    // ================= EXEC and procedures =================

    sealed class Arg { public string Name; public object Value; public bool IsOutput; public TypeSpec Type; public string OutVar; }

    void Execute(ExecuteStatement es, Ctx c)
    {
        var spec = es.ExecuteSpecification;
        if (spec.LinkedServer != null || spec.ExecuteContext != null) throw TsqlException.Unsupported("EXEC AT / AS");
        switch (spec.ExecutableEntity)
        {
            case ExecutableStringList sl:
            {
                string text = string.Concat(sl.Strings.Select(s => Values.ToText(Eval(s, c, out _), null)));
                RunText(text, new Ctx(c.Result, text, c.NoCount));   // dynamic SQL: its own variables
                break;
            }
            case ExecutableProcedureReference pr:
            {
                if (pr.ProcedureReference?.ProcedureReference?.Name == null) throw TsqlException.Unsupported("EXEC @variable");
                string name = pr.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
                var args = new List<Arg>();
                foreach (var p in pr.Parameters)
                {
                    if (p.ParameterValue is DefaultLiteral) continue;
                    var a = new Arg { Name = p.Variable?.Name, IsOutput = p.IsOutput };
                    a.Value = Eval(p.ParameterValue, c, out a.Type);
                    if (p.IsOutput && p.ParameterValue is VariableReference vr) a.OutVar = vr.Name;
                    args.Add(a);
                }
                int ret = CallProc(name, args, c.Result, c.NoCount);
                foreach (var a in args.Where(a => a.OutVar != null)) { var v = c.Get(a.OutVar); v.Value = Values.Store(a.Value, v.Type, false); }
                if (spec.Variable != null) c.Get(spec.Variable.Name).Value = (long)ret;
                break;
            }
            default: throw TsqlException.Unsupported("this EXEC");
        }
    }

    /// <summary>Runs a stored procedure; OUTPUT arguments get their final values in Arg.Value. Returns the RETURN status.</summary>
    int CallProc(string name, List<Arg> args, ExecResult res, bool noCount)
    {
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) return SpExecuteSql(args, res, noCount);
        if (name.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase)) { if (TranCount > 0) RollbackTransaction(); return 0; }
        string text = Rows("SELECT definition FROM __procs WHERE name = @p0", new List<object> { name }).FirstOrDefault()?[0] as string
                      ?? throw new TsqlException(2812, $"Could not find stored procedure '{name}'.");
        var body = engine.ParseProc(text);
        string pname = body.ProcedureReference.Name.BaseIdentifier.Value;
        var c = new Ctx(res, text, noCount);
        var used = new HashSet<Arg>();
        int pos = 0;
        var outs = new List<(Arg Arg, string Param)>();
        foreach (var p in body.Parameters)
        {
            string pn = p.VariableName.Value;
            var t = TypeSpec.FromRef(p.DataType);
            var a = args.FirstOrDefault(x => x.Name != null && x.Name.Equals(pn, StringComparison.OrdinalIgnoreCase))
                    ?? (pos < args.Count && args[pos].Name == null ? args[pos] : null);
            pos++;
            object v;
            if (a != null) { used.Add(a); v = a.Value; }
            else if (p.Value != null) v = Eval(p.Value, c, out _);
            else throw new TsqlException(201, $"Procedure or function '{pname}' expects parameter '{pn}', which was not supplied.");
            c.Vars[pn] = new Variable(t, Values.Store(v, t, false));
            if (a != null && a.IsOutput && p.Modifier == ParameterModifier.Output) outs.Add((a, pn));
        }
        var extra = args.FirstOrDefault(a => !used.Contains(a));
        if (extra != null)
            throw extra.Name != null ? new TsqlException(8145, $"{extra.Name} is not a parameter for procedure {pname}.")
                                     : new TsqlException(8144, $"Procedure or function {pname} has too many arguments specified.");
        int ret = 0;
        try { RunList(body.StatementList.Statements, c); }
        catch (ReturnSignal r) { ret = r.Value; }
        foreach (var (a, pn) in outs) a.Value = c.Vars[pn].Value;
        return ret;
    }

    int SpExecuteSql(List<Arg> args, ExecResult res, bool noCount)
    {
        if (args.Count == 0) throw new TsqlException(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
        string stmt = Values.ToText(args[0].Value, null) ?? "";
        string defs = args.Count > 1 && args[1].Name is null or "@params" ? Values.ToText(args[1].Value, null) ?? "" : "";
        var c = new Ctx(res, stmt, noCount);
        var outs = new List<(Arg, string)>();
        foreach (Match m in Regex.Matches(defs, @"(@[^\s,=]+)\s+((?:\[?\w+\]?)(?:\s*\([^)]*\))?)(?:\s*=\s*('(?:[^']|'')*'|[^\s,]+))?(\s+(?:OUTPUT|OUT)\b)?", RegexOptions.IgnoreCase))
        {
            string pn = m.Groups[1].Value;
            var t = TypeSpec.Parse(m.Groups[2].Value);
            var a = args.Skip(2).FirstOrDefault(x => pn.Equals(x.Name, StringComparison.OrdinalIgnoreCase));
            object v = a != null ? a.Value : m.Groups[3].Success ? m.Groups[3].Value.Trim('\'') : null;
            c.Vars[pn] = new Variable(t, Values.Store(v, t, false));
            if (a != null && m.Groups[4].Success) outs.Add((a, pn));
        }
        RunText(stmt, c);
        foreach (var (a, pn) in outs) a.Value = c.Vars[pn].Value;
        return 0;
    }

    void SaveProc(ProcedureStatementBody p, Ctx c, int mode)
    {
        string name = p.ProcedureReference.Name.BaseIdentifier.Value;
        string text = c.Text.Substring(p.StartOffset, p.FragmentLength);
        if (mode != 1) text = Regex.Replace(text, @"^\s*CREATE\s+(OR\s+ALTER\s+)?", "CREATE ", RegexOptions.IgnoreCase);
        else text = Regex.Replace(text, @"^\s*ALTER\s+", "CREATE ", RegexOptions.IgnoreCase);
        bool exists = Rows("SELECT 1 FROM __procs WHERE name = @p0", new List<object> { name }).Any();
        if (mode == 0 && (exists || engine.GetTable(this, name) != null)) throw new TsqlException(2714, $"There is already an object named '{name}' in the database.");
        if (mode == 1 && !exists) throw new TsqlException(208, $"Invalid object name '{name}'.");
        Exec("INSERT OR REPLACE INTO __procs (name, definition) VALUES (@p0, @p1)", new List<object> { name, text }, "INSERT");
    }

    void CreateView(ViewStatementBody v, Ctx c, bool replace)
    {
        string name = Translator.TableName(v.SchemaObjectName);
        if (v.Columns.Count > 0) throw TsqlException.Unsupported("column list on a view");
        var tr = new Translator(this, c) { NoParams = true };
        string q = tr.Query(v.SelectStatement.QueryExpression, out var cols);
        if (replace) RawExec("DROP VIEW IF EXISTS " + Translator.Q(name));
        else if (engine.GetTable(this, name) != null) throw new TsqlException(2714, $"There is already an object named '{name}' in the database.");
        RawExec("CREATE VIEW " + Translator.Q(name) + " AS " + q);
        // SQLite knows no type for computed view columns: keep the T-SQL types inferred here
        string types = cols == null ? "" : string.Join("\n", cols.Select(x => x.Name + "\t" + x.Type));
        Exec("INSERT OR REPLACE INTO __viewcols (name, types) VALUES (@p0, @p1)", new List<object> { name, types }, "INSERT");
        engine.SchemaChanged();
    }

    void Drop(IList<SchemaObjectName> objects, bool ifExists, string kind, Ctx c)
    {
        foreach (var o in objects)
        {
            string name = Translator.TableName(o);
            bool found;
            if (kind == "procedure") found = Exec("DELETE FROM __procs WHERE name = @p0", new List<object> { name }, "DELETE") > 0;
            else
            {
                var t = engine.GetTable(this, name);
                found = t != null && t.IsView == (kind == "view");
                if (found) RawExec("DROP " + (kind == "view" ? "VIEW " : "TABLE ") + Translator.Q(t.Name));
                if (found && kind == "view") Exec("DELETE FROM __viewcols WHERE name = @p0", new List<object> { t.Name }, "DELETE");
                engine.SchemaChanged();
            }
            if (!found && !ifExists) throw new TsqlException(3701, $"Cannot drop the {kind} '{name}', because it does not exist or you do not have permission.");
        }
    }

    // ================= SQLite access =================

    internal void EnsureCatalog()
    {
        static string NotSystem(string m) => $"{m}name NOT LIKE 'sqlite!_%' ESCAPE '!' AND {m}name NOT LIKE '!_!_%' ESCAPE '!' AND {m}name NOT IN ('sysobjects','syscolumns','INFORMATION_SCHEMA_TABLES','INFORMATION_SCHEMA_COLUMNS')";
        string notSystem = NotSystem("");
        RawExec("CREATE TABLE IF NOT EXISTS __procs (name TEXT NOT NULL PRIMARY KEY COLLATE NOCASE, definition TEXT NOT NULL)");
        RawExec("CREATE TABLE IF NOT EXISTS __viewcols (name TEXT NOT NULL PRIMARY KEY COLLATE NOCASE, types TEXT NOT NULL)");
        RawExec("CREATE VIEW IF NOT EXISTS sysobjects AS SELECT (name || '') COLLATE NOCASE AS name, tsql_objid(name) AS id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS xtype, "
                + "CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type, 1 AS uid, 0 AS parent_obj, '2000-01-01 00:00:00.000' AS crdate "
                + "FROM sqlite_master WHERE type IN ('table','view') AND " + notSystem
                + " UNION ALL SELECT (name || '') COLLATE NOCASE, tsql_objid(name), 'P', 'P', 1, 0, '2000-01-01 00:00:00.000' FROM __procs");
        RawExec("CREATE VIEW IF NOT EXISTS syscolumns AS SELECT tsql_objid(m.name) AS id, (p.name || '') COLLATE NOCASE AS name, p.cid + 1 AS colid, "
                + "tsql_typelen(p.type) AS length, CASE WHEN p.\"notnull\" THEN 0 ELSE 1 END AS isnullable, p.type AS typename "
                + "FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type IN ('table','view') AND " + NotSystem("m."));
        RawExec("CREATE VIEW IF NOT EXISTS INFORMATION_SCHEMA_TABLES AS SELECT 'master' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, (name || '') COLLATE NOCASE AS TABLE_NAME, "
                + "CASE type WHEN 'table' THEN 'BASE TABLE' ELSE 'VIEW' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table','view') AND " + notSystem);
        RawExec("CREATE VIEW IF NOT EXISTS INFORMATION_SCHEMA_COLUMNS AS SELECT 'master' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, (m.name || '') COLLATE NOCASE AS TABLE_NAME, "
                + "(p.name || '') COLLATE NOCASE AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, CASE WHEN p.\"notnull\" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, "
                + "lower(CASE WHEN p.type = 'INTEGER' THEN 'int' WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END) AS DATA_TYPE, "
                + "CASE WHEN p.type LIKE '%char(%' THEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) END AS CHARACTER_MAXIMUM_LENGTH "
                + "FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type IN ('table','view') AND " + NotSystem("m."));
    }

    internal TableMeta LoadTable(string name)
    {
        var found = Rows("SELECT name, type, sql FROM sqlite_temp_master WHERE name = @p0 COLLATE NOCASE AND type IN ('table','view') "
                         + "UNION ALL SELECT name, type, sql FROM sqlite_master WHERE name = @p0 COLLATE NOCASE AND type IN ('table','view')",
            new List<object> { name }).FirstOrDefault();
        if (found == null) return null;
        var t = new TableMeta { Name = (string)found[0], IsView = (string)found[1] == "view" };
        bool auto = (found[2] as string ?? "").Contains("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase);
        foreach (var r in Rows("SELECT name, type, \"notnull\", pk FROM pragma_table_info(@p0)", new List<object> { t.Name }))
        {
            string type = r[1] as string ?? "";
            var col = new ColMeta { Name = (string)r[0], Type = TypeSpec.Parse(type), NotNull = (long)r[2] != 0, Pk = (long)r[3] != 0 };
            if (auto && col.Pk && type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)) { col.Identity = true; t.Identity = col; }
            t.Cols.Add(col);
        }
        if (t.IsView)
            foreach (var line in (Rows("SELECT types FROM __viewcols WHERE name = @p0", new List<object> { t.Name }).FirstOrDefault()?[0] as string ?? "").Split('\n'))
            {
                var kv = line.Split('\t');
                var col = kv.Length == 2 ? t.Find(kv[0]) : null;
                if (col != null && col.Type == null) col.Type = TypeSpec.Parse(kv[1]);
            }
        return t;
    }

    internal void RawExec(string sql)
    {
        Hold();
        int rc = raw.sqlite3_exec(db, sql, out string err);
        if (rc != raw.SQLITE_OK) throw MapError(err ?? raw.sqlite3_errmsg(db).utf8_to_string(), "");
    }

    sqlite3_stmt Prepare(string sql, List<object> pars, string verb)
    {
        if (raw.sqlite3_prepare_v2(db, sql, out var st) != raw.SQLITE_OK)
        {
            var e = MapError(raw.sqlite3_errmsg(db).utf8_to_string(), verb);
            st.Dispose();
            throw e;
        }
        for (int i = 0; i < pars.Count; i++)
        {
            int idx = raw.sqlite3_bind_parameter_index(st, "@p" + i);
            if (idx == 0) continue;
            switch (pars[i])
            {
                case null: raw.sqlite3_bind_null(st, idx); break;
                case long l: raw.sqlite3_bind_int64(st, idx, l); break;
                case double d: raw.sqlite3_bind_double(st, idx, d); break;
                case byte[] b: raw.sqlite3_bind_blob(st, idx, b); break;
                default: raw.sqlite3_bind_text(st, idx, pars[i].ToString()); break;
            }
        }
        return st;
    }

    bool Step(sqlite3_stmt st, string verb)
    {
        int rc = raw.sqlite3_step(st);
        if (rc == raw.SQLITE_ROW) return true;
        if (rc == raw.SQLITE_DONE) return false;
        throw MapError(raw.sqlite3_errmsg(db).utf8_to_string(), verb);
    }

    static object Col(sqlite3_stmt st, int i) => raw.sqlite3_column_type(st, i) switch
    {
        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
        raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
        raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
        raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
        _ => null
    };

    /// <summary>Runs a change; returns the rows it changed.</summary>
    internal long Exec(string sql, List<object> pars, string verb)
    {
        Hold();
        using var st = Prepare(sql, pars, verb);
        while (Step(st, verb)) { }
        return raw.sqlite3_changes(db);
    }

    internal List<object[]> Rows(string sql, List<object> pars)
    {
        using var st = Prepare(sql, pars, "SELECT");
        int n = raw.sqlite3_column_count(st);
        var rows = new List<object[]>();
        while (Step(st, "SELECT"))
        {
            var r = new object[n];
            for (int i = 0; i < n; i++) r[i] = Col(st, i);
            rows.Add(r);
        }
        return rows;
    }

    /// <summary>Runs a query; column types from the declared column types, else from the T-SQL expressions, else from the values.</summary>
    internal ResultSet Query(string sql, List<object> pars, List<OutCol> inferred)
    {
        using var st = Prepare(sql, pars, "SELECT");
        int n = raw.sqlite3_column_count(st);
        var names = new string[n];
        var types = new TypeSpec[n];
        for (int i = 0; i < n; i++)
        {
            names[i] = raw.sqlite3_column_name(st, i).utf8_to_string() ?? "";
            if (names[i].StartsWith("__noname")) names[i] = "";
            types[i] = TypeSpec.Parse(raw.sqlite3_column_decltype(st, i).utf8_to_string());
            if (types[i] == null && inferred != null && inferred.Count == n) types[i] = inferred[i].Type;
        }
        var rows = new List<object[]>();
        while (Step(st, "SELECT"))
        {
            var r = new object[n];
            for (int i = 0; i < n; i++) r[i] = Col(st, i);
            rows.Add(r);
        }
        var rs = new ResultSet();
        for (int i = 0; i < n; i++)
        {
            var t = types[i] ?? FromValues(rows, i);
            var col = t.ToColumn(names[i]);
            foreach (var r in rows)
            {
                r[i] = Values.FromDb(r[i], t);
                if (r[i] is string s && col.Length > 0 && (t.IsUnicode ? s.Length : Values.ByteLength(s)) > col.Length) col.Length = -1;
            }
            rs.Columns.Add(col);
        }
        rs.Rows = rows;
        return rs;
    }

    static TypeSpec FromValues(List<object[]> rows, int i)
    {
        TypeSpec t = null;
        foreach (var r in rows)
        {
            var v = r[i];
            var vt = v switch
            {
                long l => l is >= int.MinValue and <= int.MaxValue ? TypeSpec.Int : TypeSpec.BigInt,
                double => TypeSpec.Float, string => TypeSpec.NVarChar, byte[] => TypeSpec.Parse("varbinary(max)"), _ => null
            };
            if (vt == null) continue;
            if (t == null || t.IsString) t = t == null ? vt : t;
            else if (vt.IsString) t = vt;
            else t = TypeSpec.Higher(t, vt);
        }
        return t ?? TypeSpec.NVarChar;
    }

    TsqlException MapError(string msg, string verb)
    {
        msg ??= "unknown error";
        int k = msg.IndexOf('\u0001');
        if (k >= 0)
        {
            var parts = msg.Substring(k + 1).Split('\u0001', 2);
            return new TsqlException(int.Parse(parts[0]), parts.Length > 1 ? parts[1] : "");
        }
        Match m;
        if ((m = Regex.Match(msg, @"no such table: (?:\w+\.)?(.+)$")).Success) return new TsqlException(208, $"Invalid object name '{m.Groups[1].Value}'.");
        if ((m = Regex.Match(msg, @"no such column: ""?([^""]+)""?(?: - should this.*)?$")).Success)
        {
            string col = m.Groups[1].Value.Replace("\"", "");
            return col.Contains('.') ? new TsqlException(4104, $"The multi-part identifier \"{col}\" could not be bound.") : new TsqlException(207, $"Invalid column name '{col}'.");
        }
        if ((m = Regex.Match(msg, @"ambiguous column name: (?:.*\.)?(.+)$")).Success) return new TsqlException(209, $"Ambiguous column name '{m.Groups[1].Value}'.");
        if ((m = Regex.Match(msg, @"UNIQUE constraint failed: ([^.]+)\.")).Success)
        {
            string tb = m.Groups[1].Value;
            return new TsqlException(2627, $"Violation of PRIMARY KEY constraint 'PK_{tb}'. Cannot insert duplicate key in object 'dbo.{tb}'.");
        }
        if ((m = Regex.Match(msg, @"NOT NULL constraint failed: ([^.]+)\.(.+)$")).Success)
            return new TsqlException(515, $"Cannot insert the value NULL into column '{m.Groups[2].Value}', table '{Database}.dbo.{m.Groups[1].Value}'; column does not allow nulls. {(verb == "UPDATE" ? "UPDATE" : "INSERT")} fails.");
        if ((m = Regex.Match(msg, @"(?:table|view|index) (.+) already exists")).Success)
            return new TsqlException(2714, $"There is already an object named '{m.Groups[1].Value.Trim('"')}' in the database.");
        if (Regex.IsMatch(msg, @"has \d+ values for \d+ columns|\d+ values for \d+ columns"))
            return new TsqlException(213, "Column name or number of supplied values does not match table definition.");
        if (msg.Contains("database is locked") || msg.Contains("database table is locked"))
            return new TsqlException(1222, "Lock request time out period exceeded.");
        if ((m = Regex.Match(msg, @"no such function: (.+)$")).Success)
            return new TsqlException(195, $"'{m.Groups[1].Value}' is not a recognized built-in function name.");
        if (msg.Contains("syntax error")) return new TsqlException(102, "Incorrect syntax (SQLite: " + msg + ").");
        return new TsqlException(50000, msg);
    }
}
