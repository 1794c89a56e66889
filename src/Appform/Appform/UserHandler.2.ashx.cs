using System;
using System.Web;
using System.Web.SessionState;

namespace Appform.Appform
{
    public class UserHandler : IHttpHandler 
    {
        public void ProcessRequest(HttpContext context)
        {
            string method = context.Request["cmd"];
            switch (method)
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
            string scode = context.Request["StaffCode"];
            float fHour = AppformBLLHelper.GetWorkingDayOff(scode);
               
            var  resStr = new { WorkingDayOff = fHour };
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerialize = new System.Web.Script.Serialization.JavaScriptSerializer();
            jsonSerialize.Serialize(resStr);
            context.Response.Write(fHour);
            context.Response.End();
        }

        public void GetRemainAnnualLeave(HttpContext context)
        {
            int yyyy = DateTime.Now.Year;
            if (context.Request["fromdate"] != null)
            {
                yyyy = DateTime.Parse(context.Request["fromdate"]).Year;
            }
            
            string name = context.Request["LoginName"];
            string scode = context.Request["StaffCode"];


            string resultStr = AppformHelper.GetAnnualHour(yyyy, name, scode);

            var resStr = new { AnnualHour = resultStr.Split('$')[0] };
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerialize = new System.Web.Script.Serialization.JavaScriptSerializer();
            jsonSerialize.Serialize(resStr);
            //response result
            context.Response.Write(resultStr.Split('$')[0]);
            context.Response.End();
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
