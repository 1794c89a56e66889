/*
 * Lets an admin page upload an .xlsx sheet, save it under a timestamped name in ../temp/ and read
 * it into a DataTable through ExcelHelper. Each usable row becomes an insert-or-update of
 * leave_data, keyed by login name, staff code and year. All statements are joined into one script
 * that runs in a single ExeNonquery call.
 */
using DNHelper;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Appleave.AppLeave
{
    public class ImportData : AdmBase
    {
        protected HtmlHead Head1;
        protected HtmlForm Form1;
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
                return;
            }

            // Takes everything from the last dot and lowercases it, so "Leave.XLSX" passes the
            // check below.
            string FileExtension = fudExcel.FileName.Substring(fudExcel.FileName.LastIndexOf('.')).ToLower();


            // 检查格式
            if (FileExtension != ".xlsx")
            {
                Helper.Result(this, "上传文件扩展必须是(xlsx)文件！");
                return;
            }

            // 保存文件
            string trueFileName = string.Empty;    // 上传最终的文件名     
            string filePath = @"../temp/";

            // The yyyyMMddHHmmss prefix keeps uploads with the same file name from overwriting
            // each other, unless they arrive within the same second.
            trueFileName = filePath + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetFileName(fudExcel.FileName);
            fudExcel.SaveAs(Server.MapPath(trueFileName));

            DataTable dt = ExcelHelper.ExcelToTable(trueFileName);
            string username = "";
            string staffcode = "";
            int annual = 0;
            int sick = 0;
            int year = 0;
            string sql = "";
            foreach (DataRow r in dt.Rows)
            {
                // Single quotes are doubled because these values are spliced into SQL string
                // literals.
                username = r["登录名"].ToString().Replace("'", "''");
                staffcode = r["员工号"].ToString().Replace("'", "''");
                // A non-numeric year or day cell makes the parse throw, which stops the import
                // before any SQL runs.
                year = int.Parse(r["所属年份"].ToString());
                // Days are scaled by 8 × 60, so 1.5 days is stored as 720.
                annual = System.Convert.ToInt32(8 * 60 * float.Parse(r["年休假天数"].ToString()));
                sick = System.Convert.ToInt32(8 * 60 * float.Parse(r["带薪病假天数"].ToString()));
                // A row with a blank login name or staff code is skipped, but its numeric cells
                // have already been parsed.
                if (username != "" && staffcode != "")
                {
                    // Each block tests for an existing row and then inserts or updates it, ending
                    // with a semicolon so the blocks chain into one batch.
                    sql += @" 
                                if(not exists( select * from leave_data where username='" + username + "' and staffcode='" + staffcode + "' and year='" + year + @"'))
                                begin
                                    insert into leave_data(username,annualhours,sickhours,year, staffcode)    values('" + username + "' , " + annual + " , " + sick + " , " + year + ", '" + staffcode + @"')
                                end
                                    else
                                begin
                                update leave_data set annualhours=" + annual + @" , sickhours=" + sick + @"   where username='" + username + "' and  staffcode='" + staffcode + @"' and year=" + year + @"
                                end ; ";

                }
            }
            // When no row qualifies, no SQL runs and no message is shown.
            if (sql != "")
            {
                DBHelper.Instance.ExeNonquery(sql);
                Helper.Result(this, "操作成功");
            }

        }
    }
}
