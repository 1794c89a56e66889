// Stand-in for the third-party DayPilot calendar control (not served by any registry): it lists the events of
// its data source plainly, one line each with its times and text, in the colours the page sets for it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DayPilot.Web.Ui
{
    public class TagCollection
    {
        private readonly List<object> tags = new List<object>();

        public TagCollection(IEnumerable<object> values)
        {
            tags.AddRange(values);
        }

        public int Count
        {
            get { return tags.Count; }
        }

        public object this[int index]
        {
            get { return tags[index]; }
        }
    }

    public class DayPilotCalendar : DataBoundControl
    {
        private DataTable events;

        public DateTime StartDate { get; set; }
        public string DataStartField { get; set; }
        public string DataEndField { get; set; }
        public string DataTextField { get; set; }
        public string DataValueField { get; set; }

        /// <summary>
        /// Fields handed to BeforeEventRender as the event's Tag, joined by ','.
        /// </summary>
        public string DataTagFields { get; set; }

        public event Events.BeforeEventRenderEventHandler BeforeEventRender;

        public override void DataBind()
        {
            object source = DataSource;
            events = source is DataSet ? ((DataSet)source).Tables[0] : source as DataTable;
        }

        /// <summary>
        /// StartDate and DataValueField are never read. Every row of the table is listed in table
        /// order, while the real calendar shows only the days from StartDate, laid out in a time
        /// grid.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"" + ClientID + "\">");
            if (events != null)
            {
                foreach (DataRow row in events.Rows)
                {
                    List<object> tags = new List<object>();
                    foreach (string field in (DataTagFields ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        tags.Add(row[field.Trim()]);
                    }
                    Events.BeforeEventRenderEventArgs e = new Events.BeforeEventRenderEventArgs(new TagCollection(tags));
                    if (BeforeEventRender != null)
                    {
                        BeforeEventRender(this, e);
                    }
                    writer.Write("<div style=\"border:1px solid " + HttpUtility.HtmlAttributeEncode(e.BorderColor)
                        + ";border-left:5px solid " + HttpUtility.HtmlAttributeEncode(e.DurationBarColor)
                        + ";background-color:" + HttpUtility.HtmlAttributeEncode(e.BackgroundColor) + ";margin:2px\">");
                    writer.WriteEncodedText(Convert.ToDateTime(row[DataStartField]).ToString("yyyy-MM-dd HH:mm") + " - "
                        + Convert.ToDateTime(row[DataEndField]).ToString("yyyy-MM-dd HH:mm") + " " + row[DataTextField]);
                    writer.Write("</div>");
                }
            }
            writer.Write("</div>");
        }
    }
}

namespace DayPilot.Web.Ui.Events
{
    public delegate void BeforeEventRenderEventHandler(object sender, BeforeEventRenderEventArgs e);

    public class BeforeEventRenderEventArgs : EventArgs
    {
        public BeforeEventRenderEventArgs(TagCollection tag)
        {
            Tag = tag;
            DurationBarColor = "blue";
            BorderColor = "black";
            BackgroundColor = "white";
        }

        public TagCollection Tag { get; private set; }
        public string DurationBarColor { get; set; }
        public string BorderColor { get; set; }
        public string BackgroundColor { get; set; }
    }
}
