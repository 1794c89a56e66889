namespace Appform.Admin
{
    public partial class WorkCalendar_Edit2
    {
        protected global::System.Web.UI.WebControls.TextBox txt_calname;

        protected global::System.Web.UI.WebControls.DropDownList ddl_from1;

        protected global::System.Web.UI.WebControls.DropDownList ddl_to1;

        protected global::System.Web.UI.WebControls.DropDownList ddl_from2;

        protected global::System.Web.UI.WebControls.DropDownList ddl_to2;

        protected global::System.Web.UI.WebControls.Button btnSave;

        protected global::System.Web.UI.WebControls.DropDownList ddl_year;

        protected global::System.Web.UI.WebControls.DropDownList ddl_month;

        protected global::System.Web.UI.WebControls.Label lbl_calendar;
    }
}
