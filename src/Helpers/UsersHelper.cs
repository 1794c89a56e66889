/*
 * Every query takes its values through parameters built by P, run either by DBHelper.Instance or
 * on Table's own connection. Passwords are stored as the output of Helper.Encrypt, and Login,
 * GetPwd and UpdateUser all compare or write that form. Login and LoginAd share SignIn, which puts
 * the uid, not the user name, in a persistent forms cookie. Role names link users_roles to
 * users_usersinroles, so renaming or deleting a role rewrites the members' rows first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;

/// <summary>
/// Users, roles and departments: sign-in, profile and role administration.
/// </summary>
public static class UsersHelper
{
    private static SqlParameter P(string name, object value)
    {
        // null becomes DBNull, because a parameter left at null is treated as not supplied rather
        // than as SQL NULL.
        return new SqlParameter(name, value ?? DBNull.Value);
    }

    private static DataTable Table(string sql, params SqlParameter[] parms)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            // A SqlParameter can belong to only one command, so each call needs freshly built
            // parameters.
            cmd.Parameters.AddRange(parms);
            // Fill opens and closes the connection itself; the using block disposes it.
            new SqlDataAdapter(cmd).Fill(dt);
        }
        return dt;
    }

    private static int SignIn(object uid)
    {
        // No matching row gives null or DBNull, which means no cookie and a result of 0.
        if (uid == null || uid == DBNull.Value)
        {
            return 0;
        }
        FormsAuthentication.SetAuthCookie(uid.ToString(), true);
        return Convert.ToInt32(uid);
    }

    /// <summary>
    /// Signs the user in when the password is right; the uid, or 0.
    /// </summary>
    public static int Login(string username, string password)
    {
        object uid = DBHelper.Instance.ExeScalar("select uid from users_users where username=@username and password=@password",
            new SqlParameter[] { P("@username", username), P("@password", Helper.Encrypt(password)) });
        return SignIn(uid);
    }

    /// <summary>
    /// Signs in an account the directory has accepted, adding it to the users when it is new.
    /// </summary>
    public static int LoginAd(string username)
    {
        HttpContext context = HttpContext.Current;
        if (context != null && context.User != null && context.User.Identity is FormsIdentity
            && context.User.Identity.Name == username)
        {
            return UserHelper.GetUserId;
        }
        if (username.Contains("\\"))
        {
            username = username.Substring(username.LastIndexOf('\\') + 1);
        }
        if (username == "")
        {
            return 0;
        }
        // One batch adds the user only when absent, with the display name set to the user name,
        // and then reads the uid either way.
        object uid = DBHelper.Instance.ExeScalar(
            "if not exists(select uid from users_users where username=@username) insert into users_users(username,displayname) values(@username,@username); select uid from users_users where username=@username",
            new SqlParameter[] { P("@username", username) });
        return SignIn(uid);
    }

    public static void Logout()
    {
        FormsAuthentication.SignOut();
        // Abandon runs only when the request has a session.
        if (HttpContext.Current.Session != null)
        {
            HttpContext.Current.Session.Abandon();
        }
    }

    /// <summary>
    /// Sets a new password with a reset code that is at most one day old.
    /// </summary>
    public static bool GetPwd(int uid, string code, string password)
    {
        int display;
        if (!int.TryParse(code, out display))
        {
            return false;
        }
        // getdate()-1 is exactly 24 hours earlier, so a matching code for this uid must have been
        // created within the last day.
        object o = DBHelper.Instance.ExeScalar("select count(*) from users_getpwd where uid=@uid and display=@display and createdate>getdate()-1",
            new SqlParameter[] { P("@uid", uid), P("@display", display) });
        if (Convert.ToInt32(o) == 0)
        {
            return false;
        }
        DBHelper.Instance.ExeNonquery("update users_users set password=@password where uid=@uid",
            new SqlParameter[] { P("@password", Helper.Encrypt(password)), P("@uid", uid) });
        return true;
    }

    public static DataTable GetUserInfoById(int uid)
    {
        return Table("select * from users_users where uid=@uid", P("@uid", uid));
    }

    /// <summary>
    /// Saves a user's profile; an empty password leaves the password as it is.
    /// </summary>
    public static void UpdateUser(int uid, string username, string password, string email, string department, string displayname,
        string tel, string fax, string office, string title, string staffcode, string avtor, string sex, string intro, string mobile, string other)
    {
        string sql = "update users_users set username=@username,email=@email,department=@department,displayname=@displayname,tel=@tel,fax=@fax,"
            + "office=@office,title=@title,staffcode=@staffcode,avtor=@avtor,sex=@sex,intro=@intro,mobile=@mobile";
        List<SqlParameter> ps = new List<SqlParameter> { P("@username", username), P("@email", email), P("@department", department),
            P("@displayname", displayname), P("@tel", tel), P("@fax", fax), P("@office", office), P("@title", title),
            P("@staffcode", staffcode), P("@avtor", avtor), P("@sex", sex), P("@intro", intro), P("@mobile", mobile), P("@uid", uid) };
        // A null or empty password adds no password clause, so the stored password stays.
        if (!string.IsNullOrEmpty(password))
        {
            sql += ",password=@password";
            ps.Add(P("@password", Helper.Encrypt(password)));
        }
        // The where clause comes last so that the optional password clause can go before it.
        DBHelper.Instance.ExeNonquery(sql + " where uid=@uid", ps.ToArray());
    }

    /// <summary>
    /// Users whose name, display name, staff code or department holds the key.
    /// </summary>
    public static DataSet GetAllUsers(string key)
    {
        DataSet ds = new DataSet();
        ds.Tables.Add(Table("select * from users_users where username like @key or displayname like @key or staffcode like @key or department like @key order by uid",
            P("@key", "%" + key + "%")));
        return ds;
    }

    public static void BindDept(DropDownList ddl)
    {
        BindDept(ddl, true);
    }

    /// <summary>
    /// The departments, text and value the name, after an item "all" with the value "" when asked.
    /// </summary>
    public static void BindDept(DropDownList ddl, bool all)
    {
        ddl.Items.Clear();
        if (all)
        {
            // The "all" item goes first with the empty value; LngHelper.IsEn chooses its text.
            ddl.Items.Add(new ListItem(LngHelper.IsEn ? "All" : "全部", ""));
        }
        foreach (DataRow row in Table("select catname from users_dept order by orderid,id").Rows)
        {
            ddl.Items.Add(new ListItem(row["catname"].ToString(), row["catname"].ToString()));
        }
    }

    public static DataTable GetAllRoles()
    {
        return Table("select * from users_roles order by roleid");
    }

    /// <summary>
    /// The user's roles, each followed by ';'.
    /// </summary>
    public static string GetUserRolesString(int uid)
    {
        string roles = "";
        foreach (DataRow row in Table("select rolename from users_usersinroles where uid=@uid order by id", P("@uid", uid)).Rows)
        {
            // Roles Admin and Sales give "Admin;Sales;", and no roles give an empty string.
            roles += row["rolename"] + ";";
        }
        return roles;
    }

    public static void UpdateUserRoles(int uid, string[] roles)
    {
        // The user's rows are replaced: all are deleted, then each role is inserted by its own
        // statement. An empty array leaves none, and a repeated name is inserted twice.
        DBHelper.Instance.ExeNonquery("delete from users_usersinroles where uid=@uid", new SqlParameter[] { P("@uid", uid) });
        foreach (string role in roles)
        {
            DBHelper.Instance.ExeNonquery("insert into users_usersinroles(uid,rolename) values(@uid,@rolename)",
                new SqlParameter[] { P("@uid", uid), P("@rolename", role) });
        }
    }

    public static void CreateRoles(string rolename)
    {
        // New roles are saved with issystem 0.
        DBHelper.Instance.ExeNonquery("insert into users_roles(rolename,issystem) values(@rolename,0)", new SqlParameter[] { P("@rolename", rolename) });
    }

    /// <summary>
    /// Renames a role, and its members' rows with it.
    /// </summary>
    public static void UpdateRoles(int roleid, string rolename)
    {
        // Member rows are renamed first, while users_roles still holds the old name the subquery
        // looks up; swapping the statements would match nothing.
        DBHelper.Instance.ExeNonquery(
            "update users_usersinroles set rolename=@rolename where rolename=(select rolename from users_roles where roleid=@roleid); update users_roles set rolename=@rolename where roleid=@roleid",
            new SqlParameter[] { P("@rolename", rolename), P("@roleid", roleid) });
    }

    public static void DeleteRoles(int roleid)
    {
        // Members are removed first for the same reason: the subquery needs the role row to find
        // the name.
        DBHelper.Instance.ExeNonquery(
            "delete from users_usersinroles where rolename=(select rolename from users_roles where roleid=@roleid); delete from users_roles where roleid=@roleid",
            new SqlParameter[] { P("@roleid", roleid) });
    }
}
