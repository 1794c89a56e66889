using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    /// <summary>
    /// 报表统计 年度
    /// </summary>
    public partial class Report_chart : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

            if (!Page.IsPostBack)
            {
                UsersHelper.BindDept(ddl_dept);
                int year = System.DateTime.Now.Year;
                
                Helper.InitYear(ddl_year);
                ddl_year.Text = year.ToString();
               
                BindYear();
            }
        }
        protected void ddl_year_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindYear();
        }
        public void BindYear()
        {
            string html = File.ReadAllText(Server.MapPath("../template/Reporting_chart.htm"));
            string ma = "";

            string mb = "";
            string cmdtext2 = "";
            string cmdtext3 = "";
            string deptname = ddl_dept.SelectedItem.Value;
            string year = ddl_year.SelectedItem.Value;
            string tab_html = "<table class=table><tr><th>&nbsp;</th>";

            for (int i = 1; i < 13; i++)
            {
                tab_html += "<th>" + i + "月 </th>";
                ma = year + "-" + i + "-" + "1";
                DateTime da = DateTime.Parse(ma);
                da=da.AddMonths(1);
                mb = da.ToString();


                if (deptname == "")
                {
                    cmdtext2 += "  select sum(totalhour)/480 as value  from v_leavelists  where FromDate>='" + ma + "' and FromDate <'" + mb + "'   ; ";
                    cmdtext3 += "  select sum(totalhour)/480 as value  from v_overtimelists  where FromDate>='" + ma + "' and FromDate <'" + mb + "'   ; ";
                }
                else
                {
                    cmdtext2 += "  select sum(totalhour)/480 as value  from v_leavelists  where FromDate>='" + ma + "' and FromDate <'" + mb + "'  and department='" + deptname.Replace("'", "''") + "'  ; ";
                    cmdtext3 += "  select sum(totalhour)/480 as value  from v_overtimelists  where FromDate>='" + ma + "' and FromDate <'" + mb + "'  and department='" + deptname.Replace("'", "''") + "'  ; ";
                }

            }
            tab_html += "</tr>";
            var lista = DBHelper.Instance.ExeDataSet(cmdtext2);
            var lista2 = DBHelper.Instance.ExeDataSet(cmdtext3);
            for (int i = 1; i < 13; i++)
            {
                var table = lista.Tables[i - 1];
                var table2 = lista2.Tables[i - 1];
                var val1 = table.Rows[0][0];
                var val2 = table2.Rows[0][0];
                if(val1==null || val1==DBNull.Value)
                {
                    val1 = "0";
                }
                if(val2==null || val2==DBNull.Value)
                {
                    val2 = "0";
                }
                html = html.Replace("$" + i + "$", val1.ToString());
                html = html.Replace("#" + i + "#", val2.ToString());

            }
            lbl_month.Text = html;
        }
        protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindYear();
        }
    }
}
