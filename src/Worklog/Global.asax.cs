/*
 * Application and session event hooks. Only Session_Start does any work. The first time a session
 * starts, it sets the islogin flag and, when Helper.IsUseAd is on, logs the user in with their
 * Windows identity name.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using Worklog;

namespace Worklog
{
    public class Global : System.Web.HttpApplication
    {
        
        
        protected void Application_Start(Object sender, EventArgs e)
        {

        }

        protected void Session_Start(Object sender, EventArgs e)
        {
            // The flag makes sure the login runs once per session, not on every request.
            if (Session["islogin"] == null)
            {
                Session["islogin"] = 1;


                 if (Helper.IsUseAd)
                    {
                        UsersHelper.LoginAd(HttpContext.Current.User.Identity.Name);
                    }
            }
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
		
	}

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
          
        }

        protected void Application_Error(Object sender, EventArgs e)
        {
            
        }

        protected void Session_End(Object sender, EventArgs e)
        {

            
        }

        protected void Application_End(Object sender, EventArgs e)
        {
        }
    }
}
