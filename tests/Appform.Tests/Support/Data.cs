using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace Appform.Tests
{
    /// <summary>
    /// Rows the tests start from, written with the program's own DBHelper in the site's domain, and workbooks of rows
    /// for the pages that import them.
    /// </summary>
    public static class Data
    {
        private static int next = Environment.TickCount % 100000;

        /// <summary>
        /// A new employee of the department with the roles given; the uid. The password is 123456.
        /// </summary>
        public static int User(string department, params string[] roles)
        {
            string name = "u" + (++next);
            object uid = DBHelper.Instance.ExeScalar(
                "insert into users_users(username,password,displayname,staffcode,email,department,title) values(@u,@p,@d,@s,@e,@dept,'职员'); select scope_identity()",
                new SqlParameter[] { new SqlParameter("@u", name), new SqlParameter("@p", Helper.Encrypt("123456")), new SqlParameter("@d", "员工" + name),
                    new SqlParameter("@s", "S" + next), new SqlParameter("@e", name + "@example.com"), new SqlParameter("@dept", department) });
            foreach (string role in roles)
            {
                DBHelper.Instance.ExeNonquery("insert into users_usersinroles(uid,rolename) values(@uid,@r)",
                    new SqlParameter[] { new SqlParameter("@uid", Convert.ToInt32(uid)), new SqlParameter("@r", role) });
            }
            DBHelper.Instance.ExeNonquery("if not exists(select id from users_dept where catname=@d) insert into users_dept(catname) values(@d)",
                new SqlParameter[] { new SqlParameter("@d", department) });
            return Convert.ToInt32(uid);
        }

        /// <summary>
        /// The rows of a query on the site's database (in the site's domain or out of it), the values of a row joined by
        /// ':', the rows by ','; of the last result set.
        /// </summary>
        public static string Rows(string sql)
        {
            string cs = System.Xml.Linq.XDocument.Load(Path.Combine(Web.Root, "src", "web.config")).Root.Element("connectionStrings").Element("add").Attribute("connectionString").Value;
            using (SqlConnection con = new SqlConnection(cs))
            {
                DataSet ds = new DataSet();
                new SqlDataAdapter(sql, con).Fill(ds);
                List<string> rows = new List<string>();
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow r in ds.Tables[ds.Tables.Count - 1].Rows)
                    {
                        rows.Add(string.Join(":", Array.ConvertAll(r.ItemArray, v => v.ToString())));
                    }
                }
                return string.Join(",", rows.ToArray());
            }
        }

        public static DataRow Row(string sql)
        {
            DataTable dt = DBHelper.Instance.ExeDataSet(sql).Tables[0];
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// A workbook of one sheet: the head row, then the values row by row (null leaves a cell blank).
        /// </summary>
        public static byte[] Book(string ext, string sheet, string[] head, params object[] values)
        {
            NPOI.SS.UserModel.IWorkbook book = ext == ".xls" ? (NPOI.SS.UserModel.IWorkbook)new NPOI.HSSF.UserModel.HSSFWorkbook() : new NPOI.XSSF.UserModel.XSSFWorkbook();
            NPOI.SS.UserModel.ISheet s = book.CreateSheet(sheet);
            NPOI.SS.UserModel.ICellStyle date = book.CreateCellStyle();
            date.DataFormat = book.CreateDataFormat().GetFormat("yyyy-mm-dd");
            for (int i = 0; i < head.Length + values.Length; i++)
            {
                object v = i < head.Length ? head[i] : values[i - head.Length];
                NPOI.SS.UserModel.IRow row = s.GetRow(i / head.Length) ?? s.CreateRow(i / head.Length);
                if (v is DateTime)
                {
                    row.CreateCell(i % head.Length).SetCellValue((DateTime)v);
                    row.GetCell(i % head.Length).CellStyle = date;
                }
                else if (v is int || v is double)
                {
                    row.CreateCell(i % head.Length).SetCellValue(Convert.ToDouble(v));
                }
                else if (v != null)
                {
                    row.CreateCell(i % head.Length).SetCellValue(v.ToString());
                }
            }
            MemoryStream m = new MemoryStream();
            book.Write(m);
            return m.ToArray();
        }
    }
}
