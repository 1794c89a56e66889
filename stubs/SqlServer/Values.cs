// Stand-in for SQL Server: T-SQL value conversions, dates and the built-in functions that run inside SQLite.
using System.Collections.Concurrent;
using System.Globalization;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

sealed class TsqlException : Exception
{
    public readonly int Number;

    public TsqlException(string message, int number = 50000) : base(message)
    {
        Number = number;
    }
}

// SQLite's error messages in the words SQL Server uses for the same faults.
static class Errors
{
    public static TsqlException FromSqlite(string msg)
    {
        Match m;
        if ((m = Regex.Match(msg, @"^no such table: (?:\w+\.)?(.+)$")).Success) { return new TsqlException("Invalid object name '" + m.Groups[1].Value + "'.", 208); }
        // A double-quoted unknown name comes quoted, with SQLite's hint after it.
        if ((m = Regex.Match(msg, @"^no such column: (?:.+\.)?""?(.+?)""?(?: - should this be a string literal in single-quotes\?)?$")).Success) { return new TsqlException("Invalid column name '" + m.Groups[1].Value + "'.", 207); }
        if ((m = Regex.Match(msg, @"^ambiguous column name: (?:.+\.)?(.+)$")).Success) { return new TsqlException("Ambiguous column name '" + m.Groups[1].Value + "'.", 209); }
        if ((m = Regex.Match(msg, @"^(?:UNIQUE|PRIMARY KEY) constraint failed: (\w+)\.")).Success)
        {
            return new TsqlException("Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key in object 'dbo." + m.Groups[1].Value + "'.", 2627);
        }
        if ((m = Regex.Match(msg, @"^NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
        {
            return new TsqlException("Cannot insert the value NULL into column '" + m.Groups[2].Value + "', table 'dbo." + m.Groups[1].Value + "'; column does not allow nulls.", 515);
        }
        if ((m = Regex.Match(msg, @"^(?:table|view) (\S+) already exists$")).Success)
        {
            return new TsqlException("There is already an object named '" + m.Groups[1].Value.Trim('"') + "' in the database.", 2714);
        }
        return new TsqlException("stand-in: " + msg);
    }
}

// Values inside the engine are what SQLite stores: null, long, double, string or byte[].
// Dates are text in the form "yyyy-MM-dd HH:mm:ss.fff", so they compare and sort as text.
static class Values
{
    public const string StoredFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly Regex DateLiteral = new Regex(@"^\d{4}[-/.]\d{1,2}[-/.]\d{1,2}(?:[ T]\d{1,2}:\d{1,2}(?::\d{1,2}(?:\.\d{1,7})?)?)?$");
    static readonly Regex StoredDate = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}$");
    static readonly ConcurrentDictionary<string, SqlType> TypeCache = new ConcurrentDictionary<string, SqlType>();
    static readonly string[] DateFormats = BuildDateFormats();
    static readonly string[] Months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

    static string[] BuildDateFormats()
    {
        var dates = new[] { "yyyy-M-d", "yyyy/M/d", "yyyy.M.d", "yyyyMMdd", "M/d/yyyy", "M-d-yyyy", "MMM d yyyy", "d MMM yyyy", "MMMM d yyyy", "MMMM d, yyyy" };
        var times = new[] { "", " H:m", " H:m:s", " H:m:s.FFFFFFF", "TH:m:s", "TH:m:s.FFFFFFF", " h:mtt", " h:m:stt", " h:m tt", " h:m:s tt", " h:m:s.FFFtt" };
        var list = new List<string>();
        foreach (string d in dates)
        {
            foreach (string t in times) { list.Add(d + t); }
        }
        list.AddRange(new[] { "H:m", "H:m:s", "H:m:s.FFFFFFF", "h:mtt", "h:m:stt" });
        return list.ToArray();
    }

    public static SqlType TypeOf(string text) => string.IsNullOrEmpty(text) ? null : TypeCache.GetOrAdd(text, SqlType.Parse);

    public static string FormatDate(DateTime d) => d.ToString(StoredFormat, Inv);

    public static bool IsStoredDate(object v) => v is string s && s.Length == 23 && StoredDate.IsMatch(s);

    // A string that fully matches one of the date forms the program writes becomes the stored form.
    public static string NormalizeDateLiteral(string s)
    {
        if (s == null || s.Length < 8 || s.Length > 32 || !char.IsDigit(s[0]) || !DateLiteral.IsMatch(s)) { return null; }
        return TryParseDate(s, out DateTime d) ? FormatDate(d) : null;
    }

    public static bool TryParseDate(string s, out DateTime d)
    {
        s = s.Trim();
        if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out d))
        {
            if (d.Year == 1) { d = new DateTime(1900, 1, 1) + d.TimeOfDay; }
            // This stub refuses years before 1753 for every target type, date included. SQL Server
            // applies that floor only to datetime; its date and datetime2 types accept years from
            // 1.
            return d.Year >= 1753;
        }
        return false;
    }

    public static DateTime ToDateTime(object v)
    {
        switch (v)
        {
            case string s:
                if (TryParseDate(s, out DateTime d)) { return d; }
                throw new TsqlException("Conversion failed when converting date and/or time from character string.", 241);
            case long l:
                return new DateTime(1900, 1, 1).AddDays(l);
            case double f:
                return new DateTime(1900, 1, 1).AddDays(f);
        }
        throw new TsqlException("Explicit conversion to datetime is not allowed.", 529);
    }

    public static long ToLong(object v, string typeName)
    {
        switch (v)
        {
            case long l: return l;
            case double d: return (long)Math.Truncate(d);
            case string s:
                if (long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, Inv, out long r)) { return r; }
                if (s.Trim().Length == 0) { return 0; }
                throw new TsqlException("Conversion failed when converting the nvarchar value '" + s + "' to data type " + typeName + ".", 245);
        }
        throw new TsqlException("Conversion to data type " + typeName + " is not supported.", 529);
    }

    public static double ToDouble(object v, string typeName)
    {
        switch (v)
        {
            case long l: return l;
            case double d: return d;
            case string s:
                if (double.TryParse(s.Trim(), NumberStyles.Float, Inv, out double r)) { return r; }
                if (typeName == "float" || typeName == "real")
                {
                    throw new TsqlException("Error converting data type nvarchar to float.", 8114);
                }
                throw new TsqlException("Error converting data type nvarchar to numeric.", 8114);
        }
        throw new TsqlException("Conversion to data type " + typeName + " is not supported.", 529);
    }

    public static bool IsNumber(object v) => v is long || v is double;

    // CAST/CONVERT and assignment: to is the target type, from the static type of the value when known.
    public static object Convert(object v, SqlType to, SqlType from, int style)
    {
        if (v == null || v is DBNull) { return null; }
        if (to == null) { return v; }
        if (to.IsInteger)
        {
            if (to.Name == "bit")
            {
                if (v is string b)
                {
                    if (b.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)) { return 1L; }
                    if (b.Trim().Equals("false", StringComparison.OrdinalIgnoreCase)) { return 0L; }
                }
                return ToDouble(v, "bit") != 0 ? 1L : 0L;
            }
            if (v is string s && s.Contains('.') && double.TryParse(s, NumberStyles.Float, Inv, out _))
            {
                throw new TsqlException("Conversion failed when converting the nvarchar value '" + s + "' to data type " + to.Name + ".", 245);
            }
            long l = ToLong(v, to.Name);
            bool fits = to.Name switch
            {
                "int" => l >= int.MinValue && l <= int.MaxValue,
                "smallint" => l >= short.MinValue && l <= short.MaxValue,
                "tinyint" => l >= 0 && l <= 255,
                _ => true
            };
            if (!fits) { throw new TsqlException("Arithmetic overflow error converting expression to data type " + to.Name + ".", 8115); }
            return l;
        }
        if (to.IsExact)
        {
            // Only the scale is applied here, and the precision is never checked. SQL Server
            // raises an arithmetic overflow when a value has more integer digits than the
            // decimal's precision leaves room for.
            int scale = to.Name == "decimal" ? to.Scale : 4;
            double d = ToDouble(v, to.Name);
            if (Math.Abs(d) < 7.9e27) { return (double)Math.Round((decimal)d, scale, MidpointRounding.AwayFromZero); }
            return Math.Round(d, Math.Min(scale, 15), MidpointRounding.AwayFromZero);
        }
        if (to.IsApprox)
        {
            double d = ToDouble(v, to.Name);
            return to.Name == "real" ? (double)(float)d : d;
        }
        if (to.IsString)
        {
            string s = ToText(v, from, style);
            int max = to.Length;
            // The text is always cut silently to the target length. SQL Server does that for CAST
            // and CONVERT, but an INSERT or UPDATE into a column that is too short fails with a
            // truncation error.
            if (max > 0 && s.Length > max) { s = s.Substring(0, max); }
            return s;
        }
        if (to.IsDate)
        {
            DateTime d = ToDateTime(v);
            if (to.Name == "date") { d = d.Date; }
            if (to.Name == "smalldatetime") { d = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0).AddMinutes(d.Second >= 30 ? 1 : 0); }
            return FormatDate(d);
        }
        if (to.Name == "uniqueidentifier")
        {
            if (v is string g && System.Guid.TryParse(g, out Guid guid)) { return guid.ToString("D").ToUpperInvariant(); }
            throw new TsqlException("Conversion failed when converting from a character string to uniqueidentifier.", 8169);
        }
        return v;
    }

    // The text T-SQL gives when a value of type from is converted to a character type.
    public static string ToText(object v, SqlType from, int style)
    {
        switch (v)
        {
            case string s:
                if ((from != null && from.IsDate) || (from == null && IsStoredDate(s)))
                {
                    return FormatDateStyle(ToDateTime(s), style, from?.Name == "date");
                }
                return s;
            case long l:
                if (from != null && from.IsExact) { return FormatDecimal(l, from.Name == "decimal" ? from.Scale : 2); }
                return l.ToString(Inv);
            case double d:
                if (from != null && from.IsExact) { return FormatDecimal(d, from.Name == "decimal" ? from.Scale : 2); }
                if (from != null && from.IsApprox) { return FormatFloat(d); }
                if (from != null && from.IsInteger) { return ((long)d).ToString(Inv); }
                return d.ToString("R", Inv);
        }
        return System.Convert.ToString(v, Inv);
    }

    public static string FormatDecimal(double d, int scale)
    {
        decimal m;
        try { m = (decimal)d; }
        catch (OverflowException) { return d.ToString("F" + scale, Inv); }
        return Math.Round(m, scale, MidpointRounding.AwayFromZero).ToString("F" + scale, Inv);
    }

    // float to text as T-SQL's style 0 does it: six significant digits, exponent with three digits.
    static string FormatFloat(double d)
    {
        string s = d.ToString("G6", Inv);
        int e = s.IndexOf('E');
        if (e < 0) { return s; }
        string mant = s.Substring(0, e);
        string exp = s.Substring(e + 1);
        char sign = exp[0] == '-' ? '-' : '+';
        exp = exp.TrimStart('+', '-').TrimStart('0').PadLeft(3, '0');
        return mant + "e" + sign + exp;
    }

    /// <summary>
    /// Only styles 0, 100, 111, 112, 20, 120, 21, 121 and 23 are handled here, and any other style
    /// throws. SQL Server accepts many more date styles, such as 101 and 103.
    /// </summary>
    public static string FormatDateStyle(DateTime d, int style, bool dateOnly = false)
    {
        switch (style)
        {
            case 0:
            case 100:
                if (dateOnly) { return d.ToString("yyyy-MM-dd", Inv); }
                string ampm = d.Hour < 12 ? "AM" : "PM";
                int h12 = d.Hour % 12 == 0 ? 12 : d.Hour % 12;
                return Months[d.Month - 1] + " " + d.Day.ToString(Inv).PadLeft(2) + " " + d.Year.ToString(Inv) + " "
                    + h12.ToString(Inv).PadLeft(2) + ":" + d.Minute.ToString("00", Inv) + ampm;
            case 111: return d.ToString("yyyy/MM/dd", Inv);
            case 112: return d.ToString("yyyyMMdd", Inv);
            case 120: case 20: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            case 121: case 21: return dateOnly ? d.ToString("yyyy-MM-dd", Inv) : d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
            case 23: return d.ToString("yyyy-MM-dd", Inv);
        }
        throw new TsqlException("stand-in: unsupported T-SQL: CONVERT style " + style);
    }

    // T-SQL's + when the operand types are not known until run time: numbers add, anything else joins as text.
    public static object Plus(object a, object b)
    {
        if (a == null || b == null) { return null; }
        if (a is long x && b is long y) { return x + y; }
        if (IsNumber(a) && IsNumber(b)) { return ToDouble(a, "float") + ToDouble(b, "float"); }
        // When a number is added to a string, this stub joins the two as text. SQL Server converts
        // the string to the number's type and adds, so 1 + '2' gives 3 there.
        return (a as string ?? ToText(a, null, 0)) + (b as string ?? ToText(b, null, 0));
    }

    public static object Divide(object a, object b)
    {
        if (a == null || b == null) { return null; }
        if (a is string || b is string)
        {
            a = a is string sa ? ToDouble(sa, "float") : a;
            b = b is string sb ? ToDouble(sb, "float") : b;
        }
        if (ToDouble(b, "float") == 0) { throw new TsqlException("Divide by zero error encountered.", 8134); }
        if (a is long x && b is long y) { return x / y; }
        return ToDouble(a, "float") / ToDouble(b, "float");
    }

    public static object AddDays(object d, object n)
    {
        if (d == null || n == null) { return null; }
        return FormatDate(ToDateTime(d).AddDays(ToDouble(n, "float")));
    }

    public static object DatePart(string part, object d)
    {
        if (d == null) { return null; }
        DateTime t = ToDateTime(d);
        // Only year, month and day are supported. SQL Server's DATEPART also takes quarter, week,
        // weekday, hour, minute, second and more.
        return part.ToLowerInvariant() switch
        {
            "year" or "yy" or "yyyy" => (long)t.Year,
            "month" or "mm" or "m" => (long)t.Month,
            "day" or "dd" or "d" => (long)t.Day,
            _ => throw new TsqlException("stand-in: unsupported T-SQL: date part " + part)
        };
    }

    public static object DateName(string part, object d)
    {
        if (d == null) { return null; }
        // This gives the number of the part as text, so month gives "3". SQL Server's DATENAME
        // gives the month's name for month, and the day's name for weekday.
        return System.Convert.ToString(DatePart(part, d), Inv);
    }

    static readonly ConcurrentDictionary<(string, string), Regex> LikeCache = new ConcurrentDictionary<(string, string), Regex>();

    // LIKE with T-SQL's wildcards (% _ [set] [^set]), case-insensitive.
    public static object Like(object value, object pattern, object escape)
    {
        if (value == null || pattern == null) { return null; }
        string p = ToText(pattern, null, 0);
        string esc = escape as string ?? "";
        Regex r = LikeCache.GetOrAdd((p, esc), k => new Regex(LikeToRegex(k.Item1, k.Item2), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant));
        string s = ToText(value, null, 0);
        return r.IsMatch(s) || r.IsMatch(s.TrimEnd(' ')) ? 1L : 0L;
    }

    static string LikeToRegex(string p, string escape)
    {
        var sb = new StringBuilder("^");
        for (int i = 0; i < p.Length; i++)
        {
            char c = p[i];
            if (escape.Length > 0 && c == escape[0] && i + 1 < p.Length)
            {
                sb.Append(Regex.Escape(p[++i].ToString()));
            }
            else if (c == '%') { sb.Append(".*"); }
            else if (c == '_') { sb.Append('.'); }
            else if (c == '[')
            {
                int close = p.IndexOf(']', i + 1);
                if (close < 0) { sb.Append("\\["); continue; }
                string set = p.Substring(i + 1, close - i - 1);
                bool neg = set.StartsWith('^');
                if (neg) { set = set.Substring(1); }
                sb.Append('[').Append(neg ? "^" : "").Append(set.Replace("\\", "\\\\").Replace("[", "\\[")).Append(']');
                i = close;
            }
            else { sb.Append(Regex.Escape(c.ToString())); }
        }
        return sb.Append('$').ToString();
    }

    // A value as the client gets it for a result column of type t.
    public static object ToClient(object v, SqlType t)
    {
        if (v == null) { return null; }
        if (t.IsInteger)
        {
            long l = ToLong(v is double d0 ? Math.Truncate(d0) : v, t.Name);
            return t.Name == "bit" ? (l != 0) : (object)l;
        }
        if (t.IsApprox) { return ToDouble(v, t.Name); }
        if (t.IsExact)
        {
            int scale = t.Name == "decimal" ? t.Scale : 4;
            if (v is string s)
            {
                if (!decimal.TryParse(s.Trim(), NumberStyles.Float, Inv, out decimal m)) { throw new TsqlException("Error converting data type nvarchar to numeric.", 8114); }
                return Math.Round(m, scale, MidpointRounding.AwayFromZero);
            }
            if (v is long l) { return (decimal)l; }
            double d = ToDouble(v, t.Name);
            try { return Math.Round((decimal)d, scale, MidpointRounding.AwayFromZero); }
            catch (OverflowException) { throw new TsqlException("Arithmetic overflow error converting float to data type numeric.", 8115); }
        }
        if (t.IsDate) { return ToDateTime(v); }
        if (t.Name == "uniqueidentifier") { return v is string g && System.Guid.TryParse(g, out Guid guid) ? guid : throw new TsqlException("Conversion failed when converting from a character string to uniqueidentifier.", 8169); }
        return ToText(v, null, 0);
    }

    // Decimal magnitude as the unscaled integer that TDS carries.
    public static BigInteger Unscaled(decimal m, int scale)
    {
        string s = Math.Abs(Math.Round(m, scale, MidpointRounding.AwayFromZero)).ToString("F" + scale, Inv).Replace(".", "");
        return BigInteger.Parse(s, Inv);
    }
}
