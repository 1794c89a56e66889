/*
 * Shows a per-user yearly leave and overtime summary in a grid, either for one department or for
 * all users. The first load fills the year and department lists, locks users without the power
 * role to their own department, and binds. Every later change of year, department or grid page
 * rebinds through Bind, which runs the statement GetSql builds from the current list selections.
 * The columns come from database functions called per leave type, and the type names read from
 * appform_leavetypes become the column headers.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DNTUtils;
namespace Appform.Appform
{
    public partial class Dept_Stat : System.Web.UI.Page
    {
       
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!Page.IsPostBack)
            {
               
                Helper.InitYear(ddl_year);
                UsersHelper.BindDept(ddl_dept);
                ddl_year.Text = DateTime.Now.Year.ToString();
                 


                if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                {

                    // If the user's department is not in the list, FindByText returns null and
                    // setting Selected throws, which lands in the catch.
                    try
                    {
                        string dept = DBHelper.Instance.ExeScalar(" select department from  users_users where uid=" + UserHelper.GetUserId.ToString()).ToString();
                        ddl_dept.Items.FindByText(dept).Selected = true;

                        // A disabled list cannot be changed by the user, so later postbacks keep
                        // the user's own department.
                        ddl_dept.Enabled = false;
                    }
                    catch
                    {
                        // Without the user's department in the list, the page would show them every department.
                        Response.Redirect("../deny.aspx");
                    }
                }


                // Bind runs only after the department has been set, so the first query already
                // filters on it.
                Bind();





            }
    
        }

        public void Bind()
        {
    

            // The query is rebuilt and rerun on every bind rather than cached, and the grid shows
            // the data set's first table.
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
            // The order by issystem desc, orderid asc fixes which type name sits at each row
            // position; the statement below needs at least 11 rows or the row indexer throws.
            System.Data.DataSet ds_type = DBHelper.Instance.ExeDataSet(" SELECT  id, cnname  FROM [appform_leavetypes] order by issystem desc, orderid asc ");
             
            string year = ddl_year.SelectedItem.Value;
            string sql = @"
                      

                     SELECT   users_users.displayname as 显示名,
                    convert(numeric(10,2),(leave_data2.annualhours / 480.0)) AS 共有年休假, 
                    convert(numeric(10,2),(leave_data2.sickhours / 480.0)) AS 共有带薪病假, ";
                    // Each column pairs the type id passed to GetLeaveHoursByTypeId (1 to 11) with
                    // the name at row position id minus one, not with that row's id column, so the
                    // headers depend on the ordering above. Names are inserted unquoted as
                    // aliases. Every total is divided by 480.0 and converted to numeric(10,2),
                    // giving two decimal places.
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 1, " + year + ") / 480.0)) AS " + ds_type.Tables[0].Rows[0]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 2, " + year + ") / 480.0 ))AS " + ds_type.Tables[0].Rows[1]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 3, " + year + ") / 480.0 ))AS " +  ds_type.Tables[0].Rows[2]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 4, " + year + ") / 480.0 )) AS " + ds_type.Tables[0].Rows[3]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 5, " + year + ") / 480.0 )) AS " + ds_type.Tables[0].Rows[4]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 6, " + year + ") / 480.0 ))AS " + ds_type.Tables[0].Rows[5]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 7, " + year + ") / 480.0 )) AS " +   ds_type.Tables[0].Rows[6]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 8, " + year + ") / 480.0 ))AS " +  ds_type.Tables[0].Rows[7]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 9, " + year + ") / 480.0 ))AS " + ds_type.Tables[0].Rows[8]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 10, " + year + ") / 480.0 ))AS " + ds_type.Tables[0].Rows[9]["cnname"].ToString() + ",";
                    sql += " convert(numeric(10,2),(  dbo.GetLeaveHoursByTypeId(dbo.users_users.username,dbo.users_users.staffcode, 11, " + year + ") / 480.0 )) AS " + ds_type.Tables[0].Rows[10]["cnname"].ToString() + ",";
                    // Remaining annual leave is the year's annualhours minus the type 1 total,
                    // scaled the same way; a user without a leave_data row for the year gets NULL
                    // here.
                    sql += " convert(numeric(10,2),( (leave_data2.annualhours -  dbo.GetLeaveHoursByTypeId(users_users.username,dbo.users_users.staffcode,1, " + year + ") ) / 480.0  )) AS 剩余年假,  ";
                    sql += " convert(numeric(10,2),(  dbo.GetOvertimeHoursByStaffID(dbo.users_users.staffcode," + year + ") / 480.0 )) AS 共计加班  ";

                    // Filtering leave_data by year inside the left join keeps every user in the
                    // result, even those without a row for that year.
                    sql += "   FROM  users_users    left join  (select * from leave_data where year=" + year + ")    leave_data2       ON  leave_data2.username = users_users.username and leave_data2.staffcode=users_users.staffcode   ";
                    // An empty department value adds no where clause, so all users are listed.
                    if (ddl_dept.SelectedItem.Value != "")
                    {
                        // Single quotes are doubled and the literal carries the N prefix, so the
                        // department name is compared as Unicode text.
                        sql += " where  users_users.department=N'" + ddl_dept.SelectedItem.Value.Replace("'", "''") + "'";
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

            // The new page index must be set before rebinding, because the grid keeps no data
            // between postbacks when it is bound in code.
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }


    }
}
