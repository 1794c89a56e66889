/*
 * Prepares text for a quoted SQL literal by doubling each single quote; null gives an empty
 * string.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

namespace Appform.Appform
{
    public partial class leave_newbatch : System.Web.UI.Page
    {
        private static string Quote(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
