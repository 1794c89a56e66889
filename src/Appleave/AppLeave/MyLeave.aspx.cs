/*
 * Lists the current user's leave applications with paging, an option to hide cancelled ones, and a
 * cancel action. Page_Load caches the language flag and user id on every request. First-request
 * setup and the first bind happen in PreRender, after those fields are set. ItemDataBound turns
 * status codes into text and sets the buttons for each row. The "del" command marks a form
 * cancelled (process=2, auditstatus=-2), writes a log entry and rebinds.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appleave.AppLeave
{
    public class MyLeave : System.Web.UI.Page
    {
        protected Label lbl_bannertitle;
        protected CheckBox cb_hidecancel;
        protected ListView lv_lists;
        protected DataPager DataPager1;

        public int uid = 0;
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            uid = UserHelper.GetUserId;
        }
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Hiding cancelled forms is the first-request default, and it is set before Bind
                // so the first list already applies it.
                cb_hidecancel.Checked = true;
                if (isen)
                {
                    this.lbl_bannertitle.Text = "My Leave Form Lists";
                    lbl_bannertitle.CssClass = "bannerTextEn";
                    this.cb_hidecancel.Text = "Hide cancel leave form";

                }
                Bind();
            }
        }
        public void Bind()
        {
            lv_lists.DataSource = AppformBLLHelper.GetAllLeaveList(uid, cb_hidecancel.Checked);
            lv_lists.DataBind();
        }

        /// <summary>
        /// When the applicant's staffcode differs from the form's staffcode, the form was filed on
        /// someone else's behalf, and a red note naming the applicant is returned.
        /// </summary>
        public string IsBehalfOf(object appusername, object appStaffcode, object staffcode)
        {
            if (appStaffcode.ToString() != staffcode.ToString())
            {
                if (isen)
                {
                    return "<span class=red>(" + appusername + " on behalf of)</span>";
                }
                else
                {
                    return "<span class=red>(" + appusername + " 代请)</span>";
                }
            }
            else
                return "";
        }

        protected void lv_lists_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem dataItem = (ListViewDataItem)e.Item;
                DataRowView rowView = (DataRowView)dataItem.DataItem;
                Label lb_process = e.Item.FindControl("lbl_process") as Label;
                Label lb_audit = e.Item.FindControl("lbl_auditstatus") as Label;
                Label lb_totalhour = e.Item.FindControl("lbl_totalhour") as Label;
                Button btn_del = e.Item.FindControl("btn_del") as Button;
                Button btn_view = e.Item.FindControl("btn_view") as Button;
                Button btn_print = e.Item.FindControl("btn_print") as Button;
                string process = rowView.Row["process"].ToString();
                string audit = rowView["auditstatus"].ToString();
                float totalhour = float.Parse(rowView["totalhour"].ToString());
                lb_process.Text = AppformStatus.GetProcess(process);
                lb_audit.Text = AppformStatus.GetAudit(audit);
                // The row id goes into the detail and print URLs; return false keeps the buttons
                // from posting back.
                btn_view.OnClientClick = "window.open('../../Appform/Appform/Leave_Detail.aspx?id=" + rowView["id"].ToString() + "'); return false;";
                btn_print.OnClientClick = "window.open('../../Appform/Appform/Leave_Print.aspx?id=" + rowView["id"].ToString() + "'); return false;";
                if (isen)
                {
                    btn_view.Text = "View";
                    btn_print.Text = "Print";
                    lb_totalhour.Text = totalhour.ToString() + "hour(s)";
                }
                else
                {
                    lb_totalhour.Text = totalhour.ToString() + "小时";
                }
                // Rows with process "2" or "4" are shown as cancelled: the delete button is
                // disabled and print is hidden. Cancelling a form sets process to 2.
                if (process == "2" || process == "4")
                {
                    btn_del.Enabled = false;
                    btn_print.Visible = false;
                    if (isen)
                    {
                        btn_del.Text = "Cancelled";
                    }
                    else
                    {
                        btn_del.Text = "已取消";
                    }
                }
                else
                {
                    if (isen)
                    {
                        btn_del.Text = "Cancel";
                        btn_del.OnClientClick = " return confirm('Are you sure to cancel the form？'); ";
                    }
                    else
                    {
                        // In Chinese mode only the confirm prompt is set, and the button text
                        // stays as it was.
                        btn_del.OnClientClick = " return confirm('确定取消吗？'); ";
                    }
                }

            }
        }

        protected void lv_lists_ItemCommand(object sender, ListViewCommandEventArgs e)
        {
            if (e.CommandName.ToLower() == "del")
            {
                int id = Convert.ToInt32(e.CommandArgument.ToString());
                // The audit status is re-read from the database at click time rather than taken
                // from the bound row.
                string auditing = DBHelper.Instance.ExeScalar(" select auditstatus from appform_leavelists where id=" + id).ToString();
                // Forms with auditstatus 1 or -1 can only be cancelled by an admin; other users
                // get a message and nothing changes.
                if (auditing == "1" || auditing == "-1")
                {
                    if (!UserHelper.IsInAnyRoles(AppformConst.Admin))
                    {
                        Helper.Result(this.Page, "该记录已经被审批完成，请联系管理员进行取消");
                        return;
                    }
                }
                int userid = UserHelper.GetUserId;
                string uname = UserHelper.GetUserName;
                DBHelper.Instance.ExeNonquery(" update appform_leavelists set process=2, auditstatus=-2 where id=" + id);

                LogHelper.InsertLog(id.ToString(), uname, uname + "取消了ID为" + id + "的请假申请", "取消申请", AppType.leave);

                Bind();
            }
        }

        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            // The pager is moved without binding, and Bind then reloads the list for the new page.
            DataPager1.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            Bind();
        }

        protected void cb_hidecancel_CheckedChanged(object sender, EventArgs e)
        {
            this.Bind();
        }
    }
}
