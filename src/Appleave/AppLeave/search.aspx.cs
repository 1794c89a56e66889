/*
 * Searches leave or overtime requests, switching to overtime when the query string has t=o.
 * Page_Load sets the mode on every request; on first load it also fills the status checkboxes and
 * shows only the matching filter and list panels. Page_PreRender binds once on first load, after
 * the panels are set, and afterwards the search button and the pager rebind. Bind turns the id,
 * name key, checked statuses and date range into a query on the chosen table, newest id first.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Appleave.AppLeave
{
    public partial class Search : System.Web.UI.Page
    {
        /// <summary>
        /// Recomputed from the query string on every request because Bind needs it on any postback
        /// to pick the table.
        /// </summary>
        public bool isovertime = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["t"]=="o")
            {
                isovertime = true;
            }
            else
            {
                isovertime = false;
            }
            if (!this.Page.IsPostBack)
            {
                // Filled only on first load; on postbacks the items and their checked state come
                // back through view state.
                FillAuditStatus(cbl_status);
                
                if (isovertime)
                {
                    pnl_leave.Visible = false;
                    pnl_leavelist.Visible = false;

                    pnl_overtime.Visible = true;
                    pnl_overtimelist.Visible = true;
                }
                else
                {
                    pnl_leave.Visible = true;
                    pnl_leavelist.Visible = true;

                    pnl_overtime.Visible = false;
                    pnl_overtimelist.Visible = false;
                }
               

            }
        }

        #region Method
        /// <summary>
        /// Adds three items with values 1, -1 and 0, each given an inline colour. These values go
        /// straight into the auditstatus in filter. The method is static so any list control can be
        /// filled this way.
        /// </summary>
        public static void FillAuditStatus(ListControl status)
        {
            ListItem item1 = new ListItem("审批通过", "1");
            item1.Attributes.Add("style", "color:green");

            ListItem item2 = new ListItem("审批拒绝", "-1");
            item2.Attributes.Add("style", "color:red");

            ListItem item3 = new ListItem("审批中", "0");
            item3.Attributes.Add("style", "color:orange");



            status.Items.Add(item1);
            status.Items.Add(item2);
            status.Items.Add(item3);


        }
        #endregion
        /// <summary>
        /// Binds on the first request only; after that, the button and pager handlers rebind.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Bind();
            }
        }
        protected void Button3_Click(object sender, EventArgs e)
        {
            Bind();

        }

        protected void Bind()
        {
            string id = "";
            string key = "";
            DateTime startdate, enddate;
            string status = "";

            id = txt_id.Text.Trim();
            key = username.Text.Trim();
            // The SelectedItem check skips the loop when nothing is checked. Status then stays
            // empty, and no status filter is added.
            if(cbl_status.SelectedItem!=null)
            foreach (ListItem item in cbl_status.Items)
            {
                // Each checked value is quoted and comma-joined. With 1 and 0 checked, this gives
                // '1','0', once the trailing comma is cut below.
                if (item.Selected)
                    status += "'" + item.Value + "',";
            }
            if (status.EndsWith(","))
            {
                status = status.Substring(0, status.Length - 1);
            }

            // Empty date boxes default to today, but the filters below test the boxes again, so an
            // empty box adds no date condition at all.
            if (string.IsNullOrEmpty(txt_startdate.Value))
            {
                startdate = DateTime.Today;
            }
            else
            {
                // DateTime.Parse throws on text the current culture cannot read.
                startdate = DateTime.Parse(txt_startdate.Value);
            }
            if (string.IsNullOrEmpty(txt_enddate.Value))
            {

                enddate = DateTime.Today;
            }
            else
            {
                enddate = DateTime.Parse(txt_enddate.Value);
            }

            string sql = @"SELECT  
department,staffcode,createdate,
id,process, auditstatus,username,fromdate,todate,totalhour
FROM  ";
            // Both tables are queried with the same column list, so the two ListViews get the same
            // fields.
            if (isovertime)
            {
                sql += " appform_overtimelists where 1=1 ";
            }
            else
            {
                sql += " appform_leavelists where 1=1 "; 
            }
            if (string.IsNullOrEmpty(id))
            {
                sql += " ";
            }
            else
            {
                // A non-numeric id makes TryParse yield 0, so the filter becomes id=0.
                int idvalue;
                int.TryParse(id, out idvalue);
                sql += " and id=" + idvalue;
            }
            if (string.IsNullOrEmpty(key))
            {
                sql += " ";
            }
            else
            {
                // The key matches anywhere in appusername, username and staffcode concatenated.
                sql += " and appusername+username+staffcode like '%" + key.Replace("'", "''") + "%'";
            }
            if (string.IsNullOrEmpty(status))
            {
                sql += " ";
            }
            else
            {
                sql += " and auditstatus in (" + status + ") ";
            }

            if (string.IsNullOrEmpty(txt_startdate.Value))
            {
                sql += " ";
            }
            else
            {
                // The DateTime is inserted in its culture-dependent ToString form, which the
                // database has to read as a date.
                sql += " and  fromdate>='" + startdate + "'";
            }
            if (string.IsNullOrEmpty(txt_enddate.Value))
            {
                sql += " ";
            }
            else
            {
                // Adding a day and using < makes the end date inclusive. An end of the 5th admits
                // todate values up to just before midnight at the start of the 6th.
                sql += " and  todate< '" + enddate.AddDays(1) + "'";
            }
            
            sql += " order by id desc ";


            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            // Picks the list from the query string directly, in step with isovertime.
            if (Request.QueryString["t"] == "o")
            {
                lv_overtime.DataSource = ds; lv_overtime.DataBind();
            }
            else
            {
                lv_lists.DataSource = ds; lv_lists.DataBind();
            }
        }

        /// <summary>
        /// The pager applies the new page bounds before rebinding, since the list is bound to a
        /// fresh DataSet on each call.
        /// </summary>
        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            Pager.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            Bind();
        }
    }
}
