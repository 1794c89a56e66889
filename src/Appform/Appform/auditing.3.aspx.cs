using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;

namespace Appform.Appform
{
    public class AuditResult : System.Web.UI.Page
    {
        public bool isovertime = false;
        protected Label lbl_type;
        protected ListView lv_lists;
        protected DataPager DataPager2;
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            this.isen = LngHelper.IsEn;

            if (Request.QueryString["t"] == "o")
            {
                this.isovertime = true;

                if (isen)
                {
                    this.lbl_type.Text = "Archives For Overtime";
                   
                }
                else
                {
                    this.lbl_type.Text = "加班单归档";
                }
            }
            else
            {
                
                if (isen)
                {
                    this.lbl_type.Text = "Archives For Leave";
                   
                }
                else
                {
                    this.lbl_type.Text = "请假单归档";
                }
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.Bind();
            }
        }

        int index = 0;

        protected void lv_lists_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            //表头中文绑定,第一排绑定
            if (this.index == 0)
            {
                if (this.isen)
                {
                    ((Literal)this.lv_lists.FindControl("lt_id")).Text = "ID";
                    ((Literal)this.lv_lists.FindControl("lt_status")).Text = "Status";
                    ((Literal)this.lv_lists.FindControl("lt_auditstatus")).Text = "Approval Status";
                    ((Literal)this.lv_lists.FindControl("lt_username")).Text = "Ussername";
                    ((Literal)this.lv_lists.FindControl("lt_begintime")).Text = "Begin Time";
                    ((Literal)this.lv_lists.FindControl("lt_endtime")).Text = "End Time";
                    ((Literal)this.lv_lists.FindControl("lt_totalhours")).Text = "Total hours";
                    ((Literal)this.lv_lists.FindControl("lt_reason")).Text = "Reason";
                    ((Literal)this.lv_lists.FindControl("lt_action")).Text = "Action";

                }
            }

            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem dt = (ListViewDataItem)e.Item;
                DataRowView view = (DataRowView)dt.DataItem;

                Label lbl_process = e.Item.FindControl("lbl_process") as Label;
                Label lbl_auditstatus = e.Item.FindControl("lbl_auditstatus") as Label;
                
                string process = view.Row["process"].ToString();
                string auditstatus = view["auditstatus"].ToString();
                lbl_auditstatus.Visible = true;
                
                Button l_view = e.Item.FindControl("btn_view") as Button;
                Button l_audit = e.Item.FindControl("btn_audit") as Button;
                
                
                lbl_process.Text = AppformStatus.GetProcess(process);
                lbl_auditstatus.Text = AppformStatus.GetAudit(auditstatus);


                //覆盖onclientclick
                if (this.isovertime)
                {

                    l_view.OnClientClick = "window.open('Overtime_Detail.aspx?id=" + view["id"].ToString() + "'); return false;";
                    l_audit.OnClientClick = "window.open('auditing.aspx?t=o&id=" + view["id"].ToString() + "'); return false;";
                }
                else
                {


                    l_view.OnClientClick = "window.open('Leave_Detail.aspx?id=" + view["id"].ToString() + "'); return false;";
                    l_audit.OnClientClick = "window.open('auditing.aspx?id=" + view["id"].ToString() + "'); return false;";
                }

                if (this.isen)
                {
                    l_view.Text = "View";
                    l_audit.Text = "Approval";

                }
            }

            this.index++;
        }

        public void Bind()
        {
            DataSet ds = new DataSet();
            ds = AppformBLLHelper.GetMyAuditedList(UserHelper.GetUserId, Request.QueryString["t"] == "o" ? AppType.overtime : AppType.leave);
            this.lv_lists.DataSource = ds.Tables[0];
            this.lv_lists.DataBind();
        }

        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
        }


    }
}
