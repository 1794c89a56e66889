// Stand-in for SQL Server: translates T-SQL queries and expressions (ScriptDom AST) into SQLite SQL, tracking T-SQL types.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>
/// Translates a parsed T-SQL SELECT and its expressions into SQLite SQL text. Alongside the text it
/// carries each value's T-SQL type, which decides result types, implicit conversions through
/// ts_convert, and comparison collation. Query and Spec open a Scope for each SELECT, and TableRef
/// fills that Scope with Sources. Column resolves names against those Sources and walks outward
/// through Parent scopes for correlated references. Only part of SQL Server's syntax is accepted,
/// and anything else throws a TsqlException naming the construct, where SQL Server would run it.
/// </summary>
sealed class Col
{
    public readonly string Name;
    public readonly SqlType Type;

    public Col(string name, SqlType type)
    {
        Name = name;
        Type = type;
    }
}

sealed class Source
{
    public readonly string Alias;
    public readonly List<Col> Cols;

    public Source(string alias, List<Col> cols)
    {
        Alias = alias;
        Cols = cols;
    }

    public Col Find(string name) => Cols.FirstOrDefault(c => Translator.Same(c.Name, name));
}

sealed class Scope
{
    public readonly List<Source> Sources = new List<Source>();
    public readonly Scope Parent;

    public Scope(Scope parent)
    {
        Parent = parent;
    }
}

// A translated expression: SQLite text and the T-SQL type when known.
sealed class Ex
{
    public readonly string Sql;
    public readonly SqlType Type;
    public readonly bool IsStringLiteral;

    public Ex(string sql, SqlType type, bool isStringLiteral = false)
    {
        Sql = sql;
        Type = type;
        IsStringLiteral = isStringLiteral;
    }
}

sealed class QueryResult
{
    public string Sql;
    public List<Col> Cols;
    public List<string> AssignVars;
    public bool NeedsWrap;
    public bool Compound;
}

sealed class Translator
{
    const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
    readonly Session session;

    public Translator(Session session)
    {
        this.session = session;
    }

    public static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

    public static TsqlException Unsupported(object what)
    {
        string name = what is string s ? s : what.GetType().Name;
        if (!(what is string))
        {
            name = Regex.Replace(name.Replace("Statement", ""), "(?<=[a-z])(?=[A-Z])", " ").ToUpperInvariant();
        }
        return new TsqlException("stand-in: unsupported T-SQL: " + name);
    }

    // ---------------------------------------------------------------- queries

    public QueryResult Query(QueryExpression q, Scope outer, bool allowAssign = false)
    {
        // FOR XML/JSON and OFFSET ... FETCH are rejected here, though SQL Server accepts both.
        if (q.ForClause != null || q.OffsetClause != null) { throw Unsupported(q.ForClause != null ? "FOR clause" : "OFFSET"); }
        switch (q)
        {
            case QuerySpecification spec:
                return Spec(spec, outer, allowAssign);
            case QueryParenthesisExpression p:
            {
                var inner = Query(p.QueryExpression, outer, allowAssign);
                if (p.OrderByClause != null)
                {
                    inner.Sql = "SELECT * FROM (" + inner.Sql + ")" + CompoundOrderBy(p.OrderByClause);
                }
                inner.NeedsWrap = true;
                return inner;
            }
            case BinaryQueryExpression b:
            {
                var l = Query(b.FirstQueryExpression, outer);
                var r = Query(b.SecondQueryExpression, outer);
                if (l.Cols.Count != r.Cols.Count)
                {
                    throw new TsqlException("All queries combined using a UNION, INTERSECT or EXCEPT operator must have an equal number of expressions in their target lists.", 205);
                }
                // Only UNION and UNION ALL are translated. INTERSECT and EXCEPT, which SQL Server
                // supports, throw once the column counts have been checked.
                if (b.BinaryQueryExpressionType != BinaryQueryExpressionType.Union) { throw Unsupported(b.BinaryQueryExpressionType.ToString().ToUpperInvariant()); }
                string op = b.All ? " UNION ALL " : " UNION ";
                var cols = new List<Col>();
                for (int i = 0; i < l.Cols.Count; i++)
                {
                    cols.Add(new Col(l.Cols[i].Name, UnionType(l.Cols[i].Type, r.Cols[i].Type)));
                }
                string sql = Member(l) + op + (r.Compound || r.NeedsWrap ? "SELECT * FROM (" + r.Sql + ")" : r.Sql);
                bool ordered = b.OrderByClause != null;
                if (ordered) { sql += CompoundOrderBy(b.OrderByClause); }
                return new QueryResult { Sql = sql, Cols = cols, NeedsWrap = ordered, Compound = true };
            }
        }
        throw Unsupported(q);
    }

    static SqlType UnionType(SqlType a, SqlType b)
    {
        if (a == null || b == null) { return a ?? b; }
        // Two string columns always unify to nvarchar here, even when both sides are varchar,
        // whereas SQL Server keeps varchar for a union of varchar columns.
        if (a.IsString && b.IsString) { return a.Length == -1 || b.Length == -1 ? new SqlType("nvarchar", -1) : new SqlType("nvarchar", Math.Max(Math.Max(a.Length, b.Length), 1)); }
        if (a.Name == "decimal" && b.Name == "decimal") { return SqlType.Decimal(Math.Max(a.Precision - a.Scale, b.Precision - b.Scale) + Math.Max(a.Scale, b.Scale), Math.Max(a.Scale, b.Scale)); }
        return SqlType.Higher(a, b);
    }

    static string Member(QueryResult r) => r.NeedsWrap ? "SELECT * FROM (" + r.Sql + ")" : r.Sql;

    string CompoundOrderBy(OrderByClause o)
    {
        var items = new List<string>();
        foreach (var e in o.OrderByElements)
        {
            string sql = e.Expression switch
            {
                ColumnReferenceExpression c => Q(c.MultiPartIdentifier.Identifiers.Last().Value),
                IntegerLiteral i => i.Value,
                _ => throw Unsupported("ORDER BY expression on UNION")
            };
            items.Add(sql + (e.SortOrder == SortOrder.Descending ? " DESC" : ""));
        }
        return " ORDER BY " + string.Join(", ", items);
    }

    QueryResult Spec(QuerySpecification q, Scope outer, bool allowAssign)
    {
        var scope = new Scope(outer);
        var sb = new StringBuilder("SELECT ");
        if (q.UniqueRowFilter == UniqueRowFilter.Distinct) { sb.Append("DISTINCT "); }
        string from = null;
        if (q.FromClause != null)
        {
            from = string.Join(", ", q.FromClause.TableReferences.Select(t => TableRef(t, scope)));
        }
        var items = new List<string>();
        var cols = new List<Col>();
        List<string> assign = null;
        foreach (var el in q.SelectElements)
        {
            switch (el)
            {
                case SelectSetVariable sv:
                {
                    if (!allowAssign) { throw new TsqlException("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.", 141); }
                    session.Var(sv.Variable.Name);
                    // Compound assignment such as SELECT @x += 1 is rejected here, though SQL
                    // Server accepts it.
                    if (sv.AssignmentKind != AssignmentKind.Equals) { throw Unsupported("compound assignment " + sv.AssignmentKind); }
                    Ex ex = Expr(sv.Expression, scope);
                    items.Add(ex.Sql);
                    cols.Add(new Col("", ex.Type));
                    (assign ??= new List<string>()).Add(sv.Variable.Name);
                    break;
                }
                case SelectScalarExpression se:
                {
                    Ex ex = Expr(se.Expression, scope);
                    string name = se.ColumnName?.Value
                        ?? (se.Expression is ColumnReferenceExpression c && c.ColumnType == ColumnType.Regular ? c.MultiPartIdentifier.Identifiers.Last().Value : "");
                    items.Add(name.Length > 0 ? ex.Sql + " AS " + Q(name) : ex.Sql);
                    cols.Add(new Col(name, ex.Type));
                    break;
                }
                case SelectStarExpression st:
                {
                    if (st.Qualifier != null)
                    {
                        string alias = st.Qualifier.Identifiers.Last().Value;
                        var src = scope.Sources.FirstOrDefault(s => Same(s.Alias, alias))
                            ?? throw new TsqlException("The column prefix '" + alias + "' does not match with a table name or alias name used in the query.", 107);
                        items.Add(Q(src.Alias) + ".*");
                        cols.AddRange(src.Cols);
                    }
                    else
                    {
                        if (scope.Sources.Count == 0) { throw new TsqlException("Must specify table to select from.", 263); }
                        items.Add("*");
                        foreach (var s in scope.Sources) { cols.AddRange(s.Cols); }
                    }
                    break;
                }
                default:
                    throw Unsupported(el);
            }
        }
        if (assign != null && assign.Count != items.Count)
        {
            throw new TsqlException("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.", 141);
        }
        sb.Append(string.Join(", ", items));
        if (from != null) { sb.Append(" FROM ").Append(from); }
        if (q.WhereClause != null)
        {
            if (q.WhereClause.Cursor != null) { throw Unsupported("WHERE CURRENT OF"); }
            sb.Append(" WHERE ").Append(Bool(q.WhereClause.SearchCondition, scope));
        }
        if (q.GroupByClause != null)
        {
            // GROUP BY ALL and the WITH ROLLUP / WITH CUBE options throw here, while SQL Server
            // evaluates them.
            if (q.GroupByClause.GroupByOption != GroupByOption.None || q.GroupByClause.All) { throw Unsupported("GROUP BY option"); }
            var groups = new List<string>();
            foreach (var g in q.GroupByClause.GroupingSpecifications)
            {
                if (g is not ExpressionGroupingSpecification eg) { throw Unsupported(g); }
                groups.Add(Expr(eg.Expression, scope).Sql);
            }
            sb.Append(" GROUP BY ").Append(string.Join(", ", groups));
        }
        if (q.HavingClause != null) { sb.Append(" HAVING ").Append(Bool(q.HavingClause.SearchCondition, scope)); }
        if (q.OrderByClause != null)
        {
            var order = new List<string>();
            foreach (var e in q.OrderByClause.OrderByElements)
            {
                string sql;
                if (e.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier.Count == 1
                    && cols.Any(x => Same(x.Name, c.MultiPartIdentifier.Identifiers[0].Value)))
                {
                    sql = Q(c.MultiPartIdentifier.Identifiers[0].Value);
                }
                else
                {
                    sql = Expr(e.Expression, scope).Sql;
                }
                order.Add(sql + (e.SortOrder == SortOrder.Descending ? " DESC" : ""));
            }
            sb.Append(" ORDER BY ").Append(string.Join(", ", order));
        }
        bool limited = false;
        if (q.TopRowFilter != null)
        {
            // TOP PERCENT and TOP ... WITH TIES throw here instead of being honored as SQL Server
            // does.
            if (q.TopRowFilter.Percent || q.TopRowFilter.WithTies) { throw Unsupported("TOP PERCENT / WITH TIES"); }
            sb.Append(" LIMIT ").Append(Expr(q.TopRowFilter.Expression, scope).Sql);
            limited = true;
        }
        return new QueryResult { Sql = sb.ToString(), Cols = cols, AssignVars = assign, NeedsWrap = q.OrderByClause != null || limited };
    }

    // ---------------------------------------------------------------- FROM

    string TableRef(TableReference t, Scope scope)
    {
        switch (t)
        {
            case NamedTableReference n:
            {
                var name = n.SchemaObject;
                if (name.ServerIdentifier != null) { throw Unsupported("linked server"); }
                string table = name.BaseIdentifier.Value;
                // Temporary tables, whose names start with #, are refused here, while SQL Server
                // resolves them in tempdb.
                if (table.StartsWith('#')) { throw Unsupported("temporary table"); }
                if (n.TemporalClause != null || n.TableSampleClause != null) { throw Unsupported(n.TemporalClause != null ? "FOR SYSTEM_TIME" : "TABLESAMPLE"); }
                var info = session.Catalog.Table(table) ?? throw new TsqlException("Invalid object name '" + table + "'.", 208);
                string alias = n.Alias?.Value ?? table;
                scope.Sources.Add(new Source(alias, info.Columns));
                return Q(info.Name) + " AS " + Q(alias);
            }
            case QueryDerivedTable d:
            {
                var qr = Query(d.QueryExpression, scope.Parent);
                string alias = d.Alias?.Value ?? throw new TsqlException("No column name was specified for a derived table; give it an alias.", 1038);
                // A column list on a derived table, as in AS t(a, b), throws here, although SQL
                // Server renames the columns with it.
                if (d.Columns.Count > 0) { throw Unsupported("derived table column list"); }
                scope.Sources.Add(new Source(alias, qr.Cols));
                return "(" + qr.Sql + ") AS " + Q(alias);
            }
            case QualifiedJoin j:
            {
                string l = TableRef(j.FirstTableReference, scope);
                string r = TableRef(j.SecondTableReference, scope);
                string kind = j.QualifiedJoinType switch
                {
                    QualifiedJoinType.Inner => " JOIN ",
                    QualifiedJoinType.LeftOuter => " LEFT JOIN ",
                    QualifiedJoinType.RightOuter => " RIGHT JOIN ",
                    _ => " FULL JOIN "
                };
                return l + kind + r + " ON " + Bool(j.SearchCondition, scope);
            }
            case UnqualifiedJoin u:
            {
                // CROSS APPLY and OUTER APPLY are refused, and only CROSS JOIN is translated,
                // while SQL Server supports all three.
                if (u.UnqualifiedJoinType != UnqualifiedJoinType.CrossJoin) { throw Unsupported(u.UnqualifiedJoinType == UnqualifiedJoinType.CrossApply ? "CROSS APPLY" : "OUTER APPLY"); }
                string l = TableRef(u.FirstTableReference, scope);
                return l + " CROSS JOIN " + TableRef(u.SecondTableReference, scope);
            }
            case JoinParenthesisTableReference p:
                return "(" + TableRef(p.Join, scope) + ")";
            case PivotedTableReference p:
                return Pivot(p, scope);
        }
        throw Unsupported(t is UnpivotedTableReference ? "UNPIVOT" : t.GetType().Name);
    }

    // PIVOT becomes conditional aggregation grouped by the source's other columns.
    string Pivot(PivotedTableReference p, Scope scope)
    {
        var inner = new Scope(scope.Parent);
        string src = TableRef(p.TableReference, inner);
        if (inner.Sources.Count != 1 || p.ValueColumns.Count != 1) { throw Unsupported("PIVOT form"); }
        var source = inner.Sources[0];
        string agg = p.AggregateFunctionIdentifier.Identifiers.Last().Value.ToLowerInvariant();
        string pcName = p.PivotColumn.MultiPartIdentifier.Identifiers.Last().Value;
        string vcName = p.ValueColumns[0].MultiPartIdentifier.Identifiers.Last().Value;
        var pc = source.Find(pcName) ?? throw new TsqlException("Invalid column name '" + pcName + "'.", 207);
        var vc = source.Find(vcName) ?? throw new TsqlException("Invalid column name '" + vcName + "'.", 207);
        var groups = source.Cols.Where(c => !Same(c.Name, pc.Name) && !Same(c.Name, vc.Name)).ToList();
        var items = new List<string>();
        var cols = new List<Col>();
        foreach (var g in groups)
        {
            items.Add(Q(source.Alias) + "." + Q(g.Name) + " AS " + Q(g.Name));
            cols.Add(g);
        }
        string pcSql = Q(source.Alias) + "." + Q(pc.Name);
        string vcSql = Q(source.Alias) + "." + Q(vc.Name);
        foreach (var id in p.InColumns)
        {
            string key = id.Value;
            string keySql = SqlType.IsNumericType(pc.Type) && double.TryParse(key, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                ? key
                : Lit(key);
            string when = "CASE WHEN " + pcSql + (SqlType.IsNumericType(pc.Type) ? "" : " COLLATE TSQL") + " = " + keySql + " THEN " + vcSql + " END";
            Ex a = Aggregate(agg, new Ex(when, vc.Type), false);
            items.Add(a.Sql + " AS " + Q(key));
            cols.Add(new Col(key, a.Type));
        }
        string alias = p.Alias.Value;
        scope.Sources.Add(new Source(alias, cols));
        string group = groups.Count > 0 ? " GROUP BY " + string.Join(", ", groups.Select(g => Q(source.Alias) + "." + Q(g.Name))) : "";
        return "(SELECT " + string.Join(", ", items) + " FROM " + src + group + ") AS " + Q(alias);
    }

    // ---------------------------------------------------------------- expressions

    public string VarSql(string name)
    {
        session.Var(name);
        return "ts_var(" + Lit(name.ToLowerInvariant()) + ")";
    }

    public Ex Expr(ScalarExpression e, Scope s)
    {
        switch (e)
        {
            case IntegerLiteral i:
            {
                long v = long.Parse(i.Value, CultureInfo.InvariantCulture);
                // An integer literal above int's range is typed bigint here. SQL Server types such
                // a literal as decimal with scale 0 (3000000000 becomes numeric(10,0)), so result
                // types of arithmetic on it can differ.
                return new Ex(i.Value, v > int.MaxValue ? SqlType.BigInt : SqlType.Int);
            }
            case NumericLiteral n:
            {
                string v = n.Value;
                int dot = v.IndexOf('.');
                int scale = dot < 0 ? 0 : v.Length - dot - 1;
                int digits = v.Replace(".", "").TrimStart('0').Length;
                string sql = v.StartsWith('.') ? "0" + v : v.EndsWith('.') ? v + "0" : v;
                return new Ex(sql, SqlType.Decimal(Math.Max(digits, Math.Max(scale, 1)), scale));
            }
            case RealLiteral r:
                return new Ex(r.Value, SqlType.Float);
            case MoneyLiteral m:
                return new Ex(m.Value.TrimStart('$'), SqlType.Money);
            case StringLiteral str:
            {
                string v = Values.NormalizeDateLiteral(str.Value) ?? str.Value;
                int len = Math.Max(v.Length, 1);
                return new Ex(Lit(v), new SqlType(str.IsNational ? "nvarchar" : "varchar", len), true);
            }
            case NullLiteral:
                return new Ex("NULL", null);
            case VariableReference v:
                return new Ex(VarSql(v.Name), session.Var(v.Name).Type);
            case GlobalVariableExpression g:
                // System variables such as @@ROWCOUNT throw here rather than returning SQL
                // Server's values.
                throw Unsupported(g.Name);
            case ColumnReferenceExpression c:
                return Column(c, s);
            case ParenthesisExpression p:
            {
                var inner = Expr(p.Expression, s);
                return new Ex("(" + inner.Sql + ")", inner.Type, inner.IsStringLiteral);
            }
            case UnaryExpression u:
            {
                var x = Expr(u.Expression, s);
                // Bitwise NOT (~) throws in this switch, though SQL Server evaluates it on integer
                // types.
                return u.UnaryExpressionType switch
                {
                    UnaryExpressionType.Negative => new Ex("(-" + x.Sql + ")", x.Type),
                    UnaryExpressionType.Positive => x,
                    _ => throw Unsupported("operator ~")
                };
            }
            case BinaryExpression b:
                return Arith(b.BinaryExpressionType, Expr(b.FirstExpression, s), Expr(b.SecondExpression, s));
            case FunctionCall f:
                return Function(f, s);
            case ConvertCall cv:
            {
                if (cv.Collation != null) { throw Unsupported("COLLATE"); }
                int style = 0;
                if (cv.Style != null)
                {
                    style = cv.Style is IntegerLiteral il ? int.Parse(il.Value, CultureInfo.InvariantCulture) : throw Unsupported("CONVERT style expression");
                }
                return ConvertTo(CastType(cv.DataType), Expr(cv.Parameter, s), style);
            }
            case CastCall cc:
                return ConvertTo(CastType(cc.DataType), Expr(cc.Parameter, s), 0);
            case SearchedCaseExpression sc:
                return Case(sc.WhenClauses.Select(w => (Bool(w.WhenExpression, s), w.ThenExpression)), sc.ElseExpression, s);
            case SimpleCaseExpression sc:
            {
                var input = Expr(sc.InputExpression, s);
                return Case(sc.WhenClauses.Select(w => (Compare(input, Expr(w.WhenExpression, s), "="), w.ThenExpression)), sc.ElseExpression, s);
            }
            case ScalarSubquery sq:
            {
                var qr = Query(sq.QueryExpression, s);
                if (qr.Cols.Count != 1)
                {
                    throw new TsqlException("Only one expression can be specified in the select list when the subquery is not introduced with EXISTS.", 116);
                }
                // SQLite takes the first row of a scalar subquery that yields several rows, where
                // SQL Server raises error 512. A multi-row subquery here therefore quietly gives
                // one value.
                return new Ex("(" + qr.Sql + ")", qr.Cols[0].Type);
            }
        }
        throw Unsupported(e);
    }

    static SqlType CastType(DataTypeReference r)
    {
        var t = SqlType.FromReference(r);
        if (t.IsString && t.Length == 0) { return new SqlType(t.Name, 30); }
        return t;
    }

    public Ex ConvertTo(SqlType to, Ex x, int style)
    {
        string sql = "ts_convert(" + x.Sql + ", " + Lit(to.ToString()) + ", " + style.ToString(CultureInfo.InvariantCulture) + ", " + Lit(x.Type?.ToString() ?? "") + ")";
        return new Ex(sql, to);
    }

    public Ex Arith(BinaryExpressionType op, Ex l, Ex r)
    {
        SqlType lt = l.Type, rt = r.Type;
        if (op == BinaryExpressionType.Add || op == BinaryExpressionType.Subtract)
        {
            string sign = op == BinaryExpressionType.Add ? "" : "-";
            if (SqlType.IsDateType(lt) && !SqlType.IsDateType(rt) && !SqlType.IsStringType(rt))
            {
                return new Ex("ts_adddays(" + l.Sql + ", " + sign + "(" + r.Sql + "))", SqlType.DateTime);
            }
            if (op == BinaryExpressionType.Add && SqlType.IsDateType(rt) && !SqlType.IsStringType(lt) && !SqlType.IsDateType(lt))
            {
                return new Ex("ts_adddays(" + r.Sql + ", " + l.Sql + ")", SqlType.DateTime);
            }
            if (SqlType.IsDateType(lt) || SqlType.IsDateType(rt))
            {
                throw Unsupported("date arithmetic between " + (lt?.Name ?? "?") + " and " + (rt?.Name ?? "?"));
            }
        }
        if (op == BinaryExpressionType.Add)
        {
            bool ls = SqlType.IsStringType(lt), rs = SqlType.IsStringType(rt);
            if (ls && rs)
            {
                // Concatenating two strings always yields nvarchar here and becomes max past 4000
                // characters. SQL Server instead keeps varchar for two varchar operands, with an
                // 8000 limit.
                int len = lt.Length == -1 || rt.Length == -1 || lt.Length + rt.Length > 4000 ? -1 : lt.Length + rt.Length;
                return new Ex("(" + l.Sql + " || " + r.Sql + ")", new SqlType("nvarchar", len));
            }
            if ((ls && SqlType.IsNumericType(rt)) || (rs && SqlType.IsNumericType(lt)))
            {
                if (ls) { l = ConvertTo(rt, l, 0); } else { r = ConvertTo(lt, r, 0); }
                return new Ex("(" + l.Sql + " + " + r.Sql + ")", ls ? rt : lt);
            }
            if (!(SqlType.IsNumericType(lt) && SqlType.IsNumericType(rt)))
            {
                SqlType t = ls || rs || l.IsStringLiteral || r.IsStringLiteral ? SqlType.NVarChar : null;
                return new Ex("ts_plus(" + l.Sql + ", " + r.Sql + ")", t);
            }
        }
        if (SqlType.IsStringType(lt) && SqlType.IsNumericType(rt)) { l = ConvertTo(rt, l, 0); lt = rt; }
        if (SqlType.IsStringType(rt) && SqlType.IsNumericType(lt)) { r = ConvertTo(lt, r, 0); rt = lt; }
        SqlType type = ArithType(op, lt, rt);
        switch (op)
        {
            case BinaryExpressionType.Add: return new Ex("(" + l.Sql + " + " + r.Sql + ")", type);
            case BinaryExpressionType.Subtract: return new Ex("(" + l.Sql + " - " + r.Sql + ")", type);
            case BinaryExpressionType.Multiply: return new Ex("(" + l.Sql + " * " + r.Sql + ")", type);
            case BinaryExpressionType.Divide:
                if (type != null && !type.IsInteger)
                {
                    return new Ex("ts_div(CAST(" + l.Sql + " AS REAL), " + r.Sql + ")", type);
                }
                return new Ex("ts_div(" + l.Sql + ", " + r.Sql + ")", type);
            case BinaryExpressionType.Modulo: return new Ex("(" + l.Sql + " % " + r.Sql + ")", type);
        }
        throw Unsupported("operator " + op);
    }

    // Result type of arithmetic, following T-SQL's rules for decimal precision and scale.
    static SqlType ArithType(BinaryExpressionType op, SqlType a, SqlType b)
    {
        if (a == null || b == null) { return null; }
        if (!a.IsNumeric || !b.IsNumeric) { return SqlType.Higher(a, b); }
        if (a.IsApprox || b.IsApprox) { return a.Name == "real" && b.Name == "real" ? a : SqlType.Float; }
        bool aMoney = a.Name is "money" or "smallmoney", bMoney = b.Name is "money" or "smallmoney";
        if ((aMoney || a.IsInteger) && (bMoney || b.IsInteger) && (aMoney || bMoney)) { return SqlType.Money; }
        if (a.IsExact || b.IsExact)
        {
            var (p1, s1) = a.DecimalShape();
            var (p2, s2) = b.DecimalShape();
            switch (op)
            {
                case BinaryExpressionType.Add:
                case BinaryExpressionType.Subtract:
                {
                    int s = Math.Max(s1, s2);
                    return SqlType.Decimal(s + Math.Max(p1 - s1, p2 - s2) + 1, s);
                }
                case BinaryExpressionType.Multiply:
                    return SqlType.Decimal(p1 + p2 + 1, s1 + s2);
                case BinaryExpressionType.Divide:
                {
                    int s = Math.Max(6, s1 + p2 + 1);
                    return SqlType.Decimal(p1 - s1 + s2 + s, s);
                }
                default:
                {
                    int s = Math.Max(s1, s2);
                    return SqlType.Decimal(Math.Min(p1 - s1, p2 - s2) + s, s);
                }
            }
        }
        var t = SqlType.Higher(a, b);
        return t.Name == "bit" || t.Name == "tinyint" || t.Name == "smallint" ? SqlType.Int : t;
    }

    /// <summary>
    /// CASE WHEN cond THEN x ... [ELSE y] END; its type is the highest of the branches'.
    /// </summary>
    Ex Case(IEnumerable<(string When, ScalarExpression Then)> whens, ScalarExpression elseExpression, Scope s)
    {
        var sb = new StringBuilder("CASE");
        SqlType type = null;
        foreach (var w in whens)
        {
            var then = Expr(w.Then, s);
            type = SqlType.Higher(type, then.Type);
            sb.Append(" WHEN ").Append(w.When).Append(" THEN ").Append(then.Sql);
        }
        if (elseExpression != null)
        {
            var el = Expr(elseExpression, s);
            type = SqlType.Higher(type, el.Type);
            sb.Append(" ELSE ").Append(el.Sql);
        }
        return new Ex(sb.Append(" END").ToString(), type);
    }

    Ex Column(ColumnReferenceExpression c, Scope scope)
    {
        if (c.ColumnType == ColumnType.Wildcard) { return new Ex("*", null); }
        if (c.ColumnType != ColumnType.Regular) { throw Unsupported(c.ColumnType.ToString()); }
        var ids = c.MultiPartIdentifier.Identifiers;
        string col = ids[ids.Count - 1].Value;
        string table = ids.Count >= 2 ? ids[ids.Count - 2].Value : null;
        for (var s = scope; s != null; s = s.Parent)
        {
            if (table != null)
            {
                var src = s.Sources.FirstOrDefault(x => Same(x.Alias, table));
                if (src != null)
                {
                    var cc = src.Find(col) ?? throw new TsqlException("Invalid column name '" + col + "'.", 207);
                    return new Ex(Q(src.Alias) + "." + Q(cc.Name), cc.Type);
                }
            }
            else
            {
                Source found = null;
                Col fc = null;
                foreach (var src in s.Sources)
                {
                    var cc = src.Find(col);
                    if (cc == null) { continue; }
                    if (found != null) { throw new TsqlException("Ambiguous column name '" + col + "'.", 209); }
                    found = src;
                    fc = cc;
                }
                if (found != null) { return new Ex(Q(found.Alias) + "." + Q(fc.Name), fc.Type); }
            }
        }
        if (table != null)
        {
            throw new TsqlException("The multi-part identifier \"" + string.Join(".", ids.Select(i => i.Value)) + "\" could not be bound.", 4104);
        }
        // An unqualified name that no source in any enclosing scope has is passed through quoted
        // and untyped. SQL Server would raise "Invalid column name" error 207 instead.
        return new Ex(Q(col), null);
    }

    static string DatePartArg(ScalarExpression e) => e switch
    {
        IdentifierLiteral il => il.Value,
        ColumnReferenceExpression c => c.MultiPartIdentifier.Identifiers.Last().Value,
        _ => throw Unsupported("date part " + e.GetType().Name)
    };

    Ex Aggregate(string name, Ex x, bool distinct)
    {
        string d = distinct ? "DISTINCT " : "";
        SqlType t = x.Type;
        switch (name)
        {
            case "count": return new Ex("COUNT(" + d + x.Sql + ")", SqlType.Int);
            case "sum":
            {
                SqlType st = t == null ? null
                    : t.IsInteger ? (t.Name == "bigint" ? SqlType.BigInt : SqlType.Int)
                    : t.Name == "decimal" ? SqlType.Decimal(38, t.Scale)
                    : t.IsExact ? SqlType.Money
                    : t.IsApprox ? SqlType.Float : t;
                return new Ex("SUM(" + d + x.Sql + ")", st);
            }
            case "avg":
            {
                if (t != null && t.IsInteger) { return new Ex("CAST(AVG(" + d + x.Sql + ") AS INTEGER)", t.Name == "bigint" ? SqlType.BigInt : SqlType.Int); }
                SqlType at = t == null ? null : t.Name == "decimal" ? SqlType.Decimal(38, Math.Max(t.Scale, 6)) : t.IsExact ? SqlType.Money : SqlType.Float;
                return new Ex("AVG(" + d + x.Sql + ")", at);
            }
            case "min":
            case "max":
                return new Ex(name.ToUpperInvariant() + "(" + x.Sql + ")", t);
        }
        throw Unsupported("aggregate " + name);
    }

    Ex Function(FunctionCall f, Scope s)
    {
        string name = f.FunctionName.Value.ToLowerInvariant();
        // Windowed calls with OVER throw here, while SQL Server supports ranking and windowed
        // aggregates.
        if (f.OverClause != null) { throw Unsupported("OVER clause"); }
        string schema = null;
        if (f.CallTarget != null)
        {
            schema = f.CallTarget is MultiPartIdentifierCallTarget mt ? mt.MultiPartIdentifier.Identifiers.Last().Value : throw Unsupported("function call target");
        }
        var args = f.Parameters;
        var udf = session.Catalog.Function(name);
        if (udf != null)
        {
            if (args.Count != udf.Parameters.Count)
            {
                // This error 313 is raised for too many arguments as well as too few, whereas SQL
                // Server reports a different error for a surplus.
                throw new TsqlException("An insufficient number of arguments were supplied for the procedure or function " + udf.Name + ".", 313);
            }
            var xs = args.Select(a => Expr(a, s).Sql);
            return new Ex("ts_udf(" + Lit(udf.Name.ToLowerInvariant()) + (args.Count > 0 ? ", " + string.Join(", ", xs) : "") + ")", udf.Returns);
        }
        if (schema != null)
        {
            throw new TsqlException("Cannot find either column \"" + schema + "\" or the user-defined function or aggregate \"" + schema + "." + f.FunctionName.Value + "\", or the name is ambiguous.", 4121);
        }
        bool distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct;
        Ex Arg(int i) => Expr(args[i], s);
        void Need(int n)
        {
            if (args.Count != n) { throw new TsqlException("The " + name + " function requires " + n + " argument(s).", 174); }
        }
        switch (name)
        {
            case "count":
            case "sum":
            case "avg":
            case "min":
            case "max":
                Need(1);
                return Aggregate(name, Arg(0), distinct);
            case "getdate":
                Need(0);
                return new Ex(Now, SqlType.DateTime);
            case "year":
                Need(1);
                return new Ex("ts_datepart('year', " + Arg(0).Sql + ")", SqlType.Int);
            case "datename":
                Need(2);
                return new Ex("ts_datename(" + Lit(DatePartArg(args[0])) + ", " + Arg(1).Sql + ")", new SqlType("nvarchar", 30));
            case "isnull":
            {
                Need(2);
                var a = Arg(0);
                var b = Arg(1);
                if (a.Type != null && b.Type != null && a.Type.Name != b.Type.Name) { b = ConvertTo(a.Type, b, 0); }
                return new Ex("coalesce(" + a.Sql + ", " + b.Sql + ")", a.Type ?? b.Type);
            }
            case "ltrim":
            case "rtrim":
            {
                Need(1);
                var a = Arg(0);
                return new Ex(name + "(" + a.Sql + ", ' ')", a.Type != null && a.Type.IsString ? a.Type : SqlType.NVarChar);
            }
            case "scope_identity":
                Need(0);
                return new Ex("ts_scopeid()", SqlType.Identity);
        }
        // Only the built-ins in the switch above are translated. Any other SQL Server built-in,
        // such as LEN or DATEADD, throws here.
        throw Unsupported("function " + name.ToUpperInvariant());
    }

    // ---------------------------------------------------------------- predicates

    // Converts one side as T-SQL's implicit conversion would: text meets a number or a date.
    (Ex, Ex) Coerce(Ex l, Ex r)
    {
        SqlType lt = l.Type, rt = r.Type;
        if (SqlType.IsNumericType(lt) && SqlType.IsStringType(rt)) { r = ConvertTo(lt, r, 0); }
        else if (SqlType.IsStringType(lt) && SqlType.IsNumericType(rt)) { l = ConvertTo(rt, l, 0); }
        else if (SqlType.IsDateType(lt) && SqlType.IsStringType(rt)) { r = ConvertTo(lt, r, 0); }
        else if (SqlType.IsStringType(lt) && SqlType.IsDateType(rt)) { l = ConvertTo(rt, l, 0); }
        return (l, r);
    }

    static bool IsText(Ex l, Ex r) =>
        !(SqlType.IsNumericType(l.Type) || SqlType.IsNumericType(r.Type) || SqlType.IsDateType(l.Type) || SqlType.IsDateType(r.Type));

    string Compare(Ex l, Ex r, string op)
    {
        (l, r) = Coerce(l, r);
        return "(" + l.Sql + (IsText(l, r) ? " COLLATE TSQL " : " ") + op + " " + r.Sql + ")";
    }

    public string Bool(BooleanExpression b, Scope s)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
            {
                string op = c.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=",
                    BooleanComparisonType.GreaterThan => ">",
                    BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo => ">=",
                    BooleanComparisonType.LessThanOrEqualTo => "<=",
                    BooleanComparisonType.NotEqualToBrackets => "<>",
                    BooleanComparisonType.NotEqualToExclamation => "<>",
                    BooleanComparisonType.NotLessThan => ">=",
                    BooleanComparisonType.NotGreaterThan => "<=",
                    _ => throw Unsupported("comparison " + c.ComparisonType)
                };
                return Compare(Expr(c.FirstExpression, s), Expr(c.SecondExpression, s), op);
            }
            case BooleanBinaryExpression bb:
                return "(" + Bool(bb.FirstExpression, s) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bb.SecondExpression, s) + ")";
            case BooleanNotExpression n:
                return "(NOT " + Bool(n.Expression, s) + ")";
            case BooleanParenthesisExpression p:
                return "(" + Bool(p.Expression, s) + ")";
            case BooleanIsNullExpression isn:
                return "(" + Expr(isn.Expression, s).Sql + (isn.IsNot ? " IS NOT NULL)" : " IS NULL)");
            case LikePredicate like:
            {
                if (like.OdbcEscape) { throw Unsupported("LIKE {escape}"); }
                string esc = like.EscapeExpression != null ? Expr(like.EscapeExpression, s).Sql : "NULL";
                string sql = "ts_like(" + Expr(like.FirstExpression, s).Sql + ", " + Expr(like.SecondExpression, s).Sql + ", " + esc + ")";
                return like.NotDefined ? "(NOT " + sql + ")" : sql;
            }
            case InPredicate inp:
            {
                var x = Expr(inp.Expression, s);
                string not = inp.NotDefined ? " NOT IN (" : " IN (";
                if (inp.Subquery != null)
                {
                    var qr = Query(inp.Subquery.QueryExpression, s);
                    var probe = new Ex("", qr.Cols.Count > 0 ? qr.Cols[0].Type : null);
                    return "(" + x.Sql + (IsText(x, probe) ? " COLLATE TSQL" : "") + not + qr.Sql + "))";
                }
                var items = new List<string>();
                bool text = true;
                foreach (var v in inp.Values)
                {
                    var (l, r) = Coerce(x, Expr(v, s));
                    text &= IsText(l, r);
                    items.Add(r.Sql);
                }
                var (xl, _) = inp.Values.Count > 0 ? Coerce(x, Expr(inp.Values[0], s)) : (x, x);
                return "(" + xl.Sql + (text ? " COLLATE TSQL" : "") + not + string.Join(", ", items) + "))";
            }
            case ExistsPredicate ex:
                return "EXISTS (" + Query(ex.Subquery.QueryExpression, s).Sql + ")";
            case BooleanTernaryExpression t:
            {
                var x = Expr(t.FirstExpression, s);
                string sql = "(" + Compare(x, Expr(t.SecondExpression, s), ">=") + " AND " + Compare(x, Expr(t.ThirdExpression, s), "<=") + ")";
                return t.TernaryExpressionType == BooleanTernaryExpressionType.Between ? sql : "(NOT " + sql + ")";
            }
        }
        throw Unsupported(b);
    }
}
