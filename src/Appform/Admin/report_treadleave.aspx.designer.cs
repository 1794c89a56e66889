namespace Appform.Admin
{
    public partial class Report_TreadLeave
    {
        protected global::System.Web.UI.WebControls.TextBox txt_start;
        protected global::System.Web.UI.WebControls.TextBox txt_end;
        protected global::System.Web.UI.WebControls.RadioButtonList rbl_charttype;
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart1;
    }
}
