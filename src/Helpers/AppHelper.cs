using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

public static class AppHelper
{
    /// <summary>
    /// The site's virtual root, ending with '/'.
    /// </summary>
    public static string GetAppPath()
    {
        string path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
        return path.EndsWith("/") ? path : path + "/";
    }

    /// <summary>
    /// Saves an upload under ~/upload/yyyyMM/ with a new name; its url.
    /// </summary>
    public static string SaveFile(FileUpload upload)
    {
        string folder = "upload/" + DateTime.Now.ToString("yyyyMM") + "/";
        string name = DateTime.Now.ToString("ddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 6)
            + Path.GetExtension(upload.FileName).ToLower();
        string dir = HttpContext.Current.Server.MapPath("~/" + folder);
        Directory.CreateDirectory(dir);
        upload.SaveAs(Path.Combine(dir, name));
        return GetAppPath() + folder + name;
    }
}
