/*
 * Shows the running assembly's version and the site's physical root path. It also edits the
 * company name and the two batch-request flags, all stored in the web config.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace Vote.Admin
{
    public class Default : AdmBase
    {
        protected Label lb_path;
        protected Label lt_copyright;
        protected TextBox txt_companyname;
        protected CheckBox cb_allow_batch_leave;
        protected CheckBox cb_allow_batch_overtime;
        protected Button btn_companyname;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // This label shows the version of the executing assembly.
                this.lt_copyright.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                this.lb_path.Text = Request.MapPath("~/");
                this.txt_companyname.Text = Helper.GetWebconfig("companyname");
                // Each flag reads as checked only when the stored value is exactly "1".
                this.cb_allow_batch_leave.Checked = Helper.GetWebconfig("allow_batch_leave").ToString() == "1";
                this.cb_allow_batch_overtime.Checked = Helper.GetWebconfig("allow_batch_overtime").ToString() == "1";
            }
        }

        protected void btn_companyname_Click(object sender, EventArgs e)
        {
            // All three settings are written on every click, and the flags are saved as "1" or
            // "0".
            Helper.UpdateWebconfig("allow_batch_leave", this.cb_allow_batch_leave.Checked ? "1" : "0");
            Helper.UpdateWebconfig("allow_batch_overtime", this.cb_allow_batch_overtime.Checked ? "1" : "0");
            Helper.UpdateWebconfig("companyname", this.txt_companyname.Text);
            Helper.Result(this, "操作成功");
        }
    }
}
