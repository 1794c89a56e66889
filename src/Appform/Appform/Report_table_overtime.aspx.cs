/*
 * Shows overtime hours per person, split into one column per overtime type, with filters for
 * department, name, date range and pay type. The same table can be exported to Excel. Bind caches
 * its result in ViewState["data"]. Each filter handler clears that cache before calling Bind, so a
 * new query runs only then, and the export reuses the cached table.
 */
using DNHelper.DbFactory;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
public partial class Report_table_overtime : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            txt_start.Text = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
            txt_end.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            UsersHelper.BindDept(ddl_dept);
          
            Bind();
        }
    }
    public void Bind()
    {

        // A cached result skips the query, so postbacks that leave the cache in place show the
        // same data.
        DataSet ds = ViewState["data"] as DataSet;

        if (ds == null)
        {
            string where = "   1=1 ";

            // The empty check uses the item value while the filter uses its text, so the
            // all-departments entry needs an empty value.
            if (ddl_dept.SelectedItem.Value != "")
            {
                where = where + " and department='" + ddl_dept.SelectedItem.Text.Replace("'", "''") + "' ";
            }
            if (txt_displayname.Text != "")
            {
                where = where + " and displayname like '%" + txt_displayname.Text.Replace("'", "''") + "%' ";
            }

            // When checked, only forms with this one pay type are counted.
            if (cb_removetx.Checked)
            {
                where += " and paytype='支付加班费' ";
            }
        

            string from = txt_start.Text.Replace("'", "''");
            // An empty end, or one that is no date, sets no end.
            DateTime end;
            // A valid end is moved on one day so forms starting on the end day are still counted.
            string to = DateTime.TryParse(txt_end.Text, out end) ? end.AddDays(1).ToString() : "";
            if (from != "")
            {
                where = where + " and FromDate>='" + from + "' ";
            }
            if (to != "")
            {
                where = where + " and FromDate<'" + to + "' ";
            }
            // Sums hours per person and type, divides by 60.0, and pivots the three named types
            // into columns. A person with no form of a type gets null in that column.
            string sql = @" 

                select displayname as 姓名, 平常加班, 周末加班, 节假日加班 
                from
                (
                select  displayname, staffcode,  convert(decimal(10,3),  sum(TotalHour)/60.0  )   as TotalHour, overtimetype from v_overtimelists where  " + where + @"  
                group by  displayname, staffcode,overtimetype
  

                ) as TB PIVOT ( sum(TotalHour) for overtimetype in (平常加班, 周末加班, 节假日加班 )) T2
 
            ";

            ds = new DataSet();
            ds = DBHelper.Instance.ExeDataSet(sql);
            ViewState["data"] = ds;      
        }
        gv_leave_type.DataSource = ds;
        gv_leave_type.DataBind();
    }
  
  
    protected void btn_search_Click(object sender, EventArgs e)
    {
        ViewState["data"] = null;
        Bind();
    }
    protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
    {
        ViewState["data"] = null;
        Bind();
    }
    protected void btn_export_Click(object sender, EventArgs e)
    {
        // Writes the cached first table to a new GUID-named file and redirects to it. The data
        // comes only from ViewState["data"], which Bind fills.
        string file = "../temp/" + Guid.NewGuid().ToString() + ".xlsx";
        DataSet ds = ViewState["data"] as DataSet;
        ExcelHelper.TableToExcel(ds.Tables[0], file);
        Response.Redirect(file);
    }
    protected void cb_removetx_CheckedChanged(object sender, EventArgs e)
    {
        ViewState["data"] = null;
        Bind();
    }
}
}
