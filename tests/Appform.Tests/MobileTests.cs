/*
 * Drives the mobile leave and overtime pages over HTTP as a signed-in employee and checks what
 * they store in the database. Each test runs inside Web.Run, creates fresh employees with Employee
 * and signs in with SignIn. It then either posts the pages' server forms or sends, through PostTo
 * and LeavePost, the fields the pages' scripts send to the leave handler. New form ids come back
 * either as the handler's plain number or, after a server submit, out of the redirect script that
 * NextStepId reads. Durations go into the forms as hours and are checked in the tables as minutes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Appform.Tests
{
    /// <summary>
    /// Issue F: the mobile pages (Appform/M/). Their master does not call the licence check, so they are used over
    /// HTTP as a signed-in employee, as a phone would use them.
    /// </summary>
    public class MobileTests
    {
        /// <summary>
        /// Prefix that server controls get inside the master's content placeholder. Posted names
        /// such as btn_submit, ddl_type or txt_reason must carry it, or the page does not match
        /// them to its controls.
        /// </summary>
        private const string C = "ctl00$ContentPlaceHolder1$";

        /// <summary>
        /// A new employee with the annual leave (days) of this year; the uid.
        /// </summary>
        private static int Employee(int annualDays)
        {
            // Data.User creates the employee in a fixed department with the staff role. The leave
            // row below is keyed by the user name and staff code read back for that uid.
            int uid = Data.User("移动部", "staff");
            DataRow u = Data.Row("select username, staffcode from users_users where uid=" + uid);
            // The balance is stored in minutes, at 480 a day. Employee(5) stores 2400, which
            // Leave_New shows as 40.0 hours. Employee(0) stores a row with no balance at all.
            DBHelper.Instance.ExeNonquery("insert into leave_data(username,staffcode,year,annualhours,sickhours) values(@u,@s,@y,@h,0)",
                new SqlParameter[] { new SqlParameter("@u", u["username"]), new SqlParameter("@s", u["staffcode"]),
                    new SqlParameter("@y", DateTime.Now.Year), new SqlParameter("@h", annualDays * 480) });
            return uid;
        }

        /// <summary>
        /// Signs in on the mobile login page with the user's name and the password 123456, which
        /// every test employee is expected to have. The returned client keeps the session cookie,
        /// so every later Get and Post on it runs as that employee.
        /// </summary>
        private static Http SignIn(int uid)
        {
            // The user name is read by uid because the login form takes a name, not an id.
            string name = Data.Row("select username from users_users where uid=" + uid)[0].ToString();
            return new Http().Get("/Appform/M/login.aspx").Post("Button1", "txt_username", name, "txt_pwd", "123456");
        }

        /// <summary>
        /// Posts the fields to a handler, as a page's script does.
        /// </summary>
        private static string PostTo(Http b, string handler, params string[] fields)
        {
            // Post submits the form that b.Html holds. Replacing the HTML with a bare form whose
            // action is the handler makes the next Post go to the handler with only the given
            // fields, as the page's script does.
            b.Html = "<form action=\"" + handler + "\">";
            b.Post(null, fields);
            // The handler answers with digits only: the new form's id, or 0 when it stored
            // nothing. Any other status or body fails here, and the response is shown in the
            // failure message.
            Assert.True(b.Status == 200 && Regex.IsMatch(b.Html, "^\\d+$"), b.Status + " " + b.Html);
            return b.Html;
        }

        /// <summary>
        /// The fields Leave_New.aspx's script posts to ajax/leave_new_post.ashx for the signed-in uid.
        /// </summary>
        private static string[] LeavePost(int uid, int type, string dt1, string dt2, string total)
        {
            // The applicant fields come from the row of the uid passed, which need not be the
            // signed-in user. The last leave test relies on this to post under another employee's
            // name.
            DataRow u = Data.Row("select * from users_users where uid=" + uid);
            // The type id goes out both as appindex and as apptext. The tests read apptext back as
            // that id, and the stored flag follows appindex.
            return new string[] { "dt1", dt1, "dt2", dt2, "total", total, "attach", "", "appuid", uid.ToString(),
                "appusername", u["username"].ToString(), "appemail", u["email"].ToString(), "appdisplayname", u["displayname"].ToString(),
                "appstaffcode", u["staffcode"].ToString(), "appdept", u["department"].ToString(),
                "appindex", type.ToString(), "apptext", type.ToString(), "reason", "手机请假" };
        }

        private static string Today(string time)
        {
            // Gives today's date as yyyy-MM-dd, a space, then the time, which is the text format
            // of the pages' own start and end fields (checked against Leave_New's defaults below).
            return DateTime.Now.ToString("yyyy-MM-dd ") + time;
        }

        private static int NextStepId(string html, string prefix)
        {
            // Matches the alert-then-redirect script that a server submit writes. The escaped
            // prefix holds the next-step page and its query up to "id=", so leave links and
            // overtime links (t=o) are told apart. Group 1 is the new form's id.
            Match m = Regex.Match(html, "提交成功，请选择下一步审批人员'\\);location.href='" + Regex.Escape(prefix) + "(\\d+)&init=1'");
            Assert.True(m.Success, html);
            return int.Parse(m.Groups[1].Value);
        }

        [Fact]
        public void Master_sends_a_visitor_who_is_not_signed_in_to_the_login_beside_it()
        {
            Web.Run(() =>
            {
                int uid = Employee(0);
                Http b = new Http();
                foreach (string page in new[] { "Leave_New.aspx", "Overtime_New.aspx" })
                {
                    // Without a session, each page answers 302. Location may be relative, so it is
                    // resolved against Http.Site before its path is compared with the login page
                    // in the same folder.
                    b.Get("/Appform/M/" + page);
                    Assert.Equal(302, b.Status);
                    Assert.Equal("/Appform/M/login.aspx", new Uri(new Uri(Http.Site), b.Location).AbsolutePath);
                }
                b = SignIn(uid);
                Assert.True(b.SignedIn);
                b.Get("/Appform/M/Overtime_New.aspx");
                Assert.Equal(200, b.Status);
                // Once signed in, the page renders with 200 and shows the employee's display name.
                Assert.Contains(Data.Row("select displayname from users_users where uid=" + uid)[0].ToString(), b.Html);
            });
        }

        [Fact]
        public void Leave_New_shows_the_user_and_balances_and_stores_through_the_handler()
        {
            Web.Run(() =>
            {
                // Five days of annual leave: 2400 minutes, which is 40 hours.
                int uid = Employee(5);
                DataRow u = Data.Row("select * from users_users where uid=" + uid);
                // 16 hours of approved overtime taken as time off: 2 days in lieu.
                DBHelper.Instance.ExeNonquery("insert into appform_overtimelists(username,staffcode,fromdate,todate,totalhour,process,paytype,auditstatus) values(@u,@s,'2020-01-04 08:00','2020-01-04 17:00',960,1,'调休',1)",
                    new SqlParameter[] { new SqlParameter("@u", u["username"]), new SqlParameter("@s", u["staffcode"]) });

                // The in-lieu balance comes from the approved overtime row inserted above: 960
                // minutes paid as time off.
                Http b = SignIn(uid).Get("/Appform/M/Leave_New.aspx");
                Assert.Contains(u["displayname"] + " (" + u["username"] + ")", b.Html);
                // 2400 minutes shown in hours: 2400 / 60 = 40.0.
                Assert.Contains("lt_remain\">40.0<", b.Html);
                // 960 minutes are 16 hours, shown as 2.0 days of 8 hours.
                Assert.Contains("lt_workingdayoff\">2.0<", b.Html);
                // One option per leave type, eleven in all, matching the eleven flags of the next
                // test.
                Assert.Equal(11, Regex.Matches(b.Html, "<option ").Count);
                // The start and end fields default to today at 08:00 and 17:00.
                Assert.Contains("value=\"" + Today("08:00") + "\"", b.Html);
                Assert.Contains("value=\"" + Today("17:00") + "\"", b.Html);
                // The page's script posts to the handler, which the following posts imitate.
                Assert.Contains("'ajax/leave_new_post.ashx'", b.Html);

                // An annual leave of a day and half a day in lieu.
                int annual = int.Parse(PostTo(b, "/Appform/M/ajax/leave_new_post.ashx", LeavePost(uid, 1, Today("08:00"), Today("17:00"), "8")));
                // Type 3 is time off in lieu. Four hours are half a day, stored as 240 minutes.
                // The annual leave above was eight hours, stored as 480.
                int inlieu = int.Parse(PostTo(b, "/Appform/M/ajax/leave_new_post.ashx", LeavePost(uid, 3, Today("08:00"), Today("12:00"), "4")));
                DataRow a = Data.Row("select * from appform_leavelists where id=" + annual);
                // Type 1 sets only app_annulleave. A new form starts at process 1 with auditstatus
                // 0, bound to the signed-in employee's uid and staff code, with the reason
                // LeavePost sends.
                Assert.Equal(new object[] { 480, 1, 0, "1", "年休假", 1, 0, uid, u["staffcode"], "手机请假" },
                    new object[] { a["totalhour"], a["app_annulleave"], a["app_workingoffleave"], a["apptext"], a["cnleavetype"], a["process"], a["auditstatus"], a["appuid"], a["staffcode"], a["reason"] });
                a = Data.Row("select * from appform_leavelists where id=" + inlieu);
                Assert.Equal(new object[] { 240, 0, 1, "3", "调休" }, new object[] { a["totalhour"], a["app_annulleave"], a["app_workingoffleave"], a["apptext"], a["cnleavetype"] });
                // Storing also writes a log row, found by apptype 'leave' and the form's id.
                Assert.NotNull(Data.Row("select id from appform_log where apptype='leave' and appid=" + inlieu));
                // The next step beside the page is the employee's next-step page, behind the licence check.
                b.Get("/Appform/M/appform_nextstep.aspx?id=" + inlieu + "&init=1");
                // appform_nextstep answers with a redirect. Following it reaches the employee's
                // next-step page, which redirects again because of the licence check.
                b.Get(new Uri(new Uri(b.Url), b.Location).PathAndQuery);
                // Location is normalised through Uri before the comparison.
                Assert.Equal("302 http://www.vendor.example/", b.Status + " " + new Uri(b.Location));

                b.Get("/Appform/M/Leave_New.aspx");
                // The balances already count the two unapproved forms: 40 − 8 = 32.0 hours of
                // annual leave, and 2.0 − 0.5 = 1.5 days in lieu.
                Assert.Contains("lt_remain\">32.0<", b.Html);
                Assert.Contains("lt_workingdayoff\">1.5<", b.Html);

                // Only a POST stores; a total that is no whole number of minutes stores nothing.
                Assert.Equal("0", b.Get("/Appform/M/ajax/leave_new_post.ashx").Html);
                // 1.33 hours are 79.8 minutes, not a whole number, so nothing is stored and the
                // answer is 0. In the next line "x" is not a number at all.
                Assert.Equal("0", PostTo(b, "/Appform/M/ajax/leave_new_post.ashx", LeavePost(uid, 2, Today("08:00"), Today("17:00"), "1.33")));
                Assert.Equal("0", PostTo(b, "/Appform/M/ajax/leave_new_post.ashx", LeavePost(uid, 2, Today("08:00"), Today("17:00"), "x")));
                // Only the two forms stored above exist for this uid.
                Assert.Equal(2, Convert.ToInt32(DBHelper.Instance.ExeScalar("select count(*) from appform_leavelists where appuid=" + uid)));
                // Nor is a form stored under another employee's name.
                int other = Employee(0);
                // Posting another uid's applicant fields from this session answers 0, and no form
                // appears under that employee's staff code.
                Assert.Equal("0", PostTo(b, "/Appform/M/ajax/leave_new_post.ashx", LeavePost(other, 2, Today("08:00"), Today("17:00"), "8")));
                Assert.Null(Data.Row("select id from appform_leavelists where staffcode='" + Data.Row("select staffcode from users_users where uid=" + other)[0] + "'"));
            });
        }

        [Fact]
        public void Leave_type_id_posted_sets_the_flag_at_its_position()
        {
            Web.Run(() =>
            {
                // Type id n is the n-th flag (schema.sql); the handler takes the id as appindex.
                string[] flags = { "app_annulleave", "app_sickleave", "app_workingoffleave", "app_workinjuryleave", "app_casualleave", "app_funeralleave",
                    "app_childbearingleave", "app_pleaveleave", "app_marriageleave", "app_travelleave", "app_other" };
                // Twenty days of balance cover the eleven one-hour forms below with room to spare.
                int uid = Employee(20);
                Http b = SignIn(uid).Get("/Appform/M/Leave_New.aspx");
                for (int type = 1; type <= 11; type++)
                {
                    // Each type gets its own one-hour form, so every stored row can be checked on
                    // its own.
                    int id = int.Parse(PostTo(b, "/Appform/M/ajax/leave_new_post.ashx", LeavePost(uid, type, Today("08:00"), Today("09:00"), "1")));
                    // The join pairs the stored form with the leave type of the posted id, so
                    // cnleavetype can be compared with that type's cnname.
                    DataRow row = Data.Row("select l.*, t.cnname from appform_leavelists l, appform_leavetypes t where t.id=" + type + " and l.id=" + id);
                    for (int i = 0; i < flags.Length; i++)
                    {
                        // Exactly one flag is 1, the one at position type − 1. For type 3 that is
                        // index 2, app_workingoffleave.
                        Assert.True((i == type - 1 ? 1 : 0) == Convert.ToInt32(row[flags[i]]), "type " + type + ", " + flags[i]);
                    }
                    Assert.Equal(row["cnname"], row["cnleavetype"]);
                }
            });
        }

        [Fact]
        public void Leave_New_server_submit_stores_the_listed_type_with_attachments_and_checks_the_annual_balance()
        {
            Web.Run(() =>
            {
                // One day of balance: 480 minutes.
                int uid = Employee(1);
                Http b = SignIn(uid).Get("/Appform/M/Leave_New.aspx");
                // Nine hours of annual leave exceed the one day of eight hours, so the page
                // refuses and names the remaining one day.
                b.Post(C + "btn_submit", C + "ddl_type", "1", "dt1", Today("08:00"), "dt2", Today("17:00"), "total", "9", C + "txt_reason", "");
                Assert.Contains("年休假不足，您还有1天年休假", b.Html);
                // A total that is not a number is refused with the half-hour rule message.
                b.Get("/Appform/M/Leave_New.aspx").Post(C + "btn_submit", C + "ddl_type", "2", "dt1", Today("08:00"), "dt2", Today("17:00"), "total", "x", C + "txt_reason", "");
                Assert.Contains("请假小时数必须是0.5倍小数或者整数", b.Html);
                // Neither refused submit stored a form.
                Assert.Null(Data.Row("select id from appform_leavelists where appuid=" + uid));

                // The form as a phone sends it with files: the 9th listed type (marriage), one allowed file and one not.
                b.Get("/Appform/M/Leave_New.aspx");
                string boundary = "----m" + Guid.NewGuid().ToString("N");
                StringBuilder body = new StringBuilder();
                // The hidden inputs, view state among them, are copied from the freshly loaded
                // page with their HTML entities decoded, so the multipart post-back is accepted as
                // coming from that page.
                foreach (Match m in Regex.Matches(b.Html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                {
                    body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + m.Groups[1].Value + "\"\r\n\r\n" + WebUtility.HtmlDecode(m.Groups[2].Value) + "\r\n");
                }
                // ddl_type 9 is the ninth listed type, marriage leave. btn_submit only needs to be
                // present in the post for its click to be raised.
                string[] fields = { C + "ddl_type", "9", "dt1", Today("08:00"), "dt2", Today("17:00"), "total", "8", C + "txt_reason", "婚假", C + "btn_submit", "x" };
                for (int i = 0; i < fields.Length; i += 2)
                {
                    body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i] + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
                }
                // Three files go out as attach1 to attach3, each holding the text "image". Only
                // the .jpg is kept. The '&' in its name tests how the name is encoded in the
                // stored link.
                string[] files = { "结婚证&1.jpg", "run.exe", "run" };
                for (int i = 0; i < files.Length; i++)
                {
                    body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"attach" + (i + 1) + "\"; filename=\"" + files[i] + "\"\r\nContent-Type: application/octet-stream\r\n\r\nimage\r\n");
                }
                body.Append("--" + boundary + "--\r\n");
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Http.Site + "/Appform/M/Leave_New.aspx");
                // The raw request reuses the signed-in client's cookies, so it runs in the
                // employee's session.
                request.CookieContainer = b.Cookies;
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // The body is sent as UTF-8 so the Chinese reason and file name arrive intact.
                byte[] data = Encoding.UTF8.GetBytes(body.ToString());
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(data, 0, data.Length);
                }
                string html;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    html = reader.ReadToEnd();
                }

                // A server submit answers with the alert script, and the id is read out of it.
                int id = NextStepId(html, "appform_nextstep.aspx?id=");
                DataRow row = Data.Row("select * from appform_leavelists where id=" + id);
                // Eight hours are stored as 480 minutes, with the marriage flag set and 9 as
                // apptext.
                Assert.Equal(new object[] { 1, "9", "婚假", 480, uid }, new object[] { row["app_marriageleave"], row["apptext"], row["cnleavetype"], row["totalhour"], row["appuid"] });
                // The attach field holds exactly one link: a leading space, then uploads/ with a
                // yyyy-MM folder and a 36-character GUID file name keeping .jpg. The link text is
                // the original name with '&' encoded. The .exe and extensionless files left no
                // link.
                Match link = Regex.Match(row["attach"].ToString(), "^ <a href=\"\\.\\./uploads/(\\d{4}-\\d{2}/[0-9a-f-]{36}\\.jpg)\">结婚证&amp;1.jpg</a>$");
                Assert.True(link.Success, row["attach"].ToString());
                // The link's relative path is mapped into the site's source folder to read the
                // saved file. The file holds the posted content and is deleted afterwards so the
                // uploads folder is left as it was.
                string saved = Path.Combine(Web.Root, "src", "Appform", "uploads", link.Groups[1].Value);
                Assert.Equal("image", File.ReadAllText(saved));
                File.Delete(saved);
            });
        }

        [Fact]
        public void Overtime_New_stores_the_kind_and_the_pay_and_goes_to_the_next_step()
        {
            Web.Run(() =>
            {
                int uid = Employee(0);
                Http b = SignIn(uid).Get("/Appform/M/Overtime_New.aspx");
                // Weekend overtime paid as time off, 09:00 to 12:30. The 3.5 hours are stored as
                // 210 minutes.
                b.Post(C + "btn_submit", C + "ottype", "cb_ot_week", C + "paytype", "cb_pay_leave", "dt1", "2030-06-01 09:00", "dt2", "2030-06-01 12:30", "total", "3.5", C + "txt_reason", "周末上线");
                // Overtime next-step links carry t=o before the id.
                int week = NextStepId(b.Html, "appform_nextstep.aspx?t=o&id=");
                b.Get("/Appform/M/Overtime_New.aspx");
                // Holiday overtime paid as overtime pay: 8 hours, stored as 480 minutes.
                b.Post(C + "btn_submit", C + "ottype", "cb_ot_holiday", C + "paytype", "cb_pay_pay", "dt1", "2030-10-01 09:00", "dt2", "2030-10-01 17:00", "total", "8", C + "txt_reason", "国庆值班");
                int holiday = NextStepId(b.Html, "appform_nextstep.aspx?t=o&id=");

                DataRow row = Data.Row("select * from appform_overtimelists where id=" + week);
                // The radio values are stored as the Chinese kind and pay texts, todate is the
                // posted end, and the form starts at process 1 and auditstatus 0.
                Assert.Equal(new object[] { "周末加班", "调休", 210, "周末上线", 1, 0, uid, new DateTime(2030, 6, 1, 12, 30, 0) },
                    new object[] { row["overtimetype"], row["paytype"], row["totalhour"], row["reason"], row["process"], row["auditstatus"], row["appuid"], row["todate"] });
                row = Data.Row("select * from appform_overtimelists where id=" + holiday);
                Assert.Equal(new object[] { "节假日加班", "支付加班费", 480 }, new object[] { row["overtimetype"], row["paytype"], row["totalhour"] });
                // An overtime log row is written, with apptype 'overtime'.
                Assert.NotNull(Data.Row("select id from appform_log where apptype='overtime' and appid=" + holiday));
                b.Get("/Appform/M/appform_nextstep.aspx?t=o&id=" + holiday + "&init=1");
                // As with leave, the next step redirects again, this time to the licence check.
                b.Get(new Uri(new Uri(b.Url), b.Location).PathAndQuery);
                Assert.Equal("302 http://www.vendor.example/", b.Status + " " + new Uri(b.Location));

                // An end before the start, or hours that are no whole number of minutes, store nothing.
                b.Get("/Appform/M/Overtime_New.aspx");
                // An end of 09:00 before a start of 12:00 is refused.
                b.Post(C + "btn_submit", C + "ottype", "cb_ot_normal", C + "paytype", "cb_pay_pay", "dt1", "2030-06-02 12:00", "dt2", "2030-06-02 09:00", "total", "3", C + "txt_reason", "");
                Assert.Contains("加班结束时间必须大于开始时间", b.Html);
                b.Get("/Appform/M/Overtime_New.aspx");
                // 1.33 hours are refused with the whole-number message.
                b.Post(C + "btn_submit", C + "ottype", "cb_ot_normal", C + "paytype", "cb_pay_pay", "dt1", "2030-06-02 09:00", "dt2", "2030-06-02 12:00", "total", "1.33", C + "txt_reason", "");
                Assert.Contains("加班小时数必须是整数", b.Html);
                // Only the two accepted overtime forms exist for the uid.
                Assert.Equal(2, Convert.ToInt32(DBHelper.Instance.ExeScalar("select count(*) from appform_overtimelists where appuid=" + uid)));
            });
        }

        [Fact]
        public void Del_cancels_an_undecided_request_and_refuses_a_decided_one()
        {
            Web.Run(() =>
            {
                int uid = Employee(5);
                Http b = SignIn(uid).Get("/Appform/M/Leave_New.aspx");
                int[] leave = new int[3];
                // Three forms of type 5 (casual leave), four hours each, all undecided.
                for (int i = 0; i < 3; i++)
                {
                    leave[i] = int.Parse(PostTo(b, "/Appform/M/ajax/leave_new_post.ashx", LeavePost(uid, 5, Today("08:00"), Today("12:00"), "4")));
                }
                int[] overtime = new int[2];
                for (int i = 0; i < 2; i++)
                {
                    // Each submit starts from a freshly loaded page so its view state is current.
                    b.Get("/Appform/M/Overtime_New.aspx").Post(C + "btn_submit", C + "ottype", "cb_ot_normal", C + "paytype", "cb_pay_pay", "dt1", "2030-06-01 09:00", "dt2", "2030-06-01 11:00", "total", "2", C + "txt_reason", "");
                    overtime[i] = NextStepId(b.Html, "appform_nextstep.aspx?t=o&id=");
                }
                // Decided: the second leave approved, the third denied, the second overtime approved.
                DBHelper.Instance.ExeNonquery("update appform_leavelists set auditstatus=1, process=3 where id=" + leave[1]);
                // The third leave is denied: auditstatus −1, with process left at 1.
                DBHelper.Instance.ExeNonquery("update appform_leavelists set auditstatus=-1 where id=" + leave[2]);
                DBHelper.Instance.ExeNonquery("update appform_overtimelists set auditstatus=1, process=3 where id=" + overtime[1]);

                // A visitor who is not signed in cancels nothing.
                new Http().Get("/Appform/M/ajx/del.ashx?types=leave&id=" + leave[0]);
                // The unsigned request left the first leave undecided.
                Assert.Equal(0, Convert.ToInt32(Data.Row("select auditstatus from appform_leavelists where id=" + leave[0])[0]));

                foreach (int id in leave)
                {
                    // Every cancel request answers 200, decided forms included. The state checks
                    // below show which ones actually changed.
                    Assert.Equal(200, b.Get("/Appform/M/ajx/del.ashx?types=leave&id=" + id).Status);
                }
                foreach (int id in overtime)
                {
                    Assert.Equal(200, b.Get("/Appform/M/ajx/del.aspx?types=overtime&id=" + id).Status);
                }
                // Reads process and auditstatus of one row as a pair, for comparing with the
                // expected pair.
                Func<string, int, object[]> state = (table, id) =>
                {
                    DataRow r = Data.Row("select process, auditstatus from " + table + " where id=" + id);
                    return new object[] { r[0], r[1] };
                };
                // A cancelled undecided form ends at process 2 and auditstatus −2. The approved
                // and denied forms keep their values.
                Assert.Equal(new object[] { 2, -2 }, state("appform_leavelists", leave[0]));
                Assert.Equal(new object[] { 3, 1 }, state("appform_leavelists", leave[1]));
                Assert.Equal(new object[] { 1, -1 }, state("appform_leavelists", leave[2]));
                Assert.Equal(new object[] { 2, -2 }, state("appform_overtimelists", overtime[0]));
                Assert.Equal(new object[] { 3, 1 }, state("appform_overtimelists", overtime[1]));
                // Cancelling also writes a log row titled 取消申请 (cancel request) for the overtime
                // form.
                Assert.NotNull(Data.Row("select id from appform_log where title='取消申请' and apptype='overtime' and appid=" + overtime[0]));
            });
        }
    }
}
