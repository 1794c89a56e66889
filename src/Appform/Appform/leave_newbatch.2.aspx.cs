using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

namespace Appform.Appform
{
    public partial class leave_newbatch : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                var dt = UsersHelper.GetUserInfoById(UserHelper.GetUserId);
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    txt_uname.Text = row["displayname"].ToString();
                    txt_email.Text = row["email"].ToString();
                    hf_appuid.Value = row["uid"].ToString();

                    hf_appstaffcode.Value = row["staffcode"].ToString();
                }
                AppformBLLHelper.BindAuditUser(rbl_audit);
            }
        }

        private static string Quote(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            hf_guid.Value = Guid.NewGuid().ToString();

            if (rbl_audit.SelectedValue == "")
            {
                Helper.Result(this, "请选择审批人员");
                return;
            }
            string extenst = fudExcel.FileName.Substring(fudExcel.FileName.LastIndexOf('.'));
            if (extenst != ".xlsx")            //扩展名必须为xlsx,否则不处理。
            {
                Helper.Result(this, "上传文件扩展必须是(xlsx)文件！");
                return;
            }
            string strPath = String.Empty, strRelativePath, strRootPath, strFileName;
            strRelativePath = AppHelper.GetAppPath() + "temp/"; //相对根目录
            strRootPath = Server.MapPath(strRelativePath);         //物理目录
            //判断文件是否存在，不存在则创建
            if (!Directory.Exists(strRootPath))
            {
                Directory.CreateDirectory(strRootPath);
            }
            strFileName = DateTime.Now.ToString("yyyyMMddHHmmss") +
            Path.GetFileName(fudExcel.FileName);
            strPath = strRootPath + strFileName;                //完整路径
            fudExcel.SaveAs(strPath);

            DataTable dt = ExcelHelper.ExcelToTable(strRelativePath + strFileName);
            string staffcode = "";
            int totalhour = 0;
            DateTime begintime = DateTime.Today;
            DateTime endtime = DateTime.Today;
            string reason = "";
            string username = "";
            string leavetype = "";
            string strsql = "";
            foreach (DataRow dr in dt.Rows)
            {
                staffcode = dr["员工号"].ToString();
                    if (staffcode != "")
                    { 
                        begintime = DateTime.Parse(dr["请假开始时间"].ToString());
                        endtime = DateTime.Parse(dr["请假结束时间"].ToString());
                        totalhour = Convert.ToInt32(10* Double.Parse(dr["请假共计小时"].ToString()));
                        reason = dr["请假原因"].ToString();
                        leavetype = dr["请假类别"].ToString();
                        username = dr["姓名"].ToString();
                        strsql += @"                         
                        begin
                        insert into appform_temp_leave(username,staffcode,begintime,endtime,totalhour,reason,guid,leavetype)
                        values('" + Quote(username)+  @"', '" + Quote(staffcode) + @"' , '" + begintime + @"' , '" + endtime + @"' , '" + totalhour + @"' , '"
                         + reason.Replace("'", "‘")+"' , '"+ Quote(hf_guid.Value) + "', '" + Quote(leavetype) +"') end ";
                    }
            }
            if (strsql != "")
            {
                DBHelper.Instance.ExeNonquery(strsql);
                Bind();
            }
        }

        public void Bind()
        {
            string sql = @"
select 
users_users.uid as uid,
users_users.username,
appform_temp_leave.id,
users_users.StaffCode,
users_users.DisplayName,
begintime, 
endtime, 
totalhour/10.0 as totalhour,
leavetype,
Department as deptname,
reason
from appform_temp_leave
inner join  users_users
on appform_temp_leave.staffcode=users_users.StaffCode and 
appform_temp_leave.username=users_users.username
where guid='" + Quote(hf_guid.Value) + "'";
            gv_overtimelist.DataSource = DBHelper.Instance.ExeDataSet(sql);
            gv_overtimelist.DataBind();
        }

        public void Button1_Click(object sender, EventArgs e)
        {
            string recordIDs = "";
            string appuid = hf_appuid.Value;
            string appusername = txt_uname.Text;
            string appemail = txt_email.Text;
            string appstaffcode = hf_appstaffcode.Value;
            string applogText = "", applogText2 = "";
            string uid = "0";
            string email = "";
            string displayname = "";
            string staffcode = "";
            string username = "";

            string dept = "";
            DateTime fromdate = DateTime.Today;
            DateTime todate = DateTime.Today;
            double totalhour = 0;
            string leavedisplayname = "";
            string apptext = "";
            string reason = "";
            string strsql = "";
            string AuditId = this.rbl_audit.SelectedItem.Value;            //审批ID
            string isOK = "1";
            DataSet ds = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + int.Parse(AuditId));
            uid = ds.Tables[0].Rows[0]["uid"].ToString();
            email = ds.Tables[0].Rows[0]["email"].ToString();
            displayname = ds.Tables[0].Rows[0]["displayname"].ToString();
            string smail = "";
            foreach (GridViewRow gvr in gv_overtimelist.Rows)
            {
                int leavetype = int.Parse(((HiddenField)gvr.FindControl("hf_leavetype")).Value);
                if (leavetype > 0)
                {
                    string app_casualleave = "0";
                    string app_sickleave = "0"; ;
                    string app_annulleave = "0"; ;
                    string app_marriageleave = "0"; ;
                    string app_workinjuryleave = "0"; ;
                    string app_funeralleave = "0"; ;
                    string app_childbearingleave = "0"; ;
                    string app_other = "0"; ;
                    string app_pleaveleave = "0"; ;
                    string app_workingoffleave = "0"; ;
                    string app_travelleave = "0"; ;

                    switch (leavetype - 1)
                    {
                        case 0:
                            app_casualleave = "1"; break;
                        case 1:
                            app_sickleave = "1"; break;
                        case 2:
                            app_annulleave = "1"; break;
                        case 3:
                            app_marriageleave = "1"; break;
                        case 4:
                            app_workinjuryleave = "1"; break;
                        case 5:
                            app_funeralleave = "1"; break;
                        case 6:
                            app_childbearingleave = "1"; break;
                        case 7:
                            app_other = "1"; break;
                        case 8:
                            app_pleaveleave = "1"; break;
                        case 9:
                            app_workingoffleave = "1"; break;
                        case 10:
                            app_travelleave = "1"; break;
                        default:
                            break;
                    }

                    strsql = "";
                    dept = gvr.Cells[1].Text;
                    leavedisplayname = gvr.Cells[2].Text;
                    username = gvr.Cells[3].Text;
                    staffcode = gvr.Cells[4].Text;
                    fromdate = DateTime.Parse(gvr.Cells[5].Text);
                    todate = DateTime.Parse(gvr.Cells[6].Text);
                    try
                    {
                        float minutes = float.Parse(gvr.Cells[7].Text.Trim()) * 60f;
                        totalhour = int.Parse(minutes.ToString());
                    }
                    catch
                    {
                    }
                    apptext = gvr.Cells[8].Text;
                    reason = gvr.Cells[9].Text.Replace("&nbsp;", "");
                    string strAudit = ((Label)gvr.FindControl("lbl_audit")).Text;
                    AuditId = ((HiddenField)gvr.FindControl("hf_uid")).Value;
                    isOK = ((HiddenField)gvr.FindControl("hf_isok")).Value;
                    if (isOK == "1")
                    {


                        strsql = strsql + @"
                insert into appform_leavelists
 (
appuid, appemail, appusername,appstaffcode,
fromdate,todate,totalhour,  
staffcode, username, displayname ,department,
 apptext,reason,
 app_casualleave, app_sickleave, app_annulleave, app_marriageleave,
 app_workinjuryleave, app_funeralleave, app_childbearingleave, app_other,
app_pleaveleave, app_workingoffleave, app_travelleave ,process

 )
values("
     + int.Parse(appuid) + ",'" + Quote(appemail) + "','" + Quote(appusername) + "', '" + Quote(appstaffcode) + "'," +
     "'" + fromdate + "','" + todate + "'," + totalhour + "," +
     "'" + Quote(staffcode) + "','" + Quote(username) + "','" + Quote(leavedisplayname) + "','" + Quote(dept) + "', " +
     "'" + leavetype + "', '" + Quote(reason) + "', " +
     app_workinjuryleave + "," + app_sickleave + "," + app_casualleave + "," + app_pleaveleave + "," +
     app_marriageleave + "," + app_funeralleave + "," + app_childbearingleave + "," + app_travelleave + "," +
     app_other + "," + app_annulleave + "," + app_workingoffleave + @", 1 ); select SCOPE_IDENTITY(); ";
                        var id = DBHelper.Instance.ExeScalar(strsql);
                        recordIDs += id + ";";
                        LogHelper.InsertLog(id.ToString(), appusername, appusername + "为" + leavedisplayname + " 提交了一个新的请假申请ID为" + id, "", AppType.leave);

                        applogText = "提交审批"; applogText2 = appusername + "提交了申请，等待" + displayname + "审批";
                        LogHelper.InsertLog(id.ToString(), appusername, applogText2, applogText, appuid, uid, AppType.leave);
                    }

                }
            }
            if (Helper.IsSendmail)
            {
                smail = "【LeaveID:" + recordIDs + "】批量请假审批通知，" + txt_uname.Text + "请求审批请假。";
                Helper.Sendmail(email, smail, smail + " 详情请到请假系统上查看 ");
            }

            Helper.Result(this, "操作成功", "leave_my.aspx");

        }

        //检查是否要剩余年休假
        public bool CheckAnnualIsOK(string _name, string _staffcode, string leavetext, string hour)
        {
            string s = AppformHelper.GetAnnualHour(_name, _staffcode);
            string[] s1 = s.Split('$');
            string year = s1[0];
            float f = float.Parse(hour);
            if (leavetext == "年休假")
            {
                if (f > float.Parse(year) * 8)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检测假种
        /// </summary>
        /// <param name="_leavetype"></param>
        /// <returns></returns>
        public int CheckLeaveType(string _leavetype)
        {
            string sql = "select id from appform_leavetypes where cnname='" + Quote(_leavetype) + "'";
            object o = DBHelper.Instance.ExeScalar(sql);
            if (o == null || o == DBNull.Value)
                return -1;
            else
                return int.Parse(o.ToString());
        }

        protected void gv_applist_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "del")
            {
                string id = e.CommandArgument.ToString();
                DBHelper.Instance.ExeNonquery(" delete from appform_temp_leave where id=" + int.Parse(id));
            }
            Bind();
        }

        protected void gv_overtimelist_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Label lbl_audit = e.Row.FindControl("lbl_audit") as Label;
                HiddenField hf_uid = e.Row.FindControl("hf_uid") as HiddenField;
                lbl_audit.Text = this.rbl_audit.SelectedItem.Text;
                hf_uid.Value = this.rbl_audit.SelectedItem.Value;

                Label lbl_isok = e.Row.FindControl("lbl_isok") as Label;
                HiddenField hf_isok = e.Row.FindControl("hf_isok") as HiddenField;
                string AnnualHour = e.Row.Cells[3].Text;
                string staffcode = e.Row.Cells[4].Text;
                string hour = e.Row.Cells[7].Text;
                string leavetype = e.Row.Cells[8].Text;

                bool isok = CheckAnnualIsOK(AnnualHour, staffcode, leavetype, hour);
                if (!isok)
                {
                    lbl_isok.Text = "年休假不足";
                    hf_isok.Value = "0";
                }
                Label lbl_leavetype = e.Row.FindControl("lbl_leavetype") as Label;
                HiddenField hf_leavetype = e.Row.FindControl("hf_leavetype") as HiddenField;
                int leavetypes = this.CheckLeaveType(leavetype);
                hf_leavetype.Value = leavetypes.ToString();
                if (leavetypes <= 0)
                {
                    lbl_leavetype.Text = "<font  color=red>假种检测失败</font>";
                }
            }
        }
    }
}
