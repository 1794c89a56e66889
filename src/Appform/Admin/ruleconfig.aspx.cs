/*
 * Lets a user view and replace the text file app_data/rule.txt through one text box. The first
 * load reads the file into the box, and the button overwrites the file with the box's contents.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

namespace Appform.Admin
{
    public partial class ruleconfig : System.Web.UI.Page
    {
        public string rulepath = "~/app_data/rule.txt";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Read();
            }
        }
        public void Read()
        {
            // OpenOrCreate creates an empty file when none exists, so a first visit shows an empty
            // box instead of failing.
            FileStream fs = new FileStream(HttpContext.Current.Server.MapPath(rulepath), System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read);
            StreamReader rdr = new StreamReader(fs);
            txt_rule.Text = rdr.ReadToEnd();
            rdr.Dispose();


        }
        protected void Write()
        {
            // Passing false replaces the whole file rather than appending to it.
            StreamWriter sw = new StreamWriter(Server.MapPath(rulepath), false);
            sw.Write(txt_rule.Text);
            sw.Close();


        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            Write();
        }
    }
}
