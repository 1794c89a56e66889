/*
 * Marks or clears one adjusted day in appform_sday for a given calendar. When t is "xj" the
 * request handles rest days (isworkday 0), and any other t handles work days (isworkday 1). When
 * isxiujia is "1" the day is upserted with that flag; any other value deletes the day's row,
 * whatever flag it held. The date and calendar id are always passed as SQL parameters.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class ajax_xiujia_op : AdmBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
       
            // dt is URL-decoded once more on top of the decoding Request already applies.
            string dt = Server.UrlDecode(Request["dt"]);
            string isxiujia = Request["isxiujia"];
            string calid = Request["calid"];

            // All four branches share these two parameters.
            System.Data.SqlClient.SqlParameter[] ps ={ 
                 new System.Data.SqlClient.SqlParameter("@dt",dt),
                  new System.Data.SqlClient.SqlParameter("@calid",calid)
            };

            string types = Request["t"];
            string sql = "";
            if (types == "xj")
            {
                if (isxiujia == "1")
                {

                    // An existing row for the date and calendar has its flag switched, and
                    // otherwise a row is inserted. Repeated calls therefore do not add more rows.
                    sql = @"if(exists( select * from appform_sday where calid=@calid and sdate=@dt))
                    begin
                    update appform_sday set isworkday=0 where sdate=@dt and calid=@calid
                    end
                    else
                    begin
                    insert into appform_sday(sdate,isworkday,calid) values(@dt,0,@calid)
                    end";
                    DBHelper.Instance.ExeNonquery(sql, ps);
                }
                else
                {
                    // Deleting returns the date to its unadjusted state. For example, t=xj with
                    // isxiujia=0 removes the entry even if it had marked a work day.
                    sql = " delete from appform_sday where sdate=@dt and calid=@calid";
                    DBHelper.Instance.ExeNonquery(sql, ps);
                }
            }
            else
            {
                if (isxiujia == "1")
                {

                    // This is the same upsert as the rest-day branch, but it stores isworkday=1.
                    sql = @"if(exists( select * from appform_sday where sdate=@dt and calid=@calid))
begin
update appform_sday set isworkday=1 where sdate=@dt and calid=@calid
end
else
begin
insert into appform_sday(sdate,isworkday,calid) values(@dt,1,@calid)
end";
                    DBHelper.Instance.ExeNonquery(sql, ps);
                }
                else
                {
                    // This deletes the date's row for the calendar, the same as the delete in the
                    // rest-day branch.
                    sql = " delete from appform_sday where sdate=@dt and calid=@calid";
                    DBHelper.Instance.ExeNonquery(sql, ps);
                }
            }
          


    }
}
