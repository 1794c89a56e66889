using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
namespace Appform.Appform
{
    public partial class AuditingList : System.Web.UI.Page
    {
     
        public bool isen=false;
        public int uid = 0;
        public string username = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            uid = UserHelper.GetUserId;
            username = UserHelper.GetUserName;
            isen = LngHelper.IsEn;
            if (!Page.IsPostBack)
            {

                if (isen)
                {
                    btn_leave_agreen.Text = "Batch Leave Agree";
                    btn_leave_disagreen.Text = "Batch Leave Disagree";
                    btn_overtime_agreen.Text = "Batch OT Agree";
                    btn_overtime_disagreen.Text = "Batch OT Disagree";
                }

                BindWaitAuidt();
            }
        }


        public void BindWaitAuidt()
        {
            DataSet ds = new DataSet();
            ds=AppformBLLHelper.GetAuditList(UserHelper.GetUserId,"0");
            lv_leave.DataSource=ds.Tables[0];
            lv_leave.DataBind();

            lv_overtime.DataSource = ds.Tables[1];
            lv_overtime.DataBind();

        }

        //批量拒绝
        protected void btn_disagreen_Click(object sender, EventArgs e)
        {
            bool isaudit = true;
            if (((Button)sender).CommandName == "leave")
            {
                isaudit = false;

            }

            string resulturl = AppformHelper.GetFullUrl("appform");
            string  auditingids= Helper.FormatIds(Request["theids"]);

            //更新申请者的信息
            string strSql = "";
            if(isaudit)
            {
             strSql = " update appform_overtimelists set  auditstatus=-1     where id in (" + auditingids + ") and id in (select appid from appform_log where toid=" + uid + " and apptype='overtime')"+ " update appform_log set isprocess=1 where appid in (" + auditingids + ")   and apptype='overtime' and  toid=" + uid;
            }
            else
            {
             strSql = " update appform_leavelists set  auditstatus=-1     where id in (" + auditingids + ") and id in (select appid from appform_log where toid=" + uid + " and apptype='leave')" + " update appform_log set isprocess=1 where appid in (" + auditingids + ")   and apptype='leave' and  toid=" + uid;

            }
            DBHelper.Instance.ExeNonquery(strSql);

            //插入审批内容
            string[] appids = auditingids.Split(',');
            foreach(string id in appids)
            {
                if(id!="")
                {
                    if(isaudit)
                    { 
                       LogHelper.InsertLog(id, username, username + "审批<font color=red>拒绝</font>了该申请,流程终止.", "审批拒绝", uid.ToString(), "0", AppType.overtime);

                    }
                    else
                    {

                    LogHelper.InsertLog(id, username, username + "审批<font color=red>拒绝</font>了该申请,流程终止.", "审批拒绝", uid.ToString(), "0", AppType.leave);

                    }
                }
            }
            //发送邮件到员工
            if (Helper.IsSendmail)
            {
                //发送给员工，邮件通知
                string email = "";
                string strTitle = "";
                if (isaudit)
                {
                    strTitle = "批量审批通知：您的加班申请已经被拒绝";

                    strSql = " SELECT  appemail+','+email as e   FROM  [appform_overtimelists] where id in ("+auditingids+") ";

                }
                else
                {
                    strTitle = "批量审批通知：您的请假申请已经被拒绝";
                    strSql = " SELECT  appemail+','+email as e   FROM  [appform_leavelists] where id in (" + auditingids + ") ";
                }

                DataSet ds = DBHelper.Instance.ExeDataSet(strSql);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {


                    email += dr["e"].ToString() + ",";



                }
                Helper.Sendmail(
                    email,
                      strTitle,
                    "您的审批已经被拒绝，详情请到<a href=" + resulturl + ">" + resulturl + "</a> 查看");
            }
            Response.Redirect("auditinglist.aspx");
        }
        //批量审批同意功能
        protected void btn_agreen_Click(object sender, EventArgs e)
        {
            bool isaudit = true;
            if (((Button)sender).CommandName == "leave")
            {
                isaudit = false;

            }

            string resulturl = AppformHelper.GetFullUrl("appform");
            string auditingids = Helper.FormatIds(Request["theids"]);

            //更新申请者的信息
            string strSql = "";
            if (isaudit)
            {
                strSql = " update appform_log set isprocess=1 where appid in (" + auditingids + ")   and apptype='overtime' and  toid=" + uid;
               

            }
            else
            {
                strSql = " update appform_log set isprocess=1 where appid in (" + auditingids + ")   and apptype='leave' and  toid=" + uid;

            }
            DBHelper.Instance.ExeNonquery(strSql);

            //插入审批内容
            string[] appids = auditingids.Split(',');
            foreach (string id in appids)
            {
                if (id != "")
                {
                    if (isaudit)
                    {
                        LogHelper.InsertLog(id, username, username + "审批同意了申请", "审批同意", uid.ToString(), "0", AppType.overtime);

                    }
                    else
                    {

                        LogHelper.InsertLog(id, username, username + "审批同意了申请", "审批同意", uid.ToString(), "0", AppType.leave);

                    }
                }
            }
            //判断是否HROperator 是直接转结束
            if (UserHelper.IsInAnyRoles("hr operator"))
            {
                foreach (string id in appids)
                {

                    if (isaudit)
                    {
                        LogHelper.InsertLog(id.ToString(), "申请完成", "申请完成", AppType.overtime);
                        DBHelper.Instance.ExeNonquery(" update appform_overtimelists set auditstatus=1 where id=" + id + " and id in (select appid from appform_log where toid=" + uid + " and apptype='overtime')");
                    }
                    else
                    {
                        LogHelper.InsertLog(id.ToString(), "申请完成", "申请完成", AppType.leave);
                        DBHelper.Instance.ExeNonquery(" update appform_leavelists set auditstatus=1 where id=" + id + " and id in (select appid from appform_log where toid=" + uid + " and apptype='leave')");

                    }
                }
                Helper.Result(this, "申请流程完成", "AuditingList.aspx");
            
            }
            //转下一个步骤
            if (isaudit)
            {
                Helper.Result(this, "请选择下一步操作", "appform_nextsteps.aspx?t=o&id=" + Server.UrlEncode(auditingids));

            }
            else
            {

                
                Helper.Result(this, "请选择下一步操作", "appform_nextsteps.aspx?id=" + Server.UrlEncode(auditingids));
            }
        }






    }
}
