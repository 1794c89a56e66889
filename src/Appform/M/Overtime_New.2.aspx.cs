using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Appform;
namespace Appform.M
{
    public class Overtime_New : System.Web.UI.Page
    {
        protected Literal lt_dept;
        protected Literal lt_loginname;
        protected Literal lt_displayname;
        protected Literal lt_email;
        protected Literal lt_staffcode;
        protected RadioButton cb_ot_normal;
        protected RadioButton cb_ot_week;
        protected RadioButton cb_ot_holiday;
        protected RadioButton cb_pay_pay;
        protected RadioButton cb_pay_leave;
        protected TextBox txt_reason;
        protected Button btn_submit;

        public string initdt1 = "";
        public string initdt2 = "";
        public int uid = 0;
        public string username = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            this.uid = UserHelper.GetUserId ;
            this.username = UserHelper.GetUserName;

            if (!this.Page.IsPostBack)
            {
                DataTable dt = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + this.uid).Tables[0];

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
                    DataRow row = dt.Rows[0];
                    lt_loginname.Text = row["username"].ToString();
                    lt_displayname.Text = row["displayname"].ToString();
                    lt_email.Text = row["email"].ToString();
                    lt_staffcode.Text = row["staffcode"].ToString();
                    lt_dept.Text = row["department"].ToString();
                }

                try
                {
                    initdt1 = DateTime.Now.ToString("yyyy-MM-dd HH:00");
                    initdt2 = DateTime.Now.AddHours(2).ToString("yyyy-MM-dd 17:00");
                }
                catch { }
            }


        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            int id = DoOvertime();
            if (id > 0)
            {
                Helper.Result(this, "提交成功，请选择下一步审批人员", "appform_nextstep.aspx?t=o&id=" + id + "&init=1");
            }
        }

        public int DoOvertime()
        {
            int userid = uid;
            string loginname = lt_loginname.Text;
            string email = lt_email.Text;
            string displayname = lt_displayname.Text;
            string staffcode = lt_staffcode.Text;
            string department = lt_dept.Text;
            string ottype = "";
            string paytype = "";

            if (cb_ot_normal.Checked)
            {
                ottype = "平常加班";
            }
            if (cb_ot_holiday.Checked)
            {
                ottype = "节假日加班";
            }
            if (cb_ot_week.Checked)
            {
                ottype = "周末加班";
            }
            if (cb_pay_pay.Checked)
            {
                paytype = "支付加班费";
            }
            if (cb_pay_leave.Checked)
            {
                paytype = "调休";
            }

            DateTime begintime = DateTime.Now;
            DateTime endtime = DateTime.Now;
            int totalminutes = 0;
            string process = "1";
            string reason = txt_reason.Text;

            try
            {
                totalminutes = int.Parse((float.Parse(Request["total"]) * 60).ToString());
            }
            catch
            {
                Helper.ResultAjax(this, "加班小时数必须是整数");
                return 0;
            }

            try
            {
                begintime = Convert.ToDateTime(Request["dt1"]);
                endtime = Convert.ToDateTime(Request["dt2"]);
                if (begintime > endtime)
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

            object obj = AppformHelper.AddNewOvertime(department, loginname, displayname, email, staffcode, begintime, endtime, totalminutes, reason, process, userid, loginname, email, staffcode, ottype, paytype);
            LogHelper.InsertLog(obj.ToString(), loginname, loginname + " 提交了一个新的加班申请ID为" + obj, "", AppType.overtime);
            return int.Parse(obj.ToString());
        }
    }
}
