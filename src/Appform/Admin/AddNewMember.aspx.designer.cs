namespace Appform.Admin
{
    public partial class AddNewMember
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
        protected global::System.Web.UI.WebControls.DetailsView DetailsView1;
    }
}
