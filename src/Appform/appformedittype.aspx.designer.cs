namespace Appform
{
    public partial class a
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
