/*
 * Drives the Appform approval pages, department views, reports and Excel exports end to end
 * against the program's database. Each test makes its own department and users, creates leave and
 * overtime requests through AppformHelper and addresses the first approval step with LogHelper. It
 * then either calls a page object's handlers by name or goes over HTTP with a signed-in Http
 * session, and checks controls, messages, redirects and the rows of appform_leavelists,
 * appform_overtimelists and appform_log. The helpers at the end build the data, supply the
 * templates and command names the handlers look for, and read results back from rendered HTML and
 * xlsx workbooks. Most expected figures follow from the minutes stored on each request: 60 make an
 * hour, and 480 make a day in the day-based reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using P = Appform.Appform;

namespace Appform.Tests
{
    /// <summary>
    /// Issue D: approving forms (one, in batches, by the administrator), the department views, the reports and the
    /// exports, and the approval rules. Requests are made with the program's AppformHelper.AddNewLeave/AddNewOvertime
    /// and addressed to their approver in appform_log, as the next-step page does.
    /// </summary>
    public class ApprovalReportTests
    {
        /// <summary>
        /// Every page in the list must answer a signed-in administrator with a 302 to the vendor
        /// root, whatever its query string. The assert message carries the page, status and
        /// location, so a failure names the page that broke the rule.
        /// </summary>
        [Fact]
        public void Pages_behind_the_licence_check_compile_and_send_to_the_vendor()
        {
            // The sign-in comes first, so each redirect checked below is answered to a signed-in
            // user.
            Http b = new Http().Get("/Appform/login.aspx").Post("Button1", "txt_username", "admin", "txt_pwd", "123456");
            foreach (string page in new[] { "AuditingList.aspx", "Auditing.aspx?id=0", "Auditing.aspx?t=o&id=1", "AuditResult.aspx", "appform_nextsteps.aspx?id=1,2",
                "Dept_Leave.aspx", "mydeptlist.aspx", "search.aspx", "Pop_Select.aspx", "Report_Export.aspx", "Report_chart.aspx", "Report_table_leave.aspx",
                "Report_table_overtime.aspx", "Reports_leave.aspx", "workflow.aspx" })
            {
                b.Get("/Appform/Appform/" + page);
                // Passing the Location through Uri normalises it before the compare: a host-only
                // address gains its trailing slash, so either form of the header passes.
                Assert.True(b.Status == 302 && new Uri(b.Location).ToString() == "http://www.vendor.example/", page + ": " + b.Status + " " + b.Location);
            }
        }

        // ---------------------------------------------------------------- approval

        [Fact]
        public void AuditingList_lists_the_forms_waiting_and_denies_or_passes_them_in_batches()
        {
            // The manager gets two leave forms and one overtime form, and a third leave form goes
            // to a manager of another department. The list must show only what is addressed to the
            // signed-in approver, and a batch action must touch only those forms.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager"), other = Data.User(Dept(), "manager");
                // Amounts are in minutes: 480 is a full day and 240 half a day. l3 goes to the
                // other manager and serves as the control that batch actions by mgr must leave
                // unchanged.
                int l1 = Leave(emp, Day(0, 9), 480, 1, mgr), l2 = Leave(emp, Day(1, 9), 240, 1, mgr), l3 = Leave(emp, Day(2, 9), 60, 1, other);
                int o1 = Overtime(emp, Day(0, 18), 120, "支付加班费", mgr);

                P.AuditingList page = Pages.Open<P.AuditingList>("/Appform/Appform/AuditingList.aspx", mgr);
                // Page_Load binds both ListViews, which need the layout placeholder and the item
                // controls Lists supplies.
                Lists(page, "lv_leave", "lv_overtime");
                Pages.Call(page, "Page_Load");
                // l1 and l2 are addressed to mgr, so two rows; l3 waits for other and is not
                // counted.
                Assert.Equal(2, Pages.Field<ListView>(page, "lv_leave").Items.Count);
                Assert.Equal(1, Pages.Field<ListView>(page, "lv_overtime").Items.Count);

                // Deny one leave form and pass the overtime form on to the next step; l3, sent to another, is left alone.
                page = Pages.Open<P.AuditingList>("/Appform/Appform/AuditingList.aspx?theids=" + l1 + "," + l3, mgr, true);
                // theids names l1 and l3, but only l1 has a step addressed to mgr. The deny
                // handler must leave l3 alone, and the asserts further down show that it does.
                Pages.Call(page, "Page_Load");
                // The deny handler serves both lists and tells them apart by the button's
                // CommandName, which Button sets to "leave" here.
                Pages.Call(page, "btn_disagreen_Click", Button(page, "btn_leave_disagreen", "leave"), EventArgs.Empty);
                Assert.EndsWith("/Appform/Appform/auditinglist.aspx", page.Response.RedirectLocation);
                // Deny ends the form at once with auditstatus -1, while l2, which was not named in
                // theids, stays pending at 0.
                Assert.Equal("-1", Data.Row("select auditstatus from appform_leavelists where id=" + l1)[0].ToString());
                Assert.Equal("0", Data.Row("select auditstatus from appform_leavelists where id=" + l2)[0].ToString());

                page = Pages.Open<P.AuditingList>("/Appform/Appform/AuditingList.aspx?theids=" + o1, mgr, true);
                Pages.Call(page, "Page_Load");
                // Agreeing does not finish the form. It redirects to the batch next-step page with
                // t=o for overtime and the ids, where the next approver is chosen.
                Pages.Call(page, "btn_agreen_Click", Button(page, "btn_overtime_agreen", "overtime"), EventArgs.Empty);
                Assert.Equal("appform_nextsteps.aspx?t=o&id=" + o1, Pages.Location(page));
                // The overtime form stays pending at 0. Only mgr's step in appform_log is marked
                // processed (isprocess 1), which is what drops it from mgr's list below.
                Assert.Equal("0", Data.Row("select auditstatus from appform_overtimelists where id=" + o1)[0].ToString());
                Assert.Equal("1", Data.Row("select isprocess from appform_log where apptype='overtime' and appid=" + o1 + " and toid=" + mgr)[0].ToString());

                // What is left waiting: l2 only; l3 waits for someone else.
                page = Pages.Open<P.AuditingList>("/Appform/Appform/AuditingList.aspx", mgr);
                // A fresh page shows the state after both batches: l1 is denied and o1's step is
                // processed, so only l2 is left for mgr.
                Lists(page, "lv_leave", "lv_overtime");
                Pages.Call(page, "Page_Load");
                Assert.Equal(1, Pages.Field<ListView>(page, "lv_leave").Items.Count);
                Assert.Equal(0, Pages.Field<ListView>(page, "lv_overtime").Items.Count);
                // l3 is still pending, which confirms that the deny batch with its id was limited
                // to mgr's own forms.
                Assert.Equal("0", Data.Row("select auditstatus from appform_leavelists where id=" + l3)[0].ToString());
            });
        }

        [Fact]
        public void Batch_next_step_sends_the_forms_to_the_approver_or_to_hr_who_completes_them()
        {
            // Forms are sent in a batch to a next approver, an empty choice is refused, and forms
            // sent on to an HR operator are completed by that operator's batch pass.
            Web.Run(() =>
            {
                string dept = Dept();
                // The general manager and the HR operator belong to other departments; the
                // next-step choices must still offer them.
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager"), gm = Data.User(Dept(), "general manager"), hr = Data.User(Dept(), "hr operator");
                // All three forms are full days. l3 goes straight to gm, so it has no step
                // addressed to mgr.
                int l1 = Leave(emp, Day(0, 9), 480, 1, mgr), l2 = Leave(emp, Day(1, 9), 480, 1, mgr), l3 = Leave(emp, Day(2, 9), 480, 1, gm);

                // To the next approver: the form list and its choices come from Page_Load; l3 was not sent to mgr.
                P.appform_nextsteps page = Pages.Open<P.appform_nextsteps>("/Appform/Appform/appform_nextsteps.aspx?id=" + l1 + "%2C" + l2 + "%2C" + l3, mgr);
                // The id list arrives URL-encoded (%2C between the ids); later calls use plain
                // commas, and both forms must be accepted.
                Pages.Call(page, "Page_Load");
                // The next-approver radio is chosen by default, and its drop-down must list gm as
                // a choice.
                Assert.True(Pages.Field<RadioButton>(page, "rbl_audit").Checked);
                Assert.NotNull(Pages.Field<DropDownList>(page, "ddl_audit").Items.FindByValue(gm.ToString()));
                Pages.Field<DropDownList>(page, "ddl_audit").SelectedValue = gm.ToString();
                Pages.Call(page, "btn_submit_Click");
                Assert.Contains("操作成功", Pages.Messages(page));
                Assert.Equal("AuditingList.aspx", Pages.Location(page));
                // One new unprocessed step per form is written to gm: two rows, for l1 and l2.
                Assert.Equal(2, DBHelper.Instance.ExeDataSet("select id from appform_log where apptype='leave' and isprocess=0 and toid=" + gm + " and appid in (" + l1 + "," + l2 + ")").Tables[0].Rows.Count);
                // l3 gets no step from mgr, because mgr was never its addressee even though its id
                // was posted.
                Assert.Null(Data.Row("select id from appform_log where apptype='leave' and fromid=" + mgr + " and appid=" + l3));

                // No one chosen: nothing is written.
                page = Pages.Open<P.appform_nextsteps>("/Appform/Appform/appform_nextsteps.aspx?id=" + l1, gm);
                Pages.Call(page, "Page_Load");
                // Index 0 is the drop-down's first entry, which the page treats as no choice: it
                // shows "请选择下一步操作人员" and writes nothing.
                Pages.Field<DropDownList>(page, "ddl_audit").SelectedIndex = 0;
                Pages.Call(page, "btn_submit_Click");
                Assert.Contains("请选择下一步操作人员", Pages.Messages(page));

                // To HR: the HR operator's batch pass completes them.
                page = Pages.Open<P.appform_nextsteps>("/Appform/Appform/appform_nextsteps.aspx?id=" + l1 + "," + l2, gm);
                // gm now forwards l1 and l2 to HR, so the HR radio replaces the approver radio and
                // the HR operator is picked in ddl_hr.
                Pages.Call(page, "Page_Load");
                Pages.Field<RadioButton>(page, "rbl_audit").Checked = false;
                Pages.Field<RadioButton>(page, "rbl_hr").Checked = true;
                Pages.Field<DropDownList>(page, "ddl_hr").SelectedValue = hr.ToString();
                Pages.Call(page, "btn_submit_Click");
                // Forwarding to HR still leaves the form pending (0). The log step to hr carries
                // the title "转交归档".
                Assert.Equal("0", Data.Row("select auditstatus from appform_leavelists where id=" + l1)[0].ToString());
                Assert.Equal("转交归档", Data.Row("select title from appform_log where apptype='leave' and appid=" + l2 + " and toid=" + hr)[0]);

                // hr's batch pass names all three forms, but l3 has no step addressed to hr.
                P.AuditingList list = Pages.Open<P.AuditingList>("/Appform/Appform/AuditingList.aspx?theids=" + l1 + "," + l2 + "," + l3, hr, true);
                Pages.Call(list, "Page_Load");
                Pages.Call(list, "btn_agreen_Click", Button(list, "btn_leave_agreen", "leave"), EventArgs.Empty);
                Assert.Contains("申请流程完成", Pages.Messages(list));
                Assert.Equal("AuditingList.aspx", Pages.Location(list));
                // Exactly two forms, l1 and l2, reach auditstatus 1 ("申请流程完成"); l3 stays as it
                // was.
                Assert.Equal(2, DBHelper.Instance.ExeDataSet("select id from appform_leavelists where auditstatus=1 and id in (" + l1 + "," + l2 + "," + l3 + ")").Tables[0].Rows.Count);
            });
        }

        [Fact]
        public void Auditing_approves_one_form_and_sends_it_to_the_next_step_or_completes_it_for_hr()
        {
            // The single-form page shows a form, and a pass either sends it to the next step or,
            // for the HR operator it was forwarded to, completes it. Once decided, the page
            // refuses a second decision.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager"), hr = Data.User(Dept(), "hr operator");
                // 90 minutes shows on the page as "1.5" hours.
                int l1 = Leave(emp, Day(0, 9), 90, 1, mgr);
                // The reason is given HTML tags so the page can be checked to show it encoded
                // rather than as markup.
                DBHelper.Instance.ExeNonquery("update appform_leavelists set reason='<b>急</b>' where id=" + l1);

                P.Auditing page = Pages.Open<P.Auditing>("/Appform/Appform/Auditing.aspx?id=" + l1, mgr);
                Pages.Call(page, "Page_Load");
                Assert.Equal("1.5", Pages.Field<Label>(page, "lbl_total").Text);
                // Type 1 is the leave type whose name the page shows as "年休假".
                Assert.Equal("年休假", Pages.Field<Label>(page, "lbl_apptext").Text);
                // Label text is compared as rendered, so the encoded entities show that the reason
                // was HTML-encoded before display.
                Assert.Equal("&lt;b&gt;急&lt;/b&gt;", Pages.Field<Label>(page, "lbl_reason").Text);
                Assert.Empty(Pages.Messages(page));

                Pages.Field<TextBox>(page, "txt_auidtnote").Text = "可以";
                // The note typed in txt_auidtnote is written into the "审批同意" log entry as
                // "留言为：可以". The single-form pass redirects to appform_nextstep.aspx (singular),
                // and the form stays pending.
                Pages.Call(page, "pass_Click");
                Assert.Equal("appform_nextstep.aspx?id=" + l1, Pages.Location(page));
                Assert.Equal("0", Data.Row("select auditstatus from appform_leavelists where id=" + l1)[0].ToString());
                Assert.Contains("留言为：可以", Data.Row("select contents from appform_log where title='审批同意' and apptype='leave' and appid=" + l1)[0].ToString());

                // Once decided, the approver is told so.
                page = Pages.Open<P.Auditing>("/Appform/Appform/Auditing.aspx?id=" + l1, mgr);
                // Reopening after the decision shows "该假单您已经审批过" and disables pass. Calling deny
                // anyway is refused with "您无权审批本假单" and leaves the status at 0.
                Pages.Call(page, "Page_Load");
                Assert.Contains("该假单您已经审批过", Pages.Messages(page));
                Assert.False(Pages.Field<Button>(page, "pass").Enabled);
                Pages.Call(page, "deny_Click");
                Assert.Contains("您无权审批本假单", Pages.Messages(page));
                Assert.Equal("0", Data.Row("select auditstatus from appform_leavelists where id=" + l1)[0].ToString());

                // The HR operator the form was forwarded to completes it; an overtime form goes by t=o.
                LogHelper.InsertLog(l1.ToString(), "", "转交归档", "转交归档", mgr.ToString(), hr.ToString(), AppType.leave);
                // A "转交归档" step from mgr to hr is inserted directly, as the next-step page does
                // when forwarding to HR. hr's pass then completes the form with auditstatus 1.
                page = Pages.Open<P.Auditing>("/Appform/Appform/Auditing.aspx?id=" + l1, hr);
                Pages.Call(page, "Page_Load");
                Pages.Call(page, "pass_Click");
                Assert.Contains("申请流程完成", Pages.Messages(page));
                Assert.Equal("1", Data.Row("select auditstatus from appform_leavelists where id=" + l1)[0].ToString());

                // An overtime form is opened with t=o. Its 150 minutes show as "2.5" hours, its
                // text joins the overtime kind "平常加班" and the pay type "调休", and its pass redirect
                // keeps t=o.
                int o1 = Overtime(emp, Day(0, 18), 150, "调休", mgr);
                page = Pages.Open<P.Auditing>("/Appform/Appform/Auditing.aspx?t=o&id=" + o1, mgr);
                Pages.Call(page, "Page_Load");
                Assert.Equal("2.5", Pages.Field<Label>(page, "lbl_total").Text);
                Assert.Equal("平常加班 调休", Pages.Field<Label>(page, "lbl_apptext").Text);
                Pages.Call(page, "pass_Click");
                Assert.Equal("appform_nextstep.aspx?t=o&id=" + o1, Pages.Location(page));
            });
        }

        [Fact]
        public void Auditing_deny_ends_the_form_and_only_the_addressee_may_decide()
        {
            // Only the user a form's current step is addressed to may decide it. A deny ends the
            // form with the reason in the log.
            Web.Run(() =>
            {
                string dept = Dept();
                // mgr2 shares mgr's department and role, so only the log addressee tells them
                // apart.
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager"), mgr2 = Data.User(dept, "manager");
                int l1 = Leave(emp, Day(0, 9), 480, 1, mgr);

                // A manager of the same department the form was not sent to may not decide it.
                P.Auditing page = Pages.Open<P.Auditing>("/Appform/Appform/Auditing.aspx?id=" + l1, mgr2);
                // For mgr2 both buttons are disabled and the page shows "您无权审批本假单".
                Pages.Call(page, "Page_Load");
                Assert.Contains("您无权审批本假单", Pages.Messages(page));
                Assert.False(Pages.Field<Button>(page, "pass").Enabled);
                Assert.False(Pages.Field<Button>(page, "deny").Enabled);
                // Nor by posting the addressee's step as the log id.
                Pages.Field<HiddenField>(page, "hf_logid").Value = Data.Row("select id from appform_log where apptype='leave' and appid=" + l1 + " and toid=" + mgr)[0].ToString();
                // Even with hf_logid set to mgr's own step id, deny by mgr2 must change nothing:
                // the form stays at auditstatus 0 and mgr's step stays unprocessed.
                Pages.Call(page, "deny_Click");
                Assert.Equal("0:0", Data.Rows("select l.auditstatus, g.isprocess from appform_leavelists l, appform_log g where l.id=" + l1 + " and g.apptype='leave' and g.appid=l.id and g.toid=" + mgr));

                page = Pages.Open<P.Auditing>("/Appform/Appform/Auditing.aspx?id=" + l1, mgr);
                // For the real addressee the page loads without messages.
                Pages.Call(page, "Page_Load");
                Assert.Empty(Pages.Messages(page));
                Pages.Field<TextBox>(page, "txt_auidtnote").Text = "人手不足";
                // Deny writes auditstatus -1 and a "审批拒绝" log entry whose contents hold "拒绝原因："
                // followed by the note. It then redirects to AuditingList.aspx.
                Pages.Call(page, "deny_Click");
                Assert.EndsWith("/Appform/Appform/AuditingList.aspx", page.Response.RedirectLocation);
                Assert.Equal("-1", Data.Row("select auditstatus from appform_leavelists where id=" + l1)[0].ToString());
                Assert.Contains("拒绝原因：人手不足", Data.Row("select contents from appform_log where title='审批拒绝' and appid=" + l1)[0].ToString());
            });
        }

        [Fact]
        public void AuditResult_lists_the_forms_the_user_decided_page_by_page()
        {
            // Three forms sent to mgr, one of them denied directly in the table, must all appear
            // in mgr's decided list, both whole and through the pager.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager");
                int l1 = Leave(emp, Day(0, 9), 480, 1, mgr), l2 = Leave(emp, Day(1, 9), 480, 1, mgr), l3 = Leave(emp, Day(2, 9), 480, 1, mgr);
                // l2 is marked denied straight in the table so its row shows the denied label.
                DBHelper.Instance.ExeNonquery("update appform_leavelists set auditstatus=-1 where id=" + l2);

                P.AuditResult page = Pages.Open<P.AuditResult>("/Appform/Appform/AuditResult.aspx", mgr);
                Lists(page, "lv_lists");
                // ItemDataBound is attached by hand so that each item's status label and buttons
                // are filled while the ListView binds.
                Pages.Field<ListView>(page, "lv_lists").ItemDataBound += (s, e) => Pages.Call(page, "lv_lists_ItemDataBound", s, e);
                Pages.Call(page, "Page_Load");
                Pages.Call(page, "Page_PreRender");
                ListView lv = Pages.Field<ListView>(page, "lv_lists");
                // All three forms are listed, newest first: item 0 is l3, item 1 is the denied l2
                // and item 2 is l1.
                Assert.Equal(3, lv.Items.Count);
                Assert.Contains("拒绝", ((Label)lv.Items[1].FindControl("lbl_auditstatus")).Text);
                // The audit button's client script opens auditing.aspx for that row's id.
                Assert.Contains("auditing.aspx?id=" + l3, ((Button)lv.Items[0].FindControl("btn_audit")).OnClientClick);

                // The pager's second page: the ListView shows the rows from there on.
                page = Pages.Open<P.AuditResult>("/Appform/Appform/AuditResult.aspx", mgr, true);
                // The ListView gets its templates before the pager is set up and before Page_Load
                // binds.
                Lists(page, "lv_lists");
                DataPager pager = Pages.Field<DataPager>(page, "DataPager2");
                pager.PagedControlID = "lv_lists";
                pager.PageSize = 2;
                // DataPager.OnInit is protected, so it is invoked through reflection to let the
                // pager take up its ListView as page initialisation would.
                typeof(DataPager).GetMethod("OnInit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pager, new object[] { EventArgs.Empty });
                Pages.Field<ListView>(page, "lv_lists").ItemDataBound += (s, e) => Pages.Call(page, "lv_lists_ItemDataBound", s, e);
                Pages.Call(page, "Page_Load");
                // PagePropertiesChangingEventArgs(2, 2) asks for start row 2 with 2 rows a page.
                // With three rows that leaves only the third, l1.
                Pages.Call(page, "lv_lists_PagePropertiesChanging", page, new PagePropertiesChangingEventArgs(2, 2));
                lv = Pages.Field<ListView>(page, "lv_lists");
                Assert.Equal(1, lv.Items.Count);
                // The view button of that remaining row points to Leave_Detail.aspx with l1's id.
                Assert.Contains("Leave_Detail.aspx?id=" + l1, ((Button)lv.Items[0].FindControl("btn_view")).OnClientClick);
            });
        }

        [Fact]
        public void Ajax_del_lets_the_administrator_pass_deny_and_delete_forms()
        {
            // The ajax endpoint's pass, deny and delete take effect only for the administrator. A
            // staff member's call still answers 200 but changes nothing.
            Web.Run(() =>
            {
                int emp = Data.User(Dept(), "staff");
                // The approver uid 0 addresses the first step to uid 0 rather than to a created
                // user, since only the administrator acts here.
                int l1 = Leave(emp, Day(0, 9), 480, 1, 0), l2 = Leave(emp, Day(1, 9), 480, 1, 0), o1 = Overtime(emp, Day(0, 18), 60, "支付加班费", 0);

                Http staff = SignIn(Data.Row("select username from users_users where uid=" + emp)[0].ToString());
                staff.Get("/Appform/Appform/ajax/ajax_del.aspx?types=leave&t=pass&ids=" + l1);
                Assert.Equal(200, staff.Status);
                // The staff call got 200, yet l1 stays pending at 0.
                Assert.Equal("0", Data.Row("select auditstatus from appform_leavelists where id=" + l1)[0].ToString());

                Http admin = SignIn("admin");
                admin.Get("/Appform/Appform/ajax/ajax_del.aspx?types=leave&t=pass&ids=" + l1);
                Assert.Equal(200, admin.Status);
                // The administrator's pass sets auditstatus 1 directly, with no next step.
                Assert.Equal("1", Data.Row("select auditstatus from appform_leavelists where id=" + l1)[0].ToString());
                admin.Get("/Appform/Appform/ajax/ajax_del.aspx?types=overtime&t=deny&ids=" + o1);
                Assert.Equal("-1", Data.Row("select auditstatus from appform_overtimelists where id=" + o1)[0].ToString());
                // Delete takes an encoded comma list in the order l2, l1. Both rows go, and the
                // log entry records the ids in the order they were posted.
                admin.Get("/Appform/Appform/ajax/ajax_del.aspx?types=leave&t=del&ids=" + l2 + "%2C" + l1);
                Assert.Null(Data.Row("select id from appform_leavelists where id in (" + l1 + "," + l2 + ")"));
                Assert.NotNull(Data.Row("select id from appform_log where contents like '%删除了ID为" + l2 + "," + l1 + "的请假'"));
            });
        }

        // ---------------------------------------------------------------- department views

        [Fact]
        public void Dept_Leave_marks_the_days_of_leave_and_totals_hours()
        {
            // The department calendar marks each user's days of leave and totals their hours. A
            // user whose department is not in the list is denied.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager");
                Leave(emp, Day(0, 9), 480, 1, boss);
                Leave(emp, Day(1, 9), 90, 1, boss);
                // The manager's display name is given HTML tags to show that names are encoded in
                // the calendar.
                DBHelper.Instance.ExeNonquery("update users_users set displayname='<i>主管</i>' where uid=" + boss);

                P.Dept_Leave page = Pages.Open<P.Dept_Leave>("/Appform/Appform/Dept_Leave.aspx", emp);
                RadioButtonList types = Pages.Field<RadioButtonList>(page, "rbl_types");
                // rbl_types gets the leave and overtime items with leave chosen, since Page_Load
                // reads the chosen type.
                types.Items.Add(new ListItem("请假", "leave") { Selected = true });
                types.Items.Add(new ListItem("加班", "overtime"));
                Pages.Call(page, "Page_Load");
                // A staff member sees their own department only.
                Assert.Equal(dept, Pages.Field<DropDownList>(page, "ddl_dept").SelectedValue);
                // A staff member's department drop-down is fixed to their own department and
                // disabled.
                Assert.False(Pages.Field<DropDownList>(page, "ddl_dept").Enabled);
                HtmlTable cal = Pages.Field<HtmlTable>(page, "tbl_cal");
                // Three rows: one header and one per user of the department. The two user rows can
                // come in either order, hence the pick by name.
                Assert.Equal(3, cal.Rows.Count);
                HtmlTableRow row = Text(cal.Rows[1].Cells[0]) == Name(emp) ? cal.Rows[1] : cal.Rows[2];
                Assert.Equal(Name(emp), Text(row.Cells[0]));
                // Column 0 holds the name and the cell index equals the day of the month, so each
                // leave day's cell carries the cellred mark.
                Assert.Contains("cellred", Text(row.Cells[Day(0, 9).Day]));
                Assert.Contains("cellred", Text(row.Cells[Day(1, 9).Day]));
                Assert.DoesNotContain("cellred", Text(row.Cells[Day(2, 9).Day]));
                // The last cell totals hours: 480 + 90 minutes = 570 minutes = 9.5.
                Assert.Equal("9.5", Text(row.Cells[row.Cells.Count - 1]));
                // The other row is the manager's, whose tagged name must render encoded.
                Assert.Equal("&lt;i&gt;主管&lt;/i&gt;", Text((row == cal.Rows[1] ? cal.Rows[2] : cal.Rows[1]).Cells[0]));

                // A department the list does not hold: the page is denied rather than showing every department.
                DBHelper.Instance.ExeNonquery("update users_users set department='无" + Dept() + "' where uid=" + emp);
                // The department is renamed to "无" plus an unused department name, which the
                // drop-down cannot hold; the page must redirect to deny.aspx.
                page = Pages.Open<P.Dept_Leave>("/Appform/Appform/Dept_Leave.aspx", emp);
                Pages.Field<RadioButtonList>(page, "rbl_types").Items.Add(new ListItem("请假", "leave") { Selected = true });
                Pages.Call(page, "Page_Load");
                Assert.EndsWith("deny.aspx", page.Response.RedirectLocation);
            });
        }

        [Fact]
        public void Dept_Stat_gives_each_employee_the_year_in_days_by_leave_type()
        {
            // Over HTTP, the yearly department statistics give each employee their allowances and
            // leave taken in days. A staff member is locked to their own department and denied
            // when that department is unknown.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager");
                Leave(emp, Day(0, 9), 480, 1, boss);
                Leave(emp, Day(1, 9), 240, 1, boss);
                DataRow u = Data.Row("select username, staffcode from users_users where uid=" + emp);
                // A leave_data row for this year gives the allowances; 4800 shows as "10.00" and
                // 2400 as "5.00".
                DBHelper.Instance.ExeNonquery("insert into leave_data(username,staffcode,year,annualhours,sickhours) values('" + u[0] + "','" + u[1] + "'," + DateTime.Now.Year + ",4800,2400)");

                // A staff member is locked to their department.
                Http b = SignIn(u[0].ToString()).Get("/Appform/Appform/Dept_Stat.aspx");
                // The disabled drop-down is checked in the returned HTML, because this page is
                // read over HTTP.
                Assert.Equal(200, b.Status);
                Assert.Matches("<select name=\"ddl_dept\"[^>]* disabled=\"disabled\"", b.Html);
                List<string> cells = Row(b.Html, Name(emp));
                // Used: 480 + 240 minutes = 720, and at 480 a day that shows as "1.50". The
                // second-last cell, "8.50", is 10.00 − 1.50.
                Assert.Equal(new[] { Name(emp), "10.00", "5.00", "1.50" }, cells.GetRange(0, 4).ToArray());
                Assert.Equal("8.50", cells[cells.Count - 2]);
                // No row for "管理员": only users of the staff member's department are listed.
                Assert.Null(Row(b.Html, "管理员"));

                // A department the list does not hold: denied rather than shown every department.
                DBHelper.Instance.ExeNonquery("update users_users set department='无" + Dept() + "' where uid=" + emp);
                // The session stays signed in as the employee, whose department is now unknown, so
                // the page must answer 302 to /Appform/deny.aspx.
                b.Get("/Appform/Appform/Dept_Stat.aspx");
                Assert.Equal("302 /Appform/deny.aspx", b.Status + " " + b.Location);
            });
        }

        [Fact]
        public void Mydeptlist_shows_the_department_calendar_in_the_colours_of_leave_and_overtime()
        {
            // The department calendar shows leave and overtime events in their own colours,
            // filtered by type and by the searched day, and only for the viewer's department.
            Web.Run(() =>
            {
                string dept = Dept();
                // stranger belongs to another department but sends a leave form to boss. The
                // calendar must still not show it.
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager"), stranger = Data.User(Dept(), "staff");
                Leave(emp, Day(0, 9), 480, 1, boss);
                Overtime(emp, Day(0, 18), 120, "支付加班费", boss);
                Leave(stranger, Day(0, 9), 480, 1, boss);

                P.MydeptList page = Pages.Open<P.MydeptList>("/Appform/Appform/mydeptlist.aspx", boss);
                RadioButtonList types = Pages.Field<RadioButtonList>(page, "rbl_types");
                types.Items.Add(new ListItem("请假", "1"));
                types.Items.Add(new ListItem("加班", "0"));
                // The item values are "1" for leave, "0" for overtime and "2" for both, with both
                // chosen first.
                types.Items.Add(new ListItem("请假和加班", "2") { Selected = true });
                DayPilot.Web.Ui.DayPilotCalendar dpc = Pages.Field<DayPilot.Web.Ui.DayPilotCalendar>(page, "dpc");
                // DataTagFields names the types column so the BeforeEventRender handler can read
                // each event's kind and pick its colour.
                dpc.DataTagFields = "types";
                dpc.BeforeEventRender += (s, e) => Pages.Call(page, "DayPilotCalendar1_BeforeEventRender", s, e);
                Pages.Call(page, "Page_Load");
                // The day searched is the first weekday of this month, the day of both requests.
                Pages.Field<TextBox>(page, "txt_day").Text = Day(0, 0).ToString("yyyy-MM-dd");
                Pages.Call(page, "txt_search_Click");
                string html = Render(dpc);
                // With both types, both colours appear. The overtime-only check below shows that
                // #3C56F5 belongs to overtime and #F520C5 to leave.
                Assert.Contains("#F520C5", html);
                Assert.Contains("#3C56F5", html);
                string user = Data.Row("select username from users_users where uid=" + emp)[0].ToString();
                // The leave event text runs start – end, username, department and reason. 09:00
                // plus 480 minutes ends at 17:00 on the same day.
                Assert.Contains(Day(0, 9).ToString("yyyy-MM-dd") + " 09:00 - " + Day(0, 17).ToString("yyyy-MM-dd") + " 17:00 " + user + " " + dept + " 请假事由", html);
                Assert.DoesNotContain(Data.Row("select username from users_users where uid=" + stranger)[0].ToString(), html);

                // Overtime only.
                types.SelectedValue = "0";
                // Switching to overtime only must drop the leave colour.
                Pages.Call(page, "rbl_types_SelectedIndexChanged");
                html = Render(dpc);
                Assert.Contains("#3C56F5", html);
                Assert.DoesNotContain("#F520C5", html);

                // A day from which the department has nothing: the events found before are gone.
                Pages.Field<TextBox>(page, "txt_day").Text = "2099-01-01";
                // A day in 2099 finds nothing. The user's events must be gone, so the calendar's
                // data is replaced by each search rather than added to.
                Pages.Call(page, "txt_search_Click");
                Assert.DoesNotContain(user, Render(dpc));
            });
        }

        [Fact]
        public void Search_finds_forms_by_filters_and_flags_those_waiting_over_three_days()
        {
            // Search is open to the HR operator, filters by department, type and keyword, and
            // flags a pending form older than three days. A staff member is refused.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager"), hr = Data.User(Dept(), "hr operator");
                int l1 = Leave(emp, Day(0, 9), 480, 1, boss), l2 = Leave(emp, Day(1, 9), 480, 1, boss);
                int o1 = Overtime(emp, Day(0, 18), 120, "支付加班费", boss);
                // l1's createdate is moved four days back with a parameter, which makes it the
                // form that must be flagged.
                DBHelper.Instance.ExeNonquery("update appform_leavelists set createdate=@d where id=" + l1, new[] { new System.Data.SqlClient.SqlParameter("@d", DateTime.Now.AddDays(-4)) });

                P.Search page = Pages.Open<P.Search>("/Appform/Appform/search.aspx", hr);
                Lists(page, "lv_lists");
                Pages.Call(page, "Page_Load");
                // The HR operator gets no refusal message.
                Assert.Empty(Pages.Messages(page));
                Pages.Field<DropDownList>(page, "ddl_dept").SelectedValue = dept;
                // PreRender runs the search with the department filter, binding the two leave
                // forms, newest first (l2).
                Pages.Call(page, "Page_PreRender");
                ListView lv = Pages.Field<ListView>(page, "lv_lists");
                Assert.Equal(2, lv.Items.Count);
                Assert.Equal(l2, (int)DataBinder.Eval(((ListViewDataItem)lv.Items[0]).DataItem, "ID"));
                // Exceed returns markup: tags and parentheses are stripped before the compare. A
                // four-day-old pending form gives "超过3天未审批", a fresh one gives "".
                Assert.Equal("超过3天未审批", Regex.Replace(page.Exceed("1", "0", Data.Row("select convert(nvarchar(20),createdate,120) from appform_leavelists where id=" + l1)[0].ToString()), "<[^>]*>|[()]", ""));
                Assert.Equal("", page.Exceed("1", "0", Data.Row("select convert(nvarchar(20),createdate,120) from appform_leavelists where id=" + l2)[0].ToString()));
                // With "1" as the second argument nothing is flagged, even for a date in 2000.
                Assert.Equal("", page.Exceed("1", "1", "2000-01-01 00:00:00"));

                // Overtime, by keyword.
                Pages.Field<RadioButtonList>(page, "rbl_type").SelectedIndex = 1;
                // Index 1 of rbl_type switches the search to overtime, and the keyword is o1's id.
                Pages.Field<TextBox>(page, "txt_key").Text = o1.ToString();
                Pages.Call(page, "postback_Click");
                Assert.Equal(1, lv.Items.Count);
                // Totalhour is 120 minutes as hours, "2.0".
                Assert.Equal("2.0", DataBinder.Eval(((ListViewDataItem)lv.Items[0]).DataItem, "Totalhour").ToString());

                page = Pages.Open<P.Search>("/Appform/Appform/search.aspx", emp);
                Lists(page, "lv_lists");
                Pages.Call(page, "Page_Load");
                // A staff member gets "无权搜索", and the postback that follows lists nothing.
                Assert.Contains("无权搜索", Pages.Messages(page));
                Pages.Call(page, "postback_Click");
                Assert.Equal(0, Pages.Field<ListView>(page, "lv_lists").Items.Count);
            });
        }

        [Fact]
        public void Pop_Select_finds_users_and_hands_the_choice_to_the_opener()
        {
            // The user picker searches users, and the chosen user is handed to the opener window
            // through a startup script.
            Web.Run(() =>
            {
                int emp = Data.User(Dept(), "staff");
                // The sign-in name (loginname) is part of what is searched; it stays empty only for users added by hand.
                DBHelper.Instance.ExeNonquery("update users_users set loginname=username, displayname=displayname+'''s' where uid=" + emp);
                DataRow u = Data.Row("select username, staffcode, displayname, email, department from users_users where uid=" + emp);
                P.Pop2 page = Pages.Open<P.Pop2>("/Appform/Appform/Pop_Select.aspx", emp);
                Pages.Call(page, "Page_Load");
                Dotnetcms.Controls.xMover mover = Pages.Field<Dotnetcms.Controls.xMover>(page, "BhMover1");
                // Before any search the left list already holds users, and this one is among them
                // by display name.
                Assert.NotNull(mover.LeftItems.FindByText(u["displayname"].ToString()));

                Pages.Field<TextBox>(page, "txtAD").Text = u["staffcode"].ToString();
                // A search by staff code must narrow the left list to exactly this user.
                Pages.Call(page, "Search_Click");
                Assert.Equal(1, mover.LeftItems.Count);
                mover.RightItems.Add(mover.LeftItems[0]);
                // With the user moved to the right list, Button1_Click registers the script that
                // hands the choice back.
                Pages.Call(page, "Button1_Click");
                // The value joins display name, username, email, staff code and department with
                // '$'.
                string value = u["displayname"] + "$" + u["username"] + "$" + u["email"] + "$" + u["staffcode"] + "$" + u["department"];
                StringWriter text = new StringWriter();
                // WriteStartupScriptBlocks is internal to ClientScriptManager. Invoking it through
                // reflection writes the registered startup scripts out, so their text can be
                // searched.
                typeof(ClientScriptManager).GetMethod("WriteStartupScriptBlocks", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page.ClientScript, new object[] { new HtmlTextWriter(text) });
                // The value appears JavaScript-string-encoded inside the SetOpValue call, so the
                // apostrophe is escaped.
                Assert.Contains("window.opener.SetOpValue('" + System.Web.HttpUtility.JavaScriptStringEncode(value) + "')", text.ToString());
            });
        }

        // ---------------------------------------------------------------- reports

        [Fact]
        public void Report_Export_writes_the_leave_and_overtime_of_the_range_in_days()
        {
            // The export writes the range's leave or overtime to a workbook, whose path comes back
            // in the redirect. Requests outside the range are left out.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager");
                // 240 minutes of leave is "0.5" days, and 960 minutes of overtime is "2" days.
                Leave(emp, Day(0, 9), 240, 1, boss);
                Overtime(emp, Day(0, 18), 960, "调休", boss);

                P.Report_Export page = Pages.Open<P.Report_Export>("/Appform/Appform/Report_Export.aspx", boss, true);
                Pages.Field<TextBox>(page, "txt_start").Text = Day(0, 0).ToString("yyyy-MM-dd");
                Pages.Field<TextBox>(page, "txt_end").Text = Day(0, 0).ToString("yyyy-MM-dd");
                // The page saves a workbook and redirects to it. Sheet maps that address to the
                // saved file, reads the employee's row and deletes the file.
                Pages.Call(page, "btn_leave_export_Click");
                List<string> row = Sheet(page.Response.RedirectLocation, Name(emp));
                // Columns 0, 2, 5 and 6 hold the name, department, leave type and days.
                Assert.Equal(new[] { Name(emp), dept, "年休假", "0.5" }, new[] { row[0], row[2], row[5], row[6] });

                page = Pages.Open<P.Report_Export>("/Appform/Appform/Report_Export.aspx", boss, true);
                Pages.Field<TextBox>(page, "txt_start").Text = Day(0, 0).ToString("yyyy-MM-dd");
                Pages.Field<TextBox>(page, "txt_end").Text = Day(0, 0).ToString("yyyy-MM-dd");
                Pages.Call(page, "btn_overtime_export_Click");
                row = Sheet(page.Response.RedirectLocation, Name(emp));
                // For overtime, columns 5, 6 and 7 hold the kind, the pay type and the days.
                Assert.Equal(new[] { "平常加班", "调休", "2" }, new[] { row[5], row[6], row[7] });

                // The day after the range is left out.
                page = Pages.Open<P.Report_Export>("/Appform/Appform/Report_Export.aspx", boss, true);
                // A range of the next day only misses the request, so the workbook has no row for
                // the employee and Sheet returns null.
                Pages.Field<TextBox>(page, "txt_start").Text = Day(0, 0).AddDays(1).ToString("yyyy-MM-dd");
                Pages.Field<TextBox>(page, "txt_end").Text = Day(0, 0).AddDays(1).ToString("yyyy-MM-dd");
                Pages.Call(page, "btn_leave_export_Click");
                Assert.Null(Sheet(page.Response.RedirectLocation, Name(emp)));
            });
        }

        [Fact]
        public void Report_chart_fills_the_months_of_the_department_in_days()
        {
            // The department chart gives per-month totals in days for leave and overtime, in label
            // rows of a table the page builds as HTML.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager");
                Leave(emp, Day(0, 9), 480, 1, boss);
                Leave(emp, Day(1, 9), 240, 1, boss);
                Overtime(emp, Day(0, 18), 120, "支付加班费", boss);

                P.Report_chart page = Pages.Open<P.Report_chart>("/Appform/Appform/Report_chart.aspx", boss);
                Pages.Call(page, "Page_Load");
                Pages.Field<DropDownList>(page, "ddl_dept").SelectedValue = dept;
                Pages.Call(page, "ddl_dept_SelectedIndexChanged");
                string html = Pages.Field<Label>(page, "lbl_month").Text;
                // Cell 0 of each row is its label and cells 1 to 12 are the months, so index m is
                // this month.
                List<string> leave = Row(html, "请假(天)"), overtime = Row(html, "加班(天)");
                int m = Day(0, 0).Month;
                // Leave: 480 + 240 = 720 minutes = 1.5 days. Overtime: 120 minutes = 0.25 days.
                Assert.Equal(1.5, double.Parse(leave[m]));
                Assert.Equal(0.25, double.Parse(overtime[m]));
                // The next month, wrapping from December to index 1, shows "0".
                Assert.Equal("0", leave[m == 12 ? 1 : m + 1]);
            });
        }

        [Fact]
        public void Report_tables_pivot_leave_and_overtime_hours_by_type()
        {
            // The pivot tables give, per employee, hours by leave type and by overtime kind for a
            // department and date range. The overtime table can be limited to paid overtime.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager");
                Leave(emp, Day(0, 9), 480, 1, boss);
                Leave(emp, Day(1, 9), 90, 1, boss);
                // Type 3 gives a leave column named "调休"; the two type-1 requests go to "年休假".
                Leave(emp, Day(2, 9), 120, 3, boss);
                Overtime(emp, Day(0, 18), 150, "支付加班费", boss);
                Overtime(emp, Day(1, 18), 60, "调休", boss);

                P.Report_table_leave leave = Pages.Open<P.Report_table_leave>("/Appform/Appform/Report_table_leave.aspx", boss);
                Pages.Call(leave, "Page_Load");
                Pages.Field<DropDownList>(leave, "ddl_dept").SelectedValue = dept;
                Pages.Field<TextBox>(leave, "txt_start").Text = Day(0, 0).ToString("yyyy-MM-dd");
                Pages.Field<TextBox>(leave, "txt_end").Text = Day(2, 0).ToString("yyyy-MM-dd");
                Pages.Call(leave, "btn_search_Click");
                // The grid's DataSource is read back as the DataSet it was bound to, with one row
                // per employee and one column per type.
                DataTable t = ((DataSet)Pages.Field<GridView>(leave, "gv_leave_type").DataSource).Tables[0];
                Assert.Equal(1, t.Rows.Count);
                // 480 + 90 = 570 minutes = 9.5 hours, and 120 minutes = 2.0 hours. A type nobody
                // took comes back as DBNull rather than 0.
                Assert.Equal(9.5, Convert.ToDouble(t.Rows[0]["年休假"]));
                Assert.Equal(2.0, Convert.ToDouble(t.Rows[0]["调休"]));
                Assert.Equal(DBNull.Value, t.Rows[0]["病假"]);
                Pages.Call(leave, "btn_export_Click");
                // The export puts the annual leave hours in column 1 of the employee's row.
                Assert.Equal("9.5", Sheet(leave.Response.RedirectLocation, Name(emp))[1]);

                P.Report_table_overtime ot = Pages.Open<P.Report_table_overtime>("/Appform/Appform/Report_table_overtime.aspx", boss);
                Pages.Call(ot, "Page_Load");
                Pages.Field<DropDownList>(ot, "ddl_dept").SelectedValue = dept;
                Pages.Field<TextBox>(ot, "txt_start").Text = Day(0, 0).ToString("yyyy-MM-dd");
                Pages.Field<TextBox>(ot, "txt_end").Text = Day(1, 0).ToString("yyyy-MM-dd");
                Pages.Call(ot, "btn_search_Click");
                t = ((DataSet)Pages.Field<GridView>(ot, "gv_leave_type").DataSource).Tables[0];
                // Both overtime requests are "平常加班": 150 + 60 = 210 minutes = 3.5 hours.
                Assert.Equal(3.5, Convert.ToDouble(t.Rows[0]["平常加班"]));
                // Paid overtime only.
                Pages.Field<CheckBox>(ot, "cb_removetx").Checked = true;
                // With cb_removetx checked, the time-off-in-lieu request drops out, leaving 150
                // minutes = 2.5 hours.
                Pages.Call(ot, "cb_removetx_CheckedChanged");
                t = ((DataSet)Pages.Field<GridView>(ot, "gv_leave_type").DataSource).Tables[0];
                Assert.Equal(2.5, Convert.ToDouble(t.Rows[0]["平常加班"]));
                // An empty end sets no end.
                Pages.Field<TextBox>(ot, "txt_end").Text = "";
                // The checkbox stays checked and the end is empty. The figure stays 2.5, so no end
                // bound cuts off requests.
                Pages.Call(ot, "btn_search_Click");
                t = ((DataSet)Pages.Field<GridView>(ot, "gv_leave_type").DataSource).Tables[0];
                Assert.Equal(2.5, Convert.ToDouble(t.Rows[0]["平常加班"]));
            });
        }

        [Fact]
        public void Reports_leave_shows_the_month_of_leave_in_hours()
        {
            // The monthly leave report lays out the month per employee with each day's hours and a
            // total in hours.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager");
                Leave(emp, Day(0, 9), 480, 1, boss);
                Leave(emp, Day(1, 9), 90, 1, boss);

                P.Reports_leave page = Pages.Open<P.Reports_leave>("/Appform/Appform/Reports_leave.aspx", boss);
                Pages.Call(page, "Page_Load");
                Pages.Field<DropDownList>(page, "ddl_dept").SelectedValue = dept;
                Pages.Field<DropDownList>(page, "ddl_year").SelectedValue = Day(0, 0).Year.ToString();
                Pages.Field<DropDownList>(page, "ddl_month").SelectedValue = Day(0, 0).Month.ToString();
                // The table is emptied first so that only rows built by the search are scanned
                // below.
                Pages.Field<HtmlTable>(page, "tbl_cal").Rows.Clear();
                Pages.Call(page, "btn_search_Click");
                HtmlTableRow row = null;
                foreach (HtmlTableRow r in Pages.Field<HtmlTable>(page, "tbl_cal").Rows)
                {
                    // Rows are keyed by username in cell 0. The loop keeps the last match, and row
                    // stays null if there is none.
                    if (Text(r.Cells[0]) == Data.Row("select username from users_users where uid=" + emp)[0].ToString()) row = r;
                }
                List<string> cells = new List<string>();
                foreach (HtmlTableCell c in row.Cells) cells.Add(Text(c));
                // Cells are compared as rendered, so the space before each entry shows as &nbsp;.
                // A full day reads "1(8h)" and the 90-minute leave "1(1.5h)".
                Assert.Contains("&nbsp;1(8h)", cells);
                Assert.Contains("&nbsp;1(1.5h)", cells);
                // The last cell holds the total followed by "h": 9.5, from 480 + 90 minutes.
                Assert.Equal(9.5, double.Parse(cells[cells.Count - 1].TrimEnd('h')));
            });
        }

        [Fact]
        public void Overtime_Stat_and_the_time_off_balance_give_hours_from_minutes()
        {
            // Overtime statistics and both time-off balance reports are read over HTTP. Hours come
            // from minutes, and a staff member is locked to a department and denied when it is
            // unknown.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager");
                int o1 = Overtime(emp, Day(0, 18), 150, "调休", boss), o2 = Overtime(emp, Day(1, 18), 600, "调休", boss);
                Overtime(emp, Day(2, 18), 45, "支付加班费", boss);
                int l1 = Leave(emp, Day(3, 9), 240, 3, boss);
                // Only the two time-off-in-lieu requests are approved; the paid one and the leave
                // stay pending.
                DBHelper.Instance.ExeNonquery("update appform_overtimelists set auditstatus=1 where id in (" + o1 + "," + o2 + ")");
                string user = Data.Row("select username from users_users where uid=" + emp)[0].ToString();

                Http b = SignIn(user).Get("/Appform/Appform/Overtime_Stat.aspx");
                Assert.Equal(200, b.Status);
                Assert.Matches("<select name=\"ddl_dept\"[^>]* disabled=\"disabled\"", b.Html);
                // Total overtime: 150 + 600 + 45 = 795 minutes = 13.25 hours, shown as "13.250"
                // whether approved or not.
                Assert.Equal(new[] { Name(emp), "13.250" }, Row(b.Html, Name(emp)).GetRange(0, 2).ToArray());

                // Approved time off in lieu 12.5 h, of which 4 h taken (pending counts).
                foreach (string url in new[] { "/Appform/Appform/rpt_OT_Remain.aspx", "/Appform/Appform/report_ot_remain.aspx" })
                {
                    // Both report pages must give the same cells.
                    b.Get(url);
                    Assert.Equal(200, b.Status);
                    // Earned: o1 + o2 = 750 minutes = 12.5 hours. Taken: the 240-minute type-3
                    // leave, 4.0 hours, counted though still pending. Balance: 8.5.
                    Assert.Equal(new[] { Name(emp), "12.5", "4.0", "8.5" }, Pick(Row(b.Html, Name(emp)), 0, 3, 4, 5));
                }

                // A department the list does not hold: denied rather than shown every department.
                DBHelper.Instance.ExeNonquery("update users_users set department='无" + Dept() + "' where uid=" + emp);
                // The department is renamed to one the drop-down cannot hold; the page must
                // redirect to /Appform/deny.aspx.
                b.Get("/Appform/Appform/Overtime_Stat.aspx");
                Assert.Equal("302 /Appform/deny.aspx", b.Status + " " + b.Location);
            });
        }

        [Fact]
        public void Hr_Excel_exports_give_a_day_per_column_and_refuse_long_ranges()
        {
            // The HR exports put one day per column after fixed leading columns, and refuse ranges
            // over 31 days or spanning more than one month change.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), boss = Data.User(dept, "manager");
                int l1 = Leave(emp, Day(0, 9), 480, 1, boss), l2 = Leave(emp, Day(1, 9), 90, 1, boss);
                // o3 starts at midnight of the first day, the very start of the range.
                int o1 = Overtime(emp, Day(0, 18), 150, "支付加班费", boss), o2 = Overtime(emp, Day(1, 18), 60, "调休", boss), o3 = Overtime(emp, Day(0, 0), 60, "支付加班费", boss);
                // Both updates go to the database in one batch. Only approved requests are
                // exported, so all five are approved here.
                DBHelper.Instance.ExeNonquery("update appform_leavelists set auditstatus=1 where id in (" + l1 + "," + l2 + ") update appform_overtimelists set auditstatus=1 where id in (" + o1 + "," + o2 + "," + o3 + ")");
                // The first weekday is at most the 3rd, so a range of seven days never leaves the
                // month.
                string from = Day(0, 0).ToString("yyyy-MM-dd"), to = Day(0, 0).AddDays(6).ToString("yyyy-MM-dd");
                Http b = SignIn("admin");

                // Leave: the annual leave total in hours, then a cell on each day of leave.
                b.Get("/Appform/Appform/Hr_Leave_Excel.aspx").Post("Button1", "txt_start", from, "txt_end", to);
                // A valid range answers 302 to the saved workbook; Download reads it over HTTP.
                Assert.Equal(302, b.Status);
                List<string> row = Download(b, b.Location, Name(emp));
                // second is the number of calendar days between the first two weekdays: 1, or 3
                // when they fall on Friday and Monday.
                int second = (Day(1, 0) - Day(0, 0)).Days;
                Assert.Equal("9.5", row[2]);
                // Leave day columns start at index 13 with the first day. Day 0 shows 480 minutes
                // as "8.0", the next weekday 90 minutes as "1.5", and the day after is empty.
                Assert.Equal(new[] { "8.0", "1.5", "" }, new[] { row[13], row[13 + second], row[14 + second] });

                // Overtime: paid only, then with time off in lieu; the total counts the overtime from midnight of the first day.
                b.Get("/Appform/Appform/HR_Overtime_Excel.aspx").Post("Button1", "txt_start", from, "txt_end", to);
                row = Download(b, b.Location, Name(emp));
                // Paid only: o1 150 + o3 60 = 210 minutes = 3.5 in the total (index 2) and in day
                // 0's column (index 5). o2, time off in lieu, leaves its day empty.
                Assert.Equal(new[] { "3.5", "3.5", "" }, new[] { row[2], row[5], row[5 + second] });
                b.Get("/Appform/Appform/HR_Overtime_Excel.aspx").Post("Button1", "txt_start", from, "txt_end", to, "cb_paytype", "on");
                row = Download(b, b.Location, Name(emp));
                // With cb_paytype on, o2's 60 minutes join the total (4.5) and fill its day with
                // "1".
                Assert.Equal(new[] { "4.5", "3.5", "1" }, new[] { row[2], row[5], row[5 + second] });

                // A first month that fills the single-letter columns: the second month's header starts at AA.
                b.Get("/Appform/Appform/HR_Overtime_Excel.aspx").Post("Button1", "txt_start", "2024-01-11", "txt_end", "2024-02-05");
                // 2024-01-11 to 2024-02-05 covers 26 days, so it is accepted. Download with an
                // empty first cell only checks the link's form and that the workbook opens.
                Assert.Equal(302, b.Status);
                Download(b, b.Location, "");
                // 2024-01-19 to 2024-02-05 covers 18 days and is also accepted for leave.
                b.Get("/Appform/Appform/Hr_Leave_Excel.aspx").Post("Button1", "txt_start", "2024-01-19", "txt_end", "2024-02-05");
                Assert.Equal(302, b.Status);
                Download(b, b.Location, "");

                // Ranges the code refuses.
                foreach (string page in new[] { "Hr_Leave_Excel", "HR_Overtime_Excel" })
                {
                    // 2024-01-01 to 2024-02-15 is 45 days, over 31: the page answers 200 with the
                    // alert instead of a redirect.
                    b.Get("/Appform/Appform/" + page + ".aspx").Post("Button1", "txt_start", "2024-01-01", "txt_end", "2024-02-15");
                    Assert.Equal(200, b.Status);
                    Assert.Contains("alert('日期不能超过31天')", b.Html);
                    // 2024-01-31 to 2024-03-01 is 30 days but touches January, February and March,
                    // so the month rule refuses it.
                    b.Get("/Appform/Appform/" + page + ".aspx").Post("Button1", "txt_start", "2024-01-31", "txt_end", "2024-03-01");
                    Assert.Contains("alert('月份不能超过1个月')", b.Html);
                }
            });
        }

        [Fact]
        public void Workflow_adds_approval_rules()
        {
            // An administrator adds an overtime rule through the workflow page, and the stored
            // row's fields are checked.
            Web.Run(() =>
            {
                int admin = Data.User(Dept(), "administrators");
                // The random suffix keeps the workflow text unique, so the row can be found and
                // deleted by it.
                string flow = "staff-manager-hr operator-" + Guid.NewGuid().ToString("N").Substring(0, 6);
                P.Workflow page = Pages.Open<P.Workflow>("/Appform/Appform/workflow.aspx", admin, true);
                RadioButtonList types = Pages.Field<RadioButtonList>(page, "rbl_types");
                types.Items.Add(new ListItem("请假", "leave"));
                types.Items.Add(new ListItem("加班", "overtime") { Selected = true });
                Pages.Field<TextBox>(page, "txt_low").Text = "0";
                Pages.Field<TextBox>(page, "txt_high").Text = "3";
                Pages.Field<TextBox>(page, "txt_workflow").Text = flow;
                Pages.Field<TextBox>(page, "txt_description").Text = "三天以内";
                Pages.Field<CheckBox>(page, "cb_isforce").Checked = true;
                // After the add the page redirects back to workflow.aspx.
                Pages.Call(page, "btnAdd_Click");
                Assert.EndsWith("/Appform/Appform/workflow.aspx", page.Response.RedirectLocation);
                DataRow r = Data.Row("select orderrole, types, isforce, low, high from appform_workflow where workflow='" + flow + "'");
                // orderrole is the rule's first segment, "staff". isforce, from the checkbox, is
                // compared as text "1".
                Assert.Equal(new object[] { "staff", "overtime", "1" }, new object[] { r[0], r[1], r[2].ToString() });
                Assert.Equal(3.0, Convert.ToDouble(r["high"]));
                // The rule is deleted so it stays out of the rule table used by other tests.
                DBHelper.Instance.ExeNonquery("delete from appform_workflow where workflow='" + flow + "'");
            });
        }

        // ---------------------------------------------------------------- rules

        [Fact]
        public void Next_approver_follows_the_rule_from_the_users_role()
        {
            // The next-step users come from the rule, a '-'-separated role chain, and from the
            // acting user's role.
            Web.Run(() =>
            {
                string dept = Dept();
                int emp = Data.User(dept, "staff"), mgr = Data.User(dept, "manager"), otherMgr = Data.User(Dept(), "manager");
                // The third role is given a random name so that only the users made here hold it.
                string rule = "staff-manager-zz" + Guid.NewGuid().ToString("N").Substring(0, 6);
                // Results are uid lists with a comma after each uid, for example "42,", and ""
                // when there is no next role.
                int hrm = Data.User(Dept(), rule.Split('-')[2]);
                // The applicant goes to the managers of their own department only.
                Assert.Equal(mgr + ",", AppRuleHelper.GetMyNextStepUser(emp, emp, rule, AppRuleHelper.GetMyRole(emp)));
                // The manager goes to the next role, company-wide.
                Assert.Equal(hrm + ",", AppRuleHelper.GetMyNextStepUser(emp, mgr, rule, AppRuleHelper.GetMyRole(mgr)));
                // The last role of the rule has no one after it.
                Assert.Equal("", AppRuleHelper.GetMyNextStepUser(emp, hrm, rule, AppRuleHelper.GetMyRole(hrm)));
                // A manager who is also hr manager and the role after it keeps both manager and that role.
                int both = Data.User(dept, "manager", "hr manager", "general manager");
                // A user holding manager, hr manager and general manager still resolves to the
                // rule's next role after manager: hrm.
                Assert.Equal(hrm + ",", AppRuleHelper.GetMyNextStepUser(emp, both, rule, AppRuleHelper.GetMyRole(both)));
                // Every holder of a company-wide role, however many.
                List<string> many = new List<string>();
                // Insert(0) builds the expected holders newest first, so the expected result is
                // the fifteen new holders in reverse order of creation, then hrm.
                for (int i = 0; i < 15; i++) many.Insert(0, Data.User(Dept(), rule.Split('-')[2]) + ",");
                Assert.Equal(string.Join("", many.ToArray()) + hrm + ",", AppRuleHelper.GetMyNextStepUser(emp, mgr, rule, AppRuleHelper.GetMyRole(mgr)));
                // The role list is split on ';' and "Manager" matches the manager role whatever
                // its case.
                Assert.True(AppRuleHelper.IsInAnyRoles("Manager;hr operator", AppRuleHelper.GetMyRole(mgr)));
                // A role the user does not hold gives false.
                Assert.False(AppRuleHelper.IsInAnyRoles("hr manager", AppRuleHelper.GetMyRole(mgr)));
            });
        }

        // ---------------------------------------------------------------- helpers

        private static int next = Environment.TickCount % 100000;

        /// <summary>
        /// A department of its own for a test.
        /// </summary>
        private static string Dept()
        {
            // next is static and shared by every test. Its start taken from Environment.TickCount
            // differs between runs, and each call yields a name not used before in the run.
            return "部门" + (++next);
        }

        /// <summary>
        /// A weekday of this month (n working days after the first), at the hour given.
        /// </summary>
        private static DateTime Day(int n, int hour)
        {
            // Counting starts on the 1st of the current month.
            DateTime d = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            for (int i = 0; ; d = d.AddDays(1))
            {
                // i++ runs only for weekdays, because && stops at a weekend day. If the 1st is a
                // Saturday, Day(0, 9) is Monday the 3rd at 09:00. Every month has at least 20
                // weekdays, so n up to 19 stays in the month.
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday && i++ == n) return d.AddHours(hour);
            }
        }

        /// <summary>
        /// Reads the display name, which the pages and workbooks use to label an employee's row.
        /// </summary>
        private static string Name(int uid)
        {
            return Data.Row("select displayname from users_users where uid=" + uid)[0].ToString();
        }

        /// <summary>
        /// A leave request of the type (1 annual leave, 3 time off in lieu) made by the employee and sent to the approver.
        /// </summary>
        private static int Leave(int uid, DateTime from, int minutes, int type, int approver)
        {
            // The user row supplies the department, names, email and staff code the request is
            // filed under.
            DataRow u = Data.Row("select * from users_users where uid=" + uid);
            // The leave type's Chinese and English names are passed along with the type id.
            DataRow t = Data.Row("select cnname, enname from appform_leavetypes where id=" + type);
            string name = u["username"].ToString(), mail = u["email"].ToString(), code = u["staffcode"].ToString();
            // End is start plus the minutes, and the minutes are passed separately. Type 1 and
            // type 3 each set their own flag among the "0"/"1" arguments; the applicant's details
            // are repeated at the end.
            int id = AppformHelper.AddNewLeave(from, from.AddMinutes(minutes), minutes, u["department"].ToString(), name, u["displayname"].ToString(), mail, code,
                "0", "0", type == 1 ? "1" : "0", "0", "0", "0", "0", "0", "0", type == 3 ? "1" : "0", "0", "", type.ToString(), "1", "请假事由",
                uid.ToString(), name, mail, code, "", t["cnname"].ToString(), t["enname"].ToString());
            // The first log step is written from the applicant to the approver. Which approver
            // gets it decides whose lists and rights the form appears in.
            LogHelper.InsertLog(id.ToString(), name, "提交了申请", "提交审批", uid.ToString(), approver.ToString(), AppType.leave);
            return id;
        }

        /// <summary>
        /// Files an overtime request of the given minutes as "平常加班" with the pay type given
        /// ("支付加班费" or "调休"), then addresses its first step to the approver and returns the new id.
        /// </summary>
        private static int Overtime(int uid, DateTime from, int minutes, string paytype, int approver)
        {
            DataRow u = Data.Row("select * from users_users where uid=" + uid);
            string name = u["username"].ToString(), mail = u["email"].ToString(), code = u["staffcode"].ToString();
            // The end is start plus the minutes, and the minutes are passed separately.
            int id = AppformHelper.AddNewOvertime(u["department"].ToString(), name, u["displayname"].ToString(), mail, code, from, from.AddMinutes(minutes), minutes,
                "加班事由", "1", uid, name, mail, code, "平常加班", paytype);
            LogHelper.InsertLog(id.ToString(), name, "提交了申请", "提交审批", uid.ToString(), approver.ToString(), AppType.overtime);
            return id;
        }

        /// <summary>
        /// The page's button with the command name its markup gives it.
        /// </summary>
        private static Button Button(Page page, string name, string command)
        {
            // Takes the page's own button field, so the handler receives the control the page
            // holds.
            Button b = Pages.Field<Button>(page, name);
            // The batch handlers serve both lists and read the command name to know whether the
            // ids are leave or overtime forms.
            b.CommandName = command;
            return b;
        }

        /// <summary>
        /// The ListViews get templates as in their markup: a place for the items, and the controls the code looks up.
        /// </summary>
        private static void Lists(Page page, params string[] names)
        {
            // Each named ListView gets the same templates, so pages with one list or two share
            // this helper.
            foreach (string name in names)
            {
                ListView lv = Pages.Field<ListView>(page, name);
                // A ListView needs a control with the ID "itemPlaceholder" in its layout, where
                // the items are placed when it binds.
                lv.LayoutTemplate = new Template(c => c.Controls.Add(new PlaceHolder { ID = "itemPlaceholder" }));
                lv.ItemTemplate = new Template(c =>
                {
                    // The item template holds every control looked up by ID in the ItemDataBound
                    // handlers, so FindControl finds them on any of the pages.
                    c.Controls.Add(new Label { ID = "lbl_process" });
                    c.Controls.Add(new Label { ID = "lbl_auditstatus" });
                    c.Controls.Add(new Button { ID = "btn_view" });
                    c.Controls.Add(new Button { ID = "btn_audit" });
                });
            }
        }

        /// <summary>
        /// Rendered markup of a control, trimmed. It is not HTML-decoded, so encoded names and
        /// &amp;nbsp; are compared as written.
        /// </summary>
        private static string Text(Control c)
        {
            return Render(c).Trim();
        }

        /// <summary>
        /// Renders a control to a string.
        /// </summary>
        private static string Render(Control c)
        {
            StringWriter text = new StringWriter();
            if (c is HtmlTableCell)
            {
                // A table cell renders only its children, giving the cell's content without its
                // own td tags.
                foreach (Control child in c.Controls) child.RenderControl(new HtmlTextWriter(text));
            }
            else
            {
                c.RenderControl(new HtmlTextWriter(text));
            }
            return text.ToString();
        }

        /// <summary>
        /// The texts of the cells of the HTML table row that starts with the text given; null when there is none.
        /// </summary>
        private static List<string> Row(string html, string first)
        {
            // Each tr is matched lazily up to the next </tr>. Cells may be td or th, so header
            // rows are read too.
            foreach (Match tr in Regex.Matches(html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
            {
                List<string> cells = new List<string>();
                foreach (Match td in Regex.Matches(tr.Groups[1].Value, "<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline))
                {
                    // Tags inside a cell are removed, then entities decoded and the text trimmed.
                    // For example, <td><b>Ann</b></td> gives "Ann".
                    cells.Add(System.Net.WebUtility.HtmlDecode(Regex.Replace(td.Groups[1].Value, "<[^>]*>", "")).Trim());
                }
                // The first row whose first cell equals the text wins, and rows without cells are
                // skipped.
                if (cells.Count > 0 && cells[0] == first) return cells;
            }
            return null;
        }

        /// <summary>
        /// Picks the cells at the positions given, in that order. A position past the row's end
        /// throws.
        /// </summary>
        private static string[] Pick(List<string> cells, params int[] at)
        {
            string[] r = new string[at.Length];
            for (int i = 0; i < at.Length; i++) r[i] = cells[at[i]];
            return r;
        }

        /// <summary>
        /// Signs in with the shared test password; a successful sign-in answers 302, which is
        /// asserted before the session is used.
        /// </summary>
        private static Http SignIn(string user)
        {
            Http b = new Http().Get("/Appform/login.aspx");
            b.Post("Button1", "txt_username", user, "txt_pwd", "123456");
            Assert.Equal(302, b.Status);
            return b;
        }

        /// <summary>
        /// The cells of the workbook's row that starts with the text given (the file the page saved under its url,
        /// relative to Appform/Appform/), then the file is removed; null when there is no such row.
        /// </summary>
        private static List<string> Sheet(string url, string first)
        {
            // An address starting with "/" drops its first 8 characters ("/Appform") and gains
            // "..". "/Appform/temp/a.xlsx" becomes "../temp/a.xlsx", taken relative to
            // src/Appform/Appform like a relative address.
            string file = Path.GetFullPath(Path.Combine(Web.Root, "src", "Appform", "Appform", url.StartsWith("/") ? ".." + url.Substring(8) : url));
            try
            {
                // If the page saved nothing, OpenRead throws and the test fails here.
                using (FileStream fs = File.OpenRead(file))
                {
                    return SheetRow(new XSSFWorkbook(fs), first);
                }
            }
            finally
            {
                // The file is deleted whether or not reading it succeeded.
                File.Delete(file);
            }
        }

        /// <summary>
        /// Fetches the workbook the page linked over HTTP, deletes the saved file on disk, and
        /// returns the row that starts with the text given.
        /// </summary>
        private static List<string> Download(Http b, string url, string first)
        {
            // The address must point into temp, as "../" or "/Appform/", with a file named
            // Overtime_ or Leave_ and 14 digits.
            Assert.Matches(@"^(\.\.|/Appform)/temp/Overtime_\d{14}\.xlsx$|^(\.\.|/Appform)/temp/Leave_\d{14}\.xlsx$", url);
            System.Net.WebClient client = new System.Net.WebClient();
            // The address is resolved against the session's current URL, so both the relative and
            // the rooted forms work.
            byte[] data = client.DownloadData(new Uri(new Uri(b.Url), url));
            // The local file is found by the same mapping Sheet uses and deleted. The workbook is
            // then read from the downloaded bytes.
            File.Delete(Path.GetFullPath(Path.Combine(Web.Root, "src", "Appform", "Appform", url.StartsWith("/") ? ".." + url.Substring(8) : url)));
            return SheetRow(new XSSFWorkbook(new MemoryStream(data)), first);
        }

        /// <summary>
        /// Only the first sheet is searched.
        /// </summary>
        private static List<string> SheetRow(IWorkbook book, string first)
        {
            ISheet sheet = book.GetSheetAt(0);
            // DataFormatter gives each cell's text as the workbook formats it, so numbers compare
            // as shown, such as "9.5" or "1".
            DataFormatter format = new DataFormatter();
            // LastRowNum is the last row's index, hence <=. Rows never written come back null and
            // are skipped.
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null || row.GetCell(0) == null || format.FormatCellValue(row.GetCell(0)) != first) continue;
                List<string> cells = new List<string>();
                // LastCellNum is one past the last cell. Missing cells become "" so list positions
                // stay equal to column numbers.
                for (int c = 0; c < row.LastCellNum; c++) cells.Add(row.GetCell(c) == null ? "" : format.FormatCellValue(row.GetCell(c)));
                return cells;
            }
            return null;
        }
    }
}
