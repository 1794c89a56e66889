/*
 * Lets one applicant file leave for many staff from an uploaded .xlsx sheet. btnUpload_Click
 * stores the sheet's rows in appform_temp_leave under a fresh batch guid kept in hf_guid, and Bind
 * shows that batch joined to users_users. While binding, gv_overtimelist_RowDataBound stamps each
 * row with the chosen approver and records the annual-leave and leave-type checks in hidden
 * fields. Button1_Click reads the grid rows back and, for rows that passed, inserts
 * appform_leavelists records, writes logs and mails the approver; grid cell positions are the
 * hand-off between these steps.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data.OleDb;
using NPOI.HSSF.UserModel;
using Appform.BLL;


namespace Appform.Appform
{
    public partial class leave_newbatch : System.Web.UI.Page
    {
        #region 事件
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
               
                DataTable dt;

                // Applicant fields come from the logged-in user; with no matching row they stay
                // empty.
                dt = UsersHelper.GetUserInfoById(UserHelper.GetUserId);

                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];

                    txt_uname.Text = dr["displayname"].ToString();
                    txt_email.Text = dr["email"].ToString() ;
                    hf_appuid.Value = dr["uid"].ToString();
                    hf_appstaffcode.Value =dr["staffcode"].ToString();

                }

                AppformBLLHelper.BindAuditUser (rbl_audit);

            }
        }


        protected void btnUpload_Click(object sender, EventArgs e)
        {
            // A new guid is made on every upload click, even when the checks below fail, so each
            // upload starts a fresh batch and Bind shows only rows of the latest one.
            hf_guid.Value = Guid.NewGuid().ToString();
            if (rbl_audit.SelectedValue == "")
            {
                Helper.Result(this, "请选择审批人员");
            }
            else
            {
                //检查文件扩展名
                string fileName = fudExcel.FileName;//客户端文件路径

                string fileEx = Path.GetExtension(fileName);

                // The comparison is case-sensitive, so a file ending in .XLSX is refused too.
                if (fileEx != ".xlsx")
                {
                    Helper.Result(this, "上传文件扩展必须是(xlsx)文件！");
                    return;
                }


                string serverPath = string.Empty;
                string excelPath = AppHelper.GetAppPath() + "temp/";

                string path = Server.MapPath(excelPath);

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                //设置服务器路径
                string fullName = DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetFileName(fudExcel.FileName);

                // The yyyyMMddHHmmss prefix keeps uploads of the same file name apart unless two
                // arrive within the same second.
                serverPath = path + fullName;

                //保存文件到服务器虽拟路径          

                fudExcel.SaveAs(serverPath);
                // ExcelToTable is given the app-relative path excelPath + fullName, not the mapped
                // serverPath the file was saved to.
                DataTable dt = ExcelHelper.ExcelToTable(excelPath + fullName);

                string staffcode = "";
                int hours = 0;
                DateTime d1 = DateTime.Today;
                DateTime d2 = DateTime.Today;
                string reason = "";
                string sql = "";
                string username = "";
                string leavetext = "";

                // Rows with an empty 员工号 are skipped; every other row adds one begin…end insert
                // block to a single batch tagged with hf_guid.
                foreach (DataRow dr in dt.Rows)
                {
                    staffcode = dr["员工号"].ToString ();

                    if (staffcode != "")
                    {
                        d1 = DateTime.Parse(dr["请假开始时间"].ToString());
                        d2 = DateTime.Parse(dr["请假结束时间"].ToString());
                        // Hours are stored as an integer count of tenths: 7.5 becomes 75, and 7.25
                        // becomes 72 because Convert.ToInt32 rounds 72.5 to the even neighbour.
                        // Bind divides by 10.0 to show them again.
                        hours = System.Convert.ToInt32(10d * double.Parse(dr["请假共计小时"].ToString()));
                        reason = dr["请假原因"].ToString();
                        leavetext = dr["请假类别"].ToString();
                        username = dr["姓名"].ToString();

                        // The reason has straight apostrophes replaced by a ‘ character rather
                        // than doubled like the other values, so its stored text can differ from
                        // the sheet.
                        sql += @"                         
                        begin
                        insert into appform_temp_leave(username,staffcode,begintime,endtime,totalhour,reason,guid,leavetype)
                        values('" + SqlText(username) + "', '" + SqlText(staffcode) + "' , '" + d1.ToString () + "' , '" + d2.ToString() + "' , '" + hours.ToString() + "' , '" + reason.Replace ("'","‘") + "' , '" + SqlText(hf_guid.Value) +  "', '" +  SqlText(leavetext)  + "') end ";

                    }

                }

                // If no row had a staff code, nothing is executed and the grid keeps its previous
                // contents.
                if (sql != "")
                {
                    DBHelper.Instance.ExeNonquery(sql);
                    Bind();
                }

            }
        }

        public void Bind()
        {
            // The inner join needs both staffcode and username to match a users_users row, so temp
            // rows without such a user are not shown and never reach Button1_Click.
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
where guid='" + SqlText(hf_guid.Value) + "'";

            gv_overtimelist.DataSource = DBHelper.Instance.ExeDataSet(sql);
            gv_overtimelist.DataBind();

        }



        #endregion

        /// <summary>
        /// Doubles single quotes so the value stays inside its SQL string literal, e.g. O'Neil →
        /// O''Neil; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }


        public void Button1_Click(object sender, EventArgs e)
        {
            string sql = "";

            string appuid = hf_appuid.Value;
            string appusername = txt_uname.Text;
            string appemail = txt_email.Text;
            string appstaffcode = hf_appstaffcode.Value;

            string username = "";
            string displayname = "";
            string uid = "0";
            string email = "";
            string staffcode = "";
            string auditname = "";

            DateTime d1 = DateTime.Today;
            DateTime d2 = DateTime.Today;
            double totalhour = 0;
            string department = "";
            string reason = "";
            string apptext = "";
            string leavetext = "";
            string title = "";
            string paytype1 = "";

            string audituid = rbl_audit.SelectedItem.Value;
            string isok = "1";



            // Approver uid, email and name come from the drop-down choice; this email is the
            // address the batch notice is sent to.
            DataSet ds = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + int.Parse(audituid));
            //审批人信息
            uid = ds.Tables[0].Rows[0]["uid"].ToString();
            email = ds.Tables[0].Rows[0]["email"].ToString();
            auditname = ds.Tables[0].Rows[0]["displayname"].ToString();

            string _Ids = "";
            foreach (GridViewRow mdr in gv_overtimelist.Rows)
            {
               // hf_leavetype holds the id CheckLeaveType stored during binding; rows holding -1,
               // where the type was not found, are skipped.
               int _typeid =int.Parse (((HiddenField)mdr.FindControl("hf_leavetype")).Value );
                if(_typeid >0)
                {
                    string app_casualleave="0";
                    string app_sickleave = "0";
                    string app_annulleave = "0";
                    string app_marriageleave = "0";
                    string app_workinjuryleave = "0";
                    string app_funeralleave = "0";
                    string app_childbearingleave = "0";
                    string app_pleaveleave = "0";
                    string app_workingoffleave = "0";
                    string app_travelleave = "0";
                    string app_other = "0";


                    // Exactly one flag column is set to 1 from the type id: id 1 sets
                    // app_annulleave, id 2 app_sickleave, through id 11 for app_other; an id above
                    // 11 leaves every flag at 0.
                    switch (_typeid - 1)
                    {
                        case 0:
                            app_annulleave = "1";
                            break;
                        case 1:
                            app_sickleave = "1";
                            break;
                        case 2:
                            app_workingoffleave = "1";
                            break;
                        case 3:
                            app_workinjuryleave = "1";
                            break;
                        case 4:
                            app_casualleave = "1";
                            break;
                        case 5:
                            app_funeralleave = "1";
                            break;
                        case 6:
                            app_childbearingleave = "1";
                            break;
                        case 7:
                            app_pleaveleave = "1";
                            break;
                        case 8:
                            app_marriageleave = "1";
                            break;
                        case 9:
                            app_travelleave = "1";
                            break;
                        case 10:
                            app_other = "1";
                            break;


                    }


                    sql = "";

                    // Positions follow the grid columns: 1 department, 2 display name, 3 username,
                    // 4 staff code, 5 and 6 the dates, 7 hours, 8 type text, 9 reason.
                    department = mdr.Cells[1].Text;
                    displayname = mdr.Cells[2].Text;
                    username = mdr.Cells[3].Text;
                    staffcode = mdr.Cells[4].Text;

                    d1 = DateTime.Parse(mdr.Cells[5].Text);
                    d2 = DateTime.Parse(mdr.Cells[6].Text);
                    try
                    {
                        // Hours become minutes, e.g. 7.5 → 450. If the product is not a whole
                        // number, int.Parse throws and the catch leaves totalhour at its value
                        // from the previous row, or 0 on the first.
                        totalhour = int.Parse((float.Parse(mdr.Cells[7].Text.Trim()) * 60).ToString());
                    }
                    catch
                    {

                    }


                    // GridView renders an empty cell as &nbsp;, which is stripped so a blank
                    // reason is stored as an empty string.
                    reason = mdr.Cells[9].Text.Replace("&nbsp;", "");
                    apptext = mdr.Cells[8].Text;

                    audituid = ((Label)mdr.FindControl("lbl_audit")).Text;
                    audituid = ((HiddenField)mdr.FindControl("hf_uid")).Value;
                    // hf_isok was set to "0" during binding when annual leave was short; only rows
                    // holding "1" are inserted.
                    isok = ((HiddenField)mdr.FindControl("hf_isok")).Value;



                    if (isok == "1")
                    {

                        // Each row's insert runs on its own, with process set to 1 and the apptext
                        // column given the type id; SCOPE_IDENTITY() returns the new row's id for
                        // the logs and the mail.
                        sql += @"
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
values(" + int.Parse(appuid) + ",'" + SqlText(appemail) + "','" + SqlText(appusername) + "', '" + SqlText(appstaffcode) + "',";

                        sql += "'" + d1.ToString() + "','" + d2.ToString() + "'," + totalhour.ToString() + ",";
                        sql += "'" + SqlText(staffcode) + "','" + SqlText(username) + "','" + SqlText(displayname) + "','" + SqlText(department) + "', ";
                        sql += "'" + _typeid.ToString() + "', '" + SqlText(reason) + "', ";
                        sql += app_casualleave + "," + app_sickleave + "," + app_annulleave + "," + app_marriageleave + ",";
                        sql += app_workinjuryleave + "," + app_funeralleave + "," + app_childbearingleave + "," + app_other + ",";
                        sql += app_pleaveleave + "," + app_workingoffleave + "," + app_travelleave + ", 1 ); select SCOPE_IDENTITY(); ";

                        object _newid;

                        _newid = DBHelper.Instance.ExeScalar(sql);
                        // Ids are joined with semicolons, e.g. "12;13;", for the mail body.
                        _Ids += _newid + ";";
                        // Two log entries per request: one recording the submission, and one
                        // naming applicant and approver uid for the step waiting on approval.
                        LogHelper.InsertLog(_newid.ToString(), appusername, appusername + "为" + displayname + " 提交了一个新的请假申请ID为" + _newid, "", AppType.leave);
                        title = "提交审批";

                        string contents = appusername + "提交了申请，等待" + auditname + "审批";
                        LogHelper.InsertLog(_newid.ToString(), appusername, contents, title, appuid, uid, AppType.leave);



                    }

                }
               
            }
            /////邮件提醒/


            if (Helper.IsSendmail)
            {
                // One notice goes to the approver for the whole batch, only when Helper.IsSendmail
                // is set, listing every inserted id.
                string bodyString = "【LeaveID:" + _Ids
           + "】批量请假审批通知，" + txt_uname.Text + "请求审批请假。";

                Helper.Sendmail(email, bodyString, "" + bodyString + " 详情请到请假系统上查看 ");
            }

            // Reached after the loop however many rows were inserted, including none.
            Helper.Result(this, "操作成功", "leave_my.aspx");
        }
        public bool CheckAnnualIsOK(string _name, string _staffcode, string leavetext, string hour)
        {
            // GetAnnualHour's text is split on '$' and its first part is taken as the available
            // amount.
            string annualinfo = AppformHelper.GetAnnualHour(_name, _staffcode);
            string avaliabe = annualinfo.Split('$')[0];
            float hourPM = float.Parse(hour);

            // Only the 年休假 type is checked: hours above the available amount times 8 fail, e.g.
            // available 5 allows up to 40 and 42 returns false. Every other type returns true.
            if (leavetext == "年休假")
            {
                //当前可用的年休假
                if (hourPM > (float.Parse(avaliabe) * 8))
                {
                    return false;
                }
            }
            return true;

        }

        public int CheckLeaveType(string _leavetype)
        {
            // Matches the sheet's type text against cnname; no row or a NULL id gives -1, which
            // RowDataBound flags and Button1_Click skips.
            string sql = "select id from appform_leavetypes where cnname='" + SqlText(_leavetype) + "'";

            object obj = DBHelper.Instance.ExeScalar(sql);
            if (obj == null || obj == System.DBNull.Value)
                return -1;
            else
                return int.Parse(obj.ToString());

        }




        protected void gv_applist_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "del")
            {
                string _Id = e.CommandArgument.ToString();


                // Deletes one temp row by id; Bind runs after every command so the grid shows the
                // batch as now stored.
                DBHelper.Instance.ExeNonquery(@" delete from appform_temp_leave where id=" + int.Parse(_Id));
            }
            Bind();
        }
        protected void gv_overtimelist_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {


                Label lbl = e.Row.FindControl("lbl_audit") as Label;
                HiddenField hf_uid = e.Row.FindControl("hf_uid") as HiddenField;

                // Each row shows the approver chosen in rbl_audit at the time the grid is bound.
                lbl.Text = rbl_audit.SelectedItem.Text;
                hf_uid.Value = rbl_audit.SelectedItem.Value;

                ////检测年休假
                Label lbl_isok = e.Row.FindControl("lbl_isok") as Label;

                HiddenField hf_isok = e.Row.FindControl("hf_isok") as HiddenField;

                // Cells 3, 4, 7 and 8 are read as username, staff code, hours and type text, so
                // both checks depend on this column order.
                string _name = e.Row.Cells[3].Text;
                string _staffcode = e.Row.Cells[4].Text;

                string hourPM = e.Row.Cells[7].Text;
                string leavetype = e.Row.Cells[8].Text;

                bool iscorrect = CheckAnnualIsOK(_name, _staffcode, leavetype, hourPM);

                if (!iscorrect)
                {
                    lbl_isok.Text = "年休假不足";
                    hf_isok.Value = "0";
                }

                ///检查假种
                Label lbl_leavetype = e.Row.FindControl("lbl_leavetype") as Label;

                HiddenField hf_leavetype = e.Row.FindControl("hf_leavetype") as HiddenField;

                int typeid = CheckLeaveType(leavetype);
                hf_leavetype.Value = typeid.ToString();

                // A failed lookup only shows a red note; the row stays in the grid, but
                // Button1_Click skips it because hf_leavetype holds -1.
                if (!(typeid > 0))
                {
                    lbl_leavetype.Text = "<font  color=red>假种检测失败</font>";

                }


            }
        }


    }
}
