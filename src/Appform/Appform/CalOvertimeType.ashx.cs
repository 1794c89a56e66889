/*
 * Classifies the date in dt1 for overtime as a string code: "0" for a workday, "1" for a weekend
 * day with no calendar override, and "2" for a date the calendar marks as non-working. The
 * override table is checked first, and the weekday decides only when no row exists.
 */
using System;
using System.Web;

namespace Appform.Appform
{
    public class CalOvertimeType : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string res = Cal(context);
            context.Response.Write(res);
        }

        public string Cal(HttpContext context)
        {
            DateTime dt1 = DateTime.Parse(context.Request["dt1"]);
            string staffcode = context.Request["staffcode"];

            //暂时取默认日历
            object calid = 1;
            // Without a positive calendar id, the weekday alone decides the code.
            if (!(int.Parse(calid.ToString()) > 0))
            {
                if (dt1.DayOfWeek == DayOfWeek.Saturday || dt1.DayOfWeek == DayOfWeek.Sunday)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            string sql = " select isworkday from appform_sday where calid=" + calid + " and sdate=@sdate";
            // Only the date part of dt1 is passed, as a parameter, so the time of day never
            // affects the lookup.
            object res = DBHelper.Instance.ExeScalar(sql, new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@sdate", dt1.Date) });
            // A missing or null override for that date falls back to the weekend check.
            if ((res == null) || (res == DBNull.Value))
            {
                if (dt1.DayOfWeek == DayOfWeek.Saturday || dt1.DayOfWeek == DayOfWeek.Sunday)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            else if (res.ToString() == "1")//是否工作日
            {
                return "0";
            }
            else
            {
                return "2";//非工作日
            }

        }



        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
