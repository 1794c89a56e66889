using System;
using System.Data;
using System.Data.SqlClient;

namespace Appform.Tests
{
    /// <summary>
    /// Rows the tests start from, written with the program's own DBHelper in the site's domain.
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

        public static DataRow Row(string sql)
        {
            DataTable dt = DBHelper.Instance.ExeDataSet(sql).Tables[0];
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }
    }
}
