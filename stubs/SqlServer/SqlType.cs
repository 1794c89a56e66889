// Stand-in for SQL Server: the T-SQL data types that the engine tracks for expressions and result columns.
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed class SqlType
{
    public readonly string Name;
    public readonly int Length;
    public readonly int Precision;
    public readonly int Scale;

    public static readonly SqlType Int = new SqlType("int");
    public static readonly SqlType BigInt = new SqlType("bigint");
    public static readonly SqlType Bit = new SqlType("bit");
    public static readonly SqlType Float = new SqlType("float");
    public static readonly SqlType Money = new SqlType("money");
    public static readonly SqlType NVarChar = new SqlType("nvarchar", 4000);
    public static readonly SqlType VarChar = new SqlType("varchar", 8000);
    public static readonly SqlType DateTime = new SqlType("datetime");
    public static readonly SqlType Date = new SqlType("date");
    public static readonly SqlType Guid = new SqlType("uniqueidentifier");
    public static readonly SqlType Identity = new SqlType("decimal", 0, 38, 0);

    public SqlType(string name, int length = 0, int precision = 0, int scale = 0)
    {
        name = name.ToLowerInvariant();
        switch (name)
        {
            case "integer": name = "int"; break;
            case "numeric": name = "decimal"; break;
            case "double": name = "float"; break;
            case "sysname": name = "nvarchar"; length = 128; break;
            case "character": name = "char"; break;
        }
        if (name == "decimal" && precision == 0) { precision = 18; }
        // A precision above 38 is clamped to 38 here, whereas SQL Server rejects a declared
        // decimal precision above 38 with an error.
        if (precision > 38) { precision = 38; }
        Name = name;
        Length = length;
        Precision = precision;
        Scale = scale;
    }

    public bool IsString => Name is "nvarchar" or "varchar" or "nchar" or "char" or "ntext" or "text";
    public bool IsInteger => Name is "int" or "bigint" or "smallint" or "tinyint" or "bit";
    public bool IsExact => Name is "decimal" or "money" or "smallmoney";
    public bool IsApprox => Name is "float" or "real";
    public bool IsNumeric => IsInteger || IsExact || IsApprox;
    public bool IsDate => Name is "datetime" or "smalldatetime" or "datetime2" or "date";

    public static bool IsStringType(SqlType t) => t != null && t.IsString;
    public static bool IsNumericType(SqlType t) => t != null && t.IsNumeric;
    public static bool IsDateType(SqlType t) => t != null && t.IsDate;

    // Rank in T-SQL's data type precedence: the operand of lower rank is converted to the other's type.
    public int Rank => Name switch
    {
        "datetime2" => 34, "datetime" => 33, "smalldatetime" => 32, "date" => 31,
        "float" => 28, "real" => 27, "decimal" => 26, "money" => 25, "smallmoney" => 24,
        "bigint" => 23, "int" => 22, "smallint" => 21, "tinyint" => 20, "bit" => 19,
        "ntext" => 18, "text" => 17, "uniqueidentifier" => 15,
        "nvarchar" => 14, "nchar" => 13, "varchar" => 12, "char" => 11,
        _ => 0
    };

    public static SqlType Higher(SqlType a, SqlType b)
    {
        if (a == null) { return b; }
        if (b == null) { return a; }
        return b.Rank > a.Rank ? b : a;
    }

    // Precision and scale of an exact operand; integers count as decimal(n,0).
    public (int P, int S) DecimalShape() => Name switch
    {
        "bigint" => (19, 0), "int" => (10, 0), "smallint" => (5, 0), "tinyint" => (3, 0), "bit" => (1, 0),
        "money" => (19, 4), "smallmoney" => (10, 4),
        _ => (Precision, Scale)
    };

    public static SqlType Decimal(int p, int s)
    {
        if (p > 38)
        {
            int integral = p - s;
            s = Math.Max(Math.Min(s, 6), 38 - integral);
            s = Math.Max(0, Math.Min(s, 38));
            p = 38;
        }
        return new SqlType("decimal", 0, Math.Max(p, 1), s);
    }

    public static SqlType Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) { return null; }
        text = text.Trim();
        string name = text;
        int length = 0, s = 0;
        int open = text.IndexOf('(');
        if (open >= 0)
        {
            name = text.Substring(0, open).Trim();
            string[] args = text.Substring(open + 1).TrimEnd(')', ' ').Split(',');
            if (args[0].Trim().Equals("max", StringComparison.OrdinalIgnoreCase)) { length = -1; }
            else { int.TryParse(args[0], out length); }
            if (args.Length > 1) { int.TryParse(args[1], out s); }
        }
        name = name.ToLowerInvariant();
        if (name == "decimal" || name == "numeric")
        {
            return new SqlType(name, 0, length == 0 ? 18 : length, s);
        }
        // A length written after float is kept as Length, so float(24) stays float here, whereas
        // SQL Server treats float(1) to float(24) as real. A string type written without a length
        // keeps Length 0, whereas SQL Server gives it 1 in a declaration and 30 in CAST or
        // CONVERT.
        var t = new SqlType(name, length);
        return t.Rank == 0 && name != "uniqueidentifier" ? null : t;
    }

    public static SqlType FromReference(DataTypeReference r)
    {
        if (r is SqlDataTypeReference sr)
        {
            string name = sr.SqlDataTypeOption.ToString().ToLowerInvariant();
            int a = 0, b = 0;
            if (sr.Parameters.Count > 0) { a = sr.Parameters[0] is MaxLiteral ? -1 : int.Parse(sr.Parameters[0].Value, CultureInfo.InvariantCulture); }
            if (sr.Parameters.Count > 1) { b = int.Parse(sr.Parameters[1].Value, CultureInfo.InvariantCulture); }
            if (name == "decimal" || name == "numeric") { return new SqlType(name, 0, a == 0 ? 18 : a, b); }
            var t = new SqlType(name, a);
            if (t.Rank == 0 && name != "uniqueidentifier") { throw new TsqlException("stand-in: unsupported T-SQL: data type " + name); }
            return t;
        }
        if (r is UserDataTypeReference ur && ur.Name.BaseIdentifier.Value.Equals("sysname", StringComparison.OrdinalIgnoreCase))
        {
            return new SqlType("sysname");
        }
        throw new TsqlException("stand-in: unsupported T-SQL: data type " + (r?.Name?.BaseIdentifier?.Value ?? "?"));
    }

    public override string ToString()
    {
        if (Name == "decimal") { return "decimal(" + Precision + "," + Scale + ")"; }
        if (IsString)
        {
            if (Length == -1) { return Name + "(max)"; }
            if (Length > 0 && Name != "ntext" && Name != "text") { return Name + "(" + Length + ")"; }
        }
        return Name;
    }
}
