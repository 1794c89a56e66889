/*
 * Every overload ends in the last one, which inserts a row with isprocess 0 and the server's
 * current time. The shorter overloads pass "0" for both from and to ids, and the first also passes
 * an empty user name.
 */
using System;
using System.Data.SqlClient;

/// <summary>
/// Writes the approval log, appform_log: a row with toid and isprocess=0 waits for that user.
/// </summary>
public static class LogHelper
{
    public static void InsertLog(string appid, string contents, string title, AppType apptype)
    {
        InsertLog(appid, "", contents, title, "0", "0", apptype);
    }

    public static void InsertLog(string appid, string username, string contents, string title, AppType apptype)
    {
        InsertLog(appid, username, contents, title, "0", "0", apptype);
    }

    public static void InsertLog(string appid, string username, string contents, string title, string fromid, string toid, AppType apptype)
    {
        // The type is stored by its enum name.
        DBHelper.Instance.ExeNonquery(
            "insert into appform_log(appid,apptype,username,contents,title,fromid,toid,isprocess,createdate) values(@appid,@apptype,@username,@contents,@title,@fromid,@toid,0,getdate())",
            new SqlParameter[] {
                new SqlParameter("@appid", Id(appid)),
                new SqlParameter("@apptype", apptype.ToString()),
                new SqlParameter("@username", (object)username ?? DBNull.Value),
                new SqlParameter("@contents", (object)contents ?? DBNull.Value),
                new SqlParameter("@title", (object)title ?? DBNull.Value),
                new SqlParameter("@fromid", Id(fromid)),
                new SqlParameter("@toid", Id(toid)) });
    }

    private static object Id(string id)
    {
        int i;
        // Text that is not an integer, null included, is stored as NULL, while "0" is stored as 0.
        return int.TryParse(id, out i) ? (object)i : DBNull.Value;
    }
}
