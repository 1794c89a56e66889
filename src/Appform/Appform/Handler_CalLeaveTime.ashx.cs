/*
 * Works out how many working minutes a leave request covers between the request times dt1 and dt2,
 * and writes that number back as the response. CalLeaveTimeSpan loads two things in one batch: the
 * morning and afternoon work windows from the first appform_workcalendar row, and the special
 * dates from appform_sday. It then either measures a single day or walks every calendar day in the
 * range. Each partial day goes through GetSameDayTimeSpan, which checks isWorkDay and adds the
 * overlaps that Get2TimeSpan finds with each window. Whole middle days add the full-day length
 * when they are working days.
 */
using System;
using System.Linq;
using System.Data; 
using System.Data.SqlClient;
using System.Data.Sql;
using System.Web;
using DNTUtils; 

namespace Appform.Appform
{
    public class Handler_CalLeaveTime : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            // Only the cmd value CalLeaveTimeSpan produces output; any other or missing value
            // leaves the response empty.
            string cmd = context.Request["cmd"];
            switch (cmd)
            {
              
                case "CalLeaveTimeSpan"://计算请假时差
                    double b = CalLeaveTimeSpan(context);
                    context.Response.Write(b);
 
                    break;
               


            }
        }




        /// <summary>
        /// 计算请假工作时差
        /// </summary>
        public double CalLeaveTimeSpan(HttpContext context)
        {

            // Both times must parse with DateTime.Parse, or the request fails before any database
            // work.
            DateTime dt1 = DateTime.Parse(context.Request["dt1"]);
            DateTime dt2 = DateTime.Parse(context.Request["dt2"]);
            string staffcode = context.Request["staffcode"];

            DateTime dtbase;

            double timespan = 0;//20151231  定义时间跨度


            object oholidaycross = 1;

            #region

             

                    // Tables[0] holds the work calendar, and only its first row is read; Tables[1]
                    // holds the special dates that override the weekend rule.
                    string sql1=" select top 1 * from appform_workcalendar;  select   sdate, isworkday from appform_sday";

                    DataSet ds = DBHelper.Instance.ExeDataSet(sql1);

                    //工作日时间表
                    DataTable dt_base = ds.Tables[0];      //工作日

                    DataTable tb_sday = ds.Tables[1];//特殊日期

                    // The calendar needs at least one row; these columns are time-of-day strings
                    // that are appended to a date before parsing.
                    string dtfrom1 = dt_base.Rows[0]["dtfrom1"].ToString();
                    string dtto1 = dt_base.Rows[0]["dtto1"].ToString();

                    string dtfrom2 = dt_base.Rows[0]["dtfrom2"].ToString();
                    string dtto2 = dt_base.Rows[0]["dtto2"].ToString();

                    DateTime dateBase1;
                    DateTime dateBase2;
                    DateTime dateBase3;
                    DateTime dateBase4;

                    #region 构造上下午上下班时间


                    string baseday = "";
                    // Today's date only anchors the time strings so the window lengths can be
                    // measured; it does not change unit.
                    baseday = DateTime.Today.ToString("yyyy-MM-dd");

                    //取当前日期

                    dateBase1 = DateTime.Parse(baseday + " " + dtfrom1);
                    dateBase2 = DateTime.Parse(baseday + " " + dtto1);
                    dateBase3 = DateTime.Parse(baseday + " " + dtfrom2);
                    dateBase4 = DateTime.Parse(baseday + " " + dtto2);

                    // Minutes in one full working day, the sum of both windows; for example,
                    // 08:30–12:00 and 13:00–17:30 give 210 + 270 = 480.
                    double unit = (dateBase2-dateBase1).TotalMinutes+(dateBase4-dateBase3).TotalMinutes;

                    #endregion

                    //单天
                    if (dt1.Date == dt2.Date)
                    {
                        baseday = dt1.ToString("yyyy-MM-dd");

                        //取当前日期

                        dateBase1 = DateTime.Parse(baseday + " " + dtfrom1);
                        dateBase2 = DateTime.Parse(baseday + " " + dtto1);
                        dateBase3 = DateTime.Parse(baseday + " " + dtfrom2);
                        dateBase4 = DateTime.Parse(baseday + " " + dtto2);


                        return GetSameDayTimeSpan(dt1, dt2, dateBase1, dateBase2, dateBase3, dateBase4, tb_sday);           
                       

                    }

                    //跨天
                    else
                    {
                      
                        // Runs once for each calendar day from dt1's date through dt2's date
                        // inclusive. If dt2's date is earlier, the count is negative, the loop
                        // never runs and 0 is returned. With the windows above, Monday 10:00 to
                        // Wednesday 15:00 gives Monday 120 + 270 = 390, Tuesday 480 and Wednesday
                        // 210 + 120 = 330, for 1200 minutes.
                        for (int i = 0; i <= (dt2.Date - dt1.Date).Days; i++)
                        {
                            if (i == 0)//开始第1天
                            {
                                 

                                baseday = dt1.AddDays(0).ToString("yyyy-MM-dd");

                                //取当前日期

                                dateBase1 = DateTime.Parse(baseday + " " + dtfrom1);
                                dateBase2 = DateTime.Parse(baseday + " " + dtto1);
                                dateBase3 = DateTime.Parse(baseday + " " + dtfrom2);
                                dateBase4 = DateTime.Parse(baseday + " " + dtto2);

                                // The first day is measured from dt1 to the end of the afternoon
                                // window, and the last day from the start of the morning window to
                                // dt2.
                                DateTime ddt2 = dateBase4;//基准时间单天连续 

                                 timespan += GetSameDayTimeSpan(dt1, ddt2, dateBase1, dateBase2, dateBase3, dateBase4, tb_sday);


                            }
                            else if (i == (dt2.Date - dt1.Date).Days)//结束最后一天
                            {
                                 


                                baseday = dt1.AddDays(i).ToString("yyyy-MM-dd");

                                //取当前日期

                                dateBase1 = DateTime.Parse(baseday + " " + dtfrom1);
                                dateBase2 = DateTime.Parse(baseday + " " + dtto1);
                                dateBase3 = DateTime.Parse(baseday + " " + dtfrom2);
                                dateBase4 = DateTime.Parse(baseday + " " + dtto2);

                                DateTime ddt1 = dateBase1;//基准时间单天连续 

                                timespan += GetSameDayTimeSpan(ddt1, dt2, dateBase1, dateBase2, dateBase3, dateBase4, tb_sday);

                            }
                            else//中间天
                            {
                                 
                                // Middle days count as a whole working day or as nothing; no times
                                // are compared for them.
                                dtbase = dt1.AddDays(i);

                                if (isWorkDay(dtbase, tb_sday))//如果是工作日
                                {

                                    timespan += unit;
                                }
                                else//不是工作日
                                {
                                    timespan += 0;
                                }



                            }


                        }

                        return timespan;


                    }

           
                
            
 
            #endregion

        }


        #region 工作日判断



        /// <summary>
        /// The special-date table is checked first, so a configured row wins over the weekday rule:
        /// a listed weekend with isworkday 1 counts as working, and a listed weekday with any other
        /// value does not. The filter is set on the table's shared DefaultView and replaced on
        /// every call.
        /// </summary>
        public bool isWorkDay(DateTime dt,DataTable table)
        {
            bool isworkday = false;
            DataView dv = table.DefaultView;

            // The # delimiters make the DataView compare sdate as a date literal.
            dv.RowFilter = " sdate=#" + dt.ToString("yyyy-MM-dd") + "#";
            if (dv.Count > 0)
            {
                isworkday = dv[0]["isworkday"].ToString() == "1" ? true : false;
                return isworkday;
            }

            //如果表中没有配置，那么就根据周六周末判断
            else {

                //周六周日不是工作日
                if (dt.DayOfWeek == DayOfWeek.Saturday || dt.DayOfWeek == DayOfWeek.Sunday)
                {
                    return false;
                }
                else {
                    return true;
                }
            }

        }


        #endregion

        #region 同一天计算


        /// <summary>
        /// 同一天计算
        /// </summary>
        public double GetSameDayTimeSpan(DateTime dt1, DateTime dt2, DateTime base1, DateTime base2, DateTime base3,DateTime base4, DataTable table)
        {

            // Only dt1's date is checked, so both times passed in must fall on the same day.
            if (isWorkDay(dt1, table))//如果是工作日
            {
              // The morning and afternoon overlaps are added separately, so the gap between
              // dateBase2 and dateBase3 never counts.
              return  Get2TimeSpan(dt1,dt2,base1,base2)+Get2TimeSpan(dt1,dt2,base3,base4);
            }
            else
            { 
              return 0.0;
            }
 
        }

        #endregion


        #region 20151231    两个时间的时间差


        /// <summary>
        /// Returns the minutes where the range dt1–dt2 overlaps the window dt3–dt4: 0 when they do
        /// not meet, otherwise the time from the later start to the earlier end. For 10:00–15:00
        /// against 13:00–17:30, the third test matches and returns 15:00 − 13:00 = 120.
        /// </summary>
        private double Get2TimeSpan(DateTime dt1, DateTime dt2, DateTime dt3, DateTime dt4)
        {
 
            if (dt4 <= dt1) return 0;
            else if (dt3 >= dt2) return 0;
            else if (dt1 >= dt3 && dt1 <= dt4 && dt4 <= dt2)
                return ((dt4 - dt1).TotalMinutes);
            else if (dt1 <= dt3 && dt3 <= dt2 && dt2 <= dt4)
                return ((dt2 - dt3).TotalMinutes);
            else if (dt1 <= dt3 && dt4 <= dt2)
                return ((dt4 - dt3).TotalMinutes);
            else return ((dt2 - dt1).TotalMinutes);
        }

        #endregion
 
 

        /// <summary>
        /// False means ASP.NET does not reuse this handler instance for another request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
