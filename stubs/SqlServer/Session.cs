// Stand-in for SQL Server: runs T-SQL batches statement by statement on SQLite for one client connection.
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SQLitePCL;

namespace SqlServerStandIn;

/// <summary>
/// Turns each T-SQL statement into SQLite SQL through the translator and runs it under one lock
/// shared by all connections. Scalar values are computed by a SELECT round trip. Each batch, EXEC
/// string and function call gets its own variable frame. Anything outside the handled statement and
/// clause forms throws as unsupported rather than running.
/// </summary>
sealed class Variable
{
    public readonly SqlType Type;
    public object Value;

    public Variable(SqlType type, object value)
    {
        Type = type;
        Value = value;
    }
}

// One scope: a batch, an EXEC('...') string or a function call.
sealed class Frame
{
    public readonly Dictionary<string, Variable> Vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
    public long? ScopeIdentity;
    public bool Returned;
    public object ReturnValue;
}

interface IResults
{
    void ResultSet(List<Col> cols, List<object[]> rows);

    // count < 0: the statement reports no row count (SET NOCOUNT ON).
    void Done(ushort curCmd, long count);
}

sealed class Session : IDisposable
{
    public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

    // Statements of all connections run one at a time, so each sees the writes of the one before.
    static readonly object DbLock = new object();

    readonly SqliteConnection conn;
    readonly sqlite3 db;
    readonly Translator translator;
    Frame frame = new Frame();
    IResults results;
    TsqlException pendingError;
    string batchText = "";
    bool noCount;

    public readonly Catalog Catalog;

    public Session(string file)
    {
        conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
        conn.Open();
        db = conn.Handle;
        raw.sqlite3_busy_timeout(db, 30000);
        // No double-quoted string literals (SQLITE_DBCONFIG_DQS_DML and _DDL): an unknown quoted name is an unknown column.
        raw.sqlite3_db_config(db, 1013, 0, out _);
        raw.sqlite3_db_config(db, 1014, 0, out _);
        translator = new Translator(this);
        Catalog = new Catalog(this);
        RegisterFunctions();
    }

    public void Dispose() => conn.Dispose();

    // Once per file: WAL so that connections read each other's writes, and the table that keeps T-SQL functions.
    public void InitializeFile()
    {
        Run("PRAGMA journal_mode=WAL", null, out _, out _);
        NonQuery("CREATE TABLE IF NOT EXISTS " + Catalog.FunctionTable + " (name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT NOT NULL)");
        Catalog.LoadFunctions();
    }

    // What the reset-connection flag of a pooled connection clears.
    public void Reset()
    {
        // Only NOCOUNT is cleared here, while SQL Server's connection reset also returns the other
        // SET options to their defaults.
        noCount = false;
    }

    public static SqlType DeclaredType(DataTypeReference r)
    {
        var t = SqlType.FromReference(r);
        return t.IsString && t.Length == 0 ? new SqlType(t.Name, 1) : t;
    }

    public Variable Var(string name)
    {
        if (frame.Vars.TryGetValue(name, out Variable v)) { return v; }
        throw new TsqlException("Must declare the scalar variable \"" + name + "\".", 137);
    }

    // ---------------------------------------------------------------- SQLite access

    void Register(string name, Func<object[], object> f)
    {
        conn.CreateFunction<object>(name, (object[] args) =>
        {
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] is DBNull) { args[i] = null; }
                }
                return f(args);
            }
            catch (TsqlException e)
            {
                pendingError = e;
                throw;
            }
        }, false);
    }

    void RegisterFunctions()
    {
        // Text compares as with a case-insensitive T-SQL collation: case and trailing spaces do not count.
        conn.CreateCollation("TSQL", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
        Register("ts_var", a => Var((string)a[0]).Value);
        Register("ts_convert", a => Values.Convert(a[0], Values.TypeOf((string)a[1]), Values.TypeOf((string)a[3]), (int)(long)a[2]));
        Register("ts_plus", a => Values.Plus(a[0], a[1]));
        Register("ts_div", a => Values.Divide(a[0], a[1]));
        Register("ts_adddays", a => Values.AddDays(a[0], a[1]));
        Register("ts_datepart", a => Values.DatePart((string)a[0], a[1]));
        Register("ts_datename", a => Values.DateName((string)a[0], a[1]));
        Register("ts_like", a => Values.Like(a[0], a[1], a[2]));
        Register("ts_scopeid", a => frame.ScopeIdentity);
        Register("ts_udf", a => CallFunction((string)a[0], a.Skip(1).ToArray()));
    }

    TsqlException Failure()
    {
        if (pendingError != null)
        {
            var e = pendingError;
            pendingError = null;
            return e;
        }
        string msg = raw.sqlite3_errmsg(db).utf8_to_string();
        return Errors.FromSqlite(msg);
    }

    // Runs one SQLite statement; onRow sees each row while the statement is still stepping.
    int Run(string sql, Action<object[]> onRow, out string[] names, out string[] declTypes, params object[] args)
    {
        lock (DbLock)
        {
            pendingError = null;
            if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt) != raw.SQLITE_OK) { throw Failure(); }
            using (stmt)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case long l: raw.sqlite3_bind_int64(stmt, i + 1, l); break;
                        case string s: raw.sqlite3_bind_text(stmt, i + 1, s); break;
                        default: raw.sqlite3_bind_null(stmt, i + 1); break;
                    }
                }
                int n = raw.sqlite3_column_count(stmt);
                names = new string[n];
                declTypes = new string[n];
                for (int i = 0; i < n; i++)
                {
                    names[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string();
                    declTypes[i] = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
                }
                int rows = 0;
                int rc;
                while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                {
                    var row = new object[n];
                    for (int i = 0; i < n; i++)
                    {
                        row[i] = raw.sqlite3_column_type(stmt, i) switch
                        {
                            raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, i),
                            raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, i),
                            raw.SQLITE_TEXT => raw.sqlite3_column_text(stmt, i).utf8_to_string(),
                            raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, i).ToArray(),
                            _ => null
                        };
                    }
                    rows++;
                    onRow?.Invoke(row);
                }
                if (rc != raw.SQLITE_DONE) { throw Failure(); }
                return rows;
            }
        }
    }

    int NonQuery(string sql)
    {
        lock (DbLock)
        {
            Run(sql, null, out _, out _);
            return raw.sqlite3_changes(db);
        }
    }

    public List<object[]> Rows(string sql, params object[] args)
    {
        var list = new List<object[]>();
        Run(sql, list.Add, out _, out _, args);
        return list;
    }

    // ---------------------------------------------------------------- batches

    public void ExecuteBatch(string text, IEnumerable<(string Name, SqlType Type, object Value)> parameters, IResults results)
    {
        this.results = results;
        frame = new Frame();
        if (parameters != null)
        {
            foreach (var p in parameters) { frame.Vars[p.Name] = new Variable(p.Type, p.Value); }
        }
        RunText(text);
    }

    void RunText(string text)
    {
        var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(text), out IList<ParseError> errors);
        if (errors.Count > 0) { throw new TsqlException(errors[0].Message, 102); }
        string saved = batchText;
        batchText = text;
        try
        {
            foreach (var batch in script.Batches)
            {
                foreach (var st in batch.Statements) { Exec(st); }
            }
        }
        finally
        {
            batchText = saved;
        }
    }

    void Exec(TSqlStatement st)
    {
        if (frame.Returned) { return; }
        switch (st)
        {
            case SelectStatement s: Select(s); break;
            case InsertStatement i: Insert(i); break;
            case UpdateStatement u: Update(u); break;
            case DeleteStatement d: Delete(d); break;
            case DeclareVariableStatement d: Declare(d); break;
            case SetVariableStatement sv: SetVariable(sv); break;
            case IfStatement ifs:
                if (EvalBool(ifs.Predicate)) { Exec(ifs.ThenStatement); }
                else if (ifs.ElseStatement != null) { Exec(ifs.ElseStatement); }
                break;
            case BeginEndBlockStatement b:
                foreach (var x in b.StatementList.Statements) { Exec(x); }
                break;
            case ExecuteStatement e: ExecuteString(e); break;
            case TruncateTableStatement t: Truncate(t); break;
            case CreateTableStatement c: CreateTable(c); break;
            case CreateViewStatement c: CreateView(c); break;
            case CreateFunctionStatement c: CreateFunction(c); break;
            case ReturnStatement r:
                frame.ReturnValue = r.Expression != null ? Eval(r.Expression).Value : null;
                frame.Returned = true;
                break;
            case PredicateSetStatement p:
                if ((p.Options & SetOptions.NoCount) != 0) { noCount = p.IsOn; }
                break;
            // Statements with no case above throw as unsupported, among them BEGIN TRANSACTION,
            // COMMIT, WHILE, PRINT, ALTER and DROP, though SQL Server runs all of them.
            default:
                throw Translator.Unsupported(st);
        }
    }

    void Done(ushort cmd, long count)
    {
        results?.Done(cmd, noCount ? -1 : count);
    }

    (object Value, SqlType Type) Eval(ScalarExpression e)
    {
        var ex = translator.Expr(e, new Scope(null));
        object value = null;
        Run("SELECT " + ex.Sql, r => value = r[0], out _, out _);
        return (value, ex.Type);
    }

    bool EvalBool(BooleanExpression b)
    {
        object value = null;
        Run("SELECT CASE WHEN " + translator.Bool(b, new Scope(null)) + " THEN 1 ELSE 0 END", r => value = r[0], out _, out _);
        return value is long l && l == 1;
    }

    void Declare(DeclareVariableStatement d)
    {
        foreach (var el in d.Declarations)
        {
            string name = el.VariableName.Value;
            if (frame.Vars.ContainsKey(name))
            {
                throw new TsqlException("The variable name '" + name + "' has already been declared. Variable names must be unique within a query batch or stored procedure.", 134);
            }
            var type = DeclaredType(el.DataType);
            object value = null;
            if (el.Value != null)
            {
                var (v, from) = Eval(el.Value);
                value = Values.Convert(v, type, from, 0);
            }
            frame.Vars[name] = new Variable(type, value);
        }
    }

    void SetVariable(SetVariableStatement sv)
    {
        if (sv.Expression == null || sv.CursorDefinition != null || sv.Identifier != null) { throw Translator.Unsupported("SET variable form"); }
        // SET @v += x and the other compound forms, which SQL Server accepts, throw here.
        if (sv.AssignmentKind != AssignmentKind.Equals) { throw Translator.Unsupported("compound assignment " + sv.AssignmentKind); }
        var v = Var(sv.Variable.Name);
        Ex ex = translator.Expr(sv.Expression, new Scope(null));
        object value = null;
        Run("SELECT " + ex.Sql, r => value = r[0], out _, out _);
        v.Value = Values.Convert(value, v.Type, ex.Type, 0);
    }

    void Select(SelectStatement s)
    {
        if (s.Into != null) { throw Translator.Unsupported("SELECT INTO"); }
        // Common table expressions, which SQL Server supports, are rejected here.
        if (s.WithCtesAndXmlNamespaces != null) { throw Translator.Unsupported("WITH (common table expression)"); }
        if (s.ComputeClauses.Count > 0) { throw Translator.Unsupported("COMPUTE"); }
        var q = translator.Query(s.QueryExpression, null, true);
        if (q.AssignVars != null)
        {
            var vars = q.AssignVars.Select(Var).ToList();
            int n = Run(q.Sql, row =>
            {
                for (int i = 0; i < vars.Count; i++) { vars[i].Value = Values.Convert(row[i], vars[i].Type, q.Cols[i].Type, 0); }
            }, out _, out _);
            Done(CmdSelect, n);
            return;
        }
        if (results == null) { throw new TsqlException("Select statements included within a function cannot return data to a client.", 444); }
        var rows = new List<object[]>();
        Run(q.Sql, rows.Add, out string[] names, out string[] decl);
        bool mine = q.Cols.Count == names.Length;
        var cols = new List<Col>();
        for (int i = 0; i < names.Length; i++)
        {
            SqlType t = mine ? q.Cols[i].Type : null;
            if (t == null && !string.IsNullOrEmpty(decl[i]))
            {
                t = decl[i].Equals("REAL", StringComparison.OrdinalIgnoreCase) ? SqlType.Float : SqlType.Parse(decl[i]);
            }
            t = ClientType(t ?? StorageType(rows, i), rows, i);
            cols.Add(new Col(mine ? q.Cols[i].Name : names[i], t));
        }
        var output = new List<object[]>(rows.Count);
        foreach (var row in rows)
        {
            var o = new object[row.Length];
            for (int i = 0; i < row.Length; i++) { o[i] = Values.ToClient(row[i], cols[i].Type); }
            output.Add(o);
        }
        results.ResultSet(cols, output);
        Done(CmdSelect, rows.Count);
    }

    // The type of a column whose values alone tell it.
    static SqlType StorageType(List<object[]> rows, int i)
    {
        bool text = false, real = false, integer = false;
        foreach (var r in rows)
        {
            switch (r[i])
            {
                case double: real = true; break;
                case long: integer = true; break;
                case null: break;
                default: text = true; break;
            }
        }
        if (text) { return SqlType.NVarChar; }
        if (real) { return SqlType.Float; }
        return integer ? SqlType.Int : SqlType.NVarChar;
    }

    // The types sent over the wire: all text as nvarchar, all dates as datetime, int widened to bigint when needed.
    static SqlType ClientType(SqlType t, List<object[]> rows, int i)
    {
        // SQL Server sends each column as its declared type, such as varchar, date or datetime2,
        // while here a text column always arrives as nvarchar and a date column always arrives as
        // datetime.
        if (t.IsString) { return SqlType.NVarChar; }
        if (t.IsDate) { return SqlType.DateTime; }
        if (t.Name == "int" || t.Name == "smallint" || t.Name == "tinyint")
        {
            foreach (var r in rows)
            {
                // A value outside int range is reported as bigint, while SQL Server raises an
                // arithmetic overflow error for an int result that does not fit.
                if (r[i] is long l && (l > int.MaxValue || l < int.MinValue)) { return SqlType.BigInt; }
            }
        }
        return t;
    }

    // Wraps a value so that it is stored the way the target column's T-SQL type needs.
    string Assign(Col target, Ex value)
    {
        SqlType t = target.Type;
        if (t == null || value.Sql == "NULL") { return value.Sql; }
        if (value.Type != null && value.Type.IsString && t.IsString) { return value.Sql; }
        if (value.Type != null && value.Type.Name == t.Name && t.IsInteger) { return value.Sql; }
        return translator.ConvertTo(t.IsString ? new SqlType("nvarchar", -1) : t, value, 0).Sql;
    }

    TableInfo Target(TableReference t, out string alias)
    {
        if (t is not NamedTableReference n) { throw Translator.Unsupported("DML target " + t.GetType().Name); }
        string name = n.SchemaObject.BaseIdentifier.Value;
        if (name.StartsWith('#')) { throw Translator.Unsupported("temporary table"); }
        var info = Catalog.Table(name) ?? throw new TsqlException("Invalid object name '" + name + "'.", 208);
        alias = n.Alias?.Value ?? name;
        return info;
    }

    void Insert(InsertStatement st)
    {
        var spec = st.InsertSpecification;
        if (st.WithCtesAndXmlNamespaces != null) { throw Translator.Unsupported("WITH (common table expression)"); }
        if (spec.OutputClause != null || spec.OutputIntoClause != null) { throw Translator.Unsupported("OUTPUT"); }
        if (spec.TopRowFilter != null) { throw Translator.Unsupported("INSERT TOP"); }
        var info = Target(spec.Target, out _);
        // SQL Server allows inserts through an updatable view, but here they throw.
        if (info.IsView) { throw Translator.Unsupported("INSERT into a view"); }
        var cols = spec.Columns.Count > 0
            ? spec.Columns.Select(c =>
            {
                string name = c.MultiPartIdentifier.Identifiers.Last().Value;
                return info.Find(name) ?? throw new TsqlException("Invalid column name '" + name + "'.", 207);
            }).ToList()
            : info.Columns.Where(c => !Translator.Same(c.Name, info.IdentityColumn)).ToList();
        string head = "INSERT INTO " + Translator.Q(info.Name) + " (" + string.Join(", ", cols.Select(c => Translator.Q(c.Name))) + ")";
        string sql;
        switch (spec.InsertSource)
        {
            case ValuesInsertSource v when v.IsDefaultValues:
                sql = "INSERT INTO " + Translator.Q(info.Name) + " DEFAULT VALUES";
                break;
            case ValuesInsertSource v:
            {
                var rows = new List<string>();
                foreach (var rv in v.RowValues)
                {
                    if (rv.ColumnValues.Count != cols.Count)
                    {
                        throw new TsqlException("There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.", 110);
                    }
                    // DEFAULT as a value, valid in SQL Server, throws here.
                    var vals = rv.ColumnValues.Select((e, i) =>
                        e is DefaultLiteral ? throw Translator.Unsupported("DEFAULT in VALUES") : Assign(cols[i], translator.Expr(e, new Scope(null))));
                    rows.Add("(" + string.Join(", ", vals) + ")");
                }
                sql = head + " VALUES " + string.Join(", ", rows);
                break;
            }
            case SelectInsertSource s:
            {
                var q = translator.Query(s.Select, null);
                if (q.Cols.Count != cols.Count)
                {
                    throw new TsqlException("The select list for the INSERT statement contains a different number of items than the insert list.", 121);
                }
                var names = Enumerable.Range(0, cols.Count).Select(i => Translator.Q("c" + i)).ToList();
                var vals = cols.Select((c, i) => Assign(c, new Ex(names[i], q.Cols[i].Type)));
                sql = "WITH \"_src\"(" + string.Join(", ", names) + ") AS (" + q.Sql + ") " + head + " SELECT " + string.Join(", ", vals) + " FROM \"_src\"";
                break;
            }
            default:
                throw Translator.Unsupported("INSERT ... EXEC");
        }
        int count;
        lock (DbLock)
        {
            count = NonQuery(sql);
            if (info.HasIdentity && count > 0)
            {
                frame.ScopeIdentity = raw.sqlite3_last_insert_rowid(db);
            }
        }
        Done(CmdInsert, count);
    }

    void Update(UpdateStatement st)
    {
        var spec = st.UpdateSpecification;
        if (st.WithCtesAndXmlNamespaces != null) { throw Translator.Unsupported("WITH (common table expression)"); }
        // UPDATE ... FROM, which SQL Server supports, throws here.
        if (spec.FromClause != null) { throw Translator.Unsupported("UPDATE ... FROM"); }
        if (spec.OutputClause != null || spec.OutputIntoClause != null) { throw Translator.Unsupported("OUTPUT"); }
        if (spec.TopRowFilter != null) { throw Translator.Unsupported("UPDATE TOP"); }
        var info = Target(spec.Target, out string alias);
        if (info.IsView) { throw Translator.Unsupported("UPDATE of a view"); }
        var scope = new Scope(null);
        scope.Sources.Add(new Source(alias, info.Columns));
        var sets = new List<string>();
        foreach (var sc in spec.SetClauses)
        {
            if (sc is not AssignmentSetClause a || a.Variable != null || a.Column == null) { throw Translator.Unsupported("SET clause form"); }
            string name = a.Column.MultiPartIdentifier.Identifiers.Last().Value;
            var col = info.Find(name) ?? throw new TsqlException("Invalid column name '" + name + "'.", 207);
            if (a.AssignmentKind != AssignmentKind.Equals) { throw Translator.Unsupported("compound assignment " + a.AssignmentKind); }
            Ex value = translator.Expr(a.NewValue, scope);
            sets.Add(Translator.Q(col.Name) + " = " + Assign(col, value));
        }
        string sql = "UPDATE " + Translator.Q(info.Name) + " AS " + Translator.Q(alias) + " SET " + string.Join(", ", sets);
        if (spec.WhereClause != null) { sql += " WHERE " + translator.Bool(spec.WhereClause.SearchCondition, scope); }
        Done(CmdUpdate, NonQuery(sql));
    }

    void Delete(DeleteStatement st)
    {
        var spec = st.DeleteSpecification;
        if (st.WithCtesAndXmlNamespaces != null) { throw Translator.Unsupported("WITH (common table expression)"); }
        if (spec.FromClause != null) { throw Translator.Unsupported("DELETE ... FROM ... JOIN"); }
        if (spec.OutputClause != null || spec.OutputIntoClause != null) { throw Translator.Unsupported("OUTPUT"); }
        if (spec.TopRowFilter != null) { throw Translator.Unsupported("DELETE TOP"); }
        var info = Target(spec.Target, out string alias);
        if (info.IsView) { throw Translator.Unsupported("DELETE from a view"); }
        var scope = new Scope(null);
        scope.Sources.Add(new Source(alias, info.Columns));
        string sql = "DELETE FROM " + Translator.Q(info.Name) + " AS " + Translator.Q(alias);
        if (spec.WhereClause != null) { sql += " WHERE " + translator.Bool(spec.WhereClause.SearchCondition, scope); }
        Done(CmdDelete, NonQuery(sql));
    }

    void Truncate(TruncateTableStatement t)
    {
        string name = t.TableName.BaseIdentifier.Value;
        var info = Catalog.Table(name) ?? throw new TsqlException("Cannot find the object \"" + name + "\" because it does not exist or you do not have permissions.", 4701);
        if (info.IsView) { throw Translator.Unsupported("TRUNCATE of a view"); }
        lock (DbLock)
        {
            NonQuery("DELETE FROM " + Translator.Q(info.Name));
            // With its sqlite_sequence row gone, AUTOINCREMENT restarts at 1 on the empty table
            // whatever the declared seed, so IDENTITY(100,1) next gives 1 here, while SQL Server's
            // TRUNCATE TABLE restarts at 100.
            if (info.HasIdentity) { Run("DELETE FROM sqlite_sequence WHERE name = ?1", null, out _, out _, info.Name); }
        }
    }

    void ExecuteString(ExecuteStatement e)
    {
        var spec = e.ExecuteSpecification;
        // With no CREATE PROCEDURE handled, every procedure call gives error 2812, while SQL
        // Server runs a procedure that exists.
        if (spec.ExecutableEntity is ExecutableProcedureReference proc)
        {
            string name = proc.ProcedureReference?.ProcedureReference?.Name?.BaseIdentifier?.Value ?? "?";
            throw new TsqlException("Could not find stored procedure '" + name + "'.", 2812);
        }
        if (spec.ExecutableEntity is not ExecutableStringList list || spec.Variable != null || spec.LinkedServer != null)
        {
            throw Translator.Unsupported("EXEC form");
        }
        var sb = new StringBuilder();
        foreach (var part in list.Strings)
        {
            switch (part)
            {
                case StringLiteral s: sb.Append(s.Value); break;
                case VariableReference v:
                {
                    var variable = Var(v.Name);
                    sb.Append(variable.Value == null ? "" : Values.ToText(variable.Value, variable.Type, 0));
                    break;
                }
                default: throw Translator.Unsupported("EXEC argument " + part.GetType().Name);
            }
        }
        var saved = frame;
        frame = new Frame();
        try
        {
            RunText(sb.ToString());
        }
        finally
        {
            frame = saved;
        }
    }

    object CallFunction(string name, object[] args)
    {
        var f = Catalog.Function(name) ?? throw new TsqlException("Cannot find the function " + name + ".", 4121);
        var saved = frame;
        var savedResults = results;
        frame = new Frame();
        results = null;
        try
        {
            for (int i = 0; i < f.Parameters.Count; i++)
            {
                frame.Vars[f.Parameters[i].Name] = new Variable(f.Parameters[i].Type, Values.Convert(args[i], f.Parameters[i].Type, null, 0));
            }
            // Any handled statement may run in the body, including INSERT, UPDATE and DELETE,
            // while SQL Server does not let a function change tables.
            foreach (var st in f.Body)
            {
                Exec(st);
                if (frame.Returned) { break; }
            }
            return Values.Convert(frame.ReturnValue, f.Returns, null, 0);
        }
        finally
        {
            frame = saved;
            results = savedResults;
        }
    }

    // ---------------------------------------------------------------- DDL

    void CreateTable(CreateTableStatement c)
    {
        string name = c.SchemaObjectName.BaseIdentifier.Value;
        if (name.StartsWith('#')) { throw Translator.Unsupported("temporary table"); }
        if (c.AsNode || c.AsEdge || c.SelectStatement != null) { throw Translator.Unsupported("CREATE TABLE form"); }
        var def = c.Definition;
        var identity = def.ColumnDefinitions.FirstOrDefault(cd => cd.IdentityOptions != null);
        var lines = new List<string>();
        long seed = 1;
        foreach (var cd in def.ColumnDefinitions)
        {
            if (cd.ComputedColumnExpression != null) { throw Translator.Unsupported("computed column"); }
            var type = DeclaredType(cd.DataType);
            var sb = new StringBuilder(Translator.Q(cd.ColumnIdentifier.Value));
            if (cd == identity)
            {
                var io = cd.IdentityOptions;
                if (io.IdentityIncrement != null && Eval(io.IdentityIncrement).Value is long inc && inc != 1) { throw Translator.Unsupported("IDENTITY increment other than 1"); }
                if (io.IdentitySeed != null && Eval(io.IdentitySeed).Value is long sd) { seed = sd; }
                sb.Append(" INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            else
            {
                sb.Append(' ').Append(type.Length == -1 ? type.Name.ToUpperInvariant() + "(-1)" : type.ToString().ToUpperInvariant());
            }
            foreach (var con in cd.Constraints)
            {
                switch (con)
                {
                    case NullableConstraintDefinition n:
                        if (!n.Nullable) { sb.Append(" NOT NULL"); }
                        break;
                    case UniqueConstraintDefinition u:
                        // When the table has an identity column, a PRIMARY KEY on another column
                        // becomes UNIQUE because the identity column holds the SQLite key, while
                        // SQL Server keeps it as the primary key.
                        if (cd != identity) { sb.Append(u.IsPrimaryKey && identity == null ? " PRIMARY KEY" : " UNIQUE"); }
                        break;
                    // CHECK and FOREIGN KEY constraints throw here, though SQL Server accepts
                    // both.
                    default:
                        throw Translator.Unsupported(con.GetType().Name.Replace("Definition", ""));
                }
            }
            if (cd.DefaultConstraint != null) { sb.Append(" DEFAULT (").Append(translator.Expr(cd.DefaultConstraint.Expression, new Scope(null)).Sql).Append(')'); }
            // Every string column gets SQLite NOCASE, which folds case for ASCII letters only, and
            // any COLLATE clause in the T-SQL is ignored, while SQL Server follows the declared or
            // database collation.
            if (type.IsString) { sb.Append(" COLLATE NOCASE"); }
            lines.Add(sb.ToString());
        }
        foreach (var con in def.TableConstraints)
        {
            if (con is not UniqueConstraintDefinition u) { throw Translator.Unsupported(con.GetType().Name.Replace("Definition", "")); }
            var names = u.Columns.Select(x => x.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
            if (identity != null && names.Count == 1 && Translator.Same(names[0], identity.ColumnIdentifier.Value)) { continue; }
            lines.Add((u.IsPrimaryKey && identity == null ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", names.Select(Translator.Q)) + ")");
        }
        lock (DbLock)
        {
            NonQuery("CREATE TABLE " + Translator.Q(name) + " (" + string.Join(", ", lines) + ")");
            if (identity != null && seed != 1)
            {
                Run("INSERT INTO sqlite_sequence (name, seq) VALUES (?1, ?2)", null, out _, out _, name, seed - 1);
            }
            Catalog.Invalidate();
        }
    }

    void CreateView(CreateViewStatement c)
    {
        string name = c.SchemaObjectName.BaseIdentifier.Value;
        var q = translator.Query(c.SelectStatement.QueryExpression, null);
        string cols = c.Columns.Count > 0 ? "(" + string.Join(", ", c.Columns.Select(x => Translator.Q(x.Value))) + ")" : "";
        lock (DbLock)
        {
            NonQuery("CREATE VIEW " + Translator.Q(name) + cols + " AS " + q.Sql);
            Catalog.Invalidate();
        }
    }

    void CreateFunction(CreateFunctionStatement c)
    {
        string text = batchText.Substring(c.StartOffset, c.FragmentLength);
        lock (DbLock)
        {
            // A function of an existing name is silently replaced, here and in the stored table,
            // while SQL Server fails with error 2714.
            var f = Catalog.Define(c);
            Run("INSERT OR REPLACE INTO " + Catalog.FunctionTable + " (name, definition) VALUES (?1, ?2)", null, out _, out _, f.Name, text);
        }
    }
}
