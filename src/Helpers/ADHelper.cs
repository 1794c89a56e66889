using System;
using System.DirectoryServices;

/// <summary>
/// Active Directory sign-in: an LDAP bind at the address in web.config's ad_path.
/// </summary>
public static class ADHelper
{
    public static bool LoginByAccount(string username, string password)
    {
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            return false;
        }
        try
        {
            using (DirectoryEntry entry = new DirectoryEntry(Helper.GetWebconfig("ad_path"), username, password))
            {
                object bound = entry.NativeObject;
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
