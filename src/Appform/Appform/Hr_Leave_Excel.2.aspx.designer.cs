namespace Appform.Appform
{
    public partial class Hr_Leave_Excel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox txt_start;

        protected global::System.Web.UI.WebControls.TextBox txt_end;

        protected global::System.Web.UI.WebControls.Button Button1;

        protected global::System.Web.UI.WebControls.Button Button2;
    }
}
