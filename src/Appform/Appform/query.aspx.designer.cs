namespace Appform.Appform
{
    public partial class Query
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.TextBox txt_username;
        protected global::System.Web.UI.WebControls.TextBox txt_staffcode;
        protected global::System.Web.UI.WebControls.Label lbl_year;
        protected global::System.Web.UI.WebControls.Label lbl_total;
        protected global::System.Web.UI.WebControls.Label lbl_used;
        protected global::System.Web.UI.WebControls.Label lbl_remain;
        protected global::System.Web.UI.WebControls.Label lbl_year2;
        protected global::System.Web.UI.WebControls.Label lbl_total2;
        protected global::System.Web.UI.WebControls.Label lbl_used2;
        protected global::System.Web.UI.WebControls.Label lbl_remain2;
        protected global::System.Web.UI.WebControls.Label lbl_year_3;
        protected global::System.Web.UI.WebControls.Label lbl_total_3;
        protected global::System.Web.UI.WebControls.Label lbl_used_3;
        protected global::System.Web.UI.WebControls.Label lbl_remain_3;
        protected global::System.Web.UI.WebControls.Label lbl_year3;
        protected global::System.Web.UI.WebControls.Label lbl_leave3;
        protected global::System.Web.UI.WebControls.Label lbl_overtime3;
        protected global::System.Web.UI.WebControls.Label lbl_year4;
        protected global::System.Web.UI.WebControls.Label lbl_leave4;
        protected global::System.Web.UI.WebControls.Label lbl_overtime4;
        protected global::System.Web.UI.WebControls.Label lbl_year_5;
        protected global::System.Web.UI.WebControls.Label lbl_leave_5;
        protected global::System.Web.UI.WebControls.Label lbl_overtime_5;
    }
}
