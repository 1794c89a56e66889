/*
 * Sends the grid on this page to the browser as an Excel download. The click handler turns off
 * paging, sets the response headers and the GB2312 encoding, renders the grid's HTML into a
 * string, writes that string out and ends the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Appform.Admin
{
    public partial class Overtimelist : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This empty override lets RenderControl render the GridView outside a server-side form.
        /// Without it, ASP.NET throws when the grid is rendered on its own.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {

        }
        protected void LinkButton1_Click(object sender, EventArgs e)
        {
            GridView1.AllowPaging = false;
         
            Response.Clear();
            Response.Buffer = true;
            Response.Charset = "GB2312";
            Response.AppendHeader("Content-Disposition", "attachment;filename=overtimelist.xls");
            Response.ContentEncoding = System.Text.Encoding.GetEncoding("GB2312");
            Response.ContentType = "application/ms-excel";

          
             this.EnableViewState = false;
             System.Globalization.CultureInfo myCItrad = new System.Globalization.CultureInfo("ZH-CN", true);  
            System.IO.StringWriter oStringWriter = new System.IO.StringWriter(myCItrad);
            System.Web.UI.HtmlTextWriter oHtmlTextWriter = new System.Web.UI.HtmlTextWriter(oStringWriter);


              GridView1.RenderControl(oHtmlTextWriter);
            

            Response.Write(oStringWriter.ToString());
            // Ending the response here stops the rest of the page's markup from being added to the
            // downloaded file.
            Response.End();
             

           
        }
    }
}
