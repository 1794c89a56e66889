namespace Appform
{
    public partial class appformedittype
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
