using System.Web;
using System.Web.UI;

/// <summary>
/// 管理后台 页面基类,用于登陆检测， 权限检测页面。
/// </summary>
public class AdmBase : System.Web.UI.Page
{
    /// <summary>
    /// Runs before Page_Load; non-admins are sent to deny.aspx one folder up, and the redirect ends
    /// the request; after that the licence check.
    /// </summary>
    public void Page_Init()
    {
        if (!R.IsAdmin)
        {
            Response.Redirect("../deny.aspx");
        }

        CopyRight.Check(this);
    }
}
