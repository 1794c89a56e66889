namespace Appform.Appform
{
    public partial class Appform_Nextstep
    {
        protected global::System.Web.UI.WebControls.HiddenField _hf_uid;
        protected global::System.Web.UI.WebControls.HiddenField _hf_day;
        protected global::System.Web.UI.WebControls.HiddenField _hf_rule;
        protected global::System.Web.UI.WebControls.HiddenField _hf_description;
        protected global::System.Web.UI.WebControls.HiddenField _hf_myrole;
        protected global::System.Web.UI.WebControls.HiddenField _hf_myroles;
        protected global::System.Web.UI.WebControls.HiddenField _hf_isforce;
        protected global::System.Web.UI.WebControls.Literal lt_nexttip;
        protected global::System.Web.UI.WebControls.RadioButton rbl_audit;
        protected global::System.Web.UI.WebControls.DropDownList ddl_audit;
        protected global::System.Web.UI.WebControls.Label lt_tip1;
        protected global::System.Web.UI.WebControls.RadioButton rbl_hr;
        protected global::System.Web.UI.WebControls.DropDownList ddl_hr;
        protected global::System.Web.UI.WebControls.Label lt_tip2;
        protected global::System.Web.UI.WebControls.Label lbl_hr_auto;
        protected global::System.Web.UI.WebControls.Literal lt_msg;
        protected global::System.Web.UI.WebControls.TextBox txt_msg;
        protected global::System.Web.UI.WebControls.Button btn_submit;
    }
}
