/*
 * Answers small AJAX lookups about leave balances. The cmd request value picks
 * GetRemainAnnualLeave or GetWorkingDayOff, and each writes one bare value as plain text and then
 * ends the response. A missing or unrecognised cmd writes nothing.
 */
namespace Appform.Appform
{
    using System;
    using System.Web;

    public class UserHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            string cmd = context.Request["cmd"];

            switch (cmd)
            {
                case "GetRemainAnnualLeave":
                    GetRemainAnnualLeave(context);
                    break;
                case "GetWorkingDayOff":
                    GetWorkingDayOff(context);
                    break;
            }
        }

        public void GetWorkingDayOff(HttpContext context)
        {
            string StaffCode = context.Request["StaffCode"];

            float workingDayOff = AppformBLLHelper.GetWorkingDayOff(StaffCode);

            var r = new { WorkingDayOff = workingDayOff };

            System.Web.Script.Serialization.JavaScriptSerializer serial = new System.Web.Script.Serialization.JavaScriptSerializer();
            serial.Serialize(r);

            // The number itself is written as text, so the caller receives a plain value such as 8
            // rather than an object.
            context.Response.Write(workingDayOff);
            context.Response.End();
        }

        public void GetRemainAnnualLeave(HttpContext context)
        {
            int Year = DateTime.Now.Year;

            if (context.Request["fromdate"] != null)
            {
                // Without fromdate the current year is used; with it, the year of that date, so a
                // date in a prior year reads that year's balance.
                Year = DateTime.Parse(context.Request["fromdate"]).Year;
            }

            string LoginName = context.Request["LoginName"];
            string StaffCode = context.Request["StaffCode"];

            string result = AppformHelper.GetAnnualHour(Year, LoginName, StaffCode);

            // Only the part before the first '$' is returned: a result of "40$8" yields "40", and
            // a result with no '$' is returned whole.
            string remainAnnualLeave = result.Split('$')[0];

            var r = new { RemainAnnualLeave = remainAnnualLeave };

            System.Web.Script.Serialization.JavaScriptSerializer serial = new System.Web.Script.Serialization.JavaScriptSerializer();
            serial.Serialize(r);

            context.Response.Write(remainAnnualLeave);
            context.Response.End();
        }

        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
