/*
 * Builds a filtered query over v_applist on every load, postbacks included, and hands it to the
 * SqlDataSource before binding the grid. Each filter is added only when its text box is non-empty.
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
    public partial class AppformList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The where 1=1 lets each optional filter below begin with and, whichever others are
            // present.
            string sql = " \r\n\r\nselect  * from  v_applist\r\n\r\nwhere 1=1   \r\n";
            if (txt_search.Text != "")
            {
                // Matches the search text anywhere in staffcode and username joined together, with
                // single quotes doubled inside the literal.
                sql += " and staffcode+username like '%" + txt_search.Text.Replace("'", "''") + "%' ";
            }
            if (txt_start.Text != "")
            {
                sql += "  and starts>='" + txt_start.Text.Replace("'", "''") + "' ";
            }
            if (txt_end.Text != "")
            {
                sql += " and ends<='" + txt_end.Text.Replace("'", "''") + "' ";
            }
            sql += @"
          
            ";
            SqlDataSource1.SelectCommand = sql;
            GridView1.DataBind();
        }
    }
}
