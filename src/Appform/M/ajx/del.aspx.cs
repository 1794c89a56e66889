using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Appform;

namespace Appform.m.ajx
{
    public class del : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int uid = UserHelper.GetUserId;
            if (uid > 0)
            {
                int id = int.Parse(Request["id"]);
                string types = Request["types"];
                string loginname = UserHelper.GetUserName;
                if (types == "leave")
                {
                    DBHelper.Instance.ExeNonquery(" update appform_leavelists set process=" + (int)ProcessStatus.UserCancel + ", auditstatus=-2 where id=" + id + " and auditstatus<>" + (int)AuditStatus.Pass + " and auditstatus<>" + (int)AuditStatus.Deny + " ");
                    LogHelper.InsertLog(id.ToString(), loginname, loginname + "取消了ID为" + id + "的请假申请", "取消申请", AppType.leave);
                }
                if (types == "overtime")
                {
                    DBHelper.Instance.ExeNonquery(" update appform_overtimelists set process=" + (int)ProcessStatus.UserCancel + ", auditstatus=-2 where id=" + id + " and auditstatus<>" + (int)AuditStatus.Pass + " and auditstatus<>" + (int)AuditStatus.Deny + " ");
                    LogHelper.InsertLog(id.ToString(), loginname, loginname + "取消了ID为" + id + "的加班申请", "取消申请", AppType.overtime);
                }
            }
        }
    }

}
