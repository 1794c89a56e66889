/*
 * Drives the employee side of the leave and overtime forms by opening page objects as a given user
 * through Pages, filling their controls and calling their event handlers by name. Each test then
 * checks the redirect location, the messages shown and the rows written to the database. Every
 * test makes a fresh department and employee with Dept and Employee, so its rows can be found by
 * the new staff code. Pages that bind a ListView or GridView first get templates rebuilt from
 * their .aspx markup by List or Grid, and this must happen before Page_Load binds data. Handlers,
 * print slips, the profile page and the language switch are fetched over HTTP with Http instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;
using P = Appform.Appform;

namespace Appform.Tests
{
    /// <summary>
    /// Issue C: an employee's leave and overtime forms, from the new request through the next step, the lists, the
    /// detail, the slip and the batch import, and the handlers and small pages around them. The ListViews and GridViews
    /// get the templates their markup gives them (read from the .aspx), so the code's FindControl and Cells[n] meet the
    /// markup's controls and columns.
    /// </summary>
    public class EmployeeFormTests
    {
        // ---------------------------------------------------------------- new requests

        [Fact]
        public void Leave_New_stores_a_request_of_two_types_and_goes_to_the_next_step()
        {
            Web.Run(() =>
            {
                // Five days of annual leave, which covers the two days requested below.
                int emp = Employee(Dept(), 5, "staff");
                // Day(1,8) to Day(2,17) with "16" hours is two full working days of annual leave
                // (list index 0).
                P.Leave_New page = NewLeave(emp, Day(1, 8), Day(2, 17), "16", 0);
                // The form offers 11 leave types, the number of rows in appform_leavetypes.
                Assert.Equal(11, Pages.Field<RadioButtonList>(page, "rbl_leavetypes").Items.Count);
                // The new request's id is read from the redirect to the next-step page.
                int id = Id(Pages.Location(page), "appform_nextstep.aspx?id=", "&init=1");
                DataRow r = Data.Row("select * from appform_leavelists where id=" + id);
                Assert.Equal("年休假", r["cnleavetype"]);
                // totalhour is kept in minutes, so 16 hours become 960. The app_annulleave and
                // app_sickleave flags mark the type. A new request has process 1 and auditstatus
                // 0.
                Assert.Equal(new object[] { "960", "1", "0", "1", "0", "" },
                    new object[] { r["totalhour"].ToString(), r["app_annulleave"].ToString(), r["app_sickleave"].ToString(), r["process"].ToString(), r["auditstatus"].ToString(), r["attach"] });

                // Index 1 is sick leave: the 4 hours are stored as 240, with only app_sickleave
                // set.
                page = NewLeave(emp, Day(3, 8), Day(3, 12), "4", 1);
                r = Data.Row("select * from appform_leavelists where id=" + Id(Pages.Location(page), "appform_nextstep.aspx?id=", "&init=1"));
                Assert.Equal(new object[] { "病假", "240", "0", "1" }, new object[] { r["cnleavetype"], r["totalhour"].ToString(), r["app_annulleave"].ToString(), r["app_sickleave"].ToString() });
                // Saving the first request wrote exactly one log row for it.
                Assert.Equal("1", Data.Row("select count(*) from appform_log where apptype='leave' and appid=" + id)[0].ToString());
            });
        }

        [Fact]
        public void Leave_New_refuses_beyond_the_balance_bad_or_zero_hours_end_before_start_across_years_and_bad_dates()
        {
            Web.Run(() =>
            {
                // The balance is three annual days, stored as 1440 minutes.
                int emp = Employee(Dept(), 3, "staff");
                // The cross-year case starts on 31 December of next year, the year the Day() dates
                // fall in.
                int year = DateTime.Today.Year + 1;
                string[][] cases =
                {
                    new[] { "年休假不足，您还有3天年休假", Day(1, 8), Day(4, 17), "32", "0" },
                    new[] { "请假小时数必须是0.5倍小数或者整数", Day(1, 8), Day(1, 17), "八", "1" },
                    new[] { "请假时长必须大于0", Day(1, 8), Day(1, 17), "0", "1" },
                    new[] { "请假结束时间必须大于开始时间", Day(2, 8), Day(1, 17), "8", "1" },
                    new[] { "请假无法跨年，如需跨年，请分开申请", year + "-12-31 08:00", (year + 1) + "-01-02 17:00", "16", "1" },
                    new[] { "时间格式不正确", year + "-13-45 08:00", Day(1, 17), "8", "1" },
                };
                // Each case is the expected message, start, end, hours and type index. The first
                // case asks for 32 hours (four days) against three days of balance. The others use
                // type 1, sick leave.
                foreach (string[] c in cases)
                {
                    P.Leave_New page = NewLeave(emp, c[1], c[2], c[3], int.Parse(c[4]));
                    // The page must show exactly that one message and must not redirect.
                    Assert.Equal(new[] { c[0] }, Pages.Messages(page).ToArray());
                    Assert.Null(Pages.Location(page));
                }
                // None of the refused cases stored a row.
                Assert.Null(Data.Row("select id from appform_leavelists where staffcode='" + Code(emp) + "'"));
                // Within the balance the annual leave goes through.
                Assert.NotNull(Pages.Location(NewLeave(emp, Day(1, 8), Day(3, 17), "24", 0)));
            });
        }

        [Fact]
        public void Overtime_new_stores_the_types_and_goes_to_the_next_step_or_refuses()
        {
            Web.Run(() =>
            {
                // Overtime needs no annual balance, so the employee gets none.
                int emp = Employee(Dept(), 0, "staff");
                // Type 1 with pay 0 is weekend overtime taken as time off. The 2.5 hours become
                // 150 minutes.
                P.Overtime_new page = NewOvertime(emp, Day(1, 18), Day(1, 20), "2.5", 1, 0);
                // The overtime form offers three types.
                Assert.Equal(3, Pages.Field<RadioButtonList>(page, "rbl_type").Items.Count);
                int id = Id(Pages.Location(page), "appform_nextstep.aspx?t=o&id=", "&init=1");
                DataRow r = Data.Row("select * from appform_overtimelists where id=" + id);
                Assert.Equal(new object[] { "周末加班", "调休", "150", Code(emp) }, new object[] { r["overtimetype"], r["paytype"], r["totalhour"].ToString(), r["staffcode"] });

                // The end is before the start, so the request is refused.
                page = NewOvertime(emp, Day(1, 20), Day(1, 18), "2", 0, 1);
                Assert.Equal(new[] { "加班结束时间必须大于开始时间" }, Pages.Messages(page).ToArray());
                // Hours that are not a number are refused with the overtime form's own message.
                page = NewOvertime(emp, Day(1, 18), Day(1, 20), "两", 0, 1);
                Assert.Equal(new[] { "请假小时数必须是小数或者整数" }, Pages.Messages(page).ToArray());
                // Only the first, valid request was stored.
                Assert.Equal("1", Data.Row("select count(*) from appform_overtimelists where staffcode='" + Code(emp) + "'")[0].ToString());
            });
        }

        // ---------------------------------------------------------------- next step

        [Fact]
        public void Next_step_picks_the_approver_by_the_workflow_logs_the_step_and_the_home_counts_it()
        {
            Web.Run(() =>
            {
                // A role name unique to this test lets the workflow row below match only this
                // employee.
                string dept = Dept(), role = "c" + Dept().GetHashCode().ToString("x");
                // The manager is in the employee's department. The auditor and the HR operator are
                // in departments of their own.
                int emp = Employee(dept, 5, role), mgr = Data.User(dept, "manager"), auditor = Data.User(Dept(), "audit");
                int hr = Data.User(Dept(), "hr operator");
                // The rule covers leave requests from 0 to 999 for the new role and names the
                // chain role-manager-hr operator. isforce is 1, which is the case the refused
                // submit below exercises.
                DBHelper.Instance.ExeNonquery("insert into appform_workflow(low,high,workflow,description,orderrole,types,isforce) values(0,999,'" + role + "-manager-hr operator','员工-经理-HR','" + role + "','leave',1)");
                int id = Id(Pages.Location(NewLeave(emp, Day(1, 8), Day(1, 17), "8", 0)), "appform_nextstep.aspx?id=", "&init=1");

                // init=1 is the visit right after saving. The page preselects the audit option and
                // the department's manager, and it shows the rule's description in its tip.
                P.Appform_Nextstep page = NextStep("?id=" + id + "&init=1", emp);
                Assert.True(Pages.Field<RadioButton>(page, "rbl_audit").Checked);
                Assert.Equal(mgr.ToString(), Pages.Field<DropDownList>(page, "ddl_audit").SelectedValue);
                Assert.Contains("员工-经理-HR", Pages.Field<Literal>(page, "lt_nexttip").Text);

                // The rule forces a manager: another approver is refused.
                Pages.Field<DropDownList>(page, "ddl_audit").SelectedValue = auditor.ToString();
                Pages.Call(page, "btn_submit_Click");
                Assert.Equal(new[] { "需要选择manager角色的人审批" }, Pages.Messages(page).ToArray());
                // The refused submit wrote no log row addressed to an approver (toid>0).
                Assert.Null(Data.Row("select id from appform_log where apptype='leave' and appid=" + id + " and toid>0"));

                // A fresh page is opened, so the preselected manager is what gets submitted.
                page = NextStep("?id=" + id + "&init=1", emp);
                Pages.Field<TextBox>(page, "txt_msg").Text = "请批准";
                Pages.Call(page, "btn_submit_Click");
                // On success the page redirects to the leave's detail. It logs an unprocessed step
                // from the employee to the manager, with the message in its contents.
                Assert.Equal("leave_detail.aspx?id=" + id, Pages.Location(page));
                DataRow log = Data.Row("select * from appform_log where apptype='leave' and appid=" + id + " and toid=" + mgr);
                Assert.Equal(new object[] { "提交审批", "0", emp.ToString() }, new object[] { log["title"], log["isprocess"].ToString(), log["fromid"].ToString() });
                Assert.Contains("请批准", log["contents"].ToString());

                // Someone who is neither the applicant nor an approver it was sent to may not send it on.
                int stranger = Data.User(Dept(), "manager");
                // Opened without init, as a later visit would be. The stranger then chooses HR as
                // the next step.
                page = NextStep("?id=" + id, stranger);
                Pages.Field<RadioButton>(page, "rbl_audit").Checked = false;
                Pages.Field<RadioButton>(page, "rbl_hr").Checked = true;
                Pages.Field<DropDownList>(page, "ddl_hr").SelectedValue = hr.ToString();
                Pages.Call(page, "btn_submit_Click");
                Assert.Equal(new[] { "您无权审批本假单" }, Pages.Messages(page).ToArray());
                // The refused stranger left no log row of their own.
                Assert.Null(Data.Row("select id from appform_log where apptype='leave' and appid=" + id + " and fromid=" + stranger));

                // The mail to the approver: the leave template filled with the request, linking to its approval page.
                string mail = AppformHelper.GetLeaveMailContent(id, true);
                // The mail carries the applicant's display name and the leave type.
                Assert.Contains(Data.Row("select displayname from users_users where uid=" + emp)[0].ToString(), mail);
                Assert.Contains("年休假", mail);
                Assert.Contains("/Appform/appform/auditing.aspx?id=" + id, mail);

                // The approver's home shows one form waiting.
                P.Default home = Pages.Open<P.Default>("/Appform/Appform/Default.aspx", mgr);
                // Page_Load on the manager's home page counts the forms waiting for them. The one
                // request just sent makes the popup visible, with the count 1 in red.
                Pages.Call(home, "Page_Load");
                Assert.True(Pages.Field<EeekSoft.Web.PopupWin>(home, "popupWin").Visible);
                Assert.Contains("<b style='color:red'>1</b>", Pages.Field<EeekSoft.Web.PopupWin>(home, "popupWin").Message);
            });
        }

        [Fact]
        public void Next_step_without_a_rule_hands_over_to_hr_and_completes_when_hr_auto_audit_is_on()
        {
            Web.Run(() =>
            {
                // The role is fresh and no workflow row names it, so the next step falls to HR.
                int emp = Employee(Dept(), 0, "c" + Dept().GetHashCode().ToString("x")), hr = Data.User(Dept(), "hr operator");
                int id = Id(Pages.Location(NewOvertime(emp, Day(1, 18), Day(1, 20), "2", 0, 1)), "appform_nextstep.aspx?t=o&id=", "&init=1");
                P.Appform_Nextstep page = NextStep("?t=o&id=" + id + "&init=1", emp);
                Assert.True(Pages.Field<RadioButton>(page, "rbl_hr").Checked);
                // With no rule, choosing an approver is disabled.
                Assert.False(Pages.Field<DropDownList>(page, "ddl_audit").Enabled);
                Pages.Field<DropDownList>(page, "ddl_hr").SelectedValue = hr.ToString();
                // The setting is on only around the submit. It is set back in finally, so later
                // tests see HR auto audit off even if the submit throws.
                Web.Setting("is_hr_auto_audit", "1");
                try
                {
                    Pages.Call(page, "btn_submit_Click");
                }
                finally
                {
                    Web.Setting("is_hr_auto_audit", "0");
                }
                // With auto audit, the hand-over to HR completes the request at once. It is marked
                // approved, logged as handed over to HR and logged again as finished, and the page
                // goes to the auditing list.
                Assert.Equal("AuditingList.aspx", Pages.Location(page));
                Assert.Equal("1", Data.Row("select auditstatus from appform_overtimelists where id=" + id)[0].ToString());
                Assert.Equal("转交归档", Data.Row("select title from appform_log where apptype='overtime' and appid=" + id + " and toid=" + hr)[0]);
                Assert.NotNull(Data.Row("select id from appform_log where apptype='overtime' and appid=" + id + " and contents='申请完成'"));
                string mail = AppformHelper.GetOvertimeMailContent(id, true);
                // Pay index 1 was chosen, so the mail names paid overtime and links to the
                // auditing page with t=o.
                Assert.Contains("支付加班费", mail);
                Assert.Contains("/Appform/appform/Auditing.aspx?id=" + id + "&t=o", mail);
            });
        }

        // ---------------------------------------------------------------- lists, detail, slip

        [Fact]
        public void My_lists_show_the_status_cancel_a_request_and_hide_the_cancelled()
        {
            Web.Run(() =>
            {
                int emp = Employee(Dept(), 5, "staff");
                // Two pending leave requests. The second one is then marked approved directly in
                // the database.
                int a = Id(Pages.Location(NewLeave(emp, Day(1, 8), Day(1, 17), "8", 0)), "appform_nextstep.aspx?id=", "&init=1");
                int b = Id(Pages.Location(NewLeave(emp, Day(2, 8), Day(2, 17), "8", 1)), "appform_nextstep.aspx?id=", "&init=1");
                DBHelper.Instance.ExeNonquery("update appform_leavelists set auditstatus=1 where id=" + b);

                P.Leave_My page = MyList<P.Leave_My>("Leave_My.aspx", emp);
                ListView lv = Pages.Field<ListView>(page, "lv_lists");
                // Both requests are listed, the approved one first. Hours are shown with their
                // unit, so 8 hours read as 8小时.
                Assert.Equal(2, lv.Items.Count);
                Assert.Equal(new[] { "同意", "进行中" }, new[] { Text(lv.Items[0], "lbl_auditstatus"), Text(lv.Items[1], "lbl_auditstatus") });
                Assert.Equal("8小时", Text(lv.Items[1], "lbl_totalhour"));

                // An approved request goes only with an administrator; a pending one is cancelled and then hidden.
                Pages.Call(page, "lv_lists_ItemCommand", lv, new ListViewCommandEventArgs(lv.Items[0], lv, new CommandEventArgs("del", b)));
                Assert.Equal(new[] { "该记录已经被审批完成，请联系管理员进行取消" }, Pages.Messages(page).ToArray());
                Pages.Call(page, "lv_lists_ItemCommand", lv, new ListViewCommandEventArgs(lv.Items[1], lv, new CommandEventArgs("del", a)));
                // Cancelling the pending request sets process 2 and auditstatus -2 and logs the
                // cancellation. The list still hides cancelled requests, so it rebinds to the one
                // left.
                Assert.Equal(new object[] { "2", "-2" }, Cells(Data.Row("select process, auditstatus from appform_leavelists where id=" + a)));
                Assert.Equal("取消申请", Data.Row("select title from appform_log where apptype='leave' and appid=" + a + " and title='取消申请'")[0]);
                Assert.Equal(1, lv.Items.Count);
                // Unchecking the filter and calling its handler rebinds the list with the
                // cancelled request included. That request shows as cancelled, with its delete
                // button disabled.
                Pages.Field<CheckBox>(page, "cb_hidecancel").Checked = false;
                Pages.Call(page, "cb_hidecancel_CheckedChanged");
                Assert.Equal("已取消", Text(lv.Items[1], "lbl_process"));
                Assert.False(((Button)lv.Items[1].FindControl("btn_del")).Enabled);

                // The two overtime lists.
                int o = Id(Pages.Location(NewOvertime(emp, Day(1, 18), Day(1, 20), "2", 0, 1)), "appform_nextstep.aspx?t=o&id=", "&init=1");
                P.MyOvertime mine = MyList<P.MyOvertime>("MyOvertime.aspx", emp);
                ListView ov = Pages.Field<ListView>(mine, "lv_lists");
                Assert.Equal("2小时", Text(ov.Items[0], "lbl_totalhour"));
                // Cancelling from MyOvertime sets process 2, and both overtime lists then show
                // nothing.
                Pages.Call(mine, "lv_lists_ItemCommand", ov, new ListViewCommandEventArgs(ov.Items[0], ov, new CommandEventArgs("del", o)));
                Assert.Equal("2", Data.Row("select process from appform_overtimelists where id=" + o)[0].ToString());
                Assert.Equal(0, ov.Items.Count);
                P.Overtime_My old = MyList<P.Overtime_My>("Overtime_My.aspx", emp);
                Assert.Equal(0, Pages.Field<ListView>(old, "lv_lists").Items.Count);
                // The name of who filed it on someone's behalf is shown as text.
                Assert.Equal("<span class=red>(&lt;b&gt;甲&lt;/b&gt; 代请)</span>", mine.IsBehalfOf("<b>甲</b>", "S1", "S2"));
            });
        }

        [Fact]
        public void Detail_shows_the_request_and_its_log_to_its_owner_only_and_sends_it_on_with_a_message()
        {
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Employee(dept, 5, "staff"), other = Data.User(dept, "staff"), mgr = Data.User(dept, "manager");
                int id = Id(Pages.Location(NewLeave(emp, Day(1, 8), Day(1, 17), "8", 0)), "appform_nextstep.aspx?id=", "&init=1");

                // The owner sees the request's type and hours, plus the single log row written
                // when it was saved.
                P.Leave_Detail page = Pages.Open<P.Leave_Detail>("/Appform/Appform/Leave_Detail.aspx?id=" + id, emp);
                Pages.Call(page, "Page_Load");
                Assert.Equal(new[] { "年休假", "8" }, new[] { Pages.Field<Label>(page, "lbl_apptext").Text, Pages.Field<Label>(page, "lbl_totalhour").Text });
                Assert.Equal(1, Pages.Field<Repeater>(page, "rpt_log").Items.Count);
                // ddl_to is a TextBox that takes a user name. Sending the request on with a
                // message logs a submit step addressed to that user.
                Pages.Field<TextBox>(page, "ddl_to").Text = Data.Row("select username from users_users where uid=" + mgr)[0].ToString();
                Pages.Field<TextBox>(page, "txt_msg").Text = "请看";
                Pages.Call(page, "btn_msg_Click");
                Assert.Equal(new[] { "提交成功" }, Pages.Messages(page).ToArray());
                Assert.Equal("提交审批", Data.Row("select title from appform_log where apptype='leave' and appid=" + id + " and toid=" + mgr)[0]);

                // Another employee of the same department gets a refusal message, and the page's
                // fields stay empty.
                page = Pages.Open<P.Leave_Detail>("/Appform/Appform/Leave_Detail.aspx?id=" + id, other);
                Pages.Call(page, "Page_Load");
                Assert.Equal(new[] { "无权查看其他用户的请假单" }, Pages.Messages(page).ToArray());
                Assert.Equal("", Pages.Field<Label>(page, "txt_displayname").Text);
                // Nor may they send it on by posting the page back.
                page = Pages.Open<P.Leave_Detail>("/Appform/Appform/Leave_Detail.aspx?id=" + id, other, true);
                // Filling ddl_to before Page_Load stands in for posted form values. The page still
                // refuses in btn_msg_Click, so there is still only one log row to the manager.
                Pages.Field<TextBox>(page, "ddl_to").Text = Data.Row("select username from users_users where uid=" + mgr)[0].ToString();
                Pages.Call(page, "Page_Load");
                Pages.Call(page, "btn_msg_Click");
                Assert.Equal(new[] { "无权查看其他用户的请假单" }, Pages.Messages(page).ToArray());
                Assert.Equal("1", Data.Rows("select count(*) from appform_log where apptype='leave' and appid=" + id + " and toid=" + mgr));

                // Type 2 with pay 1 is holiday overtime paid out.
                int o = Id(Pages.Location(NewOvertime(emp, Day(1, 18), Day(1, 20), "2", 2, 1)), "appform_nextstep.aspx?t=o&id=", "&init=1");
                P.Overtime_detail ot = Pages.Open<P.Overtime_detail>("/Appform/Appform/overtime_detail.aspx?id=" + o, emp);
                // The owner sees the holiday type, the paid option and the hours as entered.
                Pages.Call(ot, "Page_Load");
                Assert.Equal(new[] { "节假日加班", "支付加班费", "2" }, new[] { Pages.Field<Label>(ot, "lbl_overtimetype").Text, Pages.Field<Label>(ot, "lbl_paytype").Text, Pages.Field<Label>(ot, "lbl_hours").Text });
                ot = Pages.Open<P.Overtime_detail>("/Appform/Appform/overtime_detail.aspx?id=" + o, other);
                Pages.Call(ot, "Page_Load");
                // The other user sees a blank name on the overtime detail, and their posted send
                // writes no log row.
                Assert.Equal("", Pages.Field<Label>(ot, "lbl_displayname").Text);
                ot = Pages.Open<P.Overtime_detail>("/Appform/Appform/overtime_detail.aspx?id=" + o, other, true);
                Pages.Field<TextBox>(ot, "ddl_to").Text = Data.Row("select username from users_users where uid=" + mgr)[0].ToString();
                Pages.Call(ot, "Page_Load");
                Pages.Call(ot, "btn_msg_Click");
                Assert.Null(Data.Row("select id from appform_log where apptype='overtime' and appid=" + o + " and toid=" + mgr));
            });
        }

        [Fact]
        public void Print_slips_show_the_request_and_warn_while_it_is_not_approved()
        {
            Web.Run(() =>
            {
                int emp = Employee(Dept(), 5, "staff");
                // Day(1,8) to Day(2,12) is 12 hours, one and a half days.
                int id = Id(Pages.Location(NewLeave(emp, Day(1, 8), Day(2, 12), "12", 0)), "appform_nextstep.aspx?id=", "&init=1");
                int o = Id(Pages.Location(NewOvertime(emp, Day(1, 18), Day(1, 20), "2", 0, 1)), "appform_nextstep.aspx?t=o&id=", "&init=1");
                string name = Data.Row("select displayname from users_users where uid=" + emp)[0].ToString();

                // The slips are fetched with a fresh Http that has not signed in.
                Http b = new Http().Get("/Appform/Appform/Leave_Print.aspx?id=" + id);
                // While auditstatus is 0, the leave slip shows a do-not-print warning and no
                // applicant name.
                Assert.Contains("请勿打印", b.Html);
                Assert.DoesNotContain(name, b.Html);
                DBHelper.Instance.ExeNonquery("update appform_leavelists set auditstatus=1 where id=" + id);
                b.Get("/Appform/Appform/Leave_Print.aspx?id=" + id);
                Assert.Equal(200, b.Status);
                Assert.DoesNotContain("请勿打印", b.Html);
                // Once the request is approved, the name fills three numbered lbl_name spans and
                // the 12 hours show as 1.5 days.
                Assert.Equal(3, Regex.Matches(b.Html, "<span id=\"lbl_name\\d\">" + name + "</span>").Count);
                Assert.Contains("<span id=\"lbl_day1\">1.5天</span>", b.Html);

                DBHelper.Instance.ExeNonquery("update appform_overtimelists set auditstatus=1 where id=" + o);
                b.Get("/Appform/Appform/Overtime_Print.aspx?id=" + o);
                // The approved overtime slip shows the working-day type and the paid option in its
                // numbered labels.
                Assert.Contains("<span id=\"lbl_overtimetype3\">平常加班</span>", b.Html);
                Assert.Contains("<span id=\"lbl_paytype1\">支付加班费</span>", b.Html);
            });
        }

        // ---------------------------------------------------------------- batches

        [Fact]
        public void Batch_leave_imports_a_sheet_flags_bad_rows_and_submits_the_good_ones()
        {
            Web.Run(() =>
            {
                string dept = Dept();
                // The balance is two annual days, so the five-day row below must be refused.
                int emp = Employee(dept, 2, "staff"), mgr = Data.User(dept, "manager");
                string user = Data.Row("select username from users_users where uid=" + emp)[0].ToString();
                P.leave_newbatch page = Pages.Open<P.leave_newbatch>("/Appform/Appform/leave_newbatch.aspx", emp);
                // Grid must run before Page_Load, so the columns and the markup's handlers exist
                // when the page binds.
                Grid(page, "leave_newbatch.aspx");
                Pages.Call(page, "Page_Load");
                // The approver is chosen before the upload, and each submitted row is logged to
                // this manager.
                Pages.Field<DropDownList>(page, "rbl_audit").SelectedValue = mgr.ToString();
                // The four rows test a good annual leave, a good sick leave, a type the system
                // doesn't know, and five days of annual leave against two days of balance.
                Upload(page, "c-leave.xlsx", Sheet(new[] { "员工号", "姓名", "请假开始时间", "请假结束时间", "请假共计小时", "请假原因", "请假类别" },
                    new[] { Code(emp), user, Day(1, 8), Day(1, 17), "8", "探亲", "年休假" },
                    new[] { Code(emp), user, Day(2, 8), Day(2, 12), "4", "看病", "病假" },
                    new[] { Code(emp), user, Day(3, 8), Day(3, 17), "8", "出游", "旅游假" },
                    new[] { Code(emp), user, Day(4, 8), Day(8, 17), "40", "长假", "年休假" }));
                // The upload reads the sheet and binds every row, good or bad, to the grid.
                Pages.Call(page, "btnUpload_Click");
                GridView gv = Pages.Field<GridView>(page, "gv_overtimelist");
                Assert.Equal(4, gv.Rows.Count);
                // The third row carries the type-check message and the fourth the balance message.
                // The approver column shows the chosen manager's display name after a '-'.
                Assert.Equal("假种检测失败", Text(gv.Rows[2], "lbl_leavetype"));
                Assert.Equal("年休假不足", Text(gv.Rows[3], "lbl_isok"));
                Assert.Equal(Data.Row("select displayname from users_users where uid=" + mgr)[0].ToString(), Text(gv.Rows[0], "lbl_audit").Split('-')[1]);

                // Submitting stores only the two good rows, in minutes and with their type flags,
                // logs each one to the manager and redirects to the leave list.
                Pages.Call(page, "Button1_Click");
                Assert.Equal("leave_my.aspx", Pages.Location(page));
                DataTable rows = DBHelper.Instance.ExeDataSet("select reason, totalhour, app_annulleave, app_sickleave from appform_leavelists where staffcode='" + Code(emp) + "' order by fromdate").Tables[0];
                Assert.Equal(2, rows.Rows.Count);
                Assert.Equal(new object[] { "探亲", "480", "1", "0" }, Cells(rows.Rows[0]));
                Assert.Equal(new object[] { "看病", "240", "0", "1" }, Cells(rows.Rows[1]));
                Assert.Equal("2", Data.Row("select count(*) from appform_log where apptype='leave' and toid=" + mgr)[0].ToString());

                // Only .xlsx sheets are taken.
                page = Pages.Open<P.leave_newbatch>("/Appform/Appform/leave_newbatch.aspx", emp);
                Pages.Call(page, "Page_Load");
                Pages.Field<DropDownList>(page, "rbl_audit").SelectedValue = mgr.ToString();
                // A .csv file name is refused by its extension.
                Upload(page, "leave.csv", Encoding.UTF8.GetBytes("员工号"));
                Pages.Call(page, "btnUpload_Click");
                Assert.Equal(new[] { "上传文件扩展必须是(xlsx)文件！" }, Pages.Messages(page).ToArray());
                // Removes the sheet that the first import saved.
                Clean("c-leave.xlsx");
            });
        }

        [Fact]
        public void Batch_overtime_imports_a_sheet_and_submits_each_row_with_its_types()
        {
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Employee(dept, 0, "staff"), mgr = Data.User(dept, "manager");
                string user = Data.Row("select username from users_users where uid=" + emp)[0].ToString();
                P.Batchovertime_new page = Pages.Open<P.Batchovertime_new>("/Appform/Appform/Batchovertime_new.aspx", emp);
                Grid(page, "Batchovertime_new.aspx");
                Pages.Call(page, "Page_Load");
                Pages.Field<DropDownList>(page, "rbl_audit").SelectedValue = mgr.ToString();
                // One row is working-day overtime taken as time off, the other holiday overtime
                // paid out. Their 3 and 1.5 hours become 180 and 90 minutes.
                Upload(page, "c-ot.xlsx", Sheet(new[] { "员工号", "姓名", "加班开始时间", "加班结束时间", "加班共计小时", "加班原因", "加班类别", "结算方式" },
                    new[] { Code(emp), user, Day(1, 18), Day(1, 21), "3", "上线", "平常加班", "调休" },
                    new[] { Code(emp), user, Day(2, 18), Day(2, 19), "1.5", "值班", "节假日加班", "支付加班费" }));
                Pages.Call(page, "btnUpload_Click");
                Assert.Equal(2, Pages.Field<GridView>(page, "gv_overtimelist").Rows.Count);
                // Submitting stores both rows with their types and pay options, logs each to the
                // manager and redirects to the overtime list.
                Pages.Call(page, "Button1_Click");
                Assert.Equal("overtime_my.aspx", Pages.Location(page));
                DataTable rows = DBHelper.Instance.ExeDataSet("select reason, totalhour, overtimetype, paytype from appform_overtimelists where staffcode='" + Code(emp) + "' order by fromdate").Tables[0];
                Assert.Equal(new object[] { "上线", "180", "平常加班", "调休" }, Cells(rows.Rows[0]));
                Assert.Equal(new object[] { "值班", "90", "节假日加班", "支付加班费" }, Cells(rows.Rows[1]));
                Assert.Equal("2", Data.Row("select count(*) from appform_log where apptype='overtime' and toid=" + mgr)[0].ToString());
                Clean("c-ot.xlsx");
            });
        }

        // ---------------------------------------------------------------- handlers and small pages

        [Fact]
        public void Handlers_count_working_minutes_across_weekends_holidays_and_make_up_days()
        {
            Web.Run(() =>
            {
                // 2031-03-05 (a Wednesday) is a holiday, 2031-03-08 (a Saturday) a working day; shifts 08-12, 13-17.
                DBHelper.Instance.ExeNonquery("delete from appform_sday where sdate>='2031-03-01' and sdate<'2031-04-01'; insert into appform_sday(sdate,isworkday,calid) values('2031-03-05',0,1); insert into appform_sday(sdate,isworkday,calid) values('2031-03-08',1,1)");
                // The special days are removed in finally even if an assertion fails.
                try
                {
                    Http b = new Http();
                    // Both handler names must give the same answers.
                    foreach (string handler in new[] { "CalLeaveTime", "Handler_CalLeaveTime" })
                    {
                        string url = "/Appform/Appform/" + handler + ".ashx?cmd=CalLeaveTimeSpan&staffcode=1";
                        // Tuesday 04 afternoon is 240, the holiday on 05 is 0 and Thursday 06
                        // morning is 240, so 480.
                        Assert.Equal("480", b.Get(url + "&dt1=2031-03-04+13:00&dt2=2031-03-06+12:00").Html);
                        // Friday 07 afternoon is 240, Saturday 08 (a working day) is 480, Sunday
                        // 09 is 0 and Monday 10 morning is 240, so 960.
                        Assert.Equal("960", b.Get(url + "&dt1=2031-03-07+13:00&dt2=2031-03-10+12:00").Html);
                        // 10 to 12 is 120 minutes and 13 to 14 is 60; the hour between the shifts
                        // is not counted.
                        Assert.Equal("180", b.Get(url + "&dt1=2031-03-04+10:00&dt2=2031-03-04+14:00").Html);
                        // A whole holiday counts no working minutes.
                        Assert.Equal("0", b.Get(url + "&dt1=2031-03-05+08:00&dt2=2031-03-05+17:00").Html);
                    }
                    foreach (string handler in new[] { "CalOvertimeType", "Handler_IsOvertimeType" })
                    {
                        string url = "/Appform/Appform/" + handler + ".ashx?staffcode=1&dt1=";
                        // The marks are 0 for Tuesday 04, 2 for the holiday, 0 for Saturday 08
                        // made a working day, and 1 for the ordinary Sunday 09.
                        Assert.Equal(new[] { "0", "2", "0", "1" }, new[] { b.Get(url + "2031-03-04").Html, b.Get(url + "2031-03-05").Html, b.Get(url + "2031-03-08").Html, b.Get(url + "2031-03-09").Html });
                        // A start with its time of day finds the day's mark too.
                        Assert.Equal("2", b.Get(url + "2031-03-05+19:00").Html);
                    }
                }
                finally
                {
                    DBHelper.Instance.ExeNonquery("delete from appform_sday where sdate>='2031-03-01' and sdate<'2031-04-01'");
                }
            });
        }

        [Fact]
        public void UserHandler_gives_the_remaining_annual_leave_and_time_off_in_lieu()
        {
            Web.Run(() =>
            {
                int emp = Employee(Dept(), 5, "staff");
                string user = Data.Row("select username from users_users where uid=" + emp)[0].ToString();
                // The 12 hours of annual leave (1.5 days) are still pending, and they already
                // count against the five days, leaving 3.5.
                NewLeave(emp, Day(1, 8), Day(2, 12), "12", 0);
                // 16 hours of overtime taken as time off, marked approved on the next line.
                int o = Id(Pages.Location(NewOvertime(emp, Day(1, 18), Day(2, 18), "16", 0, 0)), "appform_nextstep.aspx?t=o&id=", "&init=1");
                DBHelper.Instance.ExeNonquery("update appform_overtimelists set auditstatus=1 where id=" + o);
                // 4 hours filed with leave type index 2.
                NewLeave(emp, Day(3, 8), Day(3, 12), "4", 2);

                Http b = new Http();
                Assert.Equal("3.5", b.Get("/Appform/Appform/UserHandler.ashx?cmd=GetRemainAnnualLeave&LoginName=" + user + "&StaffCode=" + Code(emp) + "&fromdate=" + Day(1, 8).Substring(0, 10)).Html);
                // 1.5 matches the 16 overtime hours less the 4 hours filed with type 2, counted in
                // 8-hour days: 2 − 0.5.
                Assert.Equal("1.5", b.Get("/Appform/Appform/UserHandler.ashx?cmd=GetWorkingDayOff&StaffCode=" + Code(emp)).Html);
            });
        }

        [Fact]
        public void MyProfile_shows_and_saves_the_signed_in_users_profile()
        {
            Web.Run(() =>
            {
                int emp = Employee(Dept(), 0, "staff");
                DataRow u = Data.Row("select * from users_users where uid=" + emp);
                // Without signing in, the profile page answers with a redirect (302).
                Assert.Equal(302, new Http().Get("/Appform/MyProfile.aspx").Status);
                Http b = SignIn(u["username"].ToString()).Get("/Appform/MyProfile.aspx");
                // The signed-in form shows the user's staff code as an input value.
                Assert.Contains("value=\"" + u["staffcode"] + "\"", b.Html);
                // The post keeps the user name, staff code, email and department, and changes the
                // display name, title, sex and mobile.
                b.Post("submit", "username", u["username"].ToString(), "txt_displayname", "新名字", "txt_staffcode", u["staffcode"].ToString(),
                    "email", u["email"].ToString(), "department", u["department"].ToString(), "txt_title", "主管", "ddl_sex", "女",
                    "mobile", "13800000000", "tel", "", "fax", "", "office", "", "image_small", "", "txt_intro", "");
                Assert.Contains("更新成功", b.Html);
                u = Data.Row("select * from users_users where uid=" + emp);
                // The password column still holds the encrypted sign-in password, so saving the
                // profile leaves it unchanged.
                Assert.Equal(new object[] { "新名字", "主管", "女", "13800000000", Helper.Encrypt("123456") }, new object[] { u["displayname"], u["title"], u["sex"], u["mobile"], u["password"] });
            });
        }

        [Fact]
        public void Setlng_switches_the_pages_to_english()
        {
            Web.Run(() =>
            {
                // setlng answers with a redirect and sets the lng cookie.
                Http b = new Http().Get("/Appform/Appform/setlng.aspx?lng=en");
                Assert.Equal(302, b.Status);
                // The cookie jar is a private field of Http, so it is read through reflection.
                Cookie lng = ((CookieContainer)typeof(Http).GetField("cookies", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b)).GetCookies(new Uri(Http.Site))["lng"];
                Assert.Equal("en", lng.Value);

                int emp = Employee(Dept(), 0, "staff");
                P.MyOvertime page = Pages.Open<P.MyOvertime>("/Appform/Appform/MyOvertime.aspx", emp);
                // The page object doesn't go through Http, so the cookie is copied into its
                // request by hand.
                page.Request.Cookies.Add(new HttpCookie("lng", lng.Value));
                // List must wire the templates before Page_Load binds.
                List(page, "MyOvertime.aspx");
                Pages.Call(page, "Page_Load");
                Pages.Call(page, "Page_PreRender");
                // With lng=en, the banner is rendered in English.
                Assert.Equal("My Overtime Form Lists", Pages.Field<Label>(page, "lbl_bannertitle").Text);

                // Asking for cn sets the cookie back.
                b.Get("/Appform/Appform/setlng.aspx?lng=cn");
                Assert.Equal("cn", ((CookieContainer)typeof(Http).GetField("cookies", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b)).GetCookies(new Uri(Http.Site))["lng"].Value);
            });
        }

        [Fact]
        public void Xj_reports_back_from_leave_for_hr_only_and_query_shows_the_balance()
        {
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Employee(dept, 5, "staff"), hr = Data.User(dept, "hr operator");
                // The leave is dated 5 January of this year, so it counts in the balance that
                // query.aspx shows.
                int id = Id(Pages.Location(NewLeave(emp, DateTime.Today.Year + "-01-05 08:00", DateTime.Today.Year + "-01-05 17:00", "8", 0)), "appform_nextstep.aspx?id=", "&init=1");
                string user = Data.Row("select username from users_users where uid=" + emp)[0].ToString();

                // Five days in total, one used by the pending 8 hours, four left.
                Http b = SignIn(user).Get("/Appform/Appform/query.aspx");
                Assert.Contains("<span id=\"lbl_total\">5</span>", b.Html);
                Assert.Contains("<span id=\"lbl_used\">1</span>", b.Html);
                Assert.Contains("<span id=\"lbl_remain\">4</span>", b.Html);

                // When the employee posts the report-back for their own request, process stays at
                // 1.
                b.Get("/Appform/Appform/xj.aspx?id=" + id).Post("Button1");
                Assert.Equal("1", Data.Row("select process from appform_leavelists where id=" + id)[0].ToString());
                // When HR posts it, process becomes 2 and a note is appended to the reason.
                b = SignIn(Data.Row("select username from users_users where uid=" + hr)[0].ToString()).Get("/Appform/Appform/xj.aspx?id=" + id).Post("Button1");
                Assert.Contains("操作成功", b.Html);
                DataRow r = Data.Row("select process, reason from appform_leavelists where id=" + id);
                Assert.Equal("2", r[0].ToString());
                Assert.Contains("进行了销假", r[1].ToString());
            });
        }

        [Fact]
        public void Master_marks_the_current_menu_item()
        {
            Web.Run(() =>
            {
                P.Leave_New page = Pages.Open<P.Leave_New>("/Appform/Appform/Leave_New.aspx", 1);
                // A master page object is built by hand and pointed at the leave page. GetCss
                // returns active only for the file name of the current page.
                P.Appform master = new P.Appform();
                master.Page = page;
                Assert.Equal("active", master.GetCss("Leave_New.aspx"));
                Assert.Equal("", master.GetCss("Leave_My.aspx"));
            });
        }

        // ---------------------------------------------------------------- helpers

        private static int next = Environment.TickCount % 100000;

        /// <summary>
        /// Each call returns a new department name from a counter seeded by the tick count, so
        /// tests and runs don't share departments.
        /// </summary>
        private static string Dept()
        {
            return "C部门" + (++next);
        }

        /// <summary>
        /// A new employee with the roles given and an annual leave of the days given in every year the tests use.
        /// </summary>
        private static int Employee(string dept, int annualDays, params string[] roles)
        {
            // Creates the user with the given roles in the department.
            int uid = Data.User(dept, roles);
            DataRow u = Data.Row("select username, staffcode from users_users where uid=" + uid);
            // Annual days are stored as minutes, 480 per day, for this year and next. Day() dates
            // fall in next January, while query.aspx and the report-back test use this year.
            for (int y = DateTime.Today.Year; y <= DateTime.Today.Year + 1; y++)
            {
                DBHelper.Instance.ExeNonquery("insert into leave_data(username,staffcode,year,annualhours,sickhours) values('" + u[0] + "','" + u[1] + "'," + y + "," + annualDays * 480 + ",0)");
            }
            return uid;
        }

        private static string Code(int uid)
        {
            // The staff code is what the tests use to find an employee's rows.
            return Data.Row("select staffcode from users_users where uid=" + uid)[0].ToString();
        }

        /// <summary>
        /// "yyyy-MM-dd HH:mm" of the n-th weekday of next January.
        /// </summary>
        private static string Day(int n, int hour)
        {
            // The count i is zero-based, so Day(0,h) is the first weekday on or after 1 January.
            // If 1 January is a Wednesday, Day(1,8) is 2 January 08:00 and Day(3,8) is 6 January.
            // Weekends are skipped; holidays are not.
            DateTime d = new DateTime(DateTime.Today.Year + 1, 1, 1);
            for (int i = 0; ; d = d.AddDays(1))
            {
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday && i++ == n) return d.AddHours(hour).ToString("yyyy-MM-dd HH:mm");
            }
        }

        private static int Id(string location, string before, string after)
        {
            // Fails the test unless the location has the given prefix and suffix, then parses the
            // part between them, so appform_nextstep.aspx?id=42&init=1 gives 42.
            Assert.NotNull(location);
            Assert.StartsWith(before, location);
            Assert.EndsWith(after, location);
            return int.Parse(location.Substring(before.Length, location.Length - before.Length - after.Length));
        }

        /// <summary>
        /// Leave_New as the employee fills it in (type: the position in the list, 0 annual leave, 1 sick leave) and submits it.
        /// </summary>
        private static P.Leave_New NewLeave(int uid, string from, string to, string hours, int type)
        {
            P.Leave_New page = Pages.Open<P.Leave_New>("/Appform/Appform/Leave_New.aspx?hfatta_t123=", uid);
            Pages.Call(page, "Page_Load");
            // The form must open with the default times 08:00 and 17:00, which Times then
            // replaces.
            Assert.Equal(new[] { "08:00", "17:00" }, new[] { Pages.Field<DropDownList>(page, "ddl_starttime").SelectedValue, Pages.Field<DropDownList>(page, "ddl_endtime").SelectedValue });
            Times(page, from, to);
            // The type is a position in the radio list, so it follows the order of the leave
            // types.
            Pages.Field<RadioButtonList>(page, "rbl_leavetypes").SelectedIndex = type;
            Pages.Field<TextBox>(page, "txt_hours").Text = hours;
            Pages.Field<TextBox>(page, "txt_reason").Text = "事由";
            // Button1_Click checks the input and either stores the request and sets the redirect,
            // or shows the messages the tests read.
            Pages.Call(page, "Button1_Click");
            return page;
        }

        /// <summary>
        /// Overtime_new filled in and submitted (type: 0 on a working day, 1 weekend, 2 holiday; pay: 0 time off, 1 paid).
        /// </summary>
        private static P.Overtime_new NewOvertime(int uid, string from, string to, string hours, int type, int pay)
        {
            // Page_Load must run before the fields are set, so the lists have their items to
            // select from.
            P.Overtime_new page = Pages.Open<P.Overtime_new>("/Appform/Appform/Overtime_new.aspx", uid);
            Pages.Call(page, "Page_Load");
            Times(page, from, to);
            Pages.Field<RadioButtonList>(page, "rbl_type").SelectedIndex = type;
            Pages.Field<RadioButtonList>(page, "rbl_pay").SelectedIndex = pay;
            Pages.Field<TextBox>(page, "txt_hours").Text = hours;
            Pages.Field<TextBox>(page, "txt_reason").Text = "事由";
            Pages.Call(page, "Button1_Click");
            return page;
        }

        private static void Times(Page page, string from, string to)
        {
            // from and to must be in the form yyyy-MM-dd HH:mm. The first ten characters fill the
            // date box, and the text after the space selects the time, which must be one of the
            // dropdown's values. A malformed date such as month 13 still fits this layout and
            // reaches the page's own check.
            Pages.Field<TextBox>(page, "txt_startdate").Text = from.Substring(0, 10);
            Pages.Field<DropDownList>(page, "ddl_starttime").SelectedValue = from.Substring(11);
            Pages.Field<TextBox>(page, "txt_enddate").Text = to.Substring(0, 10);
            Pages.Field<DropDownList>(page, "ddl_endtime").SelectedValue = to.Substring(11);
        }

        private static P.Appform_Nextstep NextStep(string query, int uid)
        {
            // Page_Load runs at once, so the returned page already shows its preselected next
            // step.
            P.Appform_Nextstep page = Pages.Open<P.Appform_Nextstep>("/Appform/Appform/appform_nextstep.aspx" + query, uid);
            Pages.Call(page, "Page_Load");
            return page;
        }

        private static T MyList<T>(string file, int uid) where T : Page, new()
        {
            // List must run before Page_Load, so the ListView has templates when it binds.
            // Page_PreRender is called only when the page class declares a non-public instance
            // method of that name.
            T page = Pages.Open<T>("/Appform/Appform/" + file, uid);
            List(page, file);
            Pages.Call(page, "Page_Load");
            if (page.GetType().GetMethod("Page_PreRender", BindingFlags.Instance | BindingFlags.NonPublic) != null)
            {
                Pages.Call(page, "Page_PreRender");
            }
            return page;
        }

        private static string Text(Control item, string id)
        {
            // Tags are removed from the label's text and the result trimmed, so text wrapped in
            // markup compares as its plain words.
            return Regex.Replace(((Label)item.FindControl(id)).Text, "<[^>]*>", "").Trim();
        }

        private static object[] Cells(DataRow row)
        {
            object[] r = new object[row.ItemArray.Length];
            // Every cell becomes its string form, so rows compare with arrays of strings.
            for (int i = 0; i < r.Length; i++) r[i] = row[i].ToString();
            return r;
        }

        private static Http SignIn(string user)
        {
            // Signs in with the password every test user is given, and fails the test if the
            // sign-in didn't take.
            Http b = new Http().Get("/Appform/login.aspx");
            b.Post("Button1", "txt_username", user, "txt_pwd", "123456");
            Assert.True(b.SignedIn);
            return b;
        }

        // The templates of a ListView or GridView as its markup gives them: the asp: controls of each template.

        private static string Markup(string file)
        {
            // Reads the page's .aspx from the module's Appform/Appform folder under the
            // application root.
            return File.ReadAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "Appform", "Appform", file));
        }

        private static void List(Page page, string file)
        {
            ListView lv = Wire<ListView>(page, "lv_lists", file);
            // Only the first ItemTemplate is taken, matched lazily across lines.
            string item = Regex.Match(Markup(file), "<ItemTemplate>(.*?)</ItemTemplate>", RegexOptions.Singleline).Groups[1].Value;
            // The default ListView layout needs a control with ID itemPlaceholder to put its items
            // in.
            lv.LayoutTemplate = new Template(c => c.Controls.Add(new PlaceHolder { ID = "itemPlaceholder" }));
            lv.ItemTemplate = new Template(c => Controls(c, item));
        }

        private static void Grid(Page page, string file)
        {
            GridView gv = Wire<GridView>(page, "gv_overtimelist", file);
            // The columns are added in markup order, so Cells[n] and FindControl see the same
            // positions as the real page. A BoundField without DataFormatString gets an empty one.
            gv.AutoGenerateColumns = false;
            foreach (Match m in Regex.Matches(Markup(file), "<asp:BoundField[^>]*>|<asp:TemplateField.*?</asp:TemplateField>", RegexOptions.Singleline))
            {
                string column = m.Value;
                if (column.StartsWith("<asp:BoundField"))
                {
                    gv.Columns.Add(new BoundField { DataField = Attr(column, "DataField"), DataFormatString = Attr(column, "DataFormatString") ?? "" });
                }
                else
                {
                    // The whole TemplateField block becomes the template's markup. column is
                    // declared inside the loop, so each lambda keeps its own block.
                    gv.Columns.Add(new TemplateField { ItemTemplate = new Template(c => Controls(c, column)) });
                }
            }
        }

        /// <summary>
        /// The page's control, with the handlers its markup wires to its events (OnItemDataBound="...").
        /// </summary>
        private static T Wire<T>(Page page, string id, string file) where T : Control
        {
            T control = Pages.Field<T>(page, id);
            // Finds the control's tag only when ID is the first attribute after the tag name.
            string tag = Regex.Match(Markup(file), "<asp:\\w+ ID=\"" + id + "\"[^>]*>").Value;
            // Each OnX="Y" attribute adds the page method Y, public or not, as the handler of
            // event X; OnItemDataBound, for example, wires ItemDataBound.
            foreach (Match m in Regex.Matches(tag, "\\sOn(\\w+)=\"(\\w+)\""))
            {
                EventInfo e = typeof(T).GetEvent(m.Groups[1].Value);
                MethodInfo handler = page.GetType().GetMethod(m.Groups[2].Value, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                e.AddEventHandler(control, Delegate.CreateDelegate(e.EventHandlerType, page, handler));
            }
            return control;
        }

        private static void Controls(Control container, string markup)
        {
            foreach (Match m in Regex.Matches(markup, "<asp:(\\w+) [^>]*>"))
            {
                // Each asp: tag is created as the System.Web control of that name. Nested controls
                // all become direct children of the container, where FindControl from the item
                // still finds them.
                Type type = typeof(Label).Assembly.GetType("System.Web.UI.WebControls." + m.Groups[1].Value);
                // The TemplateField's own opening tag also matches the pattern, and it is skipped.
                if (type == typeof(TemplateField)) continue;
                Control c = (Control)Activator.CreateInstance(type);
                c.ID = Attr(m.Value, "ID");
                // A HiddenField keeps the Value written in its markup, or an empty string when
                // there is none.
                if (c is HiddenField) ((HiddenField)c).Value = Attr(m.Value, "Value") ?? "";
                container.Controls.Add(c);
            }
        }

        private static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            // Returns null when the attribute is absent, so callers can supply a default.
            return m.Success ? m.Groups[1].Value : null;
        }

        // An upload: the page's request becomes a multipart POST carrying the file in its FileUpload fudExcel.

        private static byte[] Sheet(string[] header, params string[][] rows)
        {
            // The rows are flattened in order into one value list, laid out under the header's
            // columns.
            List<object> values = new List<object>();
            foreach (string[] row in rows)
            {
                values.AddRange(row);
            }
            return Data.Book(".xlsx", "Sheet1", header, values.ToArray());
        }

        private static void Upload(Page page, string fileName, byte[] content)
        {
            // The new context carries the multipart request and replaces both HttpContext.Current
            // and the page's context. The signed-in user is copied over, so the page still acts as
            // the same employee.
            HttpContext old = HttpContext.Current;
            HttpContext context = new HttpContext(new Worker(page.Request.AppRelativeCurrentExecutionFilePath.TrimStart('~'), "",
                new Upload().File("fudExcel", fileName, content)));
            context.User = old.User;
            HttpContext.Current = context;
            Pages.Attach(page, context, true);
        }

        /// <summary>
        /// Removes the sheets the batch pages saved under the module's temp/.
        /// </summary>
        private static void Clean(string fileName)
        {
            // Deletes every file in the module's temp folder whose name ends with the given name.
            foreach (string file in Directory.GetFiles(HttpContext.Current.Server.MapPath(AppHelper.GetAppPath() + "temp/"), "*" + fileName))
            {
                File.Delete(file);
            }
        }
    }
}
