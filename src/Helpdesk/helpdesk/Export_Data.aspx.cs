/*
 * Exports one of four fixed queries, chosen by the types query string, to an Excel file and then
 * sends the browser to that file. Page_Load runs on every request, including the button postback,
 * and rebuilds the sql and title fields. Button1_Click therefore always runs the query for the
 * current types value, and this code never reads back the copy placed in hf_sql.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace helpdesk.helpdesk
{
    public class Export_Data : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected HiddenField hf_sql;
        protected Label lbl_title;
        protected Button Button1;
        protected Button Button2;

        string sql = "";
        string title = "";
        string types = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            types = Request.QueryString["types"];
            // An unknown or missing types value leaves sql and title empty.
            switch (types)
            {
                case "leave":
                    title = "导出半年内请假数据";
                    // The six-month cutoff is written with DateTime's default current-culture
                    // format, so the database must be able to parse that form.
                    sql = @"  SELECT   department,staffcode,createdate, id ,process,  auditstatus, displayname as username ,fromdate,todate,(totalhour/60.0) as totalhour ,dbo.GetLeaveText(apptext,0) as types ,reason FROM appform_leavelists where   fromdate>='" + DateTime.Now.AddMonths(-6) + @"'   ";
                    break;
                case "overtime":
                    title = "导出半年内加班数据";
                    sql = @"  SELECT   department,staffcode,createdate, id ,process,  auditstatus, displayname as username ,fromdate,todate,(totalhour/60.0) as totalhour  , overtimetype as types, reason FROM appform_overtimelists  where  fromdate>='" + DateTime.Now.AddMonths(-6) + @"'   ";
                    break;
                case "users":
                    title = "导出系统用户列表";
                    sql = " select UID, UserName 登录名, displayName as 显示名, StaffCode as 员工号, Tel as 电话, fax 传真, email 邮件,Title as 职务, Department 部门, sex as 性别, Company as 公司组织 from  users_users  order by UserName asc ";
                    break;
                case "dept":
                    title = "导出系统部门列表";
                    sql = @"
 
         select  id, catname as 部门名称 from users_dept 
";
                    break;


            }
            lbl_title.Text = title;
            hf_sql.Value = sql;
        }
        protected void Button1_Click(object sender, EventArgs e)
        {

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            // GetFileName keeps only the last path segment of the types value, and a missing value
            // gives just ".xls".
            string fileName = Path.GetFileName((types ?? "") + ".xls");
            ExcelHelper.TableToExcel(ds.Tables[0], "../temp/" + fileName);
            // The file is written under ../temp, and the redirect points to the same relative path
            // with the name URL-encoded.
            Response.Redirect("../temp/" + HttpUtility.UrlPathEncode(fileName));
        }
    }
}
