using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Appform.Tests
{
    /// <summary>
    /// Issue A: signing in and out, the denied page, the licence check, and the helpers every page rests on.
    /// </summary>
    public class SiteTests
    {
        [Fact]
        public void Login_signs_the_admin_in_and_sends_on()
        {
            Http b = new Http().Get("/Appform/login.aspx");
            b.Post("Button1", "txt_username", "admin", "txt_pwd", "123456");
            Assert.Equal(302, b.Status);
            Assert.Contains("/Appform/Appform/Default.aspx", b.Location, StringComparison.OrdinalIgnoreCase);
            // Behind the master's licence check the signed-in admin is sent to the vendor's site.
            b.Get("/Appform/Appform/Default.aspx");
            Assert.Equal(302, b.Status);
            Assert.Equal("http://www.vendor.example/", new Uri(b.Location).ToString());
        }

        [Fact]
        public void Login_refuses_a_wrong_password_and_empty_fields()
        {
            Http b = new Http().Get("/Appform/login.aspx");
            b.Post("Button1", "txt_username", "admin", "txt_pwd", "654321");
            Assert.Equal(200, b.Status);
            Assert.Contains("用户名或者密码错误", b.Html);

            b.Get("/Appform/login.aspx").Post("Button1", "txt_username", "admin", "txt_pwd", "");
            Assert.Equal(200, b.Status);
            Assert.Contains("请输入密码", b.Html);
            Assert.DoesNotContain("用户名或者密码错误", b.Html);
        }

        [Fact]
        public void Logout_signs_out()
        {
            Http b = new Http().Get("/Appform/login.aspx");
            b.Post("Button1", "txt_username", "admin", "txt_pwd", "123456");
            Assert.True(b.SignedIn);
            b.Get("/Appform/logout.aspx");
            Assert.Equal(302, b.Status);
            Assert.EndsWith("/Appform/default.aspx", b.Location);
            Assert.False(b.SignedIn);
        }

        [Fact]
        public void Admin_pages_deny_others()
        {
            Web.Run(() =>
            {
                int uid = Data.User("销售部", "staff");
                AdmBase page = Pages.Open<AdmBase>("/Vote/Admin/default.aspx", uid);
                Pages.Call(page, "Page_Init", new object[0]);
                Assert.Equal("../deny.aspx", page.Response.RedirectLocation);

                int admin = Data.User("人事部", "administrators");
                page = Pages.Open<AdmBase>("/Vote/Admin/default.aspx", admin);
                Pages.Call(page, "Page_Init", new object[0]);
                Assert.Null(page.Response.RedirectLocation);
            });
            Assert.Contains("拒绝访问", new Http().Get("/Appform/deny.aspx").Html);
        }

        [Fact]
        public void Licence_check_sends_to_the_vendor()
        {
            Web.Run(() =>
            {
                Page page = Pages.Open<Page>("/Appform/Appform/Default.aspx", 1);
                try
                {
                    CopyRight.Check(page);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    System.Threading.Thread.ResetAbort();
                }
                Assert.Equal("http://www.vendor.example", page.Response.RedirectLocation);
            });
        }

        [Fact]
        public void Encrypt_gives_the_stored_form_of_123456()
        {
            Assert.Equal("CE-0B-FD-15-05-9B-68-D6-76-88-88-4D-7A-3D-3E-8C", Helper.Encrypt("123456"));
        }

        [Fact]
        public void DBHelper_gives_a_table_per_result_set_and_takes_parameters()
        {
            Web.Run(() =>
            {
                DataSet ds = DBHelper.Instance.ExeDataSet("declare @n int select @n=count(*) from appform_leavetypes select @n as n select cnname from appform_leavetypes where id=1");
                Assert.Equal(2, ds.Tables.Count);
                Assert.Equal("11", ds.Tables[0].Rows[0]["n"].ToString());
                Assert.Equal("年休假", ds.Tables[1].Rows[0]["cnname"]);
                object o = DBHelper.Instance.ExeScalar("select uid from users_users where username=@u", new SqlParameter[] { new SqlParameter("@u", "ADMIN") });
                Assert.True(Convert.ToInt32(o) > 0);
                Assert.Null(DBHelper.Instance.ExeScalar("select uid from users_users where 1=0"));
                Assert.Throws<SqlException>(() => DBHelper.Instance.ExeNonquery("update no_such_table set x=1"));
            });
        }
    }
}
