using System;
using System.Data;
using System.Web.UI;
using NPOI.HSSF.Util;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public class appform_nextsteps : System.Web.UI.Page
    {
        protected Literal lt_nexttip;
        protected RadioButton rbl_audit;
        protected DropDownList ddl_audit;
        protected Label lt_tip1;
        protected RadioButton rbl_hr;
        protected DropDownList ddl_hr;
        protected Label lt_tip2;
        protected Label lbl_hr_auto;
        protected TextBox txt_msg;
        protected Button btn_submit;

        public string appids = "";
        bool isovertime = false;
        public bool isen = false;
        public string username = UserHelper.GetUserName;
        public int uid = UserHelper.GetUserId;
        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            if (Request.QueryString["t"] == "o")
            {
                isovertime = true;
            }
            else
            {
                isovertime = false;
            }
            if (!(Request.QueryString["id"] == null))
            {
                appids = Server.UrlDecode(Request.QueryString["id"]);
            }
            if (!this.Page.IsPostBack)
            {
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

                if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                {
                    lbl_hr_auto.Visible = true;
                }
                else
                {
                    lbl_hr_auto.Visible = false;
                }
                AppformBLLHelper.BindAuditUser(ddl_audit);
                ddl_hr.DataSource = AppformHelper.GetHrOperateUser();
                ddl_hr.DataTextField = "displayname";
                ddl_hr.DataValueField = "uid";
                ddl_hr.DataBind();
                rbl_audit.Checked = true;
                ddl_hr.Enabled = false;
            }
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            bool fowardtoHR = false;
            AppType atype = AppType.leave;
            if (isovertime)
            {
                atype = AppType.overtime;
            }
            string userid = "";
            if (rbl_audit.Checked)
            {
                userid = ddl_audit.SelectedItem.Value;
            }
            else
            {
                userid = ddl_hr.SelectedItem.Value;
                fowardtoHR = true;
            }

            if (userid == "")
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
                DataSet pdt = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + int.Parse(userid));
                string nextstepUserId = pdt.Tables[0].Rows[0]["uid"].ToString();
                string nextstepemailaddress = pdt.Tables[0].Rows[0]["email"].ToString();
                string nextstepUserName = pdt.Tables[0].Rows[0]["displayname"].ToString();
                string comment = "";
                string action = "";
                if (fowardtoHR)
                {
                    if (isen)
                    {
                        action = "Forward Form";
                        comment = username + " foward the form to " + nextstepUserName + " to archive，message:" + txt_msg.Text;
                    }
                    else
                    {
                        action = "转交归档";
                        comment = username + "转交了申请给" + nextstepUserName + "归档审批，留言：" + txt_msg.Text;
                    }
                }
                else
                {
                    if (isen)
                    {
                        action = "Submit  Approval";
                        comment = username + " submit the form，waiting " + nextstepUserName + " approval，message:" + txt_msg.Text;
                    }
                    else
                    {
                        action = "提交审批";
                        comment = username + "提交了申请，等待" + nextstepUserName + "审批，留言：" + txt_msg.Text;
                    }
                }
                string[] appidlst = appids.Split(',');
                foreach (string appid in appidlst)
                {
                    LogHelper.InsertLog(appid.ToString(), username, comment, action, uid.ToString(), userid,atype);
                }

                //判断HR下一步,如果设置为自动转归档,那么这里直接转化为已完成
                if (fowardtoHR)
                {
                    if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                    {
                        foreach (string appid in appidlst)
                        {
                            if (isovertime)
                            {
                                LogHelper.InsertLog(appid.ToString(), "申请完成", "申请完成",AppType.overtime);
                                DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=1 where id=" + int.Parse(appid));
                            }
                            else
                            {
                                LogHelper.InsertLog(appid.ToString(), "申请完成", "申请完成",AppType.leave);
                                DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=1 where id=" + int.Parse(appid));
                            }
                        }
                        Helper.Result(this, "申请流程完成", "AuditingList.aspx");
                    }
                }
                string url = AppformHelper.GetFullUrl("appform");
                if (Helper.IsSendmail)
                {
                    if (isovertime)
                    {
                        string title = "";
                        if (isen)
                        {
                            title = "【OverTimeID:" + appids + "】Batch Overtime Notice:" + username + "  wait you to approval IDs is " + appids + " overtime form";
                        }
                        else
                        {
                            title = "【OverTimeID:" + appids + "】批量加班审批通知:" + username + " 请求审批IDs为" + appids + "的加班单";
                        }
                        string body = "批量加班审批通知，详情请到<a href=" + url + ">" + url + "</a> 查看";
                        Helper.Sendmail(nextstepemailaddress, title, body);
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
                        string body = "批量请假审批通知，详情请到<a href=" + url + ">" + url + "</a> 查看";
                        Helper.Sendmail(nextstepemailaddress, title, body);
                    }
                }
                if (isen)
                {
                    Helper.ResultAjax(this, "Operate Successful", "AuditingList.aspx");
                }
                else
                {
                    Helper.ResultAjax(this, "操作成功", "AuditingList.aspx");
                }
            }
        }
    }
}
