namespace Appform.Appform
{
    public partial class Workflow
    {
        protected global::System.Web.UI.WebControls.CheckBox cb_hr_auto_audit;

        protected global::System.Web.UI.WebControls.Repeater rpt_roles;

        protected global::System.Web.UI.WebControls.TextBox txt_low;

        protected global::System.Web.UI.WebControls.TextBox txt_high;

        protected global::System.Web.UI.WebControls.TextBox txt_workflow;

        protected global::System.Web.UI.WebControls.TextBox txt_description;

        protected global::System.Web.UI.WebControls.RadioButtonList rbl_types;

        protected global::System.Web.UI.WebControls.CheckBox cb_isforce;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.LinkButton btn_del;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    }
}
