/*
 * Lets the current user pass one or more leave or overtime forms, named in a URL-decoded id list,
 * either to a further approver or to an HR archiver. Page_Load runs on every request and sets the
 * mode, language and id list that btn_submit_Click relies on; on first load it also fills both
 * user dropdowns. On submit, the ids are narrowed to forms logged as sent to the current user, and
 * a log entry is written for each. After that, either HR auto-approval closes the forms, or the
 * next user is mailed before the success message.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using DNTUtils; 
 

namespace Appform.Appform
{
    public partial class appform_nextsteps : System.Web.UI.Page
    {
        /// <summary>
        /// Holds comma-separated form ids from the id query string; btn_submit_Click replaces it
        /// with the filtered list, which then also appears in the mail titles.
        /// </summary>
        public string appids = "";
        bool isovertime = false;//是否是加班单
        public bool isen = false;
        public string username = "";
        public int uid = 0;
        /// <summary>
        /// ASP.NET runs Page_Load before control click events, so these fields are already set when
        /// btn_submit_Click runs on postback.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            username = UserHelper.GetUserName;
            uid = UserHelper.GetUserId;
            isen = LngHelper.IsEn;
            // The t value o selects overtime forms; anything else, including no value, selects
            // leave forms.
            if (Request.QueryString["t"] == "o")
            {
                isovertime = true;
            }
            else
            {
                isovertime = false;
            }

            if (Request.QueryString["id"] != null)
            {
                appids = Server.UrlDecode(Request.QueryString["id"]);
            }
            if (!Page.IsPostBack)
            {
                #region

                if (isen)
                {
                    lt_nexttip.Text = "Please select next approve people or forward HR to archive";
                    btn_submit.Text = "Submit";
                    rbl_audit.Text = "Submit to Approval";
                    lt_tip1.Text = "if need further approval, please select a user";
                    rbl_hr.Text = "Forward HR to archive";
                    lt_tip2.Text = "if finished, select HR to foward this form to archive";
                    lbl_hr_auto.Text = "Auto Approval";
                }

                // The same is_hr_auto_audit setting decides in btn_submit_Click whether forwarding
                // to HR completes the forms at once; here it only shows the notice.
                if (Helper.GetWebconfig("is_hr_auto_audit").ToString()== "1")
                {
                    lbl_hr_auto.Visible = true;
                }
                else {
                    lbl_hr_auto.Visible = false;
                }

                AppformBLLHelper.BindAuditUser(ddl_audit);

                ddl_hr.DataSource = AppformHelper.GetHrOperateUser();
                ddl_hr.DataTextField = "displayname";
                ddl_hr.DataValueField = "uid";
                ddl_hr.DataBind();

                // The page opens in approver mode with the HR list disabled.
                rbl_audit.Checked = true;
                ddl_hr.Enabled = false;

              
                #endregion
            }
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            bool isHr = false;//点击按钮是否转交给HR归档

            AppType appType = AppType.leave;
            if (isovertime)
            {
                appType = AppType.overtime;
            }

             string nextOperateUserId="";//下一操作用户
            

            // The checked radio button decides both which list supplies the user and whether the
            // HR path applies.
            if (rbl_audit.Checked)
            {
                 
                nextOperateUserId = ddl_audit.SelectedItem.Value;
            }
            else
            {

                nextOperateUserId = ddl_hr.SelectedItem.Value;
                isHr = true;
            }

            // An empty selected value stops the submit with a prompt, and nothing is logged or
            // mailed.
            if (nextOperateUserId == "")
            {

                if (LngHelper.IsEn)
                {
                    Helper.Result(this, "Please select a user");
                }
                else {
                    Helper.Result(this, "请选择下一步操作人员");
                }
                  
            
            }
            else {

                //操作人信息
                System.Data.DataSet ds_nextoperate = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + int.Parse(nextOperateUserId));
                // The selected uid must be numeric and match a users_users row; its email and
                // display name go into the log text and the notification.
                string nextOperateUserId2 = ds_nextoperate.Tables[0].Rows[0]["uid"].ToString();
                string nextOperateUserEmail = ds_nextoperate.Tables[0].Rows[0]["email"].ToString();
                string nextOperateUserDisplayname = ds_nextoperate.Tables[0].Rows[0]["displayname"].ToString();

              

                //转给谁，什么操作，消息：谁转给  审批

                //日志留言内容
                string comment = "";
                // toOperate is the action label and comment is the message stored with each log
                // entry, both in the user's language.
                string toOperate = "";
                if (isHr)
                {
                    if (isen)
                    {
                        toOperate = "Forward Form";
                        comment = username + " foward the form to "+ nextOperateUserDisplayname + " to archive，message:" + txt_msg.Text;
                    }
                    else {
                        toOperate = "转交归档";
                        comment = username + "转交了申请给"+ nextOperateUserDisplayname + "归档审批，留言：" + txt_msg.Text;
                    }
                   
                }
                else {
                    if (isen)
                    {
                        toOperate = "Submit  Approval";
                        comment = username + " submit the form，waiting "+ nextOperateUserDisplayname + " approval，message:" + txt_msg.Text;
                    }
                    else {
                        toOperate = "提交审批";
                        comment = username + "提交了申请，等待"+ nextOperateUserDisplayname + "审批，留言："+ txt_msg.Text;
                    }
                    
                }


               

                // Only the forms sent to this approver.
                string[] arrids = Array.FindAll(Helper.FormatIds(appids).Split(','), s => s != "" && DBHelper.Instance.ExeScalar(" select id from appform_log where appid=@id and apptype=@type and toid=@uid",
                    new SqlParameter[] { new SqlParameter("@id", int.Parse(s)), new SqlParameter("@type", appType.ToString()), new SqlParameter("@uid", uid) }) != null);
                // Blank ids and ids with no matching log row are dropped, so every later step acts
                // only on the remaining ones; a non-numeric id makes int.Parse throw.
                appids = string.Join(",", arrids);
               
                foreach(string appid in arrids)
                {
                    // Each entry records the current user as sender and the chosen user as next
                    // operator, under the leave or overtime type.
                    LogHelper.InsertLog(appid, username, comment,toOperate, uid.ToString(),nextOperateUserId, appType);
                }


                //如果设置转交HR自动审批通过，那么再写入申请完成日志，并更新为审批通过
                if (isHr == true)
                {


                    // With auto-approval on, forwarding to HR finishes every form at once: it
                    // writes a completion log entry and sets auditstatus to 1 in the matching list
                    // table.
                    if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                    {
                        foreach (string appid in arrids)
                        {
                            int id;
                            //如果是加班单
                            if (isovertime)
                            {
                                //写入日志，更新记录表
                                LogHelper.InsertLog(appid, "申请完成", "申请完成", AppType.overtime);
                                if (int.TryParse(appid, out id))
                                {
                                    DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=1 where id=" + id);
                                }
                            }
                            else//请假单
                            {
                                //写入日志，更新记录表
                                LogHelper.InsertLog(appid, "申请完成", "申请完成", AppType.leave);
                                if (int.TryParse(appid, out id))
                                {
                                    DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=1 where id=" + id);
                                }
                            }
                        }
                        
                        //跳转回列表
                        Helper.Result(this, "申请流程完成", "AuditingList.aspx");
                        // Returning here skips the mail, so no notification goes out when forms
                        // are auto-approved.
                        return;
                    }

                }



                //发送邮件通知

                string fullurl = AppformHelper.GetFullUrl("appform");


                // Mail is sent only when Helper.IsSendmail is true; the title follows the user's
                // language, while the body is the same Chinese text in both languages.
                if (Helper.IsSendmail)
                {
                    if (isovertime)
                    {
                        string title = "";
                        if (isen)
                        {
                            // The filtered id list is placed in the title, so ids 3 and 7 give a
                            // title starting 【OverTimeID:3,7】.
                            title = "【OverTimeID:" + appids + "】Batch Overtime Notice:" + username + "  wait you to approval IDs is " + appids + " overtime form";
                        }
                        else
                        {
                            title = "【OverTimeID:" + appids + "】批量加班审批通知:" + username + " 请求审批IDs为" + appids + "的加班单";
                        }
                       

                        string context = "批量加班审批通知，详情请到<a href=" + fullurl + ">" + fullurl + "</a> 查看";
                        Helper.Sendmail(nextOperateUserEmail, title, context);
                    }
                    else
                    {
                        string title = "";
                        if (isen)
                        {
                            title = "【LeaveID:" + appids + "】Batch Leave Notice:" + username + "  wait you to approval IDs is " + appids + " leave form";
                        }
                        else
                        {
                            title = "【LeaveID:" + appids + "】批量请假审批通知:" + username + " 请求审批IDs为" + appids + "的休假单";
                        }
                        string context = "批量请假审批通知，详情请到<a href=" + fullurl + ">" + fullurl + "</a> 查看";
                        Helper.Sendmail(nextOperateUserEmail, title, context);
                    }
                
            
                }


                // This success message is shown whether or not a mail was sent.
                if (isen)
                {
                    Helper.ResultAjax(this, "Operate Successful", "AuditingList.aspx");
                }
                else {
                    Helper.ResultAjax(this, "操作成功", "AuditingList.aspx");
                }

               
             
            }

        
           

        }


    }
}
