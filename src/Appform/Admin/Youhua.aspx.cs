/*
 * Shows row counts for the log, leave and overtime tables and edits the delete_log_year setting.
 * Three buttons purge rows older than a given number of months, each with a minimum age. The leave
 * and overtime purges keep certain in-progress rows, and every outcome is reported through
 * Helper.Result.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Appform.Admin
{
    public class Youhua : System.Web.UI.Page
    {
        protected TextBox txt_year;
        protected Button btn_save;
        protected Label lbl_logs;
        protected TextBox txt_month;
        protected Button btn_clearlog;
        protected Label lbl_leave;
        protected TextBox txt_month1;
        protected Button Button1;
        protected Label lbl_ot;
        protected TextBox txt_month2;
        protected Button Button2;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Three SELECTs sent in one batch come back as three result tables, read in order
                // by index.
                DataSet ds1 = DBHelper.Instance.ExeDataSet(" select COUNT(*) from appform_log" + "\r\n" +
"select COUNT(*) from appform_leavelists" + "\r\n" +
"select COUNT(*) from appform_overtimelists");

                lbl_logs.Text = ds1.Tables[0].Rows[0][0].ToString();
                lbl_leave.Text = ds1.Tables[1].Rows[0][0].ToString();
                lbl_ot.Text = ds1.Tables[2].Rows[0][0].ToString();

                // A missing setting shows a message instead of failing the page load.
                try
                {
                    txt_year.Text = Helper.GetWebconfig("delete_log_year");
                }
                catch
                {
                    Helper.Result(this, "缺少 delete_log_year 配置");
                }
            }
        }

        protected void btn_save_Click(object sender, EventArgs e)
        {
            // The text is stored unchecked; DelCache later reads it with int.Parse.
            Helper.UpdateWebconfig("delete_log_year", txt_year.Text);

            Helper.Result(this, "操作成功");
        }
        protected void btn_clearlog_Click(object sender, EventArgs e)
        {
            // The value must be greater than 6; for example, 7 deletes log entries created on or
            // before now minus 7 months.
            int month = int.Parse(txt_month.Text);
            if (month <=6)
            {
                Helper.Result(this, "月份必须大于6");
                return;
            }

            string dele;
            // The cutoff DateTime is turned into the SQL literal using the server's current
            // culture format.
            dele = "delete from appform_log where createdate<='" + DateTime.Now.AddMonths(0-month) + "'; ";

            DBHelper.Instance.ExeNonquery(dele);
            // Both temp tables are emptied every time, whatever the month value.
            DBHelper.Instance.ExeNonquery(" truncate table appform_temp_leave; truncate table appform_temp_overtime ");

            Helper.Result(this, "操作成功");
        }

        protected void btn_clearleave_Click(object sender, EventArgs e)
        {
            int month = int.Parse(txt_month1.Text);
            // Leave purges need more than 12 months.
            if (month <= 12)
            {
                Helper.Result(this, "月份必须大于12");
                return;
            }

            string dele;
            // Rows with process 1, 3 or 5, auditstatus 0 or 1 and app_workingoffleave=1 are kept;
            // every other row older than the cutoff is deleted.
            dele = "delete from appform_leavelists where createdate<='" + DateTime.Now.AddMonths(0 - month) +
                "' and    (not( process in (1,3,5)   and  (auditstatus=1 or  auditstatus=0) and  app_workingoffleave=1 ))   ; ";

            DBHelper.Instance.ExeNonquery(dele);

            Helper.Result(this, "操作成功");
        }

        protected void btn_clearovertime_Click(object sender, EventArgs e)
        {
            int month = int.Parse(txt_month2.Text);
            if (month <= 12)
            {
                Helper.Result(this, "月份必须大于12");
                return;
            }

            string dele;
            // Overtime rows with paytype 调休 or Working days off, process 1, 3 or 5 and auditstatus
            // 0 or 1 are kept; the rest older than the cutoff go.
            dele = "delete from appform_overtimelists where createdate<='" + DateTime.Now.AddMonths(0-month) +
                "'  and  (not ( (paytype='调休'  or paytype='Working days off') and process in (1,3,5) and (auditstatus=1  or  auditstatus=0) )); ";

            DBHelper.Instance.ExeNonquery(dele);

            Helper.Result(this, "操作成功");
        }
    }
}
