using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DNHelper;

namespace Appleave.AppLeave
{
    /// <summary>
    /// 前端用户 - 申请请假
    /// </summary>
    public class ApplyNew : System.Web.UI.Page
    {
        protected Label lbl_bannertitle;
        protected TextBox txt_dept;
        protected TextBox txt_loginname;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected TextBox txt_displayname;
        protected RequiredFieldValidator cnnameRequiredFieldValidator;
        protected TextBox txt_email;
        protected TextBox txt_staffcode;
        protected RequiredFieldValidator rfv_staffcode;
        protected Literal lt_from;
        protected TextBox txt_startdate;
        protected DropDownList ddl_starttime;
        protected Literal lt_to;
        protected TextBox txt_enddate;
        protected DropDownList ddl_endtime;
        protected Literal lt_total;
        protected TextBox txt_hours;
        protected Literal lt_unit;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RadioButtonList rbl_leavetypes;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected Literal lt_attach;
        protected Label lbl_addattach;
        protected Literal lt_upload;
        protected Literal lt_reason;
        protected TextBox txt_reason;
        protected Button Button1;
        protected PlaceHolder pnl_batch_cn;
        protected PlaceHolder pnl_batch_en;

        public int uid = 0;
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            uid = UserHelper.GetUserId;
            if (!Page.IsPostBack)
            {
                string tip = "";
                if (isen)
                {
                    this.lbl_addattach.Text = "Add Attachment";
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
                tip = AppformBLLHelper.BindList(this.rbl_leavetypes, isen);
                ViewState["tip"] = tip;
                Helper.FillTimes(this.ddl_starttime);
                Helper.FillTimes(this.ddl_endtime);
                DataTable u = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + uid).Tables[0];
                if (u.Rows.Count > 0)
                {
                    DataRow o = u.Rows[0];
                    this.txt_loginname.Text = o["username"].ToString();
                    this.txt_displayname.Text = o["displayname"].ToString();
                    this.txt_email.Text = o["email"].ToString();
                    this.txt_staffcode.Text = o["staffcode"].ToString();
                    this.txt_dept.Text = o["department"].ToString();
                }
                try
                {

                    this.txt_startdate.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                    this.txt_enddate.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                    string sql = " select top 1 * from appform_workcalendar ";
                    DataSet ds = DBHelper.Instance.ExeDataSet(sql);
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        string start = dt.Rows[0]["dtfrom1"].ToString();
                        string end = dt.Rows[0]["dtto2"].ToString();
                        this.ddl_starttime.Items.FindByValue(start).Selected = true;
                        this.ddl_endtime.Items.FindByValue(end).Selected = true;
                    }
                    else
                    {
                        this.ddl_starttime.Items.FindByText("08:00").Selected = true;
                        this.ddl_endtime.Items.FindByText("17:00").Selected = true;
                    }
                }
                catch { }
                Page.RegisterClientScriptBlock("tip", "<script>" + tip + "</script>");
            }
        }

        protected void Button1_Click(object sender, EventArgs e)//申请请假
        {
            int id = DoLeave();
            if (id > 0)
            {
                if (isen)
                {
                    Helper.Result(this, "Successfull, please select next step", "appform_nextstep.aspx?id=" + id + "&init=1");
                }
                else
                {
                    Helper.Result(this, "提交成功，请选择下一步审批人员", "appform_nextstep.aspx?id=" + id + "&init=1");
                }
            }


        }
        public int DoLeave()
        {
            string uid2 = "";
            string username2 = "";
            string useremail2 = "";
            string displayname2 = "";
            string staffcode = "";
            string uploadurl = "";
            uploadurl = Request["hfatta_t123"].Trim();
            int loginuid = UserHelper.GetUserId;
            DataSet ds = DBHelper.Instance.ExeDataSet(" select * from users_users where uid=" + loginuid);
            uid2 = ds.Tables[0].Rows[0]["uid"].ToString();
            username2 = ds.Tables[0].Rows[0]["username"].ToString();
            useremail2 = ds.Tables[0].Rows[0]["email"].ToString();
            displayname2 = ds.Tables[0].Rows[0]["displayname"].ToString();
            staffcode = ds.Tables[0].Rows[0]["staffcode"].ToString();
            int timeslot = 0;

            string department = this.txt_dept.Text;
            string username = this.txt_loginname.Text;
            string displayname = this.txt_displayname.Text;
            string email = this.txt_email.Text;
            string staffcode2 = this.txt_staffcode.Text;
            DateTime dfrom = DateTime.Now;
            DateTime dto = DateTime.Now;
            dfrom = DateTime.Parse(this.txt_startdate.Text + " " + ddl_starttime.SelectedValue);
            dto = DateTime.Parse(this.txt_enddate.Text + " " + ddl_endtime.SelectedValue);
            string normal = "0";
            string annual = "0";
            string emergency = "0";
            string maternity = "0";
            string paternity = "0";
            string marriage = "0";
            string compassionate = "0";
            string jury = "0";
            string unpaidsick = "0";
            string unpaid = "0";
            string other = "0";
            switch (this.rbl_leavetypes.SelectedIndex)
            {
                case 0:
                    normal = "1";
                    break;
                case 1:
                    annual = "1";
                    break;
                case 2:
                    emergency = "1";
                    break;
                case 3:
                    maternity = "1";
                    break;
                case 4:
                    paternity = "1";
                    break;
                case 5:
                    marriage = "1";
                    break;
                case 6:
                    compassionate = "1";
                    break;
                case 7:
                    jury = "1";
                    break;
                case 8:
                    unpaidsick = "1";
                    break;
                case 9:
                    unpaid = "1";
                    break;
                case 10:
                    other = "1";
                    break;
            }
            string sickdoc = "";
            string leavetypeid = "";
            string status = "1";
            string reason = this.txt_reason.Text;
            string cntype = "";
            string entype = "";
            leavetypeid = rbl_leavetypes.SelectedItem.Value;
            DataRow row = DBHelper.Instance.ExeDataSet("select cnname, enname from appform_leavetypes where id=" + int.Parse(leavetypeid).ToString()).Tables[0].Rows[0];
            cntype = row["cnname"].ToString();
            entype = row["enname"].ToString();
            try
            {
                timeslot = int.Parse((float.Parse(this.txt_hours.Text) * 60).ToString());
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
            object leaveid = AppformHelper.AddNewLeave(dfrom, dto, timeslot, department, username, displayname,
                email, staffcode2, paternity, annual, normal, unpaidsick, maternity, marriage, compassionate, other, jury,
                emergency, unpaid, sickdoc, leavetypeid, status, reason, uid2, username2, useremail2, staffcode, uploadurl, cntype, entype);

            if (username2 == this.txt_loginname.Text)
            {
                if (isen)
                {
                    LogHelper.InsertLog(leaveid.ToString(), displayname2, this.txt_displayname.Text + " submit a new leave form ,ID is " + leaveid, "", AppType.leave);
                }
                else
                {
                    LogHelper.InsertLog(leaveid.ToString(), displayname2, this.txt_displayname.Text + " 提交了一个新的请假申请ID为" + leaveid, "", AppType.leave);
                }
            }
            else
            {

                if (isen)
                {
                    LogHelper.InsertLog(leaveid.ToString(), displayname2, displayname2 + " on behalf of " + this.txt_displayname.Text + " submit a new leave form, ID is " + leaveid, "", AppType.leave);
                }
                else
                {
                    LogHelper.InsertLog(leaveid.ToString(), displayname2, displayname2 + "为" + this.txt_displayname.Text + " 提交了一个新的请假申请ID为" + leaveid, "", AppType.leave);
                }
            }
            return int.Parse(leaveid.ToString());
        }
    }
}
