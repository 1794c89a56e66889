using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

public static class AppHelper
{
    /// <summary>
    /// The form module's virtual root, the folder Appform under the site's root, ending with '/': the callers' paths
    /// start there (appform/Auditing.aspx, Appform/Leave_Detail.aspx, temp/).
    /// </summary>
    public static string GetAppPath()
    {
        string path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
        return (path.EndsWith("/") ? path : path + "/") + "Appform/";
    }

    /// <summary>
    /// Saves an upload under upload/yyyyMM/ of the module with a new name; its url.
    /// </summary>
    public static string SaveFile(FileUpload upload)
    {
        string folder = "upload/" + DateTime.Now.ToString("yyyyMM") + "/";
        string name = DateTime.Now.ToString("ddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 6)
            + Path.GetExtension(upload.FileName).ToLower();
        string dir = HttpContext.Current.Server.MapPath(GetAppPath() + folder);
        Directory.CreateDirectory(dir);
        upload.SaveAs(Path.Combine(dir, name));
        return GetAppPath() + folder + name;
    }
}
