/*
 * Edits the Exchange Web Services mail settings stored in app_data/email.xml, plus the issendmail
 * switch in the web config. Read fills the form by looking up each key name. update writes back by
 * fixed row position, rows 7 to 13 of the first table, so the file's row order must match those
 * indexes. Saving also sets isusenetsendmail to 0; the SMTP settings page in this document sets
 * the same flag to 1.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appform.Admin
{
    public class Config_Email_EWS : AdmBase
    {
        protected CheckBox cb_issendmail;
        protected TextBox txt_ews_username;
        protected TextBox txt_ews_password;
        protected TextBox txt_ews_domain;
        protected TextBox txt_ews_mail;
        protected TextBox txt_organizer;
        protected DropDownList ddl_ews_exchangeversion;
        protected TextBox txt_ews_exchangewebservice;
        protected Button Button1;
        protected TextBox txt_text;
        protected Button btn_test;

        public string xmlpath = "~/app_data/email.xml";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The send-mail switch is read from the web config, not from the XML file.
                this.cb_issendmail.Checked = Helper.GetWebconfig("issendmail").ToString() == "1";

                Read();
            }
        }

        public void Read() {
            DataTable dt = Helper.ReadConfigXml(xmlpath);

            txt_ews_username.Text = Helper.ReadConfigValue(dt, "ews_username").ToString();
            txt_ews_password.Text = Helper.ReadConfigValue(dt, "ews_password").ToString();
            txt_ews_domain.Text = Helper.ReadConfigValue(dt, "ews_domain").ToString();
            txt_ews_mail.Text = Helper.ReadConfigValue(dt, "ews_mail").ToString();
            txt_ews_exchangewebservice.Text = Helper.ReadConfigValue(dt, "ews_exchangewebservice").ToString();
            txt_organizer.Text = Helper.ReadConfigValue(dt, "organizer").ToString();
            // If the stored version is not among the dropdown items, FindByValue returns null. The
            // resulting exception is swallowed and the default selection stays.
            try {
                string ews_version = Helper.ReadConfigValue(dt, "ews_exchangeversion").ToString();
                ddl_ews_exchangeversion.Items.FindByValue(ews_version).Selected = true; 
            } catch { 
            
            }
        }

        public void update() {
            // The whole file is loaded and rewritten, so rows this method does not touch are saved
            // back as they were read.
            DataSet dt = Helper.Readxml(xmlpath);
            dt.Tables[0].Rows[7][1] = txt_organizer.Text;
            dt.Tables[0].Rows[8][1] = txt_ews_username.Text;
            dt.Tables[0].Rows[9][1] = txt_ews_password.Text;
            dt.Tables[0].Rows[10][1] = txt_ews_domain.Text;
            dt.Tables[0].Rows[11][1] = txt_ews_exchangewebservice.Text;
            dt.Tables[0].Rows[12][1] = ddl_ews_exchangeversion.SelectedItem.Value;
            dt.Tables[0].Rows[13][1] = txt_ews_mail.Text;
            dt.WriteXml(Server.MapPath(xmlpath));
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // The web config flags are written before the XML file.
            Helper.UpdateWebconfig("issendmail", this.cb_issendmail.Checked ? "1" : "0");
            Helper.UpdateWebconfig("isusenetsendmail", "0");
            update();
            Helper.Result(this,"保存成功");
        }
        protected void btn_test_Click(object sender, EventArgs e)
        {
            // Settings are saved before the test so the test mail uses what is on the form. The
            // web config switches are not changed by a test.
            update();
            // The test mail goes to the address typed in txt_text.
            Helper.SendmailViaEWS(txt_text.Text, "test email", "你能收到此封邮件说明邮件配置正确。");
            Helper.Result(this, "请检查邮箱");
        }
    }
}
