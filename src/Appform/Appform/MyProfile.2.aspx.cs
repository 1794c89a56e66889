using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using DNHelper;
using Appform;

namespace Appform.Appform
{
    public class MyProfile : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected TextBox username;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected TextBox password;
        protected TextBox mobile;
        protected TextBox email;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox department;
        protected TextBox txt_displayname;
        protected TextBox tel;
        protected TextBox fax;
        protected TextBox office;
        protected TextBox txt_title;
        protected TextBox txt_staffcode;
        protected TextBox image_small;
        protected TextBox image_big;
        protected DropDownList ddl_sex;
        protected TextBox txt_intro;
        protected Button submit;
        protected CheckBox cb_ismgr;
        protected CheckBox cb_issec;
        protected CheckBox cb_isstaff;

        public string avtor = "";
        public bool isen = false;

        protected void Page_Load(object sender, EventArgs e)
        {

            isen = LngHelper.IsEn;


            if ( UserHelper.GetUserId  <= 0)
            {
                Response.Redirect("login.aspx");
            }

            if (!this.Page.IsPostBack)
            {
                DataTable dt = UsersHelper.GetUserInfoById(UserHelper.GetUserId);
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    username.Text = row["username"].ToString();
                    email.Text = row["email"].ToString();
                    department.Text = row["department"].ToString();
                    txt_displayname.Text = row["displayname"].ToString();
                    tel.Text = row["tel"].ToString();
                    fax.Text = row["fax"].ToString();
                    office.Text = row["office"].ToString();
                    txt_title.Text = row["title"].ToString();
                    txt_staffcode.Text = row["staffcode"].ToString();
                    avtor = image_small.Text = row["avtor"].ToString();
                    txt_intro.Text = row["intro"].ToString();
                    mobile.Text = row["mobile"].ToString();
                    cb_issec.Checked = row["issec"].ToString() == "1";
                    cb_ismgr.Checked = row["ismgr"].ToString() == "1";
                    cb_isstaff.Checked = row["isstaff"].ToString() == "1";
                    try
                    {
                        ddl_sex.Items.FindByValue(row["sex"].ToString()).Selected = true;
                    }
                    catch { }
                }
            }
        }

        protected void submit_Click(object sender, EventArgs e)
        {
            string isstaff = "1";
            string ismgr = "0";
            string issec = "0";

            isstaff = cb_isstaff.Checked  ? "1":"0";
            ismgr = cb_ismgr.Checked ? "1" : "0";
            issec = cb_issec.Checked ? "1" : "0";

            if (Helper.IsUseAd)
            {
                UsersHelper.UpdateUser(UserHelper.GetUserId, username.Text, password.Text, email.Text, department.Text, txt_displayname.Text,
                        tel.Text, fax.Text, office.Text, txt_title.Text, txt_staffcode.Text, image_small.Text, ddl_sex.SelectedItem.Value, txt_intro.Text, mobile.Text, "");
                Helper.Result(this, "本地更新成功,但是在集成域AD模式下，windows server会在下次登录时，再次覆盖本次更新，请联系管理员在服务器上更新。");
            }
            else
            {
                UsersHelper.UpdateUser(UserHelper.GetUserId, username.Text, password.Text, email.Text, department.Text, txt_displayname.Text,
                        tel.Text, fax.Text, office.Text, txt_title.Text, txt_staffcode.Text, image_small.Text, ddl_sex.SelectedItem.Value, txt_intro.Text, mobile.Text, "");
                Helper.Result(this, "更新成功", "myprofile.aspx");
                Helper.Result(this, "更新成功", "myprofile.aspx");
            }
        }
    }
}
