namespace Appform.Appform
{
    public partial class Pop2
    {
        protected global::Dotnetcms.Controls.xMover BhMover1;

        protected global::System.Web.UI.WebControls.TextBox txtAD;
    }
}
