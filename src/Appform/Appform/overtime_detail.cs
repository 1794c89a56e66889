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
                string sqlstr = " select * from appform_overtimelists where id=" + appid;

                sqlstr += "; select staffcode from users_users where uid=" + uid;

                DataSet dsuser = DBHelper.Instance.ExeDataSet(sqlstr);

                if (dsuser.Tables[0].Rows.Count > 0)
                {
                    lbl_id.Text = appid.ToString();

                    DataRow drowuser = dsuser.Tables[0].Rows[0];

                    string staffcode = dsuser.Tables[1].Rows[0][0].ToString();

                    if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                    {
                        if (drowuser["staffcode"].ToString() != staffcode && drowuser["appstaffcode"].ToString() != staffcode)
                        {
                            Helper.Result(this, "无权查看其他用户的请假单", "default.aspx");
                        }
                    }

                    this.lbl_deptname.Text = drowuser["department"].ToString();
                    this.lbl_loginname.Text = drowuser["username"].ToString();
                    this.lbl_displayname.Text = drowuser["displayname"].ToString();
                    this.lbl_email.Text = drowuser["email"].ToString();
                    this.lbl_paytype.Text = drowuser["paytype"].ToString();
                    this.lbl_overtimetype.Text = drowuser["overtimetype"].ToString();
                    this.lbl_staffcode.Text = drowuser["staffcode"].ToString();

                    this.lbl_fromdate.Text = DateTime.Parse(drowuser["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    this.lbl_todate.Text = DateTime.Parse(drowuser["todate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    this.lbl_hours.Text = (float.Parse(drowuser["totalhour"].ToString()) / 60.0).ToString();
                    this.lbl_appusername.Text = drowuser["appusername"].ToString();

                    this.lbl_reason.Text = drowuser["reason"].ToString();

                    BindAuditUser();

                    BindLog();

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

        public void BindAuditUser()
        {
        }

        public void BindLog()
        {
            DataSet ds = AppformBLLHelper.BindProcessLog(AppType.overtime, appid);
            rpt_log.DataSource = ds;
            rpt_log.DataBind();
        }

        protected void btn_msg_Click(object sender, EventArgs e)
        {
            string loginname = this.username;
            int _uid = this.uid;

            if (this.ddl_to.Text == "")
            {
                Helper.ResultAjax(this, "请输入审批人登录名");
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

                    LogHelper.InsertLog(appid.ToString(), loginname, description, "提交审批", _uid.ToString(), auditid, AppType.overtime);

                    if (Helper.IsSendmail)
                    {
                        string title = "请求审批通知:" + loginname + " 请求审批ID为" + appid + "的加班单";
                        string content = "详细信息请访问请假系统";


                        Helper.Sendmail(auditemail, title, content);
                    }

                    if (isen)
                    {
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
}
