// Stand-in for the Jet/ACE Excel OLE DB provider (Microsoft.Jet.OLEDB.4.0, Microsoft.ACE.OLEDB.12.0), which is
// Windows-only: the System.Data.OleDb members the program calls, compiled into its assembly, where these source types
// take precedence over System.Data's (warning CS0436). They read the workbook named by the connection string's
// Data Source with NPOI (.xls and .xlsx): the sheets as tables named "sheet$", and `select * from [sheet$]` as the
// sheet's rows, the first row giving the column names when Extended Properties say HDR=YES (the default).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    public sealed class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    /// <summary>
    /// The base here is ExternalException, not DbException as in System.Data.OleDb, so catch
    /// (DbException) doesn't catch this exception, and it has no Errors collection.
    /// </summary>
    public sealed class OleDbException : ExternalException
    {
        public OleDbException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The class implements only IDisposable, not DbConnection, so it can't be passed where a
    /// DbConnection or IDbConnection is expected, as the library's OleDbConnection can.
    /// </summary>
    public sealed class OleDbConnection : IDisposable
    {
        private bool open;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return open ? ConnectionState.Open : ConnectionState.Closed; }
        }

        public void Open()
        {
            using (Workbook())
            {
            }
            open = true;
        }

        public void Close()
        {
            open = false;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The workbook's sheets, as the provider lists them: TABLE_NAME is the sheet's name followed by '$',
        /// in quotes when it holds other characters than letters, digits and '_'.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (!open)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            // Only the Tables schema exists here; the provider also serves other schemas, such as
            // Columns.
            if (schema != OleDbSchemaGuid.Tables)
            {
                throw new NotSupportedException("Only the Tables schema is provided.");
            }
            DataTable dt = new DataTable("Tables");
            foreach (string c in new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE", "DESCRIPTION" })
            {
                dt.Columns.Add(c, typeof(string));
            }
            dt.Columns.Add("TABLE_GUID", typeof(Guid));
            dt.Columns.Add("TABLE_PROPID", typeof(long));
            dt.Columns.Add("DATE_CREATED", typeof(DateTime));
            dt.Columns.Add("DATE_MODIFIED", typeof(DateTime));
            List<string> names = new List<string>();
            using (Book book = Workbook())
            {
                for (int i = 0; i < book.Sheets.NumberOfSheets; i++)
                {
                    string name = book.Sheets.GetSheetName(i) + "$";
                    names.Add(Regex.IsMatch(name, @"^[\p{L}\p{Nd}_]+\$$") ? name : "'" + name + "'");
                }
            }
            names.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string name in names)
            {
                string wantedName = restrictions != null && restrictions.Length > 2 ? restrictions[2] as string : null;
                string wantedType = restrictions != null && restrictions.Length > 3 ? restrictions[3] as string : null;
                if ((wantedName == null || wantedName == name) && (wantedType == null || wantedType == "TABLE"))
                {
                    DataRow row = dt.NewRow();
                    row["TABLE_NAME"] = name;
                    row["TABLE_TYPE"] = "TABLE";
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }

        internal sealed class Book : IDisposable
        {
            public IWorkbook Sheets;
            public bool Header;

            public void Dispose()
            {
                Sheets.Close();
            }
        }

        /// <summary>
        /// The workbook the connection string names.
        /// </summary>
        internal Book Workbook()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConnectionString ?? "";
            object file;
            if (!builder.TryGetValue("Data Source", out file) || Convert.ToString(file) == "")
            {
                throw new OleDbException("No Data Source in the connection string.");
            }
            object props;
            builder.TryGetValue("Extended Properties", out props);
            Book book = new Book();
            book.Header = !Regex.IsMatch(Convert.ToString(props) ?? "", @"HDR\s*=\s*NO", RegexOptions.IgnoreCase);
            if (!File.Exists(file.ToString()))
            {
                throw new OleDbException("'" + file + "' could not be found.");
            }
            try
            {
                using (FileStream stream = new FileStream(file.ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    book.Sheets = WorkbookFactory.Create(stream);
                }
            }
            catch (Exception e)
            {
                throw new OleDbException("External table is not in the expected format. " + e.Message);
            }
            return book;
        }
    }

    /// <summary>
    /// The class doesn't derive from DbDataAdapter, so it has none of that class's other members,
    /// and Dispose does nothing.
    /// </summary>
    public sealed class OleDbDataAdapter : IDisposable
    {
        private readonly string selectCommandText;
        private readonly OleDbConnection connection;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
            : this(selectCommandText, new OleDbConnection(selectConnectionString))
        {
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            this.selectCommandText = selectCommandText;
            connection = selectConnection;
        }

        public void Dispose()
        {
        }

        public int Fill(DataSet dataSet)
        {
            return Fill(dataSet, "Table");
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable dt = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            return Fill(dt);
        }

        /// <summary>
        /// Adds the sheet's rows to the table: columns it has are filled by name, the others are added, typed as
        /// the provider types them (all numbers: double, all dates: DateTime, all true/false: bool, else text).
        /// Blank cells are DBNull; rows with no value at all are left out.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            // Only this one statement form is understood here, where the provider takes general
            // SQL (column lists, WHERE and so on) and fails on any other text.
            Match m = Regex.Match(selectCommandText ?? "", @"^\s*select\s+\*\s+from\s+\[([^\]]+)\]\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new NotSupportedException("Only 'select * from [sheet$]' is provided: " + selectCommandText);
            }
            string table = m.Groups[1].Value.Trim('\'');
            if (!table.EndsWith("$"))
            {
                throw new OleDbException("The Microsoft Jet database engine could not find the object '" + table + "'.");
            }
            using (OleDbConnection.Book book = connection.Workbook())
            {
                ISheet sheet = book.Sheets.GetSheet(table.Substring(0, table.Length - 1));
                if (sheet == null)
                {
                    throw new OleDbException("The Microsoft Jet database engine could not find the object '" + table + "'.");
                }
                List<IRow> rows = new List<IRow>();
                int first = int.MaxValue, last = -1;
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null || row.FirstCellNum < 0)
                    {
                        continue;
                    }
                    bool any = false;
                    for (int c = row.FirstCellNum; c < row.LastCellNum; c++)
                    {
                        if (Value(row.GetCell(c)) != null)
                        {
                            any = true;
                            first = Math.Min(first, c);
                            last = Math.Max(last, c);
                        }
                    }
                    if (any)
                    {
                        rows.Add(row);
                    }
                }
                if (rows.Count == 0)
                {
                    return 0;
                }
                int width = last - first + 1;
                string[] names = new string[width];
                for (int c = 0; c < width; c++)
                {
                    object head = book.Header ? Value(rows[0].GetCell(first + c)) : null;
                    string name = head == null ? "F" + (c + 1) : Text(head).Trim();
                    names[c] = name;
                    for (int k = 0; k < c; k++)
                    {
                        if (string.Equals(names[k], name, StringComparison.OrdinalIgnoreCase))
                        {
                            names[c] = "F" + (c + 1);
                        }
                    }
                }
                if (book.Header)
                {
                    rows.RemoveAt(0);
                }

                object[][] values = new object[rows.Count][];
                for (int r = 0; r < rows.Count; r++)
                {
                    values[r] = new object[width];
                    for (int c = 0; c < width; c++)
                    {
                        values[r][c] = Value(rows[r].GetCell(first + c));
                    }
                }
                DataColumn[] columns = new DataColumn[width];
                for (int c = 0; c < width; c++)
                {
                    Type type = null;
                    foreach (object[] v in values)
                    {
                        if (v[c] != null)
                        {
                            type = type == null || type == v[c].GetType() ? v[c].GetType() : typeof(string);
                        }
                    }
                    columns[c] = dataTable.Columns.Contains(names[c]) ? dataTable.Columns[names[c]]
                        : dataTable.Columns.Add(names[c], type ?? typeof(string));
                }
                foreach (object[] v in values)
                {
                    DataRow row = dataTable.NewRow();
                    for (int c = 0; c < width; c++)
                    {
                        if (v[c] != null)
                        {
                            row[columns[c]] = columns[c].DataType == typeof(string) ? Text(v[c]) : v[c];
                        }
                    }
                    dataTable.Rows.Add(row);
                }
                dataTable.AcceptChanges();
                return values.Length;
            }
        }

        private static object Value(ICell cell)
        {
            if (cell == null)
            {
                return null;
            }
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        return cell.DateCellValue;
                    }
                    return cell.NumericCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.String:
                    string s = cell.StringCellValue;
                    return s == "" ? null : s;
                default:
                    return null;
            }
        }

        private static string Text(object value)
        {
            if (value is double)
            {
                return ((double)value).ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value);
        }
    }
}
