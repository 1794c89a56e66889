/*
 * Takes a mobile leave request. The click handler checks annual-leave hours against the balance
 * shown on the page. DoLeave then validates the posted hours and times, saves attachments through
 * SaveAttach, looks up the type's names, and adds the request with a log entry. DoLeave returns
 * the new id, or 0 after showing its own message, so the handler moves on to choosing an approver
 * only for a positive id.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data;
using Appform;
using System.Data.SqlClient;
using DNHelper;

namespace Appform.M
{
    public partial class Leave_New : System.Web.UI.Page
    {
        protected Button btn_submit;

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            string dt1 = Request["dt1"];
            string dt2 = Request["dt2"];
            string total = Request["total"];
            // What does not parse is refused by DoLeave with its message.
            DateTime begin;
            DateTime.TryParse(dt1, out begin);
            float hours;
            // A total that does not parse leaves hours at 0, so it passes the balance check below
            // and DoLeave rejects it.
            float.TryParse(total, out hours);
            string remain = lt_remain.Text;

            if (ddl_type.SelectedIndex == 0)
            {
                // Only the first leave type is checked against the balance; lt_remain must hold a
                // number or float.Parse throws.
                if (hours > float.Parse(remain))
                {
                    // The balance is in hours and is shown in days of 8 hours: 20 remaining hours
                    // shows 2.5 days.
                    Helper.Result(this, "年休假不足，您还有" + float.Parse(remain) / 8 + "天年休假", "leave_new.aspx");
                    return;
                }
            }

            int id = DoLeave();
            if (id > 0)
            {
                Helper.Result(this, "提交成功，请选择下一步审批人员", "appform_nextstep.aspx?id=" + id + "&init=1");
            }
        }




        public string SaveAttach()
        {
            StringBuilder sb = new StringBuilder();
            string allow_ext = Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString();
            string datapath = "../uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";
            string path = System.Web.HttpContext.Current.Server.MapPath(datapath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }



            for (int i = 0; i < System.Web.HttpContext.Current.Request.Files.Count; i++)
            {

                HttpPostedFile file = System.Web.HttpContext.Current.Request.Files[i];
                if (file.FileName != "")
                {

                    string name = Path.GetFileName(file.FileName);

                    // This is the lower-cased extension with its dot, compared below without the
                    // dot against the list split on '.'. A list ".jpg.pdf" splits to "", "jpg",
                    // "pdf". An empty extension is refused first, since Substring(1) of "" would
                    // throw.
                    string ext = Path.GetExtension(file.FileName).ToLower();
                    string newname = Guid.NewGuid().ToString() + ext;
                    // The extension must be one of the list's, whole.
                    if (ext != "" && Array.IndexOf(allow_ext.ToLower().Split('.'), ext.Substring(1)) >= 0)
                    {
                        file.SaveAs(Server.MapPath(datapath + newname));

                        // Each saved file adds a link to the returned HTML, pointing at its GUID
                        // name, with the original name HTML-encoded as the text.
                        sb.Append(" <a href=\"" + datapath + newname + "\">" + HttpUtility.HtmlEncode(name) + "</a>");
                    }


                }

            }
            return sb.ToString();
        }



        public int DoLeave()
        {
            string suserid = uid.ToString();
            string loginname = lt_loginname.Text;
            string email = lt_email.Text;
            string displayname = lt_displayname.Text;
            string staffcode = lt_staffcode.Text;
            string department = lt_dept.Text;
            int totalhour = 0;
            DateTime begintime = DateTime.Now;
            DateTime endtime = DateTime.Now;
            string at1 = "0";
            string at2 = "0";
            string at3 = "0";
            string at4 = "0";
            string at5 = "0";
            string at6 = "0";
            string at7 = "0";
            string at8 = "0";
            string at9 = "0";
            string at10 = "0";
            string at11 = "0";

            // Exactly one of the eleven flags becomes "1", chosen by the list position of the
            // selected type; an index past 10 leaves all at "0".
            switch (ddl_type.SelectedIndex)
            {
                case 0: at1 = "1"; break;
                case 1: at2 = "1"; break;
                case 2: at3 = "1"; break;
                case 3: at4 = "1"; break;
                case 4: at5 = "1"; break;
                case 5: at6 = "1"; break;
                case 6: at7 = "1"; break;
                case 7: at8 = "1"; break;
                case 8: at9 = "1"; break;
                case 9: at10 = "1"; break;
                case 10: at11 = "1"; break;
            }

            string pid = "";
            string type = "";
            string process = "1";
            string reason = txt_reason.Text;
            string ltname = "";
            string ltvalue = "";
            string attach = SaveAttach();

            // The selected value is an appform_leavetypes id; int.Parse throws on a non-number and
            // Rows[0] throws when no such row exists.
            type = ddl_type.SelectedItem.Value;
            DataRow typerow = DBHelper.Instance.ExeDataSet("select cnname, enname from appform_leavetypes where id=" + int.Parse(type)).Tables[0].Rows[0];
            ltname = typerow["cnname"].ToString();
            ltvalue = typerow["enname"].ToString();

            try
            {
                // totalhour ends up holding minutes. 1.5 hours gives 90, while 0.01 hours gives
                // 0.6, whose text int.Parse rejects, so only totals worth whole minutes pass.
                float minutes = float.Parse(Request["total"]) * 60;
                totalhour = int.Parse(minutes.ToString());
            }
            catch
            {
                Helper.ResultAjax(this, "请假小时数必须是0.5倍小数或者整数");
                return 0;
            }

            if (totalhour <= 0)
            {
                Helper.ResultAjax(this, "请假时长必须大于0");
                return 0;
            }

            try
            {
                begintime = Convert.ToDateTime(Request["dt1"]);
                endtime = Convert.ToDateTime(Request["dt2"]);
                // Start and end must share a year, and the end may equal but not precede the
                // start; unreadable text makes Convert.ToDateTime throw into the catch.
                if (begintime.Year != endtime.Year)
                {
                    Helper.ResultAjax(this, "请假无法跨年，如需跨年，请分开申请");
                    return 0;
                }
                if (begintime > endtime)
                {
                    Helper.ResultAjax(this, "请假结束时间必须大于开始时间");
                    return 0;
                }
            }
            catch
            {
                Helper.ResultAjax(this, "时间格式不正确");
                return 0;
            }

            // The flags are passed out of their numeric order, so reordering them changes which
            // argument each leave type sets; login name, email and staff code go in twice.
            object id = AppformHelper.AddNewLeave(begintime, endtime, totalhour, department, loginname, displayname, email, staffcode,
                at5, at2, at1, at9, at4, at6, at7, at11, at8, at3, at10,
                pid, type, process, reason, suserid, loginname, email, staffcode, attach, ltname, ltvalue);

            LogHelper.InsertLog(id.ToString(), displayname, lt_displayname.Text + " 提交了一个新的请假申请ID为" + id, "", AppType.leave);
            return int.Parse(id.ToString());
        }
    }
}
