/*
 * Deletes files in the application's temp folder that are more than a day old, clears temp leave
 * and overtime rows older than two days, and removes log entries older than the configured number
 * of years.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

namespace Appform.Admin.ajax
{
    public class DelCache : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string[] files = Directory.GetFiles(Server.MapPath(AppHelper.GetAppPath() + "temp/"));
            foreach (string file in files)
            {
                DateTime dt = File.GetCreationTime(file);
                // Only files created more than a day ago are removed; a file that fails to delete
                // is skipped.
                if (dt < DateTime.Now.AddDays(-1))
                    try
                    {
                        File.Delete(file);
                    }
                    catch { }
            }

            // In SQL Server, getdate()-2 subtracts two days.
            DBHelper.Instance.ExeNonquery("delete from  appform_temp_leave where cdate< getdate()-2; delete from appform_temp_overtime  where cdate< getdate()-2;");

            // The default is 2 years when the setting is absent, and zero or negative values
            // become 1.
            int tempYear = 2;
            //清理appform_log 记录
            if (System.Web.Configuration.WebConfigurationManager.AppSettings["delete_log_year"] != null)
            {
                tempYear = int.Parse(System.Web.Configuration.WebConfigurationManager.AppSettings["delete_log_year"].ToString());
            }
            if (tempYear <= 0)
            {
                tempYear = 1;
            }

            // A year is taken as 365 days, so 2 deletes rows with createdate before GETDATE()-730.
            string dele = "delete from appform_log where  createdate< (GETDATE()-" + (tempYear*365).ToString() + ")";
            DBHelper.Instance.ExeNonquery(dele);
        }
    }
}
