/*
 * Master page for the admin area. Anyone not in the administrators role is redirected to the deny
 * page, and the content page's title is copied into a label.
 */
namespace Dotnet.Admin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Admin : MasterPage
    {
        protected HtmlForm Form1;
        protected Label lbl_current_page_name;
        protected ContentPlaceHolder ContentPlaceHolder1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!UserHelper.IsInRole("administrators"))
            {
                // The one-argument Response.Redirect ends the request, so the next line runs only
                // for administrators.
                this.Response.Redirect("../deny.aspx");
            }
            this.lbl_current_page_name.Text = this.Page.Title;
        }
    }
}
