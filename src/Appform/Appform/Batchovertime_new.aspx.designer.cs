namespace Appform.Appform
{

    public partial class Batchovertime_new
    {
        protected global::System.Web.UI.WebControls.HiddenField hf_guid;
        protected global::System.Web.UI.WebControls.HiddenField hf_appstaffcode;
        protected global::System.Web.UI.WebControls.HiddenField hf_appuid;
        protected global::System.Web.UI.WebControls.FileUpload fudExcel;
        protected global::System.Web.UI.WebControls.DropDownList rbl_audit;
        protected global::System.Web.UI.WebControls.Button Button3;
        protected global::System.Web.UI.WebControls.Label txt_uname;
        protected global::System.Web.UI.WebControls.Label txt_email;
        protected global::System.Web.UI.WebControls.GridView gv_overtimelist;
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::System.Web.UI.WebControls.HiddenField hf_list;
    }
}
