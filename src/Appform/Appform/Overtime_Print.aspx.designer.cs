namespace Appform.Appform
{
    public partial class Overtime_Print
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbl_print1;
        protected global::System.Web.UI.WebControls.Label ltl_id1;
        protected global::System.Web.UI.WebControls.Label truename;
        protected global::System.Web.UI.WebControls.Label lbl_name1;
        protected global::System.Web.UI.WebControls.Label lbl_day1;
        protected global::System.Web.UI.WebControls.Label lbl_reason1;
        protected global::System.Web.UI.WebControls.Label lbl_from1;
        protected global::System.Web.UI.WebControls.Label lbl_to1;
        protected global::System.Web.UI.WebControls.Label lbl_overtimetype1;
        protected global::System.Web.UI.WebControls.Label lbl_paytype1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Label lbl_print2;
        protected global::System.Web.UI.WebControls.Label ltl_id2;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.Label lbl_name2;
        protected global::System.Web.UI.WebControls.Label lbl_day2;
        protected global::System.Web.UI.WebControls.Label lbl_reason2;
        protected global::System.Web.UI.WebControls.Label lbl_from2;
        protected global::System.Web.UI.WebControls.Label lbl_to2;
        protected global::System.Web.UI.WebControls.Label lbl_overtimetype2;
        protected global::System.Web.UI.WebControls.Label lbl_paytype2;
        protected global::System.Web.UI.WebControls.Label Label11;
        protected global::System.Web.UI.WebControls.Label Label12;
        protected global::System.Web.UI.WebControls.Label Label13;
        protected global::System.Web.UI.WebControls.Label lbl_print3;
        protected global::System.Web.UI.WebControls.Label ltl_id3;
        protected global::System.Web.UI.WebControls.Label Label15;
        protected global::System.Web.UI.WebControls.Label lbl_name3;
        protected global::System.Web.UI.WebControls.Label lbl_day3;
        protected global::System.Web.UI.WebControls.Label lbl_reason3;
        protected global::System.Web.UI.WebControls.Label lbl_from3;
        protected global::System.Web.UI.WebControls.Label lbl_to3;
        protected global::System.Web.UI.WebControls.Label lbl_overtimetype3;
        protected global::System.Web.UI.WebControls.Label lbl_paytype3;
        protected global::System.Web.UI.WebControls.Label Label21;
        protected global::System.Web.UI.WebControls.Label Label22;
        protected global::System.Web.UI.WebControls.Label Label23;
    }
}
