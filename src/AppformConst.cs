/*
 * Public static fields hold role-group names, several as semicolon-separated lists, one field per
 * level of access.
 */
using System.Web;

/// <summary>
/// 请假用户组
/// </summary>
public class AppLeaveConst
{
    public AppLeaveConst()
    {
    }

    public static string Admin = "administrators";
    //编辑
    public static string PowerUser = "administrators;hr operator;hr manager;powerusers";
    //审核
    public static string Audit = "administrators;hr operator;hr manager;powerusers;manager;supervisor";

}

public class AppformConst
{
    public AppformConst()
    {
	}
    public static string Admin = "administrators";
    /// <summary>
    /// Unlike AppLeaveConst.PowerUser, this list also takes in the supervisor, manager and general
    /// manager groups.
    /// </summary>
    public static string PowerUser = "administrators;hr operator;hr manager;poweruser;supervisor;manager;general manager;supervisor";
}
