namespace Appform.Admin
{
    public partial class WorkCalendar_List
    {
        protected global::System.Web.UI.WebControls.LinkButton lb_setdefault;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    }
}
