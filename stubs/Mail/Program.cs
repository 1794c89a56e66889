// Stand-in for the servers the program sends mail and notices to: an SMTP server, an Exchange Web Services endpoint
// that takes the CreateItem request the program posts (with Basic authentication), and WeChat Work's gettoken and
// message/send endpoints. Each message received is written as one file into the folder given: a "Via:", "From:",
// "To:" (the recipients, joined by "; ") and "Subject:" line, a blank line, then the body.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;

// Starts a loopback SMTP listener whose accept loop runs on a background thread, with one more
// background thread per connection, then serves HTTP on the main thread and hands each request to
// the thread pool. Both paths end in the one shared Mailbox, whose Write takes an interlocked
// counter so that concurrent sessions never get the same file name. Bad arguments end the program
// with code 2; otherwise it runs until it is stopped.
if (args.Length < 3 || !int.TryParse(args[0], out int smtpPort) || !int.TryParse(args[1], out int httpPort))
{
    Console.Error.WriteLine("usage: Mail <smtp port> <http port> <folder>");
    return 2;
}
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
var box = new Mailbox(args[2]);

var smtp = new TcpListener(IPAddress.Loopback, smtpPort);
smtp.Start();
new Thread(() =>
{
    while (true)
    {
        TcpClient client = smtp.AcceptTcpClient();
        new Thread(() => new SmtpSession(client, box).Run()) { IsBackground = true }.Start();
    }
}) { IsBackground = true }.Start();

var http = new HttpListener();
http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
http.Start();
Console.WriteLine("listening: smtp 127.0.0.1:" + smtpPort + ", http 127.0.0.1:" + httpPort + ", messages in " + box.Folder);
var web = new WebEndpoints(box);
while (true)
{
    HttpListenerContext context = http.GetContext();
    ThreadPool.QueueUserWorkItem(_ => web.Handle(context));
}

/// <summary>
/// The folder the messages are written into, one file each.
/// </summary>
sealed class Mailbox
{
    public readonly string Folder;
    private int count;

    public Mailbox(string folder)
    {
        Folder = Path.GetFullPath(folder);
        System.IO.Directory.CreateDirectory(Folder);
    }

    public string Write(string via, string from, IEnumerable<string> to, string subject, string body)
    {
        int n = Interlocked.Increment(ref count);
        string file = Path.Combine(Folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + n.ToString("0000") + "-" + via.Split(' ')[0].ToLowerInvariant() + ".txt");
        string text = "Via: " + via + "\nFrom: " + from + "\nTo: " + string.Join("; ", to) + "\nSubject: " + subject + "\n\n" + body;
        File.WriteAllText(file + ".part", text, new UTF8Encoding(false));
        File.Move(file + ".part", file);
        Console.WriteLine("message " + Path.GetFileName(file) + " to " + string.Join("; ", to));
        return file;
    }
}

/// <summary>
/// One SMTP conversation (RFC 5321): EHLO/HELO, AUTH PLAIN/LOGIN (any account), MAIL, RCPT, DATA, RSET, NOOP, QUIT.
/// </summary>
sealed class SmtpSession
{
    private readonly TcpClient client;
    private readonly Mailbox box;

    public SmtpSession(TcpClient client, Mailbox box)
    {
        this.client = client;
        this.box = box;
    }

    public void Run()
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.Latin1);
            void Say(string line)
            {
                byte[] b = Encoding.ASCII.GetBytes(line + "\r\n");
                stream.Write(b, 0, b.Length);
            }
            try
            {
                Say("220 127.0.0.1 ESMTP stand-in");
                string from = null;
                var to = new List<string>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    string rest = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
                    switch (verb)
                    {
                        case "EHLO":
                            Say("250-127.0.0.1");
                            Say("250-8BITMIME");
                            Say("250 AUTH PLAIN LOGIN");
                            break;
                        case "HELO":
                            Say("250 127.0.0.1");
                            break;
                        // Any AUTH is answered 235 here and the lines sent back are read but never
                        // checked, unlike a real SMTP server, which verifies the credentials and
                        // answers 535 when they are wrong.
                        case "AUTH":
                            if (rest.ToUpperInvariant().StartsWith("LOGIN") && rest.Trim().IndexOf(' ') < 0)
                            {
                                Say("334 VXNlcm5hbWU6");
                                reader.ReadLine();
                                Say("334 UGFzc3dvcmQ6");
                                reader.ReadLine();
                            }
                            else if (rest.Trim().IndexOf(' ') < 0)
                            {
                                Say("334 ");
                                reader.ReadLine();
                            }
                            Say("235 2.7.0 Authentication successful");
                            break;
                        case "MAIL":
                            from = Address(rest);
                            to.Clear();
                            Say("250 2.1.0 OK");
                            break;
                        case "RCPT":
                            if (from == null)
                            {
                                Say("503 5.5.1 MAIL first");
                                break;
                            }
                            to.Add(Address(rest));
                            Say("250 2.1.5 OK");
                            break;
                        case "DATA":
                            if (from == null || to.Count == 0)
                            {
                                Say("503 5.5.1 RCPT first");
                                break;
                            }
                            Say("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            }
                            var mail = new MimePart(Encoding.Latin1.GetBytes(data.ToString()));
                            box.Write("SMTP", from, to, mail.Subject, mail.Text);
                            from = null;
                            to = new List<string>();
                            Say("250 2.0.0 OK queued");
                            break;
                        case "RSET":
                            from = null;
                            to.Clear();
                            Say("250 2.0.0 OK");
                            break;
                        case "NOOP":
                            Say("250 2.0.0 OK");
                            break;
                        case "QUIT":
                            Say("221 2.0.0 Bye");
                            return;
                        // STARTTLS is always refused here, so a client must either send in clear
                        // or fail at this point.
                        case "STARTTLS":
                            Say("454 4.7.0 TLS not available");
                            break;
                        default:
                            Say("502 5.5.2 Command not recognized");
                            break;
                    }
                }
            }
            catch (IOException)
            {
            }
        }
    }

    private static string Address(string arg)
    {
        Match m = Regex.Match(arg, "<([^>]*)>");
        return m.Success ? m.Groups[1].Value : arg.Substring(arg.IndexOf(':') + 1).Trim();
    }
}

/// <summary>
/// A MIME message or part (RFC 2045-2047): its headers, decoded subject, and the text of its first text part.
/// </summary>
sealed class MimePart
{
    private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly byte[] body;

    public MimePart(byte[] raw)
    {
        string text = Encoding.Latin1.GetString(raw);
        int split = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
        string head = split < 0 ? text : text.Substring(0, split);
        body = Encoding.Latin1.GetBytes(split < 0 ? "" : text.Substring(split + 4));
        foreach (string field in Regex.Split(Regex.Replace(head, @"\r\n(?=[ \t])", ""), "\r\n"))
        {
            int colon = field.IndexOf(':');
            if (colon > 0) headers[field.Substring(0, colon).Trim()] = field.Substring(colon + 1).Trim();
        }
    }

    public string Header(string name)
    {
        return headers.TryGetValue(name, out string v) ? v : "";
    }

    public string Subject => DecodeWords(Header("Subject"));

    /// <summary>
    /// Decodes RFC 2047 encoded words (=?charset?B|Q?...?=).
    /// </summary>
    public static string DecodeWords(string value)
    {
        value = Regex.Replace(value, @"\?=\s+=\?", "?==?");
        return Regex.Replace(value, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m =>
        {
            Encoding enc = Encoding.GetEncoding(m.Groups[1].Value);
            byte[] bytes = m.Groups[2].Value.ToUpperInvariant() == "B"
                ? Convert.FromBase64String(m.Groups[3].Value)
                : QuotedPrintable(m.Groups[3].Value.Replace('_', ' '));
            return enc.GetString(bytes);
        });
    }

    private static byte[] QuotedPrintable(string text)
    {
        var bytes = new List<byte>();
        text = Regex.Replace(text, "=\r?\n", "");
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '=' && i + 2 < text.Length && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2]))
            {
                bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
                i += 2;
            }
            else
            {
                bytes.Add((byte)text[i]);
            }
        }
        return bytes.ToArray();
    }

    /// <summary>
    /// The decoded text of the part, or of the first text part of a multipart message.
    /// </summary>
    public string Text
    {
        get
        {
            string type = Header("Content-Type");
            Match boundary = Regex.Match(type, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            string raw = Encoding.Latin1.GetString(body);
            if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) && boundary.Success)
            {
                string[] parts = raw.Split("--" + boundary.Groups[1].Value);
                foreach (string part in parts.Skip(1))
                {
                    if (part.StartsWith("--")) break;
                    var p = new MimePart(Encoding.Latin1.GetBytes(part.TrimStart('\r', '\n')));
                    string t = p.Header("Content-Type");
                    if (t == "" || t.StartsWith("text/", StringComparison.OrdinalIgnoreCase) || t.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                    {
                        return p.Text;
                    }
                }
                return "";
            }
            string transfer = Header("Content-Transfer-Encoding").ToLowerInvariant();
            byte[] bytes = transfer == "base64" ? Convert.FromBase64String(Regex.Replace(raw, @"\s", ""))
                : transfer == "quoted-printable" ? QuotedPrintable(raw)
                : body;
            Match charset = Regex.Match(type, "charset=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            string result = (charset.Success ? Encoding.GetEncoding(charset.Groups[1].Value) : Encoding.UTF8).GetString(bytes);
            return result.EndsWith("\r\n") ? result.Substring(0, result.Length - 2) : result;
        }
    }
}

/// <summary>
/// Exchange Web Services' CreateItem, and WeChat Work's /cgi-bin/gettoken and /cgi-bin/message/send.
/// </summary>
sealed class WebEndpoints
{
    private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    private static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
    private static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";

    private readonly Mailbox box;
    private readonly HashSet<string> tokens = new HashSet<string>();

    public WebEndpoints(Mailbox box)
    {
        this.box = box;
    }

    public void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        string answer, type = "application/json; charset=utf-8";
        int status = 200;
        try
        {
            string path = request.Url.AbsolutePath.ToLowerInvariant();
            string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            // Only the user part of a Basic header is used and the password is never checked, so
            // any account passes, unlike Exchange, which answers 401 to wrong credentials.
            string user = BasicUser(request.Headers["Authorization"]);
            if (path.StartsWith("/ews/") && user == null)
            {
                // Exchange asks for credentials; WeChat Work's endpoints take their token in the query.
                status = 401;
                answer = "";
                response.AddHeader("WWW-Authenticate", "Basic realm=\"EWS\"");
            }
            else if (path.StartsWith("/ews/") && request.HttpMethod == "POST")
            {
                type = "text/xml; charset=utf-8";
                (status, answer) = CreateItem(text, user);
            }
            else if (path == "/cgi-bin/gettoken")
            {
                answer = GetToken(request.QueryString["corpid"], request.QueryString["corpsecret"]);
            }
            else if (path == "/cgi-bin/message/send" && request.HttpMethod == "POST")
            {
                answer = SendMessage(request.QueryString["access_token"], text);
            }
            else
            {
                status = 404;
                answer = "{\"errcode\":404,\"errmsg\":\"not found\"}";
            }
        }
        catch (Exception e)
        {
            status = 500;
            answer = e.Message;
            type = "text/plain; charset=utf-8";
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        response.StatusCode = status;
        response.ContentType = type;
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    /// <summary>
    /// The user of a Basic Authorization header, or null.
    /// </summary>
    private static string BasicUser(string header)
    {
        if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
        return pair.Split(':')[0];
    }

    private static string Envelope(string body)
    {
        return "<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"" + Soap + "\"><s:Body>" + body + "</s:Body></s:Envelope>";
    }

    private static string ItemResponse(string responseClass, string code, string message)
    {
        return "<m:CreateItemResponse xmlns:m=\"" + M + "\" xmlns:t=\"" + T + "\"><m:ResponseMessages>"
            + "<m:CreateItemResponseMessage ResponseClass=\"" + responseClass + "\">"
            + (message != null ? "<m:MessageText>" + System.Security.SecurityElement.Escape(message) + "</m:MessageText>" : "")
            + "<m:ResponseCode>" + code + "</m:ResponseCode><m:Items /></m:CreateItemResponseMessage></m:ResponseMessages></m:CreateItemResponse>";
    }

    /// <summary>
    /// A CreateItem of one or more messages: each message sent is written out; one without recipients is refused as
    /// Exchange refuses it.
    /// </summary>
    private (int, string) CreateItem(string soap, string user)
    {
        XDocument doc;
        try
        {
            doc = XDocument.Parse(soap);
        }
        catch (Exception e)
        {
            return (500, Envelope("<s:Fault><faultcode>s:Client</faultcode><faultstring>" + System.Security.SecurityElement.Escape(e.Message) + "</faultstring></s:Fault>"));
        }
        XElement create = doc.Descendants(M + "CreateItem").FirstOrDefault();
        if (create == null)
        {
            // Every EWS operation other than CreateItem is refused here with a SOAP fault.
            return (500, Envelope("<s:Fault><faultcode>s:Client</faultcode><faultstring>The stand-in serves CreateItem only.</faultstring></s:Fault>"));
        }
        var answers = new StringBuilder();
        foreach (XElement message in create.Element(M + "Items")?.Elements(T + "Message") ?? Enumerable.Empty<XElement>())
        {
            List<string> to = new[] { "ToRecipients", "CcRecipients", "BccRecipients" }
                .SelectMany(r => message.Elements(T + r).Descendants(T + "EmailAddress")).Select(a => a.Value.Trim()).ToList();
            if (to.Count == 0 && (string)create.Attribute("MessageDisposition") != "SaveOnly")
            {
                return (200, Envelope(ItemResponse("Error", "ErrorInvalidRecipients", "At least one recipient isn't valid.")));
            }
            string from = message.Element(T + "From")?.Descendants(T + "EmailAddress").FirstOrDefault()?.Value ?? user;
            box.Write("EWS (user " + user + ")", from, to, (string)message.Element(T + "Subject") ?? "", (string)message.Element(T + "Body") ?? "");
            answers.Append(ItemResponse("Success", "NoError", null));
        }
        return (200, Envelope(answers.ToString()));
    }

    /// <summary>
    /// Any non-empty corpid and corpsecret get a token here, whereas WeChat Work checks them and
    /// returns an error code when they don't match.
    /// </summary>
    private string GetToken(string corpid, string corpsecret)
    {
        if (string.IsNullOrEmpty(corpid)) return "{\"errcode\":41002,\"errmsg\":\"corpid missing\"}";
        if (string.IsNullOrEmpty(corpsecret)) return "{\"errcode\":41004,\"errmsg\":\"corpsecret missing\"}";
        string token = Guid.NewGuid().ToString("N");
        lock (tokens) tokens.Add(token);
        // The reply announces an expiry of 7200 seconds, but tokens are never removed from the
        // set, so here a token stays valid for as long as the process runs.
        return "{\"errcode\":0,\"errmsg\":\"ok\",\"access_token\":\"" + token + "\",\"expires_in\":7200}";
    }

    private string SendMessage(string token, string json)
    {
        lock (tokens)
        {
            if (token == null || !tokens.Contains(token)) return "{\"errcode\":40014,\"errmsg\":\"invalid access_token\"}";
        }
        JsonElement msg = JsonDocument.Parse(json).RootElement;
        string S(JsonElement e, string name) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out JsonElement v) && v.ValueKind != JsonValueKind.Null ? v.ToString() : "";
        if (S(msg, "msgtype") != "text") return "{\"errcode\":40008,\"errmsg\":\"invalid message type\"}";
        string touser = S(msg, "touser"), content = msg.TryGetProperty("text", out JsonElement t) ? S(t, "content") : "";
        if (touser == "" && S(msg, "toparty") == "" && S(msg, "totag") == "") return "{\"errcode\":40031,\"errmsg\":\"invalid user list\"}";
        if (content == "") return "{\"errcode\":41009,\"errmsg\":\"missing content\"}";
        // Only touser is split into recipients on '|'; toparty and totag are accepted but not
        // expanded into members, so a message sent only to a party or a tag is written with no
        // recipients, whereas WeChat Work delivers it to their members.
        box.Write("WeChat Work (agent " + S(msg, "agentid") + ")", "", touser.Split('|', StringSplitOptions.RemoveEmptyEntries), "", content);
        // invaliduser is always empty here: unknown user IDs are never reported as they are by
        // WeChat Work.
        return "{\"errcode\":0,\"errmsg\":\"ok\",\"invaliduser\":\"\"}";
    }
}
