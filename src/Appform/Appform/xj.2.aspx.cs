using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
    public partial class xj : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            if (!UserHelper.IsInAnyRoles("administrators;hr operator;hr manager"))
            {
                return;
            }

            string id = Request.QueryString["id"];
            int leaveId;
            if (!int.TryParse(id, out leaveId))
            {
                return;
            }
            string strsql = @" update appform_leavelists set process=2 ,reason=reason+ ' <br>"+UserHelper.GetUserName+"于"+DateTime.Now.ToString("yyyy-MM-dd HH:mm")+"进行了销假' where id="+leaveId ;
            DBHelper.Instance.ExeNonquery(strsql);
            Helper.Result(this, "操作成功");

        }

    }

}
