namespace Dotnet.Admin
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class User_MoveDept : AdmBase
    {
        protected HtmlForm form1;
        protected DropDownList ddl_dept;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.IsPostBack)
            {
                UsersHelper.BindDept(this.ddl_dept, false);
            }
        }

        protected void update_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(base.Request.QueryString["uids"]))
            {
                List<string> ids = new List<string>();
                foreach (string part in base.Request.QueryString["uids"].Split(','))
                {
                    int id;
                    if (int.TryParse(part.Trim(), out id))
                    {
                        ids.Add(id.ToString());
                    }
                }
                if (ids.Count == 0)
                {
                    return;
                }
                string text = string.Join(",", ids);
                string str = "  update users_users set    department=N'" + this.ddl_dept.SelectedItem.Value.Replace("'", "''") + "'   where uid in (" + text + ");";
                DBHelper.Instance.ExeNonquery(str);
                Helper.Result(this, "操作成功");
            }
        }
    }
}
