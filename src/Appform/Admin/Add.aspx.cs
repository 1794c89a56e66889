/*
 * Bulk-saves per-user leave allowances that the page posts as one delimited string in hf_data.
 * Each row is split into username, staff code, annual days, sick days and year. The two day counts
 * are scaled by 480 into stored units, and each row adds its own insert-or-update block to one SQL
 * batch, which runs in a single call. On success the form's year is put in Session["selyear"], so
 * the list page opens on that year.
 */
namespace Appform.Admin
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class Annual_Add : AdmBase
    {
        protected TextBox defaultAnnualDay;
        protected TextBox defaultSickDay;
        protected TextBox txtyear;
        protected Button btnSave;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.IsPostBack)
            {
                // The year is defaulted only on the first request, so a postback keeps whatever
                // the user typed.
                this.txtyear.Text = DateTime.Now.Year.ToString();
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            string username = "";
            string staffcode = "";
            int annualHours = 0;
            int sickHours = 0;
            int year = 1900;
            string sql = "";
            // The expected shape is rows separated by '!' and fields by ';', in the order
            // username;staffcode;annualDays;sickDays;year. A missing or empty value makes the
            // handler do nothing at all.
            string data = base.Request["hf_data"];
            if ((data ?? "") != "")
            {
                string[] rows = data.Split(new char[] { '!' });
                for (int i = 0; i < rows.Length; i++)
                {
                    string row = rows[i];
                    if (row != "")
                    {
                        string[] fields = row.Split(new char[] { ';' });
                        // Single quotes are doubled because these values are spliced directly into
                        // the SQL text below.
                        username = fields[0].Replace("'", "''");
                        staffcode = fields[1].Replace("'", "''");


                        try
                        {
                            // For example, "1.5" gives 480 × 1.5 = 720. A missing or unparsable
                            // field, or one that overflows Int32, sets the value to 0 instead of
                            // aborting the batch.
                            annualHours = Convert.ToInt32(480f * float.Parse(fields[2]));
                        }
                        catch
                        {
                            annualHours = 0;
                        }

                        try
                        {
                            sickHours = Convert.ToInt32(480 * float.Parse(fields[3]));
                        }
                        catch
                        {
                            sickHours = 0;
                        }

                        try
                        {
                            // An unparsable or missing year falls back to 1900, and that row is
                            // still saved under that year.
                            year = int.Parse(fields[4]);
                        }
                        catch
                        {
                            year = 1900;
                        }
                        // Rows without a username or staff code are skipped silently.
                        if ((username != "") && (staffcode != ""))
                        {
                            // Each block checks for a row with the same username, staffcode and
                            // year, then inserts or updates it. Posting the same row twice
                            // therefore overwrites the allowance instead of duplicating it.
                            sql = string.Concat(new object[] {
                                sql, "                         \r\n                        if(not exists( select * from leave_data where username='", username, "' and staffcode='", staffcode, "' and year=", year, @"))
                        begin
                          insert into leave_data(username,annualhours,sickhours,year, staffcode)      values('", username, "' , ", annualHours, " , ", sickHours, " , ", year, ", '", staffcode, @"')
                        end
                         else
                       begin
                           update leave_data set annualhours=", annualHours, " , sickhours=", sickHours, "   where username='", username, "' and  staffcode='", staffcode, "' and year=", year, @"
                      end ; 
                       "
                             });
                        }
                    }
                }
                // If no row produced SQL, nothing runs, no message is shown and the page does not
                // redirect.
                if (sql != "")
                {
                    DBHelper.Instance.ExeNonquery(sql);
                    // This stores the year text box value, not the years carried in the rows. The
                    // list page reads this entry once and then clears it.
                    Session["selyear"] = this.txtyear.Text;
                    Helper.Result(this, "操作成功", "List.aspx");
                }
            }
        }
    }
}
