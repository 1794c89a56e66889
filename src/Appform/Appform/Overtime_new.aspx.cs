/*
 * Creates a new overtime form. The first load translates the labels, fills the time lists, and
 * prefills the employee fields from the logged-in user, with today as both dates. The employee
 * fields stay editable, so a form may be filed for someone else; the logged-in user is always
 * recorded separately as the applicant. On submit, DoOvertime checks the hours and times, stores
 * the form, writes a log entry and returns the new id. Button1_Click then sends the user to pick
 * the first approver.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public partial class Overtime_new : System.Web.UI.Page
    {
        public int uid = 0;
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            uid = UserHelper.GetUserId;
            if (!Page.IsPostBack)
            {
                if (isen)
                {
                    lbl_bannertitle.Text = "New Overtime Form";
                    lbl_bannertitle.CssClass = "bannerTextEn";

                    lt_userinfo.Text = "1.Overtime User Information";
                    lt_overtimeInfo.Text = "2.Overtime Work Information";
                    lt_from.Text = "From";
                    lt_to.Text = "To&nbsp;&nbsp;&nbsp;&nbsp;";
                    lt_total.Text = "Total";
                    lt_unit.Text = "Hour(s)";
                    lt_reason.Text = "Reason";
                    Button1.Text = "Submit";

                    lt_pay.Text = "Pay Type";
                    lt_type.Text = "Overtime Type";
                    rbl_pay.Items.Clear();
                    // The English items keep the Chinese text as their values, so the stored type
                    // and pay values are the same in both languages.
                    rbl_pay.Items.Add(new ListItem("Working days off", "调休"));
                    rbl_pay.Items.Add(new ListItem("Pay salary", "支付加班费"));

                    rbl_type.Items.Clear();
                    rbl_type.Items.Add(new ListItem("Working days overtime", "平常加班"));
                    rbl_type.Items.Add(new ListItem("Weekend overtime", "周末加班"));
                    rbl_type.Items.Add(new ListItem("Holidays overtime", "节假日加班"));

                    rf_type.ErrorMessage = "Must select overtime type";
                    rf_pay.ErrorMessage = "Must select pay type";
                    RequiredFieldValidator1.ErrorMessage = "Must fill overtime hour(s)";

                    rfv_staffcode.ErrorMessage = "Must fill staffcode";                    
                    pnl_batch_cn.Visible = false;
                }
                else
                {
                    pnl_batch_en.Visible = false;
                    rbl_pay.Items.Clear();
                    rbl_pay.Items.Add("调休");
                    rbl_pay.Items.Add("支付加班费");
                    rbl_type.Items.Clear();
                    rbl_type.Items.Add("平常加班");
                    rbl_type.Items.Add("周末加班");
                    rbl_type.Items.Add("节假日加班");
                }

                Helper.FillTimes(ddl_starttime);
                Helper.FillTimes(ddl_endtime);

                // Fills the employee fields from the logged-in user's users_users row; if no row
                // is found, the fields stay blank.
                DataTable dt = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + uid).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    DataRow userdr = dt.Rows[0];
                    txt_loginname.Text = userdr["username"].ToString();
                    txt_displayname.Text = userdr["displayname"].ToString();
                    txt_email.Text = userdr["email"].ToString();
                    txt_staffcode.Text = userdr["staffcode"].ToString();
                    txt_dept.Text=userdr["department"].ToString();
                }
                // FindByText returns null when no item has that text, so the Selected assignment
                // throws. The empty catch then leaves the lists on their first item.
                try
                {
                    txt_startdate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    txt_enddate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    ddl_starttime.Items.FindByText(DateTime.Now.ToString("HH") + ":00").Selected = true;
                    ddl_endtime.Items.FindByText(DateTime.Now.AddHours(2).ToString("HH") + ":00").Selected = true;
                }
                catch { }
            }
        }

        /// <summary>
        /// Redirects only when DoOvertime returns an id above 0. "init=1" marks this as the first
        /// next-step choice for the new form.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            int aid = DoOvertime();
            if (aid > 0)
            {
                if (isen)
                {
                    Helper.Result(this, "Success,Please select next step", "appform_nextstep.aspx?t=o&id=" + aid + "&init=1");
                }
                else
                {
                    Helper.Result(this, "提交成功，请选择下一步审批人员", "appform_nextstep.aspx?t=o&id=" + aid + "&init=1");
                }
            }
        }

        /// <summary>
        /// Returns the new form's id, or 0 after showing a message when the user row, the hours or
        /// the times are invalid.
        /// </summary>
        public int DoOvertime()
        {
            int uid = UserHelper.GetUserId;
            string appusername = "";
            string appemail = "";
            string appdisplayname = "";
            string appstaffcode = "";
            // The applicant fields always come from the logged-in user, not from the editable text
            // boxes.
            DataSet usercontract_ds = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + uid);
            if (usercontract_ds.Tables[0].Rows.Count > 0)
            {
                appusername = usercontract_ds.Tables[0].Rows[0]["username"].ToString();
                appemail = usercontract_ds.Tables[0].Rows[0]["email"].ToString();
                appdisplayname = usercontract_ds.Tables[0].Rows[0]["displayname"].ToString();
                appstaffcode = usercontract_ds.Tables[0].Rows[0]["staffcode"].ToString();
            }
            else
            {
                if (isen)
                {
                    Helper.Result(this, "System can not find the current user, maybe the use do not import,please contact administrator for detail");
                }
                else
                {
                    Helper.Result(this, "系统无法检索到当前用户，可能员工列表里未导入该用户信息");
                }
                return 0;
            }
            string dept = txt_dept.Text;
            string username = txt_loginname.Text;
            string displayname = txt_displayname.Text;
            string email = txt_email.Text;
            string staffcode = txt_staffcode.Text;
            string paytype = rbl_pay.SelectedItem.Value;//pay or payoff
            string otype = rbl_type.SelectedItem.Value;//weekend etc.
            DateTime fromdate = DateTime.Now;
            DateTime todate = DateTime.Now;
            int totalhour = 0;
            string laststatu = "1";
            string reason = txt_reason.Text;

            try
            {
                // Hours are stored as whole minutes. "1.5" gives 90, but "1.33" gives "79.8",
                // which int.Parse rejects, so the form is refused.
                totalhour = int.Parse((float.Parse(txt_hours.Text) * 60).ToString());
            }
            catch
            {
                if (isen)
                {
                    Helper.ResultAjax(this, "Can not parse overtime time");
                }
                else
                {
                    Helper.ResultAjax(this, "请假小时数必须是小数或者整数");
                }
                return 0;
            }
            try
            {
                // Each date box is joined with the selected time value. A date that cannot be
                // parsed ends in the catch below.
                fromdate = Convert.ToDateTime(txt_startdate.Text + " " + ddl_starttime.SelectedValue);
                todate = Convert.ToDateTime(txt_enddate.Text + " " + ddl_endtime.SelectedValue);

                // Equal start and end times are accepted; only a start after the end is refused.
                if (fromdate > todate)
                {
                    if (isen)
                    {
                        Helper.ResultAjax(this, "End Time must be great Begin Time");
                    }
                    else
                    {
                        Helper.ResultAjax(this, "加班结束时间必须大于开始时间");
                    }                   
                    return 0;
                }
            }
            catch
            {
                if (isen)
                {
                    Helper.ResultAjax(this, "Time Format is not correct");
                }
                else
                {
                    Helper.ResultAjax(this, "时间格式不正确");
                }                
                return 0;
            }
            object newid = AppformHelper.AddNewOvertime(dept, username,displayname, email,staffcode, fromdate, todate, totalhour,
                reason, laststatu, uid, appusername, appemail, appstaffcode, otype, paytype);
            // When the login name on the form differs from the applicant's, the log entry says the
            // applicant filed on behalf of the displayed name.
            if (appusername == txt_loginname.Text)
            {
                if (isen)
                {
                    LogHelper.InsertLog(newid.ToString(), appusername, txt_displayname.Text + " submit a new overtime form ,ID is " + newid, "", AppType.overtime);
                }
                else
                {
                    LogHelper.InsertLog(newid.ToString(), appusername, txt_displayname.Text + " 提交了一个新的加班申请ID为" + newid, "", AppType.overtime);
                }
            }
            else
            {
                if (isen)
                {
                    LogHelper.InsertLog(newid.ToString(), appusername, appdisplayname + " on behalf of " + txt_displayname.Text + "  submit a new overtime form ,ID is " + newid, "", AppType.overtime);
                }
                else
                {
                    LogHelper.InsertLog(newid.ToString(), appusername, appdisplayname + "为" + txt_displayname.Text + " 提交了一个新的加班申请ID为" + newid, "", AppType.overtime);
                }
            }          
            // Converts the id that AddNewOvertime returned; Button1_Click treats any value above 0
            // as success.
            return int.Parse(newid.ToString());
        }
    }
}
