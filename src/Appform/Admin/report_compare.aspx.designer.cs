namespace Appform.Admin
{
    public partial class Report_Compare
    {
        protected global::System.Web.UI.WebControls.TextBox txt_start;
        protected global::System.Web.UI.WebControls.TextBox txt_end;
        protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonList1;
        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart1;
    }
}
