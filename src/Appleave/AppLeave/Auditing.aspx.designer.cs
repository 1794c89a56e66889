namespace Appleave.AppLeave
{
    public partial class Auditing
    {
        protected global::System.Web.UI.WebControls.Panel pnl_leave;
        protected global::System.Web.UI.WebControls.Panel pnl_overtime;
        protected global::System.Web.UI.WebControls.Label lbl_type;
        protected global::System.Web.UI.WebControls.HiddenField hf_logid;
        protected global::System.Web.UI.WebControls.HiddenField hf_appuid;
        protected global::System.Web.UI.WebControls.HiddenField hf_appemail;
        protected global::System.Web.UI.WebControls.HiddenField hf_appusername;
        protected global::System.Web.UI.WebControls.Label lbl_username;
        protected global::System.Web.UI.WebControls.Label lbl_fromdate;
        protected global::System.Web.UI.WebControls.Label lbl_todate;
        protected global::System.Web.UI.WebControls.Label lbl_createdate;
        protected global::System.Web.UI.WebControls.Label lbl_email;
        protected global::System.Web.UI.WebControls.Label lbl_dept;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_apptext;
        protected global::System.Web.UI.WebControls.Label lbl_apptext;
        protected global::System.Web.UI.WebControls.Label lbl_reason;
        protected global::System.Web.UI.WebControls.TextBox txt_auidtnote;
        protected global::System.Web.UI.WebControls.TextBox txt_auditname;
        protected global::System.Web.UI.WebControls.Button pass;
        protected global::System.Web.UI.WebControls.Button deny;
        protected global::System.Web.UI.WebControls.Button passandfinish;
    }
}
