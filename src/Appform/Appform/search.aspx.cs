/*
 * Lets power users search leave or overtime forms and export the hits. Page_Load checks the role
 * and, on first load only, fills the date range, department list, leave types and
 * language-specific radio lists. Page_PreRender then runs Bind once for that first load, and every
 * button, pager change and postback handler calls Bind again. Bind builds one SQL string from the
 * current controls, binds the result to lv_lists and keeps the text in ViewState so ept_Click can
 * rerun the exact query for the Excel export.
 */
namespace Appform.Appform
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using DNTScripts;

    public partial class Search : System.Web.UI.Page
    {

        /// <summary>
        /// Set by Bind from the type list; true when the overtime panel is shown.
        /// </summary>
        public bool isovertime = false;
        public bool isen = false;
        /// <summary>
        /// Captured once per request and used by Exceed as the reference time for every row.
        /// </summary>
        DateTime now = DateTime.Now;

        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;

            if (!Page.IsPostBack)
            {

                // Bind and the export repeat this check, so postbacks that skip this block still
                // refuse non-power users.
                if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                {
                    Helper.Result(this, "无权搜索", "default.aspx");
                }

                // The default window runs from one month before today to one month after.
                txt_startdate.Value = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                txt_enddate.Value = DateTime.Now.AddMonths(+1).ToString("yyyy-MM-dd");

                UsersHelper.BindDept(ddl_dept);

                string sql = "select id, cnname from appform_leavetypes";
                DataSet ds = DBHelper.Instance.ExeDataSet(sql);
                rb_leavetype.DataSource = ds;
                rb_leavetype.DataTextField = "cnname";
                rb_leavetype.DataValueField = "id";
                rb_leavetype.DataBind();
                // Preselects leave type ids 1 through 11, the same values Bind maps to flag
                // columns. FindByValue returns null for an id missing from appform_leavetypes, so
                // all eleven must exist.
                for (int i = 1; i <= 11; i++)
                {
                    rb_leavetype.Items.FindByValue(i.ToString()).Selected = true;
                }

                if (isen)
                {
                    rbl_type.Items.Add(new ListItem("Leave", "leave"));
                    rbl_type.Items.Add(new ListItem("Overtime", "overtime"));

                    rbl_status.Items.Add(new ListItem("All", "9"));
                    rbl_status.Items.Add(new ListItem("Agree", "1"));
                    rbl_status.Items.Add(new ListItem("Deny", "-1"));
                    rbl_status.Items.Add(new ListItem("Processing", "0"));

                    rbl_status2.Items.Add(new ListItem("All", ""));
                    rbl_status2.Items.Add(new ListItem("Normal", "1"));
                    rbl_status2.Items.Add(new ListItem("Cancel", "2"));

                    rbl_timetype.Items.Add(new ListItem("Form Time", "formtime"));
                    rbl_timetype.Items.Add(new ListItem("Apply Time", "applytime"));
                    btn_today.Text = "Today";
                    btn_prev.Text = "Prev";
                    btn_next.Text = "Next";
                    ept.Text = "Export";
                    Button3.Text = "Search";
                }
                else
                {
                    rbl_type.Items.Add(new ListItem("请假", "leave"));
                    rbl_type.Items.Add(new ListItem("加班", "overtime"));

                    rbl_status.Items.Add(new ListItem("所有", "9"));
                    rbl_status.Items.Add(new ListItem("同意", "1"));
                    rbl_status.Items.Add(new ListItem("拒绝", "-1"));
                    rbl_status.Items.Add(new ListItem("进行中", "0"));

                    rbl_status2.Items.Add(new ListItem("所有", ""));
                    rbl_status2.Items.Add(new ListItem("正常", "1"));
                    rbl_status2.Items.Add(new ListItem("已取消", "2"));

                    rbl_timetype.Items.Add(new ListItem("假单时间", "formtime"));
                    rbl_timetype.Items.Add(new ListItem("申请时间", "applytime"));
                    btn_today.Text = "今天";
                    btn_prev.Text = "上一天";
                    btn_next.Text = "下一条";
                    Button3.Text = "搜索";
                }

                // Index 0 gives the defaults: form time, all processes, leave, and all audit
                // states.
                rbl_timetype.SelectedIndex = 0;
                rbl_status2.SelectedIndex = 0;
                rbl_type.SelectedIndex = 0;
                rbl_status.SelectedIndex = 0;

            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Running Bind in PreRender on the first request lets it see the defaults set in
            // Page_Load; postbacks bind from their own handlers instead.
            if (!Page.IsPostBack)
            {
                Bind();
            }
        }


        protected void postback_Click(object sender, EventArgs e)
        {
            Bind();
        }


        protected void Bind()
        {
            // Only power users search, postbacks as well.
            if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
            {
                return;
            }
            string keystr = "";

            keystr = txt_key.Text.Trim();

            // Index 1 of rbl_type is overtime, which shows the overtime panel and hides the leave
            // panel and the leave-type row.
            isovertime = false;
            if (rbl_type.SelectedIndex == 1)
            {
                isovertime = true;
                pnl_leave.Visible = false;
                pnl_overtime.Visible = true;
                tr_type.Visible = false;
            }
            else
            {
                isovertime = false;
                pnl_leave.Visible = true;
                pnl_overtime.Visible = false;
                tr_type.Visible = true;
            }

          

            // Totalhour is divided by 60.0 and kept to one decimal, so a stored 90 shows as 1.5.
            string sql = @"SELECT ID, Department,Displayname as Username ,Staffcode, CONVERT(nvarchar(20),Createdate,120) as Createdate,Process, 
                         Auditstatus, CONVERT(nvarchar(20),Fromdate,120) as Fromdate, CONVERT(nvarchar(20),Todate,120) as Todate, 
			            convert(decimal(20,1),(totalhour/60.0))  as Totalhour   ";
            if (isovertime)
            {
                sql += @" , overtimetype as Types, Paytype, Reason FROM appform_overtimelists  where 1=1 ";
            }
            else
            {
                if (isen)
                {
                    // The OR group opens with app_annulleave=-1 as its first term so that each
                    // selected type can be appended as " or ...". With ids 1 and 2 selected, it
                    // becomes ( app_annulleave=-1 or app_annulleave=1 or app_sickleave=1 ).
                    sql += @" ,enleavetype Types , '--' as Paytype, Reason FROM appform_leavelists where 1=1 and ( app_annulleave=-1 ";
                }
                else
                {
                    sql += @" ,cnleavetype as Types ,'--' as Paytype, Reason  FROM appform_leavelists where 1=1  and ( app_annulleave=-1 ";
                }
                
                // With no type selected the search stops with a message, and the list keeps its
                // previous data.
                if (rb_leavetype.SelectedIndex == -1)
                {
                    Helper.Result(this, "请选择请假类型");
                    return;
                }
                else
                {
                    foreach (ListItem li in rb_leavetype.Items)
                    {
                        if (li.Selected == true)
                        {
                            string vals = li.Value;
                            switch (vals)
                            {
                                case "1":
                                    sql += " or app_annulleave=1 ";
                                    break;
                                case "2":
                                    sql += " or app_sickleave=1 ";
                                    break;
                                case "3":
                                    sql += " or app_workingoffleave=1 ";
                                    break;
                                case "4":
                                    sql += " or app_workinjuryleave=1 ";
                                    break;
                                case "5":
                                    sql += " or app_casualleave=1 ";
                                    break;
                                case "6":
                                    sql += " or app_funeralleave=1 ";
                                    break;
                                case "7":
                                    sql += " or app_childbearingleave=1 ";
                                    break;
                                case "8":
                                    sql += " or app_pleaveleave=1 ";
                                    break;
                                case "9":
                                    sql += " or app_marriageleave=1 ";
                                    break;
                                case "10":
                                    sql += " or app_travelleave=1 ";
                                    break;
                                case "11":
                                    sql += " or app_other=1 ";
                                    break;
                            }
                        }
                    }
                    sql += " ) ";
                }

            }

            if (string.IsNullOrEmpty(keystr))
            {
                sql += " ";
            }
            else
            {
                // The key is matched against display name, id and department joined into one
                // string, so a key can match across them; quotes are doubled.
                sql += " and Displayname+convert(nvarchar(20),id)+department like '%" + keystr.Replace("'", "''") + "%' ";
            }

            if (string.IsNullOrEmpty(txt_startdate.Value))
            {
                sql += " ";
            }
            else
            {
                // The time-type choice decides whether the range applies to the form's from date
                // or to its creation date.
                if (rbl_timetype.SelectedItem.Value == "formtime")
                {
                    sql += " and  fromdate>='" + txt_startdate.Value.Replace("'", "''") + "'";
                }
                else
                {
                    sql += " and  createdate>='" + txt_startdate.Value.Replace("'", "''") + "'";
                }
                
            }

            if (string.IsNullOrEmpty(txt_enddate.Value))
            {
                sql += " ";
            }
            else
            {
                if (rbl_timetype.SelectedItem.Value == "formtime")
                {
                    // One day is added and the bound is exclusive, so the whole end day is
                    // included up to midnight of the next day.
                    sql += " and  fromdate< '" + DateTime.Parse(txt_enddate.Value).AddDays(1) + "'";
                }
                else
                {
                    sql += " and  createdate< '" + DateTime.Parse(txt_enddate.Value).AddDays(1) + "'";
                }
                
            }

            // An empty status2 value adds no process filter; "1" and "2" select normal and
            // cancelled forms.
            if (rbl_status2.SelectedValue != "")
            {
                if (rbl_status2.SelectedValue == "1")
                {
                    sql += " and process=1 ";
                }
                else
                {
                    if (rbl_status2.SelectedValue == "2")
                    {
                        sql += " and (process=2) ";
                    }
                }
            }

            // "9" is the All item and adds no condition; the other values (1, -1, 0) filter
            // auditstatus directly.
            if (rbl_status.SelectedItem.Value != "9")
            {
                sql += " and auditstatus=" + rbl_status.SelectedItem.Value + "";
            }

            if (ddl_dept.SelectedItem.Value != "")
            {
                sql += "  and department='" + ddl_dept.SelectedItem.Value.Replace("'", "''") + "' ";
            }

            // Newest forms come first, by descending id.
            sql += " order by id desc ";

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            // The finished query is kept for the export, which reruns it rather than rebuilding it
            // from the controls.
            ViewState["sql"] = sql;

            lv_lists.DataSource = ds;
            lv_lists.DataBind();
        }

        protected void ept_Click(object sender, EventArgs e)
        {
            if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
            {
                return;
            }
            string filepath = System.DateTime.Now.ToString("yyyyMMddHHmmss") + "search.xlsx";

            // Requires that Bind stored a query in ViewState during an earlier request. The export
            // file gets a timestamped name in the temp folder, and then the browser is redirected
            // to it.
            DataSet ds1 = DBHelper.Instance.ExeDataSet(ViewState["sql"].ToString());

            ExcelHelper.TableToExcel(ds1.Tables[0], "../temp/" + filepath);

            Response.Redirect("../temp/" + filepath);
        }

        #region Property

        /// <summary>
        /// Returns the overdue marker only for a pending form (auditstatus "0") that is not in
        /// process 2 or 4 and whose dt1 lies more than 72 hours before the request time. A form
        /// created four days earlier gives 96 hours and is flagged, while one created two days
        /// earlier gets an empty string.
        /// </summary>
        public string Exceed(string process, string auditstatus, string dt1)
        {
            string result = "";

            if (process == "2" || process == "4")
            {
                return "";
            }

            if (auditstatus != "0")
            {
                return "";
            }
            else if ((now - DateTime.Parse(dt1)).TotalHours > 72)
            {
                return "(<font>超过3天未审批</font>)";
            }

            return result;
        }

        #endregion

        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            // Pager properties are set without rebinding, then Bind reruns the query so the new
            // page is drawn from fresh data.
            DataPager1.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            Bind();
        }

        protected void btn_today_Click(object sender, EventArgs e)
        {
            txt_startdate.Value = txt_enddate.Value = DateTime.Now.ToString("yyyy-MM-dd");
            Bind();
        }

        protected void btn_prev_Click(object sender, EventArgs e)
        {
            // Prev and next both collapse the range to a single day, one day before or after the
            // current start date; the end date plays no part in the shift.
            txt_startdate.Value = txt_enddate.Value = DateTime.Parse(txt_startdate.Value).AddDays(-1).ToString("yyyy-MM-dd");
            Bind();
        }

        protected void btn_next_Click(object sender, EventArgs e)
        {
            txt_startdate.Value = txt_enddate.Value = DateTime.Parse(txt_startdate.Value).AddDays(1).ToString("yyyy-MM-dd");
            Bind();
        }

    }
}
