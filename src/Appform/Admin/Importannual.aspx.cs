/*
 * Imports leave-hour records from an uploaded Excel workbook into appform_leavelists. The upload
 * check, the timestamped temp save and the check for a sheet named 年假模板 follow the same steps as
 * the member import. For every row with a staff code, each of eight leave columns that holds a
 * value adds its own insert, with that value stored as totalhour and the matching leave flag
 * column set to 1. After the sheet is read, the table can optionally be truncated; the combined
 * script then runs in one call and the user is sent to Report_LeaveDay.aspx.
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
    public class ImportAnnual : System.Web.UI.Page
    {
        /// <summary>
        /// When checked, all of appform_leavelists is truncated before the new rows are inserted.
        /// </summary>
        protected CheckBox cb_deleteannual;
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


                    #region 检查是否存在"年假模板"表

                    // The $ suffix is how OLE DB names a worksheet, and it must match TABLE_NAME
                    // in the schema rows exactly.
                    string sheetName1 = "年假模板$";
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


                    string staffcode = "";




                    //员工导入事假 病假 年假  婚假 工伤假  丧假 陪产假  其他（8项）

                    string applicant = "";






                    // leaveColumns, hour and excelcol are parallel arrays indexed 0 to 7.
                    // excelcol[f] is the sheet header whose cell is read into hour[f], and
                    // leaveColumns[f] is the table column flagged for that value. All three must
                    // keep the same length and order as the loops' bound of 8.
                    string[] leaveColumns = { "app_casualleave", "app_sickleave", "app_annulleave", "app_marriageleave", "app_workinjuryleave", "app_funeralleave", "app_childbearingleave", "app_other" };
                    // This array is reused across rows; all eight slots are overwritten for each
                    // row before they are read.
                    string[] hour = { "", "", "", "", "", "", "", "" };

                    string[] excelcol = { "事假", "病假", "年休假", "婚假", "工伤假", "丧假", "生育假", "其它" };






                    string strsql = "";


                    if (isExistSheet)
                    {
                        System.Data.OleDb.OleDbDataAdapter odda = new System.Data.OleDb.OleDbDataAdapter("select * from [" + sheetName1 + "]", connectionString1);
                        odda.Fill(tb);

                        foreach (DataRow dr in tb.Rows)
                        {
                            // Values here are quote-escaped but not trimmed, so a staff code made
                            // only of spaces counts as non-empty and is imported.
                            staffcode = dr["员工号"].ToString().Replace("'", "''");
                            applicant = dr["姓名"].ToString().Replace("'", "''");

                            for (int f = 0; f < 8; f++)
                            {
                                hour[f] = dr[excelcol[f]].ToString();

                            }

                            if (staffcode != "")
                            {
                                for (int j = 0; j < 8; j++)
                                {
                                    // A blank cell skips that leave type. For example, a row with
                                    // 8 under 事假 and 4 under 病假 yields two inserts: totalhour 8
                                    // with app_casualleave = 1, and totalhour 4 with app_sickleave
                                    // = 1.
                                    if (hour[j].Trim() != "")
                                    {
                                        // The hour text is inserted as a quoted literal. fromdate,
                                        // todate and createdate all take the database server's
                                        // current time rather than any date from the sheet, and
                                        // auditstatus and process are both set to 1.
                                        strsql += @" 
                        
                       
                         begin
                          insert into appform_leavelists(fromdate,todate,createdate,displayname,staffcode,totalhour,auditstatus,process,"
                                             + leaveColumns[j] + ")\r\n                          values(getdate(),getdate(),getdate(),'" + applicant + "' , '" + staffcode + "' , '" + hour[j].Replace("'", "''") + @"',1,1,1 )
                         end
                         
                         ";

                                    }

                                }



                            }
                        }

                        // The truncate runs only after the whole sheet has been read and the
                        // script built, and before that script executes.
                        if (cb_deleteannual.Checked)
                        {
                            DBHelper.Instance.ExeNonquery(" truncate table appform_leavelists ");
                        }
                        if (strsql != "")
                        {
                            DBHelper.Instance.ExeNonquery(strsql);
                        }
                        Helper.Result(this, "导入成功", "Report_LeaveDay.aspx");
                    }
                    else
                    {
                        Helper.Result(this, "没有找到‘年假模板’工作表");
                    }
                }
            }


        }

    }
}
