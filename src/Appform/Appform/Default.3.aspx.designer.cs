namespace Appform.Appform
{
    public partial class _Default
    {
        protected global::System.Web.UI.WebControls.Label lbl_leavenew;
        protected global::System.Web.UI.WebControls.Label lbl_leavelist;
        protected global::System.Web.UI.WebControls.Label lbl_overtimenew;
        protected global::System.Web.UI.WebControls.Label lbl_overtimelist;
        protected global::System.Web.UI.WebControls.PlaceHolder ph_tip;
        protected global::EeekSoft.Web.PopupWin popupWin;
    }
}
