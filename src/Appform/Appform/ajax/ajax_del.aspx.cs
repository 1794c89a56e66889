/*
 * Applies bulk actions from the admin lists to leave or overtime forms. The types value picks the
 * table ("leave", or overtime for any other value), and t picks the action (del, pass or deny)
 * over a comma-separated id list. Delete runs as one batch with a single log row, while pass and
 * deny log and update each id in turn. Non-admins get an empty response and nothing changes.
 */
namespace Appform.Appform.ajax
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using DNHelper;
    using DNTScripts;
    
    public class ajax_del : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!UserHelper.IsInRole(AppformConst.Admin))
            {
                return;
            }

            string currentuser = UserHelper.GetUserName;

            // The id list is URL-decoded and passed through Helper.FormatIds, and the result is
            // used both in the IN clauses and, split on commas, for the per-id updates.
            string ids = Helper.FormatIds(Server.UrlDecode(Request["ids"]));
            string sql = "";
            string types = Request["types"];
            string option = Request["t"];

            if (types == "leave")
            {
                if (option == "del")
                {
                    // With ids "3,5" this deletes both rows in one statement, and the appended
                    // insert records the acting user and the same list in appform_log within the
                    // same batch.
                    sql = " delete from appform_leavelists where "
                   + "  id in ( " + ids + " );";

                    // Single quotes in the user name are doubled so the name stays inside the
                    // string literal.
                    sql += "  insert into appform_log (createdate, contents,apptype) values(getdate(),'" + (UserHelper.GetUserName ?? "").Replace("'", "''") + "删除了ID为" + ids + "的请假','leave');  ";
                    DBHelper.Instance.ExeNonquery(sql);
                }
                else if (option == "pass")
                {
                    string[] IDS = ids.Split(',');

                    foreach (string item in IDS)
                    {
                        // Each id gets its own log entry before its status update. Pass sets
                        // auditstatus to 1 and deny sets -1, matching the Agree and Deny values
                        // the search page filters on.
                        LogHelper.InsertLog(item, currentuser+ "申请完成", "申请完成", AppType.leave);

                        DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=1 where id=" + item);
                    }
                }
                else if (option == "deny")
                {
                    string[] IDS = ids.Split(',');
                    foreach (string item in IDS)
                    {
                        LogHelper.InsertLog(item, currentuser + "审批拒绝", "审批拒绝", AppType.leave);

                        DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=-1 where id=" + item);
                    }
                }
            }
            else
            {
                if (option == "del")
                {
                    sql = " delete from appform_overtimelists where "
                   + "  id in ( " + ids + " ); ";

                    sql += "  insert into appform_log (createdate, contents,apptype) values(getdate(),'" + (UserHelper.GetUserName ?? "").Replace("'", "''") + "删除了ID为" + ids + "的加班','overtime');  ";
                    DBHelper.Instance.ExeNonquery(sql);
                }
                else
                {
                    // For overtime, any t value other than del, pass or deny changes nothing.
                    if (option == "pass")
                    {
                        string[] IDS = ids.Split(',');

                        foreach (string item in IDS)
                        {
                            LogHelper.InsertLog(item, currentuser + "申请完成", "申请完成", AppType.overtime);

                            DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=1 where id=" + item);
                        }
                    }

                    if (option == "deny")
                    {
                        string[] IDS = ids.Split(',');

                        foreach (string item in IDS)
                        {
                            LogHelper.InsertLog(item, currentuser + "审批拒绝", "审批拒绝", AppType.overtime);

                            DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=-1 where id=" + item);
                        }
                    }
                }
            }
        }
    }
}
