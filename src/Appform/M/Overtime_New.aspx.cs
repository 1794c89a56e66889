/*
 * Shows the overtime form and saves a submitted overtime request. The first request fills the
 * applicant literals from the user's row, switches labels to English when needed and sets default
 * times. On submit, DoOvertime reads the applicant back from those literals (kept in view state),
 * the radio buttons, and the posted "total", "dt1" and "dt2" fields. It then stores the request
 * and logs it, and the click handler sends the user on to choose the next approver.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace Appform.M
{
    public partial class Overtime_New : System.Web.UI.Page
    {
        /// <summary>
        /// Default times, set only on the first request.
        /// </summary>
        public string initdt1 = "";
        public string initdt2 = "";
        public int uid = 0;
        public string username = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            uid = UserHelper.GetUserId;
            username = UserHelper.GetUserName;
            if (!Page.IsPostBack)
            {

                DataTable dt = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + uid.ToString()).Tables[0];
                // English captions are set only on the first request and survive postbacks through
                // view state.
                if (LngHelper.IsEn)
                {

                    cb_ot_normal.Text = "Working days overtime";
                    cb_ot_week.Text = "Weekend overtime";
                    cb_ot_holiday.Text = "Holidays overtime";
                    cb_pay_pay.Text = "Pay salary";
                    cb_pay_leave.Text = "Working days off";

                    btn_submit.Text = "Submit";
                }
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    lt_loginname.Text = dr["username"].ToString();
                    lt_displayname.Text = dr["displayname"].ToString();
                    lt_email.Text = dr["email"].ToString();
                    lt_staffcode.Text = dr["staffcode"].ToString();
                    lt_dept.Text = dr["department"].ToString();
                }

                // initdt1 is the current hour with minutes set to zero. initdt2 is 17:00 on the
                // day two hours from now. At 10:40 this gives 10:00 and 17:00 today. At 23:10 it
                // gives 23:00 today and 17:00 the next day.
                try
                {
                    //获取当前时间
                    initdt1 = DateTime.Now.ToString("yyyy-MM-dd HH:00");
                    initdt2 = DateTime.Now.AddHours(2).ToString("yyyy-MM-dd 17:00");
                }
                catch { }
            }
        }

        /// <summary>
        /// A zero id means DoOvertime has already sent an error message, so no redirect is made.
        /// </summary>
        protected void btn_submit_Click(object sender, EventArgs e)
        {
            int overtimeid = DoOvertime();
            if (overtimeid > 0)
            {
                Helper.Result(this, "提交成功，请选择下一步审批人员", "appform_nextstep.aspx?t=o&id=" + overtimeid + "&init=1");
            }
        }


        /// <summary>
        /// Returns the new overtime id, or 0 after sending a validation message. The applicant data
        /// comes from the literals filled on the first request, not from the database.
        /// </summary>
        public int DoOvertime()
        {

            //申请人信息
            int appuid = uid;
            string appusername = "";
            string appemail = "";
            string appdisplayname = "";
            string appstaffcode = "";

            appusername = lt_loginname.Text;
            appemail = lt_email.Text;
            appdisplayname = lt_displayname.Text;
            appstaffcode = lt_staffcode.Text;




            string dept = lt_dept.Text;
            string username = lt_loginname.Text;
            string displayname = lt_displayname.Text;
            string email = lt_email.Text;
            string staffcode = lt_staffcode.Text;

            string overtimetype = "";
            string paytype = "";


            // The checks run in order, so if several were checked the later one wins: weekend over
            // holiday over normal. With none checked the type stays empty.
            if (cb_ot_normal.Checked)
            {
                overtimetype = "平常加班";
            }
            if (cb_ot_holiday.Checked)
            {
                overtimetype = "节假日加班";
            }
            if (cb_ot_week.Checked)
            {
                overtimetype = "周末加班";
            }

            // Same rule for pay type: leave-in-lieu wins over pay, and none checked leaves it
            // empty.
            if (cb_pay_pay.Checked)
            {
                paytype = "支付加班费";
            }
            if (cb_pay_leave.Checked)
            {
                paytype = "调休";
            }
            DateTime dt1 = DateTime.Now;
            DateTime dt2 = DateTime.Now;

            int totalhours = 0;
            string process = "1";
            string reason = txt_reason.Text;
            try
            {
                // The posted hours are stored as minutes. 1.5 becomes "90" and parses. 0.33 gives
                // 19.8, which int.Parse rejects, so the message is sent. A missing "total" also
                // lands in the catch.
                totalhours = int.Parse((float.Parse(Request["total"]) * 60).ToString());
            }
            catch
            {
                Helper.ResultAjax(this, "加班小时数必须是整数");
                return 0;
            }
            try
            {
                dt1 = Convert.ToDateTime(Request["dt1"]);
                dt2 = Convert.ToDateTime(Request["dt2"]);
                // Equal start and end times pass. Only a start later than the end is refused.
                if (dt1 > dt2)
                {
                    Helper.ResultAjax(this, "加班结束时间必须大于开始时间");
                    return 0;
                }
            }
            catch
            {
                Helper.ResultAjax(this, "时间格式不正确");
                return 0;
            }


            object olistid = AppformHelper.AddNewOvertime(dept, username, displayname, email, staffcode, dt1, dt2, totalhours, reason, process, appuid, appusername, appemail, appstaffcode, overtimetype, paytype);
            LogHelper.InsertLog(olistid.ToString(), appusername, appusername + " 提交了一个新的加班申请ID为" + olistid, "", AppType.overtime);

            // The helper's returned id is parsed as an int, so a non-numeric id would throw here.
            return int.Parse(olistid.ToString());
        }


    }
}
