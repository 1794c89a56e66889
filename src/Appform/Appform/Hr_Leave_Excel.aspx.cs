/*
 * Builds an Excel leave report for a date range and sends the browser to the saved file. Page_Load
 * sets a default range. The button handler reads eleven leave-type names, lays out a title, a
 * colour legend, month headers and day headers, then fills one row per user. GetUserTotal pivots
 * each user's summed hours into one column per leave type. GetUserDetail returns per-user, per-day
 * sums, and those drive the coloured day cells. createStyles must run before any cell is styled,
 * because every cell looks up its style by key in the dictionary it returns.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;
using System.IO;
using NPOI.SS.Formula.Functions;
using System.Runtime.Serialization.Json;
using NPOI.XSSF.Util;
using NPOI.HSSF.UserModel;
using System.Web.Script.Serialization;
using System.Collections.Generic;


namespace Appform.Appform
{
    public partial class Hr_Leave_Excel : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first request, so a postback keeps the dates the user typed. The
            // default range runs from seven days back through today, which is eight days
            // inclusive.
            if (!Page.IsPostBack)
            {
                txt_start.Text = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd");
                txt_end.Text = DateTime.Today.ToString("yyyy-MM-dd");
            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // This timestamp text is used both as the sheet name and as the file name under
            // ../temp. The hh field is the 12-hour clock.
            var path = DateTime.Now.ToString("Leave_yyyyMMddhhmmss");

            string sql = "";
            string staffcode = "";
            string filter = "";
            DataTable dttype1 = new DataTable();
            // DateTime.Parse throws on text that is not a date, so a bad entry in either box
            // aborts the request here.
            DateTime dt1 = DateTime.Parse(txt_start.Text);
            DateTime dt2 = DateTime.Parse(txt_end.Text);
            // Counts days inclusively: 2024-01-28 to 2024-02-03 gives 6 + 1 = 7. This count sets
            // how many day columns follow column N.
            int datediff = (dt2 - dt1).Days + 1;

            // More than 31 day columns would run past AR, which is the last column name GetKey can
            // return.
            if (datediff > 31)
            {
                Page.RegisterClientScriptBlock("bad", "<script>alert('日期不能超过31天')</script>");
                return;
            }

            // A range of 31 days can still touch three months, for example Jan 31 to Mar 2 in a
            // non-leap year. The month-header code below handles at most two months, so such
            // ranges stop here.
            if ((dt2.Month - dt1.Month) > 1)
            {
                Page.RegisterClientScriptBlock("bad", "<script>alert('月份不能超过1个月')</script>");
                return;
            }

            IWorkbook wb;
            if (false)
            {
                wb = new HSSFWorkbook();  //创建新的Excel文件对象
            }
            else
            {
                // The XSSF workbook writes the .xlsx format, which matches the extension added
                // when the file is saved.
                wb = new XSSFWorkbook();
            }
            ISheet sheet = wb.CreateSheet(path + ".xlsx");
            Dictionary<string, ICellStyle> styles = createStyles(wb);

            IRow row;
            ICell cell;

            row = sheet.CreateRow(0);
            row.HeightInPoints = 30;
            cell = row.CreateCell(0);
            cell.SetCellValue(txt_start.Text + "~" + txt_end.Text + " 请假明细表");
            cell.CellStyle = styles["title"];
            // The title spans columns A through R of the first row.
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$A$1:$R$1"));


            row = sheet.CreateRow(1);
            row.HeightInPoints = 20;
            cell = row.CreateCell(2);
            cell.SetCellValue("颜色说明");
            cell.CellStyle = styles["default"];
            // The legend label sits in C2:D2. The eleven type names then fill E through O, each in
            // its own lv colour.
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$C$2:$D$2"));
            // The leave-type names come back in a fixed order. That order is shared by the legend,
            // the header row, the total columns and the app_* flags paired in GetUserTotal. The
            // table needs at least eleven rows, or Rows[m] throws.
            sql = "   select cnname  from appform_leavetypes order by issystem  desc, orderid asc  ";
            DataSet dataSetType = DBHelper.Instance.ExeDataSet(sql);

            for (int m = 0; m < 11; m++)
            {
                row.HeightInPoints = 20;
                cell = row.CreateCell(4 + m);
                cell.SetCellValue(dataSetType.Tables[0].Rows[m][0].ToString());
                // Position m links a name to style lv+m. Day cells later choose lv(type - 1), so a
                // detail type of 1 shows the first legend colour.
                cell.CellStyle = styles["lv" + m];
            }




            row = sheet.CreateRow(2);
            row.HeightInPoints = 23;
            cell = row.CreateCell(0);
            cell.SetCellValue("姓名与各假种合计");
            cell.CellStyle = styles["prop"];
            // This label spans the name, staff code and eleven total columns (A..M). Day columns
            // start at N, index 13, whose letter is char 78.
            sheet.AddMergedRegion(CellRangeAddress.ValueOf("$A$3:$M$3"));

            // This is true when the start and end dates fall in different months. The checks above
            // limit the end to the following month.
            if (dt1.Year.ToString() + dt1.Month.ToString() != dt2.Year.ToString() + dt2.Month.ToString())
            {
                // dt12 is the first day of the start month, dt0 is the first day of the next
                // month, and dtnext is the last day of the start month.
                DateTime dt12 = DateTime.Parse(dt1.Year.ToString() + "-" + dt1.Month.ToString() + "-1");
                DateTime dt0 = dt12.AddMonths(1);
                DateTime dtnext = dt0.AddDays(-1);

                // datediff1 counts the days from the start date to the end of its month. datediff2
                // counts the days from the first of the next month to the end date. Together they
                // add up to datediff. For 2024-01-28..02-03 they are 4 and 3.
                int datediff1 = (dtnext - dt1).Days + 1;
                int datediff2 = (dt2 - dt0).Days + 1;
                row.HeightInPoints = 20;
                cell = row.CreateCell(13);
                cell.SetCellValue(dt1.Year.ToString() + "年" + dt1.Month.ToString() + "月");
                cell.CellStyle = styles["monbg1"];
                // This is the letter of the first month's last day column while it stays within
                // N..Z: 'N' + datediff1 - 1, so 4 days end at Q.
                char monthDaysKey = (char)(78 + datediff1 - 1);
                // Beyond 13 days the first month runs past Z, so the two-letter names come from
                // GetKey. For 2024-01-10..02-05, datediff1 is 22 and ends at AI. The second month
                // then runs from AJ to GetKey(27), which is AN.
                if (datediff1 > 13)
                {
                    string str1 = GetKey(datediff1);
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$N$3:$" + str1 + "$3"));


                    // The second month's header goes in the first column after the first month's
                    // days.
                    cell = row.CreateCell(13 + datediff1);
                    cell.SetCellValue(dt2.Year.ToString() + "年" + dt2.Month.ToString() + "月");
                    cell.CellStyle = styles["monbg2"];

                    string str3 = GetKey(datediff1 + 1);

                    string str4 = GetKey(datediff1 + datediff2);
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$" + str3 + "$3:$" + str4 + "$3"));
                }
                else
                {

                    // Both months fit within N..Z, so single-letter arithmetic is enough. For
                    // 2024-01-28..02-03 this merges N..Q and then R..T.
                    if (datediff <= 13)
                    {
                        sheet.AddMergedRegion(CellRangeAddress.ValueOf("$N$3:$" + monthDaysKey.ToString() + "$3"));

                        cell = row.CreateCell(13 + datediff1);
                        cell.SetCellValue(dt2.Year.ToString() + "年" + dt2.Month.ToString() + "月");
                        cell.CellStyle = styles["monbg2"];
                        // The key now names the first column of the second month.
                        monthDaysKey = (char)(78 + datediff1);

                        char monthDaysKey3 = (char)(78 + datediff - 1);
                        sheet.AddMergedRegion(CellRangeAddress.ValueOf("$" + monthDaysKey.ToString() + "$3:$" + monthDaysKey3.ToString() + "$3"));
                    }
                    else
                    {
                        // The first month fits within N..Z but the whole span goes past Z, so only
                        // the end of the second month needs GetKey.
                        sheet.AddMergedRegion(CellRangeAddress.ValueOf("$N$3:$" + monthDaysKey.ToString() + "$3"));
                        cell = row.CreateCell(13 + datediff1);
                        cell.SetCellValue(dt2.Year.ToString() + "年" + dt2.Month.ToString() + "月");
                        cell.CellStyle = styles["monbg2"];
                        monthDaysKey = (char)(78 + datediff1);

                        string strkey2 = GetKey(datediff1 + datediff2);

                        // The second month starts at AA when the first fills N..Z.
                        sheet.AddMergedRegion(CellRangeAddress.ValueOf("$" + (datediff1 < 13 ? monthDaysKey.ToString() : GetKey(datediff1 + 1)) + "$3:$" + strkey2 + "$3"));

                    }
                }

            }
            else
            {
                // With a single month, one header at N spans every day column.
                row.HeightInPoints = 23;
                cell = row.CreateCell(13);
                cell.SetCellValue(dt1.Year.ToString() + "年" + dt1.Month.ToString() + "月");
                cell.CellStyle = styles["monbg1"];
                char monthDaysKey = (char)(78 + datediff - 1);
                if (datediff > 13)
                {

                    // Past Z, the last column is 'A' followed by 'A' + (datediff - 14). For 20
                    // days that gives G, so the column is AG, matching index 13 + 19 = 32.
                    monthDaysKey = (char)(65 + datediff - 13 - 1);


                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$N$3:$A" + monthDaysKey.ToString() + "$3"));
                }
                else
                {
                    sheet.AddMergedRegion(CellRangeAddress.ValueOf("$N$3:$" + monthDaysKey.ToString() + "$3"));
                }
            }



            // This header row follows the same layout as the data rows: name, staff code, eleven
            // type totals in C..M, then one column per day.
            row = sheet.CreateRow(3);
            cell = row.CreateCell(0);
            cell.CellStyle = styles["day"];
            cell.SetCellValue("姓名");
            cell = row.CreateCell(1);
            cell.CellStyle = styles["day"];
            cell.SetCellValue("员工号");

            // The names repeat in the same order as the SQL pivot columns, so these headings line
            // up with datarow[2..12].
            for (int m = 0; m < 11; m++)
            {
                cell = row.CreateCell(2 + m);
                cell.CellStyle = styles["day"];
                cell.SetCellValue(dataSetType.Tables[0].Rows[m][0].ToString());
            }

            DateTime NowDate = DateTime.Now;
            for (int i = 0; i < datediff; i++)
            {
                NowDate = dt1.AddDays(i);

                cell = row.CreateCell(13 + i);
                // Saturday and Sunday headers get the yellow week style; all other days use the
                // plain day style.
                if (NowDate.DayOfWeek == DayOfWeek.Saturday || NowDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    cell.CellStyle = styles["week"];
                }
                else
                {
                    cell.CellStyle = styles["day"];
                }
                cell.SetCellValue(NowDate.Day.ToString() + "日");
            }


            //读数据
            DataSet dsResult = GetUserTotal(dataSetType);
            // The detail rows are read once and then filtered in memory for each user and day.
            DataSet dsDetail = GetUserDetail(dt1, dt2);



            //遍历dataset



            dttype1 = dsDetail.Tables[0];
            // iCounts offsets the data rows so they start at sheet row index 4, below the four
            // header rows.
            int iCounts = 0;


            DataView dvType = new DataView();
            NowDate = DateTime.Now;
            string strType = "";
            string strHour = "";

            // Each totals row becomes one sheet row. The totals query left-joins users_users, so
            // users with no leave still get a row.
            foreach (DataRow datarow in dsResult.Tables[0].Rows)
            {


                row = sheet.CreateRow(4 + iCounts);

                // Columns 0..12 map directly to datarow[0..12]: display name, staff code, then the
                // eleven pivot columns. The trailing XX.staffcode at index 13 is not written.
                for (int j = 0; j < 13; j++)
                {
                    row.HeightInPoints = 30;
                    cell = row.CreateCell(j);

                    if (j == 0 || j == 1)
                    {
                        cell.CellStyle = styles["default"];
                        cell.SetCellValue(datarow[j].ToString());


                        if (j == 1)
                        {
                            // The staff code is captured at j == 1, before the day loop below
                            // needs it for its filter.
                            staffcode = datarow[j].ToString();
                        }
                    }

                    else
                    {
                        cell.CellStyle = styles["day"];
                        // Pivot cells with no leave come back as DBNull. Its ToString is empty, so
                        // FormatDt leaves the cell blank.
                        cell.SetCellValue(FormatDt(datarow[j]));

                    }
                }

                for (int i = 0; i < datediff; i++)
                {
                    strType = "";
                    strHour = "";
                    filter = "";
                    NowDate = dt1.AddDays(i);

                    // Each day cell starts blank with the default style, so days without a detail
                    // row stay empty.
                    cell = row.CreateCell(13 + i);
                    cell.CellStyle = styles["default"];
                    cell.SetCellValue("");

                    dvType = new DataView(dttype1);
                    // DataView filter expressions write date literals between # signs, and this
                    // format gives, for example, #2024-1-5#.
                    filter = "FromDate=#" + NowDate.ToString("yyyy-M-d") + "#" + " ";
                    // Doubling single quotes keeps a staff code that contains ' from ending the
                    // string literal in the filter expression.
                    dvType.RowFilter = " staffcode='" + staffcode.Replace("'", "''") + "' and  " + filter;

                    // Only the first matching row is used. The detail query groups by staff code
                    // and day, so each user-day normally has one row.
                    if (dvType.Count > 0)
                    {
                        strType = dvType[0]["leavetype"].ToString();
                        strHour = FormatDt(dvType[0]["totalhour"]);

                        if (strType == "")
                        {
                            cell.CellStyle = styles["default"];
                        }
                        else
                        {
                            // A leave type numbered from 1 selects lv0..lv10. int.Parse throws on
                            // non-numeric text, and a value outside 1..11 has no style key, so the
                            // dictionary lookup throws.
                            cell.CellStyle = styles["lv" + (int.Parse(strType) - 1)];
                        }

                        cell.SetCellValue(strHour);

                    }




                }
                iCounts++;
            }

            //根据NPOI组件  生成EXCEL工作簿



            string newFile = Server.MapPath("../temp/" + path + ".xls");
            // The file name is built with .xls. The extra x for an XSSF workbook gives .xlsx, the
            // same name the redirect uses.
            if (wb is XSSFWorkbook) newFile += "x";
            // FileMode.Create overwrites any file with the same name.
            var newFs = new FileStream(newFile, FileMode.Create);
            wb.Write(newFs);
            newFs.Close();

            // Sends the browser to the saved workbook. Response.Redirect with only a URL ends the
            // current response here.
            Response.Redirect("../temp/" + path + ".xlsx");


        }

        /// <summary>
        /// Divides the value by 60 and formats the result with one decimal: 90 gives "1.5" and 100
        /// gives "1.7". Empty text, including DBNull, returns "". Any other non-numeric text makes
        /// double.Parse throw.
        /// </summary>
        public string FormatDt(object i)
        {
            if (i.ToString() == "")

                return "";
            else
            {
                double dTime = (double.Parse(i.ToString()) / 60);
                return dTime.ToString("0.0");
            }
        }

        /// <summary>
        /// Maps a count of day columns, counted from N, to the letter name of the last of those
        /// columns. For example, 14 gives AA (index 26) and 31 gives AR (index 43). Counts above 31
        /// return an empty string.
        /// </summary>
        private string GetKey(int monthDays)
        {
            if (monthDays <= 13)
            {
                char monthDaysKey = (char)(65 + monthDays - 13 - 1);
                return monthDaysKey.ToString();
            }
            else
            {
                if (monthDays == 14)
                {
                    return "AA";
                }
                else if (monthDays == 15)
                {
                    return "AB";
                }
                else if (monthDays == 16)
                {
                    return "AC";
                }
                else if (monthDays == 17)
                {
                    return "AD";
                }
                else if (monthDays == 18)
                {
                    return "AE";
                }
                else if (monthDays == 19)
                {
                    return "AF";
                }
                else if (monthDays == 20)
                {
                    return "AG";
                }
                else if (monthDays == 21)
                {
                    return "AH";
                }
                else if (monthDays == 22)
                {
                    return "AI";
                }
                else if (monthDays == 23)
                {
                    return "AJ";
                }
                else if (monthDays == 24)
                {
                    return "AK";
                }
                else if (monthDays == 25)
                {
                    return "AL";
                }
                else if (monthDays == 26)
                {
                    return "AM";
                }
                else if (monthDays == 27)
                {
                    return "AN";
                }
                else if (monthDays == 28)
                {
                    return "AO";
                }
                else if (monthDays == 29)
                {
                    return "AP";
                }
                else if (monthDays == 30)
                {
                    return "AQ";
                }
                else if (monthDays == 31)
                {
                    return "AR";
                }
                else
                {
                    return "";
                }

            }

        }

        /// <summary>
        /// Gives the fill colour for each of the eleven lv styles by position. Any other index
        /// returns 0.
        /// </summary>
        private static short GetColor(int i)
        {
            switch (i)
            {
                case 0: return IndexedColors.Red.Index;
                case 1: return IndexedColors.LightBlue.Index;
                case 2: return IndexedColors.Brown.Index;
                case 3: return IndexedColors.Aqua.Index;
                case 4: return IndexedColors.LightOrange.Index;
                case 5: return IndexedColors.Green.Index;
                case 6: return IndexedColors.Indigo.Index;
                case 7: return IndexedColors.Orchid.Index;
                case 8: return IndexedColors.Gold.Index;
                case 9: return IndexedColors.Pink.Index;
                case 10: return IndexedColors.Teal.Index;
                default: return 0;
            }
        }


        /// <summary>
        /// Creates each named style once per workbook: title, prop, lv0..lv10, default, day, week,
        /// monbg1 and monbg2. A lookup with any other key throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, ICellStyle> createStyles(IWorkbook wb)
        {
            Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();

            short BLACK = IndexedColors.Grey50Percent.Index;
            ICellStyle style;
            IFont titleFont = wb.CreateFont();
            titleFont.FontHeightInPoints = 20;
            titleFont.Color = IndexedColors.DarkBlue.Index;
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;  //水平居中
            style.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            style.SetFont(titleFont);
            styles.Add("title", style);

            IFont propFont = wb.CreateFont();
            propFont.FontHeightInPoints = 9;
            propFont.Boldweight = (short)FontBoldWeight.Bold;
            propFont.Color = IndexedColors.White.Index;
            propFont.FontName = "微软雅黑";

            style = wb.CreateCellStyle();
            style.FillForegroundColor = IndexedColors.Grey50Percent.Index;
            style.FillPattern = FillPattern.SolidForeground;

            style.Alignment = HorizontalAlignment.Center;  //水平居中
            style.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            style.SetFont(propFont);
            styles.Add("prop", style);

            // Creates one solid fill per leave-type position with white bold text. Each style gets
            // its own font object.
            for (int m = 0; m < 11; m++)
            {
                IFont propFont1 = wb.CreateFont();
                propFont1.FontHeightInPoints = 9;
                propFont1.Boldweight = (short)FontBoldWeight.Bold;
                propFont1.Color = IndexedColors.White.Index;
                propFont1.FontName = "微软雅黑";
                style = wb.CreateCellStyle();
                style.FillForegroundColor = GetColor(m);
                style.FillPattern = FillPattern.SolidForeground;

                style.Alignment = HorizontalAlignment.Center;  //水平居中
                style.VerticalAlignment = VerticalAlignment.Center; //垂直居中
                style.SetFont(propFont1);
                styles.Add("lv" + m, style);
            }






            IFont defaultFont = wb.CreateFont();
            defaultFont.FontHeightInPoints = 9;
            defaultFont.Color = IndexedColors.Black.Index;



            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;  //水平居中
            style.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            defaultFont.FontName = "微软雅黑"; ;
            style.SetFont(defaultFont);
            styles.Add("default", style);

            IFont dayFont = wb.CreateFont();
            dayFont.FontHeightInPoints = 9;
            dayFont.Boldweight = (short)FontBoldWeight.Bold;
            dayFont.Color = IndexedColors.Black.Index;
            dayFont.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;  //水平居中
            style.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            style.SetFont(dayFont);
            styles.Add("day", style);

            IFont weekFont = wb.CreateFont();
            weekFont.FontHeightInPoints = 9;
            weekFont.Boldweight = (short)FontBoldWeight.Bold;

            style = wb.CreateCellStyle();
            // The yellow fill marks the weekend day headers.
            style.FillForegroundColor = IndexedColors.Yellow.Index;
            style.FillPattern = FillPattern.SolidForeground;

            style.Alignment = HorizontalAlignment.Center;  //水平居中
            style.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            weekFont.FontName = "微软雅黑";
            style.SetFont(weekFont);
            styles.Add("week", style);



            IFont dayFont1 = wb.CreateFont();
            dayFont1.FontHeightInPoints = 9;
            dayFont1.Boldweight = (short)FontBoldWeight.Bold;
            dayFont1.Color = IndexedColors.Black.Index;
            dayFont1.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;  //水平居中
            style.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            // Light yellow (monbg1) and light green (monbg2) distinguish the first and second
            // month headers in the third row.
            style.FillForegroundColor = IndexedColors.LightYellow.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.SetFont(dayFont1);
            styles.Add("monbg1", style);


            IFont dayFont2 = wb.CreateFont();
            dayFont2.FontHeightInPoints = 9;
            dayFont2.Boldweight = (short)FontBoldWeight.Bold;
            dayFont2.Color = IndexedColors.Black.Index;
            dayFont2.FontName = "微软雅黑";
            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;  //水平居中
            style.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            style.FillForegroundColor = IndexedColors.LightGreen.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.SetFont(dayFont2);
            styles.Add("monbg2", style);



            return styles;
        }


        /// <summary>
        /// Returns one row per user with display name, staff code and eleven summed values, one
        /// column named after each leave type.
        /// </summary>
        private DataSet GetUserTotal(DataSet dstype)//获取总数
        {
            //多加1天，防止日期时间类型错误
            string start = DateTime.Parse(txt_start.Text).ToString("yyyy-MM-dd");

            DateTime enddt = DateTime.Parse(txt_end.Text);
            // The end bound is one day after the chosen end date, and fromdate < end, so the whole
            // last day is included. ToString() without a format uses the current culture.
            enddt = enddt.AddDays(1);
            string end = enddt.ToString();

            // dstype must be the same leave-type table the headers used, so the columns line up
            // with the header names.
            DataSet dataSetType = dstype;


            // Reads the eleven names in query order. Fewer than eleven rows makes Rows[n] throw.
            string strtype1 = dataSetType.Tables[0].Rows[0][0].ToString();
            string strtype2 = dataSetType.Tables[0].Rows[1][0].ToString();
            string strtype3 = dataSetType.Tables[0].Rows[2][0].ToString();
            string strtype4 = dataSetType.Tables[0].Rows[3][0].ToString();
            string strtype5 = dataSetType.Tables[0].Rows[4][0].ToString();
            string strtype6 = dataSetType.Tables[0].Rows[5][0].ToString();
            string strtype7 = dataSetType.Tables[0].Rows[6][0].ToString();
            string strtype8 = dataSetType.Tables[0].Rows[7][0].ToString();
            string strtype9 = dataSetType.Tables[0].Rows[8][0].ToString();
            string strtype10 = dataSetType.Tables[0].Rows[9][0].ToString();
            string strtype11 = dataSetType.Tables[0].Rows[10][0].ToString();



            // Each union branch sums TotalHour for rows whose own app_* flag is 1 and labels that
            // sum with the name at the same position. The Nth name is therefore paired with the
            // Nth flag column. PIVOT turns those labels into columns, and the names go into the
            // SQL as bare identifiers, so each must be usable unquoted. The left join keeps users
            // without leave, with NULL totals.
            string sql = @"
     select users_users.displayname, users_users.staffcode,XX.*
   from users_users left join 
   (
  select     " + strtype1 + "," + strtype2 + "," + strtype3 + "," + strtype4 + "," + strtype5 + "," + strtype6 + "," + strtype7 + "," + strtype8 + "," + strtype9 + "," + strtype10 + "," + strtype11 + @" , staffcode  
  from
  
  ( select displayname, staffcode,时长,请假类型 from (
 
 select displayname, staffcode,  SUM(TotalHour) as 时长, '" + strtype1 + @"' as 请假类型 from   v_leavelists where    fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_annulleave=1 group by displayname,staffcode 
 union all 
  select displayname, staffcode, SUM(TotalHour) as 时长, '" + strtype2 + @"' as 请假类型     from   v_leavelists where    fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_sickleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode, SUM(TotalHour) as  时长,  '" + strtype3 + @"'  as 请假类型 from   v_leavelists where   fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_workingoffleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + strtype4 + @"' as 请假类型 from   v_leavelists where    fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_workinjuryleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + strtype5 + @"'  as 请假类型 from   v_leavelists where    fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_casualleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + strtype6 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_funeralleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode, SUM(TotalHour) as  时长,  '" + strtype7 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_childbearingleave=1 group by displayname,staffcode 
 union all 
  select displayname, staffcode, SUM(TotalHour) as  时长,  '" + strtype8 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_pleaveleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + strtype9 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_marriageleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + strtype10 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_travelleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode, SUM(TotalHour) as  时长,  '" + strtype11 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + start + @"' and fromdate<'" + end + @"' and app_other=1 group by displayname,staffcode 
) T1
  ) as TB
  
  PIVOT(Sum(时长)  FOR 请假类型 IN  (" + strtype1 + "," + strtype2 + "," + strtype3 + "," + strtype4 + "," + strtype5 + "," + strtype6 + "," + strtype7 + "," + strtype8 + "," + strtype9 + "," + strtype10 + "," + strtype11 + @"))  T2  )  XX on users_users.StaffCode=XX.staffcode  ";
            // Runs the assembled query and returns its first table to the caller unchanged.
            DataSet dsType1 = DBHelper.Instance.ExeDataSet(sql);
            return dsType1;


        }

        /// <summary>
        /// Returns one row per user per leave day, with TotalHour summed and Min(AppText) taken as
        /// the leave type. CONVERT style 23 turns the date into yyyy-mm-dd text. Users with no
        /// leave in the range still appear once, with a NULL date, so they match no day filter.
        /// </summary>
        private DataSet GetUserDetail(DateTime dt1, DateTime dt2)
        {
            // Moves the upper bound to the following day because FromDate < dt2 is exclusive;
            // without this the last day would be dropped.
            dt2 = dt2.AddDays(1);
            string sql = @"
 select users_users.displayname, users_users.StaffCode, FromDate, LeaveType, TotalHour
from users_users

left join 
(  

 
select staffcode, 
Sum(TotalHour) as TotalHour, 
Min(AppText) as LeaveType, 
CONVERT(varchar(100), FromDate, 23) as FromDate 
from v_excel_leave
 where FromDate>='" + dt1.ToString() + "' and FromDate<'" + dt2.ToString() + @"' 
  
group by staffcode,CONVERT(varchar(100), FromDate, 23)


) T
on users_users.staffcode=T.StaffCode order by  users_users.StaffCode asc ";



            // The first table holds all users ordered by staff code, which the button handler
            // reads through a DataView.
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);


            return ds;
        }


    }
}
