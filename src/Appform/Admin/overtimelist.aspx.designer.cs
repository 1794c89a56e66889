namespace Appform.Admin
{
    public partial class Overtimelist
    {
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
