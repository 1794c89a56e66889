namespace Appform.Appform
{
    public partial class report_ot_remain
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.SqlDataSource sds;
    }
}
