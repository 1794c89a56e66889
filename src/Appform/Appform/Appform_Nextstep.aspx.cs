/*
 * Lets the applicant or an approver pass a leave or overtime form to the next approver, or forward
 * it to an HR operator. The query string gives the form type (t=o for overtime), the form id, and
 * with init=1 marks the first step of the chain. On first load the page fills the approver and HR
 * lists and stores the applicant's uid and the form length in days in hidden fields.
 * GetSpecialWorkflow then picks the matching workflow rule, and the next user AppRuleHelper
 * derives from it is preselected. On submit, LoadFormWorkflow reloads those fields from the
 * database and the caller's right and any forced role are checked. A log entry is then written,
 * and the form is either closed at once under HR auto approval or a notice mail goes out before
 * the detail page opens.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DNHelper;
using System.Data;
using System.Data.SqlClient;
using DNHelper.Utilities.DNFramework;
using DNHelper.Utilities.DePager;

namespace Appform.Appform
{
    public partial class Appform_Nextstep : System.Web.UI.Page
    {
        /// <summary>
        /// A new page object is built for each request, so these are set from the query string on
        /// every load, postbacks included; the button handler depends on them.
        /// </summary>
        private int appid = 0;
        private bool isovertime = false;

        public bool isen = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;

            // Any value of t other than "o", or no t at all, means a leave form.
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
                // int.Parse throws on a non-numeric id; with no id at all appid stays 0.
                appid = int.Parse(Request.QueryString["id"]);
            }

            if (!Page.IsPostBack)
            {
                // The auto-approval note appears only when is_hr_auto_audit is "1", the same
                // setting btn_submit_Click checks before closing a forwarded form.
                if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                {
                    lbl_hr_auto.Visible = true;
                }
                else
                {
                    lbl_hr_auto.Visible = false;
                }

                // Without the English flag the texts declared in the markup stay as they are.
                if (isen)
                {
                    lt_nexttip.Text = " Please select a action to go to next step.";
                    lt_tip1.Text = "if need further approval, please select a user";
                    lt_tip2.Text = "if finished, select HR to foward this form to archive";
                    lt_msg.Text = "Message";
                    btn_submit.Text = "Submit";

                    rbl_audit.Text = "Submit to Approval";
                    rbl_hr.Text = "Forward HR to archive";
                    lbl_hr_auto.Text = "(Auto Approval)";
                }


                AppformBLLHelper.BindAuditUser(ddl_audit);
                DataSet hrr_ds = AppformHelper.GetHrOperateUser();

                // The check does not return, so an empty HR list is still bound after the message.
                if (hrr_ds.Tables[0].Rows.Count <= 0)
                {
                    Helper.Result(this, "系统未检测到HR Operator操作人员，请在后台用户列表里，至少给一个用户增加HR Operator角色");
                }

                ddl_hr.DataSource = hrr_ds;

                ddl_hr.DataTextField = "displayname";
                ddl_hr.DataValueField = "uid";
                ddl_hr.DataBind();


                // userids starts as "0", and both branches replace it with the applicant's uid.
                // The batch stores the form's staffcode in a variable, then selects the matching
                // users_users uid, the only result set ExeScalar sees.
                string userids = "0";
                if (isovertime)
                {
                    _hf_uid.Value =  userids = DBHelper.Instance.ExeScalar(" declare @sc nvarchar(50) ; select @sc=staffcode from appform_overtimelists where id=" + appid.ToString() + " ; select uid from users_users where staffcode=@sc ").ToString();
                    // totalhour/480.0 gives the length shown to the user as days; a totalhour of
                    // 1200 becomes 2.5. The value is kept as text in _hf_day for
                    // GetSpecialWorkflow and the tip below.
                    _hf_day.Value = DBHelper.Instance.ExeScalar(" select totalhour/480.0 as time from appform_overtimelists where id=" + appid.ToString()).ToString();
                }
                else
                {
                  _hf_uid.Value = userids= DBHelper.Instance.ExeScalar(" declare @sc nvarchar(50) ; select @sc=staffcode from appform_leavelists where id=" + appid.ToString() + " ; select uid from users_users where staffcode=@sc ").ToString();
                    _hf_day.Value = DBHelper.Instance.ExeScalar(" select totalhour/480.0 as time from appform_leavelists where id=" + appid.ToString()).ToString();
                }


                // Must run after _hf_uid and _hf_day are filled, since it reads both. It fills
                // _hf_rule, _hf_description, _hf_isforce and _hf_myroles, which the tip and the
                // next-user lookup use.
                GetSpecialWorkflow();
                if (isovertime)
                {
                    if (isen)
                    {
                        // The "#.#" format drops a zero integer part and a trailing zero, so 0.5
                        // shows as ".5" and 2.0 as "2".
                        lt_nexttip.Text = "The OT time is <span class=rrr>" + float.Parse(_hf_day.Value).ToString("#.#") + "</span> days，Approve worflow： " + _hf_description.Value;
                    }
                    else
                    {
                        lt_nexttip.Text = "该加班时间为<span class=rrr>" + float.Parse(_hf_day.Value).ToString("#.#") + "</span> 天，审批流程： " + _hf_description.Value;
                    }
                }
                else
                {
                    if (isen)
                    {
                        lt_nexttip.Text = "The leave time is <span class=rrr>" + float.Parse(_hf_day.Value).ToString("#.#") + "</span> days，Approve worflow： " + _hf_description.Value;
                    }
                    else
                    {
                        lt_nexttip.Text = "该请假时间为<span class=rrr>" + float.Parse(_hf_day.Value).ToString("#.#") + "</span> 天，审批流程： " + _hf_description.Value;
                    }
                }

                string userin = "";
                // With init=1 the acting user's id is passed as 0, the same convention
                // GetMyNextStepRole uses for the applicant's own step; otherwise the current
                // user's id is passed.
                if (Request.QueryString["init"] == "1")
                {
                  userin =  AppRuleHelper.GetMyNextStepUser(int.Parse(userids), 0, _hf_rule.Value, _hf_myroles.Value); 
                }
                else
                {
                   userin= AppRuleHelper.GetMyNextStepUser(int.Parse(userids), UserHelper.GetUserId, _hf_rule.Value, _hf_myroles.Value);  
                }

                userin = Helper.FormatIds(userin);
                
                if (userin == "")//如果没有匹配到下级，说明要交给hr归档了
                {
                    rbl_hr.Checked = true;
                    ddl_audit.Enabled = false;
                }
                else
                {
                    // Only the first of several candidates is preselected; "12,15" selects user
                    // 12.
                    if (userin.Contains(","))
                    {
                        userin = userin.Split(',')[0];
                    }

                    rbl_audit.Checked = true;
                    ddl_hr.Enabled = false;
                    // FindByValue returns null when the id is not among the approvers, so setting
                    // Selected throws. The catch then switches to the HR option and tries the same
                    // id in that list. If the id is in neither list, nothing is selected.
                    try
                    {
                        ddl_audit.Items.FindByValue(userin).Selected = true;
                    }
                    catch
                    {
                        rbl_hr.Checked = true;
                        ddl_hr.Enabled = true;
                        ddl_audit.Enabled = false;
                        try
                        {
                            ddl_hr.Items.FindByValue(userin).Selected = true;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// LoadFormWorkflow runs first so that every check below works from the stored form rather
        /// than from the hidden field values posted back by the browser.
        /// </summary>
        protected void btn_submit_Click(object sender, EventArgs e)
        {
            LoadFormWorkflow();

            string authusername = UserHelper.GetUserName;
            int authuid = UserHelper.GetUserId;

            bool isfoward = false;

            AppType apptype = AppType.leave;
            if (isovertime)
            {
                apptype = AppType.overtime;
            }

            string nextuid = "";
            // The radio choice decides which list supplies the target; choosing HR marks this step
            // as a forward.
            if (rbl_audit.Checked)
            {
                nextuid = ddl_audit.SelectedItem.Value;
            }
            else
            {
                nextuid = ddl_hr.SelectedItem.Value;
                isfoward = true;
            }

            // An empty selected value stops here with a prompt in the current language, before
            // anything is logged.
            if (nextuid == "")
            {
                if (isen)
                {
                    Helper.Result(this, "Please select a user");
                }
                else
                {
                    Helper.Result(this, "请选择下一步操作人员");
                }
                return;
            }

            // Only the applicant, the one who filed the form, or an approver it was sent to takes it on.
            if (_hf_uid.Value != authuid.ToString() && DBHelper.Instance.ExeScalar(" select id from " + (isovertime ? "appform_overtimelists" : "appform_leavelists") + " where id=@id and (appuid=@uid or exists(select id from appform_log where appid=@id and apptype=@type and toid=@uid))",
                new SqlParameter[] { new SqlParameter("@id", appid), new SqlParameter("@uid", authuid), new SqlParameter("@type", apptype.ToString()) }) == null)
            {
                Helper.Result(this, isen ? "You donot have right to approval this form" : "您无权审批本假单");
                return;
            }

            // With isforce "1" on the workflow row, the acting user or the chosen next user must
            // hold the role that follows in the rule. Example: rule "staff-manager-director" with
            // the applicant acting requires "manager". The check passes if either user's role
            // string contains that role.
            if (_hf_isforce.Value == "1") //设定强制角色审批
            {
                string roles = "";
                if (Request.QueryString["init"] == "1")
                {
                    roles = GetMyNextStepRole(int.Parse(_hf_uid.Value), 0, _hf_rule.Value, _hf_myroles.Value);  
                }
                else
                {
                    roles = GetMyNextStepRole(int.Parse(_hf_uid.Value), authuid, _hf_rule.Value, _hf_myroles.Value);   
                }
                // An empty role skips the check. That happens when the acting user's roles are not
                // in the rule or only match its last entry.
                if (roles != "")
                {
                    string roless = AppRuleHelper.GetMyRole(int.Parse(nextuid));
                    if (!AppRuleHelper.IsInAnyRoles(roles, _hf_myroles.Value))
                    {
                        if (!AppRuleHelper.IsInAnyRoles(roles, roless))
                        {
                            Helper.Result(this, "需要选择" + roles + "角色的人审批");
                            return;
                        }
                    }
                }
            }


            // nextuid goes through int.Parse before it enters the query. The first row supplies
            // the e-mail address and display name used in the log text and the notice mail.
            DataSet ds_user = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + int.Parse(nextuid).ToString());
            string userid = ds_user.Tables[0].Rows[0]["uid"].ToString();
            string email = ds_user.Tables[0].Rows[0]["email"].ToString();
            string displayname = ds_user.Tables[0].Rows[0]["displayname"].ToString();


            // Title and text name the acting user, the target and the optional message from
            // txt_msg, worded for a forward or for an approval request.
            string contents = "";
            string title = "";
            if (isfoward)
            {
                if (isen)
                {
                    title = "Forward Form";
                    contents = authusername + " foward the form to " + displayname + " to archive，message:" + txt_msg.Text;
                }
                else
                {
                    title = "转交归档";
                    contents = authusername + "转交了申请给" + displayname + "归档审批，留言：" + txt_msg.Text;
                }
            }
            else
            {
                if (isen)
                {
                    title = "Submit  Approval";
                    contents = authusername + " submit the form，waiting " + displayname + " approval，message:" + txt_msg.Text;
                }
                else
                {
                    title = "提交审批";
                    contents = authusername + "提交了申请，等待" + displayname + "审批，留言：" + txt_msg.Text;
                }
            }


            //日志里记录一笔申请记录
            LogHelper.InsertLog(appid.ToString(), authusername, contents, title, authuid.ToString(), nextuid, apptype);

            // With HR auto approval on, a forward closes the form at once. A completion log entry
            // is added, auditstatus is set to 1 and the user goes to AuditingList.aspx, so no mail
            // is sent.
            if (isfoward)
            {
                if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                {
                    if (isovertime)
                    {
                        LogHelper.InsertLog(appid.ToString(), "申请完成", "申请完成", AppType.overtime);
                        DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=1 where id=" + appid.ToString());
                    }
                    else
                    {
                        LogHelper.InsertLog(appid.ToString(), "申请完成", "申请完成", AppType.leave);
                        DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=1 where id=" + appid.ToString());
                    }

                    Helper.Result(this, "申请流程完成", @"AuditingList.aspx");
                    return;
                }
            }


            // Mail goes only to the next user, whose address was read above. The subject starts
            // with the form id in brackets, so form 42 gives "【LeaveID:42】" or "【OverTimeID:42】".
            if (Helper.IsSendmail)
            {
                if (isovertime)
                {
                    string subject = "";
                    if (isen)
                    {
                        subject = "【OverTimeID:" + appid.ToString() + "】Overtime Notice:" + authusername + "  wait you to approval ID is " + appid.ToString() + " overtime form";
                    }
                    else
                    {
                        subject = "【OverTimeID:" + appid.ToString() + "】加班审批通知:" + authusername + " 请求审批ID为" + appid.ToString() + "的加班单";
                    }

                    string template = AppformHelper.GetOvertimeMailContent(appid, true);
                    Helper.Sendmail(email, subject, template);
                }
                else
                {


                    string subject = "";
                    if (isen)
                    {
                        subject = "【LeaveID:" + appid.ToString() + "】Leave Notice:" + authusername + "  wait you to approval ID is " + appid.ToString() + " leave form";
                    }
                    else
                    {
                        subject = "【LeaveID:" + appid.ToString() + "】请假审批通知:" + authusername + " 请求审批ID为" + appid.ToString() + "的休假单";
                    }


                    string template = AppformHelper.GetLeaveMailContent(appid, true);
                    Helper.Sendmail(email, subject, template);
                }
            }



            // The message names the detail page of the same form as its target, chosen by form
            // type and language.
            if (isovertime)
            {
                if (isen)
                {
                    Helper.ResultAjax(this, "Operate Successful", @"overtime_detail.aspx?id=" + appid.ToString());
                }
                else
                {
                    Helper.ResultAjax(this, "操作成功", @"overtime_detail.aspx?id=" + appid.ToString());
                }
            }
            else
            {
                if (isen)
                {
                    Helper.ResultAjax(this, "Operate Successful", @"leave_detail.aspx?id=" + appid.ToString());
                }
                else
                {
                    Helper.ResultAjax(this, "操作成功", @"leave_detail.aspx?id=" + appid.ToString());
                }
            }
        }


        /// <summary>
        /// Rule, description and force flag are reset before GetSpecialWorkflow runs. When no
        /// workflow row matches, they therefore end up empty and "0" instead of keeping posted-back
        /// values, and the forced-role check is skipped.
        /// </summary>
        private void LoadFormWorkflow()
        {
            string table = isovertime ? "appform_overtimelists" : "appform_leavelists";
            _hf_uid.Value = DBHelper.Instance.ExeScalar(" declare @sc nvarchar(50) ; select @sc=staffcode from " + table + " where id=" + appid.ToString() + " ; select uid from users_users where staffcode=@sc ").ToString();
            _hf_day.Value = DBHelper.Instance.ExeScalar(" select totalhour/480.0 as time from " + table + " where id=" + appid.ToString()).ToString();
            _hf_rule.Value = "";
            _hf_description.Value = "";
            _hf_isforce.Value = "0";
            GetSpecialWorkflow();
        }

        /// <summary>
        /// The workflow row is chosen from the applicant's first role and the form length.
        /// GetMyRole returns ';'-separated roles, and only the part before the first ';' is used.
        /// An applicant with no role counts as "staff". The acting user's full role string goes to
        /// _hf_myroles for the step checks.
        /// </summary>
        public void GetSpecialWorkflow()
        {
            string role = AppRuleHelper.GetMyRole(int.Parse(_hf_uid.Value));
            _hf_myroles.Value = AppRuleHelper.GetMyRole(UserHelper.GetUserId);

            if (role.Contains(";"))
            {
                role = role.Split(';')[0];
            }
            if (role == "")
            {
                role = "staff";
            }

            _hf_myrole.Value = role;

            // A day value that does not parse counts as 0 days.
            float dd = 0;
            try
            {
                dd = float.Parse(_hf_day.Value);
            }
            catch
            {
                dd = 0;
            }

            try
            {
                DataSet ds_wf = new DataSet();

                // A row matches when its low-to-high range contains the day count and its workflow
                // starts with the role followed by '-'. For example, 2.5 days for role "staff"
                // matches low 0, high 3, workflow "staff-manager". Only the first returned row is
                // used; with no match the three fields keep the values they had.
                if (isovertime)
                {
                    ds_wf = DBHelper.Instance.ExeDataSet(" select workflow, description, isforce from appform_workflow where types='overtime' and low<=" + dd.ToString() + " and " + dd.ToString() + "<=high and workflow like '" + role.Replace("'", "''") + "-%' ");
                }
                else
                {
                    ds_wf = DBHelper.Instance.ExeDataSet(" select workflow, description, isforce from appform_workflow where types='leave' and  low<=" + dd.ToString() + " and " + dd.ToString() + "<=high and workflow like '" + role.Replace("'", "''") + "-%' ");
                }
                if (ds_wf.Tables[0].Rows.Count > 0)
                {
                    _hf_rule.Value = ds_wf.Tables[0].Rows[0]["workflow"].ToString();
                    _hf_description.Value = ds_wf.Tables[0].Rows[0]["description"].ToString();
                    _hf_isforce.Value = ds_wf.Tables[0].Rows[0]["isforce"].ToString();
                }
            }
            catch
            {
                _hf_rule.Value = "";
                _hf_description.Value = "";
                _hf_isforce.Value = "0";
            }

        }



        /// <summary>
        /// Returns the role after the acting user's position in a rule of roles joined by '-'. When
        /// the acting user is the applicant, or myid is 0, it is just the second entry. Otherwise
        /// the rule is scanned from the start, the acting user's ';'-separated roles are compared
        /// exactly with each entry, and the first hit gives the next entry. Example: rule
        /// "staff-manager-director" and myrole "manager;hr" give "director"; myrole "director" hits
        /// the last entry and gives "".
        /// </summary>
        public string GetMyNextStepRole(int uid, int myid, string rule, string myrole)
        {
            string role = "";

            if (uid == myid || myid == 0)
            {
                //如果是当前人申请，那么就赋值rule审批规则的第二个位置，就是下一级角色的位置 
                string[] rulelist = rule.Split('-');
                int rulelength = rulelist.Length;

                if (rulelength > 1)
                {
                    role = rulelist[1];
                }
            }
            else
            {
                //如果是其他人在申请，那么就遍历自己拥有的角色，从规则里找出对应角色，并赋值下一个角色的位置
                string _myrole = myrole;
                string[] _myrolelist = _myrole.Split(';');

                string[] rulelist = rule.Split('-');
                int rulelength = rulelist.Length;

                bool isfind = false;

                for (int i = 0; i < rulelength; i++)//便利申请人的角色规则
                {
                    //应该遍历 他的角色属于rule规则的哪个level级别里，然后就返回他的下级规则来进行邮件发送
                    foreach (var r in _myrolelist)//便利自己拥有的角色
                    {
                        if (r != "")
                        {
                            if (rulelist[i] == r)
                            {
                                //验证成功，添加级联角色赋值
                                if (i + 1 < rulelength)
                                {
                                    role = rulelist[i + 1];//规则表示为1-经理2-总监3-总经理4，那么验证经理角色，则返回下一个角色规则为总监 
                                    isfind = true;
                                }
                                break;
                            }
                        }
                    }

                    if (isfind)
                    {
                        break;
                    }
                }
            }


            if (role == "")
            {
                return "";
            }
            else
            {
                // Entries are compared case-sensitively above, but the returned role is
                // lower-cased and trimmed.
                role = role.ToLower().Trim();
                return role;
            }
        }




    }
}
