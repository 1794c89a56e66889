/*
 * Exercises the admin and module pages of Dotnet, Book, Helpdesk, Vote, Worklog and Appleave.
 * Pages behind a licence check are built from their markup in-process for a uid with Pages.Markup,
 * driven by calling handlers through Pages.Call, and read back with Pages.Field and
 * Pages.Messages. The others are used over HTTP through Http. Helpers at the end make uniquely
 * named users and departments (Tag, Users), file leave forms through ApplyNew (Submit, Apply, Try)
 * and load the pages a redirect leads to (Next). Tests that save settings wrap their work in
 * Web.Keep so the files are put back, and call Web.Settle after a web.config save before the next
 * request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Dotnetcms.Controls;
using Xunit;
using F = Appform.Appform;
using L = Appleave.AppLeave;

namespace Appform.Tests
{
    /// <summary>
    /// Issue G: the other modules. The Appleave pages sit behind the Appform master's licence check, and the admin pages
    /// deriving from AdmBase behind its own: they run in-process with the controls of their own markup (compiled by
    /// ASP.NET, the content built without the master), uploads too; the other role, user, department and settings pages
    /// of Book, Dotnet, Helpdesk and Worklog go over HTTP to the started site. The settings pages save web.config,
    /// which restarts the site: those tests wait for it and put the files back as they were.
    /// </summary>
    public class ModuleTests
    {
        // ---------------------------------------------------------------- users, roles and departments (Dotnet)

        [Fact]
        public void UserImportData_imports_a_sheet_and_gives_new_users_without_a_password_the_default_one()
        {
            Web.Run(() =>
            {
                // t makes user names, staff codes and the department unique to this test, so rows
                // from earlier runs cannot match.
                string t = Tag();
                // Data.Book builds a one-sheet workbook: the header row, then rows of thirteen
                // cells. User a has no password and user b has one.
                Upload sheet = new Upload().File("FileUpload1", "users.xlsx", Data.Book(".xlsx", "Sheet1",
                    new[] { "用户名", "密码", "显示名", "员工号", "电话", "传真", "邮件", "职务", "部门", "私人手机", "性别", "公司组织", "自我简介" },
                    "a" + t, "", "张三", "A" + t, "1", "", "a" + t + "@example.com", "职员", "导入部" + t, "", "男", "", "",
                    "b" + t, "secret" + t, "李四", "B" + t, "2", "", "b" + t + "@example.com", "经理", "导入部" + t, "", "女", "", ""));
                // Page_Load runs before the click, as it would in a real request.
                Dotnet.Admin.UserImportData page = Pages.Markup<Dotnet.Admin.UserImportData>("/Dotnet/Admin/UserImportData.aspx?types=users", 1, true, sheet);
                Pages.Call(page, "Page_Load");
                Pages.Call(page, "Button1_Click");
                Assert.Equal(new[] { "操作成功，如果新用户未设置密码，系统将统一重置为123456" }, Pages.Messages(page).ToArray());
                // a gets the encrypted default 123456 and b the encrypted sheet password. The rows
                // are ordered by username, so a comes first.
                Assert.Equal("张三:A" + t + ":导入部" + t + ":" + Helper.Encrypt("123456") + ",李四:B" + t + ":导入部" + t + ":" + Helper.Encrypt("secret" + t),
                    Data.Rows("select displayname, staffcode, department, password from users_users where username in ('a" + t + "','b" + t + "') order by username"));

                // A second import updates the row by user name, and an empty password leaves the password as it is.
                sheet = new Upload().File("FileUpload1", "users.xls", Data.Book(".xls", "Sheet1",
                    new[] { "用户名", "密码", "显示名", "员工号", "电话", "传真", "邮件", "职务", "部门", "私人手机", "性别", "公司组织", "自我简介" },
                    "b" + t, "", "李四四", "B" + t, "2", "", "", "", "别部" + t, "", "", "", ""));
                // The second import, an .xls, matches user b by username rather than adding a new
                // row.
                page = Pages.Markup<Dotnet.Admin.UserImportData>("/Dotnet/Admin/UserImportData.aspx?types=users", 1, true, sheet);
                Pages.Call(page, "Button1_Click");
                // Display name and department take the sheet's values, while the empty password
                // leaves secret+t.
                Assert.Equal("李四四:别部" + t + ":" + Helper.Encrypt("secret" + t), Data.Rows("select displayname, department, password from users_users where username='b" + t + "'"));

                // The default password is the setting's.
                sheet = new Upload().File("FileUpload1", "users.xlsx", Data.Book(".xlsx", "Sheet1",
                    new[] { "用户名", "密码", "显示名", "员工号", "电话", "传真", "邮件", "职务", "部门", "私人手机", "性别", "公司组织", "自我简介" },
                    "c" + t, "", "王五", "C" + t, "", "", "", "", "导入部" + t, "", "", "", ""));
                page = Pages.Markup<Dotnet.Admin.UserImportData>("/Dotnet/Admin/UserImportData.aspx?types=users", 1, true, sheet);
                // The default password is changed after the page is built and before the click. It
                // is put back in finally so later tests still find 123456.
                Web.Setting("default_password", "Qz" + t);
                try
                {
                    Pages.Call(page, "Button1_Click");
                }
                finally
                {
                    Web.Setting("default_password", "123456");
                }
                // The message names the configured default.
                Assert.Equal(new[] { "操作成功，如果新用户未设置密码，系统将统一重置为Qz" + t }, Pages.Messages(page).ToArray());
                Assert.Equal(Helper.Encrypt("Qz" + t), Data.Rows("select password from users_users where username='c" + t + "'"));

                // Neither a page nor a sheet without all the columns is taken, and with the delete box ticked no user goes.
                page = Pages.Markup<Dotnet.Admin.UserImportData>("/Dotnet/Admin/UserImportData.aspx?types=users", 1, true,
                    new Upload().File("FileUpload1", "users.aspx", System.Text.Encoding.UTF8.GetBytes("<%@ Page %>")));
                // A file with an .aspx extension is refused on its extension.
                Pages.Call(page, "Button1_Click");
                Assert.Equal(new[] { "上传文件扩展必须是(xls/xlsx)文件！" }, Pages.Messages(page).ToArray());
                // The refused file was not written into the temp folder.
                Assert.Empty(Directory.GetFiles(Path.Combine(Web.Root, "src", "temp"), "*.aspx"));
                page = Pages.Markup<Dotnet.Admin.UserImportData>("/Dotnet/Admin/UserImportData.aspx?types=users", 1, true,
                    new Upload().File("FileUpload1", "users.xlsx", Data.Book(".xlsx", "Sheet1", new[] { "用户名", "密码" }, "d" + t, "")));
                // The delete box is ticked to check that a refused sheet deletes no user.
                Pages.Field<CheckBox>(page, "cb_del").Checked = true;
                Pages.Call(page, "Button1_Click");
                // The sheet has only two columns and is refused for lacking the display-name
                // column.
                Assert.Equal(new[] { "没有找到‘显示名’列" }, Pages.Messages(page).ToArray());
                // User c from the third import still exists.
                Assert.Equal("c" + t, Data.Rows("select username from users_users where username='c" + t + "'"));
            });
        }

        [Fact]
        public void Users_SetRight_sets_one_users_roles_and_adds_or_resets_roles_of_many()
        {
            Web.Run(() =>
            {
                int[] u = Users(2);
                // A single id: the two roles are put into the right list and Button1_Click is
                // pressed.
                Dotnet.Admin.Users_SetRight page = SetRight("?id=" + u[0], "Button1_Click", "staff", "manager");
                // The label shows the display name of the user from the id.
                Assert.Equal(Display(u[0]), Pages.Field<Label>(page, "lbl_username").Text);
                Assert.Equal(new[] { "操作成功" }, Pages.Messages(page).ToArray());
                // Reloading without a handler fills the right list with the stored roles, in the
                // order saved.
                page = SetRight("?id=" + u[0], null);
                Assert.Equal("staff,manager", string.Join(",", Pages.Field<xMover>(page, "ctlRoles").RightItems.Cast<ListItem>().Select(i => i.Value)));

                // Many users: the button adds the roles to those they have, the reset replaces them.
                string uids = "?uids=" + u[0] + "," + u[1] + ",x";
                SetRight(uids, "Button1_Click", "supervisor", "manager");
                // Button1 adds without duplicating: u0 had staff and manager and only gains
                // supervisor, appended last.
                Assert.Equal("staff;manager;supervisor;", Roles(u[0]));
                // u1 had no role, so it gets exactly the two chosen.
                Assert.Equal("supervisor;manager;", Roles(u[1]));
                // reset_Click replaces every role of both users.
                SetRight(uids, "reset_Click", "worker");
                Assert.Equal("worker;", Roles(u[0]));
                Assert.Equal("worker;", Roles(u[1]));

                // Taking every role away leaves none.
                SetRight("?id=" + u[1], "Button1_Click");
                // Pressing Button1 with an empty right list takes every role away.
                Assert.Equal("", Roles(u[1]));
            });
        }

        [Fact]
        public void User_MoveDept_moves_users_and_Users_Dept_Reset_rebuilds_the_departments_from_them()
        {
            Web.Run(() =>
            {
                int[] u = Users(2);
                string to = "移入部" + Tag();
                // Only users_users learns the new department, so users_dept does not hold it yet.
                Run("update users_users set department=N'" + to + "' where uid=" + u[1]);
                Dotnet.Admin.Users_Dept_Reset reset = Pages.Markup<Dotnet.Admin.Users_Dept_Reset>("/Dotnet/Admin/Users_Dept_Reset.aspx", 1, true);
                // The reset rebuilds users_dept from the users' departments.
                Pages.Call(reset, "Button1_Click");
                Assert.Equal(new[] { "操作成功" }, Pages.Messages(reset).ToArray());
                // After the rebuild the new name appears exactly once, and no department is left
                // without a user.
                Assert.Equal("1", Data.Rows("select count(*) from users_dept where catname=N'" + to + "'"));
                Assert.Equal("0", Data.Rows("select count(*) from users_dept where catname not in (select department from users_users)"));

                // uids holds u0 and the non-uid x.
                Dotnet.Admin.User_MoveDept move = Pages.Markup<Dotnet.Admin.User_MoveDept>("/Dotnet/Admin/User_MoveDept.aspx?uids=" + u[0] + ",x", 1, false);
                Pages.Call(move, "Page_Load");
                // Page_Load filled the department list, which now includes the new department, so
                // it can be selected.
                Pages.Field<DropDownList>(move, "ddl_dept").SelectedValue = to;
                Pages.Call(move, "update_Click");
                Assert.Equal(new[] { "操作成功" }, Pages.Messages(move).ToArray());
                Assert.Equal(to, Data.Rows("select department from users_users where uid=" + u[0]));

                // The user picker lists the department's users.
                Http b = Http.Admin().Get("/Dotnet/Common/Pop_Users.aspx").Post(null, "__EVENTTARGET", "ddl_dept", "ddl_dept", to);
                Assert.Contains(Display(u[0]), b.Html);
                Assert.Contains(Display(u[1]), b.Html);
                // One tr per user plus one header row, so two users.
                Assert.Equal(2, Regex.Matches(b.Html, "<tr>").Count - 1);
            });
        }

        [Fact]
        public void Users_Xfpinyin_recomputes_the_pinyin_initials_of_every_display_name()
        {
            Web.Run(() =>
            {
                int[] u = Users(3);
                // Three kinds of display name: two characters with empty pinyin, three characters
                // over an old value, and a mixed name with null pinyin.
                Run("update users_users set displayname=N'张三', pinyin='' where uid=" + u[0]);
                Run("update users_users set displayname=N'欧阳锋', pinyin='X' where uid=" + u[1]);
                Run("update users_users set displayname=N'Tom 李-2', pinyin=null where uid=" + u[2]);
                Dotnet.Admin.Users_Xfpinyin page = Pages.Markup<Dotnet.Admin.Users_Xfpinyin>("/Dotnet/Admin/Users_Xfpinyin.aspx", 1, true);
                Pages.Call(page, "btn_fix_pin_Click");
                Assert.Equal(new[] { "操作成功" }, Pages.Messages(page).ToArray());
                // Ordered by uid: ZS, OYF, and TOML2, where Latin letters are upper-cased, the
                // digit kept and the space and hyphen dropped.
                Assert.Equal("ZS,OYF,TOML2", Data.Rows("select pinyin from users_users where uid in (" + u[0] + "," + u[1] + "," + u[2] + ") order by uid"));
            });
        }

        [Fact]
        public void UserQuery_lists_a_roles_members_and_removes_one()
        {
            Web.Run(() =>
            {
                int[] u = Users(2);
                string role = "查询角色" + Tag();
                Run("insert into users_roles(rolename) values(N'" + role + "')");
                // Both users are made members of the new role.
                Run("insert into users_usersinroles(uid,rolename) values(" + u[0] + ",N'" + role + "'); insert into users_usersinroles(uid,rolename) values(" + u[1] + ",N'" + role + "')");
                // u0's membership id, which the delete link carries.
                string id = Data.Rows("select id from users_usersinroles where uid=" + u[0]);
                Dotnet.Admin.UserQuery page = Members(role);
                // The role passed in the query is the one selected.
                Assert.Equal(role, Pages.Field<ListBox>(page, "lb_lists").SelectedValue);
                Assert.Equal("2", Pages.Field<Literal>(page, "lt_number").Text);
                StringWriter html = new StringWriter();
                Pages.Field<GridView>(page, "GridView1").RenderControl(new HtmlTextWriter(html));
                // The rendered grid HTML-encodes the link, hence &amp; between the query parts.
                Assert.Contains("UserQuery.aspx?t=del&amp;id=" + id + "'", html.ToString());

                // Loading UserQuery with t=del and that id removes the membership.
                Pages.Call(Pages.Markup<Dotnet.Admin.UserQuery>("/Dotnet/Admin/UserQuery.aspx?t=del&id=" + id, 1, false), "Page_Load");
                // A fresh listing counts one member left.
                Assert.Equal("1", Pages.Field<Literal>(Members(role), "lt_number").Text);
                Assert.Equal("", Roles(u[0]));
                Assert.Equal(role + ";", Roles(u[1]));
            });
        }

        [Fact]
        public void Module_admin_pages_send_others_to_deny_and_admins_of_AdmBase_pages_to_the_vendor()
        {
            // Runs over HTTP without Web.Run: an employee with only the staff role, signed in
            // through the Appform login, and an admin.
            int emp = Users(1)[0];
            Run("insert into users_usersinroles(uid,rolename) values(" + emp + ",'staff')");
            string id = Data.Rows("select id from users_usersinroles where uid=" + emp);
            Http e = new Http().Get("/Appform/login.aspx").Post("Button1", "txt_username", Data.Rows("select username from users_users where uid=" + emp), "txt_pwd", "123456");
            // Each entry holds the page, the deny page others are sent to, and "1" when admins are
            // redirected by the licence check.
            Http a = Http.Admin();
            // The page, where others are sent, and whether it is an AdmBase page, behind the licence check.
            string[][] pages =
            {
                new[] { "/Dotnet/Admin/Intro.aspx", "/Dotnet/deny.aspx", "" }, new[] { "/Dotnet/Admin/UserImportData.aspx?types=users", "/Dotnet/deny.aspx", "1" },
                new[] { "/Dotnet/Admin/UserQuery.aspx?t=del&id=" + id, "/Dotnet/deny.aspx", "1" }, new[] { "/Dotnet/Admin/User_MoveDept.aspx?uids=1", "/Dotnet/deny.aspx", "1" },
                new[] { "/Dotnet/Admin/Users_Dept_Reset.aspx", "/Dotnet/deny.aspx", "1" }, new[] { "/Dotnet/Admin/Users_SetRight.aspx?id=1", "/Dotnet/deny.aspx", "1" },
                new[] { "/Dotnet/Admin/Users_Xfpinyin.aspx", "/Dotnet/deny.aspx", "1" }, new[] { "/Helpdesk/Admin/EmailConfig.aspx", "/Helpdesk/deny.aspx", "1" },
                new[] { "/Helpdesk/Admin/Qywx_Setting.aspx", "/Helpdesk/deny.aspx", "" }, new[] { "/Vote/Admin/default.aspx", "/Vote/deny.aspx", "1" },
                new[] { "/Worklog/Settings/deptmgr.aspx", "/Worklog/deny.aspx", "" }, new[] { "/Appleave/AppLeave/ImportData.aspx", "/Appleave/deny.aspx", "1" },
                new[] { "/ajax_xiujia_op.aspx?t=xj&isxiujia=1&calid=1&dt=2041-1-2", "/deny.aspx", "1" }, new[] { "/Appform/Admin/dept_user.aspx", "/Appform/deny.aspx", "1" },
                new[] { "/Appform/Appform/workflow.aspx", "/Appform/deny.aspx", "1" }
            };
            foreach (string[] p in pages)
            {
                e.Get(p[0]);
                // Location is compared as written, a path on the site.
                Assert.True(e.Status == 302 && e.Location == p[1], p[0] + ": " + e.Status + " " + e.Location);
                // The deny page itself shows the access-denied text.
                Assert.Contains("拒绝访问", e.Get(p[1]).Html);
                a.Get(p[0]);
                // On "1" pages the admin is redirected to the licence check's address. Otherwise
                // the admin gets the page with 200.
                Assert.True(p[2] == "1" ? a.Status == 302 && new Uri(a.Location).ToString() == "http://www.vendor.example/" : a.Status == 200, p[0] + ": " + a.Status + " " + a.Location);
            }
            // The employee's request to UserQuery with t=del left the membership in place.
            Assert.Equal("staff;", Roles(emp));
            // No request to ajax_xiujia_op stored the day 2041-01-02.
            Assert.Equal("", Data.Rows("select id from appform_sday where sdate='2041-01-02'"));
            // Intro is an admin page without that check, and it shows its title to the admin.
            Assert.Contains("系统管理", a.Get("/Dotnet/Admin/Intro.aspx").Html);
        }

        // ---------------------------------------------------------------- Book: roles, users, mail, sign-out

        [Fact]
        public void Book_edituserroles_adds_renames_and_deletes_roles_and_locks_system_roles()
        {
            const string P = "ctl00$ContentPlaceHolder1$";
            int u = Users(1)[0];
            string name = "书角色" + Tag();
            // Adds a role through the text box and add button. The reply lists the new role.
            Http b = Http.Admin().Get("/Book/Admin/edituserroles.aspx").Post(P + "btnAdd", P + "txtNewRole", name);
            Assert.Contains(">" + name + "<", b.Html);
            // The role id is kept to check the rename and the delete by id.
            string roleid = Data.Rows("select roleid from users_roles where rolename=N'" + name + "'");
            Run("insert into users_usersinroles(uid,rolename) values(" + u + ",N'" + name + "')");

            // The system role's row has neither the rename nor the delete link.
            Assert.Matches("<td>1</td><td>administrators</td><td>是</td><td></td><td></td>", b.Html);
            // Counting row openings before the new role's name gives its zero-based row index. The
            // cut ends just before the '>' of the name's own cell, so that row's opening cells do
            // not match.
            int row = Regex.Matches(b.Html.Substring(0, b.Html.IndexOf(">" + name + "<")), "<td>\\d+</td><td>").Count;
            // Edit$row raises the grid's edit command for that row, which renders a text box and a
            // save link.
            b.Post(null, "__EVENTTARGET", P + "RoleList", "__EVENTARGUMENT", "Edit$" + row);
            Match box = Regex.Match(b.Html, "value=\"" + name + "\" name=\"([^\"]*)\"");
            // The save link's postback target is read from the edit row's link.
            Match save = Regex.Match(b.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">保存");
            // The rename reaches the memberships too, as the next lines check.
            b.Post(null, "__EVENTTARGET", save.Groups[1].Value, box.Groups[1].Value, name + "改");
            Assert.Equal(name + "改", Data.Rows("select rolename from users_roles where roleid=" + roleid));
            Assert.Equal(name + "改;", Roles(u));

            // Delete$row with the same index removes the role and the user's membership.
            b.Post(null, "__EVENTTARGET", P + "RoleList", "__EVENTARGUMENT", "Delete$" + row);
            Assert.Equal("0", Data.Rows("select count(*) from users_roles where roleid=" + roleid));
            Assert.Equal("", Roles(u));
        }

        [Fact]
        public void Book_userlists_searches_users_and_saves_their_staff_codes_and_departments()
        {
            const string P = "ctl00$ContentPlaceHolder1$";
            int[] u = Users(2);
            string dept = Data.Rows("select department from users_users where uid=" + u[0]);
            // Both users share the department made by Users, so searching for it lists exactly
            // their two rows.
            Http b = Http.Admin().Get("/Book/Admin/userlists.aspx").Post(P + "Button1", P + "txtsearchname", dept);
            MatchCollection codes = Regex.Matches(b.Html, "name=\"([^\"]*txt_staffcode)\"");
            Assert.Equal(2, codes.Count);
            // The quote in C1'x is stored as typed.
            b.Post(P + "btn_updatestaffcode", P + "txtsearchname", dept, codes[0].Groups[1].Value, "C1'x", codes[1].Groups[1].Value, "C2");
            Assert.Contains("操作成功", b.Html);
            Assert.Equal("C1'x,C2", Data.Rows("select staffcode from users_users where uid in (" + u[0] + "," + u[1] + ") order by uid"));
            string dept2 = dept + "新";
            // Only the second row's department box is posted with a new value, so the first user
            // keeps dept.
            b.Post(P + "btn_updatedept", P + "txtsearchname", dept, Regex.Matches(b.Html, "name=\"([^\"]*txt_dept)\"")[1].Groups[1].Value, dept2);
            Assert.Equal(dept + "," + dept2, Data.Rows("select department from users_users where uid in (" + u[0] + "," + u[1] + ") order by uid"));
        }

        [Fact]
        public void Book_emailconfig_saves_the_smtp_settings_and_the_switch_and_sends_a_test_mail()
        {
            const string P = "ctl00$ContentPlaceHolder1$";
            // The files named after the body are restored when it ends. Web.Settle waits after the
            // web.config save, before the next request.
            Web.Run(() => Web.Keep(() =>
            {
                // The mail files present before, so NewMail can find the single new one.
                string[] before = Web.Mails();
                Http b = Http.Admin().Get("/Book/Admin/emailconfig.aspx");
                // "on" ticks the checkbox, which sets issendmail to 1 in web.config.
                b.Post(P + "Button1", P + "txt_mail", "book@example.com", P + "txt_friendlyname", "书", P + "txt_smtp", "127.0.0.1", P + "cb_issendmail", "on");
                Assert.Contains("操作成功", b.Html);
                Web.Settle();
                Assert.Contains("<add key=\"issendmail\" value=\"1\" />", File.ReadAllText(Path.Combine(Web.Root, "src", "web.config")));
                b = Http.Admin().Get("/Book/Admin/emailconfig.aspx");
                Assert.Contains("value=\"book@example.com\"", b.Html);
                Assert.Contains("value=\"书\"", b.Html);
                // Button2 sends a test mail to the configured address itself, so From and To
                // match.
                b.Post(P + "Button2");
                Assert.Contains("From: book@example.com\nTo: book@example.com\nSubject: 预定测试邮件", NewMail(before));
            }, "~/web.config", "~/app_data/email.xml"));
        }

        [Fact]
        public void Book_logout_signs_out()
        {
            Http b = Http.Admin();
            Assert.True(b.SignedIn);
            b.Get("/Book/Logout.aspx");
            // Logout redirects to the Book default page.
            Assert.Equal("/Book/default.aspx", b.Location);
            Assert.False(b.SignedIn);
            // Without a session, the Book default page redirects on to the site's default page.
            Assert.Equal("/default.aspx", b.Get(b.Location).Location);
        }

        // ---------------------------------------------------------------- Helpdesk, Vote: settings and export

        [Fact]
        public void Helpdesk_EmailConfig_saves_the_smtp_settings_and_sends_a_test_mail_by_smtp()
        {
            Web.Run(() => Web.Keep(() =>
            {
                string[] before = Web.Mails();
                Helpdesk.Admin.Config_Email page = Pages.Markup<Helpdesk.Admin.Config_Email>("/Helpdesk/Admin/EmailConfig.aspx", 1, false);
                Pages.Call(page, "Page_Load");
                // Text boxes and their values, set in pairs. The test address is a separate field
                // from the sender.
                string[] f = { "txt_smtp", "127.0.0.1", "txt_port", "2525", "txt_mail", "hd@example.com", "txt_friendlyname", "服务台",
                    "txt_organizer", "org@example.com", "txt_testemail", "to@example.com" };
                for (int i = 0; i < f.Length; i += 2)
                {
                    Pages.Field<TextBox>(page, f[i]).Text = f[i + 1];
                }
                Pages.Field<CheckBox>(page, "cb_issendmail").Checked = true;
                Pages.Call(page, "save_Click");
                // A successful save shows a single message.
                Assert.Equal(new[] { "操作成功" }, Pages.Messages(page).ToArray());
                string email = File.ReadAllText(Path.Combine(Web.Root, "src", "app_data", "email.xml"));
                // organizer is saved into email.xml. The ews_mail entry, which is not on this
                // form, keeps its value.
                Assert.Matches("<name>organizer</name>\\s*<value>org@example.com</value>", email);
                Assert.Matches("<name>ews_mail</name>\\s*<value>oa@example.com</value>", email);
                string config = File.ReadAllText(Path.Combine(Web.Root, "src", "web.config"));
                Assert.Contains("key=\"issendmail\" value=\"1\"", config);
                // Saving with the box ticked also sets isusenetsendmail to 1.
                Assert.Contains("key=\"isusenetsendmail\" value=\"1\"", config);
                Helpdesk.Admin.Config_Email again = Pages.Markup<Helpdesk.Admin.Config_Email>("/Helpdesk/Admin/EmailConfig.aspx", 1, false);
                Pages.Call(again, "Page_Load");
                // A freshly loaded page reads the saved sender back.
                Assert.Equal("hd@example.com", Pages.Field<TextBox>(again, "txt_mail").Text);
                Pages.Call(page, "test_Click");
                // test_Click runs on the first page object, so its message comes second, after the
                // save's.
                Assert.Equal("系统已经发送邮件，请检测收件箱", Pages.Messages(page)[1]);
                Assert.Contains("From: hd@example.com\nTo: to@example.com\nSubject: 预定测试邮件", NewMail(before));
            }, "~/web.config", "~/app_data/email.xml"));
        }

        [Fact]
        public void Qywx_Setting_saves_the_config_switches_notices_and_sends_a_test_notice()
        {
            const string P = "ctl00$ContentPlaceHolder1$";
            Web.Run(() => Web.Keep(() =>
            {
                string[] before = Web.Mails();
                Http b = Http.Admin().Get("/Helpdesk/Admin/Qywx_Setting.aspx");
                // The config XML is read from the textarea and decoded. An optional line break
                // after the opening tag is skipped.
                string config = System.Net.WebUtility.HtmlDecode(Regex.Match(b.Html, "<textarea[^>]*>\r?\n?(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value);
                Assert.Contains("<corpid>", config);
                // The agent id is replaced so both the saved file and the test notice can be
                // recognised.
                config = Regex.Replace(config, "<agentid>\\d+</agentid>", "<agentid>1000077</agentid>");
                b.Post(P + "btn_save", P + "txt_wx_config", config);
                Assert.Contains("操作成功", b.Html);
                Assert.Contains("<agentid>1000077</agentid>", File.ReadAllText(Path.Combine(Web.Root, "src", "app_data", "qywx_config.xml")));
                // Posting the checkbox as the event target raises its change handler, which writes
                // is_qywx_notice into web.config. The config text is posted too so the textarea
                // keeps it.
                b.Post(null, "__EVENTTARGET", P + "cb_wx_notice", P + "cb_wx_notice", "on", P + "txt_wx_config", config);
                Web.Settle();
                Assert.Contains("<add key=\"is_qywx_notice\" value=\"1\" />", File.ReadAllText(Path.Combine(Web.Root, "src", "web.config")));
                b = Http.Admin().Get("/Helpdesk/Admin/Qywx_Setting.aspx");
                // After the restart the checkbox renders checked.
                Assert.Matches("<input id=\"[^\"]*cb_wx_notice\" type=\"checkbox\" name=\"[^\"]*\" checked=\"checked\"", b.Html);
                b.Post(P + "btn_test", P + "txt_toUser", "zhangsan", P + "cb_wx_notice", "on");
                Assert.Contains("请查看企业微信里通知", b.Html);
                // The test notice arrives in the mail folder and carries the agent id and the user
                // it was sent to.
                string notice = NewMail(before);
                Assert.Contains("(agent 1000077)", notice);
                Assert.Contains("To: zhangsan", notice);
            }, "~/web.config", "~/app_data/qywx_config.xml"));
        }

        [Fact]
        public void Vote_settings_are_saved_and_Leave_New_shows_or_hides_the_batch_entry_by_them()
        {
            Web.Run(() =>
            {
                // This Keep restores web.config when its body ends, before the final assertion.
                Web.Keep(() =>
                {
                    Vote.Admin.Default page = Pages.Markup<Vote.Admin.Default>("/Vote/Admin/default.aspx", 1, false);
                    Pages.Call(page, "Page_Load");
                    Pages.Field<TextBox>(page, "txt_companyname").Text = "模块公司";
                    // Batch leave off and batch overtime on.
                    Pages.Field<CheckBox>(page, "cb_allow_batch_leave").Checked = false;
                    Pages.Field<CheckBox>(page, "cb_allow_batch_overtime").Checked = true;
                    Pages.Call(page, "btn_companyname_Click");
                    Assert.Equal(new[] { "操作成功" }, Pages.Messages(page).ToArray());
                    string config = File.ReadAllText(Path.Combine(Web.Root, "src", "web.config"));
                    foreach (string setting in new[] { "companyname\" value=\"模块公司", "allow_batch_leave\" value=\"0", "allow_batch_overtime\" value=\"1" })
                    {
                        Assert.Contains("key=\"" + setting + "\"", config);
                    }
                    // With allow_batch_leave at 0 in web.config, the batch entry is hidden.
                    Assert.False(BatchLeaveShown());
                }, "~/web.config");
                // Once the file is restored, the entry shows again.
                Assert.True(BatchLeaveShown());
            });
        }

        [Fact]
        public void Export_Data_exports_leave_overtime_users_and_departments_as_xls_that_NPOI_opens()
        {
            Http b = Http.Admin();
            // Each entry holds the export type, the expected first header and the expected last
            // header, which for leave and overtime is the second-to-last column.
            string[][] heads = { new[] { "leave", "department", "types" }, new[] { "overtime", "department", "types" },
                new[] { "users", "UID", "公司组织" }, new[] { "dept", "id", "部门名称" } };
            foreach (string[] h in heads)
            {
                // Button1 redirects to the written .xls under /Helpdesk/temp.
                b.Get("/Helpdesk/helpdesk/Export_Data.aspx?types=" + h[0]).Post("Button1");
                Assert.Equal("/Helpdesk/temp/" + h[0] + ".xls", b.Location);
                NPOI.SS.UserModel.ISheet sheet = new NPOI.HSSF.UserModel.HSSFWorkbook(new MemoryStream(Download(b.Location))).GetSheetAt(0);
                NPOI.SS.UserModel.IRow head = sheet.GetRow(0);
                Assert.Equal(h[1], head.GetCell(0).StringCellValue);
                // LastCellNum is one past the last cell's index, so − 1 is the last cell, and − 2
                // for leave and overtime.
                Assert.Equal(h[2], head.GetCell(head.LastCellNum - 1 - (h[0] == "leave" || h[0] == "overtime" ? 1 : 0)).StringCellValue);
                if (h[0] == "users")
                {
                    // LastRowNum is zero-based with the header at 0, so it equals the number of
                    // users.
                    Assert.Equal(int.Parse(Data.Rows("select count(*) from users_users")), sheet.LastRowNum);
                    // The first data row's second cell is admin.
                    Assert.Equal("admin", sheet.GetRow(1).GetCell(1).StringCellValue);
                }
            }
        }

        // ---------------------------------------------------------------- Worklog: departments and the password reset

        [Fact]
        public void Deptmgr_shows_the_department_tree()
        {
            string t = Tag();
            // The insert returns the new id as text through scope_identity.
            string parent = Data.Rows("insert into users_dept(catname,parentid) values(N'父" + t + "',0); select scope_identity()");
            string child = Data.Rows("insert into users_dept(catname,parentid) values(N'子" + t + "'," + parent + "); select scope_identity()");
            try
            {
                Http b = Http.Admin().Get("/Worklog/Settings/deptmgr.aspx");
                // Whitespace is collapsed to single spaces so the lazy gaps can span the markup.
                // The child's link must follow the parent's link and a TreeView node span.
                Assert.Matches("href=\"dept.aspx\\?id=" + parent + "\">父" + t + "</a>.*?<span id=\"[^\"]*TreeView1_\\d+\"[^>]*>.*?href=\"dept.aspx\\?id=" + child + "\">子" + t + "</a>",
                    Regex.Replace(b.Html, "\\s+", " "));
            }
            finally
            {
                // The two departments are deleted even when the assertion fails.
                Run("delete from users_dept where id in (" + parent + "," + child + ")");
            }
        }

        [Fact]
        public void Chagepwd_sets_a_new_password_with_a_fresh_code()
        {
            int u = Users(1)[0];
            // A fresh code row for the user, with createdate left to its default.
            Run("insert into users_getpwd(uid,display) values(" + u + ",4711)");
            // A client with no session opens the link with the code.
            Http b = new Http().Get("/Worklog/chagepwd.aspx?uid=" + u + "&code=4711").Post("btn_submit", "pwd", "neu4711");
            Assert.Contains("alert('修改成功');location.href='login.aspx'", b.Html);
            Assert.Equal(Helper.Encrypt("neu4711"), Data.Rows("select password from users_users where uid=" + u));
            // The used code row is deleted.
            Assert.Equal("0", Data.Rows("select count(*) from users_getpwd where uid=" + u));
            // login.aspx is resolved against chagepwd's URL, so it is Worklog's login.
            b.Get(new Uri(new Uri(b.Url), "login.aspx").PathAndQuery).Post("Button1", "txt_username", Data.Rows("select username from users_users where uid=" + u), "txt_pwd", "neu4711");
            Assert.True(b.SignedIn);
        }

        [Fact]
        public void Chagepwd_refuses_a_wrong_an_old_or_a_used_code_and_stops_after_six_tries()
        {
            int u = Users(1)[0];
            // 1234 is fresh, and 2345 is dated two days back.
            Run("insert into users_getpwd(uid,display) values(" + u + ",1234); insert into users_getpwd(uid,display,createdate) values(" + u + ",2345,getdate()-2)");
            Http b = new Http();
            // A wrong code, an old code and a non-numeric code are all refused with the same
            // expired message.
            foreach (string code in new[] { "9999", "2345", "abc" })
            {
                b.Get("/Worklog/chagepwd.aspx?uid=" + u + "&code=" + code).Post("btn_submit", "pwd", "x" + code);
                Assert.Contains("修改失败，验证码已经过期", b.Html);
            }
            // A valid code with a uid far beyond the user's is refused.
            b.Get("/Worklog/chagepwd.aspx?uid=" + (u + 1000000) + "&code=1234").Post("btn_submit", "pwd", "y");
            Assert.Contains("修改失败", b.Html);
            // The password is still 123456, as set by Users.
            Assert.Equal(Helper.Encrypt("123456"), Data.Rows("select password from users_users where uid=" + u));

            // A code is spent once used; the user's tries are counted and stop after six, a new session's too.
            Http c = new Http().Get("/Worklog/chagepwd.aspx?uid=" + u + "&code=1234").Post("btn_submit", "pwd", "z1");
            // A new session with the fresh code succeeds.
            Assert.Contains("修改成功", c.Html);
            // Reusing the same code is refused.
            c.Get("/Worklog/chagepwd.aspx?uid=" + u + "&code=1234").Post("btn_submit", "pwd", "z2");
            Assert.Contains("修改失败", c.Html);
            Assert.Equal(Helper.Encrypt("z1"), Data.Rows("select password from users_users where uid=" + u));
            // b already has four failures, and six more pass the limit of six.
            for (int i = 0; i < 6; i++)
            {
                b.Get("/Worklog/chagepwd.aspx?uid=" + u + "&code=9999").Post("btn_submit", "pwd", "w");
            }
            Assert.Contains("你多次修改失败，系统暂停修改密码", b.Html);
            Run("insert into users_getpwd(uid,display) values(" + u + ",5678)");
            // The count is per user: a new session with a new valid code is still refused.
            Assert.Contains("你多次修改失败，系统暂停修改密码", new Http().Get("/Worklog/chagepwd.aspx?uid=" + u + "&code=5678").Post("btn_submit", "pwd", "v").Html);
            Assert.Equal(Helper.Encrypt("z1"), Data.Rows("select password from users_users where uid=" + u));
        }

        // ---------------------------------------------------------------- Appleave: the older leave pages

        [Fact]
        public void Appleave_pages_answer_the_vendor_redirect_over_http()
        {
            Http b = Http.Admin();
            foreach (string page in new[] { "ApplyNew.aspx", "Auditing.aspx?id=1", "MyLeave.aspx", "leave_view.aspx?id=1", "search.aspx", "search.aspx?t=o", "LeaveDataProcess.aspx" })
            {
                b.Get("/Appleave/AppLeave/" + page);
                // Every listed page redirects the admin to the licence check's address.
                Assert.True(b.Status == 302 && new Uri(b.Location).ToString() == "http://www.vendor.example/", page + ": " + b.Status + " " + b.Html);
            }
        }

        [Fact]
        public void ApplyNew_stores_a_leave_form_with_the_users_calendar_times_and_its_next_step_sends_it_to_an_approver()
        {
            Web.Run(() =>
            {
                int emp = Data.User("请假部" + Tag(), "staff");
                // List index 1 is sick leave: four hours tomorrow.
                int id = Apply(emp, 1, DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), "4");
                DataRow r = Data.Row("select * from appform_leavelists where id=" + id);
                // Type id 2 as apptext, 240 minutes, the sick flag, process 1, auditstatus 0, and
                // the attachment taken from the hfatta_t123 query value.
                Assert.Equal(new object[] { "病假", "Sick Leave", "2", "240", "1", "0", "1", "0", "a.pdf", Data.Row("select staffcode from users_users where uid=" + emp)[0] },
                    new object[] { r["cnleavetype"], r["enleavetype"], r["apptext"].ToString(), r["totalhour"].ToString(), r["app_sickleave"].ToString(),
                        r["app_annulleave"].ToString(), r["process"].ToString(), r["auditstatus"].ToString(), r["attach"], r["staffcode"] });
                // The start is the day at 08:00, the time Submit chose.
                Assert.Equal(DateTime.Today.AddDays(1).AddHours(8), r["fromdate"]);
                Assert.StartsWith("员工", Data.Row("select contents from appform_log where apptype='leave' and appid=" + id)[0].ToString());

                // The next step, in the Appform module, hands the form to HR.
                int hr = Data.User("请假部" + Tag(), "hr operator");
                F.Appform_Nextstep next = (F.Appform_Nextstep)Next("../../Appform/Appform/appform_nextstep.aspx?id=" + id + "&init=1", emp);
                // The hint shows 240 minutes as .5 of a day.
                Assert.Contains("<span class=rrr>.5</span> 天", Pages.Field<Literal>(next, "lt_nexttip").Text);
                // Choosing HR and that user, then submitting, writes a log from the employee to
                // HR.
                Pages.Field<RadioButton>(next, "rbl_hr").Checked = true;
                Pages.Field<DropDownList>(next, "ddl_hr").SelectedValue = hr.ToString();
                Pages.Call(next, "btn_submit_Click");
                Assert.NotNull(Data.Row("select id from appform_log where apptype='leave' and appid=" + id + " and toid=" + hr + " and fromid=" + emp));

                // A user on a calendar of their own gets its times; a casual leave is stored as such.
                object cal = DBHelper.Instance.ExeScalar("insert into appform_workcalendar(calname,dtfrom1,dtto1,dtfrom2,dtto2) values('晚班','09:30','12:00','13:00','18:30'); select scope_identity()");
                DBHelper.Instance.ExeNonquery("update users_users set calid=" + cal + " where uid=" + emp);
                L.ApplyNew page = Pages.Markup<L.ApplyNew>("/Appleave/AppLeave/ApplyNew.aspx", emp, false);
                Pages.Call(page, "Page_Load");
                // Page_Load preselects the calendar's first start and last end.
                Assert.Equal("09:30-18:30", Pages.Field<DropDownList>(page, "ddl_starttime").SelectedValue + "-" + Pages.Field<DropDownList>(page, "ddl_endtime").SelectedValue);
                id = Apply(emp, 4, DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), "1");
                // List index 4 is stored as casual leave with its flag set.
                Assert.Equal("事假:1", Data.Rows("select cnleavetype, app_casualleave from appform_leavelists where id=" + id));
            });
        }

        [Fact]
        public void ApplyNew_refuses_leave_beyond_the_balance_no_hours_bad_times_and_an_unknown_user_and_stores_nothing()
        {
            Web.Run(() =>
            {
                int emp = Data.User("拒绝部" + Tag(), "staff");
                DataRow u = Data.Row("select * from users_users where uid=" + emp);
                // 2400 minutes in the year of tomorrow: five days.
                DBHelper.Instance.ExeNonquery("insert into leave_data(username,staffcode,year,annualhours,sickhours) values('" + u["username"] + "','" + u["staffcode"] + "'," + DateTime.Today.AddDays(1).Year + ",2400,0)");
                string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), end = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd");
                // Each try holds the list index, start, end, hours and the one message expected.
                // They cover too much annual leave, zero hours, non-numeric hours, a span over the
                // year end, an end before the start, and an impossible date.
                string[][] tries =
                {
                    new[] { "0", day, end, "120", "年休假不足，您还有5天年休假" }, new[] { "1", day, day, "0", "请假时长必须大于0" },
                    new[] { "1", day, day, "x", "请假小时数必须是0.5倍小数或者整数" }, new[] { "1", "2030-12-31", "2031-01-02", "16", "请假无法跨年，如需跨年，请分开申请" },
                    new[] { "1", end, day, "8", "请假结束时间必须大于开始时间" }, new[] { "1", day, "2030-13-45", "8", "时间格式不正确" }
                };
                foreach (string[] t in tries)
                {
                    Assert.Equal(new[] { t[4] }, Try(emp, int.Parse(t[0]), t[1], t[2], t[3]).ToArray());
                }
                // No try stored a form.
                Assert.Equal("0", Data.Rows("select count(*) from appform_leavelists where staffcode='" + u["staffcode"] + "'"));
                string all = Data.Rows("select count(*) from appform_leavelists");
                // uid 987654 has no user row and is refused. The total count of forms is
                // unchanged.
                Assert.Equal(new[] { "系统无法检索到当前用户，可能员工列表里未导入该用户信息" }, Try(987654, 1, day, day, "8").ToArray());
                Assert.Equal(all, Data.Rows("select count(*) from appform_leavelists"));
            });
        }

        [Fact]
        public void Leave_view_shows_a_form_with_its_log_and_sends_it_to_an_approver()
        {
            Web.Run(() =>
            {
                string dept = "送审部" + Tag();
                int emp = Data.User(dept, "staff");
                int mgr = Data.User(dept, "manager");
                int id = Apply(emp, 4, DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), "8");
                L.AppLeaveView page = Pages.Markup<L.AppLeaveView>("/Appleave/AppLeave/leave_view.aspx?id=" + id, emp, false);
                Pages.Call(page, "Page_Load");
                Assert.Equal(id.ToString(), Pages.Field<Label>(page, "lbl_id").Text);
                // One log row, the submission.
                Assert.Equal(1, Pages.Field<Repeater>(page, "rpt_log").Items.Count);
                DropDownList to = Pages.Field<DropDownList>(page, "ddl_to");
                // Item 1 of the addressee list shows the manager as department-displayname.
                Assert.Equal(dept + "-" + Data.Row("select displayname from users_users where uid=" + mgr)[0], to.Items[1].Text);
                to.SelectedValue = mgr.ToString();
                Pages.Field<TextBox>(page, "txt_msg").Text = "请批";
                Pages.Call(page, "btn_msg_Click");
                // The redirect is relative to Appleave/AppLeave and leads to Appform's detail
                // page, which Next loads.
                Assert.Equal("../../Appform/Appform/leave_detail.aspx?id=" + id, Pages.Location(page));
                Assert.Equal("事假", Pages.Field<Label>((F.Leave_Detail)Next(Pages.Location(page), emp), "lbl_apptext").Text);
                DataRow log = Data.Row("select * from appform_log where apptype='leave' and appid=" + id + " and toid=" + mgr);
                // The log row is titled 提交审批 (submit for approval), comes from the employee, and
                // is not yet processed.
                Assert.Equal(new object[] { "提交审批", emp.ToString(), "0" }, new object[] { log["title"], log["fromid"].ToString(), log["isprocess"].ToString() });
                // The typed message is appended to the log contents.
                Assert.EndsWith("留言：请批", log["contents"].ToString());

                // Without a choice nothing is sent.
                page = Pages.Markup<L.AppLeaveView>("/Appleave/AppLeave/leave_view.aspx?id=" + id, emp, false);
                Pages.Call(page, "Page_Load");
                Pages.Call(page, "btn_msg_Click");
                // Sending without choosing a person gives only a prompt.
                Assert.Equal(new[] { "请选择人员" }, Pages.Messages(page).ToArray());

                // Another employee neither sees the form nor sends it on.
                int other = Data.User(dept, "staff");
                page = Pages.Markup<L.AppLeaveView>("/Appleave/AppLeave/leave_view.aspx?id=" + id, other, false);
                Pages.Call(page, "Page_Load");
                // Another employee is refused and the form's fields stay empty.
                Assert.Equal(new[] { "无权查看其他用户的请假单" }, Pages.Messages(page).ToArray());
                Assert.Equal("", Pages.Field<Label>(page, "lbl_id").Text);
                // The page is built again with true. Without Page_Load it is given the manager as
                // a selected choice and sent directly, yet no log from the other employee appears.
                page = Pages.Markup<L.AppLeaveView>("/Appleave/AppLeave/leave_view.aspx?id=" + id, other, true);
                Pages.Field<DropDownList>(page, "ddl_to").Items.Add(new ListItem("经理", mgr.ToString()) { Selected = true });
                Pages.Call(page, "btn_msg_Click");
                Assert.Null(Data.Row("select id from appform_log where apptype='leave' and appid=" + id + " and fromid=" + other));
            });
        }

        [Fact]
        public void Auditing_approves_a_leave_form_mails_the_applicant_and_hr_finishes_it()
        {
            Web.Run(() =>
            {
                string dept = "审批部" + Tag();
                int emp = Data.User(dept, "staff");
                int mgr = Data.User(dept, "manager");
                int hr = Data.User(dept, "hr operator");
                int id = Apply(emp, 4, DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"), "8");

                // Only the user the form was sent to may approve it, or deny it when the buttons are bypassed.
                L.Auditing page = Pages.Markup<L.Auditing>("/Appleave/AppLeave/Auditing.aspx?id=" + id, mgr, false);
                Pages.Call(page, "Page_Load");
                // The manager has no log addressed to them yet, so approval is refused and the
                // buttons are disabled.
                Assert.Equal(new[] { "您无权审批本假单" }, Pages.Messages(page).ToArray());
                Assert.False(Pages.Field<Button>(page, "pass").Enabled);
                // deny_Click is called directly anyway, and the status stays 0.
                Pages.Call(page, "deny_Click");
                Assert.Equal("0", Data.Row("select auditstatus from appform_leavelists where id=" + id)[0].ToString());

                // A log from emp to mgr makes mgr the addressee.
                LogHelper.InsertLog(id.ToString(), "", "", "提交审批", emp.ToString(), mgr.ToString(), AppType.leave);
                // Nor may another, here HR, take the addressee's step by posting its log id.
                page = Pages.Markup<L.Auditing>("/Appleave/AppLeave/Auditing.aspx?id=" + id, hr, false);
                Pages.Call(page, "Page_Load");
                // HR posts the manager's log id into hf_logid and presses approve.
                Pages.Field<HiddenField>(page, "hf_logid").Value = Data.Rows("select id from appform_log where apptype='leave' and appid=" + id + " and toid=" + mgr);
                Pages.Call(page, "pass_Click");
                // Both the form and the manager's log are unchanged.
                Assert.Equal("0:0", Data.Rows("select l.auditstatus, g.isprocess from appform_leavelists l, appform_log g where l.id=" + id + " and g.apptype='leave' and g.appid=l.id and g.toid=" + mgr));

                // A reason holding markup is shown HTML-encoded.
                DBHelper.Instance.ExeNonquery("update appform_leavelists set reason='<b>急</b>' where id=" + id);
                page = Pages.Markup<L.Auditing>("/Appleave/AppLeave/Auditing.aspx?id=" + id, mgr, false);
                Pages.Call(page, "Page_Load");
                Assert.Empty(Pages.Messages(page));
                Assert.Equal("&lt;b&gt;急&lt;/b&gt;", Pages.Field<Label>(page, "lbl_reason").Text);
                Assert.Equal(Data.Row("select displayname from users_users where uid=" + emp)[0], Pages.Field<Label>(page, "lbl_username").Text);
                Assert.True(Pages.Field<HtmlTableRow>(page, "tr_apptext").Visible);
                string[] before = Web.Mails();
                // Mail sending is on only for this approval and is switched off again in finally.
                Web.Setting("issendmail", "1");
                try
                {
                    Pages.Call(page, "pass_Click");
                }
                finally
                {
                    Web.Setting("issendmail", "0");
                }
                // After the manager approves, the page redirects to the next step.
                Assert.Equal("../../Appform/Appform/appform_nextstep.aspx?id=" + id, Pages.Location(page));
                // Eight hours are shown as 1 day.
                Assert.Contains("<span class=rrr>1</span> 天", Pages.Field<Literal>((F.Appform_Nextstep)Next(Pages.Location(page), mgr), "lt_nexttip").Text);
                // The manager's log is marked processed while the form still waits at 0.
                Assert.Equal("1", Data.Row("select isprocess from appform_log where appid=" + id + " and apptype='leave' and toid=" + mgr + " and title='提交审批'")[0].ToString());
                Assert.Equal("0", Data.Row("select auditstatus from appform_leavelists where id=" + id)[0].ToString());
                string mail = NewMail(before);
                Assert.Contains("To: " + Data.Row("select email from users_users where uid=" + emp)[0], mail);
                Assert.Contains("Subject: 请假单审批结果通知", mail);

                // HR's step: a log from mgr to hr. HR's approval finishes the form at auditstatus
                // 1 with a log titled 申请完成 (application complete).
                LogHelper.InsertLog(id.ToString(), "", "", "提交审批", mgr.ToString(), hr.ToString(), AppType.leave);
                page = Pages.Markup<L.Auditing>("/Appleave/AppLeave/Auditing.aspx?id=" + id, hr, false);
                Pages.Call(page, "Page_Load");
                Pages.Call(page, "pass_Click");
                Assert.Equal("1", Data.Row("select auditstatus from appform_leavelists where id=" + id)[0].ToString());
                Assert.NotNull(Data.Row("select id from appform_log where appid=" + id + " and apptype='leave' and title='申请完成'"));
            });
        }

        [Fact]
        public void Auditing_denies_an_overtime_form()
        {
            Web.Run(() =>
            {
                string dept = "加班部" + Tag();
                int emp = Data.User(dept, "staff");
                int mgr = Data.User(dept, "manager");
                DataRow u = Data.Row("select * from users_users where uid=" + emp);
                // Overtime from 18:00 to 20:00 today: 120 minutes.
                int id = AppformHelper.AddNewOvertime(dept, u["username"].ToString(), u["displayname"].ToString(), u["email"].ToString(), u["staffcode"].ToString(),
                    DateTime.Today.AddHours(18), DateTime.Today.AddHours(20), 120, "赶工", "1", emp, u["username"].ToString(), u["email"].ToString(), u["staffcode"].ToString(), "平时加班", "加班费");
                LogHelper.InsertLog(id.ToString(), "", "", "提交审批", emp.ToString(), mgr.ToString(), AppType.overtime);
                // t=o opens the overtime form.
                L.Auditing page = Pages.Markup<L.Auditing>("/Appleave/AppLeave/Auditing.aspx?t=o&id=" + id, mgr, false);
                Pages.Call(page, "Page_Load");
                Assert.Equal("加班单", Pages.Field<Label>(page, "lbl_type").Text);
                // The leave-type row is hidden for overtime.
                Assert.False(Pages.Field<HtmlTableRow>(page, "tr_apptext").Visible);
                Pages.Field<TextBox>(page, "txt_auidtnote").Text = "不需要";
                Pages.Call(page, "deny_Click");
                // Denying redirects to AuditingList, sets auditstatus −1 and logs the typed
                // reason.
                Assert.Equal("/Appform/Appform/AuditingList.aspx", Pages.Location(page));
                Assert.IsAssignableFrom<F.AuditingList>(Next(Pages.Location(page), mgr));
                Assert.Equal("-1", Data.Row("select auditstatus from appform_overtimelists where id=" + id)[0].ToString());
                Assert.EndsWith("拒绝原因：不需要", Data.Row("select contents from appform_log where apptype='overtime' and appid=" + id + " and title='审批拒绝'")[0].ToString());
            });
        }

        [Fact]
        public void MyLeave_lists_own_forms_and_cancels_one_not_yet_approved()
        {
            Web.Run(() =>
            {
                int emp = Data.User("我的部" + Tag(), "staff");
                // Forms of 2.5 hours and 1 hour. The second is then marked approved.
                int open = Apply(emp, 4, DateTime.Today.AddDays(4).ToString("yyyy-MM-dd"), "2.5");
                int done = Apply(emp, 4, DateTime.Today.AddDays(5).ToString("yyyy-MM-dd"), "1");
                DBHelper.Instance.ExeNonquery("update appform_leavelists set auditstatus=1 where id=" + done);
                L.MyLeave page = Pages.Markup<L.MyLeave>("/Appleave/AppLeave/MyLeave.aspx", emp, false);
                Pages.Call(page, "Page_Load");
                Pages.Call(page, "Page_PreRender");
                ListView list = Pages.Field<ListView>(page, "lv_lists");
                Assert.Equal(2, list.Items.Count);
                // The approved one-hour form is listed first, the open one second.
                Assert.Equal("1小时", ((Label)list.Items[0].FindControl("lbl_totalhour")).Text);
                Assert.Equal("2.5小时", ((Label)list.Items[1].FindControl("lbl_totalhour")).Text);
                // Reads the URL from the button's window.open call and loads that page for the
                // employee.
                Func<int, string, Page> opened = (i, b) => Next(Regex.Match(((Button)list.Items[i].FindControl(b)).OnClientClick, "window.open\\('(.*?)'\\)").Groups[1].Value, emp);
                Assert.Equal("2.5", Pages.Field<Label>(opened(1, "btn_view"), "lbl_totalhour").Text);
                // The slip of the approved form; one still waiting is not filled in.
                Assert.Equal(Display(emp), Pages.Field<Label>(opened(0, "btn_print"), "lbl_name1").Text);
                // The slip of the open form leaves the name empty.
                Assert.Equal("", Pages.Field<Label>(opened(1, "btn_print"), "lbl_name1").Text);

                // The del command with the approved form's id is refused.
                Pages.Call(page, "lv_lists_ItemCommand", list, new ListViewCommandEventArgs(list.Items[0], list, new CommandEventArgs("del", done.ToString())));
                Assert.Equal(new[] { "该记录已经被审批完成，请联系管理员进行取消" }, Pages.Messages(page).ToArray());
                Pages.Call(page, "lv_lists_ItemCommand", list, new ListViewCommandEventArgs(list.Items[1], list, new CommandEventArgs("del", open.ToString())));
                // The open form is cancelled to 2:-2, the approved one keeps 1:1, and the list
                // shrinks to one item.
                Assert.Equal("2:-2", Data.Rows("select process, auditstatus from appform_leavelists where id=" + open));
                Assert.Equal("1:1", Data.Rows("select process, auditstatus from appform_leavelists where id=" + done));
                Assert.Single(list.Items);
            });
        }

        [Fact]
        public void Search_finds_forms_by_id_name_status_and_dates_including_the_end_day()
        {
            Web.Run(() =>
            {
                int emp = Data.User("查询部" + Tag(), "staff");
                string code = Data.Row("select staffcode from users_users where uid=" + emp)[0].ToString();
                string day = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd");
                // Form a is day + 10, and form b is day + 12, then approved.
                int a = Apply(emp, 4, day, "8");
                int b = Apply(emp, 4, DateTime.Today.AddDays(12).ToString("yyyy-MM-dd"), "8");
                DBHelper.Instance.ExeNonquery("update appform_leavelists set auditstatus=1 where id=" + b);
                // A range of a single day includes form a on that day.
                Assert.Equal(a + "", Search(code, "", day, day, ""));
                // With no end, both forms are listed, b before a.
                Assert.Equal(b + "," + a, Search(code, "", day, "", ""));
                // Status 1 picks the approved b.
                Assert.Equal(b + "", Search(code, "", "", "", "1"));
                Assert.Equal(a + "", Search(code, a.ToString(), "", "", ""));
                // From day + 11 with status 0: a is before the range and b is approved, so nothing
                // is listed.
                Assert.Equal("", Search(code, "", DateTime.Today.AddDays(11).ToString("yyyy-MM-dd"), "", "0"));
            });
        }

        [Fact]
        public void ImportData_stores_annual_and_sick_days_as_minutes_per_user_and_year()
        {
            Web.Run(() =>
            {
                string t = Tag();
                string[] head = { "登录名", "员工号", "所属年份", "年休假天数", "带薪病假天数" };
                L.ImportData page = Pages.Markup<L.ImportData>("/Appleave/AppLeave/ImportData.aspx", 1, true,
                    new Upload().File("fudExcel", "days.xlsx", Data.Book(".xlsx", "Sheet1", head, "u" + t, "S" + t, 2031, 5, 2.5, "", "X" + t, 2031, 1, 1)));
                Pages.Call(page, "btnUpload_Click");
                Assert.Equal(new[] { "操作成功" }, Pages.Messages(page).ToArray());
                // 5 days × 480 = 2400 minutes, and 2.5 sick days × 480 = 1200 minutes.
                Assert.Equal("2400:1200", Data.Rows("select annualhours, sickhours from leave_data where username='u" + t + "' and year=2031"));
                Assert.Equal("", Data.Rows("select id from leave_data where staffcode='X" + t + "'"));

                page = Pages.Markup<L.ImportData>("/Appleave/AppLeave/ImportData.aspx", 1, true,
                    new Upload().File("fudExcel", "days.xlsx", Data.Book(".xlsx", "Sheet1", head, "u" + t, "S" + t, "2031", "6", "0")));
                Pages.Call(page, "btnUpload_Click");
                Assert.Equal("2880:0", Data.Rows("select annualhours, sickhours from leave_data where username='u" + t + "' and year=2031"));

                page = Pages.Markup<L.ImportData>("/Appleave/AppLeave/ImportData.aspx", 1, true,
                    new Upload().File("fudExcel", "days.xls", Data.Book(".xls", "Sheet1", head, "u" + t, "S" + t, 2031, 9, 9)));
                Pages.Call(page, "btnUpload_Click");
                Assert.Equal(new[] { "上传文件扩展必须是(xlsx)文件！" }, Pages.Messages(page).ToArray());
                Assert.Equal("2880:0", Data.Rows("select annualhours, sickhours from leave_data where username='u" + t + "' and year=2031"));
            });
        }

        [Fact]
        public void LeaveDataProcess_compares_a_sheet_with_leave_annualleave_then_updates_and_deletes_rows()
        {
            Web.Run(() =>
            {
                string t = Tag();
                // Existing rows: A with 80 hours and note n, B with 40 and no note, D with 24 and
                // note x.
                string a = Data.Rows("insert into leave_annualleave(deptname,username,staffcode,totalhour,note) values(N'部','甲','A" + t + "','80','n'); select scope_identity()");
                string b = Data.Rows("insert into leave_annualleave(deptname,username,staffcode,totalhour,note) values(N'部','乙','B" + t + "','40',''); select scope_identity()");
                string d = Data.Rows("insert into leave_annualleave(deptname,username,staffcode,totalhour,note) values(N'部','丁','D" + t + "','24','x'); select scope_identity()");
                string[] head = { "deptname", "groupname", "username", "staffcode", "sex", "totalhour", "note" };
                // The sheet must carry the template name. A has changed hours and note, B is the
                // same, C is new and D has only its note changed.
                L.LeaveDataProcess page = Pages.Markup<L.LeaveDataProcess>("/Appleave/AppLeave/LeaveDataProcess.aspx", 1, true,
                    new Upload().File("fudExcel", "annual.xlsx", Data.Book(".xlsx", "请假模板", head, "部", "", "甲", "A" + t, "", "96", "n2", "部", "", "乙", "B" + t, "", "40", "", "部", "", "丙", "C" + t, "", "8", "", "部", "", "丁", "D" + t, "", "24", "y")));
                page.FillDataSource();
                Pages.Call(page, "btnUpload_Click");
                GridView grid = Pages.Field<GridView>(page, "gv_leavedata");
                // Columns 0, 7 and 9 hold status, hours and note. An unchanged row shows empty
                // hours and note.
                Assert.Equal("有更新:96:n2", Cells(grid, "A" + t, 0, 7, 9));
                Assert.Equal("未更改::", Cells(grid, "B" + t, 0, 7, 9));
                Assert.Equal("新增:8:", Cells(grid, "C" + t, 0, 7, 9));
                // Only the note changed: the hours go along unchanged.
                Assert.Equal("有更新:24:y", Cells(grid, "D" + t, 0, 7, 9));
                // The comparison alone does not store the new row C.
                Assert.Equal("", Data.Rows("select id from leave_annualleave where staffcode='C" + t + "'"));

                // The changed row takes the sheet's values; the unchanged one is deleted; an edit saves what is typed.
                grid.SelectedIndex = Row(grid, "A" + t);
                Pages.Call(page, "gv_leavedata_SelectedIndexChanged");
                Assert.Equal("96:n2", Data.Rows("select totalhour, note from leave_annualleave where id=" + a));
                grid.SelectedIndex = Row(grid, "D" + t);
                Pages.Call(page, "gv_leavedata_SelectedIndexChanged");
                Assert.Equal("24:y", Data.Rows("select totalhour, note from leave_annualleave where id=" + d));
                // Deleting B's grid row deletes B from the table.
                Pages.Call(page, "gv_leavedata_RowDeleting", grid, new GridViewDeleteEventArgs(Row(grid, "B" + t)));
                Assert.Equal("", Data.Rows("select id from leave_annualleave where id=" + b));
                int i = Row(grid, "A" + t);
                // Edit mode, then the typed values are saved. The status becomes 已更新 (updated),
                // read with column 6.
                Pages.Call(page, "gv_leavedata_RowEditing", grid, new GridViewEditEventArgs(i));
                ((TextBox)grid.Rows[i].FindControl("totalhour")).Text = "100";
                ((TextBox)grid.Rows[i].FindControl("note")).Text = "改";
                Pages.Call(page, "gv_leavedata_RowUpdating", grid, new GridViewUpdateEventArgs(i));
                Assert.Equal("100:改", Data.Rows("select totalhour, note from leave_annualleave where id=" + a));
                Assert.Equal("已更新:100", Cells(grid, "A" + t, 0, 6));

                // A workbook without the template sheet is refused.
                page = Pages.Markup<L.LeaveDataProcess>("/Appleave/AppLeave/LeaveDataProcess.aspx", 1, true,
                    new Upload().File("fudExcel", "other.xls", Data.Book(".xls", "Sheet1", head, "部", "", "甲", "A" + t, "", "1", "")));
                Pages.Call(page, "btnUpload_Click");
                // A workbook lacking the template sheet is refused.
                Assert.Equal(new[] { "没有找到《模板工作表》工作表!" }, Pages.Messages(page).ToArray());
            });
        }

        // ---------------------------------------------------------------- helpers

        private static int next = Environment.TickCount % 100000;

        private static string Tag()
        {
            // The counter is seeded from TickCount mod 100000 and followed by four hex characters
            // of a new GUID. With next at 4711 this gives "g4712" plus four hex digits, unique
            // within a run and unlikely to repeat across runs.
            return "g" + (++next) + Guid.NewGuid().ToString("N").Substring(0, 4);
        }

        /// <summary>
        /// New employees of a new department, with the password 123456 and no role; their uids.
        /// </summary>
        private static int[] Users(int n)
        {
            // All n users share one new department, which the tests use to find them together.
            string dept = "模块部" + Tag();
            int[] result = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Each row gets its own Tag-suffixed user name, display name and staff code. The
                // id comes back from scope_identity as text.
                result[i] = int.Parse(Data.Rows("insert into users_users(username,password,displayname,staffcode,email,department) values('m" + Tag()
                    + "','" + Helper.Encrypt("123456") + "',N'员工" + Tag() + "','S" + Tag() + "','m@example.com',N'" + dept + "'); select scope_identity()"));
            }
            return result;
        }

        /// <summary>
        /// A leave form of the type (its index in the list) for one day from 08:00 to 17:00, made with ApplyNew by the
        /// employee, attachment a.pdf; its id.
        /// </summary>
        private static int Apply(int uid, int type, string day, string hours)
        {
            L.ApplyNew page = Submit(uid, type, day, day, hours);
            // Pages.Location is null when the page refused. The ?? "" lets the match fail so the
            // assertion reports it.
            Match m = Regex.Match(Pages.Location(page) ?? "", "^../../Appform/Appform/appform_nextstep.aspx\\?id=(\\d+)&init=1$");
            Assert.True(m.Success, Pages.Location(page));
            return int.Parse(m.Groups[1].Value);
        }

        /// <summary>
        /// The messages ApplyNew shows when the user sends a form with these values.
        /// </summary>
        private static List<string> Try(int uid, int type, string from, string to, string hours)
        {
            L.ApplyNew page = Submit(uid, type, from, to, hours);
            // A refused submit does not redirect.
            Assert.Null(Pages.Location(page));
            return Pages.Messages(page);
        }

        private static L.ApplyNew Submit(int uid, int type, string from, string to, string hours)
        {
            // The hfatta_t123 query value carries the attachment name that is stored with the
            // form.
            L.ApplyNew page = Pages.Markup<L.ApplyNew>("/Appleave/AppLeave/ApplyNew.aspx?hfatta_t123=a.pdf", uid, false);
            Pages.Call(page, "Page_Load");
            // The times are fixed at 08:00–17:00 whatever the calendar preselected.
            Pages.Field<DropDownList>(page, "ddl_starttime").SelectedValue = "08:00";
            Pages.Field<DropDownList>(page, "ddl_endtime").SelectedValue = "17:00";
            // SelectedIndex is the list position, not the type id. Index 1 is stored as type id 2.
            Pages.Field<RadioButtonList>(page, "rbl_leavetypes").SelectedIndex = type;
            Pages.Field<TextBox>(page, "txt_startdate").Text = from;
            Pages.Field<TextBox>(page, "txt_enddate").Text = to;
            Pages.Field<TextBox>(page, "txt_hours").Text = hours;
            Pages.Field<TextBox>(page, "txt_reason").Text = "家事";
            Pages.Call(page, "Button1_Click");
            return page;
        }

        /// <summary>
        /// The page an Appleave page sends the browser to (relative to its folder), compiled from the markup found
        /// there and loaded for the user.
        /// </summary>
        private static Page Next(string location, int uid)
        {
            // The location is resolved against the Appleave/AppLeave folder, and the placeholder
            // host is dropped. For example "../../Appform/Appform/leave_detail.aspx?id=7" gives
            // "/Appform/Appform/leave_detail.aspx?id=7".
            Page page = Pages.Markup<Page>(new Uri(new Uri("http://site/Appleave/AppLeave/"), location).PathAndQuery, uid, false);
            Pages.Call(page, "Page_Load");
            return page;
        }

        /// <summary>
        /// The ids search.aspx lists for the name or staff code, id, dates and statuses given ("" leaves one out).
        /// </summary>
        private static string Search(string key, string id, string from, string to, string status)
        {
            L.Search page = Pages.Markup<L.Search>("/Appleave/AppLeave/search.aspx", 1, false);
            Pages.Call(page, "Page_Load");
            Pages.Field<TextBox>(page, "username").Text = key;
            Pages.Field<TextBox>(page, "txt_id").Text = id;
            Pages.Field<HtmlInputText>(page, "txt_startdate").Value = from;
            Pages.Field<HtmlInputText>(page, "txt_enddate").Value = to;
            // Only the status whose value matches is ticked, and "" ticks none.
            foreach (ListItem item in Pages.Field<CheckBoxList>(page, "cbl_status").Items)
            {
                item.Selected = item.Value == status;
            }
            Pages.Call(page, "Button3_Click");
            List<string> ids = new List<string>();
            foreach (ListViewDataItem item in Pages.Field<ListView>(page, "lv_lists").Items)
            {
                // The ids are read from the bound data items in list order.
                ids.Add(((DataRowView)item.DataItem)["id"].ToString());
            }
            return string.Join(",", ids.ToArray());
        }

        private static int Row(GridView grid, string staffcode)
        {
            for (int i = 0; i < grid.Rows.Count; i++)
            {
                // Column 4 holds the staff code. The method returns −1 when no row matches.
                if (grid.Rows[i].Cells[4].Text == staffcode)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The texts of the cells of the grid's row with the staff code, joined by ':' (the status without its image).
        /// </summary>
        private static string Cells(GridView grid, string staffcode, params int[] cells)
        {
            List<string> texts = new List<string>();
            foreach (int c in cells)
            {
                TableCell cell = grid.Rows[Row(grid, staffcode)].Cells[c];
                string text = cell.Text;
                // Cells with controls, such as the status image, are rendered and their tags
                // stripped.
                if (cell.Controls.Count > 0)
                {
                    StringWriter w = new StringWriter();
                    cell.RenderControl(new HtmlTextWriter(w));
                    text = Regex.Replace(w.ToString(), "<[^>]+>", "");
                }
                // Decoding turns an empty cell's &nbsp; into U+00A0, which is removed, so empty
                // cells give "".
                texts.Add(HttpUtility.HtmlDecode(text).Replace("\u00a0", "").Trim());
            }
            return string.Join(":", texts.ToArray());
        }

        /// <summary>
        /// The one message the mail stand-in received since the files given.
        /// </summary>
        private static string NewMail(string[] before)
        {
            List<string> files = new List<string>(Web.Mails());
            // File names present before are removed, and exactly one new one must remain.
            files.RemoveAll(f => Array.IndexOf(before, f) >= 0);
            Assert.Single(files);
            // Line endings are normalised so tests can match From, To and Subject with \n.
            return File.ReadAllText(files[0]).Replace("\r\n", "\n");
        }

        private static byte[] Download(string path)
        {
            using (System.Net.WebClient c = new System.Net.WebClient())
            {
                // A plain download with no session cookie.
                return c.DownloadData(Http.Site + path);
            }
        }

        /// <summary>
        /// Whether Leave_New shows its batch entry with the allow_batch_leave that web.config now holds (run in the
        /// site's domain, which does not watch web.config: the value is read from the file and set in the domain).
        /// </summary>
        private static bool BatchLeaveShown()
        {
            // The single digit after allow_batch_leave.
            string value = Regex.Match(File.ReadAllText(Path.Combine(Web.Root, "src", "web.config")), "key=\"allow_batch_leave\" value=\"(\\d)\"").Groups[1].Value;
            F.Leave_New page = Pages.Open<F.Leave_New>("/Appform/Appform/Leave_New.aspx", 1);
            // The setting is applied after the page is opened and before Page_Load, which reads
            // it.
            Web.Setting("allow_batch_leave", value);
            Pages.Call(page, "Page_Load");
            return Pages.Field<PlaceHolder>(page, "pnl_batch_cn").Visible;
        }

        private static string Display(int uid)
        {
            return Data.Rows("select displayname from users_users where uid=" + uid);
        }

        private static string Roles(int uid)
        {
            string r = "";
            // Rows come back joined by ','. No rows gives "", which adds no role. Each role ends
            // in ';', in membership-id order.
            foreach (string role in Data.Rows("select rolename from users_usersinroles where uid=" + uid + " order by id").Split(','))
            {
                r += role == "" ? "" : role + ";";
            }
            return r;
        }

        /// <summary>
        /// Users_SetRight for the query, loaded, then with the right list holding the roles the handler given is pressed.
        /// </summary>
        private static Dotnet.Admin.Users_SetRight SetRight(string query, string handler, params string[] roles)
        {
            Dotnet.Admin.Users_SetRight page = Pages.Markup<Dotnet.Admin.Users_SetRight>("/Dotnet/Admin/Users_SetRight.aspx" + query, 1, false);
            Pages.Call(page, "Page_Load");
            if (handler != null)
            {
                xMover mover = Pages.Field<xMover>(page, "ctlRoles");
                // The right list is replaced entirely by the given roles before the handler runs.
                mover.RightItems.Clear();
                foreach (string role in roles)
                {
                    mover.RightItems.Add(role);
                }
                Pages.Call(page, handler);
            }
            return page;
        }

        /// <summary>
        /// UserQuery with the role chosen and its members bound.
        /// </summary>
        private static Dotnet.Admin.UserQuery Members(string role)
        {
            // The role name is escaped into the query.
            Dotnet.Admin.UserQuery page = Pages.Markup<Dotnet.Admin.UserQuery>("/Dotnet/Admin/UserQuery.aspx?name=" + Uri.EscapeDataString(role), 1, false);
            Pages.Call(page, "Page_Load");
            // What the source does when the page has loaded: it reads the chosen role.
            SqlDataSource source = (SqlDataSource)page.FindControl("SqlDataSource1");
            // The parameters are read from the current request, as the source would do before
            // selecting, and then the grid is bound.
            source.SelectParameters.UpdateValues(HttpContext.Current, source);
            Pages.Field<GridView>(page, "GridView1").DataBind();
            return page;
        }

        private static void Run(string sql)
        {
            // Runs a statement and ignores its result.
            Data.Rows(sql);
        }
    }
}
