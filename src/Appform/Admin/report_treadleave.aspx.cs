/*
 * Charts daily counts of leave records over a date range as a single series. Bind reads the date
 * boxes, runs the grouped query through a data reader, binds Series1 and then sets line or column
 * from the radio list. The first load, the button and the radio change all call Bind.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Appform.Admin
{
    public partial class Report_TreadLeave : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The default window runs from 30 days back to 2 days ahead, so today's records
                // pass the date-only end filter.
                txt_start.Text = DateTime.Today.AddDays(-30).ToShortDateString();
                txt_end.Text = DateTime.Today.AddDays(2).ToShortDateString();

                Bind();
            }
        }
        public void Bind()
        {
            string sql = @" select   
convert(varchar(10),createdate,120) as createdate,
count(convert(varchar(10),createdate,120))  as count 
from  v_leavelists 
where  1=1 ";
            if (txt_start.Text != "")
            {
                sql += " and createdate>='" + txt_start.Text.Replace("'", "''") + "' ";
            }
            if (txt_end.Text != "")
            {
                sql += " and  createdate<='" + txt_end.Text.Replace("'", "''") + "' ";
            }
            // Grouping on the date-only string yields one row per day with its count.
            sql += "  group by  convert(varchar(10),createdate,120)   ";


            SqlDataReader dr = DBHelper.Instance.ExeDataReader(sql);
            // Binding reads the reader through. The chart type is set afterwards, and the reader
            // is closed last.
            Chart1.Series["Series1"].Points.DataBindXY(dr, "createdate", dr, "count");
            // SelectedItem is used without a null check, so the radio list needs a selected item,
            // such as a markup default, before Bind runs.
            switch (rbl_charttype.SelectedItem.Value)
            {
                case "line":
                    Chart1.Series["Series1"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Line;
                    break;
                case "column":
                    Chart1.Series["Series1"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Column;
                    break;
            }
            dr.Close();

        }
        protected void Button2_Click(object sender, EventArgs e)
        {
            Bind();
        }

        protected void rbl_charttype_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();
        }
    }
}
