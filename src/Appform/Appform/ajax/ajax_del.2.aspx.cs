using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform.ajax
{
    public partial class ajax_del : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Non-administrators get an empty response and nothing is deleted.
            if (!UserHelper.IsInRole(AppformConst.Admin))
            {
                return;
            }

            string ids = Helper.FormatIds(Server.UrlDecode(Request["ids"]));


            string sql = "";

            // Quotes are doubled so the name stays inside the log message literal.
            string userName = (UserHelper.GetUserName ?? "").Replace("'", "''");

            string strtype = Request["types"];
            // Anything other than "leave", including a missing value, deletes overtime requests.
            if (strtype == "leave")
            {
                sql = " delete from appform_leavelists where   id in ( " + ids + " );";

                // The delete and the log insert go to the database as one batch.
                sql += "  insert into appform_log (createdate, contents,apptype) values(getdate(),'" + userName + "删除了ID为" + ids + "的请假','leave');  ";

            }
            else
            {
                sql = " delete from appform_overtimelists where  id in ( " + ids + " ); ";
                sql += "  insert into appform_log (createdate, contents,apptype) values(getdate(),'" + userName + "删除了ID为" + ids + "的加班','overtime');  ";
            }

            DBHelper.Instance.ExeNonquery(sql);

        }
    }
}
