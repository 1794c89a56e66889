/*
 * Lists the leave or overtime forms the current user has already audited in a paged ListView, with
 * the page title, column headers and row buttons in English or Chinese. Page_Load reads the query
 * string and language into the isovertime and isen fields, and the later events reuse them.
 * Page_PreRender binds the list only on the first request, and the pager handler rebinds on each
 * page change. Each bound row gets its process and audit status text, plus buttons that open the
 * detail page or the auditing page in a new window.
 */
using Appform;
using DNHelper;
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public class AuditResult : System.Web.UI.Page
    {
        protected Label lbl_type;
        protected ListView lv_lists;
        protected DataPager DataPager2;

        /// <summary>
        /// Set in Page_Load when the query string has t=o. It chooses both the list fetched in Bind
        /// and the URLs the row buttons open.
        /// </summary>
        public bool isovertime = false;
        public bool isen = false;
        /// <summary>
        /// Counts ItemDataBound calls on this request so that the header literals are only
        /// rewritten on the first call.
        /// </summary>
        private int index = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;

            // Any value of t other than "o", including a missing one, shows the leave archive.
            if (Request.QueryString["t"] == "o")
            {
                isovertime = true;

                if (isen)
                {
                    lbl_type.Text = "Archives For Overtime";
                }
                else
                {
                    lbl_type.Text = "加班单归档";
                }
            }
            else
            {
                if (isen)
                {
                    lbl_type.Text = "Archives For Leave";
                }
                else
                {
                    lbl_type.Text = "请假单归档";
                }
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Binding here, after Page_Load, means isovertime and isen are already set when
            // ItemDataBound runs.
            if (!this.Page.IsPostBack)
            {
                Bind();
            }
        }

        protected void lv_lists_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (index == 0)
            {
                // lv_lists.FindControl searches the list's layout, where the header literals live,
                // rather than the current item. When isen is false they keep their markup text.
                if (isen)
                {
                    ((Literal)lv_lists.FindControl("lt_id")).Text = "ID";
                    ((Literal)lv_lists.FindControl("lt_status")).Text = "Status";
                    ((Literal)lv_lists.FindControl("lt_auditstatus")).Text = "Approval Status";
                    ((Literal)lv_lists.FindControl("lt_username")).Text = "Ussername";
                    ((Literal)lv_lists.FindControl("lt_begintime")).Text = "Begin Time";
                    ((Literal)lv_lists.FindControl("lt_endtime")).Text = "End Time";
                    ((Literal)lv_lists.FindControl("lt_totalhours")).Text = "Total hours";
                    ((Literal)lv_lists.FindControl("lt_reason")).Text = "Reason";
                    ((Literal)lv_lists.FindControl("lt_action")).Text = "Action";
                }
            }

            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem lvdi = (ListViewDataItem)e.Item;
                DataRowView drv = (DataRowView)lvdi.DataItem;

                Label lbl_process = e.Item.FindControl("lbl_process") as Label;
                Label lbl_auditstatus = e.Item.FindControl("lbl_auditstatus") as Label;

                string process = drv.Row["process"].ToString();

                string auditstatus = drv["auditstatus"].ToString();
                lbl_auditstatus.Visible = true;

                Button btn_view = e.Item.FindControl("btn_view") as Button;
                Button btn_audit = e.Item.FindControl("btn_audit") as Button;

                lbl_process.Text = AppformStatus.GetProcess(process);

                lbl_auditstatus.Text = AppformStatus.GetAudit(auditstatus);

                // Both scripts end with return false, so a click opens a window without posting
                // the page back. The audit URL carries t=o only for overtime, because leave is the
                // default on that page.
                if (isovertime)
                {
                    btn_view.OnClientClick = "window.open('Overtime_Detail.aspx?id=" + drv["id"].ToString() + "'); return false;";
                    btn_audit.OnClientClick = "window.open('auditing.aspx?t=o&id=" + drv["id"].ToString() + "'); return false;";
                }
                else
                {
                    btn_view.OnClientClick = "window.open('Leave_Detail.aspx?id=" + drv["id"].ToString() + "'); return false;";
                    btn_audit.OnClientClick = "window.open('auditing.aspx?id=" + drv["id"].ToString() + "'); return false;";
                }

                if (isen)
                {
                    btn_view.Text = "View";
                    btn_audit.Text = "Approval";
                }
            }


            index++;
        }
        public void Bind()
        {
            DataSet ds = new DataSet();
            ds = AppformBLLHelper.GetMyAuditedList(UserHelper.GetUserId, Request.QueryString["t"] == "o" ? AppType.overtime : AppType.leave);

            lv_lists.DataSource = ds.Tables[0];
            lv_lists.DataBind();
        }

        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            // Passing false stops the pager from rebinding on its own. Bind then fetches the data
            // again and binds the requested page.
            DataPager2.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            Bind();
        }
    }
}
