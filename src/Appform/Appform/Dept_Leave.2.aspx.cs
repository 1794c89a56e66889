/*
 * Builds a month calendar grid of leave or overtime applications for one department, with one row
 * per staff member and one column per day plus a total-hours column. On the first request
 * Page_Load fills the year and department lists, stores the current month in ViewState and locks
 * ordinary users to their own department. Bind then turns the selected year and the ViewState
 * month into the first day of the month. GetData runs one SQL batch that returns per-user totals
 * and the individual application records, and CountWeekAndDay writes a header row and the user
 * rows into tbl_cal. The month buttons and every filter change re-run Bind, which depends on
 * ViewState["month"] having been set beforehand.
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
    public class Dept_Leave : System.Web.UI.Page
    {
        protected PlaceHolder ph_month;
        protected DropDownList ddl_dept;
        protected DropDownList ddl_year;
        protected LinkButton lb_m1;
        protected LinkButton lb_m2;
        protected LinkButton lb_m3;
        protected LinkButton lb_m4;
        protected LinkButton lb_m5;
        protected LinkButton lb_m6;
        protected LinkButton lb_m7;
        protected LinkButton lb_m8;
        protected LinkButton lb_m9;
        protected LinkButton lb_m10;
        protected LinkButton lb_m11;
        protected LinkButton lb_m12;
        protected RadioButtonList rbl_types;
        protected CheckBox cb_showonlyapp;
        protected HtmlTable tbl_cal;

        /// <summary>
        /// Public field refreshed from LngHelper.IsEn on every request, before any other handler
        /// uses it.
        /// </summary>
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            if (!this.Page.IsPostBack)
            {
                Helper.InitYear(ddl_year);
                UsersHelper.BindDept(ddl_dept);
                int year = DateTime.Now.Year;
                int month = DateTime.Now.Month;
                // Stored as an int here but as a string by lbm_click; Bind only concatenates it
                // into a date string, so either form works.
                ViewState["month"] = month;
                setCurrentMonth(month);
                ddl_year.Text = year.ToString();
                // For users outside the power-user roles, the department list is forced to their
                // own department and disabled.
                if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                {
                    try
                    {
                        string userdept = DBHelper.Instance.ExeScalar(" select department from  users_users where uid=" + UserHelper.GetUserId).ToString();
                        // FindByText returns null when no item has that text, so the Selected
                        // assignment throws and control goes to the catch.
                        ddl_dept.Items.FindByText(userdept).Selected = true;
                        ddl_dept.Enabled = false;
                    }
                    catch
                    {
                        // Without the user's department in the list, the page would show them every department.
                        Response.Redirect("../deny.aspx");
                    }
                }
                this.Bind();
            }
        }
        /// <summary>
        /// Highlights the LinkButton in ph_month whose CommandArgument equals the month and resets
        /// every other one to plain "btn". The comparison is on strings, so a CommandArgument of
        /// "03" would not match month 3. Only direct children of ph_month are examined.
        /// </summary>
        public void setCurrentMonth(int month)
        {
            foreach (Control contr in ph_month.Controls)
            {
                if (contr is LinkButton)
                {
                    LinkButton lb = (LinkButton)contr;
                    if (lb.CommandArgument.ToString() == month.ToString())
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

        protected void lbm_click(object sender, EventArgs e)
        {
            // The month comes from the button's CommandArgument; int.Parse throws if it is not a
            // plain number.
            LinkButton lb = (LinkButton)sender;
            string month = lb.CommandArgument.ToString();
            ViewState["month"] = month;
            setCurrentMonth(int.Parse(month));
            this.Bind();
        }
        public void Bind()
        {
            // With year Y selected and month 3, the string is "Y-3-1", which parses to the first
            // day of March.
            DateTime dt = DateTime.Parse(ddl_year.SelectedItem.Value + "-" + ViewState["month"] + "-1");
            DataSet ds = GetData(dt);
            if (ds != null)
            {
                DataTable users = ds.Tables[0];
                DataTable leavelist = ds.Tables[1];
                CountWeekAndDay(dt, users, leavelist);
            }
        }

        /// <summary>
        /// Builds a two-statement batch. The first statement gives one row per user with summed
        /// hours, and the second lists every matching record with its from and to dates. Both are
        /// limited to records overlapping the selected month. The radio list chooses between the
        /// leave and overtime views.
        /// </summary>
        public DataSet GetData(DateTime dt)
        {
            // An empty department value means no department filter. Single quotes are doubled so
            // the value stays inside its SQL literal.
            string userdept = ddl_dept.SelectedItem.Value.Replace("'", "''");
            // The window runs from the unpadded "Y-M-1" to the first day of the following month in
            // yyyy-MM-dd. For December, AddMonths rolls into January of the next year.
            string startdate = dt.Year + "-" + dt.Month + "-1";
            DateTime t = DateTime.Parse(startdate);
            t = t.AddMonths(1);
            string enddate = t.ToString("yyyy-MM-dd");
            // The overlap test not(ToDate < start or FromDate > end) keeps any record touching the
            // window, including one that starts exactly on the end date. totalhour is divided by
            // 60.0 so the page shows the hour figures.
            string leavesql = " select 'leave' as apptype, staffcode, username, (totalhour/60.0) as totalhour from v_leavelists where not ( ToDate<'" + startdate + "'  or  FromDate>'" + enddate + "' )   ";
            string leavelistsql = "select 'leave' as apptype, staffcode, username,fromdate,todate, (totalhour/60.0) as totalhour from v_leavelists where    not ( ToDate<'" + startdate + "'  or  FromDate>'" + enddate + "' )    ";
            string overtimesql = "select 'overtime' as apptype, staffcode, username, (totalhour/60.0) as totalhour from v_overtimelists where   not ( ToDate<'" + startdate + "'  or  FromDate>'" + enddate + "' )   ";
            string overtimelistsql = "select 'overtime' as apptype ,staffcode, username, fromdate, todate, (totalhour/60.0) as totalhour from v_overtimelists where   not ( ToDate<'" + startdate + "'  or  FromDate>'" + enddate + "' )    ";
            string sql = "";
            bool isLeave = false;
            if (rbl_types.SelectedItem.Value == "leave")
            {
                isLeave = true;
            }

            if (isLeave)
            {
                // The left join keeps every user of the department even with no records, leaving
                // TotalHour null, which FormatFloat later shows as "0".
                sql = @"     select users_users.staffcode,    users_users.displayname as username,   SUM(TotalHour) as TotalHour  from users_users
                    left join ( " + leavesql + @" ) as t_leavelist   on users_users.staffcode=t_leavelist.staffcode  where 1=1 ";
                if (userdept != "")
                    sql += " and users_users.department='" + userdept + "' ";
                if (cb_showonlyapp.Checked)
                {
                    // Filtering on the joined totalhour removes users that have no matching
                    // record, so only users with applications remain.
                    sql += " and (totalhour)>0 ";
                }
                sql += "  group by users_users.staffcode, users_users.displayname ;  ";
                // The record list is appended after the semicolon, so the DataSet returns the
                // totals as Tables[0] and the records as Tables[1], the order Bind relies on.
                sql += leavelistsql;
                if (userdept != "")
                    sql += "  and v_leavelists.department='" + userdept + "' ";
                if (cb_showonlyapp.Checked)
                {
                    sql += " and totalhour>0 ";
                }
                DataSet dsleave = DBHelper.Instance.ExeDataSet(sql);
                return dsleave;

            }
            else
            {
                // Same structure as the leave branch, but reading v_overtimelists.
                sql = @"   select users_users.staffcode, users_users.displayname as username,  SUM(TotalHour) as TotalHour  from users_users
                 left join ( " + overtimesql + @" ) as t_overtimelist  on users_users.staffcode=t_overtimelist.staffcode  where 1=1 ";
                if (userdept != "")
                    sql += " and users_users.department='" + userdept + "' ";
                if (cb_showonlyapp.Checked)
                {
                    sql += " and (totalhour)>0 ";
                }
                sql += "  group by users_users.staffcode, users_users.displayname  ";
                sql += overtimelistsql;
                if (userdept != "")
                    sql += "  and v_overtimelists.department='" + userdept + "' ";
                if (cb_showonlyapp.Checked)
                {
                    sql += " and totalhour>0 ";
                }
                DataSet dsovertime = DBHelper.Instance.ExeDataSet(sql);
                return dsovertime;
            }
        }

        /// <summary>
        /// The grid has DaysInMonth + 2 columns: j = 0 is the name, j = cells - 1 is the total, and
        /// j = 1 to DaysInMonth is the day firstDay + (j - 1). For a 30-day month that gives 32
        /// cells. Row i = 0 is the header, and row i ≥ 1 shows users.Rows[i - 1], so the loop runs
        /// rows + 1 times.
        /// </summary>
        private void CountWeekAndDay(DateTime dt, DataTable users, DataTable leave)
        {
            string staffcode = "";
            string strwhere = "";
            bool isLeave = false;
            if (rbl_types.SelectedItem.Value == "leave")
            {
                isLeave = true;
            }
            string staffcells = "";
            int rows = users.Rows.Count;
            int cells = DateTime.DaysInMonth(dt.Year, dt.Month) + 2;
            DateTime firstDay = DateTime.Parse(dt.Year + "-" + dt.Month + "-" + "01");
            for (int i = 0; i <= rows; i++)
            {
                staffcells = "";
                HtmlTableRow tr = new HtmlTableRow();
                if (i == 0)
                {
                    for (int j = 0; j < cells; j++)
                    {
                        if (j == 0)
                        {
                            HtmlTableCell header = new HtmlTableCell("th");
                            header.Width = "100px";
                            header.Attributes.Add("class", "tbheader");
                            header.Controls.Add(new LiteralControl("<div class=bioheader>" + dt.Year + "年<br>" + dt.Month + "月</div>"));
                            tr.Cells.Add(header);
                        }
                        else if (j == cells - 1)
                        {
                            HtmlTableCell header = new HtmlTableCell("th");
                            header.Attributes.Add("class", "tbheader");
                            header.Width = "80px";
                            header.Controls.Add(new LiteralControl("共计<br>(小时)"));
                            tr.Cells.Add(header);
                        }
                        else
                        {
                            // DayOfWeek.ToString gives the enum name whatever the culture.
                            // Saturday and Sunday headers get the extra "weekday" class.
                            if (firstDay.AddDays(j - 1).DayOfWeek.ToString() != "Saturday" && firstDay.AddDays(j - 1).DayOfWeek.ToString() != "Sunday")
                            {
                                HtmlTableCell header = new HtmlTableCell("th");
                                header.Attributes.Add("class", "tbheader");
                                header.Controls.Add(new LiteralControl(j + ""));
                                tr.Cells.Add(header);
                            }
                            else
                            {
                                HtmlTableCell header = new HtmlTableCell("th");
                                header.Attributes.Add("class", "tbheader weekday");
                                header.Controls.Add(new LiteralControl(j + ""));
                                tr.Cells.Add(header);
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < cells; j++)
                    {
                        if (j == 0)
                        {
                            HtmlTableCell c = new HtmlTableCell();
                            c.Attributes.Add("class", "tbheader");
                            // The user name is HTML-encoded before being inserted as a literal.
                            c.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(users.Rows[i - 1]["username"].ToString())));
                            tr.Cells.Add(c);
                        }
                        else if (j == (cells - 1))
                        {
                            HtmlTableCell c = new HtmlTableCell();
                            c.Attributes.Add("class", "tbcell");
                            // totalhour is null for users without records, and FormatFloat turns
                            // that into "0".
                            c.Controls.Add(new LiteralControl(FormatFloat(users.Rows[i - 1]["totalhour"])));
                            tr.Cells.Add(c);
                        }
                        else
                        {
                            staffcode = users.Rows[i - 1]["staffcode"].ToString();
                            // A record marks day j when it ends on or after that day's midnight
                            // and starts before the next midnight. For j = 5 the window is
                            // firstDay+4 to firstDay+5, so a record running from day 3 to noon of
                            // day 5 marks the cell.
                            strwhere = "not (todate < #" + firstDay.AddDays(j - 1) + "# or fromdate >= #" + firstDay.AddDays(j) + "# ) ";
                            // A new DataView is filtered for every user and day cell, so the work
                            // grows with users × days.
                            DataView dv = new DataView(leave);
                            dv.RowFilter = " staffcode='" + staffcode + "' and  " + strwhere;
                            if (dv.Count > 0)
                            {
                                HtmlTableCell c = new HtmlTableCell();
                                c.Attributes.Add("class", "tbcell");
                                // Red cells mark leave and blue cells mark overtime.
                                if (isLeave)
                                {
                                    staffcells = "<div class=cellred>&nbsp;</div>";
                                }
                                else
                                {
                                    staffcells = "<div class=cellblue>&nbsp;</div>";
                                }
                                c.Controls.Add(new LiteralControl(staffcells));
                                tr.Cells.Add(c);
                            }
                            else
                            {
                                HtmlTableCell c = new HtmlTableCell();
                                c.Attributes.Add("class", "tbcell");
                                c.Controls.Add(new LiteralControl("&nbsp;"));
                                tr.Cells.Add(c);
                            }
                        }
                    }
                }
                // Rows are appended to tbl_cal; the method never clears the table.
                this.tbl_cal.Rows.Add(tr);
            }
        }

        /// <summary>
        /// Parses with the invariant culture and formats with at most one decimal place, so 7.50
        /// gives "7.5" and 8.0 gives "8". A null or empty value makes double.Parse throw, and the
        /// catch returns "0".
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
                    return s;
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Each change handler below only calls Bind, which rereads all current selections and the
        /// ViewState month.
        /// </summary>
        protected void ddl_month_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Bind();
        }

        protected void ddl_year_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Bind();
        }
        protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Bind();
        }

        protected void cbl_types_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Bind();
        }

        protected void cb_showall_CheckedChanged(object sender, EventArgs e)
        {
            this.Bind();
        }
    }
}
