/*
 * Classifies the date in the dt1 request parameter and writes back a code: 0 for a working day, 1
 * for a weekend and 2 for a configured non-working day. A special-date row in appform_sday takes
 * precedence over the day of the week.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Web;
using DNTUtils; 


namespace Appform.Appform
{
    public class Handler_IsOvertimeType : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
             

            string b = Cal(context);


            context.Response.Write(b);
               
        }



        /// <summary>
        /// 计算加班类型
        /// </summary>
      public string Cal(HttpContext context)
      {

          DateTime dt1 = DateTime.Parse(context.Request["dt1"]);
        
          string staffcode=context.Request["staffcode"];

          object  isCheckWeek= 1;//是否判断特殊日期
          if (int.Parse(isCheckWeek.ToString()) > 0)
          { 


              string sql = " select isworkday from appform_sday where  sdate=@sdate";

              // Only the date part is passed, so any time in dt1 is ignored when matching sdate.
              object ocal = DBHelper.Instance.ExeScalar(sql, new SqlParameter[] { new SqlParameter("@sdate", dt1.Date) });


              // With no matching row, the day of the week alone decides.
              if (ocal == null || ocal == DBNull.Value)
              {
                  if (dt1.DayOfWeek == DayOfWeek.Saturday || dt1.DayOfWeek == DayOfWeek.Sunday)
                  {
                      return "1";
                  }
                  else {
                      return "0";
                  }

              }
              else
              {

                  // A row with isworkday 1 gives 0 even on a Saturday or Sunday; any other stored
                  // value gives 2.
                  if (ocal.ToString() == "1")
                  {

                      return "0";//工作日加班
                  }
                  else
                  {

                      return "2";//法定假日加班
                  }

              }

          }
          else
          {
              if (dt1.DayOfWeek == DayOfWeek.Saturday || dt1.DayOfWeek == DayOfWeek.Sunday)
              {
                  return "1";
              }
              else {
                  return "0";
              }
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
