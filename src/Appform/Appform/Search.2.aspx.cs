using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;


namespace Appform.Appform
{
    public partial class Search : System.Web.UI.Page
    {
        public bool isovertime = false;
        public bool isen = false;
        protected void Page_Load(object sender, EventArgs e)
        {

            isen = LngHelper.IsEn;


            if (!this.Page.IsPostBack)
            {

                if (!UserHelper.IsInAnyRoles(AppformConst.PowerUser))
                {
                    Helper.Result(this, "无权搜索", "default.aspx");
                }

                this.txt_startdate.Value = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                this.txt_enddate.Value = DateTime.Now.AddMonths(1).ToString("yyyy-MM-dd");


                UsersHelper.BindDept(this.ddl_dept);


                //绑定请假类型
                string strSQL = "select id, cnname from appform_leavetypes";
                DataSet ds = DBHelper.Instance.ExeDataSet(strSQL);
                rb_leavetype.DataSource = ds;
                rb_leavetype.DataTextField = "cnname";
                rb_leavetype.DataValueField = "id";
                rb_leavetype.DataBind();
                for (int i = 1; i <= 11; i++)
                {
                    rb_leavetype.Items.FindByValue(i.ToString()).Selected = true;
                }

                
                if (isen)
                {
                    this.rbl_type.Items.Add(new ListItem("Leave", "leave"));
                    this.rbl_type.Items.Add(new ListItem("Overtime", "overtime"));
                    this.rbl_status.Items.Add(new ListItem("All", "9"));
                    this.rbl_status.Items.Add(new ListItem("Agree", "1"));
                    this.rbl_status.Items.Add(new ListItem("Deny", "-1"));
                    this.rbl_status.Items.Add(new ListItem("Running", "0"));
                    this.rbl_status2.Items.Add(new ListItem("All", ""));
                    this.rbl_status2.Items.Add(new ListItem("Normal", "1"));
                    this.rbl_status2.Items.Add(new ListItem("Cancel", "2"));
                    rbl_timetype.Items.Add(new ListItem("Form Time", "formtime"));
                    rbl_timetype.Items.Add(new ListItem("Apply Time", "applytime"));
                    btn_today.Text = "Today";
                    btn_prev.Text = "Prev";
                    btn_next.Text = "Next";
                    ept.Text = "Export";
                    Button3.Text = "Search";
                }
                else
                {
                    rbl_type.Items.Add(new ListItem("请假", "leave"));
                    rbl_type.Items.Add(new ListItem("加班", "overtime"));
                    rbl_status.Items.Add(new ListItem("所有", "9"));
                    rbl_status.Items.Add(new ListItem("同意", "1"));
                    rbl_status.Items.Add(new ListItem("拒绝", "-1"));
                    rbl_status.Items.Add(new ListItem("处理中", "0"));
                    rbl_status2.Items.Add(new ListItem("所有", ""));
                    rbl_status2.Items.Add(new ListItem("正常", "1"));
                    rbl_status2.Items.Add(new ListItem("已取消", "2"));
                    rbl_timetype.Items.Add(new ListItem("假单时间", "formtime"));
                    rbl_timetype.Items.Add(new ListItem("申请时间", "applytime"));
                    btn_today.Text = "今天";
                    btn_prev.Text = "上一天";
                    btn_next.Text = "下一条";
                    Button3.Text = "搜索";
                }
                rbl_timetype.SelectedIndex = 0;
                rbl_status2.SelectedIndex = 0;
                rbl_type.SelectedIndex = 0;
                rbl_status.SelectedIndex = 0;



               
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Bind();
            }

        }

        protected void postback_Click(object sender, EventArgs e)
        {
            Bind();
        }

        
        protected void Bind()
        {

            
            string key = "";
            key = this.txt_key.Text.Trim();
            isovertime = false;
            if (this.rbl_type.SelectedIndex == 1)
            {
                isovertime = true;
                pnl_leave.Visible = false; pnl_overtime.Visible = true;
                tr_type.Visible = false;
                
            }
            else
            {
                isovertime = false;
                pnl_leave.Visible = true; pnl_overtime.Visible = false;
                tr_type.Visible = true;
                
            }
            string strSQL = "SELECT ID, Department,Displayname as Username ,Staffcode, CONVERT(nvarchar(20),Createdate,120) as Createdate,Process,  Auditstatus, CONVERT(nvarchar(20),Fromdate,120) as Fromdate, CONVERT(nvarchar(20),Todate,120) as Todate,  convert(decimal(20,1),(totalhour/60.0))  as Totalhour   ";

            if (isovertime)//加班查询
            {
                strSQL += " , overtimetype as Types, Paytype, Reason FROM appform_overtimelists  where 1=1 ";
            }
            else //请假查询
            {
                if (!this.isen)
                {
                    strSQL += " ,cnleavetype as Types ,'--' as Paytype, Reason  FROM appform_leavelists where 1=1  and ( app_annulleave=-1 ";
                }
                else
                {
                    strSQL += " ,enleavetype Types , '--' as Paytype, Reason FROM appform_leavelists where 1=1 and ( app_annulleave=-1 ";
                }

                if (rb_leavetype.SelectedIndex == -1)
                {
                    Helper.Result(this, "请选择请假类型");
                    return;
                }
                else
                {
                    foreach (ListItem item in rb_leavetype.Items)
                    {
                        if (item.Selected)
                        {
                            switch (item.Value)
                            {
                                case "1":
                                    strSQL += " or app_annulleave=1 ";
                                    break;
                                case "2":
                                    strSQL += " or app_sickleave=1 ";
                                    break;
                                case "3":
                                    strSQL += " or app_workingoffleave=1 ";
                                    break;
                                case "4":
                                    strSQL += " or app_workinjuryleave=1 ";
                                    break;
                                case "5":
                                    strSQL += " or app_casualleave=1 ";
                                    break;
                                case "6":
                                    strSQL += " or app_funeralleave=1 ";
                                    break;
                                case "7":
                                    strSQL += " or app_childbearingleave=1 ";
                                    break;
                                case "8":
                                    strSQL += " or app_pleaveleave=1 ";
                                    break;
                                case "9":
                                    strSQL += " or app_marriageleave=1 ";
                                    break;
                                case "10":
                                    strSQL += " or app_travelleave=1 ";
                                    break;
                                case "11":
                                    strSQL += " or app_other=1 ";
                                    break;
                            }


                        }

                    }
                }
                strSQL += " ) ";
            }


            //按照搜索条件，构建SQL
            if (string.IsNullOrEmpty(key))
            {
                strSQL += " ";
            }
            else
            {
                strSQL += " and Displayname+convert(nvarchar(20),id)+department like '%" + key.Replace("'", "''") + "%' ";
            }
            if (string.IsNullOrEmpty(this.txt_startdate.Value))
            {
                strSQL += " ";
            }
            else
            {
                if (rbl_timetype.SelectedItem.Value == "formtime")
                {
                    strSQL += " and  fromdate>='" + this.txt_startdate.Value.Replace("'", "''") + "'";
                }
                else
                {
                    strSQL += " and  createdate>='" + this.txt_startdate.Value.Replace("'", "''") + "'";
                }
            }
            if (string.IsNullOrEmpty(this.txt_enddate.Value))
            {
                strSQL += " ";
            }
            else
            {
                if (rbl_timetype.SelectedItem.Value == "formtime")
                {
                    strSQL += " and  fromdate< '" + DateTime.Parse(this.txt_enddate.Value).AddDays(1) + "'";
                }
                else
                {
                    strSQL += " and  createdate< '" + DateTime.Parse(this.txt_enddate.Value).AddDays(1) + "'";
                }
            }
            if (rbl_status2.SelectedValue != "")
            {
                if (rbl_status2.SelectedValue == "1")
                {
                    strSQL += " and process=1 ";
                }
                else
                {
                    if (rbl_status2.SelectedValue == "2")
                    {
                        strSQL += " and (process=2) ";
                    }
                }
            }

            if (rbl_status.SelectedItem.Value != "9")
            {
                strSQL += " and auditstatus=" + rbl_status.SelectedItem.Value;
            }
            if (ddl_dept.SelectedItem.Value != "")
            {
                strSQL += "  and department='" + ddl_dept.SelectedItem.Value.Replace("'", "''") + "' ";
            }

            strSQL += " order by id desc ";



            DataSet myDS = DBHelper.Instance.ExeDataSet(strSQL);

            this.ViewState["sql"] = strSQL;

            this.lv_lists.DataSource = myDS;
            this.lv_lists.DataBind();
        }

        protected void ept_Click(object sender, EventArgs e)
        {
            string filename = DateTime.Now.ToString("yyyyMMddHHmmss") + "search.xlsx";
            DataSet myDS = DBHelper.Instance.ExeDataSet(this.ViewState["sql"].ToString());
            ExcelHelper.TableToExcel(myDS.Tables[0], "../temp/" + filename);

            Response.Redirect("../temp/" + filename);


        }

        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            this.DataPager1.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            this.Bind();

        }
        protected void btn_today_Click(object sender, EventArgs e)
        {
            this.txt_enddate.Value = this.txt_startdate.Value = DateTime.Now.ToString("yyyy-MM-dd");
            Bind();


        }
        protected void btn_prev_Click(object sender, EventArgs e)
        {
            this.txt_enddate.Value = this.txt_startdate.Value = DateTime.Parse(this.txt_startdate.Value).AddDays(-1).ToString("yyyy-MM-dd");
            Bind();

        }
        protected void btn_next_Click(object sender, EventArgs e)
        {
            this.txt_enddate.Value = this.txt_startdate.Value = DateTime.Parse(this.txt_startdate.Value).AddDays(1).ToString("yyyy-MM-dd");
            Bind();

        }
        
    }
}
