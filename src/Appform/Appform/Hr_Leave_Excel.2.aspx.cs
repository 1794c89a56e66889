/*
 * Builds a leave report workbook in .xlsx format for the date range typed into the two text boxes,
 * saves it under the temp folder and redirects the browser to it. The click handler first checks
 * the range, then creates the named cell styles and writes four header rows: title, a colour
 * legend of leave types, a month band and the day columns. It then adds one row per user, with
 * per-type totals from GetUserTotal and per-day cells from GetUserDetail. The first 11 leave type
 * names from appform_leavetypes drive the legend, the header columns and the SQL pivot columns, so
 * their order ties all three together.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Appform.Appform
{
    public partial class Hr_Leave_Excel : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Defaults are set only on the first request, so a postback keeps the dates the user
            // typed: the last seven days up to today.
            if (!Page.IsPostBack)
            {
                txt_start.Text =   DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd");
                txt_end.Text = DateTime.Today.ToString("yyyy-MM-dd");
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // The timestamped name is shared by the sheet, the saved file and the redirect URL, so
            // all three must stay in step.
            string tempFilename = DateTime.Now.ToString("Leave_yyyyMMddhhmmss");
            string staffcode = "";
            DataTable dtitems = new DataTable();

            DateTime dt1 = DateTime.Parse(txt_start.Text);
            DateTime dt2 = DateTime.Parse(txt_end.Text);
            // The range includes both ends: 2024-01-25 to 2024-01-25 gives 1 day, and a 7-day
            // default range gives 8.
            int daysdiff = (dt2 - dt1).Days + 1;//请假总共多少天
            // Day columns start at column N, and GetKey has letters up to AR only, which fits 31
            // days (N is the 1st, AR the 31st).
            if (daysdiff > 31)
            {
                // Both checks register a script under the same key and return before any workbook
                // is built.
                Page.RegisterClientScriptBlock("bad", "<script>alert('日期不能超过31天')</script>");
                return;
            }

            // Together with the 31-day cap, this limits the range to two calendar months. For
            // example, Jan 31 to Mar 1 is only 30 days but has a month difference of 2, so it is
            // rejected.
            if (dt2.Month - dt1.Month > 1)
            {
                Page.RegisterClientScriptBlock("bad", "<script>alert('月份不能超过1个月')</script>");
                return;
            }

            IWorkbook workbook = new XSSFWorkbook();

            var sheet1 = workbook.CreateSheet(tempFilename + ".xlsx");//new sheet

            // Style keys used below are title, prop, default, day, week, monbg1, monbg2 and lv0 to
            // lv10.
            Dictionary<string, ICellStyle> styles = (Dictionary<string, ICellStyle>)createStyles(workbook);


            IRow row0 = sheet1.CreateRow(0);
            row0.HeightInPoints = 30;

            ICell cell = row0.CreateCell(0);
            cell.SetCellValue(txt_start.Text + "~" + txt_end.Text + " 请假明细表");
            cell.CellStyle = styles["title"];
            // The title spans A1:R1 no matter how many day columns follow.
            sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$A$1:$R$1"));



            IRow row = sheet1.CreateRow(1);
            row.HeightInPoints = 20;
            cell = row.CreateCell(2);
            cell.SetCellValue("颜色说明");
            cell.CellStyle = styles["default"];
            // The legend label takes C2:D2, and the leave type names follow in E2 to O2.
            sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$C$2:$D$2"));



            //获取请假类型
            string sqltype = @"   select cnname 
                                  from appform_leavetypes order by issystem  desc, orderid asc  ";
            // At least 11 rows are needed, because rows 0 to 10 are read by index here, in the
            // header row and in GetUserTotal.
            DataSet dstype = DBHelper.Instance.ExeDataSet(sqltype);

            for (int i = 0; i < 11; i++)
            {
                row.HeightInPoints = 20;
                cell = row.CreateCell(4 + i);
                cell.SetCellValue(dstype.Tables[0].Rows[i][0].ToString());
                // Legend entry i uses style lv i, the same colour a day cell gets for leave type
                // number i+1.
                cell.CellStyle = styles["lv" + i];
            }

            row = sheet1.CreateRow(2);
            row.HeightInPoints = 23;
            cell = row.CreateCell(0);
            cell.SetCellValue("姓名与各假种合计");
            cell.CellStyle = styles["prop"];
            // A3:M3 lies over the name, staff code and 11 total columns of the header row below,
            // so the month band can begin at N.
            sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$A$3:$M$3"));



            // Compares year and month joined as text, so this branch runs only when the range
            // crosses into the next month.
            if ("" + dt1.Year + dt1.Month != "" + dt2.Year + dt2.Month)
            {
                //分隔为两个月 左边的month title
                DateTime shangyue = DateTime.Parse(dt1.Year + "-" + dt1.Month + "-1");
            
                //获取月末天数
                DateTime neyue = shangyue.AddMonths(1);
                // The last day of the first month is the first of the next month minus one day,
                // which handles 28-, 30- and 31-day months alike.
                DateTime yueMoDt = neyue.AddDays(-1);
                // Example: 2024-01-25 to 2024-02-05 gives shangyueDays = 7 (Jan 25 to 31) and
                // xiayueDays = 5 (Feb 1 to 5), which add up to daysdiff = 12.
                int shangyueDays = (yueMoDt - dt1).Days + 1;
                int xiayueDays = (dt2 - neyue).Days + 1;

               

                row.HeightInPoints = 20;
                cell = row.CreateCell(13);
                cell.SetCellValue(dt1.Year + "年" + dt1.Month + "月");
                cell.CellStyle = styles["monbg1"];

                //上一月有14天或者以上则合并单元格到最后一天 有14天的情况下就到AA
                char monthYueKey = (char)(78 + shangyueDays - 1);



                // More than 13 days means the first month runs past Z, so the two-letter names
                // from GetKey are used. For 14 days the first month covers N to AA.
                if (shangyueDays > 13)
                {
                    string key = GetKey(shangyueDays);
                   sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$N$3:$" + key + "$3"));//合并左边月份单元格
                    
                    //这种情况下不会存在上月只有一个月的情况
                    cell = row.CreateCell(13 + shangyueDays);
                    cell.SetCellValue(dt2.Year + "年" + dt2.Month + "月");
                    cell.CellStyle = styles["monbg2"];

                    // One column past the first month is where the second month's band starts. It
                    // ends at the column for the total day count.
                    string   endShangKey = GetKey(shangyueDays + 1);
                    string  endXiaKey = GetKey(shangyueDays +  xiayueDays);

                    sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$" + endShangKey + "$3:$" + endXiaKey + "$3"));
                    
                }
                else
                {
                    // When the whole range is 13 days or fewer, both months fit in N to Z, so
                    // plain char arithmetic gives both ends. With the example above, the second
                    // band is U to Y.
                    if (daysdiff <= 13)
                    {
                        sheet1.AddMergedRegion(CellRangeAddress.ValueOf("$N$3:$" + monthYueKey + "$3"));
                         cell = row.CreateCell(13 + shangyueDays);
                        cell.SetCellValue(dt2.Year + "年" + dt2.Month + "月");
                        cell.CellStyle = styles["monbg2"];



                        char beginxiayue = (char)(78 + shangyueDays);
                        //下月的话最多只能从1开始
                        char endxiayue = (char)(78 + daysdiff - 1);


                        sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$" + beginxiayue.ToString() + "$3:$" + endxiayue.ToString() + "$3")); 

                    }
                    else
                    {
                        // Here the first month fits within N to Z, but the whole range reaches AA
                        // or beyond, so the second band's end comes from GetKey.
                        sheet1.AddMergedRegion(CellRangeAddress.ValueOf("$N$3:$" + monthYueKey + "$3"));
                        cell = row.CreateCell(13 + shangyueDays);
                        cell.SetCellValue(dt2.Year + "年" + dt2.Month + "月");
                        cell.CellStyle = styles["monbg2"];

                        // The second month starts at AA when the first fills N..Z.
                        string beginxiayue = shangyueDays < 13 ? ((char)(78 + shangyueDays)).ToString() : GetKey(shangyueDays + 1);
                        //下月的话最多只能从1开始
                        string endxiayue =  GetKey(shangyueDays +  xiayueDays) ;



                        // The end is GetKey(daysdiff), because shangyueDays + xiayueDays equals
                        // daysdiff.
                        sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$" + beginxiayue.ToString() + "$3:$" + endxiayue + "$3"));

                    }
                }



                //单元格从上月月底到下月第xx天
               
             
            }
            else
            {
                // 不足两月   直接正常显示数据

                row.HeightInPoints = 23;
                cell = row.CreateCell(13);
                cell.SetCellValue(dt1.Year + "年" + dt1.Month + "月");
                cell.CellStyle = styles["monbg1"];

                // For a single month the band ends at the column of the last day. For 7 days this
                // is 'T'.
                char newdaysdiff = (char)(78 + daysdiff - 1);

                if (daysdiff > 13)
                {
                   // Past 13 days the second letter is counted from 'A' and joined after a literal
                   // A. For 20 days this gives 'G', so the band runs N3:AG3.
                   newdaysdiff = (char)(65 + daysdiff - 13 - 1);
                    sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$N$3:$A" + newdaysdiff.ToString() + "$3"));//合并月份单元格
                }
                else
                {
                   sheet1.AddMergedRegion(CellRangeAddress.ValueOf(@"$N$3:$" + newdaysdiff.ToString() + "$3"));//合并月份单元格
                }

            }

            // The fourth row holds the column headers. Columns C to M repeat the 11 leave type
            // names in the same order the totals query returns them.
            row = sheet1.CreateRow(3);
            cell = row.CreateCell(0);
            cell.CellStyle = styles["day"];
            cell.SetCellValue("姓名");

            cell = row.CreateCell(1);
            cell.CellStyle = styles["day"];
            cell.SetCellValue("员工号");

            for (int i = 0; i < 11; i++)
            {
                cell = row.CreateCell(i + 2);
                cell.CellStyle = styles["day"];
                cell.SetCellValue(dstype.Tables[0].Rows[i][0].ToString());

            }


            //这里显示31天的数据
            DateTime dtnow = DateTime.Now;
            // One column per day from N onward, labelled with the day of the month. Saturdays and
            // Sundays get the yellow week style.
            for (int i = 0; i < daysdiff; i++)
            {
                dtnow = dt1.AddDays(i);
                cell = row.CreateCell(i + 13);

                if (dtnow.DayOfWeek == DayOfWeek.Saturday || dtnow.DayOfWeek == DayOfWeek.Sunday)
                {
                    cell.CellStyle = styles["week"];

                }
                else
                {
                    cell.CellStyle = styles["day"];
                }
                cell.SetCellValue(dtnow.Day + "日");
            }




            // The totals come back as one row per user: columns 0 and 1 hold name and staff code,
            // and columns 2 to 12 hold the 11 type sums in legend order.
            DataSet dssum = GetUserTotal(dstype);
            DataSet dsdetail = GetUserDetail(dt1, dt2);
            dtitems = dsdetail.Tables[0];
            int j = 0;

            DataView dv = new DataView();

            dtnow = DateTime.Now;
            string datefilter = "";
            string leavetype = "";
            // Data rows start at sheet row index 4, in the order the totals query returns users.
            foreach (DataRow dr in dssum.Tables[0].Rows)
            {
                row = sheet1.CreateRow(4 + j);

                for (int i = 0; i < 13; i++)
                {
                    row.HeightInPoints = 30;
                    cell = row.CreateCell(i);
                    if (i == 0 || i == 1)
                    {
                        cell.CellStyle = styles["default"];
                        cell.SetCellValue(dr[i].ToString());
                        if (i == 1)
                        {
                            // The staff code from column 1 is kept so that the day cells of the
                            // same row can be matched against the detail table.
                            staffcode = dr[i].ToString();
                        }
                    }
                    else
                    {
                        cell.CellStyle = styles["day"];
                        // Users with no leave of a type have a DBNull total, which FormatDt turns
                        // into an empty string.
                        cell.SetCellValue(FormatDt (dr[i]));

                    }
                }


                //这里显示31天的数据

                for (int i = 0; i < daysdiff; i++)
                {
                    leavetype = "";
                    datefilter = "";
                    dtnow = dt1.AddDays(i);
                    // Every day cell is created blank with the default style first, so days
                    // without leave still have formatted cells.
                    cell = row.CreateCell(i + 13);
                    cell.CellStyle = styles["default"];
                    cell.SetCellValue("");


                    // For each user and day, a new view is built over the whole detail table and
                    // filtered by staff code and date.
                    dv = new DataView(dtitems);

                    datefilter = "FromDate=#" + dtnow.ToString("yyyy-M-d") + "# ";
                    
                    dv.RowFilter = " staffcode='" + staffcode + "' and  " + datefilter;
                    if (dv.Count > 0)
                    {
                        // The detail query groups by staff code and day, so the first match holds
                        // that day's summed hours and one leave type.
                        leavetype = dv[0]["leavetype"].ToString();
                        string text = FormatDt(dv[0]["totalhour"]);
                        if (leavetype == "")
                        {
                            cell.CellStyle = styles["default"];
                        }
                        else
                        {
                            // The leave type is a number from 1 to 11 mapped to lv0 to lv10. For
                            // example, "3" gives lv2, the third legend colour. A number outside
                            // that range has no style key.
                            cell.CellStyle = styles["lv" + (int.Parse(leavetype) - 1)];
                        }

                        cell.SetCellValue(text);
                    }

                }


                j++;
            }



            //写入硬盘  
            string fileName = Server.MapPath("../temp/" + tempFilename + ".xls");
            if (workbook is XSSFWorkbook)
            {
                // The workbook is created as XSSFWorkbook, so the name ends in .xlsx, which
                // matches the redirect URL below.
                fileName = fileName + "x";
            }
            FileStream file = new FileStream(fileName, FileMode.Create);
            workbook.Write(file);
            file.Close();

            // The browser downloads the saved file straight from the temp folder.
            Response.Redirect("../temp/" + tempFilename + ".xlsx");

        }

        /// <summary>
        /// Divides the stored value by 60 and shows one decimal: 90 becomes "1.5". A DBNull or
        /// empty value gives "".
        /// </summary>
        public string FormatDt(object i)
        {
            if (i.ToString() == "") return "";
            return (  double.Parse(i.ToString()) / 60).ToString("0.0");
        }

        //根据天数获取结束日期
        private string GetKey(int monthDays)
        {
            // Every call in this class passes a value from 14 to 31, which falls through to the
            // table below.
            if (monthDays <= 13)
            {
                char yueKeyMonth = (char)(65 + monthDays - 13 - 1);
                return yueKeyMonth.ToString();
            }
            else
            {
                // Maps a day count n to the column letter of the n-th column counted from N (sheet
                // index 12 + n). So 14 maps to AA and 31 maps to AR.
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
                    // Values above 31 give an empty name. The 31-day check in the click handler
                    // keeps callers below this.
                    return "";
                }
            }
        }

        // 根据i获取颜色  和EXCEL提供顺序一致(后台)
        private static short GetColor(int i)
        {

            // Index i gives the fill of style lv i, so the legend in row 2 and day cells with
            // leave type i+1 share a colour. Indexes outside 0 to 10 give 0.
            switch (i)
            {
                case 0:
                    return NPOI.SS.UserModel.IndexedColors.Red.Index;
                case 1:
                    return NPOI.SS.UserModel.IndexedColors.LightBlue.Index;
                case 2:
                    return NPOI.SS.UserModel.IndexedColors.Brown.Index;
                case 3:
                    return NPOI.SS.UserModel.IndexedColors.Aqua.Index;
                case 4:
                    return NPOI.SS.UserModel.IndexedColors.LightOrange.Index;
                case 5:
                    return NPOI.SS.UserModel.IndexedColors.Green.Index;
                case 6:
                    return NPOI.SS.UserModel.IndexedColors.Indigo.Index;
                case 7:
                    return NPOI.SS.UserModel.IndexedColors.Orchid.Index;
                case 8:
                    return NPOI.SS.UserModel.IndexedColors.Gold.Index;
                case 9:
                    return NPOI.SS.UserModel.IndexedColors.Pink.Index;
                case 10:
                    return NPOI.SS.UserModel.IndexedColors.Teal.Index;

                default:
                    return 0;
            }
        }


        private static Dictionary<string, ICellStyle> createStyles(IWorkbook wb)
        {
            // Each style gets its own font object, so changing one font does not change the
            // others.
            Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();

            short lightGreen = IndexedColors.Grey50Percent.Index;

            IFont font1 = wb.CreateFont();
            font1.FontHeightInPoints = (short)20;
            font1.Color = IndexedColors.DarkBlue.Index;

            var style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center; //水平居中 
            style.VerticalAlignment = VerticalAlignment.Center;//垂直居中
            style.SetFont(font1);
            // title is the large dark blue centred style used for the merged first row.
            styles.Add("title", style);

            // 主标题
            IFont font3 = wb.CreateFont();
            font3.FontHeightInPoints = (short)9;
            font3.Boldweight = 700;
            font3.Color = NPOI.SS.UserModel.IndexedColors.White.Index;
            font3.FontName = "微软雅黑";

            style = wb.CreateCellStyle();
            style.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.Grey50Percent.Index; //单元格的颜色
            style.FillPattern = FillPattern.SolidForeground;
            style.Alignment = HorizontalAlignment.Center; //水平居中 
            style.VerticalAlignment = VerticalAlignment.Center;//垂直居中
            style.SetFont(font3);
            // prop is white bold text on a solid 50% grey fill, used for the summary band in row
            // 3.
            styles.Add("prop", style);

            //11种类型的header
            for (int i = 0; i < 11; i++)
            {

                IFont fontv = wb.CreateFont();
                fontv.FontHeightInPoints = (short)9;
                fontv.Boldweight = 700;
                fontv.Color = NPOI.SS.UserModel.IndexedColors.White.Index;
                fontv.FontName = "微软雅黑";

                style = wb.CreateCellStyle();
                // Eleven coloured styles lv0 to lv10 are built in GetColor order. Their count must
                // match the 11 leave types read from the database.
                style.FillForegroundColor = GetColor(i);  //单元格的颜色
                style.FillPattern = FillPattern.SolidForeground;
                style.Alignment = HorizontalAlignment.Center; //水平居中 
                style.VerticalAlignment = VerticalAlignment.Center;//垂直居中
                style.SetFont(fontv);
                styles.Add("lv" + i, style);

            }



            // 默认 日期
            IFont font22 = wb.CreateFont();
            font22.FontHeightInPoints = (short)9;
            font22.Color = NPOI.SS.UserModel.IndexedColors.Black.Index;

            var style2 = wb.CreateCellStyle();

            style2.Alignment = HorizontalAlignment.Center; //水平居中 
            style2.VerticalAlignment = VerticalAlignment.Center;//垂直居中
            font22.FontName = "微软雅黑";
            style2.SetFont(font22);

            // default is plain centred black text, used for names, staff codes, the legend label
            // and day cells without a leave type.
            styles.Add("default", style2);


            // 日期标题
            IFont font4 = wb.CreateFont();
            font4.FontHeightInPoints = (short)9;
            font4.Boldweight = 700;
            font4.Color = NPOI.SS.UserModel.IndexedColors.Black.Index;
            font4.FontName = "微软雅黑";

            style = wb.CreateCellStyle();


            style.Alignment = HorizontalAlignment.Center; //水平居中 
            style.VerticalAlignment = VerticalAlignment.Center;//垂直居中

            style.SetFont(font4);
            // day is bold centred black text with no fill, used for column headers, weekday labels
            // and total cells.
            styles.Add("day", style);



            //日期标题 周六周日
            IFont fontWeek = wb.CreateFont();
            fontWeek.FontHeightInPoints = (short)9;
            fontWeek.Boldweight = 700;
            fontWeek.FontName = "微软雅黑";

            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center; //水平居中 
            style.VerticalAlignment = VerticalAlignment.Center;//垂直居中
            style.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.Yellow.Index; //单元格的颜色
            style.FillPattern = FillPattern.SolidForeground;
            style.SetFont(fontWeek);
            // week adds a solid yellow fill, so Saturday and Sunday columns stand out.
            styles.Add("week", style);


            IFont fontMonBg1 = wb.CreateFont();
            fontMonBg1.FontHeightInPoints = (short)9;
            fontMonBg1.Boldweight = 700;
            fontMonBg1.Color = NPOI.SS.UserModel.IndexedColors.Black.Index;
            fontMonBg1.FontName = "微软雅黑";

            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center; //水平居中 
            style.VerticalAlignment = VerticalAlignment.Center;//垂直居中
            style.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.LightYellow.Index; //单元格的颜色
            style.FillPattern = FillPattern.SolidForeground;
            style.SetFont(fontMonBg1);
            // monbg1 and monbg2 give the first and second month bands light yellow and light green
            // fills.
            styles.Add("monbg1", style);


            IFont fontMonBg2 = wb.CreateFont();
            fontMonBg2.FontHeightInPoints = (short)9;
            fontMonBg2.Boldweight = 700;
            fontMonBg2.Color = NPOI.SS.UserModel.IndexedColors.Black.Index;
            fontMonBg2.FontName = "微软雅黑";

            style = wb.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center; //水平居中 
            style.VerticalAlignment = VerticalAlignment.Center;//垂直居中
            style.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.LightGreen.Index; //单元格的颜色
            style.FillPattern = FillPattern.SolidForeground;
            style.SetFont(fontMonBg2);
            styles.Add("monbg2", style);

            return styles;
        }

        /// <summary>
        /// 获取用户各请假类型合计
        /// </summary>
        /// <param name="dstype">请假类型</param>
        /// <returns></returns>
        private DataSet GetUserTotal(DataSet dstype)
        {
           

            // The start is written as yyyy-MM-dd. The end is moved one day later, so the "fromdate
            // < dateto" test takes in the whole last day.
            string datefrom = DateTime.Parse(txt_start.Text).ToString("yyyy-MM-dd");
           
            DateTime toDate = DateTime.Parse(txt_end.Text).AddDays(1);
            string dateto = toDate.ToString();

            DataSet ds = dstype;

            // The 11 type names are used both as text labels in the union branches and as bare
            // column names in the PIVOT list. They must therefore work as unquoted SQL
            // identifiers.
            string type1 = ds.Tables[0].Rows[0][0].ToString();
            string type2 = ds.Tables[0].Rows[1][0].ToString();
            string type3 = ds.Tables[0].Rows[2][0].ToString();
            string type4 = ds.Tables[0].Rows[3][0].ToString();
            string type5 = ds.Tables[0].Rows[4][0].ToString();
            string type6 = ds.Tables[0].Rows[5][0].ToString();
            string type7 = ds.Tables[0].Rows[6][0].ToString();
            string type8 = ds.Tables[0].Rows[7][0].ToString();
            string type9 = ds.Tables[0].Rows[8][0].ToString();
            string type10 = ds.Tables[0].Rows[9][0].ToString();
            string type11 = ds.Tables[0].Rows[10][0].ToString();

            // Each union branch sums hours for one flag column and tags them with the type name at
            // the same position, so the leave type order must match the flag order. PIVOT turns
            // these into one column per type, and the left join keeps users who have no leave.
            string strsql = @"
     select users_users.displayname, users_users.staffcode,XX.*
   from users_users left join 
   (
  select     " + type1 + "," + type2 + "," + type3 + "," + type4 + "," + type5 + "," + type6 + "," + type7 + "," + type8 + "," + type9 + "," + type10 + "," + type11 + @" , staffcode  
  from
  
  ( select displayname, staffcode,时长,请假类型 from (

 select displayname, staffcode,  SUM(TotalHour) as 时长, '" + type1 + @"' as 请假类型 from   v_leavelists where    fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_annulleave=1 group by displayname,staffcode 
 union all 
  select displayname, staffcode, SUM(TotalHour) as 时长, '" + type2 + @"' as 请假类型     from   v_leavelists where    fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_sickleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode, SUM(TotalHour) as  时长,  '" + type3 + @"'  as 请假类型 from   v_leavelists where   fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_workingoffleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + type4 + @"' as 请假类型 from   v_leavelists where    fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_workinjuryleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + type5 + @"'  as 请假类型 from   v_leavelists where    fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_casualleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + type6 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_funeralleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode, SUM(TotalHour) as  时长,  '" + type7 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_childbearingleave=1 group by displayname,staffcode 
 union all 
  select displayname, staffcode, SUM(TotalHour) as  时长,  '" + type8 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_pleaveleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + type9 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_marriageleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode,  SUM(TotalHour) as  时长,  '" + type10 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_travelleave=1 group by displayname,staffcode 
 union all 
 select displayname, staffcode, SUM(TotalHour) as  时长,  '" + type11 + @"'  as 请假类型 from   v_leavelists where     fromdate>='" + datefrom + @"' and fromdate<'" + dateto + @"' and app_other=1 group by displayname,staffcode 
) T1
  ) as TB
  
  PIVOT(Sum(时长)  FOR 请假类型 IN  (" + type1 + "," + type2 + "," + type3 + "," + type4 + "," + type5 + "," + type6 + "," + type7 + "," + type8 + "," + type9 + "," + type10 + "," + type11 + @"))  T2  )  XX on users_users.StaffCode=XX.staffcode  ";

            // Result column order is displayname, staffcode and then XX.*, which starts with the
            // 11 pivoted types. The click handler reads those as columns 2 to 12.
            DataSet dsReturn = DBHelper.Instance.ExeDataSet(strsql);


            return dsReturn;

        }


        //获取详细的用户请假数据
        private DataSet GetUserDetail(DateTime dt1, DateTime dt2)
        {
            //设置到结束那一天
            dt2 = dt2.AddDays(1);

            // CONVERT style 23 turns FromDate into a yyyy-mm-dd text date, so rows are grouped per
            // staff code per calendar day. Min(AppText) picks one leave type when a day has
            // several.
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
 where FromDate>='" + dt1 + @"' and FromDate<'" + dt2 + @"' 
  
group by staffcode,CONVERT(varchar(100), FromDate, 23)


) T
on users_users.staffcode=T.StaffCode order by  users_users.StaffCode asc ";

            // The left join also returns users with no leave in the range, with null FromDate.
            // These never pass the date filter in the click handler.
            return DBHelper.Instance.ExeDataSet(sql);


        }

    }
}
