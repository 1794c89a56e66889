namespace Appform.Appform
{
    public partial class Report_table_overtime
    {
        protected global::System.Web.UI.WebControls.DropDownList ddl_dept;

        protected global::System.Web.UI.WebControls.TextBox txt_displayname;

        protected global::System.Web.UI.WebControls.TextBox txt_start;

        protected global::System.Web.UI.WebControls.TextBox txt_end;

        protected global::System.Web.UI.WebControls.Button btn_search;

        protected global::System.Web.UI.WebControls.Button btn_export;

        protected global::System.Web.UI.WebControls.CheckBox cb_removetx;

        protected global::System.Web.UI.WebControls.GridView gv_leave_type;
    }
}
