namespace Appform.Appform
{
    public partial class appform_nextsteps
    {
        protected global::System.Web.UI.WebControls.Literal lt_nexttip;

        protected global::System.Web.UI.WebControls.RadioButton rbl_audit;

        protected global::System.Web.UI.WebControls.DropDownList ddl_audit;

        protected global::System.Web.UI.WebControls.Label lt_tip1;

        protected global::System.Web.UI.WebControls.RadioButton rbl_hr;

        protected global::System.Web.UI.WebControls.DropDownList ddl_hr;

        protected global::System.Web.UI.WebControls.Label lt_tip2;

        protected global::System.Web.UI.WebControls.Label lbl_hr_auto;

        protected global::System.Web.UI.WebControls.TextBox txt_msg;

        protected global::System.Web.UI.WebControls.Button btn_submit;
    }
}
