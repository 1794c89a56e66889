using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Appform.Appform
{
    public partial class Leave_Print : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {

                var dt = DBHelper.Instance.ExeDataSet(" select * from appform_leavelists where id=" + int.Parse(Request.QueryString["id"])).Tables[0];
                DataRow row = dt.Rows[0];
                if (row["auditstatus"].ToString() != "1")
                {
                    Helper.Result(this, "审批正在进行中或者没有通过，请勿打印");
                }
                lbl_name1.Text = lbl_name2.Text = lbl_name3.Text = row["displayname"].ToString();
                lbl_day1.Text = lbl_day2.Text = lbl_day3.Text = (float.Parse(row["totalhour"].ToString()) / 480d).ToString("0.###") + "天";
                lbl_reason1.Text = lbl_reason2.Text = lbl_reason3.Text = row["reason"].ToString();
                lbl_from1.Text = lbl_from2.Text = lbl_from3.Text = DateTime.Parse(row["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
                lbl_to1.Text = lbl_to2.Text = lbl_to3.Text = DateTime.Parse(row["todate"].ToString()).ToString("yyyy-MM-dd HH:mm");

                lbl_print1.Text = lbl_print2.Text = lbl_print3.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                ltl_id1.Text = ltl_id2.Text = ltl_id3.Text = Request.QueryString["id"];

            }
        }
    }
}
