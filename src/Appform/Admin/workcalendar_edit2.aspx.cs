/*
 * Edits one work-calendar record and draws a month grid for it. Page_Load takes the record id from
 * the query string, or 1 when it is absent. On first load it fills the time, year and month lists
 * and loads the record into the form. On every request it reloads that year's special-day rows
 * into dbcal. Bind builds the month as an HTML table string in lbl_calendar and asks getDay, isspe
 * and getChn for each cell's date, workday or rest marker, and holiday, solar-term or lunar-day
 * label. The year and month handlers rebuild the grid, and btnSave writes the name and the four
 * times back.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;
using System.Globalization;


namespace Appform.Admin
{
    public partial class WorkCalendar_Edit2 : AdmBase
    {

        /// <summary>
        /// Record id from the query string, set on every request in Page_Load and used by the load,
        /// reload and save queries.
        /// </summary>
        public int calid = 0;
     
        /// <summary>
        /// Special-day rows of calid for the selected year. Page_Load fills it on each request, and
        /// a year change fills it again. isspe reads it while Bind runs, so it must be loaded
        /// before Bind.
        /// </summary>
        DataSet dbcal = new DataSet();


        #region 变量
        /// <summary>
        /// 农历日期的十位(初、十、廿、三)
        /// </summary>
        private static string[] tensPrefixes = new string[] { "初", "十", "廿", "三" };
        /// <summary>
        /// 农历日期的个位
        /// </summary>
        private static string[] numerals = new string[] { "一", "二", "三", "四", "五", "六", "七", "八", "九", "十" };

        /// <summary>
        /// Both fields are static, so both files are read once when the class is first initialized,
        /// and MapPath needs a current request at that time. getChn looks for lines starting with
        /// "Chinaholidays[month,day]=" here and "holidays[month,day]=" in westCal, and uses the
        /// text after the '=' as the label.
        /// </summary>
        static string[] cnCal = File.ReadAllLines(HttpContext.Current.Server.MapPath("~/app_data/cn_cal.txt"));
        static string[] westCal = File.ReadAllLines(HttpContext.Current.Server.MapPath("~/app_data/west_cal.txt"));

        #endregion



        protected void Page_Load(object sender, EventArgs e)
        {

            if (Request.QueryString["id"]!=null)
            {
                // int.Parse throws on a non-numeric id, so the id must be digits.
                calid = int.Parse( Request.QueryString["id"]);
            }
            else
            {
                calid = 1;
            }


            if (!Page.IsPostBack)
            {
                Helper.FillTimes(ddl_from1);

                Helper.FillTimes(ddl_from2);

                Helper.FillTimes(ddl_to1);

                Helper.FillTimes(ddl_to2);

              
                // Years and months are added before the Text assignments below, which select
                // today's year and month. BindYear covers three years either side, so today's year
                // is always in the list.
                BindYear();
                BindMonth();

                ddl_year.Text = DateTime.Today.Year.ToString();

                ddl_month.Text = DateTime.Today.Month.ToString();

                // The record must exist, because Rows[0] is read without a check.
                string strsql = " select * from appform_workcalendar where id=" + calid;

                DataSet ds = DBHelper.Instance.ExeDataSet(strsql);

                txt_calname.Text = ds.Tables[0].Rows[0]["calname"].ToString();


                // Each stored time must equal a value Helper.FillTimes already put in the list,
                // because FindByValue returns null when no item matches.
                ddl_from1.Items.FindByValue(ds.Tables[0].Rows[0]["dtfrom1"].ToString()).Selected=true;
                ddl_to1.Items.FindByValue(ds.Tables[0].Rows[0]["dtto1"].ToString()).Selected =true;
                ddl_from2.Items.FindByValue(ds.Tables[0].Rows[0]["dtfrom2"].ToString()).Selected=true;
                ddl_to2.Items.FindByValue(ds.Tables[0].Rows[0]["dtto2"].ToString()).Selected=true ;

            }




            // This also runs on postbacks, after the posted year is restored, so isspe sees the
            // selected year's rows in the change handlers that run after Page_Load.
            dbcal = DBHelper.Instance.ExeDataSet(" select * from appform_sday where  calid=" + calid + " and  YEAR(sdate)=" + ddl_year.SelectedItem.Text + "");

            if (!Page.IsPostBack)
            {
                // The grid is drawn here only on first load; on a postback the change handlers
                // redraw it.
                Bind(ddl_year.SelectedItem.Text, ddl_month.SelectedItem.Text);
            }

        }

        #region 绑定日历

        public void Bind(string year, string month)
        {

            // Builds the first day of the month as text, e.g. "2024-3-1".
            DateTime datetime = DateTime.Parse(year + "-" + month + "-1");

            //datetime的月份天数
            int lastday = (int)((datetime.AddMonths(1) - datetime).TotalDays);

            //datetime为星期几
            int dayindex = (int)datetime.DayOfWeek;

            string table = "<table id=tbl_cal ><tbody>";

            // Columns run Monday to Sunday, so the last two columns are the weekend.
            table += ("<tr><th>一</th><th>二</th><th>三</th><th>四</th><th>五</th><th class='weekend'>六</th><th class='weekend'>日</th></tr>");
            string trs = "";
            int day = 1;

            // Six rows fit any month: a 31-day month starting on Sunday puts 1 day in the first
            // row and 30 in the next five. Rows after the last day stay as an empty <tr></tr>.
            for (int row = 0; row < 6; row++)
            {
                trs = "<tr>";

                if (row == 0)
                {
                    // DayOfWeek counts Sunday as 0, so it becomes 7 and dayindex becomes the
                    // Monday-based column 1 to 7.
                    if (dayindex == 0)
                    {
                        dayindex = 7;
                    }

                    trs += GetFirstRow(dayindex);
                    // The first row held days 1 to 8 - dayindex, so the next day is 9 - dayindex.
                    // A month starting on Wednesday (3) fills days 1 to 5 and continues at 6.
                    day = 9 - dayindex;
                }
                else
                {
                    // 其余各行的 7个单元格
                    for (int i = 1; i < 8; i++)
                    {
                        // Past the last day no cells are written, so the final row may be short.
                        if (day <= lastday)
                        {
                            if (i == 6 || i == 7)
                            {
                                // The cell id and the inner div id carry the day number, and
                                // data-day holds the getDay date. The isspe marker and the getChn
                                // label sit beside the number.
                                trs += "<td id=id_" + day + " data-day=" + getDay(day) + "><div id=_div" + day + " class=tdrelative>" + isspe(day) + " <span class=day-weekend>" + day + " </span><span class=chn>" + getChn(day) + "</span> </div></td>";
                            }
                            else
                            {
                                trs += "<td id=id_" + day + " data-day=" + getDay(day) + "><div  id=_div" + day + "  class=tdrelative> " + isspe(day) + " <span class=day-day>" + day + "</span> <span class=chn>" + getChn(day) + "</span>   </div></td>";
                            }
                            day++;
                        }
                    }

                }
                trs += "</tr>";
                table += trs;
            }

            table += "</tbody></table>";

            lbl_calendar.Text = table;
        }





        /// <summary>
        /// 第一个行的数据
        /// </summary>
        /// <param name="dayIndex">星期几</param>
        /// <returns></returns>
        public string GetFirstRow(int dayIndex)
        {
            // dayIndex - 1 blank cells come before day 1, then days 1 to 8 - dayIndex fill the
            // row. For example, dayIndex 3 gives two blanks and days 1 to 5.
            string s = "";
            string s2 = "";
            for (int i = 1; i < dayIndex; i++)
            {
                s += "<td>&nbsp;</td>";
            }
            for (int j = 1; j <= 8 - dayIndex; j++)
            {
                // The last two cells of the row are Saturday and Sunday. With dayIndex 3, j = 4
                // gives 1 and j = 5 gives 0.
                if (8 - dayIndex - j == 0 || 8 - dayIndex - j == 1)
                {
                    s2 += "<td  id=id_" + j + " data-day=" + getDay(j) + "><div id=_div" + j + " class=tdrelative> " + isspe(j) + "<span class='day-weekend'>" + j + "</span><span class=chn>" + getChn(j) + "</span> </div></td>";
                }
                else
                {
                    s2 += "<td  id=id_" + j + " data-day=" + getDay(j) + "><div id=_div" + j + " class=tdrelative>" + isspe(j) + "<span class='day-day'>" + j + "</span><span class=chn>" + getChn(j) + "</span> </div></td>";
                }

            }
            return s + s2;
        }



        public string getDay(int d)
        {
            // Returns unpadded "year-month-day" text such as "2024-3-5". getChn parses it and
            // isspe matches it against sdate, so the selected lists decide the date, not Bind's
            // arguments.
            return ddl_year.SelectedItem.Text + "-" + ddl_month.SelectedItem.Text + "-" + d;
        }

        public string getChn(int d)
        {
            // Gregorian holidays are checked first, then lunar holidays, then solar terms, and the
            // lunar day name is the fallback. The first match wins, and each call scans both
            // holiday lists line by line.
            System.DateTime dt = DateTime.Parse(getDay(d));


            ChineseLunisolarCalendar cc = new ChineseLunisolarCalendar();
            int monthC = cc.GetMonth(dt);
            int dayC = cc.GetDayOfMonth(dt);
            int leapMonth = cc.GetLeapMonth(cc.GetYear(dt));
            // Example: with GetLeapMonth 5, month ordinal 5 becomes 0 and ordinal 8 becomes 7.
            if (leapMonth > 0 && monthC >= leapMonth)
            {
                // The leap month repeats the month before it and holds no holiday; the months after it count one less.
                monthC = monthC == leapMonth ? 0 : monthC - 1;
            }

            foreach (string str in westCal)
            {

                // Matches on Gregorian month and day without padding, e.g. "holidays[10,1]=".
                if (str.StartsWith("holidays[" + dt.Month + "," + dt.Day + "]="))
                {
                    return "<span class=r>" + str.Split('=')[1] + "</span>";
                }
            }

            foreach (string str in cnCal)
            {

                // Lunar month numbers as in the holiday list, the leap month left out.
                if (str.StartsWith("Chinaholidays[" + monthC + "," + dayC + "]="))
                {
                    return "<span class=r>" + str.Split('=')[1] + "</span>";
                }
            }


            // An empty string means no solar term falls on this date.
            string chinaday = ChineseTwentyFourDay(dt);
            if (chinaday != "")
            {
                return "<span class=r>" + chinaday + "</span>";
            }
            else
                return GetChineseDateTime(dt);
        }



        public string isspe(int d)
        {
            string s = getDay(d);
            DataView dv = new DataView(dbcal.Tables[0]);
            // The filter compares sdate with the unpadded getDay text.
            dv.RowFilter = "sdate='" + s + "'";
            // The first matching row decides: isworkday "1" gives the 班 marker, and any other
            // value gives the 休 marker. No matching row gives an empty string.
            if (dv.Count > 0)
            {
                if (dv[0]["isworkday"].ToString() == "1")
                {
                    return "<div class=sb>班</div>";
                }
                else
                {
                    return "<div class=xj>休</div>";
                }
            }
            else
                return "";
        }

        public static string ChineseTwentyFourDay(System.DateTime date1)
        {
            string[] lunarString = {"小寒","大寒","立春","雨水","惊蛰" ,"春分",
"清明","谷雨","立夏","小满","芒种",
"夏至","小暑","大暑","立秋","处暑",
"白露","秋分","寒露","霜降","立冬",
"小雪","大雪","冬至"};
            int[] Ldata = { 0, 21208, 42467, 63836, 85337, 107014,
   128867, 150921, 173149, 195551, 218072, 240693, 263343, 285989,
   308563, 331033, 353350, 375494, 397447, 419210, 440795, 462224, 483532, 504758 };
            DateTime dtBase = new DateTime(1900, 1, 6, 2, 5, 0);

            string str = "";

            int y = date1.Year;
            // For the date's year, each of the 24 entries becomes a moment: dtBase plus 525948.76
            // minutes for each year since 1900, plus its Ldata offset. The first moment on the
            // same day of the year names the date; otherwise the result stays empty.
            for (int i = 1; i <= 24; i++)
            {
                double ct = 525948.76 * (y - 1900) + Ldata[i - 1];
                DateTime dt = dtBase.AddMinutes(ct);
                if (dt.DayOfYear == date1.DayOfYear)
                {
                    str = lunarString[i - 1];
                    break;
                }
            }
            return str;
        }

        public string GetChineseDateTime(System.DateTime datetime)
        {
            System.Globalization.ChineseLunisolarCalendar clc1 = new ChineseLunisolarCalendar();


            //返回不同年份农历日期
            int d = clc1.GetDayOfMonth(datetime);
            // Days map through the tens and units tables: 1 gives 初一, 10 gives 初十, 15 gives 十五 and
            // 21 gives 廿一. Days 20 and 30 are written units first, as 二十 and 三十.
            if (d > 0 && d < 32)
            {
                if (d != 20 && d != 30)
                    return tensPrefixes[(d - 1) / 10] + numerals[(d - 1) % 10];
                else
                    return numerals[((d - 1) / 10)] + tensPrefixes[1];
            }
            else
                throw new ArgumentOutOfRangeException("无效的日!");
        }

        #endregion

        protected void ddl_year_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new year needs its own special-day rows before the grid is redrawn.
            dbcal = DBHelper.Instance.ExeDataSet(" select * from appform_sday where  calid=" + calid + " and YEAR(sdate)=" + ddl_year.SelectedItem.Text);
            Bind(ddl_year.SelectedItem.Text, ddl_month.SelectedItem.Text);
        }

        protected void ddl_month_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The month stays within the year that dbcal already holds, so only the grid is
            // redrawn.
            Bind(ddl_year.SelectedItem.Text, ddl_month.SelectedItem.Text);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // SqlText doubles the quotes in each text value, and calid is the integer parsed in
            // Page_Load.
            string strsql = " update appform_workcalendar set   calname='" + SqlText(txt_calname.Text) + "', dtfrom1='" + SqlText(ddl_from1.SelectedItem.Value) + "',dtto1='" + SqlText(ddl_to1.SelectedItem.Value) + "', dtfrom2='" + SqlText(ddl_from2.SelectedItem.Value) + "',dtto2='" + SqlText(ddl_to2.SelectedItem.Value) + "'   where id=" + calid;

            DBHelper.Instance.ExeScalar(strsql);
            Helper.Result(this, "操作成功");

        }

        /// <summary>
        /// SQL 字符串转义
        /// </summary>
        private static string SqlText(string s)
        {
            // Doubles single quotes, so "it's" becomes "it''s"; null gives an empty string.
            return s == null ? "" : s.Replace("'", "''");
        }


        /**//// <summary>
        /// 绑定年份
        /// </summary>
        public void BindYear()
        {
            //获取当前时间的年份
            int currentYear = DateTime.Now.Year;

            //为下拉框添加7项
            for (int i = -3; i < 4; i++)
            {
                // Adds seven years, from three before to three after the current year, e.g. 2021
                // to 2027 for 2024.
                ddl_year.Items.Add((currentYear + i).ToString());
            }
        }

        /**//// <summary>
        /// 绑定月份
        /// </summary>
        public void BindMonth()
        {
            //为下拉框添加12项
            for (int i = 1; i < 13; i++)
            {



                // Month numbers are unpadded to match DateTime.Month.ToString(), which selects
                // today's month, and the format getDay builds.
                ddl_month.Items.Add(i.ToString());
            }
        }
    }
}
