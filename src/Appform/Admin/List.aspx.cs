/*
 * Shows annual and sick leave for every user in a chosen year, with filters for department, name
 * and remaining balance, plus inline edit, delete, paging and Excel export. Bind builds the query,
 * stores the resulting DataSet in ViewState["data"], and reuses it on later postbacks. Every
 * handler that changes the filters or the data clears that entry first, which forces Bind to query
 * again. Values are stored in the same 480-per-day units written by the add page and are converted
 * back to days inside the SQL.
 */
namespace Appform.Admin
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class AnnualLeave_List : AdmBase
    {
        protected DropDownList ddl_year;
        protected DropDownList ddl_dept;
        protected TextBox txt_name;
        protected CheckBox cb_remain;
        protected Button search;
        protected Button btn_export;
        protected ListView ListView1;
        protected DataPager DataPager1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.IsPostBack)
            {
                Helper.InitYear(this.ddl_year);
                UsersHelper.BindDept(this.ddl_dept);
                // A year handed over through Session["selyear"] is selected once and then cleared,
                // so later visits fall back to the current year.
                this.ddl_year.SelectedIndex = -1;
                if (Session["selyear"] != null)
                {
                    this.ddl_year.SelectedValue = Session["selyear"].ToString();
                    Session["selyear"] = null;
                }
                else
                {
                    this.ddl_year.SelectedValue = DateTime.Now.Year.ToString();
                }
                this.Bind();
            }
        }

        public void Bind()
        {
            int yearValue;
            // The year goes through int parsing before it enters the SQL text; an unparsable value
            // becomes 0.
            int.TryParse(this.ddl_year.SelectedItem.Value, out yearValue);
            string year = yearValue.ToString();
            string name = this.txt_name.Text;
            string dept = this.ddl_dept.SelectedItem.Value;
            // When a cached set exists, no query runs and the current filter controls are ignored
            // until the cache is cleared.
            DataSet set = this.ViewState["data"] as DataSet;
            if (set == null)
            {
                // The left join keeps users with no leave_data row for that year, and their day
                // columns come back null. RemainAnnualDay subtracts GetLeaveHoursByTypeId for type
                // 1 from the annual hours and divides by 480.0. For example, 2400 allowed minus
                // 960 used gives 3.00.
                string sql = string.Concat(new object[] { @"  select 
 users_users.staffcode Staffcode ,
 users_users.Displayname , 
 users_users.Department as  Dept, 
 users_users.username Username, 
 cast ((leave_data.annualhours/480.0) as decimal(18,2)) AS  AnnualDay,  
 cast ((leave_data.sickhours/480.0) as decimal(18,2)) AS  SickDay,  

convert(numeric(10,2),( (leave_data.annualhours -  dbo.GetLeaveHoursByTypeId(users_users.username, users_users.staffcode,1, ", year, @") ) / 480.0  )) AS RemainAnnualDay , 
  ", year, @" [Year]
  from Users_users  Left join  (select * from leave_data where year=", year, @") as  Leave_data 
   on  users_users.Username=leave_data.username and  users_users.staffcode=leave_data.staffcode  where 1=1 " });
                // An empty department value means all departments.
                if (dept != "")
                {
                    sql = sql + "   and users_users.Department='" + dept.Replace("'", "''") + "'";
                }
                if (name != "")
                {
                    // The search text is matched against the display name joined directly to the
                    // username. A fragment of either name, or one spanning the join, matches.
                    sql = sql + "  and users_users.Displayname+users_users.Username like '%" + name.Replace("'", "''") + "%'";
                }
                if (this.cb_remain.Checked)
                {
                    // The remaining-days expression is repeated here because a select alias cannot
                    // be used in WHERE. Users with no leave row give null and are excluded.
                    sql = sql + " and   ((leave_data.annualhours -  dbo.GetLeaveHoursByTypeId(users_users.username, users_users.staffcode,1, " + year + ") ) / 480.0  ) >0 ";
                }
                sql = sql + " order by Staffcode asc";
                set = DBHelper.Instance.ExeDataSet(sql);
                this.ViewState["data"] = set;
            }
            this.ListView1.DataSource = set;
            this.ListView1.DataBind();
        }

        protected void ddl_year_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the cached set makes Bind query again with the new year.
            this.ViewState["data"] = null;
            this.Bind();
        }

        protected void search_Click(object sender, EventArgs e)
        {
            this.ViewState["data"] = null;
            this.Bind();
        }

        protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ViewState["data"] = null;
            this.Bind();
        }

        protected void cb_remain_CheckedChanged(object sender, EventArgs e)
        {
            this.ViewState["data"] = null;
            this.Bind();
        }

        protected void btn_export_Click(object sender, EventArgs e)
        {
            // Exports the set cached by the last Bind to a timestamped .xlsx file under ../temp,
            // then redirects the browser to that file.
            DataSet set = this.ViewState["data"] as DataSet;
            string path = "../temp/" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx";
            ExcelHelper.TableToExcel(set.Tables[0], path);
            base.Response.Redirect(path);
        }

        protected void ListView1_ItemCommand(object sender, ListViewCommandEventArgs e)
        {

            if (e.CommandName == "del")
            {
                // CommandArgument carries the staff code. Every leave_data row for that staff code
                // in the selected year is deleted, whatever its username.
                SqlParameter[] ps = {
                    new SqlParameter("@staffcode", e.CommandArgument.ToString()),
                    new SqlParameter("@year", this.ddl_year.Text)
                };
                DBHelper.Instance.ExeNonquery(" delete from leave_data where staffcode=@staffcode and year=@year", ps);
                this.ViewState["data"] = null;
                this.Bind();

            }
        }

        protected void ListView1_ItemEditing(object sender, ListViewEditEventArgs e)
        {
            // Bind runs after EditIndex is set so the list re-renders that item in edit mode. The
            // data comes from the cache.
            this.ListView1.EditIndex = e.NewEditIndex;
            this.Bind();
        }

        protected void ListView1_ItemCanceling(object sender, ListViewCancelEventArgs e)
        {
            this.ListView1.EditIndex = -1;
            this.Bind();
        }

        protected void ListView1_ItemUpdating(object sender, ListViewUpdateEventArgs e)
        {
            // The label values come from the edit template. The two text boxes hold day values,
            // which are converted to stored units below.
            ListViewItem item = this.ListView1.Items[e.ItemIndex];
            string staffcode = ((Label)item.FindControl("editstaffcodeLabel")).Text;
            string year = ((Label)item.FindControl("edityearLabel")).Text;
            string username = ((Label)item.FindControl("editusernameLabel")).Text;
            string annualDays = ((TextBox)item.FindControl("editannualhoursLabel")).Text;
            string sickDays = ((TextBox)item.FindControl("editsickhoursLabel")).Text;
            int annualHours = 0;
            int sickHours = 0;
            try
            {
                // Unlike the add page, a bad value here stops the update with a message instead of
                // storing 0.
                annualHours = Convert.ToInt32(480f * float.Parse(annualDays));
            }
            catch
            {
                Helper.Result(this, "天数格式不正确");
                return;
            }
            try
            {
                sickHours = Convert.ToInt32(480f * float.Parse(sickDays));
            }
            catch
            {
                Helper.Result(this, "天数格式不正确");
                return;
            }
            // Deleting and then inserting in one parameterised batch replaces the row for this
            // year, staff code and username. The insert also creates the row if the user had none
            // for the year.
            string sql = " delete from leave_data where year=@year and staffcode=@staffcode and username=@username ; insert into leave_data (username,staffcode,year,annualhours,sickhours) values (@username,@staffcode,@year,@annualhours,@sickhours) ";
            SqlParameter[] ps = {
                new SqlParameter("@year", year),
                new SqlParameter("@staffcode", staffcode),
                new SqlParameter("@username", username),
                new SqlParameter("@annualhours", annualHours),
                new SqlParameter("@sickhours", sickHours)
            };
            DBHelper.Instance.ExeNonquery(sql, ps);
            this.ViewState["data"] = null;
            // Leaving edit mode before Bind makes the list render read-only again with the fresh
            // data.
            this.ListView1.EditIndex = -1;
            this.Bind();
        }


        protected void ListView1_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            // The pager is set before Bind so the DataBind shows the requested page. The cached
            // set avoids a new query.
            this.DataPager1.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            this.Bind();
        }
    }
}
