/*
 * Serves a page that builds and submits a new leave form. On the first load it localises the
 * captions, binds the leave types, whose client script tip is kept in ViewState, and prefills the
 * applicant fields from the current user. Dates default to the next day, and the times come from
 * the user's work calendar, then the default calendar, then 08:00 to 17:00. On submit,
 * Button1_Click checks the annual leave balance for the first leave type. DoLeave then validates
 * the hours and times, stores the form and logs it, and a positive id sends the user to the
 * next-step page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Linq;
using System.Web.SessionState;

namespace Appleave.AppLeave
{
    public partial class ApplyNew : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {

            isen = LngHelper.IsEn;

            uid = UserHelper.GetUserId;
            if (!this.Page.IsPostBack)
            {
                string tip = "";
                if (isen)
                {
                    lbl_addattach.Text = "Add Attachment";
                    this.lt_upload.Text = "Upload";
                    this.lbl_bannertitle.Text = "New Leave Form";
                    this.lbl_bannertitle.CssClass = "bannerTextEn";
                    this.lt_from.Text = "From";
                    this.lt_to.Text = "To&nbsp;&nbsp;&nbsp;&nbsp;";
                    this.lt_total.Text = "Total";
                    this.lt_unit.Text = "Hour(s)";
                    this.lt_reason.Text = "Reason";
                    this.Button1.Text = "Submit";
                    this.rfv_staffcode.ErrorMessage = "Must fill staffcode";
                    this.RequiredFieldValidator4.ErrorMessage = "Please select a leave type";
                    this.pnl_batch_cn.Visible = false;

                }
                else
                {
                    this.pnl_batch_en.Visible = false;
                }
                // BindList fills the radio list and returns script text. It is kept in ViewState
                // and written out as a script block at the end of the first load.
                tip = AppformBLLHelper.BindList(rbl_leavetypes, isen);
                this.ViewState["tip"] = tip;

                Helper.FillTimes(ddl_starttime);
                Helper.FillTimes(ddl_endtime);



                // Prefills from the logged-in user. These textboxes are what DoLeave later stores
                // as the applicant, so they may name someone other than the submitter.
                DataTable dtUser = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + uid).Tables[0];
                if (dtUser.Rows.Count > 0)
                {
                    DataRow dr = dtUser.Rows[0];
                    this.txt_loginname.Text = dr["username"].ToString();
                    this.txt_displayname.Text = dr["displayname"].ToString();
                    this.txt_email.Text = dr["email"].ToString();
                    this.txt_staffcode.Text = dr["staffcode"].ToString();
                    this.txt_dept.Text = dr["department"].ToString();

                }


                // Both dates default to one day after the server's current date.
                txt_startdate.Text = DateTime.Now.AddDays(+1).ToString("yyyy-MM-dd");
                txt_enddate.Text = DateTime.Now.AddDays(+1).ToString("yyyy-MM-dd");

                try
                {
                    // The staff code comes from the textbox just filled, so it is empty if the
                    // user row was not found.
                    object calid = DBHelper.Instance.ExeScalar("select calid from users_users where StaffCode='" + this.txt_staffcode.Text.Replace("'", "''") + "'");
                    // Fallback chain: the user's own calendar, then the calendar flagged
                    // isdefault=1, then -1, which selects the fixed 08:00/17:00 times below.
                    if (calid == null || calid == DBNull.Value)
                    {
                        calid = DBHelper.Instance.ExeScalar(" select id from appform_workcalendar where isdefault=1 ");
                        if (calid == null || calid == DBNull.Value)
                        {
                            calid = -1;
                        }
                    }
                    if (int.Parse(calid.ToString()) > 0)
                    {
                        string sql = " select * from appform_workcalendar  where  id=" + calid;
                        DataSet ds = DBHelper.Instance.ExeDataSet(sql);

                        DataTable dt1 = ds.Tables[0];
                        if (dt1.Rows.Count > 0)
                        {
                            string dtfrom1 = dt1.Rows[0]["dtfrom1"].ToString();
                            string dtto2 = dt1.Rows[0]["dtto2"].ToString();
                            // If a calendar time is not among the dropdown values, FindByValue
                            // returns null. The exception is swallowed by the empty catch, so the
                            // dropdown keeps its first item selected.
                            ddl_starttime.Items.FindByValue(dtfrom1).Selected = true;
                            ddl_endtime.Items.FindByValue(dtto2).Selected = true;
                        }
                        else
                        {
                            ddl_starttime.Items.FindByText("08:00").Selected = true;
                            ddl_endtime.Items.FindByText("17:00").Selected = true;
                        }
                    }
                    else
                    {
                        ddl_starttime.Items.FindByText("08:00").Selected = true;
                        ddl_endtime.Items.FindByText("17:00").Selected = true;
                    }
                }
                catch
                {
                }
                // Emits the leave type tip as a client script block, registered once under the key
                // "tip".
                this.Page.RegisterClientScriptBlock("tip", "<script>" + tip + "</script>");
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            //检查是不是可以申请年假。
            // What does not parse is refused by DoLeave with its message.
            DateTime startdate;
            // A date that fails to parse leaves DateTime.MinValue, so the balance is looked up for
            // year 1.
            DateTime.TryParse(this.txt_startdate.Text, out startdate);
            // GetAnnualHour's result is split at '$'; the first part is the remaining annual
            // balance in days.
            string annhours = AppformHelper.GetAnnualHour(startdate.Year, this.txt_loginname.Text, this.txt_staffcode.Text);
            string normal = annhours.Split('$')[0];
            string batch = annhours.Split('$')[1];
            float hours;
            float.TryParse(this.txt_hours.Text, out hours);
            // Only index 0 is checked against the balance, at 8 hours per day. With a balance of
            // "3", up to 24 hours pass and 25 are refused.
            if (this.rbl_leavetypes.SelectedIndex == 0)
            {
                if (hours > float.Parse(normal) * 8)
                {
                    if (isen)
                    {
                        Helper.Result(this, "Annual leave is not enough，you remain " + float.Parse(normal) +" days.");
                    }
                    else 
                    {
                        Helper.Result(this, "年休假不足，您还有" + float.Parse(normal) + "天年休假");
                    }
                    
                    return;
                }
            }
            // DoLeave returns 0 after showing its own message on any refusal, and the new form id
            // otherwise.
            int id = DoLeave();
            if (id > 0)
            {
                if (isen)
                {
                    // init=1 is passed with the new id to the next-step page, where the first
                    // approver is chosen.
                    Helper.Result(this, "Successfull, please select next step", "../../Appform/Appform/appform_nextstep.aspx?id=" + id + "&init=1");
                }
                else
                {
                    Helper.Result(this, "提交成功，请选择下一步审批人员", "../../Appform/Appform/appform_nextstep.aspx?id=" + id + "&init=1");
                }
            }
        }

        public int DoLeave()
        {
            string uid = "";
            string user = "";
            string email = "";
            string disname = "";
            string staffcode = "";
            // Posted attachment value, trimmed and passed to AddNewLeave as attach.
            string attach = Request["hfatta_t123"].Trim();
            // The submitter is reloaded from the logged-in id, separately from the applicant
            // textboxes. The two are compared at the end to choose the log wording.
            DataSet dsUser = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + UserHelper.GetUserId);
            if (dsUser.Tables[0].Rows.Count > 0)
            {
                uid = dsUser.Tables[0].Rows[0]["uid"].ToString();
                user = dsUser.Tables[0].Rows[0]["username"].ToString();
                email = dsUser.Tables[0].Rows[0]["email"].ToString();
                disname = dsUser.Tables[0].Rows[0]["displayname"].ToString();
                staffcode = dsUser.Tables[0].Rows[0]["staffcode"].ToString();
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
            int total = 0;


            string dept = txt_dept.Text;
            string loginname = txt_loginname.Text;
            string displayname = txt_displayname.Text;
            string emailaddress = txt_email.Text;
            string str_staffcode = txt_staffcode.Text;

            DateTime dtfrom = DateTime.Now;
            DateTime dtto = DateTime.Now;
            string leavetype1 = "0";
            string leavetype2 = "0";
            string leavetype3 = "0";
            string leavetype4 = "0";
            string leavetype5 = "0";
            string leavetype6 = "0";
            string leavetype7 = "0";
            string leavetype8 = "0";
            string leavetype9 = "0";
            string leavetype10 = "0";
            string leavetype11 = "0";
            // Only the flag for the selected index becomes "1": index 3 sets leavetype4. With no
            // selection all flags stay "0".
            switch (rbl_leavetypes.SelectedIndex)
            {
                case 0:
                    leavetype1 = "1";
                    break;
                case 1:
                    leavetype2 = "1";
                    break;
                case 2:
                    leavetype3 = "1";
                    break;
                case 3:
                    leavetype4 = "1";
                    break;
                case 4:
                    leavetype5 = "1";
                    break;
                case 5:
                    leavetype6 = "1";
                    break;
                case 6:
                    leavetype7 = "1";
                    break;
                case 7:
                    leavetype8 = "1";
                    break;
                case 8:
                    leavetype9 = "1";
                    break;
                 case 9:
                    leavetype10= "1";
                    break;
                case 10:
                    leavetype11 = "1";
                    break;
            }


            string attachments = "";
            string leavetypeid = "";
            string process = "1";
            string reason = txt_reason.Text;
            string cnleavetype = "";
            string enleavetype = "";
            leavetypeid = rbl_leavetypes.SelectedItem.Value;

            // Chinese and English names of the chosen type are stored with the form.
            DataRow dr = DBHelper.Instance.ExeDataSet("select cnname, enname from appform_leavetypes where id=" + int.Parse(leavetypeid)).Tables[0].Rows[0];
            cnleavetype = dr["cnname"].ToString();
            enleavetype = dr["enname"].ToString();



            try
            {
                // Hours become minutes through float multiplication and int.Parse of the text.
                // "2.5" gives 150 and "0.25" gives 15. "0.01" gives "0.6", which int.Parse
                // rejects, and the catch shows the hours message.
                total = int.Parse((float.Parse(this.txt_hours.Text) * 60).ToString());
            }
            catch
            {
                if (isen)
                {
                    Helper.ResultAjax(this, "Can not parse leave time");
                }
                else 
                {
                    Helper.ResultAjax(this, "请假小时数必须是0.5倍小数或者整数");
                }
                return 0;
            }
            // Zero or negative minutes are refused, which covers inputs such as "0" and "-1".
            if (total <= 0)
            {
                if (isen)
                {
                    Helper.ResultAjax(this, "Leave hours must greater 0 ");
                }
                else 
                {
                    Helper.ResultAjax(this, "请假时长必须大于0");
                }
                return 0;
            }

            try
            {
                // Each date textbox is joined with its time dropdown value, so a bad date or empty
                // time lands in the catch below.
                dtfrom = Convert.ToDateTime(this.txt_startdate.Text + " " + ddl_starttime.SelectedValue);
                dtto = Convert.ToDateTime(this.txt_enddate.Text + " " + ddl_endtime.SelectedValue);
                // Start and end must fall in the same calendar year. Equal start and end times
                // pass, because the order check below is strict.
                if (dtfrom.Year != dtto.Year)
                {
                    if (isen)
                    {
                        Helper.ResultAjax(this, "Apply Leave can not cross year, split twice if need.");
                    }
                    else 
                    {
                        Helper.ResultAjax(this, "请假无法跨年，如需跨年，请分开申请");
                    }
                    return 0;
                }
                if (dtfrom > dtto)
                {
                    if (isen)
                    {
                        Helper.ResultAjax(this, "End Time must be great Begin Time");
                    }
                    else
                    {
                        Helper.ResultAjax(this, "请假结束时间必须大于开始时间");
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



            // The flags are passed in a non-numeric order, starting with leavetype5, 2, 1, 9; keep
            // this order aligned with AddNewLeave's parameters when editing.
            object id = AppformHelper.AddNewLeave(dtfrom, dtto, total, dept, loginname, displayname, emailaddress, str_staffcode, leavetype5, leavetype2, leavetype1, leavetype9, leavetype4, leavetype6, leavetype7,
                leavetype11, leavetype8, leavetype3, leavetype10, attachments, leavetypeid, process, reason, uid, user, email, staffcode, attach, cnleavetype, enleavetype);

            // When the submitter's login differs from the applicant textbox, the log entry says
            // the form was filed on the applicant's behalf.
            if (user == txt_loginname.Text)
            {
                if (isen)
                {
                    LogHelper.InsertLog(id.ToString(), disname, this.txt_displayname.Text + " submit a new leave form ,ID is " + id, "", AppType.leave);
                }
                else 
                {
                    LogHelper.InsertLog(id.ToString(), disname, this.txt_displayname.Text + " 提交了一个新的请假申请ID为" + id, "", AppType.leave);
                }
            }
            else
            {
                if (isen)
                {
                    LogHelper.InsertLog(id.ToString(), disname, disname + " on behalf of " + this.txt_displayname.Text + " submit a new leave form, ID is " + id, "", AppType.leave);
                }
                else
                {
                    LogHelper.InsertLog(id.ToString(), disname, disname + "为" + this.txt_displayname.Text + " 提交了一个新的请假申请ID为" + id, "", AppType.leave);
                }
            }

            // The id returned by AddNewLeave is converted through its text form, so Button1_Click
            // receives an int.
            return int.Parse(id.ToString());
        }
    }


}
