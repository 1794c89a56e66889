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
                try
                {
                    // Binds with the account and reads the entry (Mono does not implement NativeObject).
                    entry.RefreshCache();
                    return true;
                }
                finally
                {
                    // Mono's LDAP client takes the process down when the connection is closed while its reader
                    // thread is still taking the last reply in: let it settle first.
                    System.Threading.Thread.Sleep(50);
                }
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
