/*
 * Lists leave requests whose start date falls within a chosen range, with optional name and
 * department filters, and exports the grid to Excel. Page_Load fills the department list and the
 * two date boxes once, then calls Bind. Button1_Click serves every quick-range button: it reads
 * CommandArgument, sets the date boxes and calls Bind again. Bind builds the query only from the
 * current text box and dropdown values, so every path must set those values first. Export_Click
 * binds the full result again and writes the rendered grid as an .xls attachment.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;
using Appform.Report;
using System.Web.UI.DataVisualization.Charting;

namespace Appform.Admin {
    public partial class Report_Day : System.Web.UI.Page
    {
      
        protected void Page_Load(object sender, EventArgs e)
        {
          


            if (!Page.IsPostBack)
            {
                string sql = " select catname from users_dept order by orderid asc";
                DataSet ds = DBHelper.Instance.ExeDataSet(sql);
                ddl_dept.DataSource = ds;
                ddl_dept.DataTextField = "catname";
                ddl_dept.DataValueField = "catname";
                ddl_dept.DataBind();

                // The st and et query values go through DateTime.Parse, so a value that can't be
                // parsed throws. A parsed value is shown again in the server culture's short date
                // format.
                if (Request.QueryString["st"] != null)
                {
                    this.txt_startdate.Text = DateTime.Parse(Request.QueryString["st"]).ToShortDateString();
                }
                else
                {
                    this.txt_startdate.Text = DateTime.Today.ToShortDateString();

                }
              

                if (Request.QueryString["et"] != null)
                {
                    this.txt_todate.Text = DateTime.Parse(Request.QueryString["et"]).ToShortDateString();
                }
                else
                {
                    this.txt_todate.Text = DateTime.Today.ToShortDateString();

                }

                Bind();
            }
        }


        protected void Button1_Click(object sender, EventArgs e)
        {
            // An argument that matches no case, such as "search", leaves the date boxes as the
            // user typed them before Bind runs.
            switch (((Button)sender).CommandArgument.ToString())
            { 
                
                case "search":
                    break;
                case "today":
                        this.txt_todate.Text = txt_startdate.Text = DateTime.Today.ToShortDateString();
                    break;
                case "yestoday":
                        this.txt_todate.Text = txt_startdate.Text = DateTime.Today.AddDays(-1).ToShortDateString();
                    break;


                case "lastest7":
                        this.txt_startdate.Text = DateTime.Today.AddDays(-7).ToShortDateString();
                        this.txt_todate.Text = DateTime.Today.ToShortDateString();
                    break;
                case "lastest30":
                        this.txt_startdate.Text = DateTime.Today.AddDays(-30).ToShortDateString();
                        this.txt_todate.Text = DateTime.Today.ToShortDateString();
                    break;
                case "prev":

                        // Prev and next work only from the start date and reduce the range to a
                        // single day: a start of day 10 makes both boxes day 9 for prev, or day 11
                        // for next.
                        this.txt_todate.Text = txt_startdate.Text = (DateTime.Parse(txt_startdate.Text).AddDays(-1).ToShortDateString());
                    break;

                case "next":

                        this.txt_todate.Text = txt_startdate.Text = (DateTime.Parse(txt_startdate.Text).AddDays(1).ToShortDateString());

                    break;
                case "thismonth":
                    {
               
                        var now = DateTime.Now;
                        // Subtracting (Day - 1) gives the first of the month: on day 15 this is
                        // AddDays(-14).
                        this.txt_startdate.Text = now.AddDays(1 - now.Day).ToShortDateString();
                        this.txt_todate.Text = now.ToShortDateString();
                        break;
                    }

                case "thisweek":
                    {
                        var now = DateTime.Now;
                        // The "d" format gives Sunday as 0 through Saturday as 6. Sunday becomes 7
                        // so the week starts on Monday: Wednesday (3) gives AddDays(-2), and
                        // Sunday (7) gives AddDays(-6).
                        int dayOfWeek = Convert.ToInt32(now.DayOfWeek.ToString("d"));
                        if (dayOfWeek == 0) dayOfWeek = 7;
                        this.txt_startdate.Text= now.AddDays(1- dayOfWeek).ToShortDateString();
                        this.txt_todate.Text = now.ToShortDateString();
                        break;
                    
                    };
            }
            Bind();
        }

        
        public void Bind()
        {
            string fromdate = this.txt_startdate.Text.Replace("'", "''"); //注意日期的格式问题... 
            // The end date is moved forward one day and compared with "<", so rows that start at
            // any time on the chosen last day are still included. The start date is used as typed,
            // with quotes doubled, while the end date is parsed and throws if it is invalid.
            string todate = DateTime.Parse(this.txt_todate.Text).AddDays(1).ToShortDateString(); //注意日期的格式问题... 
            string sql = @"
select id,staffcode,fromdate, todate,totalhour,department,displayname,
apptext as leavetype

 from appform_leavelists where FromDate>='" + fromdate + @"' and FromDate<'" + todate + @"'  and process<>2 and process<>4
  
      ";
            // Each filter is added to the end of the WHERE clause with single quotes doubled. An
            // empty name box adds no name condition.
            if (this.txt_username.Text != "")
            {
                sql += " and displayname like '%" + txt_username.Text.Replace("'", "''") + "%' ";
            }

            // An empty department value adds no department condition.
            if (ddl_dept.SelectedItem.Value!="")
            {
                sql += " and department='" + ddl_dept.SelectedItem.Value.Replace("'", "''") + "' ";
            }


            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            GridView1.DataSource = ds;
            GridView1.DataBind();

        }

        protected void Export_Click(object sender, EventArgs e)
        {


            // Paging and sorting are turned off and the data is bound again so the export holds
            // every matching row, not only the current page.
            GridView1.AllowPaging = false; //取消分页功能
            GridView1.AllowSorting = false; //取消排序功能
            Bind(); //将数据源绑定到GridView

            Response.Clear(); //清除缓存中的内容
            Response.Charset = "gb2312"; //设置字符集为gb2312
            Response.AddHeader("content-disposition", "attachment;filename=livelist.xls");
            //filename是导出的Excel工作簿的名       


            Response.ContentType = "application/ms-excel";
            //Excel类型文件

            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            //实例化一个stringWriter对象，实现在服务器控件的临时存储
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            //Html文本编写对象，用于实现Excel的导出

            GridView1.RenderControl(htmlWrite);

            //将内容输入到客户端
            Response.Write(stringWrite.ToString());
            // Ending the response keeps the normal page markup out of the .xls content.
            Response.End();
        }



        /// <summary>
        /// This empty override allows GridView.RenderControl to run outside a server form during
        /// export.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {

        }

    }
}
