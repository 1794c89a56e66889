/*
 * Edits the mail settings kept in app_data/email.xml together with the issendmail setting, and
 * sends a test message. The first load reads both into the form. Saving writes them back and reads
 * them again, and the test button mails the address in the mail box.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Book.Admin
{
    public partial class Emailconfig : System.Web.UI.Page
    {
        public string xmlpath = "~/app_data/email.xml";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The checkbox mirrors the issendmail setting, where 1 means ticked.
                if (Helper.GetWebconfig("issendmail").ToString()=="1")
                {
                    cb_issendmail.Checked=true;
                }
                else
                {
                    cb_issendmail.Checked=false;
                }
            
                Read();
            }
        }
        #region Method
        public void Read()
        {
            DataSet ds= Helper.Readxml(xmlpath);
            // Settings are read by row position, not by name. Rows 0 to 4 hold user name,
            // password, SMTP host, address and friendly name, so the XML must keep that order and
            // have at least five rows.
            txt_username.Text= ds.Tables[0].Rows[0]["value"].ToString();
            txt_pwd.Text = ds.Tables[0].Rows[1]["value"].ToString();
            txt_smtp.Text = ds.Tables[0].Rows[2]["value"].ToString();
            txt_mail.Text = ds.Tables[0].Rows[3]["value"].ToString();
            txt_friendlyname.Text = ds.Tables[0].Rows[4]["value"].ToString();

        }
        protected void Update()
        {
            DataSet ds = Helper.Readxml(xmlpath);

            // Writes to column index 1, which has to be the same value column that Read takes by
            // name.
            ds.Tables[0].Rows[0][1] = txt_username.Text;
            ds.Tables[0].Rows[1][1] = txt_pwd.Text;
            ds.Tables[0].Rows[2][1] = txt_smtp.Text;
            ds.Tables[0].Rows[3][1] = txt_mail.Text;
            ds.Tables[0].Rows[4][1] = txt_friendlyname.Text;
            // The whole DataSet is written back, so rows beyond the five edited here are kept.
            ds.WriteXml(Server.MapPath(xmlpath));
            // Stores the checkbox as 1 or 0, the value the leave view compares against before
            // mailing.
            Helper.UpdateWebconfig("issendmail", cb_issendmail.Checked ? "1" : "0");
        }
        #endregion

        protected void Button1_Click(object sender, EventArgs e)
        {
            Update();
            // Reading again after the update shows exactly what was saved.
            Read();
            Helper.Result(this, "操作成功");
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
           // Sends to the address currently in the box, which may not be the saved one.
           Helper.Sendmail(txt_mail.Text,"预定测试邮件","您收到此邮件说明邮件配置正确");
        }
    }
}
