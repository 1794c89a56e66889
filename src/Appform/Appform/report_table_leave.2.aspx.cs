using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;

namespace Appform.Appform
{
    public class Report_table_leave : System.Web.UI.Page
    {
        protected DropDownList ddl_dept;
        protected TextBox txt_displayname;
        protected TextBox txt_start;
        protected TextBox txt_end;
        protected Button btn_search;
        protected Button btn_export;
        protected GridView gv_leave_type;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.txt_start.Text = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                this.txt_end.Text = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"); ;

                UsersHelper.BindDept(this.ddl_dept);
                this.Bind();

            }
        }


        //绑定到报表
        public void Bind()
        {
            //直接使用缓存,放在内部判断
            DataSet ds = this.ViewState["data"] as DataSet;
            if (ds == null)
            {
                //构造条件，选择部门和用户
                string tiaojian = "   1=1 ";
                if (this.ddl_dept.SelectedItem.Value != "")
                {
                    tiaojian += " and department='" + this.ddl_dept.SelectedItem.Text.Replace("'", "''") + "' ";
                }
                if (this.txt_displayname.Text != "")
                {
                    tiaojian += " and displayname like '%" + this.txt_displayname.Text.Replace("'", "''") + "%' ";
                }

                //时间段

                string s_start = this.txt_start.Text.Replace("'", "''");

                DateTime dt_end = DateTime.Parse(this.txt_end.Text);
                dt_end = dt_end.AddDays(1);//加1天
                string s_end = dt_end.ToString();



                //取假期类型
                string sql_cnname = "   select cnname  from appform_leavetypes order by orderid asc  ";

                DataSet ds_cnname = DBHelper.Instance.ExeDataSet(sql_cnname);
                ;
                string type_annulLeave = ds_cnname.Tables[0].Rows[0][0].ToString();
                string type_sclLeave = ds_cnname.Tables[0].Rows[1][0].ToString();
                string type_applyLeave = ds_cnname.Tables[0].Rows[2][0].ToString();
                string type_incomLeave = ds_cnname.Tables[0].Rows[3][0].ToString();
                string type_causLeave = ds_cnname.Tables[0].Rows[4][0].ToString();
                string type_funLeave = ds_cnname.Tables[0].Rows[5][0].ToString();
                string type_childLeave = ds_cnname.Tables[0].Rows[6][0].ToString();
                string type_reproLeave = ds_cnname.Tables[0].Rows[7][0].ToString();
                string type_plvLeave = ds_cnname.Tables[0].Rows[8][0].ToString();
                string type_marrLeave = ds_cnname.Tables[0].Rows[9][0].ToString();
                string type_othLeave = ds_cnname.Tables[0].Rows[10][0].ToString();

                //动态构造sql
                string sql_report = "  select displayname as 姓名,  " + type_annulLeave + "," + type_sclLeave + "," + type_applyLeave + "," + type_incomLeave + "," + type_causLeave + "," + type_funLeave + "," + type_childLeave + "," + type_reproLeave + "," + type_plvLeave + "," + type_marrLeave + "," + type_othLeave + " " +
                       "  from\r\n  \r\n  ( select displayname, staffcode,  convert(decimal(10,2),时长) as 时长, 请假类型 from (\r\n \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as 时长, '" + type_annulLeave + "' as 请假类型 from   v_leavelists where " + tiaojian + "  and  fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_annulleave=1 group by displayname,staffcode \r\n union all \r\n  select displayname, staffcode, SUM(TotalHour)/60.0 as 时长, '" + type_sclLeave + "' as 请假类型     from   v_leavelists where   " + tiaojian + " and  fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_sickleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode, SUM(TotalHour)/60.0 as  时长,  '" + type_applyLeave + "'  as 请假类型 from   v_leavelists where   " + tiaojian + " and fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_workingoffleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + type_incomLeave + "' as 请假类型 from   v_leavelists where   " + tiaojian + " and  fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_workinjuryleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + type_causLeave + "'  as 请假类型 from   v_leavelists where   " + tiaojian + "  and fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_casualleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + type_funLeave + "'  as 请假类型 from   v_leavelists where   " + tiaojian + " and  fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_funeralleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode, SUM(TotalHour)/60.0 as  时长,  '" + type_childLeave + "'  as 请假类型 from   v_leavelists where    " + tiaojian + " and  fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_childbearingleave=1 group by displayname,staffcode \r\n union all \r\n  select displayname, staffcode, SUM(TotalHour)/60.0 as  时长,  '" + type_reproLeave + "'  as 请假类型 from   v_leavelists where   " + tiaojian + " and  fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_pleaveleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + type_plvLeave + "'  as 请假类型 from   v_leavelists where   " + tiaojian + " and  fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_marriageleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode,  SUM(TotalHour)/60.0 as  时长,  '" + type_marrLeave + "'  as 请假类型 from   v_leavelists where  " + tiaojian + " and   fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_travelleave=1 group by displayname,staffcode \r\n union all \r\n select displayname, staffcode, SUM(TotalHour)/60.0 as  时长,  '" + type_othLeave + "'  as 请假类型 from   v_leavelists where   " + tiaojian + "  and fromdate>='" + s_start + "' and fromdate<'" + s_end + "' and app_other=1 group by displayname,staffcode \r\n) T1\r\n  ) as TB\r\n  \r\n  PIVOT(Sum(时长)  FOR 请假类型 IN  (" + type_annulLeave + "," + type_sclLeave + "," + type_applyLeave + "," + type_incomLeave + "," + type_causLeave + "," + type_funLeave + "," + type_childLeave + "," + type_reproLeave + "," + type_plvLeave + "," + type_marrLeave + "," + type_othLeave + "))  T2 ";


                ds = new DataSet();

                ds = DBHelper.Instance.ExeDataSet(sql_report);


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


    }

}
