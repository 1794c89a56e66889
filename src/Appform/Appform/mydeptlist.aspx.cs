/*
 * Shows the leave and overtime entries of the current user's department, from a chosen day onward,
 * on a DayPilot calendar. Bind builds one batch. It first looks up the user's department into a
 * SQL variable, then appends the select chosen by the radio list: leave, overtime or both, each
 * row tagged with a type letter. The calendar is bound only when rows come back, and the render
 * hook colours each event by that letter. The search button, the radio change and the two checkbox
 * handlers all just rebind.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DayPilot.Web.Ui;
using DayPilot.Web.Ui.Events;

namespace Appform.Appform
{
    public partial class MydeptList : System.Web.UI.Page
    {
        /// <summary>
        /// Set from UserHelper on every request, postbacks included. Load runs before any event
        /// handler, so Bind always sees the signed-in user's id.
        /// </summary>
        public int uid = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            uid = UserHelper.GetUserId;
            if (!this.Page.IsPostBack)
            {
                // First load filters from today, in yyyy-MM-dd form, which Bind later parses back
                // into the calendar's start date.
                txt_day.Text = DateTime.Today.ToString("yyyy-MM-dd");
                Bind();
            }
        }
        #region Method
        public void Bind()
        {
           
            // The declare and select share the batch with the query appended below, so @dept is in
            // scope there. If no user matches, @dept stays null and department=@dept matches no
            // row.
            string cmdText = @"
  
        declare @dept nvarchar(500)
        select @dept=department from users_users where uid=" + uid + @"
";
            // The radio value picks the source: 1 is leave only, 0 is overtime only and 2 is both.
            // All three exclude process values 2 and 4, the values on which the leave view stops
            // submission.
            if (rbl_types.SelectedItem.Value == "1")
            {
                // The constant types column marks each row as 'l' or 'o', the letters the render
                // handler compares against.
                cmdText += " select id,fromdate,todate,username+' '+department+' '+reason  as event ,department,'l' as types    from appform_leavelists where department=@dept and process<>2 and process<>4  and fromdate>='" + txt_day.Text.Replace("'", "''") + "'";
            }
            if (rbl_types.SelectedItem.Value == "0")
            {
                cmdText += " select id,fromdate,todate,username+' '+department+' '+reason  as event,department,'o' as types    from appform_overtimelist where department=@dept and process<>2 and process<>4 and fromdate>='" + txt_day.Text.Replace("'", "''") + "'";
            }
            if (rbl_types.SelectedItem.Value == "2")
            {
                cmdText += " select id,fromdate,todate,username+' '+department+' '+reason as event,department,'l' as types    from v_leavelists where department=@dept and process<>2 and process<>4 and fromdate>='" + txt_day.Text.Replace("'", "''") + "'";
                // Union all needs matching column counts and order. Here reason alone fills the
                // event column, so overtime rows show only the reason, unlike the leave half.
                cmdText += " union all  select id,fromdate,todate,reason,department,'o' as types    from v_overtimelist where department=@dept and process<>2 and process<>4  and fromdate>='" + txt_day.Text.Replace("'", "''") + "'";
            }


            DataSet ds = DBHelper.Instance.ExeDataSet(cmdText);
            // The @dept assignment returns no result set, so Tables[0] is the appended select.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The calendar opens at the searched day, matching the fromdate>= filter.
                // DateTime.Parse throws on text the current culture cannot read.
                dpc.StartDate = DateTime.Parse(txt_day.Text);
                dpc.DataSource = ds;
                dpc.Visible = true;
                dpc.DataStartField = "fromdate";
                dpc.DataEndField = "todate";
                dpc.DataTextField = "event";
                dpc.DataValueField = "id";
                dpc.DataBind();
            }
            else
            {
                // Nothing found: no calendar, rather than the one of the search before.
                dpc.Visible = false;
            }

        }
     
        #endregion
        #region Event
        /// <summary>
        /// Colours each event by its first tag. An 'l' gets one colour for bar, border and
        /// background, and anything else gets another. With no tags, the calendar's defaults stay.
        /// </summary>
        protected void DayPilotCalendar1_BeforeEventRender(object sender, DayPilot.Web.Ui.Events.BeforeEventRenderEventArgs e)
        {
            TagCollection tc = e.Tag;
            if (tc.Count > 0)
            {
                //根据类型情况改颜色
                try
                {
                    // Any exception while reading the tag is swallowed, leaving that event in
                    // default colours.
                    if (e.Tag[0].ToString() == "l")
                    {
                        e.DurationBarColor = "#F520C5";
                        e.BorderColor = "#F520C5";
                        e.BackgroundColor = "#F520C5";
                    }
                    else
                    {
                        e.DurationBarColor = "#3C56F5";
                        e.BorderColor = "#3C56F5";
                        e.BackgroundColor = "#3C56F5";
                    }

                }
                catch { }
            }

        }
        /// <summary>
        /// Although named txt_search, this is the button; its click rebinds with the current day
        /// and type.
        /// </summary>
        protected void txt_search_Click(object sender, EventArgs e)
        {
            Bind();
        }

        /// <summary>
        /// The checkbox handlers rebind too, though Bind reads only the day box and the radio list.
        /// </summary>
        protected void cb_leave_CheckedChanged(object sender, EventArgs e)
        {
            Bind();
        }

        protected void cb_overtime_CheckedChanged(object sender, EventArgs e)
        {
            Bind();
        }

        protected void rbl_types_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();
        }
        #endregion
    }
}
