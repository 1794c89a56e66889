namespace Appform.Admin
{
    public partial class AlwaysSendTo
    {
        protected global::Dotnetcms.Web.UserControls.PItemsControl PItemsControl1;
    }
}
