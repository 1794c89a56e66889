/*
 * DataBind fills both lists from their data sources, and both lists are kept in view state. On
 * every submit, a registered script copies the right list's options into a hidden field named by
 * the control's UniqueID, and LoadPostData rebuilds RightItems from that field. The select
 * elements have no name, so moves made in the browser reach the server only through that field.
 * The left list is never posted and comes back only from view state.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dotnetcms.Controls
{
    /// <summary>
    /// Two lists side by side; the buttons move the selected items from one to the other in the browser, and
    /// the right list's items come back on postback.
    /// </summary>
    public class xMover : WebControl, INamingContainer, IPostBackDataHandler
    {
        private readonly ListItemCollection leftItems = new ListItemCollection();
        private readonly ListItemCollection rightItems = new ListItemCollection();

        public xMover() : base(HtmlTextWriterTag.Div)
        {
        }

        public object LeftListDataSource { get; set; }

        public object RightListDataSource { get; set; }

        public ListItemCollection LeftItems
        {
            get { return leftItems; }
        }

        public ListItemCollection RightItems
        {
            get { return rightItems; }
        }

        public override void DataBind()
        {
            base.DataBind();
            Fill(leftItems, LeftListDataSource);
            Fill(rightItems, RightListDataSource);
        }

        private static void Fill(ListItemCollection items, object source)
        {
            // A null source leaves the list as it was instead of clearing it.
            if (source == null)
            {
                return;
            }
            items.Clear();
            foreach (object o in (IEnumerable)source)
            {
                // Null items and items with empty text are skipped; each item's string serves as
                // both text and value.
                if (o != null && o.ToString() != "")
                {
                    items.Add(new ListItem(o.ToString(), o.ToString()));
                }
            }
        }

        protected override void LoadViewState(object savedState)
        {
            // The state is the three-part array SaveViewState builds: base, then left, then right;
            // both methods must keep that order.
            object[] state = (object[])savedState;
            base.LoadViewState(state[0]);
            ((IStateManager)leftItems).LoadViewState(state[1]);
            ((IStateManager)rightItems).LoadViewState(state[2]);
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), ((IStateManager)leftItems).SaveViewState(), ((IStateManager)rightItems).SaveViewState() };
        }

        protected override void TrackViewState()
        {
            // Tracking the collections lets items added after tracking starts be saved in view
            // state.
            base.TrackViewState();
            ((IStateManager)leftItems).TrackViewState();
            ((IStateManager)rightItems).TrackViewState();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // This makes the page call LoadPostData for this control on every postback.
            Page.RegisterRequiresPostBack(this);
            // The block is keyed by type, so it is emitted once however many movers a page has.
            // xMoverMove walks backwards so that removing an option does not shift those still to
            // visit. xMoverKeep URI-encodes text and value, so '&' and '=' inside them cannot be
            // read as separators.
            Page.ClientScript.RegisterClientScriptBlock(typeof(xMover), "xmover",
                "function xMoverMove(f,t){var a=document.getElementById(f),b=document.getElementById(t);"
                + "for(var i=a.options.length-1;i>=0;i--){if(a.options[i].selected){var o=a.options[i];a.remove(i);b.add(new Option(o.text,o.value));}}}"
                + "function xMoverKeep(id){var b=document.getElementById(id+'_rightlstbox'),v=[];"
                + "for(var i=0;i<b.options.length;i++){v.push(encodeURIComponent(b.options[i].text)+'='+encodeURIComponent(b.options[i].value));}"
                + "document.getElementById(id+'_right').value=v.join('&');return true;}"
                + "function AddListItem(l,t,v){for(var i=0;i<l.options.length;i++){if(l.options[i].value==v){return;}}l.add(new Option(t,v));}", true);
            Page.ClientScript.RegisterOnSubmitStatement(typeof(xMover), ClientID, "xMoverKeep('" + ClientID + "');");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderList(writer, ClientID + "_leftlstbox", leftItems);
            writer.Write("<input type=\"button\" value=\"&gt;&gt;\" onclick=\"xMoverMove('" + ClientID + "_leftlstbox','" + ClientID + "_rightlstbox')\" />");
            writer.Write("<input type=\"button\" value=\"&lt;&lt;\" onclick=\"xMoverMove('" + ClientID + "_rightlstbox','" + ClientID + "_leftlstbox')\" />");
            RenderList(writer, ClientID + "_rightlstbox", rightItems);
            // Only this hidden input carries a name, the UniqueID, which is the key LoadPostData
            // reads.
            writer.Write("<input type=\"hidden\" id=\"" + ClientID + "_right\" name=\"" + UniqueID + "\" />");
        }

        private static void RenderList(HtmlTextWriter writer, string id, ListItemCollection items)
        {
            writer.Write("<select multiple=\"multiple\" size=\"12\" style=\"width:200px\" id=\"" + id + "\">");
            foreach (ListItem item in items)
            {
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\">" + HttpUtility.HtmlEncode(item.Text) + "</option>");
            }
            writer.Write("</select>");
        }

        /// <summary>
        /// The right list as the browser left it: text=value pairs joined by '&amp;'.
        /// </summary>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // No field means the list keeps its view-state items; an empty field clears it.
            string posted = postCollection[postDataKey];
            if (posted == null)
            {
                return false;
            }
            rightItems.Clear();
            foreach (string pair in posted.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=');
                // "A%20B=1" gives text "A B" and value "1"; a pair without '=' uses its text as
                // the value.
                rightItems.Add(new ListItem(HttpUtility.UrlDecode(kv[0]), HttpUtility.UrlDecode(kv.Length > 1 ? kv[1] : kv[0])));
            }
            // Always false, so RaisePostDataChangedEvent is never called.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
