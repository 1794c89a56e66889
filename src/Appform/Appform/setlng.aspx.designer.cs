namespace Appform.Appform
{
    public partial class setlng
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
