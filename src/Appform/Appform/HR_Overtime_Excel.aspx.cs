/*
 * Builds an Excel overtime report for a chosen date range and sends the browser to the saved file.
 * Page_Load fills the range with the last week. Button1_Click checks the range, then lays out a
 * title, a colour legend, month banners and one column per day. It fills one row per user from
 * GetUserTotal's pivoted totals and colours each day cell from GetUserDetail's per-day rows. Both
 * queries use the same date window and the same cb_paytype filter, and every cell style comes from
 * createStyles. The workbook is written under ../temp and the response is redirected to that file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using NPOI.HSSF.Model;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Appform.Appform
{
    public partial class HR_Overtime_Excel : System.Web.UI.Page
    {
        /// <summary>
        /// The date boxes are filled only on the first request, so a postback keeps whatever range
        /// the user typed. Both use yyyy-MM-dd, which DateTime.Parse in Button1_Click reads back.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                //默认查询1週
                txt_start.Text = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd");
                txt_end.Text = DateTime.Today.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// The row layout is fixed: row 0 is the title, row 1 the legend, row 2 the month banners,
        /// row 3 the column heads, and data starts at row 4. Columns A–E hold name, staff code and
        /// the three totals. Day i of the range sits at column index 5+i, so the first day is
        /// always column F.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            // The quoted prefix is emitted literally. The second-level timestamp is reused for the
            // sheet name, the saved file and the redirect URL, so all three stay in step.
            string fname = DateTime.Now.ToString("'Overtime_'yyyyMMddHHmmss");
            string staffcode = "";
            string file = "";
            string filterstr = "";
            DataTable dt3 = new DataTable();

            // DateTime.Parse throws FormatException on text it cannot read, and nothing here
            // catches it.
            DateTime dt1 = DateTime.Parse(txt_start.Text);
            DateTime dt2 = DateTime.Parse(txt_end.Text);
            // This is an inclusive day count. A range that starts and ends on the same day gives
            // 1, and 25 Jan to 5 Feb gives 12.
            int totaldays = (dt2 - dt1).Days + 1;
            if (totaldays > 31)
            {
                // Capping the range at 31 days limits the report to 31 day columns, F through AJ.
                Page.RegisterClientScriptBlock("bad", "<script>alert('日期不能超过31天')</script>");
            }
            else if (dt2.Month - dt1.Month > 1)
            {
                // This is reached when a range of 31 days or fewer still differs by more than one
                // in month number. For example, 31 Jan to 1 Mar in a non-leap year is 30 days but
                // touches three months. The banner layout below handles at most two. Only month
                // numbers are compared, not years.
                Page.RegisterClientScriptBlock("bad", "<script>alert('月份不能超过1个月')</script>");
            }
            else
            {
                IWorkbook wb;
                // The workbook is XSSF, which is why the saved path later gains an x to end in
                // .xlsx.
                wb = new XSSFWorkbook();
                ISheet ws = wb.CreateSheet(fname + ".xlsx");
                // Every cell style is fetched from this dictionary by key, so a key missing from
                // createStyles would throw KeyNotFoundException.
                Dictionary<string, ICellStyle> styles = createStyles(wb);

                //title
                IRow rowHeader = ws.CreateRow(0);
                rowHeader.HeightInPoints = 30;
                ICell cellHeader = rowHeader.CreateCell(0);
                cellHeader.SetCellValue(txt_start.Text + "~" + txt_end.Text + " 加班明细表" + (cb_paytype.Checked ? "(含调休)" : "(不含调休)"));
                cellHeader.CellStyle = styles["title"];
                // The title spans A..R whatever the number of day columns.
                ws.AddMergedRegion(CellRangeAddress.ValueOf("$A$1:$R$1"));

                //大标题
                rowHeader = ws.CreateRow(1);
                rowHeader.HeightInPoints = 20;
                cellHeader = rowHeader.CreateCell(2);
                cellHeader.SetCellValue("背景颜色说明");
                cellHeader.CellStyle = styles["default"];
                ws.AddMergedRegion(CellRangeAddress.ValueOf("$C$2:$D$2"));

                rowHeader.HeightInPoints = 20;
                // Each legend sample is a two-cell merge using the same ot1/ot2/ot3 styles later
                // applied to day cells, so changing one of those styles in createStyles updates
                // the legend and the data together.
                cellHeader = rowHeader.CreateCell(5);
                cellHeader.SetCellValue("平常加班");
                cellHeader.CellStyle = styles["ot1"];
                ws.AddMergedRegion(CellRangeAddress.ValueOf("$F$2:$G$2"));

                rowHeader.HeightInPoints = 20;
                cellHeader = rowHeader.CreateCell(8);
                cellHeader.SetCellValue("周末加班");
                cellHeader.CellStyle = styles["ot2"];
                ws.AddMergedRegion(CellRangeAddress.ValueOf("$I$2:$J$2"));

                rowHeader.HeightInPoints = 20;
                cellHeader = rowHeader.CreateCell(11);
                cellHeader.SetCellValue("节假日加班");
                cellHeader.CellStyle = styles["ot3"];
                ws.AddMergedRegion(CellRangeAddress.ValueOf("$L$2:$M$2"));

                //第3行 标题
                rowHeader = ws.CreateRow(2);
                rowHeader.HeightInPoints = 23;
                cellHeader = rowHeader.CreateCell(0);
                cellHeader.SetCellValue("姓名与合计(单位:小时)");
                cellHeader.CellStyle = styles["prop"];
                // This merge covers the five fixed columns above the name, code and total heads.
                ws.AddMergedRegion(CellRangeAddress.ValueOf("$A3:$E$3"));

                // Comparing year and month as concatenated text decides whether the range stays in
                // one month or spills into the next. The checks above limit it to two months at
                // most.
                if (dt1.Year.ToString() + dt1.Month.ToString() != dt2.Year.ToString() + dt2.Month.ToString())
                {
                    //跨月
                    DateTime curmon1 = DateTime.Parse(dt1.Year.ToString() + "-" + dt1.Month.ToString() + "-1");
                    // nextmon is the first day of the following month, and dt3_ is the last day of
                    // dt1's month.
                    DateTime nextmon = curmon1.AddMonths(1);
                    DateTime dt3_ = nextmon.AddDays(-1);

                    // thismon counts the range days in the first month and nextmons those in the
                    // second. For 25 Jan to 5 Feb, thismon = 31-25+1 = 7 and nextmons = 5, which
                    // add up to totaldays.
                    int thismon = (dt3_ - dt1).Days + 1;
                    int nextmons = (dt2 - nextmon).Days + 1;

                    rowHeader.HeightInPoints = 20;
                    cellHeader = rowHeader.CreateCell(5);
                    cellHeader.SetCellValue(dt1.Year.ToString() + "年" + dt1.Month.ToString() + "月");
                    cellHeader.CellStyle = styles["monbg1"];

                    // This is the column letter of the first month's last day: F (char 70) plus
                    // thismon-1, so thismon = 7 gives L. The single-letter form holds only while
                    // thismon <= 21, because F..Z is 21 columns.
                    char lastKey = ((char)(70 + thismon - 1));


                    // With more than 21 first-month days the banner ends in a two-letter column,
                    // so GetKey supplies the letters. GetKey(n) names the column of the n-th day;
                    // for example, GetKey(22) is AA, column index 26 = 4+22.
                    if (thismon > 21)
                    {
                        string cellkey = GetKey(thismon);
                        ws.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$" + cellkey + "$3"));

                        // The second month's banner starts right after the first month's last day,
                        // at column index 5+thismon.
                        cellHeader = rowHeader.CreateCell(5 + thismon);
                        cellHeader.SetCellValue(dt2.Year.ToString() + "年" + dt2.Month.ToString() + "月");
                        cellHeader.CellStyle = styles["monbg2"];

                        cellkey = GetKey(thismon + 1);
                        string cellkey2 = GetKey(thismon + nextmons);

                        ws.AddMergedRegion(CellRangeAddress.ValueOf("$" + cellkey + "$3:$" + cellkey2 + "$3"));

                    }
                    else
                    {
                        // Both banners fit inside F..Z, so plain letter arithmetic works. With the
                        // 7/5 example, the first banner is F..L and the second M..Q, since 70+12-1
                        // = 81 is Q.
                        if (totaldays <= 21)
                        {
                            ws.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$" + lastKey + "$3"));

                            cellHeader = rowHeader.CreateCell(5 + thismon);
                            cellHeader.SetCellValue(dt2.Year.ToString() + "年" + dt2.Month.ToString() + "月");
                            cellHeader.CellStyle = styles["monbg2"];

                            lastKey = ((char)(70 + thismon));
                            char ABC = ((char)(70 + totaldays - 1));
                            ws.AddMergedRegion(CellRangeAddress.ValueOf("$" + lastKey + "$3:$" + ABC + "$3"));

                        }
                        else
                        {
                            // Here the first month fits inside F..Z but the whole range runs past
                            // Z, so the second banner's end needs GetKey.
                            ws.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$" + lastKey + "$3"));


                            cellHeader = rowHeader.CreateCell(5 + thismon);
                            cellHeader.SetCellValue(dt2.Year.ToString() + "年" + dt2.Month.ToString() + "月");
                            cellHeader.CellStyle = styles["monbg2"];
                            // The second month starts at AA when the first fills F..Z.
                            string aa = thismon < 21 ? ((char)(70 + thismon)).ToString() : GetKey(thismon + 1);
                            // thismon+nextmons equals totaldays, so bb is the column of the
                            // range's last day.
                            string bb = GetKey(thismon + nextmons);
                            ws.AddMergedRegion(CellRangeAddress.ValueOf("$" + aa + "$3:$" + bb + "$3"));
                        }

                    }

                }
                else
                {
                    rowHeader.HeightInPoints = 23;
                    cellHeader = rowHeader.CreateCell(5);
                    cellHeader.SetCellValue(dt1.Year.ToString() + "年" + dt1.Month.ToString() + "月");
                    cellHeader.CellStyle = styles["monbg1"];
                    // For a single month, one banner covers all day columns. kk is the last day's
                    // letter while totaldays <= 21.
                    char kk = ((char)(70 + totaldays - 1));

                    if (totaldays > 21)
                    {
                        // Past Z, the last column is A followed by a second letter. totaldays = 25
                        // gives kk = 65+25-22 = 68, which is D, so the merge ends at AD, column
                        // index 29 = 4+25.
                        kk = ((char)(65 + totaldays - 21 - 1));
                        ws.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$A" + kk + "$3"));
                    }
                    else
                    {
                        ws.AddMergedRegion(CellRangeAddress.ValueOf("$F$3:$" + kk + "$3"));
                    }


                }


                //第4行
                IRow rowCol = ws.CreateRow(3);
                // The first five heads line up with the five fields read from each GetUserTotal
                // row below.
                ICell cellCol = rowCol.CreateCell(0);
                cellCol.CellStyle = styles["day"];
                cellCol.SetCellValue("姓名");

                cellCol = rowCol.CreateCell(1);
                cellCol.CellStyle = styles["day"];
                cellCol.SetCellValue("员工号");

                cellCol = rowCol.CreateCell(2);
                cellCol.CellStyle = styles["day"];
                cellCol.SetCellValue("平常加班");

                cellCol = rowCol.CreateCell(3);
                cellCol.CellStyle = styles["day"];
                cellCol.SetCellValue("周末加班");

                cellCol = rowCol.CreateCell(4);
                cellCol.CellStyle = styles["day"];
                cellCol.SetCellValue("节假日加班");
                DateTime CurDate = DateTime.Now;

                // There is one head per range day at index 5+i, showing only the day of the month.
                // Saturdays and Sundays get the yellow week style, so weekends stand out by
                // colour.
                for (int i = 0; i < totaldays; i++)
                {

                    CurDate = dt1.AddDays(i);//计算区间内每一天
                    cellCol = rowCol.CreateCell(i + 5);
                    if (CurDate.DayOfWeek == DayOfWeek.Saturday || CurDate.DayOfWeek == DayOfWeek.Sunday)
                    {
                        cellCol.CellStyle = styles["week"];
                    }
                    else
                    {
                        cellCol.CellStyle = styles["day"];
                    }
                    cellCol.SetCellValue(CurDate.Day.ToString() + "日");
                }
                // The totals set decides the row list, one row per user, including users without
                // overtime through the left join. The detail set is only searched per day cell.
                DataSet ds = GetUserTotal(dt1, dt2);
                DataSet ds1 = GetUserDetail(dt1, dt2);//明细
                dt3 = ds1.Tables[0];

                int rowIndex = 0;
                DataView dv = new DataView();
                CurDate = DateTime.Now;
                string overtimetype = "";
                string hours = "";
                foreach (DataRow di in ds.Tables[0].Rows)
                {

                    // Data rows start at row index 4, right under the column heads.
                    IRow dr1 = ws.CreateRow(4 + rowIndex);
                    //前5个字段
                    for (int i = 0; i < 5; i++)
                    {

                        dr1.HeightInPoints = 30;
                        cellCol = dr1.CreateCell(i);
                        // Fields 0 and 1 are display name and staff code, written as text. Fields
                        // 2..4 are the pivoted sums, divided by 60 in FormatDt. staffcode is kept
                        // for the day lookups later in the same row.
                        if (i == 0 || i == 1)
                        {
                            cellCol.CellStyle = styles["default"];
                            cellCol.SetCellValue(di[i].ToString());
                            if (i == 1)
                            {
                                staffcode = di[i].ToString();
                            }
                        }
                        else
                        {
                            cellCol.CellStyle = styles["day"];
                            cellCol.SetCellValue(FormatDt(di[i]));
                        }
                    }
                    for (int i = 0; i < totaldays; i++)
                    {
                        overtimetype = "";
                        hours = "";

                        filterstr = "";
                        CurDate = dt1.AddDays(i);//计算区间内每一天
                        // Each day cell starts blank with the default style, so days without a
                        // matching detail row stay empty.
                        cellCol = dr1.CreateCell(i + 5);
                        cellCol.CellStyle = styles["default"];
                        cellCol.SetCellValue("");
                        dv = new DataView(dt3);
                        // The detail subquery groups by staff code and calendar day, so this
                        // filter picks that user's total for this date. Only the first match is
                        // read.
                        filterstr = "fromdate=#" + CurDate.ToString("yyyy-M-d") + "# ";
                        // Single quotes in the staff code are doubled so the value stays one
                        // RowFilter string literal.
                        dv.RowFilter = " staffcode='" + staffcode.Replace("'", "''") + "' and  " + filterstr;

                        if (dv.Count > 0)
                        {
                            // The type is the smallest of the day's types (Min in the query),
                            // while the hours are the sum over all of them. A day with mixed types
                            // is therefore coloured by one type only.
                            overtimetype = dv[0]["overtimetype"].ToString();
                            hours = FormatDt(dv[0]["totalhour"]);
                            if (overtimetype.ToLower() == "平常加班")
                            {
                                cellCol.CellStyle = styles["ot1"];
                                cellCol.SetCellValue(hours);
                            }
                            else if (overtimetype.ToLower() == "周末加班")
                            {
                                cellCol.CellStyle = styles["ot2"];
                                cellCol.SetCellValue(hours);
                            }
                            else
                            {

                                // Any other type text, including 节假日加班, gets the ot3 colour.
                                cellCol.CellStyle = styles["ot3"];
                                cellCol.SetCellValue(hours);
                            }

                        }

                    }


                    rowIndex++;
                }

                // The path is built as .xls and gains an x for an XSSF workbook, which matches the
                // .xlsx URL used in the redirect.
                file = Server.MapPath("../temp/" + fname + ".xls");
                if (wb is XSSFWorkbook) file += "x";
                // FileMode.Create replaces any existing file of the same name.
                FileStream fout = new FileStream(file, FileMode.Create);
                wb.Write(fout);
                fout.Close();
                //跳转路径   
                Response.Redirect("../temp/" + fname + ".xlsx");
            }

           

        }
        /// <summary>
        /// Empty values, including DBNull, print as empty text. Anything else is parsed as a
        /// number, divided by 60 and shown with at most one decimal: 90 gives 1.5, 60 gives 1, 20
        /// gives .3, and 0 gives an empty string because # digits drop zeros. Non-numeric text
        /// makes double.Parse throw.
        /// </summary>
        public string FormatDt(Object i)
        {
            if (i.ToString() == "")
                return "";
            else
                return (double.Parse(i.ToString()) / 60).ToString("#.#");
        }

        /// <summary>
        /// Maps a day position to its two-letter column, from 22 -&gt; AA up to 34 -&gt; AM, each
        /// being column index 4+monthDays. Values above 34 return an empty string. In this file
        /// every value passed is between 22 and 31.
        /// </summary>
        private String GetKey(int monthDays)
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
        /// Builds every named style that Button1_Click looks up. Each style gets its own font
        /// object, so editing one font leaves the other styles unchanged. All styles centre text
        /// both horizontally and vertically.
        /// </summary>
        private static Dictionary<string, ICellStyle> createStyles(IWorkbook wb)
        {

            Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();

            ICellStyle myStyle;
            IFont myFont = wb.CreateFont();

            myFont.FontHeightInPoints = (Int16)20;
            myFont.Color = IndexedColors.DarkBlue.Index;
            myStyle = wb.CreateCellStyle();
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            myStyle.SetFont(myFont);
            styles.Add("title", myStyle);


            //属性栏
            IFont header = wb.CreateFont();
            header.FontHeightInPoints = (Int16)9;
            header.Boldweight = (Int16)700;
            header.Color = IndexedColors.White.Index;
            header.FontName = "微软雅黑";
            myStyle = wb.CreateCellStyle();
            // The solid-foreground fill pattern is what makes FillForegroundColor visible; without
            // it the colour would not show.
            myStyle.FillForegroundColor = IndexedColors.Grey50Percent.Index;
            myStyle.FillPattern = FillPattern.SolidForeground;
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            myStyle.SetFont(header);
            styles.Add("prop", myStyle);

            IFont header1 = wb.CreateFont();
            header1.FontHeightInPoints = (Int16)9;
            header1.Boldweight = (Int16)700;
            header1.Color = IndexedColors.White.Index;
            header1.FontName = "微软雅黑";
            myStyle = wb.CreateCellStyle();
            // ot1, ot2 and ot3 differ only in fill colour (orange, red, green). They colour
            // ordinary, weekend and holiday overtime in both the legend and the day cells.
            myStyle.FillForegroundColor = IndexedColors.Orange.Index;
            myStyle.FillPattern = FillPattern.SolidForeground;
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            myStyle.SetFont(header1);
            styles.Add("ot1", myStyle);

            IFont header2 = wb.CreateFont();
            header2.FontHeightInPoints = (Int16)9;
            header2.Boldweight = (Int16)700;
            header2.Color = IndexedColors.White.Index;
            header2.FontName = "微软雅黑";
            myStyle = wb.CreateCellStyle();
            myStyle.FillForegroundColor = IndexedColors.Red.Index;
            myStyle.FillPattern = FillPattern.SolidForeground;
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            myStyle.SetFont(header2);
            styles.Add("ot2", myStyle);

            IFont header3 = wb.CreateFont();
            header3.FontHeightInPoints = (Int16)9;
            header3.Boldweight = (Int16)700;
            header3.Color = IndexedColors.White.Index;
            header3.FontName = "微软雅黑";
            myStyle = wb.CreateCellStyle();
            myStyle.FillForegroundColor = IndexedColors.Green.Index;
            myStyle.FillPattern = FillPattern.SolidForeground;
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            myStyle.SetFont(header3);
            styles.Add("ot3", myStyle);

            //数据级
            IFont myFont1 = wb.CreateFont();
            myFont1.FontHeightInPoints = (Int16)9;
            myFont1.Color = IndexedColors.Black.Index;

            myStyle = wb.CreateCellStyle();
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            myFont1.FontName = "微软雅黑";
            myStyle.SetFont(myFont1);
            styles.Add("default", myStyle);



            IFont defaultfont = wb.CreateFont();
            defaultfont.FontHeightInPoints = (Int16)9;
            defaultfont.Boldweight = (Int16)700;
            defaultfont.Color = IndexedColors.Black.Index;
            defaultfont.FontName = "微软雅黑";
            myStyle = wb.CreateCellStyle();
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            myStyle.SetFont(defaultfont);
            styles.Add("day", myStyle);


            // Unlike day, week sets no font colour, and it adds the yellow fill used for Saturday
            // and Sunday heads.
            IFont weekdayfont = wb.CreateFont();
            weekdayfont.FontHeightInPoints = (Int16)9;
            weekdayfont.Boldweight = (Int16)700;

            myStyle = wb.CreateCellStyle();
            myStyle.FillForegroundColor = IndexedColors.Yellow.Index;
            myStyle.FillPattern = FillPattern.SolidForeground;
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            weekdayfont.FontName = "微软雅黑";
            myStyle.SetFont(weekdayfont);
            styles.Add("week", myStyle);

            //月份标题
            IFont monfont1 = wb.CreateFont();
            monfont1.FontHeightInPoints = (Int16)9;
            monfont1.Boldweight = (Int16)700;
            monfont1.Color = IndexedColors.Black.Index;
            monfont1.FontName = "微软雅黑";
            myStyle = wb.CreateCellStyle();

            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            // monbg1 and monbg2 differ only in fill (light yellow, light green), so adjacent month
            // banners in row 2 can be told apart.
            myStyle.FillForegroundColor = IndexedColors.LightYellow.Index;
            myStyle.FillPattern = FillPattern.SolidForeground;
            myStyle.SetFont(monfont1);
            styles.Add("monbg1", myStyle);

            IFont monfont2 = wb.CreateFont();
            monfont2.FontHeightInPoints = (Int16)9;
            monfont2.Boldweight = (Int16)700;
            monfont2.Color = IndexedColors.Black.Index;
            monfont2.FontName = "微软雅黑";
            myStyle = wb.CreateCellStyle();
            myStyle.Alignment = HorizontalAlignment.Center;
            myStyle.VerticalAlignment = VerticalAlignment.Center;
            myStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
            myStyle.FillPattern = FillPattern.SolidForeground;
            myStyle.SetFont(monfont2);
            styles.Add("monbg2", myStyle);
            return styles;


        }
        /// <summary>
        /// Moving dt2 one day ahead gives a half-open window, FromDate &gt;= start and &lt; the day
        /// after the end, so entries at any time on the end date are counted. The dates go into the
        /// SQL as DateTime.ToString() text.
        /// </summary>
        private DataSet GetUserTotal(DateTime dt1, DateTime dt2)
        {
            dt2 = dt2.AddDays(1);
            string mysql = @"
 select users_users.displayname, users_users.StaffCode,  平常加班, 周末加班, 节假日加班 from users_users


left join 
(
select staffcode, 平常加班, 周末加班, 节假日加班 
from
(
select staffcode, TotalHour, overtimetype from v_excel_overtime where FromDate>='" + dt1.ToString() + @"' and FromDate<'" + dt2.ToString() + @"' ";
            // Unless the checkbox is ticked, only rows with paytype 支付加班费 are counted. Ticking it
            // includes every pay type, matching the 含调休 wording in the title.
            if (!cb_paytype.Checked)
            {
                mysql += @" and (paytype='支付加班费')  ";
            }
            mysql += @"  

) as TB PIVOT ( Sum(TotalHour) for overtimetype in (平常加班, 周末加班, 节假日加班 )) T2

 
  ) TB2
 on users_users.staffcode=TB2.staffcode  order by users_users.staffcode asc 
";
            // PIVOT turns the three overtime types into columns, summed per staff code. The left
            // join keeps every user, with null totals for users who have none. The column order
            // (displayname, StaffCode, then the three types) is what the row loop reads as fields
            // 0 to 4.
            return DBHelper.Instance.ExeDataSet(mysql);
        }
        /// <summary>
        /// This uses the same window and paytype filter as GetUserTotal, so the totals and the day
        /// cells cover the same entries. Rows are grouped per staff code and day, with FromDate
        /// turned into yyyy-mm-dd text by CONVERT style 23. The day-cell filter matches on that
        /// value.
        /// </summary>
        private DataSet GetUserDetail(DateTime dt1, DateTime dt2)
        {
            dt2 = dt2.AddDays(1);
            string mysql = @"

 select users_users.displayname, users_users.StaffCode, FromDate, OvertimeType, TotalHour
from users_users

left join 
(  
select staffcode, Sum(TotalHour) as TotalHour, Min(OvertimeType) as OvertimeType, CONVERT(varchar(100), FromDate, 23) as FromDate from v_excel_overtime where FromDate>='" + dt1.ToString() + @"' and FromDate<'" + dt2.ToString() + @"'  ";
            if (!cb_paytype.Checked)
            {
                mysql += @" and (paytype='支付加班费')  ";
            }
            mysql += @"

group by staffcode ,CONVERT(varchar(100), FromDate, 23)

) T
on users_users.staffcode=T.StaffCode order by  users_users.StaffCode asc 
 
";
            return DBHelper.Instance.ExeDataSet(mysql);
        }
    }
}
