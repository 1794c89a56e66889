namespace Appform.Appform
{
    public partial class Appform
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;
        protected global::System.Web.UI.WebControls.Literal lt_leavenew;
        protected global::System.Web.UI.WebControls.Literal lt_leavelist;
        protected global::System.Web.UI.WebControls.Literal lt_overtimenew;
        protected global::System.Web.UI.WebControls.Literal lt_overtimelist;
        protected global::System.Web.UI.WebControls.Literal lt_myapproval;
        protected global::System.Web.UI.WebControls.Literal lt_deptlist;
        protected global::System.Web.UI.WebControls.PlaceHolder pnl_shenhe;
        protected global::System.Web.UI.WebControls.Literal lt_search;
        protected global::System.Web.UI.WebControls.PlaceHolder pnl_hr;
        protected global::System.Web.UI.WebControls.PlaceHolder pl_report_cn;
        protected global::System.Web.UI.WebControls.PlaceHolder pl_report_en;
        protected global::System.Web.UI.WebControls.Label lbl_user;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
    }
}
