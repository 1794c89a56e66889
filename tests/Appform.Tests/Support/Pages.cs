using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Appform.Tests
{
    /// <summary>
    /// Pages run in the site's domain from behind the master's licence check: the page's class with the controls
    /// its markup declares (or the page compiled from its markup), a request, a session and a signed-in user, and the
    /// page's own handlers.
    /// </summary>
    public static class Pages
    {
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// A request for the url (with its query) made by uid, 0 for a visitor not signed in; a body (multipart when it
        /// holds files) makes it a POST.
        /// </summary>
        public static HttpContext Request(string url, int uid, Upload body = null)
        {
            string[] parts = url.Split(new char[] { '?' }, 2);
            HttpContext context = new HttpContext(new Worker(parts[0], parts.Length > 1 ? parts[1] : "", body));
            IIdentity identity = uid > 0
                ? (IIdentity)new FormsIdentity(new FormsAuthenticationTicket(uid.ToString(), true, 60))
                : new GenericIdentity("");
            context.User = new GenericPrincipal(identity, new string[0]);
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }

        /// <summary>
        /// Gives the page the context's request, response and cache, posted back or not, and makes it the context's handler.
        /// </summary>
        public static void Attach(Page page, HttpContext context, bool postBack)
        {
            typeof(Page).GetField("_context", Fields).SetValue(page, context);
            typeof(Page).GetField("_request", Fields).SetValue(page, context.Request);
            typeof(Page).GetField("_response", Fields).SetValue(page, context.Response);
            typeof(Page).GetField("isPostBack", Fields).SetValue(page, postBack);
            typeof(Page).GetField("_cache", Fields).SetValue(page, HttpRuntime.Cache);
            context.Handler = page;
        }

        public static T Open<T>(string url, int uid) where T : Page, new()
        {
            return Open<T>(url, uid, false);
        }

        /// <summary>
        /// The page for the url, made by uid; postBack as when its form comes back.
        /// </summary>
        public static T Open<T>(string url, int uid, bool postBack) where T : Page, new()
        {
            HttpContext context = Request(url, uid);
            T page = new T();
            Attach(page, context, postBack);
            HtmlForm form = new HtmlForm();
            form.ID = "form1";
            page.Controls.Add(form);
            for (Type type = typeof(T); type != typeof(Page) && type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Control).IsAssignableFrom(field.FieldType) && field.GetValue(page) == null
                        && !field.FieldType.IsAbstract && field.FieldType.GetConstructor(Type.EmptyTypes) != null
                        && !typeof(HtmlForm).IsAssignableFrom(field.FieldType))
                    {
                        Control control = (Control)Activator.CreateInstance(field.FieldType);
                        control.ID = field.Name;
                        form.Controls.Add(control);
                        field.SetValue(page, control);
                    }
                }
            }
            return page;
        }

        /// <summary>
        /// The page compiled from its markup, made by uid, with the controls of its main content built into a form (the
        /// master is not applied); a body (multipart when it holds files) makes the request a POST of that form.
        /// </summary>
        public static T Markup<T>(string url, int uid, bool postBack, Upload body = null) where T : Page
        {
            HttpContext context = Request(url, uid, body);
            // The .ashx beside the Appform master are compiled with it; their parser asks the application.
            context.ApplicationInstance = new HttpApplication();
            Directory.CreateDirectory(HttpRuntime.CodegenDir);
            Page page = (Page)BuildManager.CreateInstanceFromVirtualPath("~" + url.Split('?')[0], typeof(Page));
            Attach(page, context, postBack);
            page.GetType().GetMethod("FrameworkInitialize", Fields).Invoke(page, null);
            Hashtable templates = (Hashtable)typeof(Page).GetField("contentTemplates", Fields).GetValue(page);
            if (templates != null)
            {
                HtmlForm form = new HtmlForm();
                form.ID = "form1";
                page.Controls.Add(form);
                ((ITemplate)templates["ContentPlaceHolder1"]).InstantiateIn(form);
            }
            // What the ScriptManager's Init does, so that its messages are registered.
            foreach (Control c in page.Controls.Count > 0 ? page.Controls[page.Controls.Count - 1].Controls : page.Controls)
            {
                if (c is ScriptManager)
                {
                    typeof(ScriptManager).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { page, c });
                }
            }
            return (T)page;
        }

        /// <summary>
        /// A field of the page (or of another object) by name: a control of its markup, or a value its code keeps.
        /// </summary>
        public static T Field<T>(object page, string name)
        {
            return (T)page.GetType().GetField(name, Fields).GetValue(page);
        }

        /// <summary>
        /// Calls one of the page's handlers or methods by name.
        /// </summary>
        public static object Call(object page, string method, params object[] args)
        {
            MethodInfo m = page.GetType().GetMethod(method, Fields);
            if (m.GetParameters().Length == 2 && args.Length == 0)
            {
                args = new object[] { page, EventArgs.Empty };
            }
            try
            {
                return m.Invoke(page, args);
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException is ThreadAbortException)
                {
                    Thread.ResetAbort();
                    return null;
                }
                throw e.InnerException;
            }
        }

        /// <summary>
        /// The texts the page will show in alert boxes.
        /// </summary>
        public static List<string> Messages(Page page)
        {
            StringWriter text = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(text);
            foreach (string name in new string[] { "WriteClientScriptBlocks", "WriteStartupScriptBlocks" })
            {
                typeof(ClientScriptManager).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page.ClientScript, new object[] { writer });
            }
            List<string> result = new List<string>();
            foreach (Match m in Regex.Matches(text.ToString(), @"alert\(['""](.*?)['""]\)"))
            {
                result.Add(Regex.Unescape(m.Groups[1].Value));
            }
            return result;
        }

        /// <summary>
        /// Where the page sent the browser: a redirect, or the location a message goes on to.
        /// </summary>
        public static string Location(Page page)
        {
            if (!string.IsNullOrEmpty(page.Response.RedirectLocation))
            {
                return page.Response.RedirectLocation;
            }
            Match m = Regex.Match(Scripts(page), @"location\.href='(.*?)'");
            return m.Success ? Regex.Unescape(m.Groups[1].Value) : null;
        }

        /// <summary>
        /// The startup scripts the page will send.
        /// </summary>
        public static string Scripts(Page page)
        {
            StringWriter text = new StringWriter();
            typeof(ClientScriptManager).GetMethod("WriteStartupScriptBlocks", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(page.ClientScript, new object[] { new HtmlTextWriter(text) });
            return text.ToString();
        }
    }

    /// <summary>
    /// A template of a ListView or GridView that builds its controls into the container.
    /// </summary>
    public class Template : ITemplate
    {
        private readonly Action<Control> build;

        public Template(Action<Control> build)
        {
            this.build = build;
        }

        public void InstantiateIn(Control container)
        {
            build(container);
        }
    }
}
