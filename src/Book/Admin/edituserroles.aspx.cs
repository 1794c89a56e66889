/*
 * Admin grid for managing roles: listing, renaming, deleting and adding them through UsersHelper.
 * After each change, the handlers call Helper.Refresh with the "users_roles_" prefix and then
 * rebind, so the grid shows the current roles. System roles show "是" in the flag column and lose
 * their command controls, so they can't be edited or deleted here. The add panel is hidden while a
 * row is in edit mode and shown again when editing ends.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Book.Admin
{
    public partial class Editroles : System.Web.UI.Page
    {



        #region Page Events





        protected void Page_Load(object sender, EventArgs e)
        {

            if (!Page.IsPostBack)
            {
                this.Bind();
            }

        }

        #endregion

        public void Bind()
        {
            this.RoleList.DataSource = UsersHelper.GetAllRoles();
            this.RoleList.DataBind();
        }


        public void RoleList_EditCommand(Object s, GridViewEditEventArgs e)
        {
            // The edit template only appears after a rebind with the new EditIndex.
            this.RoleList.EditIndex = e.NewEditIndex;
            this.pnlAddRole.Visible = false;
            this.Bind();
        }

        protected void RoleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;



                // Column positions are fixed: cell 2 shows the system flag, and cells 3 and 4 hold
                // the edit and delete commands. Clearing those cells removes the commands from
                // system roles.
                bool bIsSystem = drv["issystem"].ToString() == "1";
                if (bIsSystem == true)
                {
                    e.Row.Cells[2].Text = "是";
                    e.Row.Cells[3].Controls.Clear();
                    e.Row.Cells[4].Controls.Clear();
                }
                else
                {
                    e.Row.Cells[2].Text = "否";
                }
            }
        }



        protected void RoleList_RowUpdating(Object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = this.RoleList.Rows[e.RowIndex];
            // The role id comes from DataKeys for the row, not from a visible cell.
            int intRoleId = int.Parse(this.RoleList.DataKeys[e.RowIndex].Value.ToString());
            // In edit mode, cell 1 holds the TextBox with the new role name as its first control.
            string strName = ((TextBox)(row.Cells[1].Controls[0])).Text;


            UsersHelper.UpdateRoles(intRoleId, strName);
            // Resetting EditIndex to -1 before Bind returns the row to read-only display.
            this.RoleList.EditIndex = -1;

            Helper.Refresh("users_roles_");
            this.Bind();
            this.pnlAddRole.Visible = true;
        }

        protected void RoleList_RowDeleting(Object sender, GridViewDeleteEventArgs e)
        {
            int intRoleId = int.Parse(this.RoleList.DataKeys[e.RowIndex].Value.ToString());

            UsersHelper.DeleteRoles(intRoleId);


            Helper.Refresh("users_roles_");
            this.Bind();
            this.pnlAddRole.Visible = true;
        }


        protected void RoleList_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
        {
            this.RoleList.EditIndex = -1;
            this.Bind();
            this.pnlAddRole.Visible = true;
        }

        protected void btnAdd_Click(Object s, EventArgs e)
        {
            // The new role name is passed to CreateRoles exactly as typed.
            string strName = this.txtNewRole.Text;
            UsersHelper.CreateRoles(strName);

            this.txtNewRole.Text = "";


            Helper.Refresh("users_roles_");
            this.Bind();
        }
    }
}
