namespace Appform.Admin
{
    public partial class ruleconfig
    {
        protected global::System.Web.UI.WebControls.Panel pnl;
        protected global::System.Web.UI.WebControls.TextBox txt_rule;
        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
