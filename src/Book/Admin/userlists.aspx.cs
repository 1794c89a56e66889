/*
 * Lists users filtered by a name key and lets an admin edit staff codes and departments in bulk.
 * Every request rebinds in PreRender with the current search box. Each update button walks the
 * bound rows, builds one batch of update statements from each row's id and text box, runs it and
 * rebinds.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Book.Admin
{
    public partial class Userlists : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
       
        }
        /// <summary>
        /// Binding in PreRender on every request, postbacks included, means the list shows changes
        /// made by the update handlers in the same request.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {


            Bind(txtsearchname.Text);


        }
    
        public void Bind(string key)
        {
            // The first table of the users DataSet, filtered by key, feeds the list.
            lv_lists.DataSource = UsersHelper.GetAllUsers(key).Tables[0];
            lv_lists.DataBind();
        }
        public void search_Click(Object sender, EventArgs e)
        {
           

        }

        protected void lv_lists_PagePropertiesChanging1(object sender, PagePropertiesChangingEventArgs e)
        {
           
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            Bind(txtsearchname.Text);
        }

        protected void btn_updatestaffcode_Click(object sender, EventArgs e)
        {
            string id = "";
            string staffcode = "";
            string cmd = "";
            // Walks only the rows currently in lv_lists, so each save covers the page shown.
            foreach (ListViewDataItem item in lv_lists.Items)
            {

                if (item.ItemType == ListViewItemType.DataItem)
                {
                    // Each row template needs a Label lbl_id and a TextBox txt_staffcode.
                    // int.Parse throws if the label is not numeric.
                    id = ((Label)item.FindControl("lbl_id")).Text;
                    staffcode = ((TextBox)item.FindControl("txt_staffcode")).Text;

                    // Statements are joined with semicolons into one batch, so two rows give two
                    // updates sent in one call.
                    cmd += "  update users_users set staffcode='" + staffcode.Replace("'", "''") + "' where uid=" + int.Parse(id) + " ; ";

                }

            }
            // With no data rows the batch stays empty, and nothing is sent or shown.
            if (cmd != "")
            {

                DBHelper.Instance.ExeNonquery(cmd);
                Bind(txtsearchname.Text);
                Helper.Result(this, "操作成功");
            }
        }

        protected void btn_updatedept_Click(object sender, EventArgs e)
        {
            string id = "";
            string dept = "";
            string cmd = "";
            foreach (ListViewDataItem item in lv_lists.Items)
            {

                if (item.ItemType == ListViewItemType.DataItem)
                {
                    id = ((Label)item.FindControl("lbl_id")).Text;
                    dept = ((TextBox)item.FindControl("txt_dept")).Text;

                    // Departments follow the same pattern, reading txt_dept from each row.
                    cmd += "  update users_users set Department='" + dept.Replace("'", "''") + "' where uid=" + int.Parse(id) + " ; ";

                }

            }
            if (cmd != "")
            {

                DBHelper.Instance.ExeNonquery(cmd);
                Bind(txtsearchname.Text);
                Helper.Result(this, "操作成功");
            }
        }

       }
}
