/*
 * Shows one leave request, chosen by the id in the query string, and lets the viewer forward it to
 * an approver. On first load it reads the row from appform_leavelists and checks that the viewer
 * is a power user or owns the form. It then fills the read-only fields, binds the process log and
 * the approver list, and disables the submit button when the form is cancelled or already decided.
 * Submitting repeats the ownership check, looks up the chosen approver, writes a log entry, mails
 * the approver when mail is switched on and redirects to the detail page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Appleave.AppLeave
{
    public partial class AppLeaveView : System.Web.UI.Page
    {
        /// <summary>
        /// Read from the id query value on every request, so postback handlers work on the same
        /// form id.
        /// </summary>
        public int appid = 0;
        public int uid = 0;
        public string username = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["id"] != null)
            {
                // int.Parse throws on a non-numeric id. A missing id returns before any binding,
                // leaving the fields empty.
                appid = int.Parse(Request.QueryString["id"]);
            }
            else
            { return; }
            if (!this.Page.IsPostBack)
            {
                // A parsed id of 0 or below skips loading, and so does an id with no matching row.
                if (appid > 0)
                {
                    //基本信息
                    DataSet ds = DBHelper.Instance.ExeDataSet(" select * from appform_leavelists where id=" + appid);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Only the applicant, the one who filed the form, or a power user.
                        if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser) && !AppformHelper.IsOwnForm("appform_leavelists", appid, UserHelper.GetUserId))
                        {
                            // Helper.Result shows the message and points to MyLeave.aspx. The
                            // return keeps the fields unfilled for a viewer who fails the check.
                            Helper.Result(this, "无权查看其他用户的请假单", "MyLeave.aspx");
                            return;
                        }
                        // The log and the approver list are bound before the status checks, so a
                        // cancelled or finished form still shows its history.
                        lbl_id.Text = appid.ToString();
                        DataRow row = ds.Tables[0].Rows[0];

                        txt_deptname.Text = row["department"].ToString();
                        txt_loginname.Text = row["username"].ToString();
                        txt_displayname.Text = row["displayname"].ToString();
                        txt_email.Text = row["email"].ToString();
                        txt_staffcode.Text = row["staffcode"].ToString();
                        txt_appusername.Text = row["appusername"].ToString();

                        lbl_fromdate.Text = row["fromdate"].ToString();
                        lbl_todate.Text = row["todate"].ToString();
                        lbl_totalhour.Text = row["totalhour"].ToString();
                        lbl_reason.Text = row["reason"].ToString();
                        lbl_apptext.Text = row["apptext"].ToString();
                        lbl_other.Text = row["other"].ToString();
                        //操作履历
                        BindLog();
                        //填充审批经理下拉
                        BindAuditUser();

                        //如果单据已取消
                        if (row["process"].ToString() == "2" || row["process"].ToString() == "4")
                        {
                            // Process 2 or 4 disables submission and returns before the
                            // auditstatus check, so such a form shows this text even if it was
                            // also decided.
                            btn_msg.Enabled = false;
                            btn_msg.Text = "申请已经被取消";
                            Helper.Result(this, "此申请已被取消");
                            return;
                        }
                        // An auditstatus of 0 is the only value that leaves the button enabled.
                        if (row["auditstatus"].ToString() != "0")
                        {
                            btn_msg.Enabled = false;
                            btn_msg.Text = "申请已经完成";
                        }
                    }
                }
            }
        }
        #region METHOD
        /// <summary>
        /// Fills ddl_to with approver choices through AppformBLLHelper. It runs only on first load,
        /// so the list relies on view state across postbacks.
        /// </summary>
        public void BindAuditUser()
        {
          AppformBLLHelper.BindAuditUser(ddl_to);
        }
        public void BindLog()
        {
            // Binds the repeater to the process history that AppformBLLHelper returns for this
            // leave id.
            DataSet ds = AppformBLLHelper.BindProcessLog(AppType.leave, appid);
            rpt_log.DataSource = ds;
            rpt_log.DataBind();

        }
        #endregion
        #region  EVE
        /// <summary>
        /// The check is repeated here because a postback skips the first-load branch where it first
        /// ran.
        /// </summary>
        protected void btn_msg_Click(object sender, EventArgs e)
        {
            // Only the applicant, the one who filed the form, or a power user.
            if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser) && !AppformHelper.IsOwnForm("appform_leavelists", appid, UserHelper.GetUserId))
            {
                Helper.Result(this, "无权查看其他用户的请假单", "MyLeave.aspx");
                return;
            }
            // An empty selected value means no approver was picked.
            if (ddl_to.SelectedValue == "")
            {
                Helper.Result(this, "请选择人员");
                return;
            }
            int touid;
            // TryParse leaves touid at 0 on a non-numeric value, and the lookup then runs with uid
            // 0.
            int.TryParse(ddl_to.SelectedItem.Value, out touid);
            DataSet ds = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + touid);
            if (ds.Tables[0].Rows.Count > 0)
            {
                string toid = ds.Tables[0].Rows[0]["uid"].ToString();
                string to_email = ds.Tables[0].Rows[0]["email"].ToString();
                string toname = ds.Tables[0].Rows[0]["displayname"].ToString();

                // The log text joins the sender's name, the approver's display name and the
                // optional message from txt_msg.
                string content = UserHelper.GetUserName + "提交了申请，等待" + toname + "审批，留言：" + txt_msg.Text;

                //log记录
                LogHelper.InsertLog(appid.ToString(), UserHelper.GetUserName, content, "提交审批", UserHelper.GetUserId.ToString(), ddl_to.SelectedItem.Value, AppType.leave);
                //发送邮件通知
                if (Helper.GetWebconfig("issendmail").ToString() == "1")
                {
                    // Mail goes out only when the issendmail setting is 1, the value the email
                    // config page writes when its checkbox is ticked.
                    string title = "请求审批通知:" + UserHelper.GetUserName + " 请求审批ID为" + appid + "的休假单";
                    // The body comes from AppformHelper for this leave id, while the subject
                    // carries the sender's name and the id.
                    string context = AppformHelper.GetLeaveMailContent(appid);
                    Helper.Sendmail(to_email, title, context);
                }
                // On success the viewer is sent to the leave detail page for the same id.
                Helper.ResultAjax(this, "提交成功", "../../Appform/Appform/leave_detail.aspx?id=" + appid);
            }
            else
            {
                // When no users_users row matches the selected uid, nothing is logged or mailed.
                Helper.ResultAjax(this, "系统检测不到主管或者经理的账户");
            }
        }
        #endregion
    }
}
