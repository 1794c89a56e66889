using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Appform.Appform
{
    public partial class setlng : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


        }
    }
}
