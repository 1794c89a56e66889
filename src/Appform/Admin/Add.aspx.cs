namespace Appform.Admin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class Annual_Add : AdmBase
    {
        protected TextBox defaultAnnualDay;
        protected TextBox defaultSickDay;
        protected TextBox txtyear;
        protected Button btnSave;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!base.IsPostBack)
            {
                this.txtyear.Text = DateTime.Now.Year.ToString();
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            string str = "";
            string str2 = "";
            int num3 = 0;
            int num4 = 0;
            int year = 0x76c;
            string sql = "";
            string request = base.Request["hf_data"];
            if ((request ?? "") != "")
            {
                string[] strArray = request.Split(new char[] { '!' });
                for (int i = 0; i < strArray.Length; i++)
                {
                    string[] strArray2;
                    string str4 = strArray[i];
                    if (str4 != "")
                    {
                        strArray2 = str4.Split(new char[] { ';' });
                        str = strArray2[0].Replace("'", "''");
                        str2 = strArray2[1].Replace("'", "''");


                        try
                        {
                            num3 = Convert.ToInt32((float)(480f * float.Parse(strArray2[2])));
                        }
                        catch
                        {
                            num3 = 0;
                        }

                        try
                        {
                            num4 = Convert.ToInt32((float)(480 * float.Parse(strArray2[3])));
                        }
                        catch
                        {
                            num4 = 0;
                        }

                        try
                        {
                            year = int.Parse(strArray2[4]);
                        }
                        catch
                        {
                            year = 0x76c;
                        }
                        if ((str != "") && (str2 != ""))
                        {
                            object obj2 = sql;
                            sql = string.Concat(new object[] {
                                obj2, "                         \r\n                        if(not exists( select * from leave_data where username='", str, "' and staffcode='", str2, "' and year=", year, @"))
                        begin
                          insert into leave_data(username,annualhours,sickhours,year, staffcode)      values('", str, "' , ", num3, " , ", num4, " , ", year, ", '", str2, @"')
                        end
                         else
                       begin
                           update leave_data set annualhours=", num3, " , sickhours=", num4, "   where username='", str, "' and  staffcode='", str2, "' and year=", year, @"
                      end ; 
                       "
                             });
                        }
                    }
                }
                if (sql != "")
                {
                    DBHelper.Instance.ExeNonquery(sql);
                    Session["selyear"] = this.txtyear.Text;
                    Helper.Result(this, "操作成功", "List.aspx");
                }
            }
        }
    }
}
