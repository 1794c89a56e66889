/*
 * Shows one overtime application and lets its applicant, its filer or a power user forward it to
 * an approver named by login name. Page_Load reads the form id and the current user on every
 * request, and the click handler depends on those fields because page load runs before control
 * events. On the first load a single two-statement query fetches the form row and the viewer's
 * staff code, access is checked, and the labels and process log are filled. The click handler
 * repeats the access check, resolves the approver, writes a log entry, optionally mails them and
 * reloads this page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Appform;
namespace Appform.Appform
{
    public class Overtime_detail : System.Web.UI.Page
    {
        protected HiddenField hf_hrname;
        protected Label lbl_id;
        protected Label lbl_deptname;
        protected Label lbl_loginname;
        protected Label lbl_displayname;
        protected Label lbl_email;
        protected Label lbl_staffcode;
        protected Label lbl_appusername;
        protected Label lbl_fromdate;
        protected Label lbl_todate;
        protected Label lbl_hours;
        protected Label lbl_overtimetype;
        protected Label lbl_paytype;
        protected Label lbl_reason;
        protected Repeater rpt_log;
        protected Panel pnl_audit4;
        protected TextBox ddl_to;
        protected TextBox txt_msg;
        protected Button btn_msg;

        /// <summary>
        /// Form id from the query string; it stays 0 when the id is missing, because Page_Load
        /// returns before setting it.
        /// </summary>
        public int appid = 0;
        public int uid = 0;
        public string username = "";
        public bool isen = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            uid = UserHelper.GetUserId;
            username = UserHelper.GetUserName;
            isen = LngHelper.IsEn;
            if (Request.QueryString["id"] != null)
            {
                // A non-numeric id throws here; zero or a negative id ends the load with nothing
                // bound.
                appid = Int32.Parse(Request.QueryString["id"]);
                if (appid <= 0)
                    return;
            }
            else
                return;
            if (!this.Page.IsPostBack)
            {
                // Two statements in one batch: Tables[0] holds the overtime row and Tables[1] the
                // viewer's staff code.
                string s = " select * from appform_overtimelists where id=" + appid;
                s += "; select staffcode from users_users where uid=" + uid;
                DataSet ds = DBHelper.Instance.ExeDataSet(s);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    lbl_id.Text = appid.ToString();
                    DataRow dr = ds.Tables[0].Rows[0];
                    // Expects the current user to have a users_users row; Tables[1] has no row to
                    // read otherwise.
                    string staffcode = ds.Tables[1].Rows[0][0].ToString();

                    // A viewer who is not a power user must match either the applicant's staffcode
                    // or the filer's appstaffcode. For example, a viewer with staff code A may
                    // open a form whose staffcode is B if its appstaffcode is A.
                    if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                    {
                        if (dr["staffcode"].ToString() != staffcode && dr["appstaffcode"].ToString() != staffcode)
                        {
                            Helper.Result(this, "无权查看其他用户的请假单", "default.aspx");
                            return;
                        }
                    }
                    this.lbl_deptname.Text = dr["department"].ToString();
                    this.lbl_loginname.Text = dr["username"].ToString();
                    this.lbl_displayname.Text = dr["displayname"].ToString();
                    this.lbl_email.Text = dr["email"].ToString();
                    this.lbl_paytype.Text = dr["paytype"].ToString();
                    this.lbl_overtimetype.Text = dr["overtimetype"].ToString();
                    this.lbl_staffcode.Text = dr["staffcode"].ToString();
                    this.lbl_fromdate.Text = DateTime.Parse(dr["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    this.lbl_todate.Text = DateTime.Parse(dr["todate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    // The stored total is divided by 60 for display, so 150 shows as 2.5.
                    this.lbl_hours.Text = (float.Parse(dr["totalhour"].ToString()) / 60).ToString();
                    this.lbl_appusername.Text = dr["appusername"].ToString();
                    this.lbl_reason.Text = (dr["reason"].ToString());

                    BindAuditUser();
                    BindLog();
                    // A process value of "2" or "4" is treated as cancelled: the button text
                    // changes and a message is shown. The details stay visible.
                    if (dr["process"].ToString() == "2" || dr["process"].ToString() == "4")
                    {
                        this.btn_msg.Text = "申请已经被取消";
                        Helper.Result(this, "此申请已被取消");
                    }

                }
            }

        }

        public void BindAuditUser()
        {
        }
        /// <summary>
        /// Loads this form's overtime process log and binds it to the repeater, so the history is
        /// shown on the first load.
        /// </summary>
        public void BindLog()
        {
            DataSet ds = AppformBLLHelper.BindProcessLog(AppType.overtime, appid);
            rpt_log.DataSource = ds;
            rpt_log.DataBind();
        }
        protected void btn_msg_Click(object sender, EventArgs e)
        {
            // As on the first load: only the applicant, the one who filed the form, or a power user.
            if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser) && !AppformHelper.IsOwnForm("appform_overtimelists", appid, this.uid))
            {
                Helper.Result(this, "无权查看其他用户的请假单", "default.aspx");
                return;
            }
            // The sender's name is copied into user first because a local named username, declared
            // below, holds the approver's display name.
            string user = username;
            int uid = this.uid;
            if (ddl_to.Text == "")
            {
                Helper.ResultAjax(this, "请输入审批人登录名");
                return;
            }
            // Quotes in the typed login name are doubled. If several users share the name, the
            // first row is used.
            DataSet ds2 = DBHelper.Instance.ExeDataSet(" select * from users_users where username='" + ddl_to.Text.Replace("'", "''") + "'");
            if (ds2.Tables[0].Rows.Count > 0)
            {
                string touid = ds2.Tables[0].Rows[0]["uid"].ToString();
                string touser = ds2.Tables[0].Rows[0]["email"].ToString();
                string username = ds2.Tables[0].Rows[0]["displayname"].ToString();
                // The message is built from the sender's name, the approver's display name and the
                // typed note.
                string msg = user + "提交了申请，等待" + username + "审批，留言：" + this.txt_msg.Text;
                // Records sender uid and approver uid with the overtime type; this log is what
                // BindLog later shows.
                LogHelper.InsertLog(this.appid.ToString(), user, msg, "提交审批", uid.ToString(), touid, AppType.overtime);
                // Mail goes to the approver's stored email only when Helper.IsSendmail is set.
                if (Helper.IsSendmail)
                {
                    string title = "请求审批通知:" + user + " 请求审批ID为" + appid + "的加班单";
                    string body = "详细信息请访问请假系统";

                    Helper.Sendmail(touser, title, body);
                }
                if (isen)
                {
                    // Both branches return to this page for the same id, so the new log entry is
                    // shown.
                    Helper.ResultAjax(this, "Operation successful", "overtime_detail.aspx?id=" + appid);
                }
                else
                {
                    Helper.ResultAjax(this, "提交成功", "overtime_detail.aspx?id=" + appid);
                }
            }
            else
            {
                Helper.ResultAjax(this, "系统检测不到主管或者经理的账户");
            }
        }
    }
}
