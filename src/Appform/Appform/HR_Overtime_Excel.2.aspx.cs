/*
 * Builds an Excel overtime report for a chosen date range and sends the browser to download it.
 * Page_Load seeds the range. Button1_Click checks the range, lays out a titled sheet with a color
 * legend and a month header, gives each day its own column starting at F, and then fills one row
 * per employee. GetUserTotal supplies per-employee sums pivoted into three overtime categories,
 * and GetUserDetail supplies one summed row per employee and day; both apply the same pay-type
 * filter taken from cb_paytype. createStyles builds the named cell styles that every styled cell
 * looks up, GetKey turns large day numbers into column letters, and FormatDt turns stored amounts
 * into hour text. The finished workbook is written under ../temp and the response redirects to
 * that file.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.POIFS.FileSystem;
using NPOI.XSSF.UserModel;

namespace Appform.Appform
{
    public partial class HR_Overtime_Excel : System.Web.UI.Page
    {
        /// <summary>
        /// Only the first GET fills the range, so dates the user typed survive the postback from
        /// the export button. The default covers the last seven days plus today, eight days in all.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                txt_start.Text = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd");
                txt_end.Text = DateTime.Today.ToString("yyyy-MM-dd");
            }
        }
        /// <summary>
        /// Builds the workbook, saves it and redirects to it in one request. The header rows fix
        /// which column each day occupies, and the data rows then write into those same columns.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {

            // The time-stamped name is used for the worksheet, the saved file and the redirect
            // URL, so repeated exports only collide when they fall in the same second.
            string sheetname = DateTime.Now.ToString("Overtime_yyyyMMddHHmmss");
            string sheetDay = ""; string FromDate = "";
            DataTable dt = new DataTable();
            // DateTime.Parse throws on text that is not a date, and nothing here catches it, so
            // both boxes must hold a parsable date.
            DateTime startDate = DateTime.Parse(txt_start.Text);
            DateTime endDate = DateTime.Parse(txt_end.Text);
            // Inclusive count of day columns: the 5th to the 14th gives 9 + 1 = 10. If the end
            // precedes the start, the value is zero or negative and the day loops below write
            // nothing.
            int monthDays = (endDate - startDate).Days + 1;

            // Day columns begin at F, and GetKey can only name columns up to AM. Capping the range
            // at 31 days keeps the last day column at AJ.
            if (monthDays > 31)
            {
                this.Page.RegisterClientScriptBlock("bad", "<script>alert('日期不能超过31天')</script>");
                return;
            }
            // The 31-day cap alone still lets a range touch three months. For example, from the
            // last day of a month, through a 28-day month, to the 2nd of the next month is exactly
            // 31 days, and the header code below only handles one or two months. Both alerts
            // return before any file is made.
            if (endDate.Month - startDate.Month > 1)
            {
                this.Page.RegisterClientScriptBlock("bad", "<script>alert('月份不能超过1个月')</script>");
                return;
            }

            // XSSFWorkbook produces the .xlsx format, and the extension logic near the end checks
            // for this type.
            IWorkbook wb = new XSSFWorkbook();

            //创建工作表
            var sheet = wb.CreateSheet(sheetname + ".xlsx");
            // Each style must exist before a cell uses it; every lookup by key below throws if
            // createStyles did not add that key.
            var cellStyles = createStyles(wb);
            //创建标题
            var row = sheet.CreateRow(0);
            row.HeightInPoints = 30;
            var cell = row.CreateCell(0);
            cell.SetCellValue(txt_start.Text + "~" + txt_end.Text + " 加班明细表"+ (cb_paytype.Checked ?"(含调休)" : "(不含调休)"));
            cell.CellStyle = cellStyles["title"];
            // The title spans A to R regardless of how many day columns follow.
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$A$1:$R$1"));
            //1行
            row = sheet.CreateRow(1);
            row.HeightInPoints = 20;
            cell = row.CreateCell(2);
            cell.SetCellValue("背景颜色说明");
            cell.CellStyle = cellStyles["default"];
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$C$2:$D$2"));

            row.HeightInPoints = 20;
            cell = row.CreateCell(5);
            cell.SetCellValue("平常加班");
            // The legend cells reuse the ot1, ot2 and ot3 styles that color the daily cells, so
            // the legend matches the data.
            cell.CellStyle = cellStyles["ot1"];
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$F$2:$G$2"));

            row.HeightInPoints = 20;
            cell = row.CreateCell(8);
            cell.SetCellValue("周末加班");
            cell.CellStyle = cellStyles["ot2"];
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$I$2:$J$2"));

            row.HeightInPoints = 20;
            cell = row.CreateCell(11);
            cell.SetCellValue("节假日加班");
            cell.CellStyle = cellStyles["ot3"];
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$L$2:$M$2"));

            //2行
            row = sheet.CreateRow(2);
            row.HeightInPoints = 23;
            cell = row.CreateCell(0);
            cell.SetCellValue("姓名与合计(单位:小时)");
            cell.CellStyle = cellStyles["prop"];
            // Columns A to E hold the name, the staff code and the three totals, so the month
            // labels and day columns below start at column F (index 5).
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$A3:$E$3"));
            DateTime dt2;
            DateTime dt3;
            DateTime dt4;
            int d1;
            int d2;

            //合计日期
            if ((startDate.Year.ToString() + startDate.Month.ToString()) != (endDate.Year.ToString() + endDate.Month.ToString()))
            {
                //分出2个月

                dt2 = DateTime.Parse(startDate.Year + "-" + startDate.Month + "-01");
                dt3 = dt2.AddMonths(1);  //下个月1号
                dt4 = dt3.AddDays(-1);   //本月最后一天
                // For example, a range starting on the 20th of a 31-day month gives 31 - 20 + 1 =
                // 12 days in the first month.
                d1 = (dt4 - startDate).Days + 1;   //第一个月有几天
                // With an end on the 10th of the next month, d2 = 10, so d1 + d2 equals monthDays,
                // here 22.
                d2 = (endDate - dt3).Days + 1;     //第二个月有几天

                //第一个月
                row.HeightInPoints = 20;
                // The first month's label always sits at F, and the merge below stretches it over
                // that month's day columns.
                cell = row.CreateCell(5);
                cell.SetCellValue(startDate.Year + "年" + startDate.Month + "月");
                cell.CellStyle = cellStyles["monbg1"];
                // Letter of the first month's last day column, valid only while d1 is 21 or less.
                // Since 70 is 'F', d1 = 12 gives 'Q'; past 21 the arithmetic runs beyond 'Z', so
                // GetKey is used instead.
                var temp = ((char)(70 + d1 - 1));

                // There are three layouts. The first month alone may run past Z, both months may
                // fit within F to Z, or the first month ends at or before Z and the second spills
                // into AA onward.
                if (d1 > 21)
                {
                    // For a day n above 21, GetKey(n) names that day's column, at index n + 4. For
                    // example, d1 = 27 gives "AF", index 31.
                    var firkey = GetKey(d1);
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$" + firkey + "$3"));
                    //第二个月
                    cell = row.CreateCell(5 + d1);
                    cell.SetCellValue(endDate.Year + "年" + endDate.Month + "月");
                    cell.CellStyle = cellStyles["monbg2"];

                    // The second month runs from day d1 + 1 to day d1 + d2, which equals
                    // monthDays. For example, d1 = 27 and d2 = 3 merge AG3:AI3.
                    var frostr = GetKey(d1 + 1);
                    var endtstr = GetKey(d1 + d2);
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$" + frostr + "$3:$" + endtstr + "$3"));
                }
                else if (monthDays <= 21)
                {
                    // Here monthDays is at most 21, so every day column lies between F and Z and
                    // plain character arithmetic names both ends.
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$" + temp + "$3"));
                    //第二个月
                    cell = row.CreateCell(5 + d1);
                    cell.SetCellValue(endDate.Year + "年" + endDate.Month + "月");
                    cell.CellStyle = cellStyles["monbg2"];

                    // First day column of the second month, at index 5 + d1; d1 = 10 gives 'P'.
                    var frochar = ((char)(70 + d1));
                    // Last day column; monthDays = 15 gives 'T'.
                    var endchar = ((char)(70 + monthDays - 1));
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$" + frochar + "$3:$" + endchar + "$3"));
                }
                else
                {
                    // The first month still ends at or before Z, so temp from above is valid here.
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$" + temp + "$3"));
                    //第二个月
                    cell = row.CreateCell(5 + d1);
                    cell.SetCellValue(endDate.Year + "年" + endDate.Month + "月");
                    cell.CellStyle = cellStyles["monbg2"];

                    // The second month starts at AA when the first fills F..Z.
                    var frochar = d1 < 21 ? ((char)(70 + d1)).ToString() : GetKey(d1 + 1);
                    // monthDays is above 21 in this branch, so GetKey returns a two-letter name.
                    // For example, the 20th of a 31-day month to the 10th of the next gives d1 =
                    // 12, d2 = 10 and a merge of R3:AA3.
                    var endtstr = GetKey(d1 + d2);
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$" + frochar + "$3:$" + endtstr + "$3"));
                }

            }

            else
            {
                //第一个月
                row.HeightInPoints = 23;
                // A single month gets one label at F that spans all its day columns.
                cell = row.CreateCell(5);
                cell.SetCellValue(startDate.Year + "年" + startDate.Month + "月");
                cell.CellStyle = cellStyles["monbg1"];
                // Last day column while monthDays is at most 21; 10 days gives 'O'.
                var temp = ((char)(70 + monthDays - 1));
                if (monthDays > 21)
                {
                    // Past Z, the letter after 'A' is counted from 65 ('A'). 22 days gives "AA"
                    // and 31 days gives "AJ", the same names GetKey returns.
                    temp = ((char)(65 + monthDays - 21 - 1));
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$A" + temp + "$3"));
                }
                else
                {
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$" + temp + "$3"));

                }

            }


            //3行
            var cellRow = sheet.CreateRow(3);
            // Column headers of the table. Columns C to E must stay in the same order as the three
            // pivoted totals returned by GetUserTotal, which are written by position.
            cell = cellRow.CreateCell(0);
            cell.CellStyle = cellStyles["day"];
            cell.SetCellValue("姓名");
            cell = cellRow.CreateCell(1);
            cell.CellStyle = cellStyles["day"];
            cell.SetCellValue("员工号");

            cell = cellRow.CreateCell(2);
            cell.CellStyle = cellStyles["day"];
            cell.SetCellValue("平常加班");

            cell = cellRow.CreateCell(3);
            cell.CellStyle = cellStyles["day"];
            cell.SetCellValue("周末加班");

            cell = cellRow.CreateCell(4);
            cell.CellStyle = cellStyles["day"];
            cell.SetCellValue("节假日加班");

            DateTime curDate = DateTime.Now;

            // Day i goes in column index i + 5, the mapping the month merges above assume. Weekend
            // headers get the yellow week style.
            for (int i = 0; i < monthDays; i++)
            {
                curDate = startDate.AddDays(i);

                cell = cellRow.CreateCell(i + 5);
                if (curDate.DayOfWeek == DayOfWeek.Saturday || curDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    cell.CellStyle = cellStyles["week"];
                }
                else
                {
                    cell.CellStyle = cellStyles["day"];
                }
                cell.SetCellValue(curDate.Day + "日");
            }



            //获取合计
            var dstotal = GetUserTotal(startDate, endDate);

            //获取详细
            var dsdetail = GetUserDetail(startDate, endDate);
            // Only the first table of the detail set is used; the loop below filters it per
            // employee and day.
            dt = dsdetail.Tables[0];


            int k = 0;
            DataView dv = new DataView();
            //循环合计并组织excel
            curDate = DateTime.Now;
            string overtimeType = "";
            string totalHour = "";
            // Adds one sheet row per row of the totals set, starting at sheet row 4 just under the
            // day headers. GetUserTotal left-joins from users_users, so employees with no overtime
            // still get a row with blank totals.
            foreach (DataRow dr in dstotal.Tables[0].Rows)
            {
                row = sheet.CreateRow(4 + k);
                for (int j = 0; j < 5; j++)
                {
                    row.HeightInPoints = 30;
                    cell = row.CreateCell(j);
                    // The first two columns are copied as text; the rest are minute sums turned
                    // into hours by FormatDt.
                    if (j == 0 || j == 1)
                    {
                        cell.CellStyle = cellStyles["default"];
                        cell.SetCellValue(dr[j].ToString());
                        if (j == 1)
                        {
                            // Staff code of the current employee, kept for the per-day filter
                            // below.
                            sheetDay = dr[j].ToString();
                        }

                    }
                    else
                    {
                        cell.CellStyle = cellStyles["day"];
                        // A null pivot sum becomes an empty cell, and a sum of 0 also shows empty
                        // because "#.#" prints nothing for zero.
                        cell.SetCellValue(FormatDt(dr[j]));
                    }
                }
                for (int i = 0; i < monthDays; i++)
                {
                    overtimeType = ""; totalHour = ""; FromDate = "";
                    curDate = startDate.AddDays(i);

                    cell = row.CreateCell(i + 5);
                    cell.CellStyle = cellStyles["default"];
                    // Each day cell starts empty with the default style, and it stays that way
                    // when no detail row matches.
                    cell.SetCellValue("");

                    dv = new DataView(dt);
                    // The filter matches the current day as a #...# date literal. The detail query
                    // groups by staff code and calendar day, so dv[0] is the grouped row for that
                    // employee and day.
                    FromDate = "fromdate=#" + curDate.ToString("yyyy-M-d") + "# ";

                    dv.RowFilter = " staffcode='" + sheetDay + "' and  " + FromDate;
                    if (dv.Count > 0)
                    {
                        // The type comes from Min(OvertimeType). When one day mixes types, the
                        // hours are summed and the smallest type name under the database's
                        // ordering alone chooses the color.
                        overtimeType = dv[0]["overtimetype"].ToString();
                        totalHour = FormatDt(dv[0]["totalhour"]);
                        // ToLower does not change these Chinese names, so this is an exact
                        // comparison. Any type other than the first two falls through to the ot3
                        // color.
                        if (overtimeType.ToLower() == "平常加班")
                        {
                            cell.CellStyle = cellStyles["ot1"];
                            cell.SetCellValue(totalHour);
                        }
                        else if (overtimeType.ToLower() == "周末加班")
                        {
                            cell.CellStyle = cellStyles["ot2"];
                            cell.SetCellValue(totalHour);

                        }
                        else
                        {
                            cell.CellStyle = cellStyles["ot3"];
                            cell.SetCellValue(totalHour);
                        }
                    }
                }

                k++;
            }

            // MapPath gives the physical path of the temp folder one level above this page. The
            // ".xls" name gets an "x" appended for an XSSF workbook, so the saved name matches the
            // ".xlsx" URL in the redirect.
            string filename = Server.MapPath("../temp/" + sheetname + ".xls");
            if (wb is XSSFWorkbook) filename += "x";


            // FileMode.Create overwrites a file of the same name. The stream is closed before the
            // redirect so the file is complete when the browser requests it.
            FileStream sw = new FileStream(filename, FileMode.Create);
            wb.Write(sw);
            sw.Close();

            // Sends the browser to download the file just written instead of rendering this page.
            Response.Redirect("../temp/" + sheetname + ".xlsx");
        }

        /// <summary>
        /// Converts a stored amount to hours text. Empty input, including DBNull, whose string form
        /// is empty, gives "". Otherwise the number is divided by 60 and formatted with "#.#": 90
        /// gives "1.5", 120 gives "2", 20 gives ".3" and 0 gives "". Non-numeric text makes
        /// double.Parse throw.
        /// </summary>
        public string FormatDt(object i)
        {
            if (i.ToString() == "") return "";
            else
                return (double.Parse(i.ToString()) / 60).ToString("#.#");

        }
        /// <summary>
        /// Maps a day number n above 21 to the column of that day, at index n + 4: 22 is "AA", and
        /// each step adds one letter up to 34 as "AM"; beyond 34 it returns "". Every call in
        /// Button1_Click passes a value above 21.
        /// </summary>
        private string GetKey(int monthDays)
        {
            if (monthDays <= 21)
            {
                return ((char)(65 + monthDays - 21 - 1)).ToString();
            }
            else
            {
                if (monthDays == 22)
                {
                    return "AA";
                }
                else if (monthDays == 23)
                {
                    return "AB";
                }
                else if (monthDays == 24)
                {
                    return "AC";
                }
                else if (monthDays == 25)
                {
                    return "AD";
                }
                else if (monthDays == 26)
                {
                    return "AE";
                }
                else if (monthDays == 27)
                {
                    return "AF";
                }
                else if (monthDays == 28)
                {
                    return "AG";
                }
                else if (monthDays == 29)
                {
                    return "AH";
                }
                else if (monthDays == 30)
                {
                    return "AI";
                }
                else if (monthDays == 31)
                {
                    return "AJ";
                }
                else if (monthDays == 32)
                {
                    return "AK";
                }
                else if (monthDays == 33)
                {
                    return "AL";
                }
                else if (monthDays == 34)
                {
                    return "AM";
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 创建单元格式
        /// </summary>
        /// <param name="wb"></param>
        /// <returns></returns>
        private static Dictionary<string, ICellStyle> createStyles(IWorkbook wb)
        {
            // Each style gets its own font object, so editing one font leaves the other styles
            // unchanged.
            var styles = new Dictionary<string, ICellStyle>();

            ICellStyle style;
            var titleFont = wb.CreateFont();
            titleFont.FontHeightInPoints = 20;
            titleFont.Color = IndexedColors.DarkBlue.Index;
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.SetFont(titleFont);
            styles.Add("title", style);

            var propFont = wb.CreateFont();
            propFont.FontHeightInPoints = 9;
            propFont.Boldweight = (short)FontBoldWeight.Bold;
            propFont.Color = IndexedColors.White.Index;
            propFont.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.FillForegroundColor = IndexedColors.Grey50Percent.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.SetFont(propFont);
            styles.Add("prop", style);


            // ot1, ot2 and ot3 differ only in fill color (orange, red and green), matching the
            // three overtime types in the legend and the day cells.
            var ot1 = wb.CreateFont();
            ot1.FontHeightInPoints = 9;
            ot1.Boldweight = (short)FontBoldWeight.Bold;
            ot1.Color = IndexedColors.White.Index;
            ot1.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.FillForegroundColor = IndexedColors.Orange.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.SetFont(ot1);
            styles.Add("ot1", style);

            var ot2 = wb.CreateFont();
            ot2.FontHeightInPoints = 9;
            ot2.Boldweight = (short)FontBoldWeight.Bold;
            ot2.Color = IndexedColors.White.Index;
            ot2.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.FillForegroundColor = IndexedColors.Red.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.SetFont(ot2);
            styles.Add("ot2", style);


            var ot3 = wb.CreateFont();
            ot3.FontHeightInPoints = 9;
            ot3.Boldweight = (short)FontBoldWeight.Bold;
            ot3.Color = IndexedColors.White.Index;
            ot3.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.FillForegroundColor = IndexedColors.Green.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.SetFont(ot3);
            styles.Add("ot3", style);



            var defFont = wb.CreateFont();
            defFont.FontHeightInPoints = 9;
            defFont.Color = IndexedColors.Black.Index;
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            defFont.FontName = "微软雅黑";
            style.SetFont(defFont);
            styles.Add("default", style);


            var dayFont = wb.CreateFont();
            dayFont.FontHeightInPoints = 9;
            dayFont.Boldweight = (short)FontBoldWeight.Bold;
            dayFont.Color = IndexedColors.Black.Index;
            dayFont.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.SetFont(dayFont);
            styles.Add("day", style);

            // Yellow weekend header style; unlike the other fonts, weekFont is given no color
            // here.
            var weekFont = wb.CreateFont();
            weekFont.FontHeightInPoints = 9;
            weekFont.Boldweight = (short)FontBoldWeight.Bold;
            style = wb.CreateCellStyle();
            style.FillForegroundColor = IndexedColors.Yellow.Index;
            style.FillPattern = FillPattern.SolidForeground;

            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            weekFont.FontName = "微软雅黑";
            style.SetFont(weekFont);
            styles.Add("week", style);

            // monbg1 and monbg2 shade the first and second month labels differently, so two months
            // are told apart in the header row.
            var fistMon = wb.CreateFont();
            fistMon.FontHeightInPoints = 9;
            fistMon.Boldweight = (short)FontBoldWeight.Bold;
            fistMon.Color = IndexedColors.Black.Index;
            fistMon.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.FillForegroundColor = IndexedColors.LightYellow.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.SetFont(fistMon);
            styles.Add("monbg1", style);

            var secondMon = wb.CreateFont();
            secondMon.FontHeightInPoints = 9;
            secondMon.Boldweight = (short)FontBoldWeight.Bold;
            secondMon.Color = IndexedColors.Black.Index;
            secondMon.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.FillForegroundColor = IndexedColors.LightGreen.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.SetFont(secondMon);
            styles.Add("monbg2", style);
            return styles;
        }

        /// <summary>
        /// Returns one row per user with the name, the staff code and the three overtime sums, in
        /// the column order Button1_Click reads by position.
        /// </summary>
        private DataSet GetUserTotal(DateTime dt1, DateTime dt2)
        {
            // Moving the end forward one day and comparing with < includes every time on the end
            // date. An end of the 14th keeps entries up to, but not including, midnight starting
            // the 15th.
            dt2 = dt2.AddDays(1);
            // PIVOT sums TotalHour per staff code into one column per overtime type. A type with
            // no rows gives null, and users with no overtime at all get nulls through the left
            // join.
            string sql = @"
 select users_users.displayname, users_users.StaffCode,  平常加班, 周末加班, 节假日加班 from users_users


left join 
(
select staffcode, 平常加班, 周末加班, 节假日加班 
from
(
select staffcode, TotalHour, overtimetype from v_excel_overtime where FromDate>='"+dt1 + @"' and FromDate<'" + dt2 + @"' ";
      // Unchecked keeps only the paid pay type; checked keeps every pay type, which the sheet
      // title marks with its 含调休 label.
      if (!cb_paytype.Checked)
            {
                sql += " and (paytype='支付加班费')  ";
            }
            sql += @"  

) as TB PIVOT ( Sum(TotalHour) for overtimetype in (平常加班, 周末加班, 节假日加班 )) T2

 
  ) TB2
 on users_users.staffcode=TB2.staffcode  order by users_users.staffcode asc 
";

                // Rows come back ordered by staff code, so the sheet rows follow that order.
                return DBHelper.Instance.ExeDataSet(sql);
        }

        /// <summary>
        /// Returns, per user and day, the summed TotalHour and a single overtime type, with
        /// FromDate as text in the yyyy-mm-dd form of CONVERT style 23.
        /// </summary>
        private DataSet GetUserDetail(DateTime dt1, DateTime dt2)
        {
            // Same inclusive end-date handling as GetUserTotal.
            dt2 = dt2.AddDays(1);
            string sql = @"

 select users_users.displayname, users_users.StaffCode, FromDate, OvertimeType, TotalHour
from users_users

left join 
(  
select staffcode, Sum(TotalHour) as TotalHour, Min(OvertimeType) as OvertimeType, CONVERT(varchar(100), FromDate, 23) as FromDate from v_excel_overtime where FromDate>='"+ dt1 + @"' and FromDate<'" + dt2 + @"'  ";
            // Same pay-type filter as GetUserTotal, so the daily cells and the row totals cover
            // the same records.
            if (!cb_paytype.Checked)
            {
                sql += " and (paytype='支付加班费')  ";
            }
            sql += @"

group by staffcode ,CONVERT(varchar(100), FromDate, 23)

) T
on users_users.staffcode=T.StaffCode order by  users_users.StaffCode asc 
 
";
            return DBHelper.Instance.ExeDataSet(sql);
        }

    }
}
