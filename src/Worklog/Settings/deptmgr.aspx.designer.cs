namespace Worklog.Settings
{
    public partial class Deptmgr
    {
        protected global::System.Web.UI.WebControls.Label back;
        protected global::System.Web.UI.WebControls.TreeView TreeView1;
    }
}
