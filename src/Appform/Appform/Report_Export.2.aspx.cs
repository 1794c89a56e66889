using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public class Report_Export : System.Web.UI.Page
    {
        protected TextBox txt_start;
        protected TextBox txt_end;
        protected Button btn_leave_export;
        protected Button btn_overtime_export;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                txt_start.Text = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                txt_end.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            }
        }

        protected void btn_leave_export_Click(object sender, EventArgs e)
        {
            string begindate = DateTime.Parse(txt_start.Text).ToString("yyyy-MM-dd");
            DateTime dt = DateTime.Parse(txt_end.Text);
            dt = dt.AddDays(1);
            string enddate = dt.ToString();
            string sql = " select displayname as 显示名, staffcode 员工号, department 部门, fromdate 请假开始 ,ToDate 请假结束,cnleavetype 请假类别, convert(decimal(10,3),(TotalHour/480.0))  as [时长（天）],reason 请假事由 from v_leavelists  where  1=1 ";
            sql += " and fromdate>='" + begindate + "' ";
            sql += " and fromdate<'" + enddate + "' ";
            string path = "../temp/" + Guid.NewGuid().ToString() + ".xlsx";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            ExcelHelper.TableToExcel(ds.Tables[0], path);
            Response.Redirect(path);
        }

        protected void btn_overtime_export_Click(object sender, EventArgs e)
        {
            string begindate = DateTime.Parse(txt_start.Text).ToString("yyyy-MM-dd");
            DateTime dt = DateTime.Parse(txt_end.Text);
            dt = dt.AddDays(1);
            string enddate = dt.ToString();
            string sql = " select displayname as 显示名, staffcode 员工号, department 部门, fromdate 请假开始 ,ToDate 请假结束, overtimetype 加班类别,  paytype 支付方式, convert(decimal(10,3),(TotalHour/480.0))  as [时长（天）], reason 加班事由 from v_overtimelists  where  1=1 ";
            sql += " and fromdate>='" + begindate + "' ";
            sql += " and fromdate<'" + enddate + "' ";
            string path = "../temp/" + Guid.NewGuid().ToString() + ".xlsx";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            ExcelHelper.TableToExcel(ds.Tables[0], path);
            Response.Redirect(path);
        }
    }
}
