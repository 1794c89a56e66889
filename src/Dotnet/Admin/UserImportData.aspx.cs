/*
 * Imports users from an uploaded Excel workbook into users_users. Page_Load picks the title, table
 * name and column map from the "types" query value, and only "users" fills them. The click handler
 * saves the upload under a GUID name, checks that all required headers exist, and can first empty
 * the user and role tables and recreate admin. It then inserts or updates one user per row over a
 * single connection. Any user still without a password afterwards gets the configured default
 * password, encrypted.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;


namespace Dotnet.Admin
{
    public partial class UserImportData : AdmBase
    {
        /// <summary>
        /// These are filled in Page_Load on every request, so button handlers see them on postback
        /// too.
        /// </summary>
        private string title = "";
        private string types = "";
        private string tablename = "";
        /// <summary>
        /// Pairs of database column and sheet header. Only BulkCopy reads them.
        /// </summary>
        private List<string[]> list = new List<string[]>();
        protected void Page_Load(object sender, EventArgs e)
        {
            types = Request.QueryString["types"];

            // Any "types" other than "users" leaves the title, table name and map empty.
            switch (types)
            {
                case "users":
                    title = "导入用户数据";
                    tablename = "users_users";
                    list.Add(new string[] { "uid", "UID" });
                    list.Add(new string[] { "username", "用户名" });
                    list.Add(new string[] { "displayname", "显示名" });
                    list.Add(new string[] { "StaffCode", "员工号" });
                    list.Add(new string[] { "Tel", "电话" }); 
                    list.Add(new string[] { "fax", "传真" });
                    list.Add(new string[] { "email", "邮件" });
                    list.Add(new string[] { "Title", "职务" });
                    list.Add(new string[] { "Department", "部门" }); 
                    list.Add(new string[] { "mobile", "私人手机" });
                    list.Add(new string[] { "sex", "性别" });
                    list.Add(new string[] { "Company", "公司组织" });
                    list.Add(new string[] { "intro", "自我简介" });
                    break;
            }

            hf_tablename.Value = tablename;
            lbl_title.Text = title;
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // The folder is resolved from the site root, while the saved path below uses
            // "../temp/" relative to the page.
            if (!Directory.Exists(Server.MapPath("~/temp")))
            {
                Directory.CreateDirectory(Server.MapPath("~/temp"));
            }

            string strsql = "";
            string tempfile = "";
            // Without an uploaded file, the click does nothing and shows no message.
            if (FileUpload1.HasFile==true)
            {
                // Only a workbook is kept and read.
                string ext = System.IO.Path.GetExtension(this.FileUpload1.PostedFile.FileName).ToLower();
                if (ext != ".xls" && ext != ".xlsx")
                {
                    Helper.Result(this, "上传文件扩展必须是(xls/xlsx)文件！");
                    return;
                }
                // The GUID name keeps uploads from overwriting each other. The original extension
                // is kept, so the Excel reader can tell .xls from .xlsx.
                tempfile = "../temp/" + System.Guid.NewGuid().ToString() + ext;
                this.FileUpload1.SaveAs(Server.MapPath(tempfile));

                // The workbook is read, with every column the rows take, before any user is deleted.
                DataTable dtData = ExcelHelper.ExcelToTable(tempfile ); 
                // "密码" (password) is required here but is not in the column map. Every row read
                // below indexes these headers, so a missing header would otherwise throw part way
                // through the import.
                foreach (string column in new string[] { "用户名", "密码", "显示名", "员工号", "电话", "传真", "邮件", "职务", "部门", "私人手机", "性别", "公司组织", "自我简介" })
                {
                    if (!dtData.Columns.Contains(column))
                    {
                        Helper.Result(this, "没有找到‘" + column + "’列");
                        return;
                    }
                }

                if (cb_del.Checked == true)
                {
                    // Both tables are emptied, role links first. The statement below then
                    // recreates "admin" with the encrypted default password and the administrators
                    // role, so at least one administrator exists.
                    DBHelper.Instance.ExeNonquery(" truncate table  users_usersinroles; truncate table users_users ");

                    strsql = @"
                        declare @uid int 
                        declare @username nvarchar(50)  
                        set @username='admin' 

                        if(not exists(select * from users_users where username=@username))
                            begin 
                              insert into users_users(username,Password)values(@username,@password)
                            end
                        else
                            begin
                              update users_users set Password=@password where username=@username
                            end


                        select @uid=uid from users_users where username=@username

                        if(not exists(select * from users_usersinroles where  uid=@uid and rolename='administrators'))
                        begin
                          insert into users_usersinroles(uid,rolename)values(@uid,'administrators')
                        end
                    ";

                    DBHelper.Instance.ExeNonquery(strsql, new SqlParameter[] { new SqlParameter("@password", Helper.Encrypt(Helper.GetWebconfig("default_password"))) });

                }
               

             
                // One connection and one command serve every row. The 900-second timeout applies
                // to each row's statement.
                System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(Helper.GetCon());
                
                System.Data.SqlClient.SqlCommand com = new System.Data.SqlClient.SqlCommand();
                com.Connection = conn;
                com.CommandTimeout = 900;
                conn.Open();
                
                string username = "";
                string password = "";
                foreach (DataRow item in dtData.Rows)
                {
                    username = item["用户名"].ToString().Trim();
                    password = item["密码"].ToString().Trim();
                    // Rows with a blank username, after trimming, are skipped.
                    if (username != "")
                    {

                        // When the password cell is blank, the update leaves the stored password
                        // as it is, and a new user is inserted with a null password, which is
                        // filled after the loop.
                        if (password != "")
                        {
                            com.Parameters.AddWithValue("@password", Helper.Encrypt(password));
                            com.CommandText = @"

                if(not exists( select * from users_users where username=@username ))
                begin  
                   INSERT INTO users_users(username,displayname,staffcode,tel,fax,email,title,department,mobile, sex,company,intro,password)
                   values(@username,@displayname,@staffcode,@tel,@fax,@email,@title,@department,@mobile,@sex,@company,@intro,@password) 
                end
 
                else
                begin
                  update users_users set displayname=@displayname, password=@password, staffcode=@staffcode,tel=@tel,fax=@fax, email=@email,title=@title, department=@department,mobile=@mobile, sex=@sex, company=@company, intro=@intro where username=@username
                end
  
               ";
                        }
                        else
                        {
                            com.CommandText = @"

                if(not exists( select * from users_users where username=@username ))
                begin  
                   INSERT INTO users_users(username,displayname,staffcode,tel,fax,email,title,department,mobile, sex,company,intro)
                   values(@username,@displayname,@staffcode,@tel,@fax,@email,@title,@department,@mobile,@sex,@company,@intro) 
                end
 
                else
                begin
                  update users_users set displayname=@displayname, staffcode=@staffcode,tel=@tel,fax=@fax, email=@email,title=@title, department=@department,mobile=@mobile, sex=@sex, company=@company, intro=@intro where username=@username
                end
  
               ";
                        }

                        // The username parameter gets the cell as read, not the trimmed text used
                        // in the blank check above.
                        com.Parameters.AddWithValue("@username", item["用户名"]);
                        com.Parameters.AddWithValue("@displayname", item["显示名"]);
                        com.Parameters.AddWithValue("@staffcode", item["员工号"]);
                        com.Parameters.AddWithValue("@tel", item["电话"]);
                        com.Parameters.AddWithValue("@fax", item["传真"]);
                        com.Parameters.AddWithValue("@email", item["邮件"]);
                        com.Parameters.AddWithValue("@title", item["职务"]);
                        com.Parameters.AddWithValue("@department", item["部门"]);
                        com.Parameters.AddWithValue("@mobile", item["私人手机"]);
                        com.Parameters.AddWithValue("@sex", item["性别"]);
                        com.Parameters.AddWithValue("@company", item["公司组织"]);
                        com.Parameters.AddWithValue("@intro", item["自我简介"]);
                        com.ExecuteNonQuery();
                        // The parameters are cleared after each row so the next row can add the
                        // same names again. This includes @password, which only rows with a
                        // password add.
                        com.Parameters.Clear();
                    }
                }

                conn.Close();

                // This gives the encrypted default password to every user whose password is still
                // null, including those inserted above without one.
                strsql = " update users_users set password=@password where password is null ";
                DBHelper.Instance.ExeNonquery(strsql, new SqlParameter[] { new SqlParameter("@password", Helper.Encrypt(Helper.GetWebconfig("default_password"))) });

                if (cb_del.Checked == true)
                {
                    Helper.Result(this, "导入清空了管理员管理员账户，系统将自动建立admin并重置其密码为" + Helper.GetWebconfig("default_password"));
                }
                else
                {
                    Helper.Result(this, "操作成功，如果新用户未设置密码，系统将统一重置为" + Helper.GetWebconfig("default_password"));
                }
            } 
        }
        /// <summary>
        /// Copies dtData into strTableName, mapping each sheet header (list[i][1]) to its column
        /// (list[i][0]). KeepIdentity writes the source uid values instead of generating new ones.
        /// With an empty list no mappings are added, and SqlBulkCopy then matches columns by
        /// position.
        /// </summary>
        public void BulkCopy(string strTableName, DataTable dtData)
        {
            string conString = Helper.GetCon("connectionString");
            DataTable dtAdd = new DataTable();
            using (SqlBulkCopy bulk = new SqlBulkCopy(conString, SqlBulkCopyOptions.KeepIdentity))
            {
                bulk.DestinationTableName= strTableName;

                for (int i = 0; i < list.Count; i++)
                {
                    bulk.ColumnMappings.Add(list[i][1], list[i][0]);
                }

                bulk.WriteToServer(dtData);
                bulk.Close();
            }
        }
    }
}
