using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

/// <summary>
/// The signed-in user: Forms authentication with the uid as the user name.
/// </summary>
public static class UserHelper
{
    /// <summary>
    /// The uid of the signed-in user, 0 when nobody is signed in.
    /// </summary>
    public static int GetUserId
    {
        get
        {
            HttpContext context = HttpContext.Current;
            int uid;
            if (context != null && context.User != null && context.User.Identity.IsAuthenticated
                && int.TryParse(context.User.Identity.Name, out uid))
            {
                return uid;
            }
            return 0;
        }
    }

    /// <summary>
    /// The display name of the signed-in user; null when nobody is signed in.
    /// </summary>
    public static string GetUserName
    {
        get
        {
            int uid = GetUserId;
            if (uid <= 0)
            {
                return null;
            }
            object o = DBHelper.Instance.ExeScalar("select displayname from users_users where uid=@uid",
                new SqlParameter[] { new SqlParameter("@uid", uid) });
            return o == null || o == DBNull.Value ? null : o.ToString();
        }
    }

    public static bool IsInRole(string role)
    {
        return IsInAnyRoles(role);
    }

    /// <summary>
    /// Whether the signed-in user holds one of the roles, a list joined by ';'.
    /// </summary>
    public static bool IsInAnyRoles(string roles)
    {
        int uid = GetUserId;
        if (uid <= 0)
        {
            return false;
        }
        string myroles = ";" + UsersHelper.GetUserRolesString(uid).ToLower();
        foreach (string role in roles.Split(';'))
        {
            if (role.Trim() != "" && myroles.Contains(";" + role.Trim().ToLower() + ";"))
            {
                return true;
            }
        }
        return false;
    }
}
