/*
 * Shows the signed-in approver's pending leave and overtime forms and lets them reject or approve
 * a batch of them. Page_Load reads the user id, name and language on every request. On first load
 * it binds both lists from one audit-list call whose first table is leave and second is overtime.
 * Both click handlers take the posted theids list and keep only ids still pending for this
 * approver in the matching kind. They then mark this approver's log rows processed and write one
 * log row per form. Rejection ends the forms and may send mail, while approval either completes
 * them for an hr operator or hands off to the next-step page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Appform.Appform
{
public partial class AuditingList : System.Web.UI.Page
{
    public bool isen = false;
    /// <summary>
    /// uid and username are set in Page_Load before any click handler runs, and the handlers read
    /// these fields instead of asking UserHelper again.
    /// </summary>
    public int uid = 0;
    public string username = "";
    protected void Page_Load(object sender, EventArgs e)
    {

        uid = UserHelper.GetUserId;
        username = UserHelper.GetUserName;
        isen = LngHelper.IsEn;
        // Captions and lists are set only on first load, because every button handler ends by
        // redirecting away rather than redrawing this page.
        if (!Page.IsPostBack)
        {
            if (isen)
            {
                 btn_leave_agreen.Text = "Batch Leave Agree";
                 btn_leave_disagreen.Text = "Batch Leave Disagree";
                btn_overtime_agreen.Text = "Batch OT Agree";
                btn_overtime_disagreen.Text = "Batch OT Disagree";
            }

            BindWaitAuidt();
        }
    }
    /// <summary>
    /// One call feeds both ListViews: table 0 goes to the leave list and table 1 to the overtime
    /// list. The click handlers rely on the same order when they pick their filter table.
    /// </summary>
    public void BindWaitAuidt()
    {
        DataSet ds = new DataSet();
        ds = AppformBLLHelper.GetAuditList(UserHelper.GetUserId, "0");

        lv_leave.DataSource = ds.Tables[0];
        lv_leave.DataBind();

        lv_overtime.DataSource = ds.Tables[1];
        lv_overtime.DataBind();

    }
    protected void btn_disagreen_Click(object sender, EventArgs e)
    {

        // CommandName "leave" selects the leave tables, and any other value is treated as
        // overtime.
        bool isoverime = true;
        
        if (((Button)sender).CommandName == "leave")
        {
            isoverime = false;
        }
      
        string fullurl = AppformHelper.GetFullUrl("appform");

        string theids = Helper.FormatIds(Request["theids"]);
        // Only the forms in this approver's list.
        DataTable mine = AppformBLLHelper.GetAuditList(uid, "0").Tables[isoverime ? 1 : 0];
        // A posted id survives only if the approver's pending table of the same kind has a row
        // with that id, so ids of other forms or of the other kind drop out. For example, posted
        // "5,9" with only 9 pending becomes "9". The result is formatted again before it goes into
        // the SQL.
        theids = Helper.FormatIds(string.Join(",", Array.FindAll(theids.Split(','), s => s != "" && mine.Select("id=" + s).Length > 0)));
        string sql = "";


        if (isoverime)
        {
            // Rejection sets auditstatus to -1 on the forms and closes only the log rows addressed
            // to this approver. Both statements go to the database as one batch.
            sql = " update appform_overtimelists set  auditstatus=-1     where id in (" + theids + ")";
            sql += " update appform_log set isprocess=1 where appid in (" + theids + ")   and apptype='overtime' and  toid=" + uid.ToString();

        }
        else
        {
            sql = " update appform_leavelists set  auditstatus=-1     where id in (" + theids + ")";
            sql += " update appform_log set isprocess=1 where appid in (" + theids + ")   and apptype='leave' and  toid=" + uid.ToString();

        }
        DBHelper.Instance.ExeNonquery( sql );

        string[] ids = theids.Split( new char [] { ',' });
        foreach (string s in ids)
                {
                    // Empty entries are skipped, so an empty id list writes no log rows.
                    if (s != "")
                    {
                        if (isoverime)
                        {
                            LogHelper.InsertLog( s, username, username + "审批<font color=red>拒绝</font>了该申请,流程终止.", "审批拒绝", uid.ToString(), "0", AppType.overtime );
                        }
                        else
                        {
                            LogHelper.InsertLog( s, username, username + "审批<font color=red>拒绝</font>了该申请,流程终止.", "审批拒绝", uid.ToString(), "0", AppType.leave );

                        }

                    }
                }
                // Mail is sent only when Helper.IsSendmail is set. Each row gives two addresses
                // joined by a comma, and all rows are appended into one comma list with a trailing
                // comma, which is passed to a single Sendmail call.
                if (Helper.IsSendmail)
                {
                    string emails = "";
                    string title = "";
                    if (isoverime)
                    {
                        title = "批量审批通知：您的加班申请已经被拒绝";
                        sql = " SELECT  appemail+','+email as e   FROM  [appform_overtimelists] where id in (" + theids + ") ";
                    }
                    else
                    {
                        title = "批量审批通知：您的请假申请已经被拒绝";
                        sql = " SELECT  appemail+','+email as e   FROM  [appform_leavelists] where id in (" + theids + ") ";
                    }

                    DataSet decemail = DBHelper.Instance.ExeDataSet(sql);
                    foreach (DataRow dr in decemail.Tables[0].Rows)
                    {
                        emails += dr["e"].ToString() + ",";
                    }
                    Helper.Sendmail( emails, title, "您的审批已经被拒绝，详情请到<a href=" + fullurl + ">" + fullurl + "</a> 查看" );
                }

                // Redirecting reloads the page as a first load, so the handled forms drop out of
                // the rebound lists.
                Response.Redirect("auditinglist.aspx");
    }

    /// <summary>
    /// Approval only closes this approver's log rows and logs the step. auditstatus changes only
    /// when the approver is an hr operator.
    /// </summary>
    protected void btn_agreen_Click(object sender, EventArgs e)

    {
        bool isoverime = true;
        if (((Button)sender).CommandName == "leave")
        {
            isoverime = false;
        }
        string fullurl = AppformHelper.GetFullUrl( "appform" );
        string theids = Helper.FormatIds( Request["theids"] );
        // Only the forms in this approver's list.
        DataTable mine = AppformBLLHelper.GetAuditList(uid, "0").Tables[isoverime ? 1 : 0];
        theids = Helper.FormatIds(string.Join(",", Array.FindAll(theids.Split(','), s => s != "" && mine.Select("id=" + s).Length > 0)));
        string sql = "";
        if (isoverime)
        {
            sql = " update appform_log set isprocess=1 where appid in (" + theids + ")   and apptype='overtime' and  toid=" + uid.ToString();

        }
        else
        {
            sql = " update appform_log set isprocess=1 where appid in (" + theids + ")   and apptype='leave' and  toid=" + uid.ToString();

        }
        DBHelper.Instance.ExeNonquery( sql );
        string[] ids = theids.Split( new char[] { ',' } );
        foreach (string s in ids)
        {
            if (s != "")
            {
                if (isoverime)
                {
                    LogHelper.InsertLog( s, username, username + "审批同意了申请", "审批同意", uid.ToString(), "0", AppType.overtime );

                }
                else
                {
                    LogHelper.InsertLog( s, username, username + "审批同意了申请", "审批同意", uid.ToString(), "0", AppType.leave );

                }


            }
        }
        // if the user is hr operator. means the application is complet
        if (UserHelper.IsInAnyRoles( "hr operator" ))
        {
            // For an hr operator the approval is final: each form gets a completion log row and
            // auditstatus 1. The user is then sent back to this list, and the return skips the
            // next-step hand-off.
            foreach (string id in ids)
            {
                if (isoverime)
                {
                    LogHelper.InsertLog( id, "申请完成", "申请完成", AppType.overtime );
                    DBHelper.Instance.ExeNonquery( " update appform_overtimelists set auditstatus=1 where id=" + id );
                }
                else
                {
                    LogHelper.InsertLog( id, "申请完成", "申请完成", AppType.leave );
                    DBHelper.Instance.ExeNonquery( " update appform_leavelists set auditstatus=1 where id=" + id );
                }
            }
            Helper.Result( this, "申请流程完成", "AuditingList.aspx" );
            return;
        }
        // Otherwise the filtered ids are URL-encoded and passed to the next-step page. t=o marks
        // the batch as overtime, and its absence means leave.
        if (isoverime)
        {
            Helper.Result( this, "请选择下一步操作", "appform_nextsteps.aspx?t=o&id=" + Server.UrlEncode( theids ) );
        }
        else
        {
            Helper.Result( this, "请选择下一步操作", "appform_nextsteps.aspx?id=" + Server.UrlEncode( theids ) );
        }
    }

}
}
