namespace Appform.Appform
{
    public partial class AuditingList
    {
        protected global::System.Web.UI.WebControls.Button btn_leave_agreen;
        protected global::System.Web.UI.WebControls.Button btn_leave_disagreen;
        protected global::System.Web.UI.WebControls.ListView lv_leave;
        protected global::System.Web.UI.WebControls.Button btn_overtime_agreen;
        protected global::System.Web.UI.WebControls.Button btn_overtime_disagreen;
        protected global::System.Web.UI.WebControls.ListView lv_overtime;
    }
}
