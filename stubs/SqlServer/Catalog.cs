// Stand-in for SQL Server: what the engine knows of the tables, views and functions kept in the SQLite file.
using System.Collections.Concurrent;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed class TableInfo
{
    public string Name;
    public bool IsView;
    public bool HasIdentity;
    public string IdentityColumn;
    public List<Col> Columns;

    public Col Find(string name) => Columns.FirstOrDefault(c => Translator.Same(c.Name, name));
}

sealed class FunctionInfo
{
    public string Name;
    public List<(string Name, SqlType Type)> Parameters;
    public SqlType Returns;
    public IList<TSqlStatement> Body;
}

sealed class Catalog
{
    // T-SQL functions live in this table as their CREATE FUNCTION text; SQLite only sees calls to ts_udf().
    public const string FunctionTable = "_tsql_functions";
    static readonly ConcurrentDictionary<string, TableInfo> Tables = new ConcurrentDictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
    static readonly ConcurrentDictionary<string, FunctionInfo> Functions = new ConcurrentDictionary<string, FunctionInfo>(StringComparer.OrdinalIgnoreCase);
    readonly Session session;

    public Catalog(Session session)
    {
        this.session = session;
    }

    public static void Invalidate() => Tables.Clear();

    public TableInfo Table(string name)
    {
        if (Tables.TryGetValue(name, out TableInfo cached)) { return cached; }
        var rows = session.Rows("SELECT name, type, sql FROM sqlite_master WHERE type IN ('table','view') AND name = ?1 COLLATE NOCASE", name);
        if (rows.Count == 0 || Translator.Same(name, FunctionTable) || name.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase)) { return null; }
        var info = new TableInfo
        {
            Name = (string)rows[0][0],
            IsView = (string)rows[0][1] == "view",
            Columns = new List<Col>()
        };
        string sql = rows[0][2] as string ?? "";
        foreach (var c in session.Rows("SELECT name, type, pk FROM pragma_table_info(?1)", info.Name))
        {
            string type = c[1] as string ?? "";
            info.Columns.Add(new Col((string)c[0], type.Equals("REAL", StringComparison.OrdinalIgnoreCase) ? SqlType.Float : SqlType.Parse(type)));
            if (!info.IsView && (long)c[2] == 1 && type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase) && sql.Contains("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase))
            {
                info.HasIdentity = true;
                info.IdentityColumn = (string)c[0];
            }
        }
        Tables[name] = info;
        return info;
    }

    public FunctionInfo Function(string name) => Functions.TryGetValue(name, out FunctionInfo f) ? f : null;

    public static FunctionInfo Define(CreateFunctionStatement c)
    {
        // A table-valued function throws here, though SQL Server accepts both inline and
        // multi-statement ones.
        if (c.ReturnType is not ScalarFunctionReturnType rt) { throw Translator.Unsupported("table-valued function"); }
        var f = new FunctionInfo
        {
            Name = c.Name.BaseIdentifier.Value,
            Parameters = c.Parameters.Select(p => (p.VariableName.Value, Session.DeclaredType(p.DataType))).ToList(),
            Returns = Session.DeclaredType(rt.DataType),
            Body = c.StatementList.Statements
        };
        Functions[f.Name] = f;
        return f;
    }

    public void LoadFunctions()
    {
        foreach (var row in session.Rows("SELECT definition FROM " + FunctionTable))
        {
            var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader((string)row[0]), out _);
            foreach (var st in script.Batches.SelectMany(b => b.Statements).OfType<CreateFunctionStatement>())
            {
                Define(st);
            }
        }
    }
}
