using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public partial class Overtime_Stat : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                Helper.InitYear(this.ddl_year);
                UsersHelper.BindDept(this.ddl_dept);
                this.ddl_year.Text = DateTime.Now.Year.ToString();
                if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                {
                    try
                    {
                        string department = DBHelper.Instance.ExeScalar(" select department from  users_users where uid=" + UserHelper.GetUserId).ToString();
                        ddl_dept.Items.FindByText(department).Selected = true;
                        ddl_dept.Enabled = false;

                    }
                    catch
                    { }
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

            string year = this.ddl_year.SelectedItem.Value;
            string sql = @" 

   select displayname as 姓名, 平常加班, 周末加班, 节假日加班 
   from
  (
   select  displayname, staffcode,  convert(decimal(10,3),  sum(TotalHour)/60.0  )   as TotalHour, 
   overtimetype from v_overtimelists where (year(fromdate)-" + int.Parse(year) + @") =0   $$$
  
   group by  displayname, staffcode,overtimetype
   
   ) as TB PIVOT ( sum(TotalHour) for overtimetype in (平常加班, 周末加班, 节假日加班 )) T2

 ";
            if (this.ddl_dept.SelectedItem.Value == "")
                sql = sql.Replace("$$$", "");
            else
                sql = sql.Replace("$$$", " and department='" + this.ddl_dept.SelectedItem.Value.Replace("'", "''") + "' ");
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
            GridView1.PageIndex = e.NewPageIndex;
            Bind();
        }
    }
}
