namespace Appform.M
{
    public partial class Leave_New
    {
        protected global::System.Web.UI.WebControls.Literal lt_dept;
        protected global::System.Web.UI.WebControls.Literal lt_loginname;
        protected global::System.Web.UI.WebControls.Literal lt_displayname;
        protected global::System.Web.UI.WebControls.Literal lt_email;
        protected global::System.Web.UI.WebControls.Literal lt_staffcode;
        protected global::System.Web.UI.WebControls.Label lt_remain;
        protected global::System.Web.UI.WebControls.Label lt_workingdayoff;
        protected global::System.Web.UI.WebControls.DropDownList ddl_type;
        protected global::System.Web.UI.WebControls.TextBox txt_reason;
        protected global::System.Web.UI.WebControls.Literal lt_submits;
    }
}
