using System;
using System.Web.UI;

/// <summary>
/// The licence's term: after it ends, the pages send the visitor to the vendor's site.
/// </summary>
public static class CopyRight
{
    public static void Check(Page page)
    {
        if (DateTime.Now > DateTime.Parse("2020-1-1"))
        {
            page.Response.Redirect("http://www.vendor.example");
        }
    }
}
