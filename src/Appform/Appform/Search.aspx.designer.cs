namespace Appform.Appform
{
    public partial class Search
    {
        protected global::System.Web.UI.WebControls.Panel pnl_leave;

        protected global::System.Web.UI.WebControls.Panel pnl_overtime;

        protected global::System.Web.UI.WebControls.RadioButtonList rbl_type;

        protected global::System.Web.UI.WebControls.RadioButtonList rbl_status;

        protected global::System.Web.UI.WebControls.RadioButtonList rbl_status2;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_type;

        protected global::System.Web.UI.WebControls.CheckBoxList rb_leavetype;

        protected global::System.Web.UI.WebControls.RadioButtonList rbl_timetype;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txt_startdate;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txt_enddate;

        protected global::System.Web.UI.WebControls.DropDownList ddl_dept;

        protected global::System.Web.UI.WebControls.TextBox txt_key;

        protected global::System.Web.UI.WebControls.Button Button3;

        protected global::System.Web.UI.WebControls.LinkButton ept;

        protected global::System.Web.UI.WebControls.Button btn_prev;

        protected global::System.Web.UI.WebControls.Button btn_today;

        protected global::System.Web.UI.WebControls.Button btn_next;

        protected global::System.Web.UI.WebControls.ListView lv_lists;

        protected global::System.Web.UI.WebControls.DataPager DataPager1;

        protected global::System.Web.UI.WebControls.HiddenField hf_ids;
    }
}
