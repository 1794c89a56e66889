/*
 * Edits the raw text of app_data/qywx_config.xml in one text box and toggles the is_qywx_notice
 * web config flag. It can also send a test notice through WxHelper to a given user.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.IO;



namespace helpdesk.admin
{
    public class Qywx_Setting : System.Web.UI.Page
    {
        protected CheckBox cb_wx_notice;
        protected TextBox txt_wx_config;
        protected Button btn_save;
        protected TextBox txt_toUser;
        protected Button btn_test;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The file is read as UTF-8 only on the first request, so edits survive postbacks.
                string xmldata = System.IO.File.ReadAllText(Server.MapPath("~/app_data/qywx_config.xml"), Encoding.UTF8);
                this.txt_wx_config.Text = xmldata;
                this.cb_wx_notice.Checked = Helper.GetWebconfig("is_qywx_notice").ToString() == "1";
            }
        }

        protected void btn_save_Click(object sender, EventArgs e)
        {
            string xmldata = this.txt_wx_config.Text;
            // The text is written back verbatim as UTF-8, with no check that it is well-formed
            // XML.
            System.IO.File.WriteAllText(Server.MapPath("~/app_data/qywx_config.xml"), xmldata, Encoding.UTF8);
            Helper.Result(this, "操作成功");
        }

        protected void cb_wx_notice_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is written as soon as this event fires, independently of btn_save, which
            // saves only the XML file.
            Helper.UpdateWebconfig("is_qywx_notice", this.cb_wx_notice.Checked ? "1" : "0");
        }

        protected void btn_test_Click(object sender, EventArgs e)
        {
            // The notice goes to the user typed in txt_toUser, using whatever configuration the
            // helper reads.
            WxHelper.SendNotice(this.txt_toUser.Text, "这里是测试，详见 http://www.vendor.example");
            Helper.Result(this, "请查看企业微信里通知");
            
        }
    }
}
