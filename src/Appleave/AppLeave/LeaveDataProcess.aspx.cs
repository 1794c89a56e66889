/*
 * Maintains the annual leave table through a grid backed by a DataTable held in ViewState. That
 * table has all-string columns, pending newtotalhour and newnote values, and a status. On the
 * first request FillDataSource loads leave_annualleave and binds the grid. An Excel upload saves
 * the file under a timestamped name and reads the template sheet through OLE DB. Each sheet row
 * then either stages new values on the row with the same staffcode (status "有更新") or adds a row
 * (status "新增"); the import writes nothing to the database. Selecting a row writes its staged
 * values, inline editing writes the typed values, and deleting removes the row from both the table
 * and the database.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.IO;

namespace Appleave.AppLeave
{
    public class LeaveDataProcess : System.Web.UI.Page
    {
        protected FileUpload fudExcel;
        protected Button Button1;
        protected GridView gv_leavedata;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                FillDataSource();
            }
        }

        public void Bind()
        {
            gv_leavedata.DataSource = this.DataSource;
            gv_leavedata.DataBind();
        }

        protected void gv_leavedata_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The id comes from the grid's DataKeys. DataColumn defaults to string, so the Select
            // filter quotes the id and compares text.
            int id = Convert.ToInt32(gv_leavedata.DataKeys[e.RowIndex].Value);
            DataRow[] rows = this.DataSource.Select("id='" + id + "'");
            if (rows != null && rows.Length > 0)
            {
                rows[0].Delete();
                // AcceptChanges after Delete takes the row out of the table, so the rebind no
                // longer shows it.
                this.DataSource.AcceptChanges();
                string sql = " delete from leave_annualleave where id=" + id;
                DBHelper.Instance.ExeNonquery(sql);
            }

            this.Bind();
        }

        protected void gv_leavedata_RowEditing(object sender, GridViewEditEventArgs e)
        {
            gv_leavedata.EditIndex = e.NewEditIndex;
            this.Bind();
        }

        protected void gv_leavedata_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting a row applies its staged newtotalhour and newnote to the row and then to
            // leave_annualleave.
            int id = Convert.ToInt32(gv_leavedata.DataKeys[gv_leavedata.SelectedIndex].Value);
            DataRow[] rows = this.DataSource.Select("id='" + id + "'");
            if (rows != null && rows.Length > 0)
            {
                DataRow r = rows[0];
                r["totalhour"] = r["newtotalhour"];
                r["note"] = r["newnote"];
                r["status"] = "已更新";
                this.DataSource.AcceptChanges();
                string sql = " update leave_annualleave set totalhour='" + r["newtotalhour"].ToString().Replace("'", "''") + "', note='" + r["newnote"].ToString().Replace("'", "''") + "' where id=" + id;
                DBHelper.Instance.ExeNonquery(sql);
            }

            this.Bind();
        }

        protected void gv_leavedata_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            int id = Convert.ToInt32(gv_leavedata.DataKeys[e.RowIndex].Value);
            DataRow[] rows = this.DataSource.Select("id='" + id + "'");
            if (rows != null && rows.Length > 0)
            {
                DataRow r = rows[0];

                // Reads the edit template's TextBoxes with IDs "totalhour" and "note"; if
                // FindControl finds neither, the .Text access throws.
                r["totalhour"] = ((TextBox)gv_leavedata.Rows[e.RowIndex].FindControl("totalhour")).Text.Trim();
                r["note"] = ((TextBox)gv_leavedata.Rows[e.RowIndex].FindControl("note")).Text.Trim();
                r["status"] = "已更新";
                this.DataSource.AcceptChanges();
                string sql = " update leave_annualleave set totalhour='" + r["totalhour"].ToString().Replace("'", "''") + "', note='" + r["note"].ToString().Replace("'", "''") + "' where id=" + id;
                DBHelper.Instance.ExeNonquery(sql);

            }
            // Leaving edit mode before Bind redraws the row in its read-only template.
            gv_leavedata.EditIndex = -1;
            this.Bind();
        }

        protected void gv_leavedata_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            gv_leavedata.EditIndex = -1;
            this.Bind();
        }

        /// <summary>
        /// Maps status text to a flag: green for "已更新" and "未更改", yellow for "新增", and red for
        /// anything else, including the "有更新" set by an upload.
        /// </summary>
        public string GetStatusPhotoURL(Object status)
        {
            if (status.ToString().Trim().Equals("已更新") || status.ToString().Trim().Equals("未更改"))
            {
                return "../Images/greenflag.gif";
            }
            else if (status.ToString().Trim().Equals("新增"))
                return "../Images/yellowflag.gif";
            else
                return "../Images/redflag.gif";
        }

        /// <summary>
        /// 显示提示消息框
        /// </summary>
        /// <param name="sMessage"></param>
        public void AlertMessage(string sMessage)
        {
            //页面添加提示消息
            ScriptManager.RegisterStartupScript(this, this.GetType(), "updateScript", "alert(\"" + sMessage + "\");", true);
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(fudExcel.FileName))
            {
                this.AlertMessage("请选择上传文件！");
                return;
            }
            // The extension is taken from the last dot and compared exactly with ".xls" and
            // ".xlsx".
            string fileExtendName = fudExcel.FileName.Substring(fudExcel.FileName.LastIndexOf('.'));
            if (fileExtendName != ".xls" && fileExtendName != ".xlsx")
            {
                this.AlertMessage("上传文件扩展必须是(xls/xlsx)文件！");
                return;
            }
            string path = string.Empty;
            string tempPath = AppHelper.GetAppPath() + @"temp/";
            string dirPath = Server.MapPath(tempPath);
            // The yyyyMMddHHmmss prefix keeps repeated uploads of one file name apart when they
            // fall in different seconds.
            string fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + System.IO.Path.GetFileName(fudExcel.FileName);
            path = dirPath + fileName;
            fudExcel.SaveAs(path);
            bool existsSheetname = false;
            DataTable dt = this.ExcelDataSource(path, ref existsSheetname);
            // The sheet flag is tested first. Any exception before the sheet is found leaves it
            // false, so that case reports the missing sheet. The null check only catches failures
            // that happen after the sheet was found.
            if (!existsSheetname)
            {
                this.AlertMessage("没有找到《模板工作表》工作表!");
                return;
            }
            if (dt == null)
            {
                this.AlertMessage("解析Excel失败，请检查Excel是否符合模板要求！");
                return;
            }

            foreach (DataRow r in dt.Rows)
            {
                string staffcode = r["staffcode"].ToString();

                // Sheet rows are matched to existing rows by staffcode, and only the first match
                // is used.
                DataRow[] rows = this.DataSource.Select("staffcode='" + staffcode + "'");
                if (rows != null && rows.Length > 0)
                {
                    // Either change takes both of the sheet's values, which are applied together.
                    if (rows[0]["totalhour"].ToString() != r["totalhour"].ToString())
                    {
                        rows[0]["newtotalhour"] = r["totalhour"].ToString();
                        rows[0]["newnote"] = r["note"].ToString();
                        rows[0]["status"] = "有更新";
                    }
                    if (rows[0]["note"].ToString() != r["note"].ToString())
                    {
                        rows[0]["newtotalhour"] = r["totalhour"].ToString();
                        rows[0]["newnote"] = r["note"].ToString();
                        rows[0]["status"] = "有更新";
                    }
                }
                else
                {
                    // Rows new to the table get no id. Their pending columns are preset to the
                    // sheet values.
                    DataRow nr = this.DataSource.NewRow();
                    nr["status"] = "新增";
                    nr["deptname"] = r["deptname"];
                    nr["groupname"] = r["groupname"];
                    nr["username"] = r["username"];
                    nr["staffcode"] = r["staffcode"];
                    nr["sex"] = r["sex"];
                    nr["totalhour"] = r["totalhour"];
                    nr["note"] = r["note"];
                    nr["newtotalhour"] = r["totalhour"];
                    nr["newnote"] = r["note"];
                    this.DataSource.Rows.Add(nr);
                }
                // AcceptChanges and Bind run once per sheet row; after the last pass the grid
                // shows every staged row.
                this.DataSource.AcceptChanges();

                this.Bind();
            }
        }

        /// <summary>
        /// Opens the workbook with Jet 4.0 for .xls and ACE 12.0 otherwise; HDR=YES makes the first
        /// row the column headers. It first scans the schema's table names (column 2) for the
        /// template sheet, then fills a table that already has the seven expected columns.
        /// existsSheetname reports whether the sheet was found. Any exception returns null.
        /// </summary>
        public DataTable ExcelDataSource(String filepath, ref bool existsSheetname)
        {
            DataTable dt = null;
            // OLE DB lists worksheets with a trailing "$", so the sheet name is matched and
            // queried in that form.
            String sheetname = "请假模板$";
            //获取Excel的连接
            string strConn = "";
            if (filepath.ToLower().EndsWith(".xls"))
            {
                strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source='" + filepath + "';Extended Properties='Excel 8.0;HDR=YES' ";
            }
            else
            {
                strConn = "Provider=Microsoft.Ace.OleDb.12.0;Data Source='" + filepath + "';Extended Properties='Excel 12.0;HDR=YES' ";
            }
            OleDbConnection Conn = new OleDbConnection(strConn);

            try
            {
                Conn.Open();
                DataTable sheet = Conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                Conn.Close();

                if (sheet.Rows.Count > 0)
                {
                    foreach (DataRow sht in sheet.Rows)
                    {
                        if (sht[2].ToString() == sheetname)
                        {
                            existsSheetname = true;
                            break;
                        }
                    }
                }

                if (existsSheetname)
                {
                    // The adapter opens its own connection from the same string. Sheet headers
                    // must match the predefined column names to fill them.
                    OleDbDataAdapter excelAdapter = new OleDbDataAdapter("select * from [" + sheetname + "]", strConn);
                    dt = new DataTable();
                    dt.Columns.Add(new DataColumn("deptname"));
                    dt.Columns.Add(new DataColumn("groupname"));
                    dt.Columns.Add(new DataColumn("username"));
                    dt.Columns.Add(new DataColumn("staffcode"));
                    dt.Columns.Add(new DataColumn("sex"));
                    dt.Columns.Add(new DataColumn("totalhour"));
                    dt.Columns.Add(new DataColumn("note"));
                    excelAdapter.Fill(dt);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Created on first access with eleven string columns and stored in ViewState, so the same
        /// table, with its staged values and statuses, survives postbacks.
        /// </summary>
        private DataTable DataSource
        {
            get
            {
                if (ViewState["_dataSource"] == null)
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add(new DataColumn("id"));
                    dt.Columns.Add(new DataColumn("deptname"));
                    dt.Columns.Add(new DataColumn("groupname"));
                    dt.Columns.Add(new DataColumn("username"));
                    dt.Columns.Add(new DataColumn("staffcode"));
                    dt.Columns.Add(new DataColumn("sex"));
                    dt.Columns.Add(new DataColumn("totalhour"));
                    dt.Columns.Add(new DataColumn("newtotalhour"));
                    dt.Columns.Add(new DataColumn("note"));
                    dt.Columns.Add(new DataColumn("newnote"));
                    dt.Columns.Add(new DataColumn("status"));
                    ViewState["_dataSource"] = dt;
                }
                return ViewState["_dataSource"] as DataTable;
            }
            set
            {
                ViewState["_dataSource"] = value;
            }
        }

        /// <summary>
        /// Replaces the table contents with every leave_annualleave row marked "未更改". The pending
        /// columns stay empty until an upload stages values.
        /// </summary>
        public void FillDataSource()
        {
            DataSet ds = DBHelper.Instance.ExeDataSet(" select * from leave_annualleave ");

            DataSource.Rows.Clear();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                DataRow nr = DataSource.NewRow();
                nr["id"] = r["id"].ToString();
                nr["deptname"] = r["deptname"].ToString();
                nr["groupname"] = r["groupname"].ToString();
                nr["username"] = r["username"].ToString();
                nr["sex"] = r["sex"].ToString();
                nr["staffcode"] = r["staffcode"].ToString();
                nr["totalhour"] = r["totalhour"].ToString();
                nr["note"] = r["note"].ToString();
                nr["status"] = "未更改";
                DataSource.Rows.Add(nr);
            }

            Bind();
        }
    }
}
