/*
 * Moves a set of users into the department chosen in the drop-down. The user ids come from the
 * "uids" query value. SafeIdList keeps only the parts that parse as integers, and the department
 * value has its quotes doubled before both go into one UPDATE statement.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;



namespace Dotnet.Admin
{
    public partial class User_MoveDept : AdmBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                UsersHelper.BindDept(ddl_dept, false);
            }


        }
        protected void update_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["uids"]))
            {
                // An id list that yields no integers stops here, so no UPDATE is run with an empty
                // IN list.
                string uids = SafeIdList(Request.QueryString["uids"]);
                if (uids == "")
                {
                    return;
                }

                string strsql = "  update users_users set    department=N'" + ddl_dept.SelectedItem.Value.Replace("'", "''") + "'   where uid in (" + uids + ");";
                DBHelper.Instance.ExeNonquery(strsql);
                Helper.Result(this, "操作成功");
            }
        }

        /// <summary>
        /// Splits on commas, trims each part and keeps only integers, written back by int.ToString.
        /// For example " 3, x,07" becomes "3,7", and null or empty input gives "".
        /// </summary>
        private static string SafeIdList(string ids)
        {
            List<string> result = new List<string>();
            foreach (string id in (ids ?? "").Split(','))
            {
                int n;
                if (int.TryParse(id.Trim(), out n))
                {
                    result.Add(n.ToString());
                }
            }
            return string.Join(",", result.ToArray());
        }
    }
}
