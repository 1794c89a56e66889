namespace Appform.Appform
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.Label lbl_leavenew;
        protected global::System.Web.UI.WebControls.Label lbl_leavelist;
        protected global::System.Web.UI.WebControls.Label lbl_overtimenew;
        protected global::System.Web.UI.WebControls.Label lbl_overtimelist;
        protected global::System.Web.UI.WebControls.PlaceHolder pl_cn;
        protected global::System.Web.UI.WebControls.PlaceHolder pl_en;
        protected global::EeekSoft.Web.PopupWin popupWin;
    }
}
