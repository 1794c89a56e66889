/*
 * Drives the program's mail, notice and directory sign-in code inside a hosted web run, then
 * checks what the outside services received. Each test opens a page through Pages, fills its
 * controls by field name and calls its handlers by name. Switches such as issendmail,
 * isusenetsendmail, isusead and ad_path are changed through Web.Setting and put back in finally
 * blocks, because the other tests assume the defaults: mail off, SMTP chosen, directory off. Mail
 * is checked by listing the mail folder's files before an action and parsing only the files that
 * appear after it, so messages left by earlier tests are never counted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;
using P = Appform.Appform;

namespace Appform.Tests
{
    /// <summary>
    /// Issue H: mail by SMTP and Exchange, WeChat Work notices and the Active Directory sign-in, through the program's
    /// own code against the stand-ins that start.sh starts (messages in .run/mail/, the directory's account
    /// aduser / Ad123456).
    /// </summary>
    public class OutsideServiceTests
    {
        // ---------------------------------------------------------------- mail on the approval path

        [Fact]
        public void Submitting_a_request_mails_the_chosen_approver_by_smtp()
        {
            Web.Run(() =>
            {
                // Six hex characters of a new Guid give each run its own department, so the
                // approver list on the submit page holds only this test's manager.
                string dept = "外服" + Guid.NewGuid().ToString("N").Substring(0, 6);
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager");
                // The request is created before the snapshot on the next line, so only mail sent
                // by the submit itself is counted.
                int id = Leave(emp);
                string[] before = Web.Mails();
                // The submit ends in a redirect to the detail page only when it succeeds, so a
                // refused submit fails here rather than at the mail checks.
                Assert.Equal("leave_detail.aspx?id=" + id, Pages.Location(SubmitTo(id, emp, mgr, "1")));
                // Single fails on zero messages and also on two or more, so a repeated send to the
                // approver is caught here too.
                Message m = Single(before, Email(mgr));
                Assert.Equal("SMTP", m.Via);
                Assert.Equal("oa@example.com", m.From);
                Assert.Equal(new[] { Email(mgr) }, m.To);
                // The subject is built from the request id and the applicant's display name; for
                // id 42 it begins "【LeaveID:42】" and the id appears again after "ID为".
                Assert.Equal("【LeaveID:" + id + "】请假审批通知:" + DisplayName(emp) + " 请求审批ID为" + id + "的休假单", m.Subject);
                Assert.Contains("/Appform/appform/auditing.aspx?id=" + id, m.Body);
            });
        }

        [Fact]
        public void A_decision_mails_the_applicant_through_exchange()
        {
            Web.Run(() =>
            {
                string dept = "外服" + Guid.NewGuid().ToString("N").Substring(0, 6);
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager");
                int id = Leave(emp);
                // Writes the submit's log row directly, naming mgr as the current approver, so the
                // audit page has a pending step without any submit mail being sent first.
                LogHelper.InsertLog(id.ToString(), "", "提交了申请", "提交审批", emp.ToString(), mgr.ToString(), AppType.leave);
                string[] before = Web.Mails();
                P.Auditing page = Pages.Open<P.Auditing>("/Appform/Appform/Auditing.aspx?id=" + id, mgr);
                // isusenetsendmail set to 0 makes the decision mail go through EWS rather than
                // SMTP, as the Via check below confirms.
                Web.Setting("issendmail", "1");
                Web.Setting("isusenetsendmail", "0");
                try
                {
                    Pages.Call(page, "Page_Load");
                    Pages.Field<TextBox>(page, "txt_auidtnote").Text = "人手不足";
                    Pages.Call(page, "deny_Click");
                    // Only a completed deny redirects to the list page, so this shows the handler
                    // ran through to the end.
                    Assert.EndsWith("/AuditingList.aspx", page.Response.RedirectLocation);
                }
                finally
                {
                    // Restored even when the handler throws, so later tests start with mail off
                    // and SMTP selected.
                    Web.Setting("issendmail", "0");
                    Web.Setting("isusenetsendmail", "1");
                }
                // The applicant's address is on the form twice (appemail and email): it is sent one mail.
                Message m = Single(before, Email(emp));
                // The Via header records the transport and the account used, so it tells EWS and
                // SMTP sends apart.
                Assert.Equal(@"EWS (user EXAMPLE\oa)", m.Via);
                Assert.Equal(new[] { Email(emp) }, m.To);
                Assert.Contains("您申请的ID为" + id + "的假单很遗憾已经被", m.Subject);
                Assert.Contains("拒绝原因是:人手不足", m.Body);
            });
        }

        [Fact]
        public void With_the_send_mail_switch_off_the_approval_path_sends_nothing()
        {
            Web.Run(() =>
            {
                string dept = "外服" + Guid.NewGuid().ToString("N").Substring(0, 6);
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager");
                int id = Leave(emp);
                string[] before = Web.Mails();
                SubmitTo(id, emp, mgr, "0");
                // The log row shows the submit itself went through, so the empty mail check below
                // can only mean the switch stopped the mail.
                Assert.NotNull(Data.Row("select id from appform_log where apptype='leave' and appid=" + id + " and toid=" + mgr));
                Assert.Empty(Since(before).Where(m => m.To.Contains(Email(mgr))));
            });
        }

        // ---------------------------------------------------------------- test mail and notice from the settings pages

        [Fact]
        public void Settings_pages_send_test_mail_by_exchange_and_smtp_to_each_address_of_the_list()
        {
            Web.Run(() =>
            {
                // Saving on the EWS page rewrites email.xml, so its bytes are kept here and
                // written back in finally.
                string path = HttpRuntime.AppDomainAppPath + "app_data/email.xml";
                byte[] settings = File.ReadAllBytes(path);
                try
                {
                    // Exchange (Appform/Admin/emailConfig.aspx): the page saves its fields, then sends.
                    string[] before = Web.Mails();
                    global::Appform.Admin.Config_Email_EWS ews = Pages.Open<global::Appform.Admin.Config_Email_EWS>("/Appform/Admin/emailConfig.aspx", 1);
                    DropDownList version = Pages.Field<DropDownList>(ews, "ddl_ews_exchangeversion");
                    // Two options are added so Page_Load has something to select; the next
                    // assertion checks that it chose the saved version.
                    version.Items.Add("Exchange2007_SP1");
                    version.Items.Add("Exchange2010_SP2");
                    Pages.Call(ews, "Page_Load");
                    Assert.Equal("Exchange2010_SP2", version.SelectedValue);
                    // The full-width semicolon still splits the list, and both addresses end up in
                    // the To of one message.
                    Pages.Field<TextBox>(ews, "txt_text").Text = "ews1@example.com；ews2@example.com";
                    Pages.Call(ews, "btn_test_Click");
                    Assert.Equal(new[] { "请检查邮箱" }, Pages.Messages(ews).ToArray());
                    Message m = Single(before, "ews1@example.com");
                    Assert.Equal(new object[] { @"EWS (user EXAMPLE\oa)", "oa@example.com", "test email", "你能收到此封邮件说明邮件配置正确。" },
                        new object[] { m.Via, m.From, m.Subject, m.Body });
                    Assert.Equal(new[] { "ews1@example.com", "ews2@example.com" }, m.To);

                    // SMTP (Helpdesk/Admin/EmailConfig.aspx): the same, by System.Net.Mail.
                    before = Web.Mails();
                    Helpdesk.Admin.Config_Email smtp = Pages.Open<Helpdesk.Admin.Config_Email>("/Helpdesk/Admin/EmailConfig.aspx", 1);
                    Pages.Call(smtp, "Page_Load");
                    Assert.Equal("2525", Pages.Field<TextBox>(smtp, "txt_port").Text);
                    // Commas and semicolons both split the list, and the repeated address is sent
                    // only once, so To holds exactly two names.
                    Pages.Field<TextBox>(smtp, "txt_testemail").Text = "smtp1@example.com, smtp2@example.com;smtp1@example.com";
                    Pages.Call(smtp, "test_Click");
                    Assert.Equal(new[] { "系统已经发送邮件，请检测收件箱" }, Pages.Messages(smtp).ToArray());
                    m = Single(before, "smtp1@example.com");
                    Assert.Equal(new object[] { "SMTP", "oa@example.com", "预定测试邮件", "您收到此邮件说明邮件配置正确" }, new object[] { m.Via, m.From, m.Subject, m.Body });
                    Assert.Equal(new[] { "smtp1@example.com", "smtp2@example.com" }, m.To);

                    // Book/Admin/emailconfig.aspx tests by sending to the sender's own address, by SMTP as isusenetsendmail says.
                    before = Web.Mails();
                    // This page takes no recipient field; its test handler sends to the configured
                    // sender address.
                    Book.Admin.Emailconfig book = Pages.Open<Book.Admin.Emailconfig>("/Book/Admin/emailconfig.aspx", 1);
                    Pages.Call(book, "Page_Load");
                    Pages.Call(book, "Button2_Click");
                    m = Single(before, "oa@example.com");
                    Assert.Equal(new object[] { "SMTP", "预定测试邮件" }, new object[] { m.Via, m.Subject });
                    Assert.Equal(new[] { "oa@example.com" }, m.To);
                }
                finally
                {
                    // Runs even after a failed assertion, so a broken test cannot leave changed
                    // mail settings behind for others.
                    File.WriteAllBytes(path, settings);
                }
            });
        }

        [Fact]
        public void Qywx_setting_sends_a_test_notice_to_each_user()
        {
            Web.Run(() =>
            {
                string[] before = Web.Mails();
                helpdesk.admin.Qywx_Setting page = Pages.Open<helpdesk.admin.Qywx_Setting>("/Helpdesk/Admin/Qywx_Setting.aspx", 1);
                Pages.Call(page, "Page_Load");
                // The settings text loaded by Page_Load must point at the local notice service for
                // the test send to be received.
                Assert.Contains("<apiurl>http://127.0.0.1:2580</apiurl>", Pages.Field<TextBox>(page, "txt_wx_config").Text);
                // The vertical bar separates users, and both names land in one notice's To.
                Pages.Field<TextBox>(page, "txt_toUser").Text = "zhangsan|lisi";
                Pages.Call(page, "btn_test_Click");
                Assert.Equal(new[] { "请查看企业微信里通知" }, Pages.Messages(page).ToArray());
                Message m = Single(before, "zhangsan");
                Assert.Equal("WeChat Work (agent 1000002)", m.Via);
                Assert.Equal(new[] { "zhangsan", "lisi" }, m.To);
                Assert.StartsWith("这里是测试", m.Body);

                // A notice to nobody is refused by the service, and the page is not told it was sent.
                page = Pages.Open<helpdesk.admin.Qywx_Setting>("/Helpdesk/Admin/Qywx_Setting.aspx", 1);
                Pages.Field<TextBox>(page, "txt_toUser").Text = "";
                // The service's refusal comes back as an exception out of the handler; the empty
                // message list below shows the success text was never added.
                Assert.Contains("invalid user list", Assert.ThrowsAny<Exception>(() => Pages.Call(page, "btn_test_Click")).Message);
                Assert.Empty(Pages.Messages(page));
            });
        }

        [Fact]
        public void Recipient_lists_split_on_semicolons_and_commas_and_an_empty_list_sends_nothing()
        {
            Web.Run(() =>
            {
                Assert.Equal("a@example.com;b@example.com;c@example.com;d@example.com",
                    Helper.FormatEmail(" a@example.com; b@example.com,,A@example.com，c@example.com；d@example.com,"));
                string[] before = Web.Mails();
                // Makes a current request exist, which the send helpers below run inside.
                Pages.Request("/Appform/Appform/Default.aspx", 1);
                // Lists made only of separators and spaces must not produce a message; the subject
                // check below finds none.
                Helper.SendmailViaNet(" ; , ", "无人", "无人");
                Helper.SendmailViaEWS(",", "无人", "无人");
                Assert.Empty(Since(before).Where(m => m.Subject == "无人"));
            });
        }

        // ---------------------------------------------------------------- Active Directory sign-in

        [Fact]
        public void Login_with_ad_on_signs_the_directory_account_in_and_adds_it_once()
        {
            Web.Run(() =>
            {
                // A null path keeps the configured directory, which holds this account.
                P.Login page = AdLogin("aduser", "Ad123456", null);
                DataRow user = Data.Row("select uid, displayname from users_users where username='aduser'");
                Assert.Equal("aduser", user["displayname"]);
                Assert.Equal(user["uid"].ToString(), SignedInAs(page));
                // A redirect location is set only on a successful sign-in.
                Assert.NotNull(Pages.Location(page));

                // The domain's form of the name is the same account, matched, not added again.
                page = AdLogin(@"EXAMPLE\aduser", "Ad123456", null);
                Assert.Equal(user["uid"].ToString(), SignedInAs(page));
                // The count of one proves the domain-prefixed name was matched to the existing row
                // and not added again.
                Assert.Equal("1", Data.Row("select count(*) from users_users where username='aduser'")[0].ToString());
            });
        }

        [Fact]
        public void Login_with_ad_on_refuses_a_wrong_password_an_unknown_account_and_an_unreachable_directory()
        {
            Web.Run(() =>
            {
                // The admin's own password does not count: the directory decides.
                foreach (string[] login in new[] { new[] { "aduser", "Ad654321" }, new[] { "nobody", "Ad123456" }, new[] { "admin", "123456" } })
                {
                    // A wrong password, an unknown name and the local admin's own password must
                    // each give the same failure text and no sign-in cookie.
                    P.Login page = AdLogin(login[0], login[1], null);
                    Assert.Equal(new[] { "登录失败" }, Pages.Messages(page).ToArray());
                    Assert.Null(SignedInAs(page));
                }
                // A failed sign-in of an unknown name adds no user row.
                Assert.Null(Data.Row("select uid from users_users where username='nobody'"));
                // A directory path on an unreachable port gives the same failure message instead
                // of an unhandled exception.
                Assert.Equal(new[] { "登录失败" }, Pages.Messages(AdLogin("aduser", "Ad123456", "LDAP://127.0.0.1:1/dc=example,dc=com")).ToArray());
            });
        }

        [Fact]
        public void Worklog_session_start_signs_in_the_windows_user_with_ad_on()
        {
            Web.Run(() =>
            {
                HttpContext context = Pages.Request("/Worklog/default.aspx", 0);
                // A domain-prefixed identity, the form a Windows sign-in presents to the
                // application.
                context.User = new GenericPrincipal(new GenericIdentity(@"EXAMPLE\adworklog"), new string[0]);
                Worklog.Global app = new Worklog.Global();
                // HttpApplication keeps its request in the private field "context"; setting it by
                // reflection gives Session_Start the same Session and Response the runtime would
                // supply.
                typeof(HttpApplication).GetField("context", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(app, context);
                Web.Setting("isusead", "1");
                try
                {
                    Pages.Call(app, "Session_Start");
                }
                finally
                {
                    Web.Setting("isusead", "0");
                }
                // Session_Start marks the session signed in and issues a forms cookie whose name
                // is the uid of the newly added directory account.
                Assert.Equal(1, context.Session["islogin"]);
                HttpCookie cookie = context.Response.Cookies[FormsAuthentication.FormsCookieName];
                Assert.Equal(Data.Row("select uid from users_users where username='adworklog'")[0].ToString(), FormsAuthentication.Decrypt(cookie.Value).Name);
            });
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>
        /// The login page's button pressed with isusead on (and ad_path as given, when given).
        /// </summary>
        private static P.Login AdLogin(string user, string password, string adPath)
        {
            P.Login page = Pages.Open<P.Login>("/Appform/login.aspx", 0, true);
            Pages.Field<TextBox>(page, "txt_username").Text = user;
            Pages.Field<TextBox>(page, "txt_pwd").Text = password;
            // The configured path is read before it is overridden, so finally can restore it after
            // the click.
            string path = Helper.GetWebconfig("ad_path");
            Web.Setting("isusead", "1");
            Web.Setting("ad_path", adPath ?? path);
            try
            {
                Pages.Call(page, "Button1_Click");
            }
            finally
            {
                Web.Setting("isusead", "0");
                Web.Setting("ad_path", path);
            }
            return page;
        }

        /// <summary>
        /// The uid the page's sign-in cookie names; null when it set none.
        /// </summary>
        private static string SignedInAs(Page page)
        {
            // The key is checked first because indexing Response.Cookies by a missing name creates
            // an empty cookie, which would then be decrypted and read as a sign-in.
            if (!page.Response.Cookies.AllKeys.Contains(FormsAuthentication.FormsCookieName))
            {
                return null;
            }
            return FormsAuthentication.Decrypt(page.Response.Cookies[FormsAuthentication.FormsCookieName].Value).Name;
        }

        /// <summary>
        /// Appform_Nextstep's submit of the request to the approver, with issendmail as given and mail by SMTP.
        /// </summary>
        private static Page SubmitTo(int id, int emp, int approver, string issendmail)
        {
            // The page is opened as the applicant, since only the applicant may submit the
            // request.
            P.Appform_Nextstep page = Pages.Open<P.Appform_Nextstep>("/Appform/Appform/appform_nextstep.aspx?id=" + id + "&init=1", emp);
            Web.Setting("issendmail", issendmail);
            Web.Setting("isusenetsendmail", "1");
            try
            {
                Pages.Call(page, "Page_Load");
                // The direct-approver route is chosen over the HR route, so the drop-down decides
                // who receives the request.
                Pages.Field<RadioButton>(page, "rbl_audit").Checked = true;
                Pages.Field<RadioButton>(page, "rbl_hr").Checked = false;
                Pages.Field<DropDownList>(page, "ddl_audit").SelectedValue = approver.ToString();
                Pages.Call(page, "btn_submit_Click");
            }
            finally
            {
                // Only issendmail is put back; isusenetsendmail stays at 1, which is already the
                // default the other tests expect.
                Web.Setting("issendmail", "0");
            }
            return page;
        }

        /// <summary>
        /// A leave request of the employee, a day of annual leave, not yet sent to anyone.
        /// </summary>
        private static int Leave(int uid)
        {
            DataRow u = Data.Row("select * from users_users where uid=" + uid);
            string name = u["username"].ToString(), mail = u["email"].ToString(), code = u["staffcode"].ToString();
            // Tomorrow from 09:00 to 17:00, which is the 8 hours passed as 480 minutes in the call
            // below.
            DateTime from = DateTime.Today.AddDays(1).AddHours(9);
            // The applicant's own name, mail and staff code are passed twice, once as the person
            // on leave and once as the person filing the request.
            return AppformHelper.AddNewLeave(from, from.AddHours(8), 480, u["department"].ToString(), name, u["displayname"].ToString(), mail, code,
                "0", "0", "1", "0", "0", "0", "0", "0", "0", "0", "0", "", "1", "1", "请假事由", uid.ToString(), name, mail, code, "", "年休假", "Annual Leave");
        }

        private static string Email(int uid)
        {
            return Data.Row("select email from users_users where uid=" + uid)[0].ToString();
        }

        private static string DisplayName(int uid)
        {
            return Data.Row("select displayname from users_users where uid=" + uid)[0].ToString();
        }

        // The messages the mail stand-in wrote into .run/mail/ (Web.Mails).

        private class Message
        {
            /// <summary>
            /// Via names the transport the message went out on; To holds the recipients as the
            /// receiver listed them.
            /// </summary>
            public string Via, From, Subject, Body;
            public string[] To;
        }

        /// <summary>
        /// Parses every mail file that is new since the snapshot; files already listed in before
        /// are skipped.
        /// </summary>
        private static List<Message> Since(string[] before)
        {
            List<Message> result = new List<Message>();
            // Sorting by file name keeps the result order the same from run to run.
            foreach (string file in Web.Mails().Except(before).OrderBy(f => f))
            {
                string text = File.ReadAllText(file);
                // The header block ends at the first blank line and everything after it is the
                // body; each header line is split at its first colon, so a value may itself
                // contain colons.
                int split = text.IndexOf("\n\n", StringComparison.Ordinal);
                Dictionary<string, string> head = text.Substring(0, split).Split('\n').ToDictionary(l => l.Substring(0, l.IndexOf(':')), l => l.Substring(l.IndexOf(':') + 1).Trim());
                result.Add(new Message
                {
                    Via = head["Via"], From = head["From"], Subject = head["Subject"], Body = text.Substring(split + 2),
                    To = head["To"].Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries),
                });
            }
            return result;
        }

        /// <summary>
        /// The one message sent to the address since the files listed before.
        /// </summary>
        private static Message Single(string[] before, string recipient)
        {
            // Fails unless exactly one new message includes the recipient, whether it was the only
            // address or one of several.
            return Assert.Single(Since(before).Where(m => m.To.Contains(recipient)));
        }
    }
}
