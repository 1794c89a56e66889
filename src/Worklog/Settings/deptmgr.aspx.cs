/*
 * Shows the department hierarchy as a tree on first load. DeptHelper loads the departments into a
 * table and then builds TreeView1 from it recursively, called with 0 and the page dept.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Worklog.Settings
{
    public partial class Deptmgr : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                //初始化一个部门树
                DataTable dt = DeptHelper.GetDept();

                DeptHelper.CreateTreeViewRecursive(TreeView1, dt, 0, "dept.aspx");
          
            }
        }

    }
}
