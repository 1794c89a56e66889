/*
 * Lets an approver approve or deny one leave or overtime form, picked by the "id" query value,
 * with "t=o" meaning overtime. Page_Load sets appid, isovertime and the current user on every
 * request, so both button handlers can rely on them. On the first load, Bind finds this user's
 * step in appform_log, keeps its id in hf_logid, and disables the buttons if there is no step or
 * it was already taken. pass_Click and deny_Click check the step again, mark it processed and
 * write a log entry. Approving either ends the flow for "hr operator" users or sends the approver
 * on to pick the next one. Denying ends the flow and may email the applicant.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

namespace Appform.Appform
{
    public partial class Auditing : System.Web.UI.Page
    {
        /// <summary>
        /// Chosen from the "t" query value on every request. Every query and link on the page
        /// branches on it, so it must be set before Bind or a handler runs.
        /// </summary>
        public bool isovertime=false;

        /// <summary>
        /// Stays "0" when no id is given. Page_Load returns early on a non-numeric id, which also
        /// leaves isovertime false and skips Bind.
        /// </summary>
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
                try{
                    // The parsed number is thrown away; the parse only checks the text, and appid
                    // then keeps the raw query text.
                    int.Parse(Request.QueryString["id"]);//test
                }catch{
                    return;
                }
                appid = Request.QueryString["id"];
            }
            // Any other value of "t", including none, treats the form as a leave form.
            if (Request.QueryString["t"] == "o")//判断类型
            {
                isovertime = true;
                if (isen)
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
            // Bind runs only on the first load. On postbacks the labels and hidden fields it
            // filled come back with the page instead of being read again.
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

        /// <summary>
        /// Loads the form row and this approver's log step, then fills the labels. It is needed
        /// before either button is used, because hf_logid and the hf_app* fields are what the
        /// handlers read.
        /// </summary>
        public void Bind()
        {
            string sql = "";
            string log_id="";
            string log_isprocess="";
            if (isovertime)
            {
                // The overtime query adds an empty "text" column; the leave query has no such
                // column.
                sql = " select *,  '' as text from appform_overtimelists where id=" + appid;
            }
            else
            {
                sql = " select *  from appform_leavelists  where id=" + appid;
            }
            txt_auditname.Text= username;
            DataSet form_ds = DBHelper.Instance.ExeDataSet(sql);
            // The log step is looked up only when the form row exists. If several steps match this
            // user, the first row returned is used.
            if (form_ds.Tables[0].Rows.Count > 0)
            {
                if (isovertime)
                {
                    sql = " select id,  isprocess from appform_log where appid=" + appid + "   and apptype='overtime' and  toid=" + uid;
                }
                else {
                    sql = " select   id,  isprocess from appform_log where appid=" + appid + "   and apptype='leave' and  toid=" + uid;
                }
                DataSet log_ds = DBHelper.Instance.ExeDataSet(sql);
                if (log_ds.Tables[0].Rows.Count > 0)
                { 
                    log_id=log_ds.Tables[0].Rows[0]["id"].ToString();
                    log_isprocess = log_ds.Tables[0].Rows[0]["isprocess"].ToString();                    
                }                
            }
            // log_id stays empty both when the form does not exist and when no step is addressed
            // to this user. Either way both buttons are disabled.
            if (log_id == "")//如果没有找到对应的审批记录
            {
                pass.Enabled = false;
                deny.Enabled = false;
                if (isen)
                {
                    Helper.Result(this, "You donot have right to approval this form");
                }
                else
                {
                    Helper.Result(this, "您无权审批本假单");
                }
            }
            else 
            {//找到了对应的审批记录
                hf_logid.Value = log_id;
                // isprocess "1" means the step has already been acted on, whether by approving or
                // denying.
                if (log_isprocess == "1")//检查该请假的审批是否已经进行过
                {
                    pass.Enabled = false;
                    deny.Enabled = false;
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
            // Returns only after the access checks, so a missing form still shows the no-right
            // message.
            if (form_ds.Tables[0].Rows.Count == 0) return;
            DataRow dr = form_ds.Tables[0].Rows[0];
            lbl_username.Text = HttpUtility.HtmlEncode(dr["displayname"].ToString());
            lbl_fromdate.Text = DateTime.Parse(dr["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
            lbl_todate.Text = DateTime.Parse(dr["todate"].ToString()).ToString("yyyy-MM-dd HH:mm");
            lbl_createdate.Text = DateTime.Parse(dr["createdate"].ToString()).ToString("yyyy-MM-dd HH:mm"); ;
            lbl_email.Text = HttpUtility.HtmlEncode(dr["email"].ToString());
            lbl_dept.Text = HttpUtility.HtmlEncode(dr["department"].ToString());
            // These hidden fields carry the applicant's id, email and name into the button
            // handlers on postback.
            hf_appuid.Value = dr["appuid"].ToString();
            hf_appemail.Value = dr["appemail"].ToString();
            hf_appusername.Value = dr["appusername"].ToString();
            // totalhour is stored in minutes, so 150 is shown as 2.5.
            lbl_total.Text = (float.Parse(dr["totalhour"].ToString())/60.0).ToString();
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
                // Joins the two stored values with a space, for example the overtime type followed
                // by the pay type.
                lbl_apptext.Text = HttpUtility.HtmlEncode(dr["OvertimeType"] + " " + dr["PayType"]);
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
                lbl_apptext.Text = HttpUtility.HtmlEncode(dr["cnleavetype"].ToString());
            }
            lbl_reason.Text = HttpUtility.HtmlEncode(dr["reason"].ToString());
        }

        /// <summary>
        /// Approves the current step. The order is: look up the applicant, check the step is still
        /// open, mark it processed, log, then either finish or go to next-step selection.
        /// </summary>
        protected void pass_Click(object sender, EventArgs e)
        {
            string form_uid = "0";
            // Finds the applicant's user id by matching the form's staffcode and username in
            // users_users. If this lookup throws, the handler stops and asks the approver to deny
            // instead.
            try
            {
                if (isovertime)
                {
                    form_uid = DBHelper.Instance.ExeScalar("  select uid from  appform_overtimelists inner join   users_users on  appform_overtimelists.staffcode=users_users.StaffCode and appform_overtimelists.username=users_users.username where appform_overtimelists.id=" + appid).ToString();
                }
                else {
                    form_uid = DBHelper.Instance.ExeScalar("  select uid from  appform_leavelists inner join   users_users on  appform_leavelists.staffcode=users_users.StaffCode and appform_leavelists.username=users_users.username where appform_leavelists.id=" + appid).ToString();
                }
            }
            catch
            {
                if (isen)
                {
                    Helper.Result(this, "System check that the apply user has changed staffcode or login name, please click ‘deny’ to cancel this form");
                    return;
                }
                Helper.Result(this, "系统检测到申请者的员工号或者登录名已经变更，请单击‘拒绝’中止此假单");
                return;
            }

            string auidtnote = "";//审批备注
            auidtnote = txt_auidtnote.Text;
            // A blank note is replaced by a default approval note before it is logged.
            if (auidtnote == "")
                auidtnote = "同意";
            int logid = 0;
            // If hf_logid is missing or not a number, logid stays 0.
            int.TryParse(hf_logid.Value, out logid);
            // The step must be this approver's own and not yet taken, as the first load found it.
            if (!AppformHelper.IsOpenStep(logid, int.Parse(appid), uid))
            {
                Helper.Result(this, isen ? "You donot have right to approval this form" : "您无权审批本假单");
                return;
            }
            if (isovertime)
            {
                // Marks the stored step and also every step sent to this user for this form, so
                // duplicate steps for the same approver are all closed at once.
                string up_sql = " update appform_log set isprocess=1 where   (id=" + logid + ") or (  appid=" + appid + "   and apptype='overtime' and  toid=" + uid + ") ";
                DBHelper.Instance.ExeNonquery(up_sql);
                LogHelper.InsertLog(appid, username, username + "审批同意了该申请,留言为：" + auidtnote, "审批同意", uid + "", hf_appuid.Value, AppType.overtime);
            }
            else 
            {
                string up_sql = " update appform_log set isprocess=1 where   (id=" + logid + ") or ( appid=" + appid + "   and apptype='leave' and  toid=" + uid + ")";
                DBHelper.Instance.ExeNonquery(up_sql);
                LogHelper.InsertLog(appid, username, username + "审批同意了申请,留言为：" + auidtnote, "审批同意", uid + "", hf_appuid.Value, AppType.leave);  
            }
            // An approval by someone in the "hr operator" role completes the whole form. Anyone
            // else is sent to choose the next approver.
            if (UserHelper.IsInAnyRoles("hr operator"))
            {
                if (isovertime)
                {
                    LogHelper.InsertLog(appid, "申请完成", "申请完成", AppType.overtime);
                    DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=1 where id=" + appid); //1是进程已经完成所有审批
                }
                else {
                    LogHelper.InsertLog(appid, "申请完成", "申请完成", AppType.leave);
                    DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=1 where id=" + appid); //1是进程已经完成所有审批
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
                // The "t=o" query value is kept in the next-step link so that page treats the form
                // as overtime; leave forms omit it.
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

        /// <summary>
        /// Denies the current step and ends the whole form. Unlike pass_Click, a failed applicant
        /// lookup does not stop the denial.
        /// </summary>
        protected void deny_Click(object sender, EventArgs e)
        {
            string form_uid = "0";
            try
            {
                if (isovertime)
                {
                    form_uid = DBHelper.Instance.ExeScalar("  select uid from  appform_overtimelists inner join   users_users on  appform_overtimelists.staffcode=users_users.StaffCode and appform_overtimelists.username=users_users.username where appform_overtimelists.id=" + appid).ToString();
                }
                else
                {
                    form_uid = DBHelper.Instance.ExeScalar("  select uid from  appform_leavelists inner join   users_users on  appform_leavelists.staffcode=users_users.StaffCode and appform_leavelists.username=users_users.username where appform_leavelists.id=" + appid).ToString();
                }
            }
            catch
            {

            }
            string auidtnote = "";//审批备注
            auidtnote = txt_auidtnote.Text;
            // A blank note is replaced by a default refusal note for the log. The email below
            // still uses the note text exactly as typed.
            if (auidtnote == "")
                auidtnote = "拒绝";
            int logid = 0;
            // If hf_logid is missing or not a number, logid stays 0.
            int.TryParse(hf_logid.Value, out logid);
            // The step must be this approver's own and not yet taken, as the first load found it.
            if (!AppformHelper.IsOpenStep(logid, int.Parse(appid), uid))
            {
                Helper.Result(this, isen ? "You donot have right to approval this form" : "您无权审批本假单");
                return;
            }
            if (isovertime)
            {
                // Marks the same steps as approval does. The form's auditstatus is set to -1 so no
                // further step proceeds.
                string up_sql = " update appform_log set isprocess=1 where   (id=" + logid + " ) or (appid=" + appid + "   and apptype='overtime' and  toid=" + uid + ") ";
                DBHelper.Instance.ExeNonquery(up_sql);//isprocess=1 不代表审批通过，只代表log里的审批步骤已经被执行
                LogHelper.InsertLog(appid, username, username + "审批<font color=red>拒绝</font>了该申请,流程终止。拒绝原因：" + auidtnote, "审批拒绝", uid + "", hf_appuid.Value, AppType.overtime);
                DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=-1 where id=" + appid); //-1是审批结束
            }
            else
            {
                string up_sql = " update appform_log set isprocess=1 where  ( id=" + logid + ") or (appid=" + appid + "   and apptype='leave' and  toid=" + uid + ")";
                DBHelper.Instance.ExeNonquery(up_sql);
                LogHelper.InsertLog(appid, username, username + "审批<font color=red>拒绝</font>了该申请,流程终止。拒绝原因：" + auidtnote, "审批拒绝", uid + "", hf_appuid.Value, AppType.leave);
                DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=-1 where id=" + appid); //-1是审批结束
            }

            // The email is sent only when Helper.IsSendmail is on. The redirect below happens
            // either way.
            if (Helper.IsSendmail)
            {
                string url = "";
                if (isovertime)
                {
                    url = AppformHelper.GetFullUrl("Appform/Overtime_Detail.aspx?id=" + appid);
                }
                else
                {
                    url = AppformHelper.GetFullUrl("Appform/Leave_Detail.aspx?id=" + appid);
                }
                //发送邮件
                string template = File.ReadAllText(Server.MapPath("~/template/MailTemplate_audit.htm"));//读取模板
                // Fills the $url$, $id$ and $title$ placeholders in the HTML template. The
                // template result is not passed to Sendmail below.
                template = template.Replace("$url$", url);
                template = template.Replace("$id$", appid);
                template = template.Replace("$title$", "审批结果通知");
                // The dates, type and name come from labels filled on the first load and carried
                // back on this postback, because Bind does not run here.
                string mailbody = " 您所申请的" + lbl_fromdate.Text + " -- " + lbl_todate.Text + " 的假单, 审批被" + username + "拒绝,拒绝原因是:" + txt_auidtnote.Text + "。 详细情况请访问 <a href=" + url + ">" + url + "</a>";
                string mailsubject = lbl_type.Text+"审批结果通知:" + lbl_username.Text + " 您申请的ID为" + appid + "的假单很遗憾已经被" + username + "拒绝";
                // Sends to the hf_appemail address and the form's own email, joined with a
                // semicolon.
                Helper.Sendmail(hf_appemail.Value + ";" + lbl_email.Text, mailsubject, mailbody);
            }

            Response.Redirect("AuditingList.aspx");
        }
    }
}
