using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
namespace Appform.Appform
{
    public partial class Query : System.Web.UI.Page
    {
        public string _name="";
        public bool isen = false;
        public int uid=0;
        protected void Page_Load(object sender, EventArgs e)
        {
            isen = LngHelper.IsEn;
            uid = UserHelper.GetUserId;
            var myleave = Session["myleave"] as DataSet;
            lbl_year3.Text = lbl_year.Text = System.DateTime.Today.Year.ToString();
       lbl_year4.Text=lbl_year2.Text = (System.DateTime.Today.Year - 1).ToString();
       lbl_year_5.Text=lbl_year_3.Text = (System.DateTime.Now.Year + 1).ToString();
            if (myleave == null)
            {
                var ds = DBHelper.Instance.ExeDataSet("select staffcode,username,displayname  from users_users where uid='" + uid + "'");
                txt_username.Text=ds.Tables[0].Rows[0]["username"].ToString();
                txt_staffcode.Text=ds.Tables[0].Rows[0]["staffcode"].ToString();
                string staffcode = txt_staffcode.Text.Replace("'", "''");
                string username = txt_username.Text.Replace("'", "''");
                string cmdTxt = String.Empty;
                cmdTxt = "  select (annualhours/480.0) from leave_data where    year=" + lbl_year.Text + " and staffcode='" + staffcode + "' and username='" + username + "' ; ";
                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='"+staffcode+"' and (app_annulleave=1)  and DateName(year,FromDate)=" + lbl_year.Text + " ;";
                cmdTxt += "  select (annualhours/480.0) from leave_data where    year=" + lbl_year2.Text + " and staffcode='" + staffcode + "' and username='" + username + "' ; ";
                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='"+staffcode+"' and (app_annulleave=1)  and DateName(year,FromDate)=" + lbl_year2.Text + " ;";
                cmdTxt += "  select (annualhours/480.0) from leave_data where    year=" + lbl_year_3.Text + " and staffcode='" + staffcode + "' and username='" + username + "' ; ";
                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and (app_annulleave=1)  and DateName(year,FromDate)=" + lbl_year_3.Text + " ;";

                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year3.Text + " ;";
                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_overtimelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year3.Text + " ;";
                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year4.Text + " ;";
                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_overtimelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year4.Text + " ;";
                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_leavelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year_5.Text + " ;";
                cmdTxt += "  select (sum(totalhour)/480.0) as during  from v_overtimelists where staffcode='" + staffcode + "' and  DateName(year,FromDate)=" + lbl_year_5.Text + " ;";
                myleave = DBHelper.Instance.ExeDataSet(cmdTxt);
                Session["myleave"] = myleave;
            }
            GetAnnualLeave(myleave.Tables[0], myleave.Tables[1]);
   
            GetAnnualLeave2(myleave.Tables[2], myleave.Tables[3]);
     
            GetAnnualLeave3(myleave.Tables[4], myleave.Tables[5]);
           
          
            GetTotal(myleave.Tables[6], myleave.Tables[7]);
            GetTotal2(myleave.Tables[8], myleave.Tables[9]);
     
            GetTotal3(myleave.Tables[10] , myleave.Tables[11]);
        }
        public void GetAnnualLeave(DataTable dt1, DataTable dt2)
        {
            float total = 0;
            float used = 0;

            var str = "";
            if (dt1.Rows.Count > 0)
            {
                str = dt1.Rows[0][0].ToString();
                if (str!="")
                {
                    total = float.Parse(str);
                }
            }
            if (dt2.Rows.Count > 0)
            {
                str = dt2.Rows[0][0].ToString();
                if (str!="")
                {
                    used = float.Parse(str);
                }
            }

            lbl_total.Text = AppformHelper.FormatFloat(total);
            lbl_used.Text = AppformHelper.FormatFloat(used);
            lbl_remain.Text = AppformHelper.FormatFloat(total - used);


        }
        public void GetAnnualLeave2(DataTable dt3, DataTable dt4)
        {
            float total = 0;
            float used = 0;

            var str = "";
            if (dt3.Rows.Count > 0)
            {
                str = dt3.Rows[0][0].ToString();
                if (str != "")
                {
                    total = float.Parse(str);
                }
            }
            if (dt4.Rows.Count > 0)
            {
                str = dt4.Rows[0][0].ToString();
                if (str!="")
                {
                    used = float.Parse(str);
                }
            }

            lbl_total2.Text = AppformHelper.FormatFloat(total);
            lbl_used2.Text = AppformHelper.FormatFloat(used);
            lbl_remain2.Text = AppformHelper.FormatFloat(total - used);


        }
          public void GetAnnualLeave3(DataTable dt3, DataTable dt4)
        {
            float total = 0;
            float used = 0;

            var str = "";
            if (dt3.Rows.Count > 0)
            {
                str = dt3.Rows[0][0].ToString();
                if (str != "")
                {
                    total = float.Parse(str);
                }
            }
            if (dt4.Rows.Count > 0)
            {
                str = dt4.Rows[0][0].ToString();
                if (str!="")
                {
                    used = float.Parse(str);
                }
            }

            lbl_total_3.Text = AppformHelper.FormatFloat(total);
            lbl_used_3.Text = AppformHelper.FormatFloat(used);
            lbl_remain_3.Text = AppformHelper.FormatFloat(total - used);


        }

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
                lbl_overtime3.Text=float.Parse(dt6.Rows[0][0].ToString()).ToString("0.00");
            }
            catch
            {
                lbl_overtime3.Text ="0";
            }
            
         

        }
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
