namespace Appform.Appform
{
    public partial class Leave_New
    {
        protected global::System.Web.UI.WebControls.Label lbl_bannertitle;
        protected global::System.Web.UI.WebControls.TextBox txt_dept;
        protected global::System.Web.UI.WebControls.TextBox txt_loginname;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.WebControls.TextBox txt_displayname;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator cnnameRequiredFieldValidator;
        protected global::System.Web.UI.WebControls.TextBox txt_email;
        protected global::System.Web.UI.WebControls.TextBox txt_staffcode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_staffcode;
        protected global::System.Web.UI.WebControls.TextBox txt_startdate;
        protected global::System.Web.UI.WebControls.DropDownList ddl_starttime;
        protected global::System.Web.UI.WebControls.TextBox txt_enddate;
        protected global::System.Web.UI.WebControls.DropDownList ddl_endtime;
        protected global::System.Web.UI.WebControls.TextBox txt_hours;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.RadioButtonList rbl_leavetypes;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected global::System.Web.UI.WebControls.Literal lt_attach;
        protected global::System.Web.UI.WebControls.Literal lt_upload;
        protected global::System.Web.UI.WebControls.Literal lt_reason;
        protected global::System.Web.UI.WebControls.TextBox txt_reason;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.PlaceHolder pnl_batch_cn;
    }
}
