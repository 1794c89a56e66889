/*
 * Lists users in a repeater, optionally filtered by the department chosen in a drop-down. The
 * first request fills the drop-down and then binds users from its current selection; each later
 * department change rebinds the list.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dotnet.Common
{
    public partial class Pop_Users : System.Web.UI.Page
    {
        private string sql = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the chosen department across postbacks.
            if (!Page.IsPostBack)
            {
                UsersHelper.BindDept(this.ddl_dept, true);
                BindUsers();
            }
        }



        public void BindUsers()
        {
            sql = @" select  uid, username, displayname, Department, Tel, email,pinyin,StaffCode from users_users ";
            // An empty selected value leaves out the where clause, so every user is listed.
            if (ddl_dept.SelectedItem.Value != "")
            {
                sql += " where Department='"+ddl_dept.SelectedItem.Value.Replace("'", "''")+"'";
            }
            this.rpt_user.DataSource = DBHelper.Instance.ExeDataSet(sql);
            this.rpt_user.DataBind();
        }

        protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindUsers();
        }
    }
}
