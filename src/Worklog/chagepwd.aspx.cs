/*
 * Resets a password from a link whose query string carries uid and code. A per-uid counter in the
 * application cache limits attempts. The code and new password go to UsersHelper.GetPwd. On
 * success the matching users_getpwd row is deleted and the user is sent to login.aspx.
 */
using DNHelper;
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Worklog
{
    public partial class chagepwd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            string uid = Request.QueryString["uid"];
            string code = Request.QueryString["code"];
            string pwd = this.pwd.Text;
            // The tries are counted for the user asked for, for a day as long as a code lasts; a new session does not
            // start them again.
            string key = "chagepwd_" + uid;
            if (Cache[key] != null)
            {
                int c = int.Parse(Cache[key].ToString());
                // The first try stores 0 and each later try adds one, counting successes as well,
                // so the eighth try within a day is refused.
                if (c > 5)
                {
                    Helper.Result(this, "你多次修改失败，系统暂停修改密码");
                    return;
                }
                else
                {
                    c++;
                    // Re-inserting the counter moves its expiry to a day after this try.
                    Cache.Insert(key, c, null, DateTime.Now.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);
                }
            }
            else
            {
                Cache.Insert(key, 0, null, DateTime.Now.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            // uid must be an integer, or int.Parse throws before anything is checked.
            if (UsersHelper.GetPwd(int.Parse(uid), code, pwd))
            {
                // Deleting the row means the same code cannot be used again.
                string sql = "delete from users_getpwd where display=" + int.Parse(Request.QueryString["code"]).ToString() + " and uid=" + int.Parse(Request.QueryString["uid"]).ToString() + "";
                DBHelper.Instance.ExeNonquery(sql);
                Helper.Result(this, "修改成功", "login.aspx");
            }
            else
            {
                // Every false result from GetPwd gets the expired-code message.
                Helper.Result(this, "修改失败，验证码已经过期");
            }

        }
    }
}
