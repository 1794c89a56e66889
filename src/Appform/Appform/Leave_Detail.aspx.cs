/*
 * Shows one leave form, chosen by the id query parameter, with its dates, hours, type and process
 * log, and lets the viewer send it to an approver by login name with a message. Page_Load parses
 * the id into appid and fills the labels on the first load only. It refuses users who are not
 * power users and are neither the staff member nor the applicant. btn_msg_Click relies on appid
 * and uid being set by Page_Load, which runs first on the postback, and then logs a submit entry
 * and optionally emails the approver.
 */
using Appform;
using DNHelper;
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Appform.Appform
{
    public class Leave_Detail : System.Web.UI.Page
    {
        protected Label lbl_id;
        protected Label txt_deptname;
        protected Label txt_loginname;
        protected Label txt_displayname;
        protected Label txt_email;
        protected Label txt_staffcode;
        protected Label txt_appusername;
        protected Label lbl_fromdate;
        protected Label lbl_todate;
        protected Label lbl_totalhour;
        protected Label lbl_apptext;
        protected Label lbl_other;
        protected Label lbl_reason;
        protected Label lbl_attach;
        protected Repeater rpt_log;
        protected Panel pnl_audit4;
        protected TextBox ddl_to;
        protected TextBox txt_msg;
        protected Button btn_msg;

        public int appid = 0;
        public int uid = 0;
        public string username = "";
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            uid = UserHelper.GetUserId;
            username = UserHelper.GetUserName;
            isen = LngHelper.IsEn;

            // A missing id, or one that parses to zero or below, ends the load with nothing
            // filled. A non-numeric id makes int.Parse throw.
            if (Request.QueryString["id"] != null)
            {
                appid = int.Parse(Request.QueryString["id"]);
                if (appid <= 0)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            if (!this.Page.IsPostBack)
            {
                string sqlstr = "";

                // Both queries run in one batch: table 0 holds the form, and table 1 holds the
                // current user's staff code, which is read before checking whether the form
                // exists.
                sqlstr = " select *, cnleavetype as LeaveText from appform_leavelists where id=" + appid;

                sqlstr += "; select staffcode from users_users where uid=" + uid;

                DataSet dsuser = DBHelper.Instance.ExeDataSet(sqlstr);
                string staffcode = dsuser.Tables[1].Rows[0][0].ToString();

                if (dsuser.Tables[0].Rows.Count > 0)
                {
                    DataRow drowuser = dsuser.Tables[0].Rows[0];

                    this.lbl_id.Text = appid.ToString();

                    if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                    {
                        // The viewer passes if their staff code matches either the staff member on
                        // the form or the applicant who filed it.
                        if (drowuser["staffcode"].ToString() != staffcode && drowuser["appstaffcode"].ToString() != staffcode)
                        {
                            Helper.Result(this, "无权查看其他用户的请假单", "default.aspx");
                            return;
                        }
                    }

                    this.txt_deptname.Text = drowuser["department"].ToString();

                    this.txt_loginname.Text = drowuser["username"].ToString();
                    this.txt_displayname.Text = drowuser["displayname"].ToString();
                    this.txt_email.Text = drowuser["email"].ToString();
                    this.txt_staffcode.Text = drowuser["staffcode"].ToString();
                    this.txt_appusername.Text = drowuser["appusername"].ToString();

                    this.lbl_fromdate.Text = DateTime.Parse(drowuser["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    this.lbl_todate.Text = DateTime.Parse(drowuser["todate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    // totalhour is held in minutes, so 150 shows as 2.5.
                    this.lbl_totalhour.Text = (float.Parse(drowuser["totalhour"].ToString()) / 60.0).ToString();

                    this.lbl_reason.Text = drowuser["reason"].ToString();
                    this.lbl_apptext.Text = drowuser["LeaveText"].ToString();
                    this.lbl_other.Text = drowuser["other"].ToString();
                    this.lbl_attach.Text = drowuser["attach"].ToString();

                    // The log is bound before the cancel check, so a cancelled form still shows
                    // its history.
                    BindLog();

                    // Process values 2 and 4 both count as cancelled. The button text changes and
                    // a message is shown, but the labels filled above stay visible.
                    if (drowuser["process"].ToString() == "2" || drowuser["process"].ToString() == "4")
                    {
                        this.btn_msg.Text = "申请已经被取消";
                        Helper.Result(this, "此申请已被取消");
                        return;
                    }

                }
                else
                {

                }
            }
        }

        public void BindLog()
        {
            DataSet ds = AppformBLLHelper.BindProcessLog(AppType.leave, appid);
            rpt_log.DataSource = ds;
            rpt_log.DataBind();
        }

        protected void btn_msg_Click(object sender, EventArgs e)
        {
            // As on the first load: only the applicant, the one who filed the form, or a power user.
            if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser) && !AppformHelper.IsOwnForm("appform_leavelists", appid, uid))
            {
                Helper.Result(this, "无权查看其他用户的请假单", "default.aspx");
                return;
            }

            string loginname = this.username;
            int _uid = this.uid;

            // ddl_to is a free-text box holding the approver's login name, which is looked up in
            // users_users.
            if (this.ddl_to.Text == "")
            {
                Helper.Result(this, "请输入审批人登录名");
            }
            else
            {
                string sqlstr = " select * from users_users where username='" + this.ddl_to.Text.Replace("'", "''") + "'";
                DataSet ds = DBHelper.Instance.ExeDataSet(sqlstr);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string auditemail = ds.Tables[0].Rows[0]["email"].ToString();
                    string auditusername = ds.Tables[0].Rows[0]["displayname"].ToString();
                    string auditid = ds.Tables[0].Rows[0]["uid"].ToString();

                    string description = loginname + "提交了申请，等待" + auditusername + "审批，留言：" + this.txt_msg.Text;

                    // The log entry names the sender's uid and the approver's uid, and its
                    // description carries the typed message.
                    LogHelper.InsertLog(appid.ToString(), loginname, description, "提交审批", _uid.ToString(), auditid, AppType.leave);

                    if (Helper.IsSendmail)
                    {
                        string title = "请求审批通知:" + loginname + " 请求审批ID为" + appid + "的休假单";
                        string content = "详细信息请访问请假系统";


                        Helper.Sendmail(auditemail, title, content);
                    }

                    // On success the page reloads itself with the same id.
                    Helper.ResultAjax(this, "提交成功", "Leave_Detail.aspx?id=" + appid);
                }
                else
                {
                    Helper.ResultAjax(this, "系统检测不到账户");
                }
            }




        }
    }
}
