/*
 * Receives the leave form posted by script and answers with a bare number: the new leave id, or 0
 * when the request is refused. Only POST is handled. The posted applicant must match the session
 * user by uid, username and staff code before DoLeave runs. DoLeave turns the posted dates,
 * leave-type index and hours into the values AddNewLeave takes. It stores the leave, writes a log
 * entry and returns the id that Page_Load writes out.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace Appform.m.ajax
{
    public partial class leave_new_post : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.HttpMethod.ToUpper() == "POST")
            {
                string dt1 = Request["dt1"];
                string dt2 = Request["dt2"];
                string total = Request["total"];

                // What does not parse is refused by DoLeave.
                DateTime dt_1;
                DateTime.TryParse(dt1, out dt_1);
                float fl_total;
                float.TryParse(total, out fl_total);

                // A missing attachment field becomes an empty string rather than null.
                string attach = Request["attach"] ?? "";

                // The form is the signed-in user's own: the identity posted must be theirs.
                if (Request["appuid"] != UserHelper.GetUserId.ToString() || DBHelper.Instance.ExeScalar(" select uid from users_users where uid=@uid and username=@username and staffcode=@staffcode",
                    new SqlParameter[] { new SqlParameter("@uid", UserHelper.GetUserId), new SqlParameter("@username", Request["appusername"] ?? ""), new SqlParameter("@staffcode", Request["appstaffcode"] ?? "") }) == null)
                {
                    Response.Write(0);
                    return;
                }

                // int.Parse throws if "appindex" is missing or not a number. The same posted name,
                // display name, email and staff code are passed both as the applicant and as the
                // leave owner.
                int lid = DoLeave(Request["appuid"],
                    Request["appusername"],
                    Request["appemail"],
                    Request["appdisplayname"],
                    Request["appstaffcode"],
                    Request["appdept"],
                    Request["appusername"],
                    Request["appdisplayname"],
                    Request["appemail"],
                    Request["appstaffcode"],
                    int.Parse(Request["appindex"]),
                    Request["reason"],
                    attach,
                    Request["apptext"],
                    Request["total"],
                    Request["dt1"],
                    Request["dt2"]
                    );

                Response.Write(lid);
            }
            else
            {
                Response.Write(0);
            }
        }

        /// <summary>
        /// Returns the new leave id, or 0 after an error message when the hours do not parse.
        /// </summary>
        public int DoLeave(string appuid,
                    string appusername,
                    string appemail,
                    string appdisplayname,
                    string appstaffcode,
                    string department,
                    string username,
                    string displayname,
                    string email,
                    string staffcode,
                    int appIndex,
                    string reason,
                    string attach,
                    string apptext,
                    string total,
                    string dt1,
                    string dt2)
        {
            int totalhours = 0;
            // A date that does not parse falls back to the current time.
            DateTime dtime1 = DateTime.Now;
            DateTime dtime2 = DateTime.Now;
            DateTime parsed;
            if (DateTime.TryParse(dt1, out parsed))
            {
                dtime1 = parsed;
            }
            if (DateTime.TryParse(dt2, out parsed))
            {
                dtime2 = parsed;
            }

            // Eleven flags, one per leave type. An appIndex from 1 to 11 sets exactly one flag to
            // "1", and any other value leaves all of them "0".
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

            switch (appIndex - 1)
            {
                case 0: leavetype1 = "1"; break;
                case 1: leavetype2 = "1"; break;
                case 2: leavetype3 = "1"; break;
                case 3: leavetype4 = "1"; break;
                case 4: leavetype5 = "1"; break;
                case 5: leavetype6 = "1"; break;
                case 6: leavetype7 = "1"; break;
                case 7: leavetype8 = "1"; break;
                case 8: leavetype9 = "1"; break;
                case 9: leavetype10 = "1"; break;
                case 10: leavetype11 = "1"; break;
            }

            string files = "";
            string process = "1";
            string cnleavetype = "";
            string enleavetype = "";

            // Reads the Chinese and English type names for the chosen index. Rows[0] throws if no
            // type has that id.
            string strsql = "select cnname, enname from appform_leavetypes where id=" + appIndex.ToString();
            DataTable leavetypes = DBHelper.Instance.ExeDataSet(strsql).Tables[0];
            cnleavetype = leavetypes.Rows[0]["cnname"].ToString();
            enleavetype = leavetypes.Rows[0]["enname"].ToString();

            try
            {
                // Hours become minutes, for example "3.5" becomes 210. A value whose minutes are
                // not a whole number, such as 0.33, fails int.Parse and gets the message.
                totalhours = int.Parse((float.Parse(total) * 60).ToString());
            }
            catch
            {
                Helper.ResultAjax(this, "请假小时数必须是0.5倍小数或者整数");
                return 0;
            }


            // The flags are passed in the order 5, 2, 1, 9, 4, 6, 7, 11, 8, 3, 10. The helper's
            // parameter order decides which stored column each flag reaches, so keep this order
            // when editing either side.
            object id = AppformHelper.AddNewLeave(dtime1, dtime2, totalhours, department, username, displayname,
            email, staffcode, leavetype5, leavetype2, leavetype1, leavetype9, leavetype4, leavetype6, leavetype7, leavetype11,
            leavetype8, leavetype3, leavetype10, files, apptext, process, reason,
            appuid, appusername, appemail, appstaffcode, attach, cnleavetype, enleavetype);
            // The log records appdisplayname as the actor, while the message text uses
            // displayname. Both come from the same posted field.
            LogHelper.InsertLog(id.ToString(), appdisplayname, displayname + " 提交了一个新的请假申请ID为" + id, "", AppType.leave);



            return int.Parse(id.ToString());
        }
    }
}
