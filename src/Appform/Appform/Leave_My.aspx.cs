/*
 * Shows the signed-in user's leave applications in a paged ListView and lets them cancel one.
 * Page_Load reads the user id on every request, and on first load it ticks the hide-cancelled box
 * and calls Bind, which fetches the list using that flag. Paging and toggling the checkbox both
 * rebind. Each bound row gets its status texts, hours and pop-up scripts for viewing and printing.
 * The "del" command marks a record cancelled unless its audit has finished and the user is not an
 * admin, writes a log entry, then rebinds.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Appform.Appform
{
    public partial class Leave_My : System.Web.UI.Page
    {
        /// <summary>
        /// Set in Page_Load on every request, postbacks included, because Bind reads it from the
        /// event handlers too.
        /// </summary>
        public int uid = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            uid = UserHelper.GetUserId;
            if (!IsPostBack)
            {
                cb_hidecancel.Checked = true;
                Bind();
            }
        }
        /// <summary>
        /// Always reloads from the database, so every caller sees the latest data and the current
        /// filter.
        /// </summary>
        public void Bind()
        {
            DataSet ds = AppformBLLHelper.GetAllLeaveList(uid, cb_hidecancel.Checked);
            lv_lists.DataSource = ds;
            lv_lists.DataBind();
        }

        /// <summary>
        /// When the two staff codes differ, returns a red note with the HTML-encoded name of the
        /// person who filed on the applicant's behalf. For example, codes A01 and B02 give "(name
        /// 代请)", while equal codes give an empty string.
        /// </summary>
        public string IsBehalfOf(object appusername, object appStaffcode, object staffcode)
        {
            if (appStaffcode.ToString() != staffcode.ToString())
            {
                return "<span class=red>(" + HttpUtility.HtmlEncode(appusername) + " 代请)</span>";
            }
            return "";
        }
        protected void lv_lists_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem row = (ListViewDataItem)e.Item;
                DataRowView drv = (DataRowView)row.DataItem;
                Label lbl_process = e.Item.FindControl("lbl_process") as Label;
                Label lbl_auditstatus = e.Item.FindControl("lbl_auditstatus") as Label;
                Label lbl_totalhour = e.Item.FindControl("lbl_totalhour") as Label;
                Button bt_del = e.Item.FindControl("btn_del") as Button;
                Button btn_view = e.Item.FindControl("btn_view") as Button;
                Button btn_print = e.Item.FindControl("btn_print") as Button;
                string process = drv.Row["process"].ToString();
                string auditstatus = drv["auditstatus"].ToString();

                // float.Parse throws if totalhour is null or not numeric, which stops the whole
                // bind.
                float totalhour = float.Parse(drv["totalhour"].ToString());
                lbl_process.Text = AppformStatus.GetProcess(process);
                lbl_auditstatus.Text = AppformStatus.GetAudit(auditstatus);
                btn_view.OnClientClick = "window.open('Leave_Detail.aspx?id=" + drv["id"].ToString() + "'); return false;";
                btn_print.OnClientClick = "window.open('Leave_Print.aspx?id=" + drv["id"].ToString() + "'); return false;";
                lbl_totalhour.Text = totalhour.ToString() + "小时";
                // Process 2 or 4 counts as cancelled: the cancel button is disabled and relabelled
                // and printing is hidden. Any other row gets a browser confirm before posting
                // back.
                if (process == "2" || process == "4")
                {
                    bt_del.Enabled = false;
                    btn_print.Visible = false;
                    bt_del.Text = "已取消";
                }
                else
                {
                    bt_del.OnClientClick = " return confirm('确定取消吗？'); ";
                }
            }
        }
        protected void lv_lists_ItemCommand(object sender, ListViewCommandEventArgs e)
        {
            if (e.CommandName.ToLower() == "del")
            {
                int pid = int.Parse(e.CommandArgument.ToString());
                // Reads the audit status fresh from the database rather than from the bound row,
                // so the check sees the record's current state.
                string auditstatus = DBHelper.Instance.ExeScalar(" select auditstatus from appform_leavelists where id=" + pid).ToString();
                // Audit status 1 or -1 means the audit has finished, and only users in the admin
                // role may still cancel such records.
                if (auditstatus == "1" || auditstatus == "-1")//审批完成
                {
                    if (!UserHelper.IsInAnyRoles(AppformConst.Admin))
                    {
                        Helper.Result(this.Page, "该记录已经被审批完成，请联系管理员进行取消");
                        return;
                    }
                }
                string usrname = UserHelper.GetUserName;
                // Process 2 is what ItemDataBound shows as cancelled, and auditstatus is set to -2
                // at the same time.
                DBHelper.Instance.ExeNonquery(" update appform_leavelists set process=2, auditstatus=-2 where id=" + pid);
                LogHelper.InsertLog(pid.ToString(), usrname, usrname + "取消了ID为" + pid + "的请假申请", "取消申请",AppType.leave);
                Bind();
            }
        }

        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            // The pager must take the new start row and page size before Bind runs; otherwise the
            // rebound list would show the previous page.
            this.DataPager1.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            this.Bind();
        }
        /// <summary>
        /// Rebinds so the hide-cancelled flag takes effect immediately.
        /// </summary>
        protected void cb_hidecancel_CheckedChanged(object sender, EventArgs e)
        {
            this.Bind();
        }
    }
}
