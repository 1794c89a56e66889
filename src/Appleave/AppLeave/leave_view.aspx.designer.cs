namespace Appleave.AppLeave
{
    public partial class AppLeaveView
    {
        protected global::System.Web.UI.WebControls.HiddenField hf_hrname;
        protected global::System.Web.UI.WebControls.Label lblactivename;
        protected global::System.Web.UI.WebControls.Label lbl_id;
        protected global::System.Web.UI.WebControls.TextBox txt_deptname;
        protected global::System.Web.UI.WebControls.TextBox txt_loginname;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
        protected global::System.Web.UI.WebControls.TextBox txt_displayname;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator cnnameRequiredFieldValidator;
        protected global::System.Web.UI.WebControls.TextBox txt_email;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.WebControls.TextBox txt_staffcode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator telRequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.TextBox txt_appusername;
        protected global::System.Web.UI.WebControls.Label lbl_fromdate;
        protected global::System.Web.UI.WebControls.Label lbl_todate;
        protected global::System.Web.UI.WebControls.Label lbl_totalhour;
        protected global::System.Web.UI.WebControls.Label lbl_apptext;
        protected global::System.Web.UI.WebControls.Label lbl_other;
        protected global::System.Web.UI.WebControls.Label lbl_reason;
        protected global::System.Web.UI.WebControls.Repeater rpt_log;
        protected global::System.Web.UI.WebControls.DropDownList ddl_to;
        protected global::System.Web.UI.WebControls.TextBox txt_msg;
        protected global::System.Web.UI.WebControls.Button btn_msg;
    }
}
