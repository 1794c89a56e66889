// Stand-in for a part of the program's host (IIS on Windows): paths resolve without regard to case, a folder's
// default.aspx answers for the folder, and app_data, bin and App_* are not served. Mono looks files up by exact case.
using System;
using System.IO;
using System.Web;

namespace Stubs
{
    public class CaseInsensitivePaths : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.BeginRequest += BeginRequest;
        }

        public void Dispose()
        {
        }

        private static void BeginRequest(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            string appPath = HttpRuntime.AppDomainAppPath;
            string path = context.Request.AppRelativeCurrentExecutionFilePath.Substring(1);
            string[] parts = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Any first segment starting with App_ is refused here, while IIS hides only a fixed
            // list of such folders and still serves App_Themes.
            if (parts.Length > 0 && (parts[0].Equals("app_data", StringComparison.OrdinalIgnoreCase)
                || parts[0].Equals("bin", StringComparison.OrdinalIgnoreCase)
                || parts[0].StartsWith("App_", StringComparison.OrdinalIgnoreCase)))
            {
                throw new HttpException(404, "Not found");
            }
            string found = appPath;
            foreach (string part in parts)
            {
                string next = Path.Combine(found, part);
                if (!File.Exists(next) && !Directory.Exists(next))
                {
                    next = Match(found, part);
                    if (next == null)
                    {
                        return;
                    }
                }
                found = next;
            }
            string virtualPath = "~/" + found.Substring(appPath.Length).TrimStart('/').Replace('\\', '/');
            if (Directory.Exists(found))
            {
                if (!context.Request.Path.EndsWith("/"))
                {
                    context.Response.Redirect(context.Request.Path + "/" + context.Request.Url.Query);
                    return;
                }
                // Only default.aspx is looked for, while IIS tries its whole default-document list
                // in order.
                string page = Match(found, "default.aspx");
                if (page == null)
                {
                    return;
                }
                virtualPath = virtualPath.TrimEnd('/') + "/" + Path.GetFileName(page);
            }
            if (virtualPath.TrimEnd('/') != ("~/" + path.TrimStart('/')).TrimEnd('/'))
            {
                context.RewritePath(virtualPath, context.Request.PathInfo, context.Request.QueryString.ToString());
            }
        }

        private static string Match(string dir, string name)
        {
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string entry in Directory.GetFileSystemEntries(dir))
            {
                if (string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
