/*
 * Defines the report_ot_remain page, whose load handler runs no code of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Appform.Appform
{
    public partial class report_ot_remain : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
