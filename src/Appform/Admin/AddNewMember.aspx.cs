/*
 * Page code-behind whose SqlDataSource and DetailsView are wired in markup; the load handler's
 * first-request branch is empty, so nothing runs here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Appform.Admin
{
    public partial class AddNewMember : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {

            }
        }
    }
}
