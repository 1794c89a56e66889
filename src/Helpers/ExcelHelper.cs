/*
 * Reading takes the first sheet's first row as column names and turns every later cell into text
 * through CellText, so all columns hold strings. Writing puts the column names in row 0 and the
 * values from row 1 on. Paths are site-relative and mapped with Server.MapPath, so both directions
 * need a current HttpContext.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

/// <summary>
/// Excel workbooks (.xls and .xlsx) to and from tables: the first row holds the column names.
/// </summary>
public static class ExcelHelper
{
    /// <summary>
    /// The first sheet of a workbook saved under the site.
    /// </summary>
    public static DataTable ExcelToTable(string path)
    {
        DataTable dt = new DataTable();
        IWorkbook book;
        using (FileStream fs = File.OpenRead(HttpContext.Current.Server.MapPath(path)))
        {
            // WorkbookFactory picks the format from the file's contents, and the workbook is
            // loaded before the stream closes.
            book = WorkbookFactory.Create(fs);
        }
        ISheet sheet = book.GetSheetAt(0);
        IRow header = sheet.GetRow(sheet.FirstRowNum);
        if (header == null)
        {
            return dt;
        }
        // LastCellNum is one past the last cell index. An empty header gets a default column name,
        // while a repeated name makes Columns.Add throw.
        for (int c = 0; c < header.LastCellNum; c++)
        {
            dt.Columns.Add(CellText(header.GetCell(c)).Trim());
        }
        for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
        {
            IRow row = sheet.GetRow(r);
            if (row == null)
            {
                continue;
            }
            DataRow dr = dt.NewRow();
            bool empty = true;
            // Cells past the header's width are ignored; missing rows and rows whose cells are all
            // empty are left out.
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                dr[c] = CellText(row.GetCell(c));
                empty &= dr[c].ToString() == "";
            }
            if (!empty)
            {
                dt.Rows.Add(dr);
            }
        }
        return dt;
    }

    private static string CellText(ICell cell)
    {
        if (cell == null)
        {
            return "";
        }
        // A formula is read by its cached result, the value the file last saved.
        CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
        switch (type)
        {
            case CellType.Numeric:
                if (DateUtil.IsCellDateFormatted(cell))
                {
                    DateTime d = cell.DateCellValue;
                    // A date cell at midnight gives yyyy-MM-dd, and one with a time adds HH:mm:ss;
                    // other numbers use the current culture.
                    return d.TimeOfDay.Ticks == 0 ? d.ToString("yyyy-MM-dd") : d.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return cell.NumericCellValue.ToString();
            case CellType.Boolean:
                return cell.BooleanCellValue.ToString();
            case CellType.String:
                return cell.StringCellValue;
            default:
                return "";
        }
    }

    /// <summary>
    /// Writes the table to a workbook under the site; .xls or .xlsx by the file's extension.
    /// </summary>
    public static void TableToExcel(DataTable dt, string path)
    {
        // Only a .xls extension, in any case, gives the older format; every other path gets .xlsx
        // content.
        IWorkbook book = path.EndsWith(".xls", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
        ISheet sheet = book.CreateSheet("Sheet1");
        IRow header = sheet.CreateRow(0);
        for (int c = 0; c < dt.Columns.Count; c++)
        {
            header.CreateCell(c).SetCellValue(dt.Columns[c].ColumnName);
        }
        for (int r = 0; r < dt.Rows.Count; r++)
        {
            IRow row = sheet.CreateRow(r + 1);
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                object v = dt.Rows[r][c];
                ICell cell = row.CreateCell(c);
                if (v is int || v is long || v is short || v is decimal || v is double || v is float)
                {
                    cell.SetCellValue(Convert.ToDouble(v));
                }
                else if (v is DateTime)
                {
                    // Dates are written as text, not date cells, so ExcelToTable reads them back
                    // as the same text.
                    cell.SetCellValue(((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    cell.SetCellValue(v == DBNull.Value ? "" : v.ToString());
                }
            }
        }
        string file = HttpContext.Current.Server.MapPath(path);
        // The folder is created when missing, and File.Create replaces an existing file.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using (FileStream fs = File.Create(file))
        {
            book.Write(fs);
        }
    }
}
