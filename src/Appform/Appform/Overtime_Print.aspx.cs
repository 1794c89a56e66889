/*
 * Shows an approved overtime request as a printable page. It reads one appform_overtimelists row
 * by the numeric query-string id and writes its fields, the overtime type and the pay type into
 * three identical label sets, together with the id and the current time.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Appform.Appform
{
    public partial class Overtime_Print : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                DataTable dt = DBHelper.Instance.ExeDataSet(" select * from appform_overtimelists where id=" + int.Parse(Request.QueryString["id"]) ).Tables[0];


                DataRow dr = dt.Rows[0];

                // Only auditstatus "1" lets the page fill in; any other value shows the message
                // and returns with the labels empty.
                if (dr["auditstatus"].ToString() != "1")
                {
                    Helper.Result(this, "审批正在进行中或者没有通过，请勿打印");
                    return;
                }

                    // Each chained assignment runs right to left, so all three copies receive the
                    // same string.
                    lbl_name3.Text = lbl_name2.Text = lbl_name1.Text = dr["displayname"].ToString();
                    // totalhour over 480, at most three decimals: 720 → "1.5天", 480 → "1天".
                    lbl_day3.Text = lbl_day2.Text = lbl_day1.Text = (float.Parse(dr["totalhour"].ToString()) / 480d).ToString("0.###") + "天";
                    lbl_reason3.Text = lbl_reason2.Text = lbl_reason1.Text = dr["reason"].ToString();
                    lbl_from3.Text = lbl_from2.Text = lbl_from1.Text = DateTime.Parse(dr["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                    lbl_to3.Text = lbl_to2.Text = lbl_to1.Text = DateTime.Parse(dr["todate"].ToString()).ToString("yyyy-MM-dd HH:mm");

                    lbl_print3.Text = lbl_print2.Text = lbl_print1.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm");


                    ltl_id3.Text = ltl_id2.Text = ltl_id1.Text  = Request.QueryString["id"];

                    // overtimetype and paytype are shown as stored, with no lookup or formatting.
                    lbl_overtimetype3.Text = lbl_overtimetype2.Text = lbl_overtimetype1.Text = dr["overtimetype"].ToString();
                    lbl_paytype3.Text = lbl_paytype2.Text = lbl_paytype1.Text = dr["paytype"].ToString();

            }
        }
    }
}
