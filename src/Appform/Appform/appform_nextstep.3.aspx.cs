/*
 * Lets the current user forward a leave or overtime application to the next approver, picked
 * either from an audit list or from the HR operator list. Query string t=o switches every lookup
 * and message to overtime, and id gives the application id; both are read on every request so the
 * submit handler can use them. On first load, the audit list is preselected with the step that
 * AppRuleHelper.GetMyNextStep returns for the applicant. Submitting looks up the chosen user,
 * writes a log entry, emails that user when the issendmail setting is 1, and shows a message
 * pointing to the matching detail page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public class appform_nextstep : System.Web.UI.Page
    {
        protected RadioButton rbl_audit;
        protected DropDownList ddl_audit;
        protected RadioButton rbl_hr;
        protected DropDownList ddl_hr;
        protected TextBox txt_msg;
        protected Button btn_submit;

        /// <summary>
        /// Set from the query string in Page_Load on every request, including postbacks; it stays 0
        /// when id is absent.
        /// </summary>
        int appid = 0;
        bool isovertime = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["t"] == "o")
                isovertime = true;
            else
                isovertime = false;

            if (Request.QueryString["id"] != null)
            {
                // int.Parse throws when id is present but not numeric.
                appid = int.Parse(Request.QueryString["id"]);
            }

            if (!Page.IsPostBack)
            {
                AppformBLLHelper.BindAuditUser(ddl_audit);

                //HRBP
                ddl_hr.DataSource = AppformHelper.GetHrOperateUser();
                ddl_hr.DataTextField = "displayname";
                ddl_hr.DataValueField = "uid";
                ddl_hr.DataBind();


                string appuid = "0";
                if (isovertime)
                    appuid = DBHelper.Instance.ExeScalar(" select appuid from appform_overtimelists where id=" + appid).ToString();
                else
                    appuid = DBHelper.Instance.ExeScalar(" select appuid from appform_leavelists where id=" + appid).ToString();
                
                string nexta = AppRuleHelper.GetMyNextStep(int.Parse(appuid), UserHelper.GetUserId);
                // Semicolons are stripped from the rule result before it is matched against a list
                // value, so "12;" selects the item whose value is 12. An empty result keeps the
                // default selection; a value that is not in the list also keeps it, through the
                // ignored null exception.
                string nexta1 = nexta.Replace(";", "");
                if (nexta1 == "") //以实际为主
                {
                }
                else
                {
                    try
                    {
                        ddl_audit.Items.FindByValue(nexta1).Selected = true;
                    }
                    catch
                    {
                    }
                }
            }



        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            AppType type = AppType.leave;
            if (isovertime)
                type = AppType.overtime;

            string nxtuser = "";
            // The audit list is used when its radio is checked. Otherwise the HR list is used,
            // whether or not rbl_hr is checked.
            if (rbl_audit.Checked)
                nxtuser = ddl_audit.SelectedItem.Value;
            else
                nxtuser = ddl_hr.SelectedItem.Value;

            int nxtuid = 0;
            // A non-numeric value leaves nxtuid at 0. If no user matches, nothing is logged or
            // mailed and no response message is sent.
            int.TryParse(nxtuser, out nxtuid);
            DataSet user = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + nxtuid);
            if (user.Tables[0].Rows.Count > 0)
            {
                string uid = user.Tables[0].Rows[0]["uid"].ToString();
                string ema = user.Tables[0].Rows[0]["email"].ToString();
                string uname = user.Tables[0].Rows[0]["displayname"].ToString();
                string log = UserHelper.GetUserName + "提交了申请，等待" + uname + "审批，留言：" + txt_msg.Text;

                // The log records the submitter as the actor and the chosen user as the next
                // handler, tagged with the leave or overtime type.
                LogHelper.InsertLog(appid.ToString(), UserHelper.GetUserName, log, "提交审批", UserHelper.GetUserId.ToString(), nxtuser, type); //增加日志
	
            
                // Mail is sent only when the issendmail setting is exactly "1". The subject and
                // body are built for the overtime or leave form to match the application type.
                if(Helper.GetWebconfig("issendmail").ToString() == "1" )
                {
                     //发邮件
                     string tt = "", mc = "";
                    if (isovertime)
                        {
                             tt = "请求审批通知:" + UserHelper.GetUserName + " 请求审批ID为" + appid + "的加班单";
                            
                             mc = AppformHelper.GetOvertimeMailContent(appid);
                         
                          }
                    else
                          {
                                   tt = "请求审批通知:" + UserHelper.GetUserName + " 请求审批ID为" + appid + "的休假单";
                               
                                 mc = AppformHelper.GetLeaveMailContent(appid);
                             }
                    Helper.Sendmail(ema, tt, mc);
                     }
               
                                 
                if (isovertime)
                    Helper.ResultAjax(this, "操作成功", "overtime_detail.aspx?id=" + appid);
                else
                    Helper.ResultAjax(this, "操作成功", "leave_detail.aspx?id=" + appid);
            }
          
        }

    }
}
