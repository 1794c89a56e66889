public class AdmMaster : System.Web.UI.MasterPage
{
    public void Page_Init()
    {
        CopyRight.Check(Page);
        //权限判断
        if (!R.IsAdmin)
        {
            Response.Redirect("../deny.aspx");
        }
    }

}
