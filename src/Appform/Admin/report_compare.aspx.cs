/*
 * Draws a chart comparing daily counts of leave and overtime records over a date range. Bind first
 * sets both series' chart type from the radio list. It then sends one batch of two grouped
 * selects, so the returned DataSet holds leave counts in table 0 and overtime counts in table 1,
 * bound to Series1 and Series2. The first load fills a default range and binds, and changing the
 * radio list rebinds with the current dates.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Appform.Admin
{
    public partial class Report_Compare : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The default window runs from 30 days back to 2 days ahead. Because the end date
                // has no time part, records created today still pass the createdate<= end filter.
                txt_start.Text = DateTime.Today.AddDays(-30).ToShortDateString();
                txt_end.Text = DateTime.Today.AddDays(2).ToShortDateString();

                Bind();
            }
        }
        public void Bind()
        {
            // With no item selected, both series keep whatever chart type they already had.
            if (RadioButtonList1.SelectedItem != null)
            {
                string type=RadioButtonList1.SelectedItem.Value;
                // Values other than these three leave both chart types unchanged.
                switch (type)
                {
                    case "Spline":
                        Chart1.Series["Series1"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Spline;
                        Chart1.Series["Series2"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Spline;
                        break;
                    case "Column":
                        Chart1.Series["Series1"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Column;
                        Chart1.Series["Series2"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Column;
                        break;
                    case "StackedColumn":
                        Chart1.Series["Series1"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.StackedColumn;
                        Chart1.Series["Series2"].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.StackedColumn;
                        break;
                }
            }

            // Convert style 120 gives yyyy-mm-dd hh:mi:ss, and varchar(10) keeps only the date
            // part. Grouping by it counts rows per calendar day, so three leave rows on one day
            // give one point with count 3.
            string sql = " \r\n\r\nselect   \r\n convert(varchar(10),createdate,120) as createdate,\r\n count(convert(varchar(10),createdate,120))  as count \r\n from  v_leavelists  where 1=1 ";
            if (txt_start.Text != "")
            {
                sql += " and createdate>='" + txt_start.Text.Replace("'", "''") + "' ";
            }
            if (txt_end.Text != "")
            {
                sql += " and  createdate<='" + txt_end.Text.Replace("'", "''") + "' ";
            }
            sql+="\r\n\r\ngroup by  convert(varchar(10),createdate,120)\r\n\r\n";

            // This is the second statement in the same batch. It repeats the same date filters
            // against v_overtimelist, so both series cover one range.
            sql += "\r\nselect   \r\n convert(varchar(10),createdate,120) as createdate,\r\n count(convert(varchar(10),createdate,120))  as count \r\n from  v_overtimelist  where 1=1  ";
            if (txt_start.Text != "")
            {
                sql += " and createdate>='" + txt_start.Text.Replace("'", "''") + "' ";
            }
            if (txt_end.Text != "")
            {
                sql += " and  createdate<='" + txt_end.Text.Replace("'", "''") + "' ";
            }
            sql += "\r\ngroup by  convert(varchar(10),createdate,120) ";

            // The batch returns two result sets, which land in Tables[0] and Tables[1] in
            // statement order.
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            // Days with no records produce no row. Each series therefore has points only for days
            // that had entries, and the two series may have different x values.
            Chart1.Series["Series1"].Points.DataBindXY(ds.Tables[0].DefaultView, "createdate", ds.Tables[0].DefaultView, "count");
            Chart1.Series["Series2"].Points.DataBindXY(ds.Tables[1].DefaultView, "createdate", ds.Tables[1].DefaultView, "count");
           

        }

        /// <summary>
        /// Bind reads the text boxes again, so dates typed since the last bind also take effect on
        /// a radio change.
        /// </summary>
        protected void RadioButtonList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();
        }
    }
}
