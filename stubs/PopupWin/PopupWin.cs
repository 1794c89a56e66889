// Stand-in for the third-party EeekSoft PopupWin control (not served by any registry): it shows its title and
// message plainly in a box instead of a sliding pop-up window.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EeekSoft.Web
{
    public class PopupWin : WebControl
    {
        public PopupWin() : base(HtmlTextWriterTag.Div)
        {
        }

        public string Title
        {
            get { return (string)ViewState["Title"] ?? ""; }
            set { ViewState["Title"] = value; }
        }

        /// <summary>
        /// HTML shown under the title.
        /// </summary>
        public string Message
        {
            get { return (string)ViewState["Message"] ?? ""; }
            set { ViewState["Message"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<b>");
            writer.WriteEncodedText(Title);
            writer.Write("</b><div>");
            writer.Write(Message);
            writer.Write("</div>");
        }
    }
}
