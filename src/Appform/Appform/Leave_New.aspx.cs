/*
 * Handles the new-leave form. First load fills the leave-type list (BindList also returns a
 * script, which is registered as a client script block) and the time drop-downs. It then prefills
 * the applicant's details from users_users and sets both dates to tomorrow, with times from the
 * first work-calendar row or 08:00 to 17:00. On submit, Button1_Click checks the annual balance
 * for the start year; DoLeave then validates hours and dates, stores the application through
 * AppformHelper.AddNewLeave and logs it. A positive id sends the user on to pick the next
 * approver.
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
    public partial class Leave_New : System.Web.UI.Page
    {
        public int uid = 0;
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            // uid and isen are refreshed on every request, postbacks included.
            uid = UserHelper.GetUserId;
            isen = LngHelper.IsEn;
            if (!IsPostBack)
            {
                // The batch-leave panel is shown only when the allow_batch_leave setting equals
                // "1".
                bool b = Helper.GetWebconfig("allow_batch_leave").ToString() == "1";
                pnl_batch_cn.Visible = b;
                string js = "";
                js = AppformBLLHelper.BindList(rbl_leavetypes,isen);
                ViewState["tip"] = js;

                Helper.FillTimes(ddl_starttime);
                Helper.FillTimes(ddl_endtime);

                // Prefills the form from the signed-in user's row; if no row matches, the fields
                // stay empty.
                DataTable dt = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + uid).Tables[0];
                if (dt.Rows.Count>0)
                {
                    DataRow dr = dt.Rows[0];
                    txt_loginname.Text = dr["username"].ToString();
                    txt_displayname.Text = dr["displayname"].ToString();
                    txt_email.Text = dr["email"].ToString();
                    txt_staffcode.Text = dr["staffcode"].ToString();
                    txt_dept.Text = dr["department"].ToString();
                }
                // If a calendar time is not among the drop-down items, FindByValue returns null
                // and setting Selected throws. The empty catch swallows this, so the page still
                // loads with whatever selection already exists.
                try
                {
                    txt_startdate.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                    txt_enddate.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");

                    string s = " select top 1 * from appform_workcalendar ";
                    DataSet ds = DBHelper.Instance.ExeDataSet(s);
                    DataTable dt1 = ds.Tables[0];
                    if (dt1.Rows.Count>0)
                    {
                        // The start time comes from dtfrom1 and the end time from dtto2 of the
                        // first calendar row.
                        string from = dt1.Rows[0]["dtfrom1"].ToString();
                        string to = dt1.Rows[0]["dtto2"].ToString();

                        ddl_starttime.Items.FindByValue(from).Selected = true;
                        ddl_endtime.Items.FindByValue(to).Selected = true;
                    }
                    else
                    {
                        ddl_starttime.Items.FindByText("08:00").Selected = true;
                        ddl_endtime.Items.FindByText("17:00").Selected = true;
                    }
                }
                catch { }
                // Emits the script returned by BindList, on first load only.
                Page.RegisterClientScriptBlock("tip", "<script>" + js + "</script>");
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            
           DateTime dastart;
           // On unparseable text TryParse leaves dastart at DateTime.MinValue, so the balance
           // lookup then runs for year 1.
           DateTime.TryParse(txt_startdate.Text, out dastart);
            string hour = AppformHelper.GetAnnualHour(dastart.Year, txt_loginname.Text, txt_staffcode.Text);
            // GetAnnualHour's result is split on '$'; the first field is the value the annual
            // check below relies on.
            string yearavailablehour = hour.Split('$')[0];
            string yearallhour = hour.Split('$')[1];
            float currenthour;
            float.TryParse(txt_hours.Text, out currenthour);
            // Index 0 of the type list is annual leave, both here and in DoLeave. The first field
            // is multiplied by 8 before comparing with the requested hours. For example, 2.5
            // becomes 20, so a 24-hour request is refused and the message shows 2.5.
            if (rbl_leavetypes.SelectedIndex == 0)//年假
            {
                if (currenthour > float.Parse(yearavailablehour) *8)
                {
                    Helper.Result(this.Page, "年休假不足，您还有" + float.Parse(yearavailablehour) + "天年休假");
                    return;
                }
            }

            // DoLeave shows its own message and returns 0 on any validation failure, so only a
            // positive id leads to the redirect.
            int pid = DoLeave();

            if (pid>0)
            {
                // The init=1 flag tells the next-step page that this is a newly submitted
                // application.
                Helper.Result(this.Page, "提交成功，请选择下一步审批人员","appform_nextstep.aspx?id="+pid+"&init=1");
            }
        }
        public int DoLeave()
        {
            string applicantUID = "";
            string applicantName = "";
            string applicantMail = "";
            string applicantDisplay = "";
            string applicantstaffcode = "";
            // The posted hfatta_t123 value is passed to AddNewLeave as currentuser.
            string currentuser = Request["hfatta_t123"];
            // The applicant is always the signed-in user. The form fields describe the person the
            // leave is for, who may be someone else.
            DataSet dsuser = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + UserHelper.GetUserId);
            if (dsuser.Tables[0].Rows.Count>0)
            {
                applicantUID = dsuser.Tables[0].Rows[0]["uid"].ToString();
                applicantName = dsuser.Tables[0].Rows[0]["username"].ToString();
                applicantMail = dsuser.Tables[0].Rows[0]["email"].ToString();
                applicantDisplay = dsuser.Tables[0].Rows[0]["displayname"].ToString();
                applicantstaffcode = dsuser.Tables[0].Rows[0]["staffcode"].ToString();
            }
            else
            {
                Helper.Result(this.Page, "系统无法检索到当前用户，可能员工列表里未导入该用户信息");
                return 0;
            }

            int totalminutes = 0;
            string department = txt_dept.Text;
            string loginname = txt_loginname.Text;
            string displayname = txt_displayname.Text;
            string email = txt_email.Text;
            string staffcode = txt_staffcode.Text;
            DateTime dafrom = DateTime.Now;
            DateTime dato = DateTime.Now;
            string annual = "0";
            string compassionateleave="0";
            string emergency="0";
            string maternity="0";
            string maternitycheck="0";
            string maternity_sz="0";
            string maternity_52="0";
            string marriage="0";
            string marriage_sz="0";
            string others="0";
            string paternity="0";
            // Exactly one of the eleven flags becomes "1", chosen by the selected position in the
            // list. Any index above 10 leaves every flag at "0".
            switch (rbl_leavetypes.SelectedIndex)
            {
                case 0: annual = "1"; break;
                case 1: compassionateleave = "1"; break;
                case 2: emergency = "1"; break;
                case 3: maternity = "1"; break;
                case 4: maternitycheck = "1"; break;
                case 5: maternity_sz = "1"; break;
                case 6: maternity_52 = "1"; break;
                case 7: marriage = "1"; break;
                case 8: marriage_sz = "1"; break;
                case 9: others = "1"; break;
                case 10: paternity = "1"; break;
            }

            string attachments = "";
            string type="";
            string status="1";
            string reason = txt_reason.Text;

            string type_cn="";
            string type_en="";

            type = rbl_leavetypes.SelectedItem.Value;
            // Looks up the Chinese and English names of the selected type by its value; Rows[0]
            // throws if no type row matches.
            DataRow dr=DBHelper.Instance.ExeDataSet(" select cnname, enname from appform_leavetypes where id="+int.Parse(type)).Tables[0].Rows[0];

            type_cn = dr["cnname"].ToString();
            type_en = dr["enname"].ToString();
            try
            {
                // Hours are turned into minutes through the string form of the float product. For
                // example, 1.5 hours gives "90", which parses, while 0.01 hours gives "0.6", so
                // int.Parse throws and the hours message is shown.
                totalminutes = int.Parse((float.Parse(txt_hours.Text) * 60).ToString());
            }
            catch 
            {
                Helper.ResultAjax(this.Page, "请假小时数必须是0.5倍小数或者整数");
                return 0;
            }
            // A zero or negative duration is rejected before any date is checked.
            if (totalminutes <= 0)
            {
                Helper.ResultAjax(this.Page, "请假时长必须大于0");
                return 0;
            }
            try
            {
                // The date box text, a space and the selected time value are joined, then parsed
                // together as one date and time.
                dafrom = Convert.ToDateTime(txt_startdate.Text + " " + ddl_starttime.SelectedValue);
                dato = Convert.ToDateTime(txt_enddate.Text + " " + ddl_endtime.SelectedValue);

                // Both ends must fall in the same calendar year, and the start must not be after
                // the end; equal times pass.
                if (dafrom.Year!=dato.Year)
                {
                    Helper.ResultAjax(this.Page, "请假无法跨年，如需跨年，请分开申请");
                    return 0;
                }
                if (dafrom>dato)
                {
                    Helper.ResultAjax(this.Page, "请假结束时间必须大于开始时间");
                    return 0;
                }
            }
            catch 
            {
                // Any parse failure of either date and time lands here.
                Helper.ResultAjax(this.Page, "时间格式不正确");
                return 0;
            }
            // Applicant fields come from the signed-in user and the rest from the form; status is
            // always "1" and attachments always empty here.
            object newid=AppformHelper.AddNewLeave(dafrom, dato, totalminutes, department, loginname, displayname, email, staffcode, maternitycheck, compassionateleave, annual, marriage_sz, maternity, maternity_sz, maternity_52, paternity, marriage, emergency, others, attachments, type, status, reason, applicantUID, applicantName, applicantMail, applicantstaffcode, currentuser, type_cn, type_en);

            // When the signed-in user files for someone else, the log text names both people.
            if (applicantName == txt_loginname.Text)
            {
                LogHelper.InsertLog(newid.ToString(), applicantDisplay, displayname + " 提交了一个新的请假申请ID为" + newid,"", AppType.leave);
            }
            else
                LogHelper.InsertLog(newid.ToString(), applicantDisplay, applicantDisplay + "为" + displayname + " 提交了一个新的请假申请ID为" + newid,"", AppType.leave);

            // int.Parse throws if the id returned by AddNewLeave is not an integer.
            return int.Parse(newid.ToString());
        }
    }
}
