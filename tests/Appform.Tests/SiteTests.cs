/*
 * Drives the running site through Http to test signing in, the error on a wrong password, signing
 * out and the redirect of bare folders. It then calls the licence check and Helper.Encrypt in
 * process through Web.Run and Pages.Open. Each test starts a new Http, so its cookie jar is empty
 * and sign-in state never carries from one test to the next.
 */
using System;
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
            Assert.True(b.SignedIn);
            // The site's home sends on to the forms' home, behind the master's licence check, which sends the
            // signed-in admin to the vendor's site.
            Assert.Equal("/default.aspx", b.Location);
            // Location is a path here, so it can go to Get as it stands.
            b.Get(b.Location);
            Assert.EndsWith("/Appform/Appform/Default.aspx", b.Location);
            // new Uri needs an absolute address; PathAndQuery strips scheme and host because Get
            // puts Site in front of the path itself.
            b.Get(new Uri(b.Location).PathAndQuery);
            Assert.Equal(302, b.Status);
            Assert.Equal("http://www.vendor.example/", new Uri(b.Location).ToString());
        }

        [Fact]
        public void Login_refuses_a_wrong_password_and_empty_fields()
        {
            Http b = new Http().Get("/Appform/login.aspx");
            b.Post("Button1", "txt_username", "admin", "txt_pwd", "654321");
            // A refused sign-in renders the login page again with 200 instead of redirecting.
            Assert.Equal(200, b.Status);
            Assert.Contains("用户名或者密码错误", b.Html);

            // The validators keep a browser from sending an empty field.
            b.Get("/Appform/login.aspx");
            Assert.Contains("请输入用户名", b.Html);
            Assert.Contains("请输入密码", b.Html);
            // The validators' script array shows that client-side validation was registered on the
            // page.
            Assert.Contains("Page_Validators", b.Html);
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
            // SignedIn is false once no cookie ending in AUTH holds a non-empty value.
            Assert.False(b.SignedIn);
        }

        [Fact]
        public void A_folder_without_its_closing_slash_is_sent_on_with_the_port()
        {
            foreach (string folder in new[] { "/Appform", "/Appform/M", "/Helpdesk/Admin" })
            {
                Http b = new Http().Get(folder);
                Assert.Equal(301, b.Status);
                Assert.Equal(Http.Site + folder + "/", b.Location);
            }
        }

        [Fact]
        public void Licence_check_sends_to_the_vendor()
        {
            Web.Run(() =>
            {
                Page page = Pages.Open<Page>("/Appform/Appform/Default.aspx", 1);
                // If the check ends the response by aborting the thread, ResetAbort cancels the
                // abort so the assertion below still runs.
                try
                {
                    CopyRight.Check(page);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    System.Threading.Thread.ResetAbort();
                }
                // Read in process, the address has no trailing slash, unlike the Uri-normalised
                // one in the login test.
                Assert.Equal("http://www.vendor.example", page.Response.RedirectLocation);
            });
        }

        [Fact]
        public void Encrypt_gives_the_stored_form_of_123456()
        {
            Assert.Equal("CE-0B-FD-15-05-9B-68-D6-76-88-88-4D-7A-3D-3E-8C", Helper.Encrypt("123456"));
        }
    }
}
