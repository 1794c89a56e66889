namespace Appform.M
{
    public partial class Overtime_New
    {
        protected global::System.Web.UI.WebControls.Literal lt_dept;
        protected global::System.Web.UI.WebControls.Literal lt_loginname;
        protected global::System.Web.UI.WebControls.Literal lt_displayname;
        protected global::System.Web.UI.WebControls.Literal lt_email;
        protected global::System.Web.UI.WebControls.Literal lt_staffcode;
        protected global::System.Web.UI.WebControls.RadioButton cb_ot_normal;
        protected global::System.Web.UI.WebControls.RadioButton cb_ot_week;
        protected global::System.Web.UI.WebControls.RadioButton cb_ot_holiday;
        protected global::System.Web.UI.WebControls.RadioButton cb_pay_pay;
        protected global::System.Web.UI.WebControls.RadioButton cb_pay_leave;
        protected global::System.Web.UI.WebControls.TextBox txt_reason;
        protected global::System.Web.UI.WebControls.Button btn_submit;
    }
}
