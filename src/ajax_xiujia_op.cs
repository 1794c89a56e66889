using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DNHelper;

/// <summary>
/// Admin-only AJAX endpoint that marks or clears a special day in appform_sday; the base class
/// redirects non-admins before Page_Load runs.
/// </summary>
public class ajax_xiujia_op : AdmBase
{

    protected void Page_Load(object sender, EventArgs e)
    {
        string dt = Server.UrlDecode(Request["dt"]);
        string isxiujia = Request["isxiujia"];
        // Both parameters are shared by every branch below; calid is fixed at 1, so only calendar
        // 1 is ever changed.
        SqlParameter[] spc = { new SqlParameter("@dt", dt),new SqlParameter("@calid", 1) };
        string t = Request["t"];
        string sql = "";
        // t "xj" stores isworkday=0 (a holiday); any other t stores isworkday=1 (an extra working
        // day).
        if (t == "xj")
        { 
            //save to database....
            if (isxiujia == "1")
            {
                //插入一条记录到appform_sday
                sql = "if(exists( select * from appform_sday where calid=@calid and sdate=@dt))\r\n" +
                    "                    begin\r\n" +
                    "                    update appform_sday set isworkday=0 where sdate=@dt and calid=@calid\r\n" +
                    "                    end\r\n" +
                    "                    else\r\n" +
                    "                    begin\r\n" +
                    "                    insert into appform_sday(sdate,isworkday,calid) values(@dt,0,@calid)\r\n" +
                    "                    end";
                DBHelper.Instance.ExeNonquery(sql, spc);
            }
            else
            {
                //把对应记录从appform_sday中删除 
                sql = " delete from appform_sday where sdate=@dt and calid=@calid";
                // Any isxiujia other than "1" removes the mark for that date; a date with no row
                // is left as is.
                DBHelper.Instance.ExeNonquery(sql, spc);

            }
        }
        else
        {
            if (isxiujia == "1")
            {
                // Exists-then-update means repeating a call updates the existing row rather than
                // adding another one.
                sql = "if(exists( select * from appform_sday where sdate=@dt and calid=@calid))\r\n" +
                        "begin\r\n" +
                        "update appform_sday set isworkday=1 where sdate=@dt and calid=@calid\r\n" +
                        "end\r\n" +
                        "else\r\n" +
                        "begin\r\n" +
                        "insert into appform_sday(sdate,isworkday,calid) values(@dt,1,@calid)\r\n" +
                        "end";
                DBHelper.Instance.ExeNonquery(sql, spc);
            }
            else
            {
                sql = " delete from appform_sday where sdate=@dt and calid=@calid";
                DBHelper.Instance.ExeNonquery(sql, spc);
            }
        }
    }

}
