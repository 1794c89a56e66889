/*
 * Loads yearly annual-leave allowances from an uploaded workbook into appform_annualdays. It
 * validates and saves the upload the same way as the other import pages, then confirms that a
 * sheet named 员工年休假 exists. For each row that has a staff code it builds one plain insert of name,
 * staff code, year and day count. It can optionally truncate appform_annualdays first; it then
 * runs the combined script in one call and returns to annualconfig.aspx.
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
    public class importAnnualdays : System.Web.UI.Page
    {
        protected HtmlForm form1;
        /// <summary>
        /// The script has no existence check and only inserts. When this box is unchecked, the new
        /// rows are added alongside any that are already in the table.
        /// </summary>
        protected CheckBox cb_delete;
        protected FileUpload fudExcel;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {


        }
        protected void btnUpload_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(fudExcel.FileName))
            {
                Helper.Result(this, "请选择上传文件！");
            }
            else
            {
                // The extension includes the dot and is matched case-sensitively against ".xls"
                // and ".xlsx".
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
                    string fileName1 = DateTime.Now.ToString("yyyyMMddHHmmss") + System.IO.Path.GetFileName(fudExcel.FileName);
                    localFile = serverPath + fileName1;

                    fudExcel.SaveAs(localFile);


                    bool isExistSheet = false;
                    DataTable tb = new DataTable();


                    #region 检查是否存在"员工年休假"表

                    // Worksheet tables are listed by OLE DB with a trailing $, so the lookup uses
                    // the suffixed name.
                    string sheetName1 = "员工年休假$";
                    string connectionString1 = "";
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
                    DataTable sheetNames = conn.GetOleDbSchemaTable
                       (System.Data.OleDb.OleDbSchemaGuid.Tables, new object[4] { null, null, null, "TABLE" });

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


                    // These locals are overwritten for each row inside the loop below.
                    string username = "";
                    string staffcode = "";

                    int year = 0;
                    
                    int totalhour = 0;

                    string strsql = "";


                    if (isExistSheet)
                    {
                        System.Data.OleDb.OleDbDataAdapter odda = new System.Data.OleDb.OleDbDataAdapter("select * from [" + sheetName1 + "]", connectionString1);
                        odda.Fill(tb);
                      
                        foreach (DataRow dr in tb.Rows)
                        {
                           

                            username = dr["姓名"].ToString().Replace("'", "''");
                            staffcode = dr["员工号"].ToString().Replace("'", "''");
                         
                          
                            // Year and day count must be whole numbers. int.Parse throws on blank
                            // text or a decimal such as 7.5, and that exception ends the import
                            // before any truncate or insert has run.
                            year = int.Parse(dr["年份"].ToString());
                            // The 天数 value is stored in annualtotalhour exactly as read, with no
                            // conversion from days to hours.
                            totalhour = int.Parse(dr["天数"].ToString());
                        
                           

                             // Rows with a blank staff code are skipped, but their year and day
                             // cells have already been parsed above, so those cells must still be
                             // numeric.
                             if (staffcode != "")
                            {

                                // Year and total are ints, so they are written as unquoted numeric
                                // literals. The two text values are quoted after their single
                                // quotes are doubled.
                                strsql += @" 
                           insert into appform_annualdays(displayname,staffcode,year,annualtotalhour)
                          values('" + username + "' , '" + staffcode + "' ," + year + "," + totalhour + @")
                      
                       ";
                            }
                        }

                        if (cb_delete.Checked)
                        {
                            DBHelper.Instance.ExeNonquery(" truncate table appform_annualdays ");
                        }
                        if (strsql != "")
                        {
                            DBHelper.Instance.ExeNonquery(strsql);
                        }
                        Helper.Result(this, "导入成功", "annualconfig.aspx");
                    }
                    else
                    {
                        Helper.Result(this, "没有找到‘员工年休假’工作表");
                    }
                }
            }


        }
    }
     
}
