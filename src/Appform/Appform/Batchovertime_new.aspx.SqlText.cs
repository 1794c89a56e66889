/*
 * Doubles every single quote so a value can sit inside a quoted SQL string literal; null gives an
 * empty string.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Appform.Appform
{
    public partial class Batchovertime_new : System.Web.UI.Page
    {
        private static string SqlText(string value)
        {
            // For example, it's becomes it''s.
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
