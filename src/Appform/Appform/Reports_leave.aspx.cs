/*
 * Renders a monthly leave grid for one department: a row per user, a column per weekday of the
 * chosen month, and a total column. On first load it fills the department, year and month lists,
 * selects the current year and month, and draws today's month; the search button redraws the grid
 * for the selected year and month. GetData runs two queries in one batch, one for per-user monthly
 * totals and one for individual leave records. CountWeekAndDay builds the HTML table from them,
 * marking a weekday cell red with its leave types and hours when a record starts that day, and
 * green otherwise.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public class Reports_leave : System.Web.UI.Page
    {
        protected DropDownList ddl_year;
        protected DropDownList ddl_month;
        protected DropDownList ddl_dept;
        protected Button Button1;
        protected HtmlTable tbl_cal;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Everything here runs only on the first request; on a postback, btn_search_Click
            // supplies the month to draw.
            if (!Page.IsPostBack)
            {
                //绑定部门
                DataSet ds = DBHelper.Instance.ExeDataSet(" select catname from users_dept order by orderid asc");
                ddl_dept.DataSource = ds;
                ddl_dept.DataTextField = "catname";
                ddl_dept.DataValueField = "catname";
                ddl_dept.DataBind();

                BindDDL();
                int n = DateTime.Now.Year;
                int m = DateTime.Now.Month;  
                try
                {
                    // FindByText returns null when the text is not in the list, and the empty
                    // catch swallows the resulting exception. The lists built by BindDDL always
                    // contain the current year and month.
                    ddl_year.Items.FindByText(n.ToString()).Selected = true;
                    ddl_month.Items.FindByText(m.ToString()).Selected = true;
                }
                catch { }
                // The department used is whatever item ddl_dept selects after binding.
                Bind(DateTime.Today);

            }
        }

        public void BindDDL()
        {

            int n = DateTime.Now.Year;
            // Five entries, from two years before the current year to two years after it.
            for (int i = n - 2; i <= n + 2; i++)
            {
                ddl_year.Items.Add(i.ToString());
            }
            for (int i = 1; i <= 12; i++)
            {
                ddl_month.Items.Add(i.ToString());
            }

        }



        /// <summary>
        /// Table 0 holds the per-user totals and table 1 the raw leave rows, matching the order of
        /// the two SELECTs in GetData.
        /// </summary>
        public void Bind(DateTime dt)
        {
            DataSet data = GetData(dt);

            DataTable users = data.Tables[0];

            DataTable leave = data.Tables[1];

            CountWeekAndDay(dt, users, leave);
        }



        private void CountWeekAndDay(DateTime dt, DataTable users, DataTable leave)
        {

            int n = users.Rows.Count;

            // m counts one name column, one column per calendar day and one total column; for a
            // 30-day month that is 30 + 2 = 32. Weekend day columns are skipped while drawing, so
            // a rendered row has fewer than m cells.
            int m = DateTime.DaysInMonth(dt.Year, dt.Month) + 2;
           

            // Only the year and month of dt are used, so its day and time are ignored. Column k
            // maps to the date fistdayofmonth + (k - 1) days.
            DateTime fistdayofmonth= DateTime.Parse(dt.Year + "-" + dt.Month + "-01");


            // The loop runs n + 1 times: i = 0 draws the header row, and i = 1 to n draws
            // users.Rows[i - 1].
            for (int i = 0; i <= n; i++)
            {

                HtmlTableRow hr = new HtmlTableRow();
                if (i == 0)   //绘制日期行
                {

                    for (int k = 0; k < m; k++)
                    {
                        if (k == 0)
                        {
                            HtmlTableCell td = new HtmlTableCell();
                            td.Attributes.Add("class", "header");
                            td.Controls.Add
                             (new LiteralControl(dt.Year + "年" + dt.Month + "月外出表"));
                          
                            hr.Cells.Add(td);
                        }
                        else if( k== m-1)
                        {
                            HtmlTableCell td = new HtmlTableCell();
                            td.Attributes.Add("class", "header");
                            td.Controls.Add(new LiteralControl("共计（小时）"));
                            hr.Cells.Add(td);
                        }
                        else
                        {
                            // Comparing DayOfWeek names drops Saturdays and Sundays. The header
                            // and data rows apply the same test to the same index, which keeps
                            // their cells aligned.
                            if (fistdayofmonth.AddDays(k-1).DayOfWeek.ToString() != "Saturday" && fistdayofmonth.AddDays(k-1).DayOfWeek.ToString() != "Sunday")
                            {
                                HtmlTableCell td = new HtmlTableCell();
                                td.Attributes.Add("class", "header");
                                td.Controls.Add(new LiteralControl(k + "日"));
                                hr.Cells.Add(td);
                            }
                        }
                        
                    }
                }
                else //绘制数据
                {

                    for (int j = 0; j < m; j++)
                    {
                        if (j == 0)
                        {
                            HtmlTableCell td = new HtmlTableCell();
                            td.Attributes.Add("class", "header");
                            td.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(users.Rows[i - 1]["username"].ToString())));
                            hr.Cells.Add(td);
                        }
                        else if (j == m - 1)
                        {
                            HtmlTableCell td = new HtmlTableCell();
                            td.Attributes.Add("class", "cell");
                            // totalhour comes from SUM(TotalHour)/60.0 in GetData, so it is
                            // already in hours. A user with no leave in the month gets a NULL sum
                            // from the left join and shows just "h".
                            td.Controls.Add(new LiteralControl(users.Rows[i - 1]["totalhour"].ToString()+"h"));
                            hr.Cells.Add(td);
                        }
                        else
                        {
                            if (fistdayofmonth.AddDays(j-1).DayOfWeek.ToString() != "Saturday" && fistdayofmonth.AddDays(j-1).DayOfWeek.ToString() != "Sunday")
                            {
                                string staffcode = users.Rows[i - 1]["staffcode"].ToString();
                                // Matches records starting on this day, from its midnight up to
                                // but not including the next midnight.
                                string filter = "fromdate >= #" + fistdayofmonth.AddDays(j-1) + "# And fromdate < #" + fistdayofmonth.AddDays(j) + "#";
                                DataView dv = new DataView(leave);
                              
                                // Single quotes in the staff code are doubled so the RowFilter
                                // expression stays valid.
                                dv.RowFilter = " staffcode='" + staffcode.Replace("'", "''") + "' and  " + filter;
                               
                                if (dv.Count > 0)
                                {
                                    int minutes = 0;
                                    string leavetype ="";
                                    foreach (DataRowView drv in dv)
                                    {
                                        // Each record's totalhour is summed as minutes and divided
                                        // by 60.0 for display; for example, 90 + 150 = 240 minutes
                                        // shows as (4h). Each value must be a whole number for
                                        // int.Parse.
                                        minutes += int.Parse(drv["totalhour"].ToString());

                                         if(drv["leavetype"].ToString() !="")
                                        {
                                            // Each leave type is HTML-encoded and appended at most
                                            // once, separated by &nbsp;. Contains is a substring
                                            // test, so a type that appears inside an already
                                            // listed type is not added again.
                                            if(!leavetype.Contains(HttpUtility.HtmlEncode(drv["leavetype"].ToString())))
                                          leavetype = leavetype + "&nbsp;" + HttpUtility.HtmlEncode(drv["leavetype"].ToString());
                                         }
                                    }
                                    HtmlTableCell td = new HtmlTableCell();
                                    td.Attributes.Add("class", "cell");
                                    td.Attributes.Add("style", " background-color:red ");
                                    td.Controls.Add(new LiteralControl(leavetype + "(" + minutes / 60.0 + "h)"));
                                    hr.Cells.Add(td);
                                }
                                else
                                {
                                    HtmlTableCell td = new HtmlTableCell();
                                    td.Attributes.Add("class", "cell");
                                    // Weekdays on which no record starts get a green cell holding
                                    // a non-breaking space.
                                    td.Attributes.Add("style", " background-color:#3c3 ");
                                    td.Controls.Add(new LiteralControl("&nbsp;"));
                                    hr.Cells.Add(td);
                                }
                            
                            }

                        }
                    }


                }

                tbl_cal.Rows.Add(hr);
            }
        }

        /// <summary>
        /// d1 is the first day of dt's month and d2 the first day of the following month; AddMonths
        /// rolls month 12 over into January of the next year. Both queries select FromDate &gt;= d1
        /// and FromDate &lt; d2.
        /// </summary>
        public DataSet GetData(DateTime dt)
        {
            string dept = ddl_dept.SelectedItem.Value;
            string d1 = dt.Year+"-"+dt.Month+"-01";
            DateTime dt1 = DateTime.Parse(d1);
            dt1 = dt1.AddMonths(1);
            string d2 = dt1.ToString("yyyy-MM-dd");

            // Both queries leave out records whose process is 2 or 4, so totals and detail cells
            // count the same records. The LEFT JOIN keeps users who have no records in the month.
            string strsql = @" 
 
select users_users.username as username, users_users.staffcode, SUM(TotalHour)/60.0 as TotalHour  from users_users
 left join 
 
(
select staffcode, totalhour
from appform_leavelists where FromDate>='" + d1 + "' and FromDate<'" + d2 + @"'  and process<>2 and process<>4
 ) as t_leavelist
 on users_users.StaffCode=t_leavelist.staffcode ";
 // A non-empty department adds a WHERE on users_users, which limits which users appear as rows.
 if(dept!="")
 {
     strsql += " where users_users.department='" + dept.Replace("'", "''") + "' ";
 }
 strsql += @" 
 group by users_users.username, users_users.StaffCode

     
 
 
select staffcode,fromdate,totalhour,
apptext as leavetype

 from appform_leavelists where FromDate>='" + d1 + "' and FromDate<'" + d2 + @"'  and process<>2 and process<>4
 
 ";
            // The detail query filters on the department stored on appform_leavelists itself, not
            // on the user's department used in the first query.
            if (dept != "")
            {
                strsql += "  and appform_leavelists.department='" + dept.Replace("'", "''") + "' ";
            }
            DataSet data = DBHelper.Instance.ExeDataSet(strsql);
            return data;

        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            // The selected year and month are joined as year-month-1 and parsed to get the month
            // that Bind draws.
            Bind(DateTime.Parse(ddl_year.SelectedItem.Value + "-" + ddl_month.SelectedItem.Value + "-1"));

        }
    }
}
