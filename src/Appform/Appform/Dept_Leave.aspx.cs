/*
 * Draws a month calendar of leave or overtime for the users of a department: one row per user, one
 * column per day, and a total column. A day cell is coloured when a form covers that day.
 * Page_Load fills the year and department lists and keeps the current month in view state. For
 * users outside the power-user role it locks the department to their own. The month links and
 * every filter control call Bind, which builds the first day of the month, runs GetData's
 * two-statement query and passes user totals and form rows to CountWeekAndDay.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
public partial class Dept_Leave : System.Web.UI.Page
{
    public bool isen = false;
    protected void Page_Load(object sender, EventArgs e)
    {
        isen = LngHelper.IsEn;
        if (!Page.IsPostBack)
        {
            Helper.InitYear(ddl_year);
            UsersHelper.BindDept(ddl_dept);
            int y = DateTime.Now.Year;
            int m = DateTime.Now.Month;

            // set current month 
            ViewState["month"] = m;
            // ViewState["month"] is where Bind reads the month from, and lbm_click later
            // overwrites it with the clicked link's argument.
            setCurrentMonth(m);
            ddl_year.Text = y.ToString();

            // A user outside AppformConst.PowerUser gets their department name looked up by uid
            // and selected by text, and the list is then disabled. A missing row, or a name not in
            // the list, throws into the catch.
            if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
            {
                // get dept by users
                try
                {
                    string sdept = DBHelper.Instance.ExeScalar(" select department from  users_users where uid=" + UserHelper.GetUserId.ToString()).ToString();
                    ddl_dept.Items.FindByText(sdept).Selected = true;
                    ddl_dept.Enabled = false;
                }
                catch
                {
                    // Without the user's department in the list, the page would show them every department.
                    Response.Redirect("../deny.aspx");
                }


            }
            
            Bind();
        }

    }
    /// <summary>
    /// Highlights the link whose CommandArgument equals the month number, so month 3 matches "3".
    /// All other links are reset to the plain class, and controls that are not LinkButtons are left
    /// alone.
    /// </summary>
    public void setCurrentMonth(int month)
    {
        foreach (Control ct in ph_month.Controls)
        {
            if (ct is LinkButton)
            {
                LinkButton lb = (LinkButton)ct;
                if (lb.CommandArgument == month.ToString())
                {
                    lb.CssClass = "btn btn-flat btn-sm btn-success";
                }
                else
                {
                    lb.CssClass = "btn";
                }
            }
        }
    }
    /// <summary>
    /// All twelve month links share this handler. The argument is kept as a string in view state
    /// and later pasted into a date, so it must be a plain month number.
    /// </summary>
    protected void lbm_click(object sender, EventArgs e)
    {
        LinkButton lb = (LinkButton)sender;
        string m = lb.CommandArgument;
        ViewState["month"] = m;
        setCurrentMonth(int.Parse(m));
        Bind();


    }

    public void Bind()
    {

        // The first day of the month is built from the year list and the view-state month, so year
        // Y and month 3 give "Y-3-1".
        DateTime dt = DateTime.Parse(ddl_year.SelectedItem.Value + "-" + ViewState["month"]?.ToString() + "-1");

        // Table 0 holds one total per user and table 1 the individual forms, which CountWeekAndDay
        // matches by staffcode.
        DataSet ds = GetData(dt);
        if (ds != null)
        {

          
            DataTable users = ds.Tables[0];
            DataTable leave = ds.Tables[1];

    
            CountWeekAndDay(dt, users, leave);
        

         

        }


    }
    /// <summary>
    /// Builds one SQL batch of two statements for the selected type. A form belongs to the month
    /// when it overlaps the span from the 1st to the first day of the next month, written as not
    /// (ends before the start or starts after the end). TotalHour is divided by 60.0 to give the
    /// figure shown as hours in the total column.
    /// </summary>
    public DataSet GetData(DateTime dt)
    {
        string sdept = ddl_dept.SelectedItem.Value;

        string tfrom = dt.Year.ToString() + "-" + dt.Month.ToString()+"-1";
        DateTime nextmonth = DateTime.Parse(tfrom);
        nextmonth = nextmonth.AddMonths(1);
        // AddMonths handles the year change, so December gives the first of January of the next
        // year.
        string tto =nextmonth.ToString("yyyy-MM-dd");
        string sql_subleave = " select 'leave' as apptype, staffcode, username, (totalhour/60.0) as totalhour from v_leavelists where not ( ToDate<'" + tfrom + "'  or  FromDate>'" + tto + "' )   ";
        string sql_leavelist = "select 'leave' as apptype, staffcode, username,fromdate,todate, (totalhour/60.0) as totalhour from v_leavelists where    not ( ToDate<'" + tfrom + "'  or  FromDate>'" + tto + "' )    ";

        string sql_subovertime = "select 'overtime' as apptype, staffcode, username, (totalhour/60.0) as totalhour from v_overtimelists where   not ( ToDate<'" + tfrom + "'  or  FromDate>'" + tto + "' )   ";
        string sql_overtimelist = "select 'overtime' as apptype ,staffcode, username, fromdate, todate, (totalhour/60.0) as totalhour from v_overtimelists where   not ( ToDate<'" + tfrom + "'  or  FromDate>'" + tto + "' )    ";


        string sql = "";

        // Any value of rbl_types other than "leave" selects overtime.
        bool isleave = false;
        if (rbl_types.SelectedItem.Value == "leave")
        {
            isleave = true;
        }

        if (isleave)
        {
            // Every user is left-joined to the month's leave and summed per user, so users without
            // leave still get a row with a null total. The only-with-forms box adds totalhour>0,
            // which drops those rows.
            sql = "     select users_users.staffcode,    users_users.displayname as username,   SUM(TotalHour) as TotalHour  from users_users\r\n                    left join ( " + sql_subleave + " ) as t_leavelist   on users_users.staffcode=t_leavelist.staffcode  where 1=1 ";



            // An empty department value means all departments. Otherwise the same department
            // limits both the user list and the form list.
            if (sdept != "")
            {
                sql = sql + " and users_users.department='" + sdept + "' ";
            }
            if (cb_showonlyapp.Checked)
            {
                sql += " and (totalhour)>0 ";
            }
            // The semicolon ends the first statement, so the form list appended next comes back as
            // the second result table.
            sql += "  group by users_users.staffcode, users_users.displayname ;  ";
            sql += sql_leavelist;
            if (sdept != "")
            {
                sql = sql + "  and v_leavelists.department='" + sdept + "' ";
            }
            if (cb_showonlyapp.Checked)
            {
                sql += " and totalhour>0 ";
            }
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            return ds;
        }
        else
        {
            sql = "   select users_users.staffcode, users_users.displayname as username,  SUM(TotalHour) as TotalHour  from users_users\r\n                 left join ( " + sql_subovertime + " ) as t_overtimelist  on users_users.staffcode=t_overtimelist.staffcode  where 1=1 ";

            if (sdept != "")
            {
                sql = sql + " and users_users.department='" + sdept + "' ";
            }
            if (cb_showonlyapp.Checked)
            {
                sql += " and (totalhour)>0 ";
            }
            sql += "  group by users_users.staffcode, users_users.displayname  ";
            sql += sql_overtimelist;

         
            if (sdept != "")
            {
                sql = sql + "  and v_overtimelists.department='" + sdept + "' ";
            }
            if (cb_showonlyapp.Checked)
            {
                sql += " and totalhour>0 ";
            }
            DataSet ds =DBHelper.Instance.ExeDataSet(sql);
            return ds;


        }
       
    }
    /// <summary>
    /// Builds tbl_cal one row at a time. Row 0 is the header and rows 1 to the user count each show
    /// one user, so the loop runs userscount+1 times. The columns are the name, one per day and the
    /// total, so a 30-day month gives 32 columns. Column j from 1 to the day count stands for
    /// daystart plus j-1.
    /// </summary>
    private void CountWeekAndDay(DateTime dt, DataTable users, DataTable leave)
    {
       

        string staffcode = "";
        string filter = "";
     

        bool isleave = false;
        if (rbl_types.SelectedItem.Value == "leave")
        {
            isleave = true;
        }

        string cell = "";

      
        int userscount = users.Rows.Count;
        
        int cols = DateTime.DaysInMonth(dt.Year, dt.Month) + 2;


        DateTime daystart = DateTime.Parse(dt.Year.ToString () +"-"+ dt.Month.ToString () +"-01");
      
        for (int i = 0; i <=userscount; i++)
        {
            cell = "";
            HtmlTableRow tr = new HtmlTableRow();

            for (int j = 0; j < cols; j++)
            {

                if (i == 0)
                {
                    if (j ==0)
                    {
                        HtmlTableCell tc = new HtmlTableCell("th");
                        tc.Width = "100px";
                        tc.Attributes.Add("class", "tbheader");
                        tc.Controls.Add(new LiteralControl("<div class=bioheader>"+dt.Year.ToString()+"年<br>" + dt.Month.ToString() + "月</div>"));
                        //construct a tr
                        tr.Cells.Add(tc);
                    }
                   else if (j == cols - 1)
                    {
                      
                        HtmlTableCell tc = new HtmlTableCell("th");
                        tc.Attributes.Add("class", "tbheader");
                        tc.Width = "80px";
                        tc.Controls.Add(new LiteralControl("共计<br>(小时)"));
                        //construct a tr
                        tr.Cells.Add(tc);
                              
                    }
                   else
                    {
                        // the regualr day
                        if (daystart.AddDays( j -1 ).DayOfWeek.ToString () !="Saturday" && daystart.AddDays( j -1 ).DayOfWeek.ToString () !="Sunday")
                        {
                            HtmlTableCell tc = new HtmlTableCell("th");
                            tc.Attributes.Add("class", "tbheader");
                            tc.Controls.Add(new LiteralControl(j.ToString() + ""));
                            //construct a tr
                            tr.Cells.Add(tc);
                        }
                        else
                        {
                            HtmlTableCell tc = new HtmlTableCell("th");
                            tc.Attributes.Add("class", "tbheader weekday");
                            tc.Controls.Add(new LiteralControl(j.ToString() + ""));
                            //construct a tr
                            tr.Cells.Add(tc);

                        }
                    }

                }
                else
                {
                    //取得当前行数据
                    if (j == 0)
                    {
                        HtmlTableCell tc = new HtmlTableCell();
                        tc.Attributes.Add("class", "tbheader");
                        // Table row i reads users row i-1, because table row 0 is the header.
                        tc.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(users.Rows[i - 1]["username"].ToString())));
                        tr.Cells.Add(tc);
                    }
                   else  if (j == cols - 1)
                    {
                        //last 

                        HtmlTableCell tc = new HtmlTableCell();
                        tc.Attributes.Add("class", "tbcell" );
                        // A user with no forms has a null total, which FormatFloat turns into 0.
                        tc.Controls.Add(new LiteralControl(FormatFloat( users.Rows[i - 1]["totalhour"])));
                        tr.Cells.Add(tc);

                    }
                   else
                    {
                        string tmpfilter = "";
                        staffcode = users.Rows[i - 1]["staffcode"].ToString();
                        // A form marks day j when it does not end before that day's midnight and
                        // does not start at or after the next midnight. The # delimiters are the
                        // DataView filter syntax for dates.
                        tmpfilter = "not (todate < #" + daystart.AddDays ( j-1).ToString () + "# or fromdate >= #" + daystart.AddDays ( j ).ToString () + "# ) ";
                        DataView dv = new DataView(leave);
                        // Quotes in the staff code are doubled so the filter expression stays
                        // valid.
                        dv.RowFilter = " staffcode='" + staffcode.Replace("'", "''") + "' and  " + tmpfilter;
                        if (dv.Count > 0)
                        {
                            HtmlTableCell tc = new HtmlTableCell();
                            tc.Attributes.Add("class", "tbcell");
                            // Leave cells use the red class and overtime cells the blue one.
                            if (isleave)
                            {
                                cell = "<div class=cellred>&nbsp;</div>";
                            }
                            else
                            {
                                cell = "<div class=cellblue>&nbsp;</div>";
                            }
                            
                            tc.Controls.Add(new LiteralControl( cell));
                            tr.Cells.Add(tc);


                        }
                        else
                        {
                            HtmlTableCell tc = new HtmlTableCell();
                            tc.Attributes.Add("class", "tbcell");
                            tc.Controls.Add(new LiteralControl("&nbsp;"));
                            tr.Cells.Add(tc);
                        }

                    }
                }


            }
            tbl_cal.Rows.Add(tr);
        }
    }
   
   

    /// <summary>
    /// Parses with the invariant culture and keeps at most one decimal: 7.5 gives "7.5", 8 gives
    /// "8" and 0.04 gives "0". Null input, empty text or anything that fails to parse also gives
    /// "0".
    /// </summary>
    public string FormatFloat(object o)
    {
        try
        {
            string s = double.Parse(o.ToString(), System.Globalization.CultureInfo.InvariantCulture).ToString("0.#");

            if (string.IsNullOrEmpty(s) || s == "0")
            {
                return "0";
            }
            else
            {
                return s;
            }
        }
        catch
        {
            return "0";    
        }
    }
    /// <summary>
    /// Each filter handler redraws with the current selections, while the month keeps coming from
    /// view state.
    /// </summary>
    protected void ddl_month_SelectedIndexChanged(object sender, EventArgs e)
    {
        Bind();
    }
    protected void ddl_year_SelectedIndexChanged(object sender, EventArgs e)
    {
        Bind();
    }
    protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
    {
        Bind();
    }
    protected void cbl_types_SelectedIndexChanged(object sender, EventArgs e)
    {
        Bind();
    }
    protected void cb_showall_CheckedChanged(object sender, EventArgs e)
    {
        Bind();
    }
}
}
