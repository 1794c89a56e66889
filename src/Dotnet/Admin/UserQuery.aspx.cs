/*
 * Role list page for administrators. Its load handler also serves a delete request: with t=del it
 * removes one users_usersinroles row by id and ends the response before anything renders.
 * Otherwise, on the first request it fills the list box with role names and selects the one named
 * by the "name" query value. The data source's Selected event shows how many rows it returned.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;



namespace Dotnet.Admin
{
    public partial class UserQuery : AdmBase
    {
        string sql = "";
        string key = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["t"] == "del")
            {
                // int.Parse throws if "id" is missing or not numeric.
                int id = int.Parse(Request["id"]);
                DBHelper.Instance.ExeNonquery(" delete from users_usersinroles where id=" + id.ToString());
                // Response.End stops the page here, so the list code below never runs for a
                // delete.
                Response.End();
            }

            key = Server.UrlDecode(Request.QueryString["name"]);
            if (!Page.IsPostBack)
            {

                InitListBox();
                //从querystring查找项目所在位置 定位到相应项目


                try
                {
                    // Selects the first item whose value equals the decoded name. If none matches,
                    // or the name is missing, nothing is selected.
                    int i = 0;
                    foreach (ListItem item in lb_lists.Items)
                    {
                        if (item.Value == key)
                        {
                            lb_lists.SelectedIndex = i;
                            break;
                        }
                        i++;
                    }
                }
                catch { }



            }
        }
        public void InitListBox()
        {
            sql = " select rolename  as name from users_roles order by  rolename asc  ";

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            lb_lists.DataSource = ds;
            lb_lists.DataTextField = "name";
            lb_lists.DataValueField = "name";
            lb_lists.DataBind();
        }

        protected void SqlDataSource1_Selected(object sender, SqlDataSourceStatusEventArgs e)
        {
            // AffectedRows is the number of rows the data source's select returned, shown as the
            // match count.
            lt_number.Text = e.AffectedRows.ToString();
        }

    }
}
