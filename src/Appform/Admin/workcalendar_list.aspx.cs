/*
 * Sets one work calendar as the default. The click handler takes the first id posted in hf_ids,
 * clears isdefault on all rows, sets it on that one, then reloads the same URL.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Admin
{
    public partial class WorkCalendar_List : System.Web.UI.Page
    {

        string sql = "";
        protected void Page_Load(object sender, EventArgs e)
        {
        }


        protected void lb_setdefault_click(object sender, EventArgs e)
        {
            string ids = Request["hf_ids"];

            int id;
            // A non-numeric first id changes nothing.
            if (int.TryParse(ids.Split(',')[0], out id))
            {
                string strsql = " update appform_workcalendar set isdefault=0 ;  update appform_workcalendar set isdefault=1 where id=" + id;

                DBHelper.Instance.ExeNonquery(strsql);
            }
            Response.Redirect(Request.Url.PathAndQuery);
        }
    }
}
