using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Appform.Appform
{
    public partial class Batchovertime_new : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                DataTable dt = UsersHelper.GetUserInfoById(UserHelper.GetUserId);
                if (dt.Rows.Count > 0)
                {
                    var dr = dt.Rows[0];
                    txt_uname.Text = dr["displayname"].ToString();
                    txt_email.Text = dr["email"].ToString();
                    hf_appuid.Value = dr["uid"].ToString();
                    hf_appstaffcode.Value = dr["staffcode"].ToString();
                }
                AppformBLLHelper.BindAuditUser(rbl_audit);
            }
        }

        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {

            hf_guid.Value = Guid.NewGuid().ToString();

            if (rbl_audit.SelectedValue == "")
            {
                Helper.Result(this, "请选择审批人员");
                return;
            }
            //获取文件扩展名
            string fileEx = System.IO.Path.GetExtension(fudExcel.FileName);
            if (fileEx != ".xlsx")
            {
                Helper.Result(this, "上传文件扩展必须是(xlsx)文件！"); return;
            }
            string appfilepath = "",
                relativeExcelFilePath = AppHelper.GetAppPath() + "temp/",
                physicalExcelFilePath = Server.MapPath(relativeExcelFilePath);

            if (!System.IO.Directory.Exists(physicalExcelFilePath))
            {
                System.IO.Directory.CreateDirectory(physicalExcelFilePath);
            }
            string savename = DateTime.Now.ToString("yyyyMMddHHmmss") + System.IO.Path.GetFileName(fudExcel.FileName);
            appfilepath = physicalExcelFilePath + savename;
            fudExcel.SaveAs(appfilepath);

            DataTable dt = ExcelHelper.ExcelToTable(relativeExcelFilePath + savename);
            string staffcode = "";
            int totalhour = 0;
            DateTime fromd = DateTime.Today;
            DateTime td = DateTime.Today;
            string s_reason = "", ot = "", p = "";
            string username = "";
            string sqlstr = "";

            foreach (DataRow dr in dt.Rows)
            {
                staffcode = dr["员工号"].ToString();

                if (staffcode == "") { continue; }
                fromd = DateTime.Parse(dr["加班开始时间"].ToString());
                td = DateTime.Parse(dr["加班结束时间"].ToString());
                totalhour = Convert.ToInt32(10 * double.Parse(dr["加班共计小时"].ToString()));
                s_reason = dr["加班原因"].ToString();
                ot = dr["加班类别"].ToString();
                p = dr["结算方式"].ToString();

                username = dr["姓名"].ToString();
                sqlstr += @"                         
                            begin
                          insert into appform_temp_overtime(username,staffcode,begintime,endtime,totalhour,reason,guid,overtimetype,paytype)
                          values('" + SqlText(username) + @"', '"
                                                                            + SqlText(staffcode) + @"' , '"
                                                                            + fromd + @"' , '"
                                                                            + td + @"' , '"
                                                                            + totalhour + @"' , '"
                                                                            + s_reason.Replace("'", "‘") + @"' , '"
                                                                            + hf_guid.Value + @"', '"
                                                                            + SqlText(ot) + @"','"
                                                                            + SqlText(p) + "') end ";
            }

            if (sqlstr != "")
            {
                DBHelper.Instance.ExeNonquery(sqlstr);
                Bind();
            }

        }

        public void Bind()
        {
            string sqlstr = @"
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
where guid='" + SqlText(hf_guid.Value) + "'";
            gv_overtimelist.DataSource = DBHelper.Instance.ExeDataSet(sqlstr);
            gv_overtimelist.DataBind();
        }

        public void Button1_Click(object sender, EventArgs e)
        {

            string sql = "";

            string appuid = hf_appuid.Value;
            string appname = txt_uname.Text;
            string appemail = txt_email.Text;
            string appstaffcode = hf_appstaffcode.Value;

            string _userName = "";//对应的领导
            string _displayName = "";
            string _uid = "0";
            string _email = "";
            string u_emailSubject = "";
            string _title = "";

            double thour = 0;

            DateTime from, to;
            from = DateTime.Today;
            to = DateTime.Today;

            string dept = "";
            string name = "";
            string username = "";
            string staffcode = "";
            string ot = "";
            string pay = "";
            string reason = "";

            //批量审核
            _uid = (rbl_audit.SelectedItem.Value);


            DataSet ds_audit = DBHelper.Instance.ExeDataSet(@" select * from users_users where uid=" + int.Parse(_uid));
            _uid = ds_audit.Tables[0].Rows[0]["uid"].ToString();
            _email = ds_audit.Tables[0].Rows[0]["email"].ToString();
            _displayName = ds_audit.Tables[0].Rows[0]["displayname"].ToString();


            string logid = "";

            foreach (GridViewRow gr in gv_overtimelist.Rows)
            {
                sql = "";
                dept = gr.Cells[1].Text;
                name = gr.Cells[2].Text;
                username = gr.Cells[3].Text;
                staffcode = gr.Cells[4].Text;
                from = DateTime.Parse(gr.Cells[5].Text);
                to = DateTime.Parse(gr.Cells[6].Text);
                try
                {
                    float fThour = float.Parse(gr.Cells[7].Text.Trim()) * 60;
                    thour = int.Parse(fThour.ToString());
                }
                catch { }
                ot = gr.Cells[8].Text;
                pay = gr.Cells[9].Text;
                reason = gr.Cells[10].Text.Replace("&nbsp;", "");

                _userName = ((Label)(gr.FindControl("lbl_audit"))).Text;

                sql += @"
                insert into appform_overtimelists
 (appuid, appemail, appusername,appstaffcode,
   fromdate,todate,totalhour,  
   staffcode, username, displayname ,department,
 overtimetype, paytype, reason,process
 )
values(" + int.Parse(appuid) + @",'" + SqlText(appemail) + @"','" + SqlText(appname) + @"', '" +
                SqlText(appstaffcode) + @"',";

                sql +=
                         @"'" + from + @"','" + to + @"'," + thour + @",";
                sql +=
                         @"'" + SqlText(staffcode) + @"','" + SqlText(username) + @"','" + SqlText(name) + @"','" + SqlText(dept) + @"', ";

                sql +=
                         @"'" + SqlText(ot) + @"','" + SqlText(pay) + @"', '" + SqlText(reason) + @"',1) ;  select SCOPE_IDENTITY()";

                object id = DBHelper.Instance.ExeScalar(sql);
                logid += id + ";";


                LogHelper.InsertLog((id.ToString()), appname, appname + @"为" + name + @" 提交了一个新的加班申请ID为" + id, "", AppType.overtime);


                _title = appname + "提交了申请，等待" + _displayName + "审批";

                string logremark = "提交审批";

                LogHelper.InsertLog(id.ToString(), appname, _title, logremark, appuid, _uid, AppType.overtime);


            }

            if (Helper.IsSendmail)
            {
                u_emailSubject = "【OverTimeID:" + logid + "】批量加班审批通知，" + txt_uname.Text + "请求审批加班。";
                Helper.Sendmail(_email, u_emailSubject, u_emailSubject + " 详情请到请假系统上查看 ");
            }



            Helper.Result(this.Page, "操作成功", "overtime_my.aspx");
        }



        protected void gv_applist_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "del")
            {
                string id = e.CommandArgument.ToString();

                DBHelper.Instance.ExeNonquery(" delete from appform_temp_overtime where id=" + int.Parse(id));
            }
            Bind();

        }

        protected void gv_overtimelist_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Label lbl_audit = e.Row.FindControl("lbl_audit") as Label;
                HiddenField hf_uid = e.Row.FindControl("hf_uid") as HiddenField;

                lbl_audit.Text = rbl_audit.SelectedItem.Text;
                hf_uid.Value = rbl_audit.SelectedItem.Value;
            }

        }
    }
}
