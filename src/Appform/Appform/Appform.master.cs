/*
 * Builds the shared header for the leave and overtime pages. On every load it reads the signed-in
 * user id, the language flag and the HTML-encoded user name into public fields, and sends anyone
 * without a positive id to the login page. On the first request it switches the menu literals and
 * report panels to English when the flag is set. It then builds the user link bar and shows the
 * approval and HR panels by role tier. GetCss compares the executing path with a menu target under
 * the app path, so the markup can mark the current item.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DNHelper;
using DNHelper.Utilities.DNFramework;
using DNHelper.Utilities.DePager;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;

namespace Appform.Appform
{
    public partial class Appform : System.Web.UI.MasterPage
    {
       

        /// <summary>
        /// Public so the master's markup can bind to these values once Page_Load has set them;
        /// until then they hold these defaults.
        /// </summary>
        public bool isen = false;
        public int uid = 0;
        public string username = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before any of the user checks.
            CopyRight.Check(Page);
            uid = UserHelper.GetUserId;
            isen = LngHelper.IsEn;
            // The name is encoded once here because it is concatenated straight into the link
            // markup of lbl_user below.
            username = HttpUtility.HtmlEncode(UserHelper.GetUserName);


            // Any id of zero or below counts as not signed in. The redirect path is relative to
            // the requesting page's folder, and Response.Redirect ends the response, so none of
            // the menu setup runs.
            if (uid <= 0)
            {
                Response.Redirect(@"../login.aspx");
            }
            else if (!Page.IsPostBack)
            {
                // In the non-English branch the menu literals keep the text declared in the
                // markup; only the two report panels switch.
                if (isen)
                {
                    Page.Title = "Leave & Overtime Form";
                    lt_leavenew.Text = "<span class=fs>1.Leave</span>";
                    lt_leavelist.Text = "<span class=fs>2.My Leave</span>";
                    lt_overtimenew.Text = "<span class=fs>3.Overtime</span>";
                    lt_overtimelist.Text = "<span class=fs>4.My Overtime</span>";
                    lt_myapproval.Text = "<span class=fs>5.Approval</span>";
                    lt_deptlist.Text = "<span class=fs>6.Dept Form</span>";
                    lt_search.Text = "<span class=fs>7.Search</span>";

                    pl_report_en.Visible = true;
                    pl_report_cn.Visible = false;             
                }
                else
                {
                    pl_report_en.Visible = false;
                    pl_report_cn.Visible = true;
                }

                // Role tiers are checked from widest to narrowest. The administrator, HR and
                // general-manager group gets the control-panel link and both panels. Supervisors
                // and managers get only pnl_shenhe. Everyone else gets neither.
                if (isen)
                {
                    if (UserHelper.IsInAnyRoles("administrators;hr operator;hr manager;general manager"))
                    {

                        lbl_user.Text = "<span><a href=javascript:Pop('../MyProfile.aspx',980,540,'用户详情') class='u'>" + username + "</a>   <a href=../admin class=u>Control Panel</a> <a  class='u' " +
                                 "    href='../logout.aspx'>Exit</a> </span> ";

                        pnl_shenhe.Visible = true;
                        pnl_hr.Visible = true;
                    }
                    else
                        if (UserHelper.IsInAnyRoles("supervisor;manager;"))
                        {
                            lbl_user.Text = "<span><a href=javascript:Pop('../MyProfile.aspx',980,540,'用户详情')   class='u'>" + username + "</a>    <a  class='u' " +
                              "    href='../logout.aspx'>Exit</a> </span> ";
                            pnl_shenhe.Visible = true;
                            pnl_hr.Visible = false;
                        }
                        else
                        {
                            lbl_user.Text = "<span><a href=javascript:Pop('../MyProfile.aspx',980,540,'用户详情')   class='u'>" + username + "</a>    <a  class='u' " +
                                                          "    href='../logout.aspx'>Exit</a> </span> ";
                            pnl_shenhe.Visible = false;
                            pnl_hr.Visible = false;
                        }

                }
                else
                {
                    // Same role tiers as the English branch, with Chinese link texts and a
                    // greeting before the name.
                    if (UserHelper.IsInAnyRoles("administrators;hr operator;hr manager;general manager"))
                    {

                        lbl_user.Text = "<span>您好,<a href=javascript:Pop('../MyProfile.aspx',980,540,'用户详情')   class='u'>" + username + "</a>   <a href=../admin class=u>控制中心</a> <a  class='u' " +
                               "    href='../logout.aspx'>退出</a> </span> ";

                        pnl_shenhe.Visible = true;
                        pnl_hr.Visible = true;
                    }
                    else
                        if (UserHelper.IsInAnyRoles("supervisor;manager"))
                        {
                            lbl_user.Text = "<span>您好,<a href=javascript:Pop('../MyProfile.aspx',980,540,'用户详情') class='u'>" + username + "</a>    <a  class='u' " +
                              "    href='../logout.aspx'>退出</a> </span> ";
                            pnl_shenhe.Visible = true;
                            pnl_hr.Visible = false;
                        }
                        else
                        {
                            lbl_user.Text = "<span>您好,<a href=javascript:Pop('../MyProfile.aspx',980,540,'用户详情')  class='u'>" + username + "</a>    <a  class='u' " +
                                                          "    href='../logout.aspx'>退出</a> </span> ";
                            pnl_shenhe.Visible = false;
                            pnl_hr.Visible = false;
                        }
                }
            }
        }



        /// <summary>
        /// Set when the master is constructed, before Page_Load, so GetCss can use it whenever the
        /// markup calls it.
        /// </summary>
        public string apppath = AppHelper.GetAppPath();

        /// <summary>
        /// Example: with an app path of "/" and url "leave_new.aspx", the target is
        /// "/appform/leave_new.aspx". The comparison ignores case, and a match returns the "active"
        /// class, otherwise an empty one. Being a prefix match, a short url such as "leave" also
        /// marks pages like leave_detail.aspx.
        /// </summary>
        public string GetCss(string url)
        {
            url = apppath + @"appform/" + url;

            if (Request.CurrentExecutionFilePath.StartsWith(url, StringComparison.OrdinalIgnoreCase))
            {
                return "active";
            }
            else
            {
                return "";
            }
        }


    }
}
