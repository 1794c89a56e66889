namespace Appform.Appform
{
    public partial class Report_chart
    {
        protected global::System.Web.UI.WebControls.DropDownList ddl_dept;
        protected global::System.Web.UI.WebControls.DropDownList ddl_year;
        protected global::System.Web.UI.WebControls.Label lbl_month;
    }
}
