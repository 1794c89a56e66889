using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

/// <summary>
/// Messages, settings (web.config and ~/app_data), mail and form helpers shared by every page.
/// </summary>
public static class Helper
{
    #region 提示信息

    private static string AlertScript(string msg, string url)
    {
        string js = "alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');";
        if (!string.IsNullOrEmpty(url))
        {
            js += "location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';";
        }
        return js;
    }

    /// <summary>
    /// Shows the message when the page loads in the browser, then goes on to url when one is given.
    /// </summary>
    public static void Result(Page page, string msg)
    {
        Result(page, msg, null);
    }

    public static void Result(Page page, string msg, string url)
    {
        page.ClientScript.RegisterStartupScript(page.GetType(), Guid.NewGuid().ToString(), AlertScript(msg, url), true);
    }

    /// <summary>
    /// As Result, also inside an UpdatePanel's partial postback.
    /// </summary>
    public static void ResultAjax(Page page, string msg)
    {
        ResultAjax(page, msg, null);
    }

    public static void ResultAjax(Page page, string msg, string url)
    {
        // Mono's ScriptManager registers nothing for a page that has no ScriptManager.
        if (ScriptManager.GetCurrent(page) == null)
        {
            Result(page, msg, url);
            return;
        }
        ScriptManager.RegisterStartupScript(page, page.GetType(), Guid.NewGuid().ToString(), AlertScript(msg, url), true);
    }

    /// <summary>
    /// Shows the message, then loads the page again so that it shows what was saved.
    /// </summary>
    public static void ResultRefresh(Page page, string msg)
    {
        page.ClientScript.RegisterStartupScript(page.GetType(), Guid.NewGuid().ToString(),
            AlertScript(msg, null) + "location.replace(location.href);", true);
    }

    #endregion

    /// <summary>
    /// Drops the cached items whose keys start with the prefix.
    /// </summary>
    public static void Refresh(string prefix)
    {
        List<string> keys = new List<string>();
        foreach (DictionaryEntry item in HttpRuntime.Cache)
        {
            if (item.Key.ToString().StartsWith(prefix))
            {
                keys.Add(item.Key.ToString());
            }
        }
        foreach (string key in keys)
        {
            HttpRuntime.Cache.Remove(key);
        }
    }

    #region 配置

    /// <summary>
    /// An appSettings value of web.config; null when the key is missing.
    /// </summary>
    public static string GetWebconfig(string key)
    {
        return WebConfigurationManager.AppSettings[key];
    }

    /// <summary>
    /// Writes (or adds) an appSettings value into ~/web.config.
    /// </summary>
    public static void UpdateWebconfig(string key, string value)
    {
        string path = HttpContext.Current.Server.MapPath("~/web.config");
        XmlDocument doc = new XmlDocument();
        doc.PreserveWhitespace = true;
        doc.Load(path);
        XmlElement settings = (XmlElement)doc.SelectSingleNode("/configuration/appSettings");
        XmlElement add = (XmlElement)settings.SelectSingleNode("add[@key='" + key + "']");
        if (add == null)
        {
            add = doc.CreateElement("add");
            add.SetAttribute("key", key);
            settings.AppendChild(add);
        }
        add.SetAttribute("value", value);
        using (XmlTextWriter writer = new XmlTextWriter(path, new UTF8Encoding(false)))
        {
            doc.Save(writer);
        }
        ConfigurationManager.RefreshSection("appSettings");
    }

    /// <summary>
    /// Reads an xml file of the site, such as ~/app_data/email.xml.
    /// </summary>
    public static DataSet Readxml(string path)
    {
        DataSet ds = new DataSet();
        ds.ReadXml(HttpContext.Current.Server.MapPath(path));
        return ds;
    }

    /// <summary>
    /// The name/value rows of a settings file under ~/app_data.
    /// </summary>
    public static DataTable ReadConfigXml(string path)
    {
        return Readxml(path).Tables[0];
    }

    public static object ReadConfigValue(DataTable dt, string name)
    {
        foreach (DataRow row in dt.Rows)
        {
            if (row[0].ToString() == name)
            {
                return row["value"];
            }
        }
        return null;
    }

    public static bool IsSendmail
    {
        get { return GetWebconfig("issendmail") == "1"; }
    }

    /// <summary>
    /// Sign-in against Active Directory instead of the users' passwords.
    /// </summary>
    public static bool IsUseAd
    {
        get { return GetWebconfig("isusead") == "1"; }
    }

    public static string GetCon()
    {
        return GetCon("connectionString");
    }

    public static string GetCon(string name)
    {
        return WebConfigurationManager.ConnectionStrings[name].ConnectionString;
    }

    #endregion

    #region 邮件

    /// <summary>
    /// Sends by SMTP when isusenetsendmail is 1, else through Exchange Web Services.
    /// </summary>
    public static void Sendmail(string to, string subject, string body)
    {
        if (GetWebconfig("isusenetsendmail") == "1")
        {
            SendmailViaNet(to, subject, body);
        }
        else
        {
            SendmailViaEWS(to, subject, body);
        }
    }

    private static List<string> SplitEmail(string list)
    {
        List<string> result = new List<string>();
        foreach (string item in (list ?? "").Split(new char[] { ';', ',', '；', '，' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string mail = item.Trim();
            if (mail != "" && !result.Exists(m => string.Equals(m, mail, StringComparison.OrdinalIgnoreCase)))
            {
                result.Add(mail);
            }
        }
        return result;
    }

    /// <summary>
    /// A recipient list joined by ';', without empty entries or repeats.
    /// </summary>
    public static string FormatEmail(string list)
    {
        return string.Join(";", SplitEmail(list).ToArray());
    }

    private static string MailSetting(DataTable dt, string name)
    {
        object o = ReadConfigValue(dt, name);
        return o == null ? "" : o.ToString();
    }

    public static void SendmailViaNet(string to, string subject, string body)
    {
        DataTable dt = ReadConfigXml("~/app_data/email.xml");
        MailMessage message = new MailMessage();
        message.From = new MailAddress(MailSetting(dt, "mail"), MailSetting(dt, "friendlyname"), Encoding.UTF8);
        foreach (string mail in SplitEmail(to))
        {
            message.To.Add(mail);
        }
        if (message.To.Count == 0)
        {
            return;
        }
        message.Subject = subject;
        message.SubjectEncoding = Encoding.UTF8;
        message.Body = body;
        message.BodyEncoding = Encoding.UTF8;
        message.IsBodyHtml = true;

        SmtpClient client = new SmtpClient(MailSetting(dt, "smtp"), int.Parse(MailSetting(dt, "port")));
        client.EnableSsl = MailSetting(dt, "isssl") == "1";
        if (MailSetting(dt, "username") != "")
        {
            client.Credentials = new NetworkCredential(MailSetting(dt, "username"), MailSetting(dt, "password"));
        }
        client.Send(message);
    }

    /// <summary>
    /// Sends through Exchange Web Services: a CreateItem request that sends the message and keeps a copy.
    /// </summary>
    public static void SendmailViaEWS(string to, string subject, string body)
    {
        DataTable dt = ReadConfigXml("~/app_data/email.xml");
        List<string> mails = SplitEmail(to);
        if (mails.Count == 0)
        {
            return;
        }
        StringBuilder recipients = new StringBuilder();
        foreach (string mail in mails)
        {
            recipients.Append("<t:Mailbox><t:EmailAddress>" + SecurityElement(mail) + "</t:EmailAddress></t:Mailbox>");
        }
        string soap = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
            + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\""
            + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\""
            + " xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">"
            + "<soap:Header><t:RequestServerVersion Version=\"" + SecurityElement(MailSetting(dt, "ews_exchangeversion")) + "\"/></soap:Header>"
            + "<soap:Body><m:CreateItem MessageDisposition=\"SendAndSaveCopy\">"
            + "<m:SavedItemFolderId><t:DistinguishedFolderId Id=\"sentitems\"/></m:SavedItemFolderId>"
            + "<m:Items><t:Message>"
            + "<t:Subject>" + SecurityElement(subject) + "</t:Subject>"
            + "<t:Body BodyType=\"HTML\">" + SecurityElement(body) + "</t:Body>"
            + "<t:ToRecipients>" + recipients + "</t:ToRecipients>"
            + "<t:From><t:Mailbox><t:EmailAddress>" + SecurityElement(MailSetting(dt, "ews_mail")) + "</t:EmailAddress></t:Mailbox></t:From>"
            + "</t:Message></m:Items></m:CreateItem></soap:Body></soap:Envelope>";

        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MailSetting(dt, "ews_exchangewebservice"));
        request.Method = "POST";
        request.ContentType = "text/xml; charset=utf-8";
        request.Credentials = new NetworkCredential(MailSetting(dt, "ews_username"), MailSetting(dt, "ews_password"), MailSetting(dt, "ews_domain"));
        byte[] data = Encoding.UTF8.GetBytes(soap);
        using (Stream stream = request.GetRequestStream())
        {
            stream.Write(data, 0, data.Length);
        }
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
        {
            string result = reader.ReadToEnd();
            if (result.Contains("ResponseClass=\"Error\""))
            {
                throw new Exception("Exchange: " + result);
            }
        }
    }

    private static string SecurityElement(string text)
    {
        return System.Security.SecurityElement.Escape(text ?? "");
    }

    #endregion

    #region 表单

    /// <summary>
    /// Times of day in half hours, text and value "HH:mm".
    /// </summary>
    public static void FillTimes(DropDownList ddl)
    {
        ddl.Items.Clear();
        for (int m = 0; m < 24 * 60; m += 30)
        {
            string t = (m / 60).ToString("00") + ":" + (m % 60).ToString("00");
            ddl.Items.Add(new ListItem(t, t));
        }
    }

    /// <summary>
    /// The years from three before to three after this one.
    /// </summary>
    public static void InitYear(DropDownList ddl)
    {
        ddl.Items.Clear();
        for (int y = DateTime.Now.Year - 3; y <= DateTime.Now.Year + 3; y++)
        {
            ddl.Items.Add(new ListItem(y.ToString(), y.ToString()));
        }
    }

    /// <summary>
    /// The integers of a comma list joined by ',' ("a,12,,7," gives "12,7"); "" when none.
    /// </summary>
    public static string FormatIds(string ids)
    {
        List<string> result = new List<string>();
        foreach (string item in (ids ?? "").Split(','))
        {
            int id;
            if (int.TryParse(item.Trim(), out id))
            {
                result.Add(id.ToString());
            }
        }
        return string.Join(",", result.ToArray());
    }

    /// <summary>
    /// The absolute url of a path under the module's root (AppHelper.GetAppPath).
    /// </summary>
    public static string GetFullUrl(string url)
    {
        HttpRequest request = HttpContext.Current.Request;
        return request.Url.GetLeftPart(UriPartial.Authority) + AppHelper.GetAppPath() + url;
    }

    /// <summary>
    /// The stored form of a password.
    /// </summary>
    public static string Encrypt(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(Encoding.Unicode.GetBytes(text)));
        }
    }

    #endregion
}
