/*
 * Edits the SMTP mail settings stored in app_data/email.xml, plus the send-mail switches in the
 * web config. Read fills the form by looking up each key name. Update writes back by fixed row
 * position, rows 0 to 7 of the first table, so the file's row order must match those indexes. Save
 * writes the XML first and then sets issendmail and isusenetsendmail=1. Test saves the form and
 * then sends through SendmailViaNet.
 */
namespace Helpdesk.Admin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Data;

    public class Config_Email : AdmBase
    {
        protected CheckBox cb_issendmail;
        protected TextBox txt_username;
        protected TextBox txt_pwd;
        protected TextBox txt_smtp;
        protected TextBox txt_mail;
        protected TextBox txt_friendlyname;
        protected TextBox txt_port;
        protected CheckBox cb_isssl;
        protected TextBox txt_organizer;
        protected TextBox txt_testemail;
        protected Button save;
        protected Button test;
        public string xmlpath = "~/app_data/email.xml";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.IsPostBack)
            {
                // The send-mail switch lives in the web config, not in the XML file.
                this.cb_issendmail.Checked = Helper.GetWebconfig("issendmail").ToString() == "1";
                this.Read();
            }
        }

        public void Read()
        {
            DataTable table = Helper.ReadConfigXml(this.xmlpath);
            this.txt_username.Text = Helper.ReadConfigValue(table, "username").ToString();
            this.txt_pwd.Text = Helper.ReadConfigValue(table, "password").ToString();
            this.txt_smtp.Text = Helper.ReadConfigValue(table, "smtp").ToString();
            this.txt_mail.Text = Helper.ReadConfigValue(table, "mail").ToString();
            this.txt_friendlyname.Text = Helper.ReadConfigValue(table, "friendlyname").ToString();
            this.txt_port.Text = Helper.ReadConfigValue(table, "port").ToString();
            // SSL is stored as the string "1" or "0"; any other stored value reads as unchecked.
            this.cb_isssl.Checked = Helper.ReadConfigValue(table, "isssl").ToString() == "1";
            this.txt_organizer.Text = Helper.ReadConfigValue(table, "organizer").ToString();
        }

        protected void save_Click(object sender, EventArgs e)
        {
            this.Update();
            Helper.UpdateWebconfig("issendmail", this.cb_issendmail.Checked ? "1" : "0");
            // Setting this flag to 1 is the opposite of the EWS settings page in this document,
            // which writes 0.
            Helper.UpdateWebconfig("isusenetsendmail", "1");
            Helper.Result(this, "操作成功");
        }

        protected void test_Click(object sender, EventArgs e)
        {
            // The form is saved before the test so the test mail uses the values currently on the
            // form.
            this.Update();
            Helper.SendmailViaNet(this.txt_testemail.Text, "预定测试邮件", "您收到此邮件说明邮件配置正确");
            Helper.Result(this, "系统已经发送邮件，请检测收件箱");
        }

        /// <summary>
        /// The whole file is loaded and rewritten, so rows beyond index 7 are saved back unchanged.
        /// </summary>
        protected void Update()
        {
            DataSet set = Helper.Readxml(this.xmlpath);
            set.Tables[0].Rows[0][1] = this.txt_username.Text;
            set.Tables[0].Rows[1][1] = this.txt_pwd.Text;
            set.Tables[0].Rows[2][1] = this.txt_smtp.Text;
            set.Tables[0].Rows[3][1] = this.txt_mail.Text;
            set.Tables[0].Rows[4][1] = this.txt_friendlyname.Text;
            set.Tables[0].Rows[5][1] = this.txt_port.Text;
            set.Tables[0].Rows[6][1] = this.cb_isssl.Checked ? "1" : "0";
            set.Tables[0].Rows[7][1] = this.txt_organizer.Text;
            set.WriteXml(base.Server.MapPath(this.xmlpath));
        }
    }
}
