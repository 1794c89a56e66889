using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.UserControls
{
    public class ViewTypes : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
