/*
 * Approval page for one leave or overtime request. On every request, Page_Load reads the current
 * user, the request id and the type (t=o means overtime), so the fields are set before any click
 * handler runs. On the first load only, Bind loads the request, looks for the appform_log step
 * addressed to this user and stores its id in hf_logid. Pass and deny check that step again with
 * IsOpenStep, mark it processed, add a history entry, can mail the applicant, update auditstatus
 * and then redirect. They rely on the labels and hidden fields that Bind filled and that postback
 * keeps.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Net.Mail;

namespace Appleave.AppLeave
{
    public partial class Auditing : System.Web.UI.Page
    {

        public bool isovertime = false;
        /// <summary>
        /// Stays "0" when id is missing or is not an integer.
        /// </summary>
        public string appid = "0";
       public  int uid = 0;
        string username = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            uid = UserHelper.GetUserId;
            username = UserHelper.GetUserName;
             int queryId;
             if (int.TryParse(Request.QueryString["id"], out queryId))
             {
                 appid = queryId.ToString();
             }

             // Only t=o selects overtime. Any other value, or none, shows the leave form.
             if (Request.QueryString["t"] == "o")
             {
                 isovertime = true;
                 pnl_leave.Visible = false;
                 pnl_overtime.Visible = true;
                 lbl_type.Text = "加班单";
                 pnl_leave.Visible = false;

             }
             else
             {

                 pnl_leave.Visible = true;
                 pnl_overtime.Visible = false;
                 isovertime = false;
                 lbl_type.Text = "请假单";
             }

            // On postback, Bind is skipped. The handlers then read the dates, the email and the
            // applicant from label text and hidden fields kept since the first load.
            if (!Page.IsPostBack)
            {
                Bind();
            }
        }
        public void Bind()
        {
            string sql = "";
            // Unlike appid, this int.Parse throws when id is missing or not numeric.
            int id = int.Parse(  Request.QueryString["id"]);
            string logid = "";
            string isprocess="0";

            if (isovertime)
            {
                //加班信息
                sql =" select * from appform_overtimelists where id="+ id;
    
            }
            else
            {
                //假单信息
                 sql =" select * from appform_leavelists  where id="+ id;
            }
            

            txt_auditname.Text = UserHelper.GetUserName;
    
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {

                //假单logid信息
                if (isovertime)
                {
                    // The step is matched by request id, request type and toid set to the current
                    // user. Only the first matching row is used.
                    sql = " select id,  isprocess from appform_log where appid=" + appid + "   and apptype='overtime' and  toid=" + uid;
                }
                else
                {
                     sql = " select id id,  isprocess from appform_log where appid=" + appid + "   and apptype='leave' and  toid=" + uid;
                }


                DataSet ds2 = DBHelper.Instance.ExeDataSet(sql);

                if (ds2.Tables[0].Rows.Count>0)
                {
                      logid=ds2.Tables[0].Rows[0]["id"].ToString();
                      isprocess = ds2.Tables[0].Rows[0]["isprocess"].ToString();
                   

                }
            }

            // logid stays empty when the request doesn't exist or no step is addressed to this
            // user, and then all three action buttons are disabled.
            if (logid=="")
            {
                this.pass.Enabled = false;
                this.deny.Enabled = false;
                this.passandfinish.Enabled = false;
                Helper.Result(this, "您无权审批本假单");

                
            }
            else
            {

                // isprocess "1" means this user has already acted. Pass and deny are disabled, but
                // passandfinish keeps its state.
                if (isprocess == "1")
                {
                     this.pass.Enabled = false;
                     this.deny.Enabled = false;
                     Helper.Result(this, "该假单您已经审批过");
                }

                this.hf_logid.Value = logid;
            }

            // With no request row, the labels are left empty.
            if (ds.Tables[0].Rows.Count == 0) return;

            DataRow dr = ds.Tables[0].Rows[0];
            lbl_username.Text = HttpUtility.HtmlEncode(dr["displayname"].ToString());
            lbl_fromdate.Text = dr["fromdate"].ToString();
            lbl_todate.Text = dr["todate"].ToString();
            lbl_createdate.Text = dr["createdate"].ToString();
            lbl_email.Text = HttpUtility.HtmlEncode(dr["email"].ToString());
            lbl_dept.Text = HttpUtility.HtmlEncode(dr["department"].ToString());

            // The applicant's id, email and name are kept in hidden fields because the postback
            // handlers need them for the history entry and the mail.
            hf_appuid.Value = dr["appuid"].ToString(); //该假单的所有人

            hf_appemail.Value = dr["appemail"].ToString(); ; //该假单的所有人，用于发送邮件的时候使用
            hf_appusername.Value = dr["appusername"].ToString(); ;


            if (isovertime)
            {
                tr_apptext.Visible = false; ;
            }
            else
            {
                tr_apptext.Visible = true; ;
                // Shows the leave type text followed by the "other" field.
                lbl_apptext.Text = HttpUtility.HtmlEncode(dr["apptext"].ToString()+dr["other"].ToString());
            }
          
            lbl_reason.Text = HttpUtility.HtmlEncode(dr["reason"].ToString());



        }




        protected void pass_Click(object sender, EventArgs e)
        {

            string tempnote = "";

            tempnote = txt_auidtnote.Text;
            // A blank note is replaced by a default approval note.
            if (tempnote == "") tempnote = "同意";

            int logid;
            // An empty or non-numeric hidden value leaves logid at 0.
            int.TryParse(hf_logid.Value, out logid);
            // The step must be this approver's own and not yet taken, as the first load found it.
            if (!AppformHelper.IsOpenStep(logid, int.Parse(appid), uid))
            {
                Helper.Result(this, "您无权审批本假单");
                return;
            }
             
            //同意后应更新该步状态

            if (isovertime)
            {
            int auiduid = UserHelper.GetUserId;
            // Marks only this approver's step as processed. This runs after the open-step check,
            // so a step is closed once.
            string sql0 = " update appform_log set isprocess=1 where   id=" + logid;
            DBHelper.Instance.ExeNonquery(sql0);

            // The history entry records the approver's name, the note, the approver's uid and the
            // applicant's uid under the overtime type.
            LogHelper.InsertLog(appid, UserHelper.GetUserName, UserHelper.GetUserName + "审批同意了该申请,留言为：" + tempnote, "审批同意",uid.ToString(), hf_appuid.Value, AppType.overtime);
                            
            }
            else
            {
                  int auiduid = UserHelper.GetUserId;
            string sql0 = " update appform_log set isprocess=1 where   id=" + logid;
            DBHelper.Instance.ExeNonquery(sql0);

            LogHelper.InsertLog(appid, UserHelper.GetUserName, UserHelper.GetUserName + "审批同意了申请,留言为：" + tempnote, "审批同意",uid.ToString(), hf_appuid.Value, AppType.leave);
                            
            }

           
            //发送邮件
            if (Helper.GetWebconfig("issendmail").ToString()=="1")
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


                string template = File.ReadAllText(Server.MapPath("~/template/MailTemplate_audit.htm"));
                template = template.Replace("$url$", url);
                template = template.Replace("$id$", appid);
                template = template.Replace("$title$", "审批结果通知");
                string msgbody = " 您所申请的" + lbl_fromdate.Text + " -- " + lbl_todate.Text + " 的假单 被" + username + "审批通过。详细情况请访问" + AppformHelper.GetFullUrl("");

                string subject = lbl_type.Text+"审批结果通知:" + lbl_username.Text + " 您申请的ID为" + appid + "的假单已经被" + username + "审批通过。";

                // The two addresses are joined with ';' into one receiver string for
                // Helper.Sendmail.
                string receiver = hf_appemail.Value + ";" + lbl_email.Text;



                Helper.Sendmail(receiver, subject, msgbody);
       
            
            }


            //如果是HR审批完成，更新假单状态为完成。
            if (UserHelper.IsInAnyRoles("hr operator"))
            {


                if (isovertime)
                {
                     LogHelper.InsertLog(appid, "申请完成", "申请完成", AppType.overtime);
                    string sql = " update appform_overtimelists set auditstatus=1 where id=" + appid;
                    DBHelper.Instance.ExeNonquery(sql);

                }
                else
                {
                     LogHelper.InsertLog(appid, "申请完成", "申请完成", AppType.leave);
                    string sql = " update appform_leavelists set auditstatus=1 where id=" + appid;
                    DBHelper.Instance.ExeNonquery(sql);
            
                
                }

            }
      

            // The overtime redirect keeps t=o so the next-step page treats the id as an overtime
            // request.
            if (isovertime)
            {
                Helper.Result(this,"请选择下一步操作","../../Appform/Appform/appform_nextstep.aspx?t=o&id=" + appid);

            }
            else
            {
             Helper.Result(this,"请选择下一步操作","../../Appform/Appform/appform_nextstep.aspx?id="+appid);

            }

        }

        protected void deny_Click(object sender, EventArgs e)
        {


            string tempnote = "";

            tempnote = txt_auidtnote.Text;
            // A blank note is replaced by a default refusal note.
            if (tempnote == "") tempnote = "拒绝";

            int logid;
            int.TryParse(hf_logid.Value, out logid);
            // The step must be this approver's own and not yet taken, as the first load found it.
            if (!AppformHelper.IsOpenStep(logid, int.Parse(appid), uid))
            {
                Helper.Result(this, "您无权审批本假单");
                return;
            }

            //拒绝后流程结束

            if (isovertime)
            {
                 int auiduid = UserHelper.GetUserId;
            string sql0 = " update appform_log set isprocess=1 where   id=" + logid;
            DBHelper.Instance.ExeNonquery(sql0);

            LogHelper.InsertLog(appid, UserHelper.GetUserName, UserHelper.GetUserName + "审批<font color=red>拒绝</font>了该申请,流程终止。拒绝原因：" + tempnote, "审批拒绝",uid.ToString(), hf_appuid.Value, AppType.overtime);
                         
            }
            else
            {
                     int auiduid = UserHelper.GetUserId;
            string sql0 = " update appform_log set isprocess=1 where   id=" + logid;
            DBHelper.Instance.ExeNonquery(sql0);

            LogHelper.InsertLog(appid, UserHelper.GetUserName, UserHelper.GetUserName + "审批<font color=red>拒绝</font>了该申请,流程终止。拒绝原因：" + tempnote, "审批拒绝",uid.ToString(), hf_appuid.Value, AppType.leave);
                         
            }
            

            // A refusal sets auditstatus to -1 for any approver, which ends the flow.
            if (isovertime)
            {
                string sql = " update appform_overtimelists set auditstatus=-1 where id=" + appid;
                DBHelper.Instance.ExeNonquery(sql);
            }
            else
            {
                 string sql = " update appform_leavelists set auditstatus=-1 where id=" + appid;
                DBHelper.Instance.ExeNonquery(sql);
            
            }


            //发送邮件
            if (Helper.GetWebconfig("issendmail").ToString() == "1")
            {

                 string url="";

                 if (isovertime)
                {
                    url = AppformHelper.GetFullUrl("Appform/Overtime_Detail.aspx?id=" + appid);
                }
                else
                {
                     url = AppformHelper.GetFullUrl("Appform/Leave_Detail.aspx?id=" + appid);
                }


                string template = File.ReadAllText(Server.MapPath("~/template/MailTemplate_audit.htm"));

                template = template.Replace("$url$", url);
                template = template.Replace("$id$", appid);
                template = template.Replace("$title$", "审批结果通知");
                string msgbody = " 您所申请的" + lbl_fromdate.Text + " -- " + lbl_todate.Text + " 的假单 审批被" + username + "拒绝。 详细情况请访问" + AppformHelper.GetFullUrl("");

                string subject = lbl_type.Text+"审批结果通知:" + lbl_username.Text + " 您申请的ID为" + appid + "的假单很遗憾已经被" + username + "拒绝";

                string receiver = hf_appemail.Value + ";" + lbl_email.Text;

                Helper.Sendmail(receiver, subject, msgbody);



            }


            // After a refusal no next step is chosen, and the user returns to the approval list.
            Response.Redirect("../../Appform/Appform/AuditingList.aspx");

        }
    }
}
