/*
 * Cancels a leave or overtime request for a signed-in user. It sets process to 2 and auditstatus
 * to -2 on the row with the posted id, unless that row's auditstatus is 1 or -1, and then writes a
 * log entry. The log entry is written even when no row was changed, and a "types" other than
 * "leave" or "overtime" does nothing.
 */
using System;
using System.Web;

namespace Appform.m.ajx
{
    public partial class del : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserHelper.GetUserId > 0)
            {
                string username = UserHelper.GetUserName;
                // int.Parse throws when "id" is missing or not numeric.
                int id = int.Parse(Request["id"]);
                string types = Request["types"];



                if (types == "leave")
                {
                    DBHelper.Instance.ExeNonquery(@" update appform_leavelists set process=2, auditstatus=-2 where id=" + id + " and auditstatus<>1 and auditstatus<>-1 ");
                    LogHelper.InsertLog(id.ToString(), username, username + "取消了ID为" + id.ToString() + "的请假申请", "取消申请", AppType.leave);
                }
                if (types == "overtime")
                {
                    DBHelper.Instance.ExeNonquery(@" update appform_overtimelists set process=2, auditstatus=-2 where id=" + id + " and auditstatus<>1 and auditstatus<>-1 ");
                    LogHelper.InsertLog(id.ToString(), username, username + "取消了ID为" + id.ToString() + "的加班申请", "取消申请", AppType.overtime);
                }
            }
        }
    }
}
