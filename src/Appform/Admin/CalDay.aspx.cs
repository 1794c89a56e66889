/*
 * Lists the adjusted days of one calendar for one year. It reads calid and year from the query
 * string and binds each date and its work/rest outcome to the grid.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appform.Admin
{
    public class CalDay : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected GridView gv_list;

        protected void Page_Load(object sender, EventArgs e)
        {
            string year = Request.QueryString["year"];
            string calid = Request.QueryString["calid"];
            int yearValue;
            int calidValue;
            // TryParse leaves 0 for missing or non-numeric input, so only integers reach the SQL.
            // For example, year=abc becomes YEAR(sdate)=0, which gives an empty grid.
            int.TryParse(year, out yearValue);
            int.TryParse(calid, out calidValue);
            // An isworkday of 1 maps to one label and any other value to the other. Style 23
            // formats the date as yyyy-mm-dd.
            string sql = @"  select CONVERT(varchar(100), sdate, 23) as 节假日日期, case isworkday when 1 then '上班' else '休假' end as 调整结果  from appform_sday where calid="+calidValue+"  and  YEAR(sdate)="+yearValue+" order by sdate asc ";
            gv_list.DataSource = DBHelper.Instance.ExeDataSet(sql);
            gv_list.DataBind();
          
        }
    }
}
