/*
 * Drives the admin pages of the leave system through two routes and checks what each one leaves
 * behind. Most tests build a page from its markup inside Web.Run, call its handlers by name
 * through Pages.Call, and read back the rendered controls, page messages, saved rows or written
 * files. The rest go over HTTP with Http and look at status codes, redirects and HTML. Tests that
 * write configuration files wrap that work in Web.Keep and pass it the paths they touch. Rows are
 * tagged with random department names, staff codes, GUIDs or far-off years so that each assertion
 * only sees what its own test inserted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;
using A = Appform.Admin;

namespace Appform.Tests
{
    /// <summary>
    /// Issue E: the admin pages. They run in-process with the controls of their own markup (compiled by ASP.NET, the
    /// content built without the master and its licence check, or AdmBase's); over HTTP, the pages behind that check
    /// answer the vendor redirect, and the new member and calendar days are used through the site.
    /// </summary>
    public class AdminTests
    {
        // ---------------------------------------------------------------- the master

        [Fact]
        public void Admin_pages_answer_the_vendor_redirect_over_http()
        {
            // The first GET answers with a redirect. Following its Location reaches the page
            // behind the licence check, whose own Location must then be the vendor address;
            // building a Uri from it normalises the form before comparing.
            Http b = Http.Admin().Get("/Appform/admin");
            b.Get(new Uri(new Uri(Http.Site), b.Location).PathAndQuery);
            Assert.Equal("http://www.vendor.example/", new Uri(b.Location).ToString());
            // Every listed admin page must answer 302 to the same address. The message names the
            // page, its status and its body, so a failure shows which page let the request
            // through.
            foreach (string page in new string[] { "Add", "List", "ImportMember", "Importannual", "AppformList", "overtimelist", "reportday",
                "Audit_Text", "ruleconfig", "emailConfig", "Workflow", "Youhua", "workcalendar_list", "workcalendar_edit2", "report_compare",
                "report_treadleave", "AlwaysSendTo" })
            {
                b.Get("/Appform/Admin/" + page + ".aspx");
                Assert.True(b.Status == 302 && new Uri(b.Location).ToString() == "http://www.vendor.example/", page + ": " + b.Status + " " + b.Html);
            }
        }

        // ---------------------------------------------------------------- annual and sick days

        [Fact]
        public void Add_saves_days_as_minutes_per_user_and_year()
        {
            Web.Run(() =>
            {
                // A fresh user in a random department, so no other test's leave_data rows share
                // its staff code.
                int uid = Data.User(Dept());
                DataRow u = Data.Row("select username, staffcode from users_users where uid=" + uid);
                string row = u[0] + ";" + u[1] + ";";
                // hf_data holds records separated by "!" and fields separated by ";": user name,
                // staff code, annual days, sick days, year. The second record gives 1 annual day
                // and 0.5 sick days for 2031. The "x" in the first record is the sick value that
                // is not a number.
                A.Annual_Add page = Pages.Markup<A.Annual_Add>("/Appform/Admin/Add.aspx", Admin(), true,
                    new Upload().Field("hf_data", row + "2.5;x;2030!" + row + "1;0.5;2031!"));
                Pages.Field<TextBox>(page, "txtyear").Text = "2030";
                Pages.Call(page, "btnSave_Click");
                Assert.Equal("List.aspx", Pages.Location(page));
                // The save stores the year typed in txtyear in the session, so the list page opens
                // on that year.
                Assert.Equal("2030", page.Session["selyear"]);
                // Days are stored as minutes (480 a day); what is not a number counts as 0; a second save updates.
                page = Pages.Markup<A.Annual_Add>("/Appform/Admin/Add.aspx", Admin(), true, new Upload().Field("hf_data", row + "3;1;2030!"));
                Pages.Call(page, "btnSave_Click");
                // Worked through the saves: 2030 is first saved as 2.5 and x (1200 and 0), then
                // replaced by 3 × 480 = 1440 and 1 × 480 = 480. 2031 keeps 480 and 0.5 × 480 =
                // 240. There is still only one row per year.
                Assert.Equal("2030:1440:480,2031:480:240", Data.Rows("select year, annualhours, sickhours from leave_data where staffcode='" + u[1] + "' order by year"));
            });
        }

        [Fact]
        public void List_shows_days_and_remaining_and_edits_deletes_and_exports()
        {
            Web.Run(() =>
            {
                string dept = Dept();
                int uid = Data.User(dept);
                string code = Data.Row("select staffcode from users_users where uid=" + uid)[0].ToString();
                int year = DateTime.Today.Year;
                // 2400 and 960 minutes are 5 and 2 days. The approved 08:00–17:00 leave counts 480
                // minutes of annual leave against this year, which leaves the 4.00 expected below.
                DBHelper.Instance.ExeNonquery("insert into leave_data(username,staffcode,year,annualhours,sickhours) select username,staffcode," + year + ",2400,960 from users_users where uid=" + uid
                    + "; insert into appform_leavelists(fromdate,todate,totalhour,username,staffcode,app_annulleave,process,auditstatus) select '" + year + "-03-02 08:00','" + year
                    + "-03-02 17:00',480,username,staffcode,1,1,1 from users_users where uid=" + uid);
                // Built without a postback (false), so Page_Load is called by hand, and then the
                // department filter is set and applied.
                A.AnnualLeave_List page = Pages.Markup<A.AnnualLeave_List>("/Appform/Admin/List.aspx", Admin(), false);
                Pages.Call(page, "Page_Load");
                Pages.Field<DropDownList>(page, "ddl_dept").SelectedValue = dept;
                Pages.Call(page, "ddl_dept_SelectedIndexChanged");
                ListView lv = Pages.Field<ListView>(page, "ListView1");
                Assert.Single(lv.Items);
                // All whitespace is removed from the rendered list before matching, so the regex
                // only has to follow cell order: code, then 5.00 days, 2.00 sick days, 4.00
                // remaining, then the year.
                Assert.Matches(code + "</td>.*5.00</td><td>2.00</td><td>4.00</td><td>" + year, System.Text.RegularExpressions.Regex.Replace(Render(lv.Parent), @"\s", ""));

                // Editing puts row 0 into edit mode, which creates the edit text boxes that the
                // next two lines fill in. Updating then turns 3 and 1.5 days into 1440 and 720
                // minutes.
                Pages.Call(page, "ListView1_ItemEditing", page, new ListViewEditEventArgs(0));
                ((TextBox)lv.Items[0].FindControl("editannualhoursLabel")).Text = "3";
                ((TextBox)lv.Items[0].FindControl("editsickhoursLabel")).Text = "1.5";
                Pages.Call(page, "ListView1_ItemUpdating", page, new ListViewUpdateEventArgs(0));
                Assert.Equal(year + ":1440:720", Data.Rows("select year, annualhours, sickhours from leave_data where staffcode='" + code + "'"));
                // Days that are not a number are refused; the days saved stay.
                Pages.Call(page, "ListView1_ItemEditing", page, new ListViewEditEventArgs(0));
                ((TextBox)lv.Items[0].FindControl("editannualhoursLabel")).Text = "";
                // An empty annual value must produce the format message and leave the 1440:720 row
                // as it was.
                Pages.Call(page, "ListView1_ItemUpdating", page, new ListViewUpdateEventArgs(0));
                Assert.Contains("天数格式不正确", Pages.Messages(page));
                Assert.Equal(year + ":1440:720", Data.Rows("select year, annualhours, sickhours from leave_data where staffcode='" + code + "'"));

                // The export redirects to the file it wrote. The file is mapped from the redirect,
                // read back through ExcelHelper from the temp folder and deleted, so no workbook
                // is left on disk.
                Pages.Call(page, "btn_export_Click");
                string file = page.Server.MapPath("/Appform/Admin/" + Pages.Location(page));
                Assert.Contains(code, string.Join(",", ExcelHelper.ExcelToTable("/Appform/temp/" + Path.GetFileName(file)).Rows[0].ItemArray));
                File.Delete(file);

                // The "del" command carries the staff code as its argument and must remove every
                // leave_data row for that code.
                Pages.Call(page, "ListView1_ItemCommand", page, new ListViewCommandEventArgs(lv.Items[0], page, new CommandEventArgs("del", code)));
                Assert.Equal("", Data.Rows("select year from leave_data where staffcode='" + code + "'"));
            });
        }

        // ---------------------------------------------------------------- imports

        [Fact]
        public void ImportMember_maps_the_columns_and_updates_by_staff_code_from_xls_and_xlsx()
        {
            Web.Run(() =>
            {
                string code = "M" + Guid.NewGuid().ToString("N").Substring(0, 8);
                string[] head = "部门,组别,产品,工序,姓名,员工号,性别,国籍,省,市,区,居住地址,联系电话,班车,站台,档案号,入职日期,转正日期,职位,备注".Split(',');
                // Both workbook formats are imported with the same staff code, so the .xlsx pass
                // has to update the row the .xls pass inserted rather than add a second one. The
                // department suffix shows which pass came last.
                foreach (string ext in new string[] { ".xls", ".xlsx" })
                {
                    // Each record fills the 20 header columns. The second record is for a second
                    // staff code (code + "b") with only department and name filled and both dates
                    // null.
                    object[] row = { "生产部" + ext, "一组", "A", "装配", "王五", code, "男", "中国", "江苏", "苏州", "园区", "一路1号", "123", "1路", "站1", "D1",
                        new DateTime(2020, 3, 1), new DateTime(2020, 6, 1), "工人", "无",
                        // Blank dates are taken as today's.
                        "生产部", "", "", "", "孙七", code + "b", "", "", "", "", "", "", "", "", "", "", null, null, "", "" };
                    A.ImportMember page = Pages.Markup<A.ImportMember>("/Appform/Admin/ImportMember.aspx", Admin(), true,
                        new Upload().File("fudExcel", "members" + ext, Data.Book(ext, "员工模板", head, row)));
                    // The upload arrives as a posted file in fudExcel, with a sheet named as the
                    // importer expects.
                    Pages.Call(page, "btnUpload_Click");
                    Assert.Equal("导入成功", Pages.Messages(page)[0]);
                }
                // The department ends in .xlsx, which proves the second import overwrote the
                // first. The dates are read back through CONVERT style 120, cut to 10 characters.
                Assert.Equal("生产部.xlsx:一组:A:装配:王五:男:江苏:苏州:园区:一路1号:123:1路:站1:D1:2020-03-01:2020-06-01:工人:无",
                    Data.Rows("select department,groupname,product,workstage,username,sex,province,city,area,address,tel,busno,busstation,profileno,"
                        + "convert(varchar(10),comingindate,120),convert(varchar(10),regulardate,120),title,note from appform_members where staffcode='" + code + "'"));
                string today = DateTime.Today.ToString("yyyy-MM-dd");
                Assert.Equal(today + ":" + today, Data.Rows("select convert(varchar(10),comingindate,120),convert(varchar(10),regulardate,120) from appform_members where staffcode='" + code + "b'"));
            });
        }

        [Fact]
        public void Importannual_adds_an_approved_leave_row_per_filled_type()
        {
            Web.Run(() =>
            {
                string code = "U" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // One spreadsheet row has minutes in four leave columns and nulls in the rest.
                // Only the non-null columns (240, 960 and 60) should become leave rows.
                A.ImportAnnual page = Pages.Markup<A.ImportAnnual>("/Appform/Admin/Importannual.aspx", Admin(), true, new Upload().File("fudExcel", "used.xlsx",
                    Data.Book(".xlsx", "年假模板", "员工号,姓名,事假,病假,年休假,婚假,工伤假,丧假,生育假,其它".Split(','), code, "赵六", null, 240, 960, null, null, null, null, 60)));
                Pages.Call(page, "btnUpload_Click");
                Assert.Equal("导入成功", Pages.Messages(page)[0]);
                // Rows are ordered by id, so they follow column order. Each row carries the flag
                // for its column (app_sickleave, app_annulleave, app_other), and every row is
                // stored with auditstatus and process at 1.
                Assert.Equal("赵六:240:1:0:0:1:1,赵六:960:0:1:0:1:1,赵六:60:0:0:1:1:1",
                    Data.Rows("select displayname,totalhour,app_sickleave,app_annulleave,app_other,auditstatus,process from appform_leavelists where staffcode='" + code + "' order by id"));
            });
        }

        [Fact]
        public void Annualconfig_imports_days_per_year()
        {
            Web.Run(() =>
            {
                string code = "Y" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // A row for another year under a new code. With the delete box ticked, it must be
                // gone after the import.
                DBHelper.Instance.ExeNonquery("insert into appform_annualdays(displayname,staffcode,year,annualtotalhour) values('旧','" + code + "',2029,5)");
                // This page is opened with 0 where the other tests pass Admin().
                A.importAnnualdays page = Pages.Markup<A.importAnnualdays>("/Appform/Admin/annualconfig.aspx", 0, true, new Upload().File("fudExcel", "days.xls",
                    Data.Book(".xls", "员工年休假", new string[] { "姓名", "员工号", "年份", "天数" }, "甲", code, 2030, 7)));
                // Ticked, the box replaces the days imported before.
                Pages.Field<CheckBox>(page, "cb_delete").Checked = true;
                Pages.Call(page, "btnUpload_Click");
                Assert.Equal("导入成功", Pages.Messages(page)[0]);
                // The select has no filter, so the expected single row proves the ticked box
                // emptied the whole table before the import wrote 2030 with 7.
                Assert.Equal("甲:2030:7", Data.Rows("select displayname, year, annualtotalhour from appform_annualdays"));
            });
        }

        [Fact]
        public void Imports_refuse_no_file_another_extension_and_a_missing_sheet()
        {
            Web.Run(() =>
            {
                // The messages are matched to the uploads below by index: no file, a .csv file, a
                // member workbook without its sheet, an annual workbook without its sheet, and a
                // days workbook whose sheet has the wrong name.
                string[] messages =
                {
                    "请选择上传文件！", "上传文件扩展必须是(xls/xlsx)文件！", "没有找到‘员工模板’工作表", "没有找到‘年假模板’工作表", "没有找到‘员工年休假’工作表"
                };
                Upload[] uploads =
                {
                    new Upload().Field("x", "y"), new Upload().File("fudExcel", "a.csv", new byte[] { 1 }),
                    new Upload().File("fudExcel", "a.xlsx", Data.Book(".xlsx", "Sheet1", new string[] { "员工号" }, "1")),
                    new Upload().File("fudExcel", "a.xls", Data.Book(".xls", "Sheet1", new string[] { "员工号" }, "1")),
                    new Upload().File("fudExcel", "a.xlsx", Data.Book(".xlsx", "员工", new string[] { "员工号" }, "1"))
                };
                // These "keep" rows must survive every refused import, even with the delete boxes
                // ticked.
                DBHelper.Instance.ExeNonquery("insert into appform_members(staffcode) values('keep'); insert into appform_leavelists(fromdate,todate,totalhour,staffcode) values(getdate(),getdate(),0,'keep');"
                    + "insert into appform_annualdays(staffcode,year) values('keep',2030)");
                // Index 3 goes to the annual import, index 4 to the days import, and the rest to
                // the member import. Each page has its own name for the delete box.
                for (int i = 0; i < messages.Length; i++)
                {
                    // With its delete box ticked, an import that is refused deletes nothing.
                    Page page = i == 3 ? Pages.Markup<A.ImportAnnual>("/Appform/Admin/Importannual.aspx", Admin(), true, uploads[i])
                        : i == 4 ? (Page)Pages.Markup<A.importAnnualdays>("/Appform/Admin/annualconfig.aspx", Admin(), true, uploads[i])
                        : Pages.Markup<A.ImportMember>("/Appform/Admin/ImportMember.aspx", Admin(), true, uploads[i]);
                    Pages.Field<CheckBox>(page, i == 3 ? "cb_deleteannual" : i == 4 ? "cb_delete" : "cb_deletemember").Checked = true;
                    Pages.Call(page, "btnUpload_Click");
                    Assert.Equal(messages[i], Pages.Messages(page)[0]);
                }
                // One count per table. "1:1:1" shows that no refused import deleted anything.
                Assert.Equal("1:1:1", Data.Rows("select (select count(*) from appform_members where staffcode='keep'), (select count(*) from appform_leavelists where staffcode='keep'),"
                    + " (select count(*) from appform_annualdays where staffcode='keep')"));
                // Removes the keep rows, so a later run starts without them.
                DBHelper.Instance.ExeNonquery("delete from appform_members where staffcode='keep'; delete from appform_leavelists where staffcode='keep'; delete from appform_annualdays where staffcode='keep'");
            });
        }

        // ---------------------------------------------------------------- members and lists

        [Fact]
        public void Dept_user_lists_the_directory_by_department_and_office()
        {
            Web.Run(() =>
            {
                string dept = Dept();
                int uid = Data.User(dept);
                // The office is named after the random department, so it can be found in the
                // office view as well.
                DBHelper.Instance.ExeNonquery("update users_users set office='室" + dept + "' where uid=" + uid);
                A.Dept_User page = Pages.Markup<A.Dept_User>("/Appform/Admin/dept_user.aspx", Admin(), false);
                Pages.Call(page, "Page_Load");
                // The rendered form lists the department as a link and as the first cell of a row,
                // followed by the user's display name.
                string html = Render(page.FindControl("form1"));
                Assert.Contains(">" + dept + "</a>", html);
                Assert.Contains("<tr><td>" + dept + "</td><td>员工u", html);
                // Switching the radio list to office and calling its change handler regroups the
                // same directory by office.
                Pages.Field<RadioButtonList>(page, "rbl_types").SelectedValue = "office";
                Pages.Call(page, "rbl_types_SelectedIndexChanged");
                html = Render(page.FindControl("form1"));
                Assert.Contains(">室" + dept + "</a>", html);
                Assert.Contains("<tr><td>室" + dept + "</td>", html);
            });
        }

        [Fact]
        public void AddNewMember_inserts_a_member_and_needs_a_staff_code()
        {
            Web.Run(() =>
            {
                string code = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // The GET loads the form, so the POST that follows can send the DetailsView field
                // names with its state.
                Http b = new Http().Get("/Appform/Admin/AddNewMember.aspx");
                // Posting with __EVENTTARGET set to the insert control fills department, name,
                // staff code and start date. The page must answer 200 and insert the row.
                b.Post(null, "__EVENTTARGET", "DetailsView1$ctl20", "DetailsView1$ctl01", "质量部", "DetailsView1$ctl05", "孙七",
                    "DetailsView1$txt_staffcode", code, "DetailsView1$ctl16", "2024-05-06");
                Assert.Equal(200, b.Status);
                Assert.Equal("质量部:孙七:2024-05-06", Data.Rows("select department, username, convert(varchar(10),comingindate,120) from appform_members where staffcode='" + code + "'"));
                // The same post with only the name filled (set to the code) must show the staff
                // code message.
                b.Get("/Appform/Admin/AddNewMember.aspx").Post(null, "__EVENTTARGET", "DetailsView1$ctl20", "DetailsView1$ctl05", code);
                Assert.Contains("请输入员工号", b.Html);
                // Looking the code up as a user name shows that the refused insert wrote nothing.
                Assert.Equal("", Data.Rows("select id from appform_members where username='" + code + "'"));
            });
        }

        [Fact]
        public void AppformList_finds_requests_by_staff_code_and_dates()
        {
            Web.Run(() =>
            {
                int uid = Data.User(Dept());
                string code = Data.Row("select staffcode from users_users where uid=" + uid)[0].ToString();
                // One sick leave on 2031-05-06 and one weekday overtime on 2031-05-08, both for
                // the same staff code.
                DBHelper.Instance.ExeNonquery("insert into appform_leavelists(fromdate,todate,totalhour,username,staffcode,cnleavetype) select '2031-05-06 09:00','2031-05-06 17:00',420,username,staffcode,'病假' from users_users where uid=" + uid
                    + "; insert into appform_overtimelists(fromdate,todate,totalhour,username,staffcode,overtimetype) select '2031-05-08 18:00','2031-05-08 20:00',120,username,staffcode,'平时' from users_users where uid=" + uid);
                A.AppformList page = Pages.Markup<A.AppformList>("/Appform/Admin/AppformList.aspx", Admin(), true);
                Pages.Field<TextBox>(page, "txt_search").Text = code;
                Pages.Call(page, "Page_Load");
                // With only the code searched, both kinds of request are listed.
                Assert.Equal(2, Pages.Field<GridView>(page, "GridView1").Rows.Count);
                // A start date of 05-07 drops the leave on 05-06 and keeps the overtime on 05-08.
                Pages.Field<TextBox>(page, "txt_start").Text = "2031-05-07";
                Pages.Call(page, "Page_Load");
                GridView gv = Pages.Field<GridView>(page, "GridView1");
                // Cells 1, 6 and 9 of the remaining row hold its kind, its overtime type and its
                // minutes.
                Assert.Equal("overtime:平时:120", gv.Rows[0].Cells[1].Text + ":" + gv.Rows[0].Cells[6].Text + ":" + gv.Rows[0].Cells[9].Text);
                Assert.Single(gv.Rows);
            });
        }

        [Fact]
        public void Overtimelist_and_reportday_export_their_lists_as_xls()
        {
            Web.Run(() =>
            {
                string dept = Dept();
                int uid = Data.User(dept), other = Data.User(Dept());
                // Two users in different departments each get one leave and one overtime on
                // 2031-06-03. The department filter below has to pick out one of them.
                foreach (int u in new int[] { uid, other })
                {
                    DBHelper.Instance.ExeNonquery("insert into appform_leavelists(fromdate,todate,totalhour,username,staffcode,displayname,department,apptext) select '2031-06-03 09:00','2031-06-03 17:00',420,username,staffcode,displayname,department,'事假' from users_users where uid=" + u
                        + "; insert into appform_overtimelists(fromdate,todate,totalhour,username,staffcode,displayname,overtimetype,paytype) select '2031-06-03 18:00','2031-06-03 20:00',120,username,staffcode,displayname,'平时','调休' from users_users where uid=" + u);
                }
                string name = Data.Row("select displayname from users_users where uid=" + uid)[0].ToString();
                A.Overtimelist ot = Pages.Markup<A.Overtimelist>("/Appform/Admin/overtimelist.aspx", Admin(), true);
                // Binding the grid first gives the export rows to write.
                Pages.Field<GridView>(ot, "GridView1").DataBind();
                Pages.Call(ot, "LinkButton1_Click");
                // Flushing writes the response out, so the headers and the body can be read from
                // Worker.
                ot.Response.Flush();
                Assert.Contains("Content-Disposition: attachment;filename=overtimelist.xls", Worker.Headers);
                // The overtime export is decoded as GB2312, while the day report below is decoded
                // as UTF-8.
                Assert.Contains("<td>" + name + "</td>", Encoding.GetEncoding("GB2312").GetString(Worker.Output.ToArray()));

                // st and et in the query set the report's range to the single day 2031-06-03.
                A.Report_Day day = Pages.Markup<A.Report_Day>("/Appform/Admin/reportday.aspx?st=2031-06-03&et=2031-06-03", Admin(), false);
                Pages.Call(day, "Page_Load");
                Assert.True(Pages.Field<GridView>(day, "GridView1").Rows.Count >= 2);
                Pages.Field<DropDownList>(day, "ddl_dept").SelectedValue = dept;
                // Button1_Click serves search, next and prev, and the control passed as sender
                // tells it which one was pressed.
                Pages.Call(day, "Button1_Click", day.FindControl("btn_search"), EventArgs.Empty);
                Assert.Single(Pages.Field<GridView>(day, "GridView1").Rows);
                Pages.Field<TextBox>(day, "txt_username").Text = "没有这个人";
                // Next moves the range one day forward. With a name that matches nobody, the grid
                // must come back empty.
                Pages.Call(day, "Button1_Click", day.FindControl("btn_next"), EventArgs.Empty);
                // Parsed with DateTime.Parse, so the test does not depend on how the box formats
                // the date.
                Assert.Equal(new DateTime(2031, 6, 4), DateTime.Parse(Pages.Field<TextBox>(day, "txt_startdate").Text));
                Assert.Empty(Pages.Field<GridView>(day, "GridView1").Rows);
                Pages.Field<TextBox>(day, "txt_username").Text = "";
                Pages.Call(day, "Button1_Click", day.FindControl("btn_prev"), EventArgs.Empty);
                // Prev first returns to 06-03 with the name filter cleared, so the export contains
                // the rows of that day.
                Pages.Call(day, "Export_Click");
                day.Response.Flush();
                // The headers are joined and lower-cased, so the match does not depend on how the
                // header name is cased.
                Assert.Contains("content-disposition: attachment;filename=livelist.xls", string.Join("\n", Worker.Headers).ToLower());
                Assert.Contains("<td>" + name + "</td><td>" + dept + "</td><td>事假</td>", Encoding.UTF8.GetString(Worker.Output.ToArray()));
            });
        }

        // ---------------------------------------------------------------- settings

        [Fact]
        public void Audit_Text_and_ruleconfig_write_their_files()
        {
            Web.Run(() =>
            {
                // The paths after the body are the files that this block rewrites.
                Web.Keep(() =>
                {
                    A.Audit_Text page = Pages.Markup<A.Audit_Text>("/Appform/Admin/Audit_Text.aspx", Admin(), false);
                    Pages.Call(page, "Page_Load");
                    Assert.StartsWith("---- 本部门主管", Pages.Field<TextBox>(page, "txt_cn").Text);
                    Pages.Field<TextBox>(page, "txt_cn").Text = "甲\r\n乙\r\n丙\r\n丁";
                    Pages.Call(page, "Button1_Click");
                    Assert.Equal("操作成功", Pages.Messages(page)[0]);
                    // The text box is split into one line per entry, and each line is written as a
                    // line of the file.
                    Assert.Equal(new string[] { "甲", "乙", "丙", "丁" }, File.ReadAllLines(page.Server.MapPath("~/app_data/audit_text_cn.txt")));

                    A.ruleconfig rule = Pages.Markup<A.ruleconfig>("/Appform/Admin/ruleconfig.aspx", Admin(), false);
                    Pages.Call(rule, "Page_Load");
                    Assert.StartsWith("请假规定", Pages.Field<TextBox>(rule, "txt_rule").Text);
                    Pages.Field<TextBox>(rule, "txt_rule").Text = "新的规定";
                    Pages.Call(rule, "Button1_Click");
                    // The rule text is written to rule.txt exactly as typed.
                    Assert.Equal("新的规定", File.ReadAllText(rule.Server.MapPath("~/app_data/rule.txt")));
                }, "~/app_data/audit_text_cn.txt", "~/app_data/audit_text_en.txt", "~/app_data/rule.txt");
            });
        }

        [Fact]
        public void EmailConfig_saves_the_exchange_settings_and_sends_a_test_mail()
        {
            Web.Run(() =>
            {
                Web.Keep(() =>
                {
                    // Page_Load fills the fields from the stored settings, so the default version
                    // must show before anything is changed.
                    A.Config_Email_EWS page = Pages.Markup<A.Config_Email_EWS>("/Appform/Admin/emailConfig.aspx", Admin(), false);
                    Pages.Call(page, "Page_Load");
                    Assert.Equal("Exchange2010_SP2", Pages.Field<DropDownList>(page, "ddl_ews_exchangeversion").SelectedValue);
                    Pages.Field<TextBox>(page, "txt_ews_username").Text = "mailer";
                    Pages.Field<TextBox>(page, "txt_ews_mail").Text = "hr@example.com";
                    Pages.Field<DropDownList>(page, "ddl_ews_exchangeversion").SelectedValue = "Exchange2013";
                    Pages.Field<CheckBox>(page, "cb_issendmail").Checked = true;
                    Pages.Call(page, "Button1_Click");
                    Assert.Equal("保存成功", Pages.Messages(page)[0]);
                    DataTable dt = Helper.ReadConfigXml("~/app_data/email.xml");
                    // The organizer value is not typed by the test, so it comes from the stored
                    // email settings that the save kept.
                    Assert.Equal("mailer:hr@example.com:Exchange2013:oa@example.com", Helper.ReadConfigValue(dt, "ews_username") + ":" + Helper.ReadConfigValue(dt, "ews_mail")
                        + ":" + Helper.ReadConfigValue(dt, "ews_exchangeversion") + ":" + Helper.ReadConfigValue(dt, "organizer"));
                    string config = File.ReadAllText(page.Server.MapPath("~/web.config"));
                    // The checkbox is saved to web.config as issendmail=1, and isusenetsendmail is
                    // saved as 0 at the same time.
                    Assert.Contains("key=\"issendmail\" value=\"1\"", config);
                    Assert.Contains("key=\"isusenetsendmail\" value=\"0\"", config);

                    Pages.Field<TextBox>(page, "txt_text").Text = "tester@example.com";
                    Pages.Call(page, "btn_test_Click");
                    // The test send adds a second message after the save message, which is why
                    // index 1 is read.
                    Assert.Equal("请检查邮箱", Pages.Messages(page)[1]);
                }, "~/app_data/email.xml", "~/web.config");
            });
        }

        [Fact]
        public void Workflow_adds_edits_and_deletes_rules_and_sets_the_auto_approval_switch()
        {
            Web.Run(() =>
            {
                // A random suffix keeps this rule's flow text apart from every other rule in the
                // table.
                string flow = "staff-manager-" + Guid.NewGuid().ToString("N").Substring(0, 6);
                A.Workflow page = Pages.Markup<A.Workflow>("/Appform/Admin/Workflow.aspx", Admin(), false);
                Pages.Call(page, "Page_Load");
                Pages.Field<DropDownList>(page, "rbl_types").SelectedValue = "overtime";
                // These are drop-down lists despite their rbl_ and cb_ names, so they are set by
                // SelectedValue.
                Pages.Field<DropDownList>(page, "cb_isforce").SelectedValue = "1";
                Pages.Field<TextBox>(page, "txt_low").Text = "0";
                Pages.Field<TextBox>(page, "txt_high").Text = "2.5";
                Pages.Field<TextBox>(page, "txt_workflow").Text = flow;
                Pages.Call(page, "btnAdd_Click");
                // The add handler redirects to lower-case workflow.aspx, while the delete handler
                // below goes to Workflow.aspx. Each EndsWith checks the exact case.
                Assert.EndsWith("/Appform/Admin/workflow.aspx", Pages.Location(page));
                // high 2.5 is read back as 2.50. The orderrole is the text before the first "-" of
                // the flow.
                Assert.Equal("overtime:2.50:staff:1", Data.Rows("select types, high, orderrole, isforce from appform_workflow where workflow='" + flow + "'"));
                Assert.Equal("overtime", page.Session["workflow_types"]);

                // Editing: the flow is the text box of the 8th cell, the applicant's role its first part, the box isforce.
                GridView gv = Pages.Field<GridView>(page, "GridView1");
                gv.DataBind();
                // Looks for the rule's row by the text of cell 7. If the flow were missing, the
                // loop would run past the last row and throw.
                int row = 0;
                while (gv.Rows[row].Cells[7].Text != flow) row++;
                gv.EditIndex = row;
                gv.DataBind();
                ((TextBox)gv.Rows[row].Cells[7].Controls[0]).Text = "worker-" + flow;
                // The isforce box shows the 1 saved by the add.
                Assert.True(((CheckBox)gv.Rows[row].FindControl("isforce")).Checked);
                ((CheckBox)gv.Rows[row].FindControl("isforce")).Checked = false;
                // Updating with the flow "worker-…" must also change the orderrole to worker, and
                // the unticked box must store isforce 0.
                gv.UpdateRow(row, false);
                string id = Data.Rows("select id from appform_workflow where workflow='worker-" + flow + "'");
                Assert.Equal("worker:0", Data.Rows("select orderrole, isforce from appform_workflow where id=" + id));

                // hf_ids carries the id and a part that is not a number. The delete must still
                // remove the id.
                page = Pages.Markup<A.Workflow>("/Appform/Admin/Workflow.aspx", Admin(), true, new Upload().Field("hf_ids", id + ",x"));
                Pages.Call(page, "btn_del_Click");
                Assert.EndsWith("/Appform/Admin/Workflow.aspx", Pages.Location(page));
                Assert.Equal("", Data.Rows("select id from appform_workflow where id=" + id));

                Web.Keep(() =>
                {
                    // The t and v query values switch the auto approval on in web.config while the
                    // page loads.
                    page = Pages.Markup<A.Workflow>("/Appform/Admin/Workflow.aspx?t=auto&v=1", Admin(), false);
                    Pages.Call(page, "Page_Load");
                    Assert.Contains("key=\"is_hr_auto_audit\" value=\"1\"", File.ReadAllText(page.Server.MapPath("~/web.config")));
                }, "~/web.config");
                // Outside Web.Keep the setting reads 0 again, so the switch made inside did not
                // outlast the block.
                Assert.Equal("0", Helper.GetWebconfig("is_hr_auto_audit"));
            });
        }

        [Fact]
        public void Youhua_counts_saves_the_years_and_purges_rows_older_than_the_months()
        {
            Web.Run(() =>
            {
                string tag = Guid.NewGuid().ToString("N");
                // Two log rows, 400 and 100 days old. Two leave rows and two overtime rows, all
                // 500 days old, where one of each still carries time off in lieu.
                DBHelper.Instance.ExeNonquery("insert into appform_log(contents,createdate) values('" + tag + "',getdate()-400); insert into appform_log(contents,createdate) values('" + tag + "',getdate()-100);"
                    + "insert into appform_leavelists(fromdate,todate,totalhour,reason,createdate,app_annulleave) values(getdate(),getdate(),60,'" + tag + "',getdate()-500,1);"
                    + "insert into appform_leavelists(fromdate,todate,totalhour,reason,createdate,app_workingoffleave,auditstatus) values(getdate(),getdate(),60,'" + tag + "',getdate()-500,1,1);"
                    + "insert into appform_overtimelists(fromdate,todate,totalhour,reason,createdate,paytype) values(getdate(),getdate(),60,'" + tag + "',getdate()-500,'加班费');"
                    + "insert into appform_overtimelists(fromdate,todate,totalhour,reason,createdate,paytype,auditstatus) values(getdate(),getdate(),60,'" + tag + "',getdate()-500,'调休',1)");
                A.Youhua page = Pages.Markup<A.Youhua>("/Appform/Admin/Youhua.aspx", Admin(), false);
                Pages.Call(page, "Page_Load");
                // The label must show the log table's full count.
                Assert.Equal(Data.Rows("select count(*) from appform_log"), Pages.Field<Label>(page, "lbl_logs").Text);
                // The year box shows the stored delete_log_year, which is 3 here.
                Assert.Equal("3", Pages.Field<TextBox>(page, "txt_year").Text);
                Web.Keep(() =>
                {
                    Pages.Field<TextBox>(page, "txt_year").Text = "5";
                    Pages.Call(page, "btn_save_Click");
                    Assert.Contains("key=\"delete_log_year\" value=\"5\"", File.ReadAllText(page.Server.MapPath("~/web.config")));
                }, "~/web.config");

                // Each case gives the month box, the smallest value that is refused, and the clear
                // handler. Logs must be older than more than 6 months; leave and overtime rows
                // must be older than more than 12.
                string[][] cases = { new[] { "txt_month", "6", "btn_clearlog_Click" }, new[] { "txt_month1", "12", "btn_clearleave_Click" }, new[] { "txt_month2", "12", "btn_clearovertime_Click" } };
                foreach (string[] c in cases)
                {
                    page = Pages.Markup<A.Youhua>("/Appform/Admin/Youhua.aspx", Admin(), true);
                    Pages.Field<TextBox>(page, c[0]).Text = c[1];
                    Pages.Call(page, c[2]);
                    // The refusal names the limit, so the limit itself (6 or 12) must be refused.
                    Assert.StartsWith("月份必须大于" + c[1], Pages.Messages(page)[0]);
                    Pages.Field<TextBox>(page, c[0]).Text = (int.Parse(c[1]) + 1).ToString();
                    Pages.Call(page, c[2]);
                    // A new page per case, so index 1 is this case's success message, which
                    // follows the refusal.
                    Assert.Equal("操作成功", Pages.Messages(page)[1]);
                }
                // Older rows go; the time off in lieu still owed stays.
                Assert.Equal("1", Data.Rows("select count(*) from appform_log where contents='" + tag + "'"));
                // Months 7, 13 and 13 remove the 400-day log and the 500-day rows. The 100-day log
                // stays, and so do the lieu rows with auditstatus 1 (the worked leave and the 调休
                // overtime).
                Assert.Equal("1", Data.Rows("select app_workingoffleave from appform_leavelists where reason='" + tag + "'"));
                Assert.Equal("调休", Data.Rows("select paytype from appform_overtimelists where reason='" + tag + "'"));
            });
        }

        [Fact]
        public void DelCache_purges_logs_older_than_the_kept_years_old_import_rows_and_the_modules_old_temp_files()
        {
            Web.Run(() =>
            {
                string tag = Guid.NewGuid().ToString("N");
                // Both files go in the module's temp folder. Only the one dated three days back
                // should be removed.
                string temp = Path.Combine(Web.Root, "src", "Appform", "temp"), old = Path.Combine(temp, tag + ".xlsx"), fresh = Path.Combine(temp, tag + ".xls");
                File.WriteAllText(old, "");
                File.WriteAllText(fresh, "");
                File.SetLastWriteTime(old, DateTime.Now.AddDays(-3));
                // delete_log_year is 3: logs older than 3 x 365 days go.
                DBHelper.Instance.ExeNonquery("insert into appform_log(contents,createdate) values('" + tag + "',getdate()-1100); insert into appform_log(contents,createdate) values('" + tag + "',getdate()-1090);"
                    + "insert into appform_temp_leave(guid,cdate) values('" + tag + "',getdate()-3); insert into appform_temp_leave(guid,cdate) values('" + tag + "',getdate()-1)");
                // The page is fetched over HTTP and must answer 200.
                Assert.Equal(200, new Http().Get("/Appform/Admin/ajax/DelCache.aspx").Status);
                // With 3 × 365 = 1095 days kept, the 1100-day log goes and the 1090-day log stays.
                Assert.Equal("1", Data.Rows("select count(*) from appform_log where contents='" + tag + "'"));
                Assert.Equal("1", Data.Rows("select count(*) from appform_temp_leave where guid='" + tag + "'"));
                // Of the two temp_leave rows, the 3-day one goes and the 1-day one stays. The same
                // split applies to the files: the old one is deleted and the fresh one kept.
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(fresh));
                File.Delete(fresh);
            });
        }

        // ---------------------------------------------------------------- work calendars

        [Fact]
        public void Workcalendar_list_sets_the_one_default_calendar()
        {
            Web.Run(() =>
            {
                // Remembers the current default calendar so it can be made the default again at
                // the end.
                string before = Data.Rows("select id from appform_workcalendar where isdefault=1");
                string id = DBHelper.Instance.ExeScalar("insert into appform_workcalendar(calname,dtfrom1,dtto1,dtfrom2,dtto2) values('新日历','09:00','12:00','13:00','18:00'); select scope_identity()").ToString();
                A.WorkCalendar_List page = Pages.Markup<A.WorkCalendar_List>("/Appform/Admin/workcalendar_list.aspx", Admin(), true, new Upload().Field("hf_ids", id));
                Pages.Field<GridView>(page, "GridView1").DataBind();
                Assert.Contains("value=\"" + id + "\"", Render(page.FindControl("form1")));
                // hf_ids names the calendar to set as default. The handler redirects back to the
                // list.
                Pages.Call(page, "lb_setdefault_click");
                Assert.Equal("/Appform/Admin/workcalendar_list.aspx", page.Response.RedirectLocation);
                // Only the new calendar must now carry isdefault=1.
                Assert.Equal(id, Data.Rows("select id from appform_workcalendar where isdefault=1"));
                // Restores the earlier default before the new calendar is deleted.
                Pages.Call(Pages.Markup<A.WorkCalendar_List>("/Appform/Admin/workcalendar_list.aspx", Admin(), true, new Upload().Field("hf_ids", before)), "lb_setdefault_click");
                DBHelper.Instance.ExeNonquery("delete from appform_workcalendar where id=" + id);
            });
        }

        [Fact]
        public void Workcalendar_edit2_shows_the_month_with_labels_and_marks_and_saves()
        {
            Web.Run(() =>
            {
                // The two day ranges are 08:30–12:00 and 13:00–17:30.
                string id = DBHelper.Instance.ExeScalar("insert into appform_workcalendar(calname,dtfrom1,dtto1,dtfrom2,dtto2) values('甲','08:30','12:00','13:00','17:30'); select scope_identity()").ToString();
                int year = DateTime.Today.Year;
                // January 7 is marked as rest (isworkday 0) and January 10 as a working day for
                // this calendar.
                DBHelper.Instance.ExeNonquery("insert into appform_sday(sdate,isworkday,calid) values('" + year + "-01-07',0," + id + "); insert into appform_sday(sdate,isworkday,calid) values('" + year + "-01-10',1," + id + ")");
                A.WorkCalendar_Edit2 page = Pages.Markup<A.WorkCalendar_Edit2>("/Appform/Admin/workcalendar_edit2.aspx?id=" + id, Admin(), false);
                Pages.Call(page, "Page_Load");
                Assert.Equal("甲:08:30:17:30", Pages.Field<TextBox>(page, "txt_calname").Text + ":" + Pages.Field<DropDownList>(page, "ddl_from1").SelectedValue + ":" + Pages.Field<DropDownList>(page, "ddl_to2").SelectedValue);
                Pages.Field<DropDownList>(page, "ddl_month").SelectedValue = "1";
                Pages.Call(page, "ddl_month_SelectedIndexChanged");
                string grid = Pages.Field<Label>(page, "lbl_calendar").Text;
                // Each day cell carries its date as year-month-day without leading zeros and a div
                // numbered by the day.
                Assert.Contains("data-day=" + year + "-1-1><div id=_div1 class=tdrelative>", grid);
                Assert.Contains("<span class=r>元旦</span>", grid);
                // Day 7 gets the rest mark and day 10 the work mark, each within a few characters
                // of the div. Day 8, which has no mark, has nothing in its div.
                Assert.Matches("id=_div7 [^>]*>.{0,4}<div class=xj>休</div>", grid);
                Assert.Matches("id=_div10 [^>]*>.{0,4}<div class=sb>班</div>", grid);
                Assert.DoesNotContain("id=_div8 class=tdrelative> <div", grid);
                // 2025 has a leap sixth month: the Mid-Autumn festival (8th month, 15th day) is on October 6th.
                Pages.Field<DropDownList>(page, "ddl_year").Items.Add("2025");
                Pages.Field<DropDownList>(page, "ddl_year").SelectedValue = "2025";
                Pages.Field<DropDownList>(page, "ddl_month").SelectedValue = "10";
                Pages.Call(page, "ddl_year_SelectedIndexChanged");
                grid = Pages.Field<Label>(page, "lbl_calendar").Text;
                // Cuts the grid at the October 6 cell and then at its closing tag, so the festival
                // label is checked inside that day only.
                grid = grid.Substring(grid.IndexOf("data-day=2025-10-6>"));
                Assert.Contains("<span class=r>中秋节</span>", grid.Substring(0, grid.IndexOf("</td>")));

                // A fresh page, loaded from the saved calendar.
                page = Pages.Markup<A.WorkCalendar_Edit2>("/Appform/Admin/workcalendar_edit2.aspx?id=" + id, Admin(), false);
                Pages.Call(page, "Page_Load");
                Pages.Field<TextBox>(page, "txt_calname").Text = "乙";
                Pages.Field<DropDownList>(page, "ddl_to1").SelectedValue = "11:30";
                Pages.Call(page, "btnSave_Click");
                Assert.Equal("操作成功", Pages.Messages(page)[0]);
                // Only the name and the first range's end change. dtfrom1 keeps 08:30.
                Assert.Equal("乙:08:30:11:30", Data.Rows("select calname, dtfrom1, dtto1 from appform_workcalendar where id=" + id));
            });
        }

        [Fact]
        public void A_day_marked_as_holiday_is_skipped_by_the_leave_hours_handler()
        {
            Web.Run(() =>
            {
                // A Wednesday of calendar 1, the calendar the handler reads.
                DateTime day = new DateTime(2040 + new Random().Next(10), 1, 1);
                while (day.DayOfWeek != DayOfWeek.Wednesday || Data.Rows("select id from appform_sday where sdate='" + day.ToString("yyyy-MM-dd") + "'") != "") day = day.AddDays(1);
                // The handler URL asks for the 09:00–17:00 span of the chosen day. d is the
                // unpadded date form that the marking page takes.
                string d = day.ToString("yyyy-M-d"), span = "/Appform/Appform/CalLeaveTime.ashx?cmd=CalLeaveTimeSpan&dt1=" + day.ToString("yyyy-MM-dd") + "%2009:00&dt2=" + day.ToString("yyyy-MM-dd") + "%2017:00";
                Http b = Http.Admin();
                // On an unmarked Wednesday the span counts some leave time, so anything but 0 will
                // do.
                Assert.NotEqual("0", b.Get(span).Html);
                Mark("t=xj&isxiujia=1&calid=1&dt=" + d);
                // Once the day is marked as holiday, the same span counts 0.
                Assert.Equal("0", b.Get(span).Html);
                Assert.Contains("<td>" + day.ToString("yyyy-MM-dd") + "</td><td>休假</td>", b.Get("/Appform/Admin/CalDay.aspx?calid=1&year=" + day.Year).Html);
                // An extra working day on the Saturday counts; unmarking gives the day back.
                Mark("t=sb&isxiujia=1&calid=1&dt=" + day.AddDays(3).ToString("yyyy-M-d"));
                // Day + 3 is the Saturday. Marking it with t=sb lists it as a working day on the
                // calendar's day page.
                Assert.Contains("<td>" + day.AddDays(3).ToString("yyyy-MM-dd") + "</td><td>上班</td>", b.Get("/Appform/Admin/CalDay.aspx?calid=1&year=" + day.Year).Html);
                Mark("t=xj&isxiujia=0&calid=1&dt=" + d);
                Assert.NotEqual("0", b.Get(span).Html);
                Mark("t=sb&isxiujia=0&calid=1&dt=" + day.AddDays(3).ToString("yyyy-M-d"));
                // After both unmarks, calendar 1 must have no special days in the whole year. The
                // day search above picks a random year from 2040 to 2049.
                Assert.Equal("", Data.Rows("select id from appform_sday where calid=1 and year(sdate)=" + day.Year));
            });
        }

        // ---------------------------------------------------------------- charts, copies, uploads

        [Fact]
        public void Charts_show_the_days_counts_of_the_range()
        {
            Web.Run(() =>
            {
                // A random year from 2050 to 2089, so the chart counts include only the rows
                // inserted here.
                string y = (2050 + new Random().Next(40)).ToString();
                DBHelper.Instance.ExeNonquery("insert into appform_leavelists(fromdate,todate,totalhour,createdate) values(getdate(),getdate(),60,'" + y + "-07-01 10:00');"
                    + "insert into appform_leavelists(fromdate,todate,totalhour,createdate) values(getdate(),getdate(),60,'" + y + "-07-01 11:00');"
                    + "insert into appform_overtimelists(fromdate,todate,totalhour,createdate) values(getdate(),getdate(),60,'" + y + "-07-02 11:00')");
                A.Report_Compare compare = Pages.Markup<A.Report_Compare>("/Appform/Admin/report_compare.aspx", Admin(), true);
                Pages.Field<TextBox>(compare, "txt_start").Text = y + "-07-01";
                Pages.Field<TextBox>(compare, "txt_end").Text = y + "-07-03";
                Pages.Field<RadioButtonList>(compare, "RadioButtonList1").SelectedValue = "Spline";
                // Changing the chart type rebinds both charts over the typed range.
                Pages.Call(compare, "RadioButtonList1_SelectedIndexChanged");
                string html = Render(compare.FindControl("form1"));
                // Points are counts per creation day: two leaves on 07-01 and one overtime on
                // 07-02. Days without rows give no point.
                Assert.Contains("<caption>请假 (Spline)</caption><tr><th>X</th><th>Y</th></tr><tr><td>" + y + "-07-01</td><td>2</td></tr></table>", html);
                Assert.Contains("<caption>加班 (Spline)</caption><tr><th>X</th><th>Y</th></tr><tr><td>" + y + "-07-02</td><td>1</td></tr></table>", html);

                // The trend chart is built by Button2_Click, with its range starting a day
                // earlier.
                A.Report_TreadLeave tread = Pages.Markup<A.Report_TreadLeave>("/Appform/Admin/report_treadleave.aspx", Admin(), true);
                Pages.Field<TextBox>(tread, "txt_start").Text = y + "-06-30";
                Pages.Field<TextBox>(tread, "txt_end").Text = y + "-07-03";
                Pages.Field<RadioButtonList>(tread, "rbl_charttype").SelectedValue = "line";
                Pages.Call(tread, "Button2_Click");
                // The lower-case "line" is shown as Line in the caption.
                Assert.Contains("<caption>请假 (Line)</caption><tr><th>X</th><th>Y</th></tr><tr><td>" + y + "-07-01</td><td>2</td></tr></table>", Render(tread.FindControl("form1")));
            });
        }

        [Fact]
        public void AlwaysSendTo_saves_the_addresses_always_copied()
        {
            Web.Run(() =>
            {
                Web.Keep(() =>
                {
                    A.AlwaysSendTo page = Pages.Markup<A.AlwaysSendTo>("/Appform/Admin/AlwaysSendTo.aspx", Admin(), true);
                    // The save button lives in a user control, so it is found inside
                    // PItemsControl1.
                    Control items = Pages.Field<Control>(page, "PItemsControl1");
                    ((TextBox)items.FindControl("txt_1")).Text = "boss@example.com;hr@example.com";
                    // Button.OnClick is protected, so it is invoked through reflection to raise
                    // the click as a postback would.
                    typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(items.FindControl("btn_save"), new object[] { EventArgs.Empty });
                    Assert.Equal("保存成功", Pages.Messages(page)[0]);
                    Assert.Equal("boss@example.com;hr@example.com", Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/sendtolist.xml"), "leave_maillist"));
                    // SendTo(false) must read back the list that was just saved.
                    Assert.Equal("boss@example.com;hr@example.com", AppformHelper.SendTo(false));
                }, "~/app_data/sendtolist.xml");
            });
        }

        [Fact]
        public void SimlpeUploadFile_keeps_an_allowed_attachment_and_refuses_other_extensions()
        {
            Web.Run(() =>
            {
                // The upper-case .PDF is saved with a lower-case extension under a six-digit
                // folder.
                SimlpeUploadFile page = Pages.Markup<SimlpeUploadFile>("/SimlpeUploadFile.aspx?cid=c1", 0, true,
                    new Upload().File("f", "说明.PDF", Encoding.UTF8.GetBytes("%PDF-1")));
                Pages.Call(page, "Button1_Click");
                string script = Pages.Scripts(page);
                // The script passes the cid, a div id, the stored path and the original file name
                // to parent.AddAttach, and then closes the layer.
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(script, @"parent\.AddAttach\('c1','div_\d+','(/Appform/upload/\d{6}/\w+\.pdf)','说明\.PDF'\); parent\.layer\.closeAll\(\);");
                Assert.True(m.Success, script);
                Assert.Equal("%PDF-1", File.ReadAllText(page.Server.MapPath(m.Groups[1].Value)));
                File.Delete(page.Server.MapPath(m.Groups[1].Value));

                // The name typed for it is the one handed on.
                page = Pages.Markup<SimlpeUploadFile>("/SimlpeUploadFile.aspx?cid=c1", 0, true, new Upload().File("f", "a.txt", Encoding.UTF8.GetBytes("x")));
                Pages.Field<TextBox>(page, "TextBox1").Text = "请假证明";
                Pages.Call(page, "Button1_Click");
                // When TextBox1 has text, that text replaces the file name in the script.
                m = System.Text.RegularExpressions.Regex.Match(Pages.Scripts(page), @"'(/Appform/upload/\d{6}/\w+\.txt)','请假证明'\)");
                Assert.True(m.Success, Pages.Scripts(page));
                File.Delete(page.Server.MapPath(m.Groups[1].Value));

                // The .exe file must be refused with a message and no AddAttach script.
                page = Pages.Markup<SimlpeUploadFile>("/SimlpeUploadFile.aspx?cid=c1", 0, true, new Upload().File("f", "run.exe", new byte[] { 77, 90 }));
                Pages.Call(page, "Button1_Click");
                Assert.Equal("禁止上传.exe类型的文件", Pages.Messages(page)[0]);
                Assert.DoesNotContain("AddAttach", Pages.Scripts(page));
                // Nor a file without an extension.
                page = Pages.Markup<SimlpeUploadFile>("/SimlpeUploadFile.aspx?cid=c1", 0, true, new Upload().File("f", "run", new byte[] { 77, 90 }));
                // A file without an extension must not be attached either.
                Pages.Call(page, "Button1_Click");
                Assert.DoesNotContain("AddAttach", Pages.Scripts(page));
            });
        }

        /// <summary>
        /// Zero means no admin user has been made yet.
        /// </summary>
        private static int admin;

        /// <summary>
        /// Makes the administrator in 人事部 on first use and hands the same uid to every later call.
        /// </summary>
        private static int Admin()
        {
            if (admin == 0)
            {
                admin = Data.User("人事部", "administrators");
            }
            return admin;
        }

        /// <summary>
        /// The 管 prefix plus six hex characters gives each test a department that no other row
        /// uses.
        /// </summary>
        private static string Dept()
        {
            return "管" + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>
        /// Marks or unmarks a day of a calendar as ajax_xiujia_op does for the query.
        /// </summary>
        private static void Mark(string query)
        {
            // Opens the marking page with the query and runs its Page_Load, as a request for it
            // would.
            Pages.Call(Pages.Open<ajax_xiujia_op>("/ajax_xiujia_op.aspx?" + query, Admin()), "Page_Load");
        }

        /// <summary>
        /// Renders a control to a string outside the page's own render.
        /// </summary>
        private static string Render(Control c)
        {
            StringWriter w = new StringWriter();
            // Sets the page's private _eventValidation field to false before rendering. The ?.
            // skips the step where that field does not exist.
            typeof(Page).GetField("_eventValidation", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(c.Page, false);
            c.RenderControl(new HtmlTextWriter(w));
            return w.ToString();
        }
    }
}
