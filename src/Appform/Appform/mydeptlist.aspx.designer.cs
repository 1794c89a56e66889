namespace Appform.Appform
{
    public partial class MydeptList
    {
        protected global::System.Web.UI.WebControls.TextBox txt_day;
        protected global::System.Web.UI.WebControls.Button txt_search;
        protected global::System.Web.UI.WebControls.RadioButtonList rbl_types;
        protected global::DayPilot.Web.Ui.DayPilotCalendar dpc;
    }
}
