/*
 * Lets an admin edit two text files kept under app_data, one per language. Both files are loaded
 * into text boxes on the first request and written back together on save.
 */
namespace Appform.Admin
{
    using System;
    using System.IO;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class Audit_Text : AdmBase
    {
        protected TextBox txt_cn;
        protected TextBox txt_en;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.IsPostBack)
            {
                this.txt_cn.Text = File.ReadAllText(base.Server.MapPath("~/app_data/audit_text_cn.txt"));
                this.txt_en.Text = File.ReadAllText(base.Server.MapPath("~/app_data/audit_text_en.txt"));
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Both files are fully rewritten as UTF-16 (Encoding.Unicode) on every save, even if
            // only one box changed.
            File.WriteAllText(base.Server.MapPath("~/app_data/audit_text_cn.txt"), this.txt_cn.Text, Encoding.Unicode);
            File.WriteAllText(base.Server.MapPath("~/app_data/audit_text_en.txt"), this.txt_en.Text, Encoding.Unicode);
            Helper.Result(this, "操作成功");
        }
    }
}
