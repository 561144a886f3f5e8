// Part of the SQL Server stand-in (for this project's tests and runs), written from the callers and public documentation.
// Turns one T-SQL statement (ScriptDom AST) into one SQLite statement and infers the T-SQL types of what it returns.
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine;

internal sealed class OutCol
{
    public string Name; public TypeSpec Type;
    public OutCol(string n, TypeSpec t) { Name = n; Type = t; }
}

internal sealed class ColMeta
{
    public string Name; public TypeSpec Type; public bool NotNull, Pk, Identity;
}

internal sealed class TableMeta
{
    public string Name; public bool IsView; public List<ColMeta> Cols = new(); public ColMeta Identity;
    public ColMeta Find(string n) => Cols.FirstOrDefault(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase));
}

/// <summary>Translates statements for one execution context; collects the values bound as @p0, @p1 ...</summary>
internal sealed class Translator
{
    sealed class Source { public string Alias; public TableMeta Table; public List<OutCol> Cols; }
    sealed class Scope { public readonly List<Source> Sources = new(); public Scope Parent; }

    readonly EngineSession S;
    readonly Ctx C;
    public readonly List<object> Params = new();
    public bool NoParams;          // CREATE VIEW / DEFAULT: no bound values allowed
    Scope scope;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public Translator(EngineSession s, Ctx c) { S = s; C = c; }

    public static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
    static string Lit(string s) => s == null ? "NULL" : "'" + s.Replace("'", "''") + "'";

    /// <summary>A SQLite literal for a stored value.</summary>
    public static string ValueSql(object v) => v switch
    {
        null => "NULL",
        long l => l.ToString(Inv),
        double d => d.ToString("R", Inv).Contains('E') || d.ToString("R", Inv).Contains('.') ? d.ToString("R", Inv) : d.ToString("R", Inv) + ".0",
        string s => Lit(s),
        byte[] b => "x'" + Convert.ToHexString(b) + "'",
        _ => Lit(v.ToString())
    };

    string Param(object dbValue)
    {
        if (NoParams) throw TsqlException.Unsupported("variables or parameters here");
        Params.Add(dbValue);
        return "@p" + (Params.Count - 1);
    }

    /// <summary>The table a schema object name means: the last part (server, database and dbo are all this one database).</summary>
    public static string TableName(SchemaObjectName n)
    {
        string b = n.BaseIdentifier.Value;
        if (n.SchemaIdentifier != null && n.SchemaIdentifier.Value.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
            return "INFORMATION_SCHEMA_" + b.ToUpperInvariant();
        return b;
    }

    // ================= queries =================

    public string Query(QueryExpression q, out List<OutCol> cols, List<(string Var, int Index)> assigns = null)
    {
        switch (q)
        {
            case QuerySpecification qs: return QuerySpec(qs, out cols, assigns);
            case QueryParenthesisExpression qp:
            {
                string inner = Query(qp.QueryExpression, out cols);
                return "SELECT * FROM (" + inner + ")" + OrderBy(qp.OrderByClause) + Limit(null, qp.OffsetClause);
            }
            case BinaryQueryExpression bq:
            {
                string l = Member(bq.FirstQueryExpression, out var lc), r = Member(bq.SecondQueryExpression, out var rc);
                string op = bq.BinaryQueryExpressionType switch
                {
                    BinaryQueryExpressionType.Union => bq.All ? "UNION ALL" : "UNION",
                    BinaryQueryExpressionType.Except => "EXCEPT",
                    _ => "INTERSECT"
                };
                cols = lc;
                if (lc != null && rc != null && lc.Count == rc.Count)
                    cols = lc.Select((c, i) => new OutCol(c.Name, c.Type == null ? rc[i].Type : TypeSpec.Higher(c.Type, rc[i].Type))).ToList();
                return l + " " + op + " " + r + OrderBy(bq.OrderByClause) + Limit(null, bq.OffsetClause);
            }
            default: throw TsqlException.Unsupported(q.GetType().Name);
        }
    }

    string Member(QueryExpression q, out List<OutCol> cols)
    {
        if (q is QuerySpecification qs && qs.OrderByClause == null && qs.TopRowFilter == null && qs.OffsetClause == null)
            return QuerySpec(qs, out cols, null);
        if (q is BinaryQueryExpression bq && bq.OrderByClause == null && bq.OffsetClause == null) return Query(bq, out cols);
        return "SELECT * FROM (" + Query(q is QueryParenthesisExpression p && p.OrderByClause == null && p.OffsetClause == null ? p.QueryExpression : q, out cols) + ")";
    }

    string QuerySpec(QuerySpecification qs, out List<OutCol> cols, List<(string Var, int Index)> assigns)
    {
        var saved = scope;
        scope = new Scope { Parent = saved };
        try
        {
            if (qs.ForClause != null) throw TsqlException.Unsupported("FOR XML/JSON");
            string from = qs.FromClause == null ? "" : " FROM " + string.Join(", ", qs.FromClause.TableReferences.Select(TableRef));
            var items = new List<string>();
            cols = new List<OutCol>();
            bool known = true;
            int i = 0;
            foreach (var el in qs.SelectElements)
            {
                switch (el)
                {
                    case SelectStarExpression st:
                    {
                        IEnumerable<Source> srcs = scope.Sources;
                        if (st.Qualifier != null)
                        {
                            string qn = st.Qualifier.Identifiers[^1].Value;
                            items.Add(Q(qn) + ".*");
                            srcs = scope.Sources.Where(x => string.Equals(x.Alias, qn, StringComparison.OrdinalIgnoreCase));
                        }
                        else items.Add("*");
                        foreach (var s in srcs)
                        {
                            var sc = SourceCols(s);
                            if (sc == null) known = false; else cols.AddRange(sc);
                        }
                        break;
                    }
                    case SelectScalarExpression se:
                    {
                        string x = Expr(se.Expression, out var t);
                        string name = se.ColumnName?.Value;
                        if (name != null) x += " AS " + Q(name);
                        else if (se.Expression is ColumnReferenceExpression cr && cr.ColumnType == ColumnType.Regular)
                        {
                            name = cr.MultiPartIdentifier.Identifiers[^1].Value;
                            // T.序号 is named 序号, so that ORDER BY 序号 means this column, as on SQL Server (SQLite finds it ambiguous over a join)
                            if (cr.MultiPartIdentifier.Count > 1) x += " AS " + Q(name);
                        }
                        else { x += " AS " + Q("__noname" + i); name = ""; }
                        items.Add(x);
                        cols.Add(new OutCol(name, t));
                        break;
                    }
                    case SelectSetVariable sv:
                    {
                        if (assigns == null) throw TsqlException.Unsupported("variable assignment in this SELECT");
                        string x = Expr(sv.Expression, out var t);
                        if (sv.AssignmentKind != AssignmentKind.Equals) throw TsqlException.Unsupported("compound assignment in SELECT");
                        assigns.Add((sv.Variable.Name, items.Count));
                        items.Add(x + " AS " + Q("__v" + i));
                        cols.Add(new OutCol(sv.Variable.Name, t));
                        break;
                    }
                    default: throw TsqlException.Unsupported(el.GetType().Name);
                }
                i++;
            }
            if (!known) cols = null;
            var sb = new StringBuilder("SELECT ");
            if (qs.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
            sb.Append(string.Join(", ", items)).Append(from);
            if (qs.WhereClause != null)
            {
                if (qs.WhereClause.Cursor != null) throw TsqlException.Unsupported("WHERE CURRENT OF");
                sb.Append(" WHERE ").Append(Bool(qs.WhereClause.SearchCondition));
            }
            if (qs.GroupByClause != null)
            {
                if (qs.GroupByClause.GroupByOption != GroupByOption.None || qs.GroupByClause.All) throw TsqlException.Unsupported("GROUP BY options");
                sb.Append(" GROUP BY ").Append(string.Join(", ", qs.GroupByClause.GroupingSpecifications.Select(g =>
                    g is ExpressionGroupingSpecification eg ? Expr(eg.Expression, out _) : throw TsqlException.Unsupported("grouping sets"))));
            }
            if (qs.HavingClause != null) sb.Append(" HAVING ").Append(Bool(qs.HavingClause.SearchCondition));
            sb.Append(OrderBy(qs.OrderByClause)).Append(Limit(qs.TopRowFilter, qs.OffsetClause));
            return sb.ToString();
        }
        finally { scope = saved; }
    }

    List<OutCol> SourceCols(Source s) => s.Cols ?? s.Table?.Cols.Select(c => new OutCol(c.Name, c.Type)).ToList();

    string OrderBy(OrderByClause ob)
    {
        if (ob == null) return "";
        return " ORDER BY " + string.Join(", ", ob.OrderByElements.Select(e =>
            Expr(e.Expression, out _) + (e.SortOrder == SortOrder.Descending ? " DESC" : "")));
    }

    string Limit(TopRowFilter top, OffsetClause off)
    {
        if (top != null)
        {
            if (top.Percent)
            {
                if (top.Expression is IntegerLiteral { Value: "100" } or ParenthesisExpression { Expression: IntegerLiteral { Value: "100" } }) return "";
                throw TsqlException.Unsupported("TOP ... PERCENT");
            }
            if (top.WithTies) throw TsqlException.Unsupported("TOP ... WITH TIES");
            return " LIMIT " + Expr(top.Expression, out _);
        }
        if (off != null)
            return " LIMIT " + (off.FetchExpression == null ? "-1" : Expr(off.FetchExpression, out _)) + " OFFSET " + Expr(off.OffsetExpression, out _);
        return "";
    }

    string TableRef(TableReference tr)
    {
        switch (tr)
        {
            case NamedTableReference nt:
            {
                if (nt.TableSampleClause != null) throw TsqlException.Unsupported("TABLESAMPLE");
                string name = TableName(nt.SchemaObject);
                string alias = nt.Alias?.Value;
                scope.Sources.Add(new Source { Alias = alias ?? name, Table = S.GetTable(name) });
                return Q(name) + (alias != null ? " AS " + Q(alias) : "");
            }
            case QueryDerivedTable dt:
            {
                if (dt.Columns.Count > 0) throw TsqlException.Unsupported("column aliases on a derived table");
                var saved = scope;
                scope = saved.Parent != null ? new Scope { Parent = saved.Parent } : new Scope();  // a derived table does not see its siblings
                string q;
                List<OutCol> cols;
                try { q = Query(dt.QueryExpression, out cols); } finally { scope = saved; }
                string alias = dt.Alias?.Value ?? "__dt" + scope.Sources.Count;
                scope.Sources.Add(new Source { Alias = alias, Cols = cols ?? new List<OutCol>() });
                return "(" + q + ") AS " + Q(alias);
            }
            case QualifiedJoin qj:
            {
                string a = TableRef(qj.FirstTableReference), b = TableRef(qj.SecondTableReference);
                string kind = qj.QualifiedJoinType switch
                {
                    QualifiedJoinType.Inner => "INNER JOIN", QualifiedJoinType.LeftOuter => "LEFT JOIN",
                    QualifiedJoinType.RightOuter => "RIGHT JOIN", _ => "FULL JOIN"
                };
                return a + " " + kind + " " + b + " ON " + Bool(qj.SearchCondition);
            }
            case UnqualifiedJoin uj when uj.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                return TableRef(uj.FirstTableReference) + " CROSS JOIN " + TableRef(uj.SecondTableReference);
            case JoinParenthesisTableReference jp: return "(" + TableRef(jp.Join) + ")";
            default: throw TsqlException.Unsupported(tr.GetType().Name);
        }
    }

    // ================= type resolution =================

    TypeSpec Resolve(IList<Identifier> parts)
    {
        string col = parts[^1].Value;
        string qual = parts.Count >= 2 ? parts[^2].Value : null;
        for (var s = scope; s != null; s = s.Parent)
        {
            foreach (var src in s.Sources)
            {
                if (qual != null && !string.Equals(src.Alias, qual, StringComparison.OrdinalIgnoreCase)
                    && !(src.Table != null && string.Equals(src.Table.Name, qual, StringComparison.OrdinalIgnoreCase))) continue;
                var cols = SourceCols(src);
                var c = cols?.FirstOrDefault(x => string.Equals(x.Name, col, StringComparison.OrdinalIgnoreCase));
                if (c != null) return c.Type;
            }
        }
        return null;
    }

    // ================= boolean expressions =================

    public string Bool(BooleanExpression b)
    {
        switch (b)
        {
            case BooleanBinaryExpression bb:
                return Bool(bb.FirstExpression) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bb.SecondExpression);
            case BooleanNotExpression n: return "NOT (" + Bool(n.Expression) + ")";
            case BooleanParenthesisExpression p: return "(" + Bool(p.Expression) + ")";
            case BooleanIsNullExpression isn: return Expr(isn.Expression, out _) + (isn.IsNot ? " IS NOT NULL" : " IS NULL");
            case BooleanComparisonExpression cmp:
            {
                string l = Expr(cmp.FirstExpression, out var lt), r = Expr(cmp.SecondExpression, out var rt);
                Harmonize(ref l, lt, cmp.FirstExpression, ref r, rt, cmp.SecondExpression);
                string op = cmp.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=", BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => ">=",
                    BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => "<=",
                    BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => "<>",
                    _ => throw TsqlException.Unsupported("comparison " + cmp.ComparisonType)
                };
                // SQL Server's default collation is case-insensitive; text columns are NOCASE already, this covers values
                return l + " " + op + " " + r + (lt?.IsString == true || rt?.IsString == true ? " COLLATE NOCASE" : "");
            }
            case BooleanTernaryExpression bt:
            {
                string a = Expr(bt.FirstExpression, out var at), x = Expr(bt.SecondExpression, out var xt), y = Expr(bt.ThirdExpression, out var yt);
                string a2 = a;
                Harmonize(ref a, at, bt.FirstExpression, ref x, xt, bt.SecondExpression);
                Harmonize(ref a2, at, bt.FirstExpression, ref y, yt, bt.ThirdExpression);
                return a + (bt.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ") + x + " AND " + y;
            }
            case InPredicate ip:
            {
                string x = Expr(ip.Expression, out var xt);
                string list;
                if (ip.Subquery != null) list = Query(ip.Subquery.QueryExpression, out _);
                else list = string.Join(", ", ip.Values.Select(v =>
                {
                    string vs = Expr(v, out var vt), x2 = x;
                    Harmonize(ref x2, xt, ip.Expression, ref vs, vt, v);
                    return vs;
                }));
                if (ip.Values.Count > 0 && xt != null && xt.IsString && ip.Values.Any(v => Type(v)?.IsNumeric == true)) x = "tsql_num(" + x + ")";
                else if (xt != null && xt.IsString) x += " COLLATE NOCASE";
                return x + (ip.NotDefined ? " NOT IN (" : " IN (") + list + ")";
            }
            case LikePredicate lp:
            {
                if (lp.OdbcEscape) throw TsqlException.Unsupported("ODBC escape in LIKE");
                string s = Expr(lp.FirstExpression, out _) + (lp.NotDefined ? " NOT LIKE " : " LIKE ") + Expr(lp.SecondExpression, out _);
                if (lp.EscapeExpression != null) s += " ESCAPE " + Expr(lp.EscapeExpression, out _);
                return s;
            }
            case ExistsPredicate ep: return "EXISTS (" + Query(ep.Subquery.QueryExpression, out _) + ")";
            default: throw TsqlException.Unsupported(b.GetType().Name);
        }
    }

    TypeSpec Type(ScalarExpression e)
    {
        var n = Params.Count;
        Expr(e, out var t);
        Params.RemoveRange(n, Params.Count - n);
        return t;
    }

    /// <summary>SQL Server's implicit conversions in a comparison: a string against a datetime becomes a datetime,
    /// a string against a number becomes a number.</summary>
    void Harmonize(ref string l, TypeSpec lt, ScalarExpression le, ref string r, TypeSpec rt, ScalarExpression re)
    {
        if (lt == null || rt == null) return;
        if (lt.IsDate && rt.IsString) r = Coerce(r, re, TypeSpec.DateTime);
        else if (rt.IsDate && lt.IsString) l = Coerce(l, le, TypeSpec.DateTime);
        else if (lt.IsNumeric && rt.IsString) r = Coerce(r, re, null);
        else if (rt.IsNumeric && lt.IsString) l = Coerce(l, le, null);
    }

    string Coerce(string sql, ScalarExpression e, TypeSpec to)
    {
        if (Unparen(e) is StringLiteral s)
        {
            if (to != null) return Lit(Values.ToDate(s.Value).ToString(Values.DateFormat, Inv));
            string v = s.Value.Trim();
            if (v.Length == 0) return "0";
            if (long.TryParse(v, NumberStyles.AllowLeadingSign, Inv, out long l)) return l.ToString(Inv);
            if (decimal.TryParse(v, NumberStyles.Float, Inv, out decimal d)) return d.ToString(Inv);
        }
        return (to != null ? "tsql_datetime(" : "tsql_num(") + sql + ")";
    }

    static ScalarExpression Unparen(ScalarExpression e) { while (e is ParenthesisExpression p) e = p.Expression; return e; }

    // ================= scalar expressions =================

    public string Expr(ScalarExpression e, out TypeSpec t)
    {
        t = null;
        switch (e)
        {
            case NullLiteral: return "NULL";
            case IntegerLiteral il:
            {
                long v = long.Parse(il.Value, Inv);
                t = v is >= int.MinValue and <= int.MaxValue ? TypeSpec.Int : TypeSpec.Parse("decimal(19,0)");
                return il.Value;
            }
            case NumericLiteral nl:
            {
                string v = nl.Value;
                int dot = v.IndexOf('.');
                int scale = dot < 0 ? 0 : v.Length - dot - 1, prec = Math.Max(v.Replace(".", "").TrimStart('-', '0').Length, scale + 1);
                t = TypeSpec.Parse($"decimal({Math.Min(prec, 38)},{scale})");
                return v.StartsWith('.') ? "0" + v : v.EndsWith('.') ? v + "0" : v;
            }
            case RealLiteral rl: t = TypeSpec.Float; return double.Parse(rl.Value, Inv).ToString("R", Inv);
            case MoneyLiteral ml: t = TypeSpec.Parse("money"); return ml.Value.TrimStart('$', '¥', '€', '£');
            case StringLiteral sl:
                t = TypeSpec.Parse((sl.IsNational ? "nvarchar(" : "varchar(") + Math.Max(sl.Value.Length, 1) + ")");
                return Lit(sl.Value);
            case BinaryLiteral bl:
                t = TypeSpec.Parse("varbinary(max)");
                return "x'" + (bl.Value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? bl.Value[2..] : bl.Value) + "'";
            case DefaultLiteral: throw TsqlException.Unsupported("DEFAULT as a value");
            case VariableReference vr:
            {
                var v = C.Get(vr.Name);
                t = v.Type;
                return Param(v.Value);
            }
            case GlobalVariableExpression gv:
            {
                object val;
                switch (gv.Name.ToUpperInvariant())
                {
                    case "@@IDENTITY": t = TypeSpec.Ident; val = S.LastIdentity; break;
                    case "@@ROWCOUNT": t = TypeSpec.Int; val = S.RowCount; break;
                    case "@@TRANCOUNT": t = TypeSpec.Int; val = (long)S.TranCount; break;
                    case "@@ERROR": t = TypeSpec.Int; val = 0L; break;
                    case "@@SPID": t = TypeSpec.Int; val = (long)S.Id; break;
                    case "@@VERSION": t = TypeSpec.NVarChar; val = "Microsoft SQL Server stand-in (SQLite " + SQLitePCL.raw.sqlite3_libversion().utf8_to_string() + ")"; break;
                    case "@@SERVERNAME": t = TypeSpec.NVarChar; val = "localhost"; break;
                    case "@@LANGUAGE": t = TypeSpec.NVarChar; val = "us_english"; break;
                    default: throw TsqlException.Unsupported(gv.Name);
                }
                return Param(val);
            }
            case ColumnReferenceExpression cr:
            {
                if (cr.ColumnType == ColumnType.Wildcard) return "*";
                if (cr.ColumnType != ColumnType.Regular) throw TsqlException.Unsupported(cr.ColumnType.ToString());
                var ids = cr.MultiPartIdentifier.Identifiers;
                t = Resolve(ids);
                return ids.Count >= 2 ? Q(ids[^2].Value) + "." + Q(ids[^1].Value) : Q(ids[0].Value);
            }
            case ParenthesisExpression pe: return "(" + Expr(pe.Expression, out t) + ")";
            case UnaryExpression ue:
            {
                string x = Expr(ue.Expression, out t);
                return ue.UnaryExpressionType switch
                {
                    UnaryExpressionType.Negative => "(-" + x + ")", UnaryExpressionType.Positive => x, _ => "(~" + x + ")"
                };
            }
            case BinaryExpression be: return Binary(be, out t);
            case CastCall cc:
                return ConvertCall(cc.Parameter, TypeSpec.FromRef(cc.DataType, true), null, out t);
            case ConvertCall cv:
                return ConvertCall(cv.Parameter, TypeSpec.FromRef(cv.DataType, true), cv.Style, out t);
            case TryCastCall tc:
                return ConvertCall(tc.Parameter, TypeSpec.FromRef(tc.DataType, true), null, out t);
            case TryConvertCall tcv:
                return ConvertCall(tcv.Parameter, TypeSpec.FromRef(tcv.DataType, true), tcv.Style, out t);
            case SearchedCaseExpression sc:
            {
                var sb = new StringBuilder("CASE");
                foreach (var w in sc.WhenClauses)
                {
                    sb.Append(" WHEN ").Append(Bool(w.WhenExpression)).Append(" THEN ").Append(Expr(w.ThenExpression, out var wt));
                    t = TypeSpec.Higher(t, wt);
                }
                if (sc.ElseExpression != null) { sb.Append(" ELSE ").Append(Expr(sc.ElseExpression, out var et)); t = TypeSpec.Higher(t, et); }
                return sb.Append(" END").ToString();
            }
            case SimpleCaseExpression sc:
            {
                var sb = new StringBuilder("CASE ").Append(Expr(sc.InputExpression, out var it));
                foreach (var w in sc.WhenClauses)
                {
                    string wv = Expr(w.WhenExpression, out var wvt), dummy = "";
                    Harmonize(ref dummy, it, sc.InputExpression, ref wv, wvt, w.WhenExpression);
                    sb.Append(" WHEN ").Append(wv).Append(" THEN ").Append(Expr(w.ThenExpression, out var wt));
                    t = TypeSpec.Higher(t, wt);
                }
                if (sc.ElseExpression != null) { sb.Append(" ELSE ").Append(Expr(sc.ElseExpression, out var et)); t = TypeSpec.Higher(t, et); }
                return sb.Append(" END").ToString();
            }
            case CoalesceExpression ce:
            {
                var parts = new List<string>();
                foreach (var x in ce.Expressions) { parts.Add(Expr(x, out var xt)); t = TypeSpec.Higher(t, xt); }
                return "coalesce(" + string.Join(", ", parts) + ")";
            }
            case NullIfExpression ni: return "nullif(" + Expr(ni.FirstExpression, out t) + ", " + Expr(ni.SecondExpression, out _) + ")";
            case IIfCall iif:
            {
                string a = Expr(iif.ThenExpression, out var at), b = Expr(iif.ElseExpression, out var bt);
                t = TypeSpec.Higher(at, bt);
                return "CASE WHEN " + Bool(iif.Predicate) + " THEN " + a + " ELSE " + b + " END";
            }
            case ScalarSubquery sq:
            {
                string q = Query(sq.QueryExpression, out var cols);
                t = cols != null && cols.Count > 0 ? cols[0].Type : null;
                return "(" + q + ")";
            }
            case LeftFunctionCall lf:
            {
                string s = Expr(lf.Parameters[0], out t), n = Expr(lf.Parameters[1], out _);
                t = StringOf(t);
                return "tsql_left(" + s + ", " + n + ")";
            }
            case RightFunctionCall rf:
            {
                string s = Expr(rf.Parameters[0], out t), n = Expr(rf.Parameters[1], out _);
                t = StringOf(t);
                return "tsql_right(" + s + ", " + n + ")";
            }
            case ParameterlessCall pc:
                switch (pc.ParameterlessCallType)
                {
                    case ParameterlessCallType.CurrentTimestamp: t = TypeSpec.DateTime; return Now(false);
                    default: t = TypeSpec.NVarChar; return "'dbo'";
                }
            case FunctionCall fc: return Function(fc, out t);
            default: throw TsqlException.Unsupported(e.GetType().Name);
        }
    }

    static TypeSpec StringOf(TypeSpec t) => t != null && t.IsString ? t : TypeSpec.VarChar;

    static string Now(bool utc) => utc ? "strftime('%Y-%m-%d %H:%M:%f','now')" : "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

    string ConvertCall(ScalarExpression arg, TypeSpec target, ScalarExpression style, out TypeSpec t)
    {
        string x = Expr(arg, out var src);
        t = target;
        string st = style == null ? "0" : Expr(style, out _);
        return "tsql_convert(" + x + ", " + Lit(target.ToString()) + ", " + st + ", " + Lit(src?.ToString() ?? "") + ")";
    }

    string Binary(BinaryExpression be, out TypeSpec t)
    {
        string l = Expr(be.FirstExpression, out var lt), r = Expr(be.SecondExpression, out var rt);
        bool ls = lt?.IsString == true, rs = rt?.IsString == true, ln = lt?.IsNumeric == true, rn = rt?.IsNumeric == true;
        switch (be.BinaryExpressionType)
        {
            case BinaryExpressionType.Add:
                if (ls && rs)
                {
                    int len = lt.Length < 0 || rt.Length < 0 ? -1 : lt.Length + rt.Length;
                    bool wide = lt.IsUnicode || rt.IsUnicode;
                    if (len > (wide ? 4000 : 8000)) len = -1;
                    t = TypeSpec.Parse((wide ? "nvarchar(" : "varchar(") + (len < 0 ? "max" : len.ToString()) + ")");
                    return "(" + l + " || " + r + ")";
                }
                if (ln && rn) { t = Arith(lt, rt); return "(" + l + " + " + r + ")"; }
                if (lt?.IsDate == true && rn) { t = lt; return "tsql_dateadd('day', " + r + ", " + l + ")"; }
                t = ls ? rt : rs ? lt : TypeSpec.Higher(lt, rt);
                return "tsql_add(" + l + ", " + r + ")";
            case BinaryExpressionType.Subtract:
                if (lt?.IsDate == true && rn) { t = lt; return "tsql_dateadd('day', -(" + r + "), " + l + ")"; }
                t = Arith(lt, rt);
                return "(" + l + " - " + r + ")";
            case BinaryExpressionType.Multiply:
                t = Arith(lt, rt);
                if (t?.Kind == SqlKind.Decimal && lt?.Kind == SqlKind.Decimal && rt?.Kind == SqlKind.Decimal) t = TypeSpec.Parse($"decimal(38,{Math.Min(lt.Scale + rt.Scale, 18)})");
                return "(" + l + " * " + r + ")";
            case BinaryExpressionType.Divide:
            {
                t = Arith(lt, rt);
                if (t?.Kind == SqlKind.Decimal) t = TypeSpec.Parse($"decimal(38,{Math.Max(6, (int)t.Scale)})");
                string mode = lt != null && rt != null && (ln || ls) && (rn || rs) ? (t.IsInteger ? "1" : "0") : "2";
                return "tsql_div(" + l + ", " + r + ", " + mode + ")";
            }
            case BinaryExpressionType.Modulo: t = Arith(lt, rt); return "(" + l + " % " + r + ")";
            case BinaryExpressionType.BitwiseAnd: t = Arith(lt, rt); return "(" + l + " & " + r + ")";
            case BinaryExpressionType.BitwiseOr: t = Arith(lt, rt); return "(" + l + " | " + r + ")";
            case BinaryExpressionType.BitwiseXor: t = Arith(lt, rt); return "((" + l + " | " + r + ") - (" + l + " & " + r + "))";
            default: throw TsqlException.Unsupported(be.BinaryExpressionType.ToString());
        }
    }

    static TypeSpec Arith(TypeSpec a, TypeSpec b)
    {
        if (a != null && a.IsString) a = null;
        if (b != null && b.IsString) b = null;
        var t = TypeSpec.Higher(a, b);
        if (t != null && t.Kind is SqlKind.Bit or SqlKind.TinyInt or SqlKind.SmallInt) t = TypeSpec.Int;
        if (t != null && t.Kind == SqlKind.Decimal) t = TypeSpec.Parse($"decimal(38,{Math.Max(a?.Scale ?? 0, b?.Scale ?? 0)})");
        return t;
    }

    string Arg(FunctionCall fc, int i, out TypeSpec t)
    {
        if (fc.Parameters.Count <= i) throw new TsqlException(174, $"The {fc.FunctionName.Value} function requires more arguments.");
        return Expr(fc.Parameters[i], out t);
    }
    string Arg(FunctionCall fc, int i) => Arg(fc, i, out _);

    /// <summary>A date part written as an identifier (d, day, month ...) or a string.</summary>
    string PartArg(FunctionCall fc)
    {
        var p = fc.Parameters[0];
        string name = p is ColumnReferenceExpression c ? c.MultiPartIdentifier.Identifiers[^1].Value : p is Literal s ? s.Value : throw TsqlException.Unsupported("date part " + p.GetType().Name);
        return Lit(Values.DatePart(name));
    }

    string Function(FunctionCall fc, out TypeSpec t)
    {
        t = null;
        if (fc.CallTarget != null) throw TsqlException.Unsupported("user-defined function " + fc.FunctionName.Value);
        string name = fc.FunctionName.Value.ToUpperInvariant();
        string distinct = fc.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        if (fc.OverClause != null)
        {
            if (fc.OverClause.WindowFrameClause != null) throw TsqlException.Unsupported("window frames");
            string args = string.Join(", ", fc.Parameters.Select(p => Expr(p, out _)));
            string over = "";
            if (fc.OverClause.Partitions.Count > 0) over += "PARTITION BY " + string.Join(", ", fc.OverClause.Partitions.Select(p => Expr(p, out _)));
            if (fc.OverClause.OrderByClause != null) over += OrderBy(fc.OverClause.OrderByClause);
            t = name is "ROW_NUMBER" or "RANK" or "DENSE_RANK" or "COUNT_BIG" ? TypeSpec.BigInt : name == "COUNT" ? TypeSpec.Int : fc.Parameters.Count > 0 ? Type(fc.Parameters[0]) : null;
            return name.ToLowerInvariant() + "(" + distinct + args + ") OVER (" + over.Trim() + ")";
        }
        switch (name)
        {
            case "ISNULL":
            {
                string a = Arg(fc, 0, out t), b = Arg(fc, 1, out var bt);
                t ??= bt;
                return "ifnull(" + a + ", " + b + ")";
            }
            case "GETDATE": case "SYSDATETIME": t = TypeSpec.DateTime; return Now(false);
            case "GETUTCDATE": case "SYSUTCDATETIME": t = TypeSpec.DateTime; return Now(true);
            case "LEN": t = TypeSpec.Int; return "tsql_len(" + Arg(fc, 0) + ")";
            case "DATALENGTH": t = TypeSpec.Int; return "tsql_datalength(" + Arg(fc, 0) + ")";
            case "CHARINDEX":
                t = TypeSpec.Int;
                return "tsql_charindex(" + Arg(fc, 0) + ", " + Arg(fc, 1) + (fc.Parameters.Count > 2 ? ", " + Arg(fc, 2) : "") + ")";
            case "SUBSTRING":
            {
                string s = Arg(fc, 0, out t);
                t = StringOf(t);
                return "tsql_substring(" + s + ", " + Arg(fc, 1) + ", " + Arg(fc, 2) + ")";
            }
            case "LTRIM": case "RTRIM": case "TRIM":
            {
                string s = Arg(fc, 0, out t);
                t = StringOf(t);
                return name.ToLowerInvariant() + "(" + s + ", ' ')";
            }
            case "UPPER": case "LOWER":
            {
                string s = Arg(fc, 0, out t);
                t = StringOf(t);
                return name.ToLowerInvariant() + "(" + s + ")";
            }
            case "REPLACE":
            {
                string s = Arg(fc, 0, out t);
                t = StringOf(t);
                return "tsql_replace(" + s + ", " + Arg(fc, 1) + ", " + Arg(fc, 2) + ")";
            }
            case "REVERSE": { string s = Arg(fc, 0, out t); t = StringOf(t); return "tsql_reverse(" + s + ")"; }
            case "REPLICATE": { string s = Arg(fc, 0, out t); t = StringOf(t); return "tsql_replicate(" + s + ", " + Arg(fc, 1) + ")"; }
            case "SPACE": t = TypeSpec.VarChar; return "tsql_replicate(' ', " + Arg(fc, 0) + ")";
            case "STUFF": { string s = Arg(fc, 0, out t); t = StringOf(t); return "tsql_stuff(" + s + ", " + Arg(fc, 1) + ", " + Arg(fc, 2) + ", " + Arg(fc, 3) + ")"; }
            case "CHAR": case "NCHAR": t = TypeSpec.Parse(name == "CHAR" ? "char(1)" : "nchar(1)"); return "char(" + Arg(fc, 0) + ")";
            case "ASCII": case "UNICODE": t = TypeSpec.Int; return "unicode(" + Arg(fc, 0) + ")";
            case "DATEDIFF": t = TypeSpec.Int; return "tsql_datediff(" + PartArg(fc) + ", " + Arg(fc, 1) + ", " + Arg(fc, 2) + ")";
            case "DATEADD": t = TypeSpec.DateTime; return "tsql_dateadd(" + PartArg(fc) + ", " + Arg(fc, 1) + ", " + Arg(fc, 2) + ")";
            case "DATEPART": t = TypeSpec.Int; return "tsql_datepart(" + PartArg(fc) + ", " + Arg(fc, 1) + ")";
            case "DATENAME": t = TypeSpec.NVarChar; return "tsql_datename(" + PartArg(fc) + ", " + Arg(fc, 1) + ")";
            case "YEAR": case "MONTH": case "DAY": t = TypeSpec.Int; return "tsql_datepart('" + name.ToLowerInvariant() + "', " + Arg(fc, 0) + ")";
            case "ABS": { string x = Arg(fc, 0, out t); return "abs(" + x + ")"; }
            case "ROUND": { string x = Arg(fc, 0, out t); return "tsql_round(" + x + ", " + Arg(fc, 1) + ")"; }
            case "FLOOR": { string x = Arg(fc, 0, out t); return "floor(" + x + ")"; }
            case "CEILING": { string x = Arg(fc, 0, out t); return "ceil(" + x + ")"; }
            case "SIGN": { string x = Arg(fc, 0, out t); return "sign(" + x + ")"; }
            case "POWER": { string x = Arg(fc, 0, out t); t = TypeSpec.Float; return "pow(" + x + ", " + Arg(fc, 1) + ")"; }
            case "SQRT": t = TypeSpec.Float; return "sqrt(" + Arg(fc, 0) + ")";
            case "RAND": t = TypeSpec.Float; return "((random() & 9007199254740991) / 9007199254740992.0)";
            case "NEWID": t = TypeSpec.Guid; return "tsql_newid()";
            case "ISNUMERIC": t = TypeSpec.Int; return "tsql_isnumeric(" + Arg(fc, 0) + ")";
            case "COUNT": case "COUNT_BIG":
                t = name == "COUNT" ? TypeSpec.Int : TypeSpec.BigInt;
                return "count(" + distinct + (fc.Parameters.Count == 0 ? "*" : Arg(fc, 0)) + ")";
            case "SUM": case "AVG":
            {
                string x = Arg(fc, 0, out var at);
                if (at != null)
                    t = at.Kind switch
                    {
                        SqlKind.Int or SqlKind.SmallInt or SqlKind.TinyInt or SqlKind.Bit => TypeSpec.Int,
                        SqlKind.BigInt => TypeSpec.BigInt,
                        SqlKind.Decimal => TypeSpec.Parse($"decimal(38,{(name == "AVG" ? Math.Max((int)at.Scale, 6) : at.Scale)})"),
                        SqlKind.Money => TypeSpec.Parse("money"),
                        _ => TypeSpec.Float
                    };
                return name.ToLowerInvariant() + "(" + distinct + x + ")";
            }
            case "MAX": case "MIN": return name.ToLowerInvariant() + "(" + distinct + Arg(fc, 0, out t) + ")";
            case "OBJECT_ID":
                t = TypeSpec.Int;
                return "(SELECT id FROM sysobjects WHERE lower(name) = lower(tsql_objname(" + Arg(fc, 0) + ")))";
            case "OBJECTPROPERTY":
            {
                t = TypeSpec.Int;
                string id = Arg(fc, 0);
                string prop = fc.Parameters.Count > 1 && fc.Parameters[1] is StringLiteral pl ? pl.Value.ToLowerInvariant() : throw TsqlException.Unsupported("OBJECTPROPERTY property");
                string test = prop switch
                {
                    "isusertable" or "istable" => "xtype = 'U'", "isview" => "xtype = 'V'", "isprocedure" => "xtype = 'P'",
                    _ => throw TsqlException.Unsupported("OBJECTPROPERTY " + prop)
                };
                return "(SELECT CASE WHEN " + test + " THEN 1 ELSE 0 END FROM sysobjects WHERE id = " + id + ")";
            }
            case "COL_LENGTH":
                t = TypeSpec.Int;
                return "(SELECT length FROM syscolumns WHERE id = (SELECT id FROM sysobjects WHERE lower(name) = lower(tsql_objname(" + Arg(fc, 0) + "))) AND lower(name) = lower(" + Arg(fc, 1) + "))";
            case "IDENT_CURRENT":
                t = TypeSpec.Ident;
                return "(SELECT seq FROM sqlite_sequence WHERE lower(name) = lower(tsql_objname(" + Arg(fc, 0) + ")))";
            case "SCOPE_IDENTITY": t = TypeSpec.Ident; return Param(S.LastIdentity);
            case "DB_NAME": t = TypeSpec.Parse("nvarchar(128)"); return Lit(S.Database ?? "master");
            case "USER_NAME": case "SUSER_SNAME": case "SUSER_NAME": case "CURRENT_USER": t = TypeSpec.Parse("nvarchar(128)"); return "'dbo'";
            case "HOST_NAME": case "APP_NAME": t = TypeSpec.Parse("nvarchar(128)"); return "''";
            default: throw new TsqlException(195, $"'{fc.FunctionName.Value}' is not a recognized built-in function name.");
        }
    }

    // ================= data modification =================

    /// <summary>The value written to a column: literals are converted now, other expressions by tsql_store.</summary>
    string StoreValue(ScalarExpression e, ColMeta col)
    {
        var u = Unparen(e);
        if (u is Literal && u is not DefaultLiteral)
        {
            object v = u switch
            {
                NullLiteral => null, StringLiteral s => s.Value, IntegerLiteral i => long.Parse(i.Value, Inv),
                NumericLiteral n => NumberValue(n.Value),
                RealLiteral r => double.Parse(r.Value, Inv), MoneyLiteral m => double.Parse(m.Value.TrimStart('$'), Inv),
                _ => (object)"\u0000"
            };
            if (v is not "\u0000")
            {
                if (u is NumericLiteral nl && col.Type.Kind is SqlKind.Decimal or SqlKind.Money or SqlKind.Float or SqlKind.Real)
                    v = Values.Store(NumberValue(nl.Value), col.Type, true);
                else v = Values.Store(v, col.Type, true);
                return ValueSql(v);
            }
        }
        return "tsql_store(" + Expr(e, out _) + ", " + Lit(col.Type.ToString()) + ")";
    }

    static object NumberValue(string s)
    {
        decimal d = decimal.Parse(s, NumberStyles.Float, Inv);
        return d == Math.Round(d) && Math.Abs(d) < long.MaxValue ? (object)(long)d : (double)d;
    }

    public TableMeta Target(TableReference tr)
    {
        if (tr is not NamedTableReference nt) throw TsqlException.Unsupported("this DML target");
        string name = TableName(nt.SchemaObject);
        var t = S.GetTable(name) ?? throw new TsqlException(208, $"Invalid object name '{name}'.");
        if (t.IsView) throw TsqlException.Unsupported("changing rows through a view");
        return t;
    }

    public string Insert(InsertSpecification ins, out TableMeta table)
    {
        if (ins.OutputClause != null || ins.OutputIntoClause != null || ins.TopRowFilter != null) throw TsqlException.Unsupported("INSERT with OUTPUT/TOP");
        table = Target(ins.Target);
        var tbl = table;
        List<ColMeta> cols = ins.Columns.Count > 0
            ? ins.Columns.Select(c => tbl.Find(c.MultiPartIdentifier.Identifiers[^1].Value)
                ?? throw new TsqlException(207, $"Invalid column name '{c.MultiPartIdentifier.Identifiers[^1].Value}'.")).ToList()
            : table.Cols.Where(c => !c.Identity).ToList();
        if (table.Identity != null && cols.Contains(table.Identity) && !S.IdentityInsert.Contains(table.Name))
            throw new TsqlException(544, $"Cannot insert explicit value for identity column in table '{table.Name}' when IDENTITY_INSERT is set to OFF.");
        string head = "INSERT INTO " + Q(table.Name) + " (" + string.Join(", ", cols.Select(c => Q(c.Name))) + ")";
        scope = new Scope();
        switch (ins.InsertSource)
        {
            case ValuesInsertSource vs:
            {
                if (vs.IsDefaultValues) return "INSERT INTO " + Q(table.Name) + " DEFAULT VALUES";
                var rows = new List<string>();
                foreach (var row in vs.RowValues)
                {
                    if (row.ColumnValues.Count != cols.Count)
                        throw row.ColumnValues.Count > cols.Count
                            ? new TsqlException(110, "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.")
                            : new TsqlException(109, "There are more columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
                    rows.Add("(" + string.Join(", ", row.ColumnValues.Select((v, i) => StoreValue(v, cols[i]))) + ")");
                }
                return head + " VALUES " + string.Join(", ", rows);
            }
            case SelectInsertSource ss:
            {
                string q = Query(ss.Select, out var qc);
                if (qc != null && qc.Count != cols.Count)
                    throw new TsqlException(120, "The select list for the INSERT statement contains " + (qc.Count < cols.Count ? "fewer" : "more") + " items than the insert list. The number of SELECT values must match the number of INSERT columns.");
                var names = Enumerable.Range(0, cols.Count).Select(i => "c" + i).ToList();
                return "WITH __src(" + string.Join(", ", names) + ") AS (" + q + ") " + head + " SELECT "
                       + string.Join(", ", cols.Select((c, i) => "tsql_store(c" + i + ", " + Lit(c.Type.ToString()) + ")")) + " FROM __src WHERE 1";
            }
            default: throw TsqlException.Unsupported("INSERT ... EXEC");
        }
    }

    public string Update(UpdateSpecification up, out TableMeta table)
    {
        if (up.FromClause != null) throw TsqlException.Unsupported("UPDATE ... FROM");
        if (up.OutputClause != null || up.OutputIntoClause != null || up.TopRowFilter != null) throw TsqlException.Unsupported("UPDATE with OUTPUT/TOP");
        table = Target(up.Target);
        scope = new Scope();
        scope.Sources.Add(new Source { Alias = ((NamedTableReference)up.Target).Alias?.Value ?? table.Name, Table = table });
        var sets = new List<string>();
        foreach (var sc in up.SetClauses)
        {
            if (sc is not AssignmentSetClause a || a.Column == null) throw TsqlException.Unsupported("this SET clause");
            string cn = a.Column.MultiPartIdentifier.Identifiers[^1].Value;
            var col = table.Find(cn) ?? throw new TsqlException(207, $"Invalid column name '{cn}'.");
            if (col.Identity) throw new TsqlException(8102, $"Cannot update identity column '{col.Name}'.");
            ScalarExpression value = a.NewValue;
            if (a.AssignmentKind != AssignmentKind.Equals)
            {
                var op = a.AssignmentKind switch
                {
                    AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract,
                    AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, AssignmentKind.DivideEquals => BinaryExpressionType.Divide,
                    _ => throw TsqlException.Unsupported(a.AssignmentKind.ToString())
                };
                value = new BinaryExpression { BinaryExpressionType = op, FirstExpression = a.Column, SecondExpression = a.NewValue };
            }
            sets.Add(Q(col.Name) + " = " + StoreValue(value, col));
        }
        return "UPDATE " + Q(table.Name) + (((NamedTableReference)up.Target).Alias is { } al ? " AS " + Q(al.Value) : "")
               + " SET " + string.Join(", ", sets) + Where(up.WhereClause);
    }

    public string Delete(DeleteSpecification del, out TableMeta table)
    {
        if (del.FromClause != null) throw TsqlException.Unsupported("DELETE ... FROM ... JOIN");
        if (del.OutputClause != null || del.OutputIntoClause != null || del.TopRowFilter != null) throw TsqlException.Unsupported("DELETE with OUTPUT/TOP");
        table = Target(del.Target);
        scope = new Scope();
        scope.Sources.Add(new Source { Alias = ((NamedTableReference)del.Target).Alias?.Value ?? table.Name, Table = table });
        return "DELETE FROM " + Q(table.Name) + (((NamedTableReference)del.Target).Alias is { } al ? " AS " + Q(al.Value) : "") + Where(del.WhereClause);
    }

    string Where(WhereClause w)
    {
        if (w == null) return "";
        if (w.Cursor != null) throw TsqlException.Unsupported("WHERE CURRENT OF");
        return " WHERE " + Bool(w.SearchCondition);
    }

    /// <summary>A scalar expression on its own (SET @v = ..., IF, RETURN, EXEC arguments).</summary>
    public string Scalar(ScalarExpression e, out TypeSpec t) { scope = new Scope(); return "SELECT " + Expr(e, out t); }
    public string Condition(BooleanExpression b) { scope = new Scope(); return "SELECT CASE WHEN " + Bool(b) + " THEN 1 ELSE 0 END"; }

    // ================= CREATE TABLE =================

    public string CreateTable(CreateTableStatement ct, out string name, out long seed)
    {
        name = TableName(ct.SchemaObjectName);
        seed = 1;
        if (ct.AsEdge || ct.AsNode || ct.SelectStatement != null) throw TsqlException.Unsupported("this CREATE TABLE form");
        var def = ct.Definition;
        var identity = def.ColumnDefinitions.FirstOrDefault(c => c.IdentityOptions != null);
        if (identity?.IdentityOptions.IdentitySeed != null) seed = long.Parse(((Literal)Unparen(identity.IdentityOptions.IdentitySeed)).Value, Inv);
        if (identity?.IdentityOptions.IdentityIncrement is { } inc && ((Literal)Unparen(inc)).Value != "1") throw TsqlException.Unsupported("IDENTITY increment other than 1");
        var parts = new List<string>();
        NoParams = true;
        scope = new Scope();
        foreach (var cd in def.ColumnDefinitions)
        {
            string cn = cd.ColumnIdentifier.Value;
            if (cd.ComputedColumnExpression != null) throw TsqlException.Unsupported("computed column " + cn);
            var type = TypeSpec.FromRef(cd.DataType);
            var sb = new StringBuilder(Q(cn)).Append(' ');
            if (cd == identity)
            {
                if (!type.IsInteger && type.Kind != SqlKind.Decimal) throw TsqlException.Unsupported("IDENTITY on " + type);
                sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
                parts.Add(sb.ToString());
                continue;
            }
            sb.Append(type.ToString().Replace("(max)", "(-1)"));   // SQLite type names take numbers only
            bool text = type.IsString;
            foreach (var con in cd.Constraints)
            {
                switch (con)
                {
                    case NullableConstraintDefinition n: if (!n.Nullable) sb.Append(" NOT NULL"); break;
                    case UniqueConstraintDefinition u:
                        sb.Append(u.IsPrimaryKey && identity == null ? " PRIMARY KEY" : " UNIQUE");
                        if (u.IsPrimaryKey) sb.Append(" NOT NULL");
                        break;
                    case CheckConstraintDefinition: case ForeignKeyConstraintDefinition: break;
                    default: throw TsqlException.Unsupported(con.GetType().Name);
                }
            }
            if (cd.DefaultConstraint != null) sb.Append(" DEFAULT (").Append(DefaultSql(cd.DefaultConstraint.Expression, type)).Append(')');
            if (text) sb.Append(cd.Collation != null && cd.Collation.Value.Contains("_CS_", StringComparison.OrdinalIgnoreCase) ? " COLLATE BINARY" : " COLLATE NOCASE");
            parts.Add(sb.ToString());
        }
        foreach (var tc in def.TableConstraints)
        {
            if (tc is UniqueConstraintDefinition u)
            {
                var cols = u.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers[^1].Value).ToList();
                if (identity != null && u.IsPrimaryKey && cols.Count == 1 && cols[0].Equals(identity.ColumnIdentifier.Value, StringComparison.OrdinalIgnoreCase)) continue;
                parts.Add((u.IsPrimaryKey && identity == null ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", cols.Select(Q)) + ")");
            }
            else if (tc is CheckConstraintDefinition or ForeignKeyConstraintDefinition) { }
            else if (tc is DefaultConstraintDefinition) throw TsqlException.Unsupported("table-level DEFAULT constraint (write it on the column)");
            else throw TsqlException.Unsupported(tc.GetType().Name);
        }
        NoParams = false;
        return (name.StartsWith('#') ? "CREATE TEMP TABLE " : "CREATE TABLE ") + Q(name) + " (" + string.Join(", ", parts) + ")";
    }

    public string ColumnSql(ColumnDefinition cd)
    {
        if (cd.IdentityOptions != null || cd.ComputedColumnExpression != null) throw TsqlException.Unsupported("ALTER TABLE ADD with IDENTITY or computed column");
        var type = TypeSpec.FromRef(cd.DataType);
        var sb = new StringBuilder(Q(cd.ColumnIdentifier.Value)).Append(' ').Append(type.ToString().Replace("(max)", "(-1)"));
        foreach (var con in cd.Constraints)
            if (con is NullableConstraintDefinition { Nullable: false }) sb.Append(" NOT NULL");
            else if (con is not NullableConstraintDefinition) throw TsqlException.Unsupported("ALTER TABLE ADD with " + con.GetType().Name);
        NoParams = true;
        scope = new Scope();
        if (cd.DefaultConstraint != null) sb.Append(" DEFAULT (").Append(DefaultSql(cd.DefaultConstraint.Expression, type)).Append(')');
        NoParams = false;
        if (type.IsString) sb.Append(" COLLATE NOCASE");
        return sb.ToString();
    }

    string DefaultSql(ScalarExpression e, TypeSpec type)
    {
        var u = Unparen(e);
        if (u is StringLiteral or IntegerLiteral or NumericLiteral or NullLiteral or RealLiteral or MoneyLiteral)
            return StoreValue(u, new ColMeta { Name = "", Type = type });
        if (u is UnaryExpression { UnaryExpressionType: UnaryExpressionType.Negative, Expression: IntegerLiteral or NumericLiteral })
            return Expr(u, out _);
        return Expr(u, out _);
    }
}
