/*
 * An admin page with no server-side behaviour; its Page_Load is empty.
 */
namespace Dotnet.Admin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Web.UI;

    public class About_Intro : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
