namespace Appform.Appform
{
    public partial class Report_Export
    {
        protected global::System.Web.UI.WebControls.TextBox txt_start;
        protected global::System.Web.UI.WebControls.TextBox txt_end;
        protected global::System.Web.UI.WebControls.Button btn_leave_export;
        protected global::System.Web.UI.WebControls.Button btn_overtime_export;
    }
}
