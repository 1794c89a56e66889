/*
 * Signs a user in, either against the directory through ADHelper or against local credentials
 * through UsersHelper, as Helper.IsUseAd decides. Both paths end by redirecting through forms
 * authentication, with the numeric local user id as the ticket name.
 */
namespace Appform.Appform
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using DNTScripts;

    public class Login : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox txt_username;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected TextBox txt_pwd;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            // Drops the existing session first so nothing from a previous user carries into the
            // new login.
            Session.Abandon();

            if (Helper.IsUseAd)
            {
                LoginAd();
            }
            else
            {
                LoginForm();
            }
        }

        public void LoginAd()
        {
            // The directory check only validates the password; the local id is fetched afterwards
            // by UsersHelper.LoginAd.
            bool isok = ADHelper.LoginByAccount(txt_username.Text, txt_pwd.Text);

            if (isok == false)
            {
                Helper.Result(this, "登录失败");
                return;
            }

            int loginid = UsersHelper.LoginAd(txt_username.Text);
            // The second argument asks for a persistent authentication cookie.
            Response.Redirect(FormsAuthentication.GetRedirectUrl(loginid.ToString(), true));

        }

        public void LoginForm()
        {
            int loginid = UsersHelper.Login(txt_username.Text, txt_pwd.Text);

            // Any id of zero or below counts as a failed login.
            if (loginid > 0)
            {
                Response.Redirect(FormsAuthentication.GetRedirectUrl(loginid.ToString(), true));
            }
            else
            {
                Helper.Result(this, "用户名或者密码错误");
            }
        }
    }
}
