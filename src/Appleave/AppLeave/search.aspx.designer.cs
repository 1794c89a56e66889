namespace Appleave.AppLeave
{
    public partial class Search
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnl_leave;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnl_overtime;
        protected global::System.Web.UI.WebControls.TextBox txt_id;
        protected global::System.Web.UI.WebControls.TextBox username;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txt_startdate;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txt_enddate;
        protected global::System.Web.UI.WebControls.CheckBoxList cbl_status;
        protected global::System.Web.UI.WebControls.Button Button3;
        protected global::System.Web.UI.WebControls.Panel pnl_leavelist;
        protected global::System.Web.UI.WebControls.ListView lv_lists;
        protected global::System.Web.UI.WebControls.DataPager Pager;
        protected global::System.Web.UI.WebControls.Panel pnl_overtimelist;
        protected global::System.Web.UI.WebControls.ListView lv_overtime;
        protected global::System.Web.UI.WebControls.DataPager DataPager1;
    }
}
