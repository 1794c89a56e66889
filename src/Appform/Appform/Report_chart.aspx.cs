/*
 * Shows leave and overtime days month by month for one year, either for all staff or for one
 * department. Page_Load binds the department and year lists on the first request, selects the
 * current year and draws the chart. BindYear runs again whenever either list changes. It builds
 * two batches of twelve queries, runs each batch once, and writes every month's sum into an HTML
 * template by replacing numbered markers.
 */
using DNHelper;
using DNHelper.Utilities.DNFramework;
using DNHelper.Utilities.DePager;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace Appform.Appform
{
    public partial class Report_chart : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!Page.IsPostBack)
            {
                UsersHelper.BindDept(ddl_dept);

                int iYear = System.DateTime.Now.Year;
                Helper.InitYear(ddl_year);
                ddl_year.Text = iYear.ToString();
                BindYear();
             
            }
        }

        protected void ddl_year_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindYear();
        }

        public void BindYear()
        {
            // The template is read from disk on every call, so each change of year or department
            // starts from the unfilled markers.
            string templatestr = System.IO.File.ReadAllText(Server.MapPath("../template/Reporting_chart.htm"));

            string _1stday = "";
            string _nextday = "";

            string leave_sql = "";
            string overtime_sql = "";

            // An empty department value means all departments, so the queries get no department
            // filter.
            string dept = ddl_dept.SelectedItem.Value;
            string _year = ddl_year.SelectedItem.Value;

            string html = "<table class=table><tr><th>&nbsp;</th>";
            // Each month covers its first day up to, but not including, the first day of the next
            // month. AddMonths rolls the year over, so month 12 ends at the first of January of
            // the following year.
            for (int i = 1; i < 13; i++)
            {
                html = html + "<th>" + i.ToString() + "月 </th>";

                _1stday = ddl_year.SelectedItem.Value + "-" + i.ToString() + "-1";
                DateTime datet = DateTime.Parse(_1stday);
                datet = datet.AddMonths(1);
                _nextday = datet.ToString();


                if (dept == "")
                {
                    leave_sql = leave_sql + "  select sum(totalhour)/480.0 as value  from v_leavelists  where FromDate>='" + _1stday + "' and FromDate <'" + _nextday + "'   ; ";
                    overtime_sql = overtime_sql + "  select sum(totalhour)/480.0 as value  from v_overtimelists  where FromDate>='" + _1stday + "' and FromDate <'" + _nextday + "'   ; ";
                }

                else
                {
                    leave_sql = leave_sql + "  select sum(totalhour)/480.0 as value  from v_leavelists  where FromDate>='" + _1stday + "' and FromDate <'" + _nextday + "'  and department='" + dept.Replace("'", "''") + "'  ; ";
                    overtime_sql = overtime_sql + "  select sum(totalhour)/480.0 as value  from v_overtimelists  where FromDate>='" + _1stday + "' and FromDate <'" + _nextday + "'  and department='" + dept.Replace("'", "''") + "'  ; ";
                }
            }
            html = html + "</tr>";

            // Each batch returns twelve result sets in month order, so table i-1 holds month i.
            DataSet ds_leave = DBHelper.Instance.ExeDataSet(leave_sql);
            DataSet ds_overtime = DBHelper.Instance.ExeDataSet(overtime_sql);

            for (int i = 1; i < 13; i++)
            {
                var dt_leave = ds_leave.Tables[i - 1];
                var dt_overtime = ds_overtime.Tables[i - 1];

                var leave = dt_leave.Rows[0][0];
                var overtime = dt_overtime.Rows[0][0];
                // A month with no forms sums to NULL, which is shown as 0.
                if (leave == null || leave == DBNull.Value)
                {
                    leave = "0";
                }
                if (overtime == null || overtime == DBNull.Value)
                {
                    overtime = "0";
                }

                // The template marker $i$ takes month i's leave days and #i# its overtime days, so
                // $3$ becomes March's leave sum. "$1$" does not match inside "$11$", because a
                // digit follows the "1".
                templatestr = templatestr.Replace("$" + i.ToString() + "$", leave.ToString());
                templatestr = templatestr.Replace("#" + i.ToString() + "#", overtime.ToString());
            }

            // The filled template goes into the label as raw markup.
            lbl_month.Text = templatestr;
        }

        protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindYear();
        }

    }
}
