/*
 * Declares the regular-expression validator field that the MyProfile page's code works with.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using DNHelper;
using Appform;

namespace Appform.Appform
{
    public partial class MyProfile : System.Web.UI.Page
    {
        protected RegularExpressionValidator RegularExpressionValidator1;
    }
}
