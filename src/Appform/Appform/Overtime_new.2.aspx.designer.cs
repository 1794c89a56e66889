namespace Appform.Appform
{

    public partial class Overtime_new
    {
        protected global::System.Web.UI.WebControls.Label lbl_bannertitle;
        protected global::System.Web.UI.WebControls.Literal lt_userinfo;
        protected global::System.Web.UI.WebControls.TextBox txt_dept;
        protected global::System.Web.UI.WebControls.TextBox txt_loginname;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.WebControls.TextBox txt_displayname;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator cnnameRequiredFieldValidator;
        protected global::System.Web.UI.WebControls.TextBox txt_email;
        protected global::System.Web.UI.WebControls.TextBox txt_staffcode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfv_staffcode;
        protected global::System.Web.UI.WebControls.Literal lt_overtimeInfo;
        protected global::System.Web.UI.WebControls.Literal lt_from;
        protected global::System.Web.UI.WebControls.TextBox txt_startdate;
        protected global::System.Web.UI.WebControls.DropDownList ddl_starttime;
        protected global::System.Web.UI.WebControls.Literal lt_to;
        protected global::System.Web.UI.WebControls.TextBox txt_enddate;
        protected global::System.Web.UI.WebControls.DropDownList ddl_endtime;
        protected global::System.Web.UI.WebControls.Literal lt_total;
        protected global::System.Web.UI.WebControls.TextBox txt_hours;
        protected global::System.Web.UI.WebControls.Literal lt_unit;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Literal lt_type;
        protected global::System.Web.UI.WebControls.RadioButtonList rbl_type;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rf_type;
        protected global::System.Web.UI.WebControls.Literal lt_pay;
        protected global::System.Web.UI.WebControls.RadioButtonList rbl_pay;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rf_pay;
        protected global::System.Web.UI.WebControls.Literal lt_reason;
        protected global::System.Web.UI.WebControls.TextBox txt_reason;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.PlaceHolder pnl_batch_cn;
        protected global::System.Web.UI.WebControls.PlaceHolder pnl_batch_en;
    }
}
