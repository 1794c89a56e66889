/*
 * Shows a yearly overtime summary per person, one column per overtime kind, filtered by the year
 * and department drop-downs. Page_Load fills both lists, selects the current year and, for users
 * outside AppformConst.PowerUser, fixes the department to their own before the first Bind. Every
 * later change of year, department or grid page calls Bind again, which rebuilds the SQL from the
 * current selections through GetSql.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Appform.Appform
{
    public partial class Overtime_Stat : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Helper.InitYear(ddl_year);

                UsersHelper.BindDept(ddl_dept);

                ddl_year.Text = DateTime.Now.Year.ToString(); 

                // Non-power users get their department from users_users and the drop-down is
                // disabled, so the report stays on that department; a missing department, or one
                // not in the list, ends in the catch.
                if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                {
                    //绑定部门
                    try
                    {               
                     string department=DBHelper.Instance.ExeScalar(@" select department from  users_users where uid="+UserHelper.GetUserId.ToString()).ToString() ;

                    ddl_dept.Items.FindByText (department).Selected =true;
                    ddl_dept.Enabled  = false;
                    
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

      

        public void Bind()
        {
            GridView1.DataSource = DBHelper.Instance.ExeDataSet(GetSql());
            GridView1.DataBind();

        }

 
     
        protected void GridView1_PreRender(object sender, EventArgs e)
        {
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
        }


        public string GetSql()
        {
            string year= ddl_year.SelectedItem.Value ;
            
         // The inner query sums TotalHour per person and overtime type, divides by 60.0 and keeps
         // three decimals, e.g. 150 → 2.500. PIVOT turns the three listed types into columns, and
         // types outside that list get no column. $$$ marks where the department filter goes.
         string sql = @" 

   select displayname as 姓名, 平常加班, 周末加班, 节假日加班 
   from
  (
   select  displayname, staffcode,  convert(decimal(10,3),  sum(TotalHour)/60.0  )   as TotalHour, 
   overtimetype from v_overtimelists where (year(fromdate)-" + year + @") =0   $$$
  
   group by  displayname, staffcode,overtimetype
   
   ) as TB PIVOT ( sum(TotalHour) for overtimetype in (平常加班, 周末加班, 节假日加班 )) T2

 ";
      

         
          
            // An empty value means all departments and removes the placeholder; otherwise the
            // department is added with single quotes doubled, e.g. R'D → 'R''D'.
            if (ddl_dept.SelectedItem.Value == "")
            {
                sql = sql.Replace("$$$", "");

            }
            else
            {
                sql = sql.Replace("$$$", " and department='" + ddl_dept.SelectedItem.Value.Replace("'", "''") + "' ");
            
            }

    

            return sql;
        }

        protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();
        }
        protected void ddl_year_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();

        }
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new index is set before Bind because Bind reloads the full result and the grid
            // then shows the requested page of it.
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }

 

  
    }
}
