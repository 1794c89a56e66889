/*
 * Handles an attachment upload from a page shown inside a parent window. The file's extension is
 * checked against a dot-separated list read from allow_ext.xml, and only accepted files are saved
 * through AppHelper.SaveFile. After saving, a startup script passes the query-string cid, a
 * timestamped div id, the saved path and a display name to the parent's AddAttach. The script then
 * closes the parent's layer dialogs.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.IO;
using System.DirectoryServices;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;


public class SimlpeUploadFile :System.Web.UI.Page
{
    protected HtmlForm form1;
    protected FileUpload f;
    protected Button Button1;
    protected TextBox TextBox1;

    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        string name = Path.GetFileName(f.PostedFile.FileName);
        string ext = Path.GetExtension(f.FileName).ToLower();
        // With a list such as ".jpg.png", splitting gives "", "jpg" and "png", so ".PNG"
        // lowercased to "png" is found. A file with no extension is stopped by the empty check
        // before Substring runs.
        string allow_ext = Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString();
        // The extension must be one of the list's, whole: ".jpg.jpeg.png..." split at its dots.
        if (ext == "" || Array.IndexOf(allow_ext.ToLower().Split('.'), ext.Substring(1)) < 0)
        {
            // On rejection the message names the refused extension, and nothing is saved.
            Helper.Result(Page, "禁止上传" + ext + "类型的文件");
            return;
        }
        else {
            string allfilepath = AppHelper.SaveFile(f);
            string attachname = TextBox1.Text;
           
            string func = "";
            // At 14:05:09 on 3 March 2025 this gives "250303140509", so divid is
            // "div_250303140509".
            string ctimestr = DateTime.Now.ToString("yyMMddHHmmss");
            string divid = "div_" + ctimestr;
            string cid = Request.QueryString["cid"];
            // Every value is JavaScript-string-encoded before it is placed in quotes. When
            // TextBox1 is empty, the original file name becomes the attachment's display name.
            func = "parent.AddAttach('" + HttpUtility.JavaScriptStringEncode(cid) + "','" + divid + "','" + HttpUtility.JavaScriptStringEncode(allfilepath) + "','" + HttpUtility.JavaScriptStringEncode(attachname == "" ? name : attachname) + "'); parent.layer.closeAll();";
            this.Page.RegisterStartupScript("uploads", "<script>" + func + "</script>");

        }
       
    }
}
