using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace Appform.Appform
{
    public partial class Auditing : System.Web.UI.Page
    {

        public bool isovertime = false;
        public string appid = "0";
        public int uid = 0;
        public string username = "";
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            uid = UserHelper.GetUserId;
            username = UserHelper.GetUserName;
            if (Request.QueryString["id"] != null)
            {
                try
                {
                    int t = int.Parse(Request.QueryString["id"]);
                }
                catch
                {
                    return;
                }
                appid = Request.QueryString["id"];
            }
            if (Request.QueryString["t"]=="o")
            {
                isovertime = true;
                if(isen)
                {
                    lbl_type.Text = "Overtime Form";
                }
                else
                {
                    lbl_type.Text = "加班单";

                }
                
            }
            else
            {
                isovertime = false;
                if (isen)
                {
                    lbl_type.Text = "Leave Form";
                }
                else
                {
                    lbl_type.Text = "请假单";

                }
            }
            if (isovertime)
            {
                lt_view.NavigateUrl = "overtime_Detail.aspx?id=" + appid;

            }
            else
            {
                lt_view.NavigateUrl = "Leave_Detail.aspx?id=" + appid;
            }

            if (!Page.IsPostBack)
            {
                if (isen)
                {
                    pass.Text = "Agree";
                    deny.Text = "Deny";
                    lt_view.Text = "View";
                }
                Bind();
            }
        }


        public void Bind()
        {

            string strSql = "";
            string logid = "";
            string loginstatus = "";
            if (isovertime)
            {
                strSql = " select *,  '' as text from appform_overtimelists where id=" + appid;
            }
            else
            {
                strSql = " select *  from appform_leavelists  where id=" + appid;

            }
            txt_auditname.Text = username;
            DataSet ds = DBHelper.Instance.ExeDataSet(strSql);
            if (ds.Tables[0].Rows.Count > 0)
            {

                if (isovertime)
                {
                    strSql = " select id,  isprocess from appform_log where appid=" + appid + "   and apptype='overtime' and  toid=" + uid;
                }
                else
                {
                    strSql = " select   id,  isprocess from appform_log where appid=" + appid + "   and apptype='leave' and  toid=" + uid;

                }
                DataSet dsl = DBHelper.Instance.ExeDataSet(strSql);
                if (dsl.Tables[0].Rows.Count > 0)
                {
                    logid = dsl.Tables[0].Rows[0]["id"].ToString();
                    loginstatus = dsl.Tables[0].Rows[0]["isprocess"].ToString();
                }

            }
            if (logid == "")
            {
                pass.Enabled = false;
                deny.Enabled = false;
                if (isen)
                {
                    Helper.Result(this,"You donot have right to approval this form");
                }
                else
                {
                    Helper.Result(this, "您无权审批本假单");
                }
            }
            else
            {
                hf_logid.Value = logid.ToString();
                if (loginstatus == "1")
                {
                    if (isen)
                    {
                        Helper.Result(this, "You have approval this form");
                    }
                    else
                    {
                        Helper.Result(this, "该假单您已经审批过");
                    }
                }

            }

            if (ds.Tables[0].Rows.Count == 0) return;


            DataRow dr = ds.Tables[0].Rows[0];
            lbl_username.Text = dr["displayname"].ToString();
            lbl_fromdate.Text = DateTime.Parse(dr["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
            lbl_todate.Text = DateTime.Parse(dr["todate"].ToString()).ToString("yyyy-MM-dd HH:mm");
            lbl_createdate.Text = DateTime.Parse(dr["createdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
            lbl_email.Text = dr["email"].ToString();
            lbl_dept.Text = dr["department"].ToString();
            hf_appuid.Value = dr["appuid"].ToString();
            hf_appemail.Value = dr["appemail"].ToString();
            hf_appusername.Value = dr["appusername"].ToString();
            lbl_total.Text = float.Parse(dr["totalhour"].ToString()) / 60d + "";

            if (isovertime)
            {
                if (isen)
                {
                    lt_text.Text = "OT/Pay Type";

                }
                else
                {
                    lt_text.Text = "加班/支付类型";

                }
                lbl_apptext.Text = dr["OvertimeType"].ToString() + " " + dr["PayType"].ToString();

            }
            else
            {
                if (isen)
                {
                    lt_text.Text = "Leave Type";

                }
                else
                {
                    lt_text.Text = "请假类型";

                }
                lbl_apptext.Text = dr["cnleavetype"].ToString();

            }
            lbl_reason.Text = dr["reason"].ToString();
        }


        //批准
        protected void pass_Click(object sender, EventArgs e)
        {
            string appuid ="0";
            try
            {
            if (isovertime)
            {
                appuid = DBHelper.Instance.ExeScalar("  select uid from  appform_overtimelists inner join   users_users on  appform_overtimelists.staffcode=users_users.StaffCode and appform_overtimelists.username=users_users.username where appform_overtimelists.id=" + appid).ToString();

            }
            else
            {
                   appuid = DBHelper.Instance.ExeScalar("  select uid from  appform_leavelists inner join   users_users on  appform_leavelists.staffcode=users_users.StaffCode and appform_leavelists.username=users_users.username where appform_leavelists.id=" + appid).ToString();
                }
            }
            catch
            {
                if(isen)
                {
                    Helper.Result(this, "System check that the apply user has changed staffcode or login name, please click ‘deny’ to cancel this form");

                }
                else
                {

                    Helper.Result(this, "系统检测到申请者的员工号或者登录名已经变更，请单击‘拒绝’中止此假单");
                }
                return;

            }


            
            string text = "";
            text=txt_auidtnote.Text;
            if (text == "") text = "同意";
            int logid = 0;
            int.TryParse(hf_logid.Value, out logid);
            if (isovertime)
            {
                string sqlstr = " update appform_log set isprocess=1 where   (id=" + logid + ") or (  appid=" + appid + "   and apptype='overtime' and  toid=" + uid + ") ";
                DBHelper.Instance.ExeNonquery(sqlstr);
                LogHelper.InsertLog(appid, username, username + "审批同意了该申请,留言为："+text, "审批同意", uid.ToString(), hf_appuid.Value, AppType.overtime);
            }
            else
            {
                string sqlstr = " update appform_log set isprocess=1 where   (id=" + logid + ") or ( appid=" + appid + "   and apptype='leave' and  toid=" + uid + ")";
                DBHelper.Instance.ExeNonquery(sqlstr);
                LogHelper.InsertLog(appid, username, username + "审批同意了申请,留言为：" + text, "审批同意", uid.ToString(), hf_appuid.Value, AppType.leave);
            }
            //判断是否HROperator 是直接转结束
            if (UserHelper.IsInAnyRoles("hr operator"))
            {
                if (isovertime)
                {
                    LogHelper.InsertLog(appid.ToString(), "申请完成", "申请完成", AppType.overtime);
                    DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=1 where id=" + appid + " and id in (select appid from appform_log where toid=" + uid + " and apptype='overtime')");
                }
                else
                {
                    LogHelper.InsertLog(appid.ToString(), "申请完成", "申请完成", AppType.leave);
                    DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=1 where id=" + appid + " and id in (select appid from appform_log where toid=" + uid + " and apptype='leave')");

                }
                if (isen)
                {
                    Helper.Result(this, "Work flow finished", "AuditingList.aspx");

                }
                else
                {
                    Helper.Result(this, "申请流程完成", "AuditingList.aspx");
                }

            }

            else
            {
                if (isovertime)
                {
                    if (isen)
                    {
                        Helper.Result(this, "Please select next approval", "appform_nextstep.aspx?t=o&id=" + appid);
                    }
                    else
                    {
                        Helper.Result(this, "请选择下一步操作", "appform_nextstep.aspx?t=o&id=" + appid);
                    }

                }
                else
                {
                    if (isen)
                    {
                        Helper.Result(this, "Please select next approval", "appform_nextstep.aspx?id=" + appid);
                    }
                    else
                    {
                        Helper.Result(this, "请选择下一步操作", "appform_nextstep.aspx?id=" + appid);
                    }

                }
            }
        }

        protected void deny_Click(object sender, EventArgs e)
        {

            string appuid = "0";
            try
            {
                if (isovertime)
                {
                    appuid = DBHelper.Instance.ExeScalar("  select uid from  appform_overtimelists inner join   users_users on  appform_overtimelists.staffcode=users_users.StaffCode and appform_overtimelists.username=users_users.username where appform_overtimelists.id=" + appid).ToString();

                }
                else
                {
                    appuid = DBHelper.Instance.ExeScalar("  select uid from  appform_leavelists inner join   users_users on  appform_leavelists.staffcode=users_users.StaffCode and appform_leavelists.username=users_users.username where appform_leavelists.id=" + appid).ToString();

                }
            }
            catch
            {


            }

            string text = "";
            text = txt_auidtnote.Text;
            if (text == "") text = "拒绝";
            int logid = 0;
            int.TryParse(hf_logid.Value, out logid);
            if (isovertime)
            {

                string sqlstr = " update appform_log set isprocess=1 where   (id=" + logid + " ) or (appid=" + appid + "   and apptype='overtime' and  toid=" + uid + ") ";
                DBHelper.Instance.ExeNonquery(sqlstr);
                LogHelper.InsertLog(appid, username, username + "审批<font color=red>拒绝</font>了该申请,流程终止。拒绝原因："+text, "审批拒绝", uid.ToString(), hf_appuid.Value, AppType.overtime);
                DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=-1 where id=" + appid + " and id in (select appid from appform_log where toid=" + uid + " and apptype='overtime')");
            }
            else
            {
                string sqlstr = " update appform_log set isprocess=1 where  ( id=" + logid + ") or (appid=" + appid + "   and apptype='leave' and  toid=" + uid + ")";
                DBHelper.Instance.ExeNonquery(sqlstr);
                LogHelper.InsertLog(appid, username, username + "审批<font color=red>拒绝</font>了该申请,流程终止。拒绝原因："+text, "审批拒绝", uid.ToString(), hf_appuid.Value, AppType.leave);
                DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=-1 where id=" + appid + " and id in (select appid from appform_log where toid=" + uid + " and apptype='leave')");
            }

            if (Helper.IsSendmail)
            {

                //发送给员工，邮件通知
                string url = "";
                if (isovertime)
                {
                    url = AppformHelper.GetFullUrl("Appform/Overtime_Detail.aspx?id=" + appid);
                }
                else
                {
                    url = AppformHelper.GetFullUrl("Appform/Leave_Detail.aspx?id=" + appid);
                }
                string mailstr = System.IO.File.ReadAllText(Server.MapPath("~/template/MailTemplate_audit.htm"));
                mailstr = mailstr.Replace("$url$", url);
                mailstr = mailstr.Replace("$id$", appid);
                mailstr = mailstr.Replace("$title$", "审批结果通知");
                string mailcontent = " 您所申请的" + lbl_fromdate.Text + " -- " + lbl_todate.Text + " 的假单, 审批被" + username + "拒绝,拒绝原因是:" + txt_auidtnote.Text + "。 详细情况请访问 <a href=" + url + ">" + url + "</a>";

                string strType = lbl_type.Text;
                string strTitle = strType + "审批结果通知:" + lbl_username.Text + " 您申请的ID为" + appid + "的假单很遗憾已经被" + username + "拒绝";

                Helper.Sendmail(
            hf_appemail.Value + ";" + lbl_email.Text,
                 strTitle,
                 mailcontent);
            }
            Response.Redirect("AuditingList.aspx");
        }
    }
}
