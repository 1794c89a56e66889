/*
 * Rebuilds the department list from the users table. It truncates users_dept, refills it with each
 * distinct non-empty Department from users_users, and then drops two cache entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
namespace Dotnet.Admin
{
    public class Users_Dept_Reset : AdmBase
    {
        protected HtmlForm form1;
        protected Button Button2;

        protected void Page_Load(object sender, EventArgs e)
        {
          
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // The truncate and insert run as one batch. Departments that no user still has
            // disappear, and the rows are renumbered by the refill.
            string sql = @"
            truncate table users_dept
            insert into users_dept(catname)
            select distinct Department from users_users where  Department!='' 
            ";
            DBHelper.Instance.ExeNonquery(sql);
            // Both cache entries are removed so department data cached before the rebuild is not
            // reused.
            Cache.Remove("deptstring");
            Cache.Remove("dept");
            Helper.Result(this, "操作成功");
        }
    }
}
