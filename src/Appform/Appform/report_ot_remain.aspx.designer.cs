namespace Appform.Appform
{
    public partial class Rpt_OT_Remain
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.SqlDataSource sds;
    }
}
