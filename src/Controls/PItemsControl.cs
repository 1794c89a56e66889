/*
 * The control rebuilds its form from the XML file on every request and writes the file back on
 * save. Box txt_i belongs to row i, so the save copies each box into the same row's value column
 * by position. The file must keep its row count between showing the form and saving it; a row
 * without its box makes the cast give null, and the save throws.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dotnetcms.Web.UserControls
{
    /// <summary>
    /// Edits the name/value items of ~/app_data/sendtolist.xml: the addresses always sent a copy.
    /// </summary>
    public class PItemsControl : CompositeControl
    {
        private const string XmlPath = "~/app_data/sendtolist.xml";

        protected override void CreateChildControls()
        {
            Controls.Clear();
            DataSet ds = Helper.Readxml(XmlPath);
            Controls.Add(new LiteralControl("<table>"));
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow row = ds.Tables[0].Rows[i];
                TextBox txt = new TextBox();
                txt.ID = "txt_" + i;
                txt.Width = Unit.Pixel(500);
                txt.Text = row["value"].ToString();
                // The first column is shown as an HTML-encoded label; only the value column can be
                // edited.
                Controls.Add(new LiteralControl("<tr><td>" + HttpUtility.HtmlEncode(row[0].ToString()) + "</td><td>"));
                Controls.Add(txt);
                Controls.Add(new LiteralControl("</td></tr>"));
            }
            Controls.Add(new LiteralControl("</table>"));
            Button save = new Button();
            save.ID = "btn_save";
            save.Text = "保存";
            save.Click += Save_Click;
            Controls.Add(save);
        }

        private void Save_Click(object sender, EventArgs e)
        {
            DataSet ds = Helper.Readxml(XmlPath);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                ds.Tables[0].Rows[i]["value"] = ((TextBox)FindControl("txt_" + i)).Text;
            }
            ds.WriteXml(HttpContext.Current.Server.MapPath(XmlPath));
            Helper.Result(Page, "保存成功");
        }
    }
}
