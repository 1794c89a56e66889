/*
 * Sends a text message to the given recipients in two HTTP calls, reloading the API base, corp id,
 * secret and agent id from the XML config each time. It first fetches an access token with a GET,
 * then POSTs the message as JSON with that token and throws if the reply's errcode is not zero.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml;
using _MsgNS;

/// <summary>
/// WeChat Work text notices, with the settings in ~/app_data/qywx_config.xml.
/// </summary>
public static class WxHelper
{
    public static void SendNotice(string touser, string message)
    {
        XmlDocument config = new XmlDocument();
        config.Load(HttpContext.Current.Server.MapPath("~/app_data/qywx_config.xml"));
        // The trailing '/' is trimmed because the paths appended below start with '/', which would
        // otherwise give a double slash.
        string api = config.SelectSingleNode("//apiurl").InnerText.TrimEnd('/');
        string corpid = config.SelectSingleNode("//corpid").InnerText;
        string corpsecret = config.SelectSingleNode("//corpsecret").InnerText;

        JavaScriptSerializer json = new JavaScriptSerializer();
        string token = json.Deserialize<TokenResult>(Request(api + "/cgi-bin/gettoken?corpid=" + HttpUtility.UrlEncode(corpid)
            + "&corpsecret=" + HttpUtility.UrlEncode(corpsecret), null)).access_token;

        _Msg msg = new _Msg();
        msg.touser = touser;
        // int.Parse throws a FormatException when the agentid text is not a whole number, and then
        // the message is never sent.
        msg.agentid = int.Parse(config.SelectSingleNode("//agentid").InnerText);
        msg.text = new _content();
        msg.text.content = message;
        string result = Request(api + "/cgi-bin/message/send?access_token=" + HttpUtility.UrlEncode(token), json.Serialize(msg));
        // The send reply is read with TokenResult too, since only errcode and errmsg are needed
        // from it.
        TokenResult answer = json.Deserialize<TokenResult>(result);
        if (answer.errcode != 0)
        {
            throw new Exception("WeChat Work: " + answer.errmsg);
        }
    }

    private class TokenResult
    {
        public int errcode;
        public string errmsg;
        public string access_token;
    }

    private static string Request(string url, string body)
    {
        using (WebClient client = new WebClient())
        {
            client.Encoding = Encoding.UTF8;
            // A null body selects a GET; otherwise UploadString POSTs the body as UTF-8 JSON.
            if (body == null)
            {
                return client.DownloadString(url);
            }
            client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
            return client.UploadString(url, body);
        }
    }
}
