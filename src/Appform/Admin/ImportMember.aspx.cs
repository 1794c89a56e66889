/*
 * Imports staff records from an uploaded Excel workbook into the appform_members table. The upload
 * handler checks the file name and extension, saves the file under the application's temp folder
 * with a timestamp prefix, and opens it through OLE DB to confirm that a sheet named 员工模板 exists.
 * It then reads every row of that sheet, and each row with a non-empty staff code adds an
 * insert-or-update block keyed on staffcode to one growing SQL script. After the whole sheet is
 * read, the table is truncated if the delete box is ticked, the script is run in a single call,
 * and the user is sent to MemberList.aspx.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appform.Admin
{
    public class ImportMember : System.Web.UI.Page
    {
        /// <summary>
        /// When checked, every existing row of appform_members is truncated before the import
        /// script runs.
        /// </summary>
        protected CheckBox cb_deletemember;
        protected FileUpload fudExcel;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {


        }
        /// <summary>
        /// Runs the whole import within this postback. Each branch ends in a Helper.Result call
        /// that reports its message, and the success branch also passes a target page.
        /// </summary>
        protected void btnUpload_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(fudExcel.FileName))
            {
                Helper.Result(this, "请选择上传文件！");
            }
            else
            {
                // Takes everything from the last dot onward, including the dot. The comparison
                // below is case-sensitive, so "a.xls" passes and "a.XLS" is rejected.
                string fileExtension = fudExcel.FileName.Substring(fudExcel.FileName.LastIndexOf('.'));
                if (fileExtension != ".xls" && fileExtension != ".xlsx")
                {
                    Helper.Result(this, "上传文件扩展必须是(xls/xlsx)文件！");
                }
                else
                {
                    string localFile = string.Empty;
                    string virtualPath = AppHelper.GetAppPath() + "temp/";

                    string serverPath = Server.MapPath(virtualPath);
                    // The yyyyMMddHHmmss prefix keeps uploads of the same file name apart when
                    // they arrive in different seconds. Two uploads of the same name within one
                    // second map to the same path, and the second SaveAs writes over the first.
                    string fileName1 = DateTime.Now.ToString("yyyyMMddHHmmss") + System.IO.Path.GetFileName(fudExcel.FileName);
                    localFile = serverPath + fileName1;

                    // The saved copy is the file that OLE DB opens below, both for the sheet check
                    // and for reading the data.
                    fudExcel.SaveAs(localFile);


                    bool isExistSheet = false;
                    DataTable tb = new DataTable();


                    #region 检查是否存在"员工模板"表

                    // OLE DB exposes a worksheet as a table whose name ends in $, so the sheet is
                    // looked up with that suffix.
                    string sheetName1 = "员工模板$";
                    string connectionString1 = "";
                    // The extension picks the provider: Jet 4.0 with Excel 8.0 for .xls, and ACE
                    // 12.0 with Excel 12.0 for anything else, which here can only be .xlsx.
                    // HDR=YES makes the first sheet row supply the column names used by the
                    // dr[...] lookups below.
                    if (localFile.ToLower().EndsWith(".xls"))
                    {
                        connectionString1 = string.Concat("Provider=Microsoft.Jet.OLEDB.4.0;Data Source='", localFile, "';Extended Properties='Excel 8.0;HDR=YES' ");
                    }
                    else
                    {
                        connectionString1 = string.Concat("Provider=Microsoft.Ace.OleDb.12.0;Data Source='", localFile, "';Extended Properties='Excel 12.0;HDR=YES' ");
                    }
                    System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(connectionString1);
                    conn.Open();
                    // Restricting the schema query to the TABLE type lists the workbook's sheets.
                    // Column 2 of each schema row is TABLE_NAME, which is compared against
                    // sheetName1.
                    DataTable sheetNames = conn.GetOleDbSchemaTable
                       (System.Data.OleDb.OleDbSchemaGuid.Tables, new object[4] { null, null, null, "TABLE" });

                    // The connection is only needed for the schema. The data adapter below opens
                    // its own connection from the same string.
                    conn.Close();

                    if (sheetNames.Rows.Count > 0)
                    {
                        foreach (DataRow item in sheetNames.Rows)
                        {
                            if (item[2].ToString() == sheetName1)
                            {
                                isExistSheet = true;
                                break;
                            }
                        }
                    }
                    #endregion


                    string depa = "";

                    string groupname = "";
                    string product = "";
                    string work = "";

                    string username = "";
                    string staffcode = "";

                    string sex = "";
                    string nation = "";

                    string province = "";
                    string city = "";
                    string area = "";
                    string add = "";
                    string tel = "";
                    string buscode = "";
                    string busstation = "";
                    string profile = "";
                    // Both dates start as today and are reassigned for every row.
                    DateTime comeindate = DateTime.Today;
                    DateTime normaldate = DateTime.Today;
                    string title="";
                    string note="";

                    string strsql = "";


                    if (isExistSheet)
                    {
                        // Every column named in the loop must exist in the sheet's header row. If
                        // one is missing, the indexer throws and the import stops before anything
                        // is written.
                        System.Data.OleDb.OleDbDataAdapter odda = new System.Data.OleDb.OleDbDataAdapter("select * from [" + sheetName1 + "]", connectionString1);
                        odda.Fill(tb);
                        
                        foreach (DataRow dr in tb.Rows)
                        {
                            // Each text value is trimmed, and its single quotes are doubled so it
                            // can sit inside a T-SQL string literal; for example, O'Neil becomes
                            // O''Neil.
                            depa = dr["部门"].ToString().Trim().Replace("'", "''");

                            groupname = dr["组别"].ToString().Trim().Replace("'", "''");
                            product = dr["产品"].ToString().Trim().Replace("'", "''");
                            work = dr["工序"].ToString().Trim().Replace("'", "''");

                            username = dr["姓名"].ToString().Trim().Replace("'", "''");
                            staffcode = dr["员工号"].ToString().Trim().Replace("'", "''");

                            sex = dr["性别"].ToString().Trim().Replace("'", "''");
                            nation = dr["国籍"].ToString().Trim().Replace("'", "''");

                            province = dr["省"].ToString().Trim().Replace("'", "''");
                            city = dr["市"].ToString().Trim().Replace("'", "''");
                            area = dr["区"].ToString().Trim().Replace("'", "''");
                            add = dr["居住地址"].ToString().Trim().Replace("'", "''");
                            tel = dr["联系电话"].ToString().Trim().Replace("'", "''");
                            buscode = dr["班车"].ToString().Trim().Replace("'", "''");
                            busstation = dr["站台"].ToString().Trim().Replace("'", "''");
                            profile = dr["档案号"].ToString().Trim().Replace("'", "''");
                            // A blank or unparseable date falls back to today instead of rejecting
                            // the row.
                            if (!DateTime.TryParse(dr["入职日期"].ToString(), out comeindate)) comeindate = DateTime.Today;
                            if (!DateTime.TryParse(dr["转正日期"].ToString(), out normaldate)) normaldate = DateTime.Today;
                            title = dr["职位"].ToString().Trim().Replace("'", "''");
                            note = dr["备注"].ToString().Trim().Replace("'", "''");
                            
                            // Rows with a blank staff code are skipped. Blocks run in sheet order,
                            // so if two rows share a staff code, the second one's exists check
                            // finds the row the first one inserted and updates it.
                            if (staffcode != "")
                            {
                               
                                  // The two dates are written using DateTime's default string form
                                  // under the current culture. Every other value is a quoted,
                                  // quote-escaped string.
                                  strsql += @" 
                        
                        if(not exists( select * from appform_members where staffcode='" + staffcode + @"'))
                        begin
                          insert into appform_members(department,groupname,product,workstage,username,staffcode, sex,nation,province,city,area,address,tel,busno,busstation,profileno,comingindate,regulardate,title,note)
                          values('" + depa + "' , '" + groupname + "' , '" + product + "' , '" + work + "' , '" + username + "' ,  '" + staffcode + "' , '" + sex + "',  '" + nation + "' , '" + province + "' , '" + city + "' , '" + area + "' , '" + add + "' , '" + tel + "' , '" + buscode + "' , '" + busstation + "' , '" + profile + "' , '" + comeindate + "' , '" + normaldate + "' , '" + title + "' , '" + note + @"' )
                       

                     end
                         else
                       begin
                         update appform_members set department='" + depa + "' , groupname='" + groupname + "' , product='" + product + "' , workstage='" + work + "', username='" + username + "' ,  sex='" + sex + "' , nation='" + nation + "', province='" + province + "' , city='" + city + "' , area='" + area + "' , address='" + add + "' , tel='" + tel + "', busno='" + buscode + "' , busstation='" + busstation + "' , profileno='" + profile + "', comingindate='" + comeindate + "' , regulardate='" + normaldate + "' , title='" + title + "', note='" + note + "' where staffcode='" + staffcode + @"'
                      end ;
                      
                      ";
                            }
                        }

                        // The truncate and the import script are separate ExeNonquery calls, run
                        // in this order.
                        if (cb_deletemember.Checked)
                        {
                            DBHelper.Instance.ExeNonquery(" truncate table appform_members ");
                        }
                        // The script is empty only when no row had a staff code. The truncate
                        // above still runs in that case, and the success message is still shown.
                        if (strsql != "")
                        {
                            DBHelper.Instance.ExeNonquery(strsql);
                        }
                        Helper.Result(this, "导入成功", "MemberList.aspx");
                    }
                    else
                    {
                        Helper.Result(this, "没有找到‘员工模板’工作表");
                    }
                }
            }


        }

    }
}
