/*
 * Computes how many working minutes a leave request covers between two date-times, using one work
 * calendar that defines two daily work periods plus per-date workday overrides. The handler
 * dispatches on cmd, and CalLeaveTimeSpan loads the calendar once and splits the range into a
 * first day, full middle days and a last day. Each partial day goes through GetSameDayTimeSpan,
 * which checks isWorkDay and sums the overlaps that Get2TimeSpan returns. isWorkDay reuses the
 * override table's DefaultView, so every call replaces the previous row filter.
 */
using System;
using System.Web;
using System.Data;

namespace Appform.Appform
{
    public class CalLeaveTime : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string cmd = context.Request["cmd"];
            // Any other or missing cmd writes nothing, which leaves the response body empty.
            switch (cmd)
            {
                case "CalLeaveTimeSpan":
                    double val = CalLeaveTimeSpan(context);
                    context.Response.Write(val);
                    break;
            }
        }



        public double CalLeaveTimeSpan(HttpContext context)
        {
            DateTime dt1 = DateTime.Parse(context.Request["dt1"]);
            DateTime dt2 = DateTime.Parse(context.Request["dt2"]);
            DateTime endtemp;
            string staffcode = context.Request["staffcode"];
            double sum = 0;

            // The calendar id is fixed at 1, so every request uses the same work periods and
            // overrides.
            Object calid = 1;

            //获取作息时间表
            string sql = @"
 select top 1 * from appform_workcalendar  where  id=" + calid + @" ;  
 select   sdate, isworkday from appform_sday where calid=" + calid + @" ";
            // The batch returns two result sets: the calendar row with the period bounds, and
            // every override date with its isworkday flag for that calendar.
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            DataTable dt = ds.Tables[0];
            DataTable dtdays = ds.Tables[1];


            // Rows[0] needs the calendar row to exist; with no row the indexer throws and the
            // request fails.
            string timefrom1 = dt.Rows[0]["dtfrom1"].ToString();
            string timeto1 = dt.Rows[0]["dtto1"].ToString();
            string timefrom2 = dt.Rows[0]["dtfrom2"].ToString();
            string timeto2 = dt.Rows[0]["dtto2"].ToString();

            DateTime basetime1;
            DateTime basetime2;
            DateTime basetime3;
            DateTime basetime4;

            string tempdatestring = "";
            // Today's date only anchors the time strings so that the period lengths can be
            // subtracted.
            tempdatestring = DateTime.Today.ToString("yyyy-MM-dd");
            basetime1 = DateTime.Parse(tempdatestring + " " + timefrom1);
            basetime2 = DateTime.Parse(tempdatestring + " " + timeto1);
            basetime3 = DateTime.Parse(tempdatestring + " " + timefrom2);
            basetime4 = DateTime.Parse(tempdatestring + " " + timeto2);
            // With periods 09:00-12:00 and 13:00-18:00 this gives 180 + 300 = 480 minutes, which
            // is what each full middle workday adds.
            double worktimeofday = (basetime2 - basetime1).TotalMinutes + (basetime4 - basetime3).TotalMinutes;

            // A range inside one day is clipped against that day's two periods directly, with no
            // loop.
            if (dt1.Date == dt2.Date)
            {
                tempdatestring = dt1.ToString("yyyy-MM-dd");
                basetime1 = DateTime.Parse(tempdatestring + " " + timefrom1);
                basetime2 = DateTime.Parse(tempdatestring + " " + timeto1);
                basetime3 = DateTime.Parse(tempdatestring + " " + timefrom2);
                basetime4 = DateTime.Parse(tempdatestring + " " + timeto2);
                return GetSameDayTimeSpan(dt1, dt2, basetime1, basetime2, basetime3, basetime4, dtdays);

            }



            // If dt2 falls on an earlier date than dt1, days is negative, the loop never runs and
            // the result is 0.
            int days = (dt2.Date - dt1.Date).Days;
            for (int i = 0; i <= days; i++)
            {
                if (i == 0)
                {
                    tempdatestring = dt1.AddDays(i).ToString("yyyy-MM-dd");
                    basetime1 = DateTime.Parse(tempdatestring + " " + timefrom1);
                    basetime2 = DateTime.Parse(tempdatestring + " " + timeto1);
                    basetime3 = DateTime.Parse(tempdatestring + " " + timefrom2);
                    basetime4 = DateTime.Parse(tempdatestring + " " + timeto2);
                    // The first day counts from dt1 to the end of the second period, so the part
                    // of that day before dt1 is excluded.
                    endtemp = basetime4;//这天结束时间
                    sum += GetSameDayTimeSpan(dt1, endtemp, basetime1, basetime2, basetime3, basetime4, dtdays);

                }
                else if (i == days)
                {
                    tempdatestring = dt1.AddDays(i).ToString("yyyy-MM-dd");
                    basetime1 = DateTime.Parse(tempdatestring + " " + timefrom1);
                    basetime2 = DateTime.Parse(tempdatestring + " " + timeto1);
                    basetime3 = DateTime.Parse(tempdatestring + " " + timefrom2);
                    basetime4 = DateTime.Parse(tempdatestring + " " + timeto2);
                    endtemp = basetime1;//基准时间设为这天开始时间
                    // The last day counts from the start of the first period up to dt2.
                    sum += GetSameDayTimeSpan(basetime1, dt2, basetime1, basetime2, basetime3, basetime4, dtdays);
                }
                else
                {
                    // Middle days ignore clock times and add the whole day's minutes, but only
                    // when the date is a workday.
                    endtemp = dt1.AddDays(i);

                    if (isWorkDay(endtemp, dtdays)) //是工作日
                    {
                        sum += worktimeofday;
                    }
                    else
                    {
                        sum += 0;
                    }

                }
            }
            return sum;



        }

        /// <summary>
        /// 判断某天是否是工作日
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool isWorkDay(DateTime dt, DataTable table)
        {

            bool res = false;
            DataView dv = table.DefaultView;
            // The date is matched as a DataTable filter date literal in yyyy-MM-dd form, and
            // setting RowFilter on DefaultView changes the table's shared view for every later
            // call.
            dv.RowFilter = " sdate=#" + dt.ToString("yyyy-MM-dd") + "#";
            if (dv.Count > 0)
            {
                // An override row wins over the weekday: only an isworkday value of "1" counts as
                // a workday, so a Saturday marked 1 is worked and a Monday marked otherwise is
                // not.
                res = dv[0]["isworkday"].ToString() == "1" ? true : false;
                return res;
            }
            else if (dt.DayOfWeek == DayOfWeek.Saturday || dt.DayOfWeek == DayOfWeek.Sunday)   //节假日非工作日,不点休假时间
            {
                return false;
            }
            // Dates without an override fall back to Monday through Friday as workdays.
            return true;
        }

        /// <summary>
        /// 在一个相同日期下的休假时间计算
        /// </summary>
        /// <param name="dt1">开始时间</param>
        /// <param name="dt2">结束时间</param>
        /// <param name="table"></param>
        /// <returns></returns>
        public double GetSameDayTimeSpan(DateTime dt1, DateTime dt2, DateTime base1, DateTime base2, DateTime base3, DateTime base4, DataTable table)
        {
            // Only dt1's date is checked; every caller passes dt1 and dt2 on the same date.
            if (isWorkDay(dt1, table))
            {
                return Get2TimeSpan(dt1, dt2, base1, base2) + Get2TimeSpan(dt1, dt2, base3, base4);
            }
            else
            {
                //不是工作的不计工时
                return 0;
            }
        }



        /// <summary>
        /// 计算两个时间之间的时间差
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="dt3"></param>
        /// <param name="dt4"></param>
        /// <returns></returns>
        private double Get2TimeSpan(DateTime dt1, DateTime dt2, DateTime dt3, DateTime dt4)
        {

            // Returns the minutes where the leave [dt1, dt2] overlaps the period [dt3, dt4]. For
            // leave 10:00-14:00 against 09:00-12:00 the third test matches and gives 120, and
            // against 13:00-18:00 the fourth test gives 60.
            if (dt4 <= dt1) return 0;
            if (dt3 >= dt2) return 0;
            if (dt1 >= dt3 && dt1 <= dt4 && dt4 <= dt2) return (dt4 - dt1).TotalMinutes;
            if (dt1 <= dt3 && dt3 <= dt2 && dt2 <= dt4) return (dt2 - dt3).TotalMinutes;
            if (dt1 <= dt3 && dt4 <= dt2)//小
                return (dt4 - dt3).TotalMinutes;
            // Reached when the leave lies inside the period, so the whole leave length counts.
            return (dt2 - dt1).TotalMinutes;//大
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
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
