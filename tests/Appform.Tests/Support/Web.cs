using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;

namespace Appform.Tests
{
    /// <summary>
    /// The site in this process: an ASP.NET application domain over src/, as the host makes one, where a test's
    /// code runs against the program's own classes, web.config and database.
    /// </summary>
    public static class Web
    {
        private static WebDomain domain;

        public static string Root
        {
            get
            {
                string dir = Path.GetDirectoryName(typeof(Web).Assembly.Location);
                while (!File.Exists(Path.Combine(dir, "Appform.csproj")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        private static WebDomain Domain
        {
            get
            {
                if (domain == null)
                {
                    string src = Path.Combine(Root, "src") + "/";
                    // No file watching in this domain: when a settings page (through the started site) saves
                    // web.config, ASP.NET would unload the domain, and each new one takes inotify instances.
                    Environment.SetEnvironmentVariable("MONO_MANAGED_WATCHER", "disabled");
                    AppDomainSetup setup = new AppDomainSetup();
                    setup.ApplicationBase = src;
                    setup.PrivateBinPath = "bin";
                    setup.PrivateBinPathProbe = "*";
                    setup.ConfigurationFile = src + "web.config";
                    setup.ApplicationName = "site";
                    setup.DynamicBase = Path.Combine(Root, ".run", "aspnet-tests");
                    AppDomain d = AppDomain.CreateDomain("site", null, setup);
                    d.SetData(".appDomain", "*");
                    d.SetData(".appPath", src);
                    d.SetData(".appVPath", "/");
                    d.SetData(".appId", "tests");
                    d.SetData(".domainId", "tests");
                    d.SetData(".hostingVirtualPath", "/");
                    d.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
                    d.SetData(".:!MonoAspNetHostedApp!:.", "yes");
                    MethodInfo hosting = typeof(ApplicationHost).GetMethod("SetHostingEnvironment", BindingFlags.NonPublic | BindingFlags.Static);
                    d.DoCallBack((CrossAppDomainDelegate)Delegate.CreateDelegate(typeof(CrossAppDomainDelegate), hosting));
                    domain = (WebDomain)d.CreateInstanceFromAndUnwrap(typeof(WebDomain).Assembly.Location, typeof(WebDomain).FullName);
                }
                return domain;
            }
        }

        /// <summary>
        /// Runs the code in the site's domain. It may capture nothing (it crosses the domain by serialization).
        /// </summary>
        public static void Run(Action action)
        {
            Domain.Run(action);
        }

        /// <summary>
        /// In the site's domain: runs the action and puts the files back as they were, web.config's settings too.
        /// </summary>
        public static void Keep(Action action, params string[] files)
        {
            // A change of web.config would unload the site's domain while the test runs in it.
            typeof(HttpRuntime).Assembly.GetType("System.Web.HttpApplicationFactory")
                .GetMethod("DisableWatchers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();
            foreach (string f in files)
            {
                kept[f] = File.ReadAllBytes(HttpRuntime.AppDomainAppPath + f.Substring(2));
            }
            try
            {
                action();
            }
            finally
            {
                foreach (string f in files)
                {
                    File.WriteAllBytes(HttpRuntime.AppDomainAppPath + f.Substring(2), kept[f]);
                }
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                if (Array.IndexOf(files, "~/web.config") >= 0)
                {
                    Settle();
                }
            }
        }

        /// <summary>
        /// Waits while the started site restarts after web.config changed: a request sent meanwhile would wait a minute.
        /// </summary>
        public static void Settle()
        {
            System.Threading.Thread.Sleep(4000);
        }

        /// <summary>
        /// The messages the mail stand-in wrote into .run/mail/, a file each.
        /// </summary>
        public static string[] Mails()
        {
            string dir = Path.Combine(Root, ".run", "mail");
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.txt") : new string[0];
        }

        /// <summary>
        /// Sets a web.config appSetting in the site's domain only, as the site would read it after an edit; for the
        /// request made last (Mono keeps the settings by the request's path).
        /// </summary>
        public static void Setting(string key, string value)
        {
            NameValueCollection settings = WebConfigurationManager.AppSettings;
            PropertyInfo readOnly = typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic);
            readOnly.SetValue(settings, false);
            settings[key] = value;
            readOnly.SetValue(settings, true);
        }
    }

    public class WebDomain : MarshalByRefObject
    {
        public WebDomain()
        {
            string dir = Path.GetDirectoryName(GetType().Assembly.Location);
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest("deny.aspx", "", new StringWriter()));
        }

        public void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
