/// <summary>
/// Rights of the signed-in user.
/// </summary>
public static class R
{
    public static bool IsAdmin
    {
        get { return UserHelper.IsInRole(AppformConst.Admin); }
    }
}
