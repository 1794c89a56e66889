/*
 * Shows the signed-in user's annual leave entitlement, used annual leave and balance for the
 * current, previous and next year. It also shows total leave and overtime days for the same three
 * years. Page_Load sets the year labels. If the session holds no cached result, it reads the
 * user's staffcode and username, runs one batch of twelve queries and caches the DataSet in
 * Session["myleave"]. Each pair of result tables then goes to one of six display methods by index,
 * so the order of queries in the batch and the table indexes must stay in step.
 */
using DNHelper;
using DNHelper.Utilities.DNFramework;
using DNHelper.Utilities.DePager;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Appform.Appform
{
    public partial class Query : System.Web.UI.Page
    {
      
        public bool isen = false;
        public int uid = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            uid = UserHelper.GetUserId;

            // The batch runs only while the session holds no DataSet under this key; after that
            // the cached figures are shown on every load.
            DataSet ds = Session["myleave"] as DataSet;

            // Each year sits in two labels: lbl_year and lbl_year3 hold the current year,
            // lbl_year2 and lbl_year4 the previous one, lbl_year_3 and lbl_year_5 the next. The
            // queries read the years back from these labels.
            lbl_year3.Text = lbl_year.Text = System.DateTime.Today.Year.ToString();
            lbl_year4.Text = lbl_year2.Text = (System.DateTime.Today.Year - 1).ToString();
            lbl_year_5.Text = lbl_year_3.Text = (System.DateTime.Now.Year + 1).ToString();

          



            if (ds == null)
            {
                // Needs a users_users row for the current uid. The staffcode and username read
                // here fill the two text boxes and key every query below.
                DataSet ds_user = DBHelper.Instance.ExeDataSet("select staffcode,username,displayname  from users_users where uid='" + uid.ToString() + "'");
                txt_username.Text = ds_user.Tables[0].Rows[0]["username"].ToString();
                txt_staffcode.Text = ds_user.Tables[0].Rows[0]["staffcode"].ToString();

                string staffcode = txt_staffcode.Text.Replace("'", "''");
                string username = txt_username.Text.Replace("'", "''");

                // Queries come in pairs: the entitlement from leave_data and the summed forms
                // flagged app_annulleave=1 that start in that year, both divided by 480.0 into
                // days. Tables 0 to 5 hold these pairs for the current, previous and next year.
                string sql = "  select (annualhours/480.0) from leave_data where    year=" + lbl_year.Text + " and staffcode='" + staffcode + "' and username='" + username + "' ; ";
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and (app_annulleave=1)  and DateName(year,FromDate)=" + lbl_year.Text + " ;";

                sql = sql + "  select (annualhours/480.0) from leave_data where    year=" + lbl_year2.Text + " and staffcode='" + staffcode + "' and username='" + username + "' ; ";
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and (app_annulleave=1)  and DateName(year,FromDate)=" + lbl_year2.Text + " ;";

                sql = sql + "  select (annualhours/480.0) from leave_data where    year=" + lbl_year_3.Text + " and staffcode='" + staffcode + "' and username='" + username + "' ; ";
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and (app_annulleave=1)  and DateName(year,FromDate)=" + lbl_year_3.Text + " ;";
              
              //--今年的请假统计
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year3.Text + " ;";
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_overtimelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year3.Text + " ;";
              //--去年的请假统计
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year4.Text + " ;";
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_overtimelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year4.Text + " ;";

                //--明年的请假统计
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year_5.Text + " ;";
                sql = sql + "  select (sum(totalhour)/480.0) as during  from v_overtimelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year_5.Text + " ;";


                // Tables 6 to 11 hold total leave and total overtime for the current, previous and
                // next year, counting every form whose FromDate falls in that year.
                ds = DBHelper.Instance.ExeDataSet(sql);

                Session["myleave"] = ds;
                
            }

            // Each call reads one pair of tables, so the argument indexes follow the order in
            // which the batch was built.
            GetAnnualLeave(ds.Tables[0], ds.Tables[1]);
            GetAnnualLeave2(ds.Tables[2], ds.Tables[3]);
            GetAnnualLeave3(ds.Tables[4], ds.Tables[5]);
            GetTotal(ds.Tables[6], ds.Tables[7]);
            GetTotal2(ds.Tables[8], ds.Tables[9]);
            GetTotal3(ds.Tables[10], ds.Tables[11]);

        }




        public string _name = "";


        /// <summary>
        /// A missing row or a NULL, whose ToString gives "", leaves a figure at 0. The balance is
        /// entitlement minus used and can go negative. For example, 10 days allotted and 3.5 used
        /// give 6.5, formatted by AppformHelper.FormatFloat.
        /// </summary>
        public void GetAnnualLeave(DataTable dt1, DataTable dt2)
        {
            float totalyear = 0;
            float used = 0;
            string value = "";

            if (dt1.Rows.Count > 0)
            {
                value = dt1.Rows[0][0].ToString();
                if (value != "")
                {
                    totalyear = float.Parse(value);
                }
            }

            if (dt2.Rows.Count > 0)
            {
                value = dt2.Rows[0][0].ToString();
                if (value != "")
                {
                    used = float.Parse(value);
                }
            }

            lbl_total.Text = AppformHelper.FormatFloat(totalyear);
            lbl_used.Text = AppformHelper.FormatFloat(used);
            lbl_remain.Text = AppformHelper.FormatFloat(totalyear - used);
        }


        /// <summary>
        /// Same calculation as GetAnnualLeave for the previous year's pair, written to the labels
        /// ending in 2.
        /// </summary>
        public void GetAnnualLeave2(DataTable dt3, DataTable dt4)
        {
            float totalyear = 0;
            float used = 0;
            string value = "";

            if (dt3.Rows.Count > 0)
            {
                value = dt3.Rows[0][0].ToString();
                if (value != "")
                {
                    totalyear = float.Parse(value);
                }
            }

            if (dt4.Rows.Count > 0)
            {
                value = dt4.Rows[0][0].ToString();
                if (value != "")
                {
                    used = float.Parse(value);
                }
            }

            lbl_total2.Text = AppformHelper.FormatFloat(totalyear);
            lbl_used2.Text = AppformHelper.FormatFloat(used);
            lbl_remain2.Text = AppformHelper.FormatFloat(totalyear - used);
        }

        /// <summary>
        /// Same calculation again for next year's pair, written to the labels ending in _3.
        /// </summary>
        public void GetAnnualLeave3(DataTable dt3, DataTable dt4)
        {
            float totalyear = 0;
            float used = 0;
            string value = "";

            if (dt3.Rows.Count > 0)
            {
                value = dt3.Rows[0][0].ToString();
                if (value != "")
                {
                    totalyear = float.Parse(value);
                }
            }

            if (dt4.Rows.Count > 0)
            {
                value = dt4.Rows[0][0].ToString();
                if (value != "")
                {
                    used = float.Parse(value);
                }
            }
            lbl_total_3.Text = AppformHelper.FormatFloat(totalyear);
            lbl_used_3.Text = AppformHelper.FormatFloat(used);
            lbl_remain_3.Text = AppformHelper.FormatFloat(totalyear - used);
        }

        /// <summary>
        /// The text of a NULL sum is "", which makes float.Parse throw, and a table without rows
        /// throws as well. Either way the catch shows 0; otherwise the days show with two decimals,
        /// so 1.5 becomes "1.50".
        /// </summary>
        public void GetTotal(DataTable dt5, DataTable dt6)
        {

            try
            {
                lbl_leave3.Text = float.Parse(dt5.Rows[0][0].ToString()).ToString("0.00");
            }
            catch
            {
                lbl_leave3.Text = "0";
            }

            try
            {
                lbl_overtime3.Text = float.Parse(dt6.Rows[0][0].ToString()).ToString("0.00");
            }
            catch
            {
                lbl_overtime3.Text = "0";
            }


        }

        /// <summary>
        /// Previous year's leave and overtime totals, with the same rules as GetTotal.
        /// </summary>
        public void GetTotal2(DataTable dt7, DataTable dt8)
        {

            try
            {
                lbl_leave4.Text = float.Parse(dt7.Rows[0][0].ToString()).ToString("0.00");
            }
            catch
            {
                lbl_leave4.Text = "0";
            }

            try
            {
                lbl_overtime4.Text = float.Parse(dt8.Rows[0][0].ToString()).ToString("0.00");
            }
            catch
            {
                lbl_overtime4.Text = "0";
            }


        }

        /// <summary>
        /// Next year's leave and overtime totals, with the same rules as GetTotal.
        /// </summary>
        public void GetTotal3(DataTable dt7, DataTable dt8)
        {

            try
            {
                lbl_leave_5.Text = float.Parse(dt7.Rows[0][0].ToString()).ToString("0.00");
            }
            catch
            {
                lbl_leave_5.Text = "0";
            }

            try
            {
                lbl_overtime_5.Text = float.Parse(dt8.Rows[0][0].ToString()).ToString("0.00");
            }
            catch
            {
                lbl_overtime_5.Text = "0";
            }


        }




    }
}
