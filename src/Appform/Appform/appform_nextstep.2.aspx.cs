/*
 * Moves a leave or overtime form to its next handler. Query string "t" picks overtime ("o") or
 * leave, "id" names the form, and "init=1" marks the applicant's own first hand-off. On first load
 * the page reads the applicant and the form's length in days, then finds the matching workflow
 * rule. It preselects either the next approver or an HR operator. On submit it reloads those
 * values, checks that the current user may act on the form, and enforces the next role when the
 * workflow is forced. It then logs the hand-off and either completes the form through HR auto
 * approval or mails the next person. The hidden fields carry applicant id, days, rule,
 * description, roles and isforce from LoadApplicantAndDays to GetSpecialWorkflow and the handlers,
 * so those two must run in that order.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.SqlClient;

namespace Appform.Appform
{
    /// <summary>
    /// Rules are hyphen-separated role chains such as "staff-manager-hr", and role lists are
    /// semicolon-separated strings.
    /// </summary>
    public class Appform_Nextstep : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the applicant's uid, not the current user's; it is filled by LoadApplicantAndDays
        /// and read by GetSpecialWorkflow and the submit checks.
        /// </summary>
        protected HiddenField _hf_uid;
        /// <summary>
        /// Form length in days as text, derived from totalhour in LoadApplicantAndDays.
        /// </summary>
        protected HiddenField _hf_day;
        protected HiddenField _hf_rule;
        protected HiddenField _hf_description;
        /// <summary>
        /// Applicant's first role only, while _hf_myroles holds every role of the user viewing the
        /// page.
        /// </summary>
        protected HiddenField _hf_myrole;
        protected HiddenField _hf_myroles;
        /// <summary>
        /// "1" means the workflow is forced and the next approver's role is checked on submit; any
        /// other value skips that check.
        /// </summary>
        protected HiddenField _hf_isforce;
        protected Literal lt_nexttip;
        protected RadioButton rbl_audit;
        protected DropDownList ddl_audit;
        protected Label lt_tip1;
        protected RadioButton rbl_hr;
        protected DropDownList ddl_hr;
        protected Label lt_tip2;
        protected Label lbl_hr_auto;
        protected Literal lt_msg;
        protected TextBox txt_msg;
        protected Button btn_submit;

        /// <summary>
        /// Stays 0 when the query string has no "id", so every lookup then targets id 0.
        /// </summary>
        int appid = 0;
        /// <summary>
        /// Recomputed on every request, postbacks included, because the submit handler needs it
        /// too; any "t" other than "o" means a leave form.
        /// </summary>
        bool isovertime = false;
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            this.isen = LngHelper.IsEn;

            if (Request.QueryString["t"] == "o")
            {
                this.isovertime = true;
            }
            else
            {
                this.isovertime = false;
            }

            if (Request.QueryString["id"] != null)
            {
                // A non-numeric id makes int.Parse throw, so the page fails before any setup.
                this.appid = int.Parse(Request.QueryString["id"]);
            }

            // Setup runs only on the first request; on postback the controls keep their posted
            // state and the submit handler reloads the data itself.
            if (!this.Page.IsPostBack)
            {
                // The same setting later decides whether forwarding to HR completes the form at
                // once, so the label shows only when that will happen.
                if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                {
                    this.lbl_hr_auto.Visible = true;
                }
                else
                {
                    this.lbl_hr_auto.Visible = false;
                }

                // English captions overwrite the markup defaults only when isen is set.
                if (this.isen)
                {
                    this.lt_nexttip.Text = " Please select a action to go to next step.";
                    this.lt_tip1.Text = "if need further approval, please select a user";
                    this.lt_tip2.Text = "if finished, select HR to foward this form to archive";
                    this.lt_msg.Text = "Message";
                    this.btn_submit.Text = "Submit";

                    this.rbl_audit.Text = "Submit to Approval";
                    this.rbl_hr.Text = "Forward HR to archive";
                    this.lbl_hr_auto.Text = "(Auto Approval)";

                }

                //绑定选择用户
                AppformBLLHelper.BindAuditUser(this.ddl_audit);

                DataSet dshr = AppformHelper.GetHrOperateUser();
                // With no HR operator a message is shown, but the code still binds the HR list,
                // which then stays empty.
                if (dshr.Tables[0].Rows.Count <= 0)
                {
                    Helper.Result(this, "系统未检测到HR Operator操作人员，请在后台用户列表里，至少给一个用户增加HR Operator角色");
                }

                this.ddl_hr.DataSource = dshr;
                this.ddl_hr.DataTextField = "displayname";
                this.ddl_hr.DataValueField = "uid";
                this.ddl_hr.DataBind();

                // The applicant's uid as text; GetSpecialWorkflow reads _hf_uid and _hf_day, so
                // LoadApplicantAndDays has to run first.
                string uidstr = "0";
                //取出数据页和天数
                uidstr = this.LoadApplicantAndDays();

                //根据天数取流程

                this.GetSpecialWorkflow();

                // Days are shown with "#.#": 2.5 gives "2.5", 0.5 gives ".5" and 0 gives an empty
                // string, since "#" drops zeros.
                if (this.isovertime)
                {
                    if (this.isen)
                    {
                        this.lt_nexttip.Text = "The OT time is <span class=rrr>" + float.Parse(this._hf_day.Value).ToString("#.#") + "</span> days，Approve worflow： " + this._hf_description.Value;
                    }
                    else
                    {
                        this.lt_nexttip.Text = "该加班时间为<span class=rrr>" + float.Parse(this._hf_day.Value).ToString("#.#") + "</span> 天，审批流程： " + this._hf_description.Value;
                    }
                }
                else
                {
                    if (this.isen)
                           {
                               this.lt_nexttip.Text = "The leave time is <span class=rrr>" + float.Parse(this._hf_day.Value).ToString("#.#") + "</span> days，Approve worflow： " + this._hf_description.Value;
                           }
                   else
                        {
                            this.lt_nexttip.Text = "该请假时间为<span class=rrr>" + float.Parse(this._hf_day.Value).ToString("#.#") + "</span> 天，审批流程： " + this._hf_description.Value;
                        }
                }

                string defaultauditer = "";
                // Passing 0 as the current user makes the rule lookup start from the applicant's
                // step, as GetMyNextStepRole does when myid is 0.
                if (Request.QueryString["init"] == "1")
                {
                    defaultauditer = AppRuleHelper.GetMyNextStepUser(int.Parse(uidstr), 0, this._hf_rule.Value, this._hf_myroles.Value);
                }
                else
                {
                    defaultauditer = AppRuleHelper.GetMyNextStepUser(int.Parse(uidstr), UserHelper.GetUserId, this._hf_rule.Value, this._hf_myroles.Value);
                }

                defaultauditer = Helper.FormatIds(defaultauditer);

                // No suggested next user means the workflow has ended, so HR is preselected and
                // the approver list is disabled.
                if (defaultauditer == "")
                {
                    this.rbl_hr.Checked = true;
                    this.ddl_audit.Enabled = false;
                }
                else
                {
                    //0040,0049; 应该取第一个
                    if (defaultauditer.Contains(","))
                    {
                        // Several candidates such as "0040,0049" come back, and only the first,
                        // "0040", is preselected.
                        defaultauditer = defaultauditer.Split(',')[0];
                    }

                    this.rbl_audit.Checked = true;
                    this.ddl_hr.Enabled = false;
                    try
                    {
                        // FindByValue returns null when the uid is not in the approver list, and
                        // setting Selected then throws.
                        this.ddl_audit.Items.FindByValue(defaultauditer).Selected = true;
                    }
                    catch
                    {
                        //如果出错，默认选择
                        this.rbl_hr.Checked = true;
                        // The fallback switches the page to HR mode and tries the same uid in the
                        // HR list; if it is missing there too, the list keeps its default
                        // selection.
                        this.ddl_hr.Enabled = true;
                        this.ddl_audit.Enabled = false;

                        //然后转到hr操作人
                        try
                        {
                            this.ddl_hr.Items.FindByValue(defaultauditer).Selected = true;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }


        protected void btn_submit_Click(object sender, EventArgs e)
        {
            //提交问题
            string curname = UserHelper.GetUserName;
            int curid = UserHelper.GetUserId;

            // True when the HR radio button is chosen; it selects the log wording and enables the
            // auto-approval branch.
            bool bhr = false; //是否转交人事

            AppType apptype = AppType.leave;
            
            if (this.isovertime)
            {
                apptype = AppType.overtime;
            }

            string nextid = ""; //用来接受下一步操作人
            if (rbl_audit.Checked)
            {
                nextid = this.ddl_audit.SelectedItem.Value;
            }
            else
            {
                nextid = this.ddl_hr.SelectedItem.Value;
                bhr = true;
            }

            // An empty value means no user was chosen, so nothing is logged or saved.
            if (nextid == "")
            {
                if (isen)
                {
                    Helper.Result(this, "Please select a user");
                }
                else
                {
                    Helper.Result(this, "请选择下一步操作人员");
                }
            }
            else
            {
                //检查是否可以跳流程
                //从数据库重新取申请人、天数和流程
                this.LoadApplicantAndDays();
                // These are cleared before reloading because GetSpecialWorkflow writes them only
                // when a workflow row matches. Otherwise posted values would survive a no-match
                // reload and drive the checks below.
                this._hf_rule.Value = "";
                this._hf_description.Value = "";
                this._hf_isforce.Value = "";
                this.GetSpecialWorkflow();

                // Only the applicant, the one who filed the form, or an approver it was sent to takes it on.
                if (this._hf_uid.Value != curid.ToString() && DBHelper.Instance.ExeScalar(" select id from " + (this.isovertime ? "appform_overtimelists" : "appform_leavelists") + " where id=@id and (appuid=@uid or exists(select id from appform_log where appid=@id and apptype=@type and toid=@uid))",
                    new SqlParameter[] { new SqlParameter("@id", this.appid), new SqlParameter("@uid", curid), new SqlParameter("@type", apptype.ToString()) }) == null)
                {
                    Helper.Result(this, this.isen ? "You donot have right to approval this form" : "您无权审批本假单");
                    return;
                }

                //如果是强制流程，1单一，0可选
                if (this._hf_isforce.Value == "1")
                {
                    //找到当前角色
                    string nextstep = "";
                    //申请人自己转交id按0对待
                    if (Request.QueryString["init"] == "1")
                    {
                        nextstep = this.GetMyNextStepRole(int.Parse(this._hf_uid.Value), 0, this._hf_rule.Value, this._hf_myroles.Value);
                    }
                    else
                    {
                        // The applicant's uid is passed as the first argument so that the
                        // applicant's own hand-off takes the first step after the applicant's
                        // role.
                        nextstep = this.GetMyNextStepRole(int.Parse(this._hf_uid.Value), curid, this._hf_rule.Value, this._hf_myroles.Value);
                    }

                    //如果有下一步的话
                    if (nextstep != "")
                    {
                        string usermyrole = AppRuleHelper.GetMyRole(int.Parse(nextid));

                        // For rule "staff-manager-director" and a current user with role manager,
                        // nextstep is "director". The form passes if the current user or the
                        // chosen user holds that role; otherwise a message names the role needed.
                        if (!AppRuleHelper.IsInAnyRoles(nextstep, this._hf_myroles.Value))
                        {//不是请求者
                            if (!AppRuleHelper.IsInAnyRoles(nextstep, usermyrole))
                            {//不是当前针对角色
                                Helper.Result(this, "需要选择" + nextstep + "角色的人审批");
                                return;
                            }                          
                        }
                    }
                }

                // The chosen user's row supplies the mail address and display name; if no user has
                // that uid, Rows[0] throws.
                DataSet ds = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + int.Parse(nextid));
                string nextstaffcode = ds.Tables[0].Rows[0]["uid"].ToString();
                string nextemail = ds.Tables[0].Rows[0]["email"].ToString();
                string nextusername = ds.Tables[0].Rows[0]["displayname"].ToString();
                //保存记录
                string logContent = "";
                string logContentsimple = "";
                // The message typed by the sender is appended to the full log text, while the
                // simple text is a fixed short label.
                if (bhr)
                {
                    

                    if (this.isen)
                    {
                        logContentsimple = "Forward Form";
                        logContent =  curname + " foward the form to "+nextusername+ " to archive，message:" + this.txt_msg.Text ;
                    }
                    else
                    {
                        logContentsimple = "转交归档";
                        logContent = curname + "转交了申请给"+nextusername+"归档审批，留言：" + this.txt_msg.Text ;
                    }
                }
                else
                {
                    if (this.isen)
                    {
                        logContentsimple = "Submit  Approval";
                        logContent = curname + " submit the form，waiting " + nextusername + " approval，message:" + this.txt_msg.Text ;
                    }
                    else
                    {
                        logContentsimple = "提交审批";
                        logContent = curname + "提交了申请，等待" + nextusername + "审批，留言：" + this.txt_msg.Text;
                    }

                }
                // The log records the current user as sender and nextid as recipient. The
                // ownership check above looks for this recipient entry, so the chosen person can
                // act on the form next.
                LogHelper.InsertLog(this.appid.ToString(), curname, logContent, logContentsimple, curid.ToString(), nextid, apptype);

                ////如果是提交hr的话, 
                if (bhr)
                {
                    //测试是否开启hr自动审批
                    if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                    {
                        //如果是超时单
                        if (this.isovertime)
                        {
                            // The completion entry uses a different InsertLog overload, with no
                            // sender or recipient ids.
                            LogHelper.InsertLog(this.appid.ToString(), "申请完成", "申请完成", AppType.overtime);
                            string hr_audit_sql = " update appform_overtimelists set auditstatus=1 where id=" + this.appid;
                            DBHelper.Instance.ExeNonquery(hr_audit_sql);
                        }
                        else
                        {
                            LogHelper.InsertLog(this.appid.ToString(), "申请完成", "申请完成", AppType.leave);
                            string hr_audit_sql = " update appform_leavelists set auditstatus=1 where id=" + this.appid;
                            DBHelper.Instance.ExeNonquery(hr_audit_sql);
                        }

                        Helper.Result(this, "申请流程完成", "AuditingList.aspx");
                        return;
                    }  
                }
                
                //发送邮箱到下一步操作人员
                if (Helper.IsSendmail)
                {
                    //如果是加班单
                    if (this.isovertime)
                    {
                        string title = "";
                        if (this.isen)
                        {
                            title = "【OverTimeID:" + this.appid + "】Overtime Notice:" + curname + "  wait you to approval ID is " + this.appid + " overtime form";
                        }
                        else
                        {
                            title = "【OverTimeID:" + this.appid + "】加班审批通知:" + curname + " 请求审批ID为" + this.appid + "的加班单";
                        }

                        // The second argument to the mail-content helper is passed as true for
                        // both form types.
                        string content = AppformHelper.GetOvertimeMailContent(this.appid, true);

                        //发送到下一步操作人
                        Helper.Sendmail(nextemail, title, content);

                        //有人审批，就不用发送给申请人了
                    }
                    else
                    {
                        string title = "";
                        if (this.isen)
                        {
                            title = "【LeaveID:" + this.appid + "】Leave Notice:" + curname + "  wait you to approval ID is " + this.appid + " leave form";

                        }
                        else
                        {
                            title = "【LeaveID:" + this.appid + "】请假审批通知:" + curname + " 请求审批ID为" + this.appid + "的休假单";
                        }

                        string content = AppformHelper.GetLeaveMailContent(this.appid, true);

                        Helper.Sendmail(nextemail, title, content);

                    }
                }

                //返回
                if (this.isovertime)
                {
                    if (this.isen)
                    {
                        Helper.ResultAjax(this, "Operate Successful", "overtime_detail.aspx?id=" + this.appid);
                    }
                    else
                    {
                        Helper.ResultAjax(this, "操作成功", "overtime_detail.aspx?id=" + this.appid);
                    }
                }
                else
                {
                    if (this.isen)
                    {
                        Helper.ResultAjax(this, "Operate Successful", "leave_detail.aspx?id=" + this.appid);
                    }
                    else
                    {
                        Helper.ResultAjax(this, "操作成功", "leave_detail.aspx?id=" + this.appid);
                    }
                }

            }

        }

        //取出申请人和天数
        private string LoadApplicantAndDays()
        {
            // Maps the form's staffcode to a uid in one batch, using a SQL variable. If no user
            // has that staffcode, the scalar is null and ToString throws.
            string uidstr;
            if (this.isovertime)
            {
                this._hf_uid.Value = uidstr = DBHelper.Instance.ExeScalar(" declare @sc nvarchar(50) ; select @sc=staffcode from appform_overtimelists where id=" + this.appid + " ; select uid from users_users where staffcode=@sc ").ToString();
                // Days come from totalhour divided by 480.0; a totalhour of 960 gives 2, and the
                // ".0" keeps the division from truncating.
                this._hf_day.Value = DBHelper.Instance.ExeScalar(" select totalhour/480.0 as time from appform_overtimelists where id=" + this.appid).ToString();
            }
            else
            {
                this._hf_uid.Value = uidstr = DBHelper.Instance.ExeScalar(" declare @sc nvarchar(50) ; select @sc=staffcode from appform_leavelists where id=" + this.appid + " ; select uid from users_users where staffcode=@sc ").ToString();
                this._hf_day.Value = DBHelper.Instance.ExeScalar(" select totalhour/480.0 as time from appform_leavelists where id=" + this.appid).ToString();
            }
            return uidstr;
        }

        //获得审批流程
        public void GetSpecialWorkflow()
        {
            // Finds the workflow for the applicant's first role and the form's length, and stores
            // it in the hidden fields.
            string rule = "";

            //取到申请人的角色
            string myrole = AppRuleHelper.GetMyRole(int.Parse(this._hf_uid.Value));
            // The roles of the user viewing the page are stored here, while only the applicant's
            // role selects the workflow.
            this._hf_myroles.Value = AppRuleHelper.GetMyRole(UserHelper.GetUserId);

            if (myrole.Contains(";"))
            {
                // For an applicant with roles "manager;admin", only "manager" picks the workflow.
                myrole = myrole.Split(';')[0];
            }

            //取流程
            if (myrole == "")
            {
                //如果这里角色是空，默认为员工操作
                myrole = "staff";
            }

            //设置申请人从角色
            this._hf_myrole.Value = myrole;

            float days = 0;
            try
            {
                // Text that does not parse as a number falls back to 0 days, which matches only
                // workflow rows whose low bound is 0 or below.
                days = float.Parse(this._hf_day.Value);
            }
            catch
            {
                days = 0;
            }

            try
            {
                DataSet ds = new DataSet();

                if (this.isovertime)
                {
                    // A row matches when its type fits, low <= days <= high, and the workflow
                    // starts with the role followed by "-". For role "staff" and 2.5 days, a row
                    // with low 0, high 3 and workflow "staff-manager-hr" matches.
                    ds = DBHelper.Instance.ExeDataSet(" select workflow, description, isforce from appform_workflow where types='overtime' and low<=" + days + " and " + days + "<=high and workflow like '" + myrole.Replace("'", "''") + "-%' ");
                }
                else
                {
                    ds = DBHelper.Instance.ExeDataSet(" select workflow, description, isforce from appform_workflow where types='leave' and  low<=" + days + " and " + days + "<=high and workflow like '" + myrole.Replace("'", "''") + "-%' ");
                }

                // Only the first matching row is used; with no match the hidden fields keep their
                // current values.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    this._hf_rule.Value = rule = ds.Tables[0].Rows[0]["workflow"].ToString();
                    this._hf_description.Value = ds.Tables[0].Rows[0]["description"].ToString();
                    this._hf_isforce.Value = ds.Tables[0].Rows[0]["isforce"].ToString();
                }
            }
            catch
            {
                // On a query error the workflow is cleared and marked not forced, so no role check
                // applies on submit.
                this._hf_rule.Value = "";
                this._hf_description.Value = "";
                this._hf_isforce.Value = "0";
            }

        }

        /// <param name="uid">加班或请假人id</param>
        /// <param name="rule">流程</param>
        /// <param name="myrole">当前审核人角色</param>
        public string GetMyNextStepRole(int uid, int myid, string rule, string myrole)
        {
            string mynext = "";
            //如果是加班者自己,直接取第一个
            if ((uid == myid) || (myid == 0))
            {
                // For the applicant, or myid 0, the answer is always the second element:
                // "staff-manager-hr" gives "manager", and a one-element rule gives "".
                string[] rulearr = rule.Split('-');
                int rulecount = rulearr.Length;
                if (rulecount > 1)
                {
                    mynext = rulearr[1];
                }
            }
            else
            {
                //先拆分自己有几个角色，然后循环判断
                //取第一个角色
                //因为有可能循环到当前位置后另外一个角色还在流程，因此应该循环
                //选定申请人的角色，才有意义
                string[] myroles = myrole.Split(';'); ;

                string[] rulearr = rule.Split('-');
                int rulecount = rulearr.Length;

                bool isfind = false; //判断是否在流程中找到当前审批人
                //找到当前流程
                for (int i = 0; i < rulecount; i++)
                {
                    foreach (string k in myroles)
                    {
                        if (k != "")
                        {
                            if (rulearr[i] == k)
                            {
                                if (i + 1 < rulecount)
                                {
                                    mynext = rulearr[i + 1];
                                    isfind = true;
                                }
                                // A match in the last step leaves isfind false, so the scan goes
                                // on, but no later step remains and the result stays "".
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

            //如果没有找到流程，说明已经结束,返回空值
            if (mynext == "")
            {
                return "";
            }
            else
            {
                mynext = mynext.ToLower().Trim();
                return mynext;
            }
        }


    }
}
