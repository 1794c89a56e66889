using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace Appform.Appform
{
    public partial class Report_table_overtime : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.txt_start.Text = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                this.txt_end.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                UsersHelper.BindDept(this.ddl_dept);
                this.Bind();
            }
        }
        public void Bind()
        {
            DataSet ds = this.ViewState["data"] as DataSet;
            if (ds == null)
            {
                string strWhere = "   1=1 ";

                if (ddl_dept.SelectedItem.Value != "")
                {
                    strWhere += " and department='" + ddl_dept.SelectedItem.Text.Replace("'", "''") + "' ";
                }
                if (this.txt_displayname.Text != "")
                {
                    strWhere += " and displayname like '%" + this.txt_displayname.Text.Replace("'", "''") + "%' ";
                }

                if (this.cb_removetx.Checked)
                {
                    strWhere += " and paytype='支付加班费' ";
                }

                string start = this.txt_start.Text;
                string end = DateTime.Parse(this.txt_end.Text).AddDays(1).ToString();

                if (start != "")
                {
                    strWhere += " and FromDate>='" + start.Replace("'", "''") + "' ";
                }
                if (end != "")
                {
                    strWhere += " and FromDate<'" + end + "' ";
                }


                string strSQL = @"
 
                select displayname as 姓名, 平常加班, 周末加班, 节假日加班 
                from
                (
                select  displayname, staffcode,  convert(decimal(10,3),  sum(TotalHour)/60.0  )   as TotalHour, overtimetype from v_overtimelists where  " + strWhere + @"  
                group by  displayname, staffcode,overtimetype
  

                ) as TB PIVOT ( sum(TotalHour) for overtimetype in (平常加班, 周末加班, 节假日加班 )) T2
 
            ";
                ds = DBHelper.Instance.ExeDataSet(strSQL);
                this.ViewState["data"] = ds;

            }


            this.gv_leave_type.DataSource = ds;
            this.gv_leave_type.DataBind();

        }



        protected void btn_search_Click(object sender, EventArgs e)
        {
            this.ViewState["data"] = null;
            this.Bind();
        }

        protected void ddl_dept_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ViewState["data"] = null;
            this.Bind();
        }

        protected void btn_export_Click(object sender, EventArgs e)
        {
            string path = "../temp/" + Guid.NewGuid().ToString() + ".xlsx";
            DataSet ds = this.ViewState["data"] as DataSet;
            ExcelHelper.TableToExcel(ds.Tables[0], path);
            Response.Redirect(path);
        }

        protected void cb_removetx_CheckedChanged(object sender, EventArgs e)
        {
            this.ViewState["data"] = null;
            this.Bind();
        }
    }
}
