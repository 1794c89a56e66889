/*
 * Builds a per-person leave summary for a date range, with one row per name and one column per
 * leave type, optionally filtered by department and a name fragment, and exports it to Excel. Bind
 * reads the leave type names, builds a union of eleven grouped sums from v_leavelists, and pivots
 * them by type. The result is cached in ViewState["data"]. Search and department change clear that
 * cache before rebinding, while export writes the cached table, so it exports what was last shown.
 */
using Appform;
using DNHelper;
using System;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public class Report_table_leave : System.Web.UI.Page
    {
        protected DropDownList ddl_dept;
        protected TextBox txt_displayname;
        protected TextBox txt_start;
        protected TextBox txt_end;
        protected Button btn_search;
        protected Button btn_export;
        protected GridView gv_leave_type;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The default range runs from one month back to tomorrow.
                this.txt_start.Text = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                this.txt_end.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");

                UsersHelper.BindDept(this.ddl_dept);
                Bind();
            }
        }

        public void Bind()
        {
            // A cached DataSet is reused without querying; only a null cache runs the query again.
            DataSet ds = this.ViewState["data"] as DataSet;

            if (ds == null)
            {

                string filter = "   1=1 ";

                // An empty value in the department list means all departments. Otherwise the
                // filter matches on the item's text, not its value.
                if (this.ddl_dept.SelectedItem.Value != "")
                {
                    filter = filter + " and department='" + ddl_dept.SelectedItem.Text.Replace("'", "''") + "' ";
                }

                if (this.txt_displayname.Text != "")
                {
                    filter = filter + " and displayname like '%" + txt_displayname.Text.Replace("'", "''") + "%' ";
                }

                string strstartyear = txt_start.Text.Replace("'", "''");
                // One day is added so the end date is inclusive: an end of day D gives fromdate <
                // D+1 at midnight. Leave is placed in the range by its start date only.
                string strendyear = DateTime.Parse(txt_end.Text).AddDays(1).ToString();



                // The first eleven leave types by orderid are mapped in order onto fixed flag
                // columns such as app_annulleave and app_sickleave. Reordering the types changes
                // which name labels which flag, and fewer than eleven rows throws at the row
                // index.
                string strs = "   select cnname  from appform_leavetypes order by orderid asc  ";
                DataSet dss = DBHelper.Instance.ExeDataSet(strs);


                string leaveAnnul = dss.Tables[0].Rows[0][0].ToString();
                string leaveSick = dss.Tables[0].Rows[1][0].ToString();
                string leaveWorkingoff = dss.Tables[0].Rows[2][0].ToString();
                string leaveWorkInjury = dss.Tables[0].Rows[3][0].ToString();

                string leaveCasual = dss.Tables[0].Rows[4][0].ToString();
                string leaveFuneral = dss.Tables[0].Rows[5][0].ToString();
                string leaveMaternity = dss.Tables[0].Rows[6][0].ToString();
                string leavePaternity = dss.Tables[0].Rows[7][0].ToString();
                string leaveMarriage = dss.Tables[0].Rows[8][0].ToString();
                string leaveTravel = dss.Tables[0].Rows[9][0].ToString();
                string leaveOther = dss.Tables[0].Rows[10][0].ToString();



                // Each leave type name is used both as a string literal tagging its union branch
                // and, unquoted, as a pivot column name, so the names must be valid SQL column
                // identifiers. Sums in minutes are divided by 60.0 and rounded to two decimals, so
                // 150 minutes gives 2.50. A person with no leave of a type gets null in that
                // column.
                strs = "  select displayname as 姓名,  " + leaveAnnul + "," + leaveSick + "," + leaveWorkingoff + "," + leaveWorkInjury + "," + leaveCasual + "," + leaveFuneral + "," + leaveMaternity + "," + leavePaternity + "," + leaveMarriage + "," + leaveTravel + "," + leaveOther + "   from\r\n  \r\n  ( select displayname, staffcode,  convert(decimal(10,2),时长) as 时长, 请假类型 from (\r\n \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as 时长, '" + leaveAnnul + "' as 请假类型 from   v_leavelists where " + filter + "  and  fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_annulleave=1 group by displayname,staffcode \r\n union all \r\n  select displayname, staffcode, SUM(TotalHour)/60.0 as 时长, '" + leaveSick + "' as 请假类型     from   v_leavelists where   " + filter + " and  fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_sickleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode, SUM(TotalHour)/60.0 as  时长,  '" + leaveWorkingoff + "'  as 请假类型 from   v_leavelists where   " + filter + " and fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_workingoffleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + leaveWorkInjury + "' as 请假类型 from   v_leavelists where   " + filter + " and  fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_workinjuryleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + leaveCasual + "'  as 请假类型 from   v_leavelists where   " + filter + "  and fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_casualleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + leaveFuneral + "'  as 请假类型 from   v_leavelists where   " + filter + " and  fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_funeralleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode, SUM(TotalHour)/60.0 as  时长,  '" + leaveMaternity + "'  as 请假类型 from   v_leavelists where    " + filter + " and  fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_childbearingleave=1 group by displayname,staffcode \r\n union all \r\n  select displayname, staffcode, SUM(TotalHour)/60.0 as  时长,  '" + leavePaternity + "'  as 请假类型 from   v_leavelists where   " + filter + " and  fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_pleaveleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + leaveMarriage + "'  as 请假类型 from   v_leavelists where   " + filter + " and  fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_marriageleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + leaveTravel + "'  as 请假类型 from   v_leavelists where  " + filter + " and   fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_travelleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode, SUM(TotalHour)/60.0 as  时长,  '" + leaveOther + "'  as 请假类型 from   v_leavelists where   " + filter + "  and fromdate>='" + strstartyear + "' and fromdate<'" + strendyear + "' and app_other=1 group by displayname,staffcode \r\n) T1\r\n  ) as TB\r\n  \r\n  PIVOT(Sum(时长)  FOR 请假类型 IN  (" + leaveAnnul + "," + leaveSick + "," + leaveWorkingoff + "," + leaveWorkInjury + "," + leaveCasual + "," + leaveFuneral + "," + leaveMaternity + "," + leavePaternity + "," + leaveMarriage + "," + leaveTravel + "," + leaveOther + "))  T2 ";

                ds = new DataSet();
                // Caching the result lets later postbacks and the export reuse it without querying
                // again.
                this.ViewState["data"] = ds = DBHelper.Instance.ExeDataSet(strs);

            }
            this.gv_leave_type.DataSource = ds;
            this.gv_leave_type.DataBind();

        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            this.ViewState["data"] = null;
            Bind();
        }

        protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ViewState["data"] = null;
            Bind();
        }
        protected void btn_export_Click(object sender, EventArgs e)
        {
            // A GUID file name keeps concurrent exports from colliding, and the browser is then
            // redirected to the file to download it.
            string saveurl = "../temp/" + Guid.NewGuid().ToString() + ".xlsx";

            DataSet ds = this.ViewState["data"] as DataSet;
            ExcelHelper.TableToExcel(ds.Tables[0], saveurl);
            Response.Redirect(saveurl);
        }
    }
}
