using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Linq;
using System.Data;
using DBAccess;
using Appform;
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
            if (Request.QueryString["id"] != null)
            {
                appid = Int32.Parse(Request.QueryString["id"]);
                if (appid <= 0)
                    return;
            }
            else return;
            if (!this.Page.IsPostBack)
            {
                string s = "";
                s = "select *, cnleavetype as LeaveText from appform_leavelists where id=" + appid;
                s += "; select staffcode from users_users where uid=" + uid;
                DataSet ds = DBHelper.Instance.ExeDataSet(s);
                string exsit = ds.Tables[1].Rows[0][0].ToString();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    lbl_id.Text = appid.ToString();

                    if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                    {
                        if (dr["staffcode"].ToString() != exsit && dr["appstaffcode"].ToString() != exsit)
                        {
                            Helper.Result(this, "无权查看其他用户的请假单", "default.aspx");
                        }
                    }
                    this.txt_deptname.Text = dr["department"].ToString();
                    this.txt_loginname.Text = dr["username"].ToString();
                    this.txt_displayname.Text = dr["displayname"].ToString();
                    this.txt_email.Text = dr["email"].ToString();
                    this.txt_staffcode.Text = dr["staffcode"].ToString();
                    this.txt_appusername.Text = dr["appusername"].ToString();
                    this.lbl_fromdate.Text = DateTime.Parse(dr["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    this.lbl_todate.Text = DateTime.Parse(dr["todate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    this.lbl_totalhour.Text = (float.Parse(dr["totalhour"].ToString()) / 60).ToString();
                    this.lbl_reason.Text = (dr["reason"].ToString());
                    this.lbl_apptext.Text = dr["LeaveText"].ToString();
                    this.lbl_other.Text = dr["other"].ToString();
                    this.lbl_attach.Text = dr["attach"].ToString();
                    BindLog();
                    if (dr["process"].ToString() == "2" || dr["process"].ToString() == "4")
                    {
                        this.btn_msg.Text = "申请已经被取消";
                        Helper.Result(this, "此申请已被取消");
                    }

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
            string user = username;
            int uid = this.uid;
            if (ddl_to.Text == "")
            {
                Helper.Result(this, "请输入审批人登录名");
                return;
            }
            DataSet ds2 = DBHelper.Instance.ExeDataSet(" select * from users_users where username='" + ddl_to.Text.Replace("'", "''") + "'");
            if (ds2.Tables[0].Rows.Count > 0)
            {
                string touid = ds2.Tables[0].Rows[0]["uid"].ToString();
                string touser = ds2.Tables[0].Rows[0]["email"].ToString();
                string username = ds2.Tables[0].Rows[0]["displayname"].ToString();
                string msg = user + "提交了申请，等待" + username + "审批，留言：" + this.txt_msg.Text;
                Appform.LogHelper.InsertLog(this.appid.ToString(), user, msg, "提交审批", uid.ToString(), touid, AppType.leave);
                if (Helper.IsSendmail)
                {
                    string title = "请求审批通知:" + user + " 请求审批ID为" + appid + "的休假单";
                    string body = "详细信息请访问请假系统";

                    Helper.Sendmail(touser, title, body);
                }
                Helper.ResultAjax(this, "提交成功", "Leave_Detail.aspx?id=" + appid);

            }
            else
            {
                Helper.ResultAjax(this, "系统检测不到账户");
            }
        }
    }
}
