namespace Book.Admin
{
    public partial class Emailconfig
    {
        protected global::System.Web.UI.WebControls.CheckBox cb_issendmail;
        protected global::System.Web.UI.WebControls.TextBox txt_username;
        protected global::System.Web.UI.WebControls.TextBox txt_pwd;
        protected global::System.Web.UI.WebControls.TextBox txt_smtp;
        protected global::System.Web.UI.WebControls.TextBox txt_mail;
        protected global::System.Web.UI.WebControls.TextBox txt_friendlyname;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Button Button2;
    }
}
