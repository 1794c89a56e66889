/*
 * Lists the current user's overtime forms and lets them cancel one. Page_Load only records the
 * user and language. The list is first bound in PreRender, after control events, with the "hide
 * cancelled" box checked by default. Each row is formatted in ItemDataBound. The "del" command
 * cancels a form and rebinds, and paging and the checkbox also rebind from the data source.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public partial class MyOvertime : System.Web.UI.Page
    {
        public int uid = 0;
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            uid = UserHelper.GetUserId;
        }

        /// <summary>
        /// Returns a red "on behalf of" marker naming the submitter when the submitter's staffcode
        /// differs from the form's staffcode. Otherwise it returns an empty string.
        /// </summary>
        public string IsBehalfOf(object appusername,object appStaffcode,object staffcode)
        {
            if (appStaffcode.ToString() != staffcode.ToString())
            {
                if (isen)
                {
                    return "<span class=red>(" + HttpUtility.HtmlEncode(appusername) + " on behalf of)</span>";
                }
                return "<span class=red>(" + HttpUtility.HtmlEncode(appusername) + " 代请)</span>";
            }
            return "";
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Set before Bind so the first listing already hides cancelled forms.
                cb_hidecancel.Checked = true;
                if (isen)
                {
                    lbl_bannertitle.Text = "My Overtime Form Lists";
                    lbl_bannertitle.CssClass = "bannerTextEn";
                    cb_hidecancel.Text = "Hide cancel overtime form";
                }
                Bind();
            }
        }

        public void Bind()
        {
            lv_lists.DataSource = AppformBLLHelper.GetAllOvertimeList(uid, cb_hidecancel.Checked);
            lv_lists.DataBind();
        }

        protected void lv_lists_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem DataItem = (ListViewDataItem)e.Item;
                System.Data.DataRowView dr = (System.Data.DataRowView)DataItem.DataItem;
                Label lbl_process = e.Item.FindControl("lbl_process") as Label;
                Label lbl_auditstatus = e.Item.FindControl("lbl_auditstatus") as Label;
                Label lbl_totalhour = e.Item.FindControl("lbl_totalhour") as Label;
                Button btn_del = e.Item.FindControl("btn_del") as Button;
                Button btn_view = e.Item.FindControl("btn_view") as Button;
                Button btn_print = e.Item.FindControl("btn_print") as Button;

                // process and auditstatus are turned into display text by AppformStatus; the
                // buttons below also depend on process.
                string process = dr.Row["process"].ToString();
                string auditstatus = dr["auditstatus"].ToString();
                float totalhour = float.Parse(dr["totalhour"].ToString());
                lbl_process.Text = AppformStatus.GetProcess(process);
                lbl_auditstatus.Text = AppformStatus.GetAudit(auditstatus);
                // Both buttons open a new window on the client and return false, so clicking them
                // never posts back.
                btn_view.OnClientClick = "window.open('Overtime_Detail.aspx?id=" + dr["id"].ToString() + "'); return false;";
                btn_print.OnClientClick = "window.open('Overtime_Print.aspx?id=" + dr["id"].ToString() + "'); return false;";
                if (isen)
                {
                    btn_view.Text = "View";
                    btn_print.Text = "Print";
                    lbl_totalhour.Text=totalhour.ToString()+"hour(s)";
                }
                else
                {
                    lbl_totalhour.Text = totalhour.ToString()+"小时";
                }
                // 2 is the value the cancel command writes. Rows with process 2 or 4 lose the
                // print button and get a disabled cancel button.
                if (process == "2" || process == "4")
                {
                    btn_print.Visible = false;
                    btn_del.Enabled = false;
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
                        // In Chinese mode the button keeps its markup text, and only the confirm
                        // prompt is set here.
                        btn_del.OnClientClick = " return confirm('确定取消吗？'); ";
                    }
                }
            }
        }

        protected void lv_lists_ItemCommand(object sender, ListViewCommandEventArgs e)
        {
            if (e.CommandName.ToLower() == "del")
            {
                string id = e.CommandArgument.ToString();
                int idvalue;
                // A non-numeric id ends the command without doing anything.
                if (!int.TryParse(id, out idvalue))
                {
                    return;
                }
                string auditstatus = DBHelper.Instance.ExeScalar(" select auditstatus from appform_overtimelists where id=" + id).ToString();
                // Forms that are finished (1) or denied (-1) can only be cancelled by users in the
                // AppformConst.Admin role.
                if (auditstatus == "1" || auditstatus == "-1")
                {//表明已经被审批过或者已经完成申请流程，那么就需要操作人是审批系统的主管。
                    if (!UserHelper.IsInAnyRoles(AppformConst.Admin))
                    {
                        Helper.Result(Page, "该记录已经被审批完成，请联系管理员进行取消");
                        return;
                    }
                }

                int uid = UserHelper.GetUserId;
                string username = UserHelper.GetUserName;

                // Cancelling sets process 2 and auditstatus -2. The row is then shown as
                // cancelled, or hidden if the box is checked.
                DBHelper.Instance.ExeNonquery(" update appform_overtimelists set process=2 , auditstatus=-2  where id=" + id);
                LogHelper.InsertLog(id, username, username + "取消了ID为" + id + "的加班申请", "取消申请", AppType.overtime);
                Bind();
            }
        }

        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            // The pager is moved to the new page and the list is rebound by hand, because the data
            // is set in code rather than through a data source control.
            DataPager1.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            Bind();
        }

        protected void cb_hidecancel_CheckedChanged(object sender, EventArgs e)
        {
            Bind();
        }
    }
}
