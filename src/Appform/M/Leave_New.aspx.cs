/*
 * Builds the leave application form for the signed-in user. On the first request one batched query
 * reads the leave types, the user's row and one work-calendar row. These fill the type drop-down,
 * the applicant literals, default start and end times, and the remaining annual-leave and
 * overtime-off figures. The annual-leave lookup reads lt_loginname and lt_staffcode, so the user
 * row must be bound before it. Postbacks rebind nothing, and the controls keep their view-state
 * values.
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
    public partial class Leave_New : System.Web.UI.Page
    {
        /// <summary>
        /// Set again on every request from UserHelper, so uid and username hold the signed-in user
        /// even on postback.
        /// </summary>
        public int uid = 0;
        public string username = "";
        /// <summary>
        /// Default start and end text for the form, in "yyyy-MM-dd HH:mm" form. They are filled
        /// only on the first request and stay empty on postback.
        /// </summary>
        public string initdt1 = "";
        public string initdt2 = "";


        protected void Page_Load(object sender, EventArgs e)
        {
            uid = UserHelper.GetUserId;
            username = UserHelper.GetUserName;
            if (LngHelper.IsEn)
            {
                lt_submits.Text = "Submit";
            }

            if (!Page.IsPostBack)
            {

                // The three statements return three result sets in this order, and the code below
                // reads them as Tables[0], [1] and [2]. Reordering the statements changes which
                // table each index gets.
                string strsql = " select  id, cnname from dbo.appform_leavetypes ; ";
                strsql += " select * from users_users where uid=" + uid.ToString() + "; ";
                //查询相应班次的工作时间 
                strsql += " select top 1 * from appform_workcalendar  ";

                DataSet ds = DBHelper.Instance.ExeDataSet(strsql);


                ddl_type.DataSource = ds.Tables[0];
                ddl_type.DataTextField = "cnname";
                ddl_type.DataValueField = "id";
                ddl_type.DataBind();

                DataTable dt = ds.Tables[1];
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    lt_loginname.Text = dr["username"].ToString();
                    lt_displayname.Text = dr["displayname"].ToString();
                    lt_email.Text = dr["email"].ToString();
                    lt_staffcode.Text = dr["staffcode"].ToString();
                    lt_dept.Text = dr["department"].ToString();
                }

                DataTable dt1 = ds.Tables[2];
                if (dt1.Rows.Count > 0)
                {
                    // Substring(0, 5) keeps hours and minutes of the time text, for example
                    // "08:30:00" becomes "08:30". It throws if the text is shorter than five
                    // characters.
                    initdt1 = DateTime.Now.ToString("yyyy-MM-dd ") + dt1.Rows[0]["dtfrom1"].ToString().Substring(0, 5);
                    initdt2 = DateTime.Now.ToString("yyyy-MM-dd ") + dt1.Rows[0]["dtto2"].ToString().Substring(0, 5);

                }
                else
                {
                    // With no calendar row, the defaults are 08:00 to 17:00 today.
                    initdt1 = DateTime.Now.ToString("yyyy-MM-dd 08:00");
                    initdt2 = DateTime.Now.ToString("yyyy-MM-dd 17:00");
                }

                //计算年假
                // 返回 剩余日期$已休日期
                string leaveremain = AppformHelper.GetAnnualHour(DateTime.Now.Year, lt_loginname.Text, lt_staffcode.Text);
                // Part 0 is the remaining annual leave in days. Times 8 turns it into hours, so
                // "2.5" shows as "20.0". A non-numeric part makes float.Parse throw.
                string wdayoff = leaveremain.Split('$')[0];
                lt_remain.Text = (float.Parse(wdayoff) * 8).ToString("0.0");

                //计算加班换休。
                float remaindayoff = AppformBLLHelper.GetWorkingDayOff(lt_staffcode.Text);
                lt_workingdayoff.Text = remaindayoff.ToString("0.0");
            }
        }


    }
}
