using System.Web;

/// <summary>
/// The language of the pages: English when the cookie lng, set by setlng.aspx, is "en".
/// </summary>
public static class LngHelper
{
    public static bool IsEn
    {
        get
        {
            HttpContext context = HttpContext.Current;
            HttpCookie cookie = context == null ? null : context.Request.Cookies["lng"];
            return cookie != null && cookie.Value == "en";
        }
    }
}
