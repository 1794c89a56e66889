namespace Appform.Appform
{

    public partial class MyOvertime
    {
        protected global::System.Web.UI.WebControls.Label lbl_bannertitle;
        protected global::System.Web.UI.WebControls.CheckBox cb_hidecancel;
        protected global::System.Web.UI.WebControls.ListView lv_lists;
        protected global::System.Web.UI.WebControls.DataPager DataPager1;
    }
}
