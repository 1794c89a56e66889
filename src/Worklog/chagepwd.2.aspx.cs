using System;
using System.Web;
using System.Web.UI;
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
            string pass = pwd.Text;

            if (Session["c"] != null)
            {
                int count = int.Parse(Session["c"].ToString());
                if (count > 5)
                {
                    Helper.Result(this, "你多次修改失败，系统暂停修改密码");
                    return;
                }
                else
                {
                    count++;
                    Session["c"] = count;
                }
            }
            else
            {
                Session["c"] = 0;
            }


            bool isred = UsersHelper.GetPwd(int.Parse(uid), code, pass);
            if (isred==true)
            {
                Helper.Result(this, "修改成功");
            }
            else
            {
                Helper.Result(this, "修改失败");
            }
        }
    }
}
