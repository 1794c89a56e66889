/*
 * Lets a user upload an .xlsx of overtime rows for several staff, preview them, and submit them
 * all to one chosen approver. The upload handler saves the file to a temp folder, reads it into a
 * table, and copies each row into appform_temp_overtime tagged with a fresh GUID kept in hf_guid.
 * Bind shows only the rows with that GUID, joined to users_users. Rows can be deleted from the
 * preview; Button1_Click then turns each remaining grid row into an appform_overtimelists record,
 * logs it, and emails the approver once.
 */
using Appform;
using DNHelper;
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

namespace Appform.Appform
{
    public partial class Batchovertime_new : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Only the first load fills the applicant fields. The text boxes and the hidden
                // uid and staffcode fields keep their values across later postbacks, where
                // Button1_Click reads them.
                DataTable dt = UsersHelper.GetUserInfoById(UserHelper.GetUserId);
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];

                    this.txt_uname.Text = dr["displayname"].ToString();
                    this.txt_email.Text = dr["email"].ToString();


                    this.hf_appuid.Value = dr["uid"].ToString();
                    this.hf_appstaffcode.Value = dr["staffcode"].ToString();
                }

                AppformBLLHelper.BindAuditUser(this.rbl_audit);
            }
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            // A new GUID on every upload means the preview and the submit only see rows from the
            // latest file. Rows from earlier uploads stay in the temp table but no longer match.
            hf_guid.Value = Guid.NewGuid().ToString();

            #region

            if (this.rbl_audit.SelectedValue == "")
            {
                Helper.Result(this, "请选择审批人员");
            }
            else
            {
                string fileName = fudExcel.FileName;

                // The comparison is case-sensitive, so a name ending in ".XLSX" is rejected, and
                // so is a name with no dot, whose ext is empty.
                string ext = fileName.LastIndexOf('.') >= 0 ? fileName.Substring(fileName.LastIndexOf('.')) : "";//扩展名
                if (ext != ".xlsx")
                {
                    Helper.Result(this, "上传文件扩展必须是(xlsx)文件！");
                }
                else
                {

                    string path = String.Empty;//相对地址：用于最后显示文件的路径

                    string updir = AppHelper.GetAppPath() + "temp/";
                    string upload = Server.MapPath(updir);
                    if (!Directory.Exists(upload))
                        Directory.CreateDirectory(upload);


                    // The timestamp prefix, to the second, keeps files with the same name from
                    // overwriting each other unless they are uploaded within the same second.
                    string uploadName = DateTime.Now.ToString("yyyyMMddHHmmss") + System.IO.Path.GetFileName(fudExcel.FileName);
                    path = upload + uploadName;

                    fudExcel.SaveAs(path);

                    // The file is saved to the mapped physical path but read back through the
                    // virtual path updir plus uploadName.
                    DataTable dtable = ExcelHelper.ExcelToTable(updir + uploadName);

                    string staffcode = "";//员工号
                    int hours = 0;//加班时长
                    DateTime begintime = DateTime.Today;
                    DateTime endtime = DateTime.Today;
                    string reason = "";//加班原因
                    string sql = "";
                    string username = "";//单据上的用户

                    string paytype = "";
                    string overtimetype = "";

                    foreach (DataRow dr in dtable.Rows)
                    {

                        staffcode = dr["员工号"].ToString();
                        // Rows with an empty staff code are skipped, so blank trailing lines in
                        // the sheet add nothing.
                        if (staffcode == "")
                            continue;

                        begintime = DateTime.Parse(dr["加班开始时间"].ToString());
                        endtime = DateTime.Parse(dr["加班结束时间"].ToString());
                        // Hours are stored as tenths in an integer: 2.5 becomes 25, and Bind
                        // divides by 10.0 to show 2.5 again. Convert.ToInt32 rounds away any
                        // further decimals.
                        hours = Convert.ToInt32(Convert.ToDouble(dr["加班共计小时"].ToString()) * 10);
                        reason = dr["加班原因"].ToString();

                        overtimetype = dr["加班类别"].ToString();
                        paytype = dr["结算方式"].ToString();

                        username = dr["姓名"].ToString();

                        // Each row becomes its own begin...end block appended to one batch, so all
                        // rows are sent in a single call. Quotes are doubled everywhere except in
                        // the reason, where they are replaced by a full-width quote.
                        sql = sql + @"                         
                            begin
                          insert into appform_temp_overtime(username,staffcode,begintime,endtime,totalhour,reason,guid,overtimetype,paytype)
                          values('" + username.Replace("'", "''") + "', '" + staffcode.Replace("'", "''") + "' , '" + begintime.ToString() + "' , '" + endtime.ToString() + "' , '" + hours.ToString() + "' , '" + reason.Replace("'", "‘") + "' , '" + this.hf_guid.Value + "', '" + overtimetype.Replace("'", "''") + "','" + paytype.Replace("'", "''") + "') end ";


                    }
                    // A sheet with no usable rows leaves sql empty, and then nothing is run or
                    // rebound.
                    if (sql != "")
                    {
                        DBHelper.Instance.ExeNonquery(sql);
                        Bind();
                    }



                }
            }

            #endregion
        }

        public void Bind()
        {
            // The inner join drops uploaded rows whose staff code matches no user, so they are
            // neither shown in the preview nor submitted.
            string sql = @"
select 
users_users.uid as uid,
users_users.username,
appform_temp_overtime.id,
users_users.StaffCode,
users_users.DisplayName,
begintime, 
endtime, 
totalhour/10.0 as totalhour,
paytype, 
overtimetype,
Department as deptname,
reason
from appform_temp_overtime
inner join  users_users
on appform_temp_overtime.staffcode=users_users.StaffCode  
where guid='" + hf_guid.Value.Replace("'", "''") + "'";
            this.gv_overtimelist.DataSource = DBHelper.Instance.ExeDataSet(sql);
            this.gv_overtimelist.DataBind();
        }
        public void Button1_Click(object sender, EventArgs e)
        {
            string sql = "";
            string contents = "";

            string uid = int.Parse(this.hf_appuid.Value).ToString();
            string displayname = this.txt_uname.Text;
            string email = this.txt_email.Text;
            string staffcode = this.hf_appstaffcode.Value;
            string strlogmsg = "";
            string toid = "0";
            string emailto = "";
            string emailnme = "";
            DateTime stime = DateTime.Today;
            DateTime etime = DateTime.Today;
            double totalhours = 0;

            string deptname = "";
            string loginname = "";
            string usercode = "";
            string realname = "";
            string paytype = "";
            string overtimetype = "";
            string overtimereason = "";

            string auditid = "";
            auditid = this.rbl_audit.SelectedItem.Value;
            // The selected approver is looked up once, and every row in the batch is sent to this
            // uid and email.
            DataSet usds = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + int.Parse(auditid).ToString());
            toid = usds.Tables[0].Rows[0]["uid"].ToString();
            emailto = usds.Tables[0].Rows[0]["email"].ToString();

            emailnme = usds.Tables[0].Rows[0]["displayname"].ToString();

            string ids = "";

            foreach (GridViewRow item in gv_overtimelist.Rows)
            {
                sql = "";

                // Cell indexes follow the grid's column layout: 1 department, 2 display name, 3
                // login name, 4 staff code, 5 and 6 start and end, 7 hours, 8 and 9 the two type
                // fields, 10 reason. Changing the grid columns means changing these indexes.
                loginname = item.Cells[3].Text;
                realname = item.Cells[2].Text;
                usercode = item.Cells[4].Text;
                deptname = item.Cells[1].Text;
                stime = DateTime.Parse(item.Cells[5].Text);
                etime = DateTime.Parse(item.Cells[6].Text);
                try
                {
                    // The displayed hours are converted to minutes: 2.5 becomes 150. If the
                    // product does not print as a whole number, the exception is swallowed and
                    // totalhours keeps the previous row's value, or 0 on the first row.
                    totalhours = int.Parse((float.Parse(item.Cells[7].Text.Trim()) * 60).ToString());
                }
                catch
                {
                }
                paytype = item.Cells[8].Text;
                overtimetype = item.Cells[9].Text;
                // GridView renders an empty cell as &nbsp;, which is stripped here so that an
                // empty reason is stored empty.
                overtimereason = item.Cells[10].Text.Replace("&nbsp;", "");

                auditid = ((Label)item.FindControl("lbl_audit")).Text;


                sql = sql + @"
                insert into appform_overtimelists
 (appuid, appemail, appusername,appstaffcode,
   fromdate,todate,totalhour,  
   staffcode, username, displayname ,department,
 overtimetype, paytype, reason,process
 )
values(" + uid + ",'" + email.Replace("'", "''") + "','" + displayname.Replace("'", "''") + "', '" + staffcode.Replace("'", "''") + "',";

                sql = sql + "'" + stime.ToString() + "','" + etime.ToString() + "'," + totalhours.ToString() + ",";
                sql = sql + "'" + usercode.Replace("'", "''") + "','" + loginname.Replace("'", "''") + "','" + realname.Replace("'", "''") + "','" + deptname.Replace("'", "''") + "', ";
                // The trailing select SCOPE_IDENTITY() returns the id of the row just inserted,
                // which ExeScalar hands back. Every row starts with process 1.
                sql = sql + "'" + paytype.Replace("'", "''") + "','" + overtimetype.Replace("'", "''") + "', '" + overtimereason.Replace("'", "''") + "',1) ; " +
                             " select SCOPE_IDENTITY()";

                object idobj = DBHelper.Instance.ExeScalar(sql);

                // Ids accumulate as "12;13;" and go into the subject of the single email sent
                // after the loop.
                ids = ids + idobj?.ToString() + ";";

                // Each form gets two log entries: one records the submission for the named staff
                // member, and one records the hand-off from the applicant's uid to the approver's
                // uid.
                LogHelper.InsertLog(idobj.ToString(), displayname, displayname + "为" + realname + " 提交了一个新的加班申请ID为" + idobj?.ToString(), "", AppType.overtime);

                strlogmsg = "提交审批";
                contents = displayname + "提交了申请，等待" + emailnme + "审批";

                LogHelper.InsertLog(idobj.ToString(), displayname, contents, strlogmsg, uid, toid, AppType.overtime);
            }

            if (Helper.IsSendmail)
            {
                string title = "【OverTimeID:" + ids + "】批量加班审批通知，" + this.txt_uname.Text + "请求审批加班。";
                Helper.Sendmail(emailto, title, title + " 详情请到请假系统上查看 ");
            }
            Helper.Result(this, "操作成功", "overtime_my.aspx");
        }

        protected void gv_applist_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // Only "del" deletes, parsing the argument as an int id, but every command rebinds the
            // grid.
            if (e.CommandName == "del")
            {
                string arg = e.CommandArgument.ToString();

                DBHelper.Instance.ExeNonquery(" delete from appform_temp_overtime where id=" + int.Parse(arg).ToString());
            }

            Bind();
        }

        protected void gv_overtimelist_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Label lbl_audit = e.Row.FindControl("lbl_audit") as Label;
                HiddenField hf_uid = e.Row.FindControl("hf_uid") as HiddenField;

                // Every row shows the approver currently selected in rbl_audit, not a value of its
                // own.
                lbl_audit.Text = rbl_audit.SelectedItem.Text;
                hf_uid.Value = rbl_audit.SelectedItem.Value;
            }
        }
    }


}
