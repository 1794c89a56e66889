// Stand-in for Active Directory as the program's sign-in reaches it (System.DirectoryServices over LDAP): an LDAP v3
// server on 127.0.0.1 that checks simple binds against the accounts given on the command line. As AD does, it takes
// the account's name alone, DOMAIN\name, name@domain or the account's DN; a wrong password gets invalidCredentials
// (49). After a bind it answers searches of the base entry and the accounts; it changes nothing.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

if (args.Length < 4 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: Ldap <port> <base dn, e.g. dc=example,dc=com> <domain, e.g. EXAMPLE> <name:password> ...");
    return 2;
}
var directory = new LdapDirectory(args[1], args[2], args.Skip(3).Select(a => a.Split(':', 2)).ToList());
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("listening on 127.0.0.1:" + port);
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => new LdapConnection(client, directory).Run()) { IsBackground = true }.Start();
}

/// <summary>
/// The entries: the domain's base, its Users container and one user per account.
/// </summary>
sealed class LdapDirectory
{
    public readonly string Base;
    public readonly string Domain;
    public readonly string DnsDomain;
    public readonly List<Entry> Entries = new List<Entry>();
    private readonly Dictionary<string, (Entry entry, string password)> accounts = new Dictionary<string, (Entry, string)>(StringComparer.OrdinalIgnoreCase);

    public LdapDirectory(string baseDn, string domain, List<string[]> logins)
    {
        Base = baseDn;
        Domain = domain;
        DnsDomain = string.Join(".", Regex.Matches(baseDn, @"dc=([^,]+)", RegexOptions.IgnoreCase).Select(m => m.Groups[1].Value.Trim()));
        Entries.Add(new Entry(baseDn).Add("objectClass", "top", "domain", "domainDNS").Add("dc", DnsDomain.Split('.')[0])
            .Add("name", DnsDomain.Split('.')[0]).Add("distinguishedName", baseDn));
        string users = "CN=Users," + baseDn;
        Entries.Add(new Entry(users).Add("objectClass", "top", "container").Add("cn", "Users").Add("name", "Users").Add("distinguishedName", users));
        foreach (string[] login in logins)
        {
            string name = login[0], dn = "CN=" + name + "," + users;
            // User entries carry only these attributes. AD users also have objectSid, objectGUID
            // and userAccountControl, which searches here find absent.
            Entry e = new Entry(dn).Add("objectClass", "top", "person", "organizationalPerson", "user").Add("cn", name).Add("name", name)
                .Add("sAMAccountName", name).Add("userPrincipalName", name + "@" + DnsDomain).Add("displayName", name).Add("distinguishedName", dn);
            Entries.Add(e);
            accounts[name] = (e, login.Length > 1 ? login[1] : "");
        }
    }

    /// <summary>
    /// The account a bind name names (name, DOMAIN\name, name@domain or DN) when the password is its own; else null.
    /// </summary>
    public Entry Check(string bindName, string password)
    {
        string name = bindName;
        if (name.Contains('\\'))
        {
            string[] parts = name.Split('\\', 2);
            if (!parts[0].Equals(Domain, StringComparison.OrdinalIgnoreCase) && !parts[0].Equals(DnsDomain, StringComparison.OrdinalIgnoreCase)) return null;
            name = parts[1];
        }
        else if (name.Contains('@'))
        {
            string[] parts = name.Split('@', 2);
            if (!parts[1].Equals(DnsDomain, StringComparison.OrdinalIgnoreCase)) return null;
            name = parts[0];
        }
        else if (name.Contains('='))
        {
            Entry byDn = Find(name);
            name = byDn == null ? "" : byDn.First("sAMAccountName") ?? "";
        }
        return accounts.TryGetValue(name, out var account) && password.Length > 0 && account.password == password ? account.entry : null;
    }

    public Entry Find(string dn)
    {
        string key = Entry.Normalize(dn);
        return Entries.FirstOrDefault(e => e.Key == key);
    }
}

sealed class Entry
{
    public readonly string Dn;
    public readonly string Key;
    public readonly List<KeyValuePair<string, List<string>>> Attributes = new List<KeyValuePair<string, List<string>>>();

    public Entry(string dn)
    {
        Dn = dn;
        Key = Normalize(dn);
    }

    public static string Normalize(string dn)
    {
        return Regex.Replace(dn.Trim().ToLowerInvariant(), @"\s*([,=])\s*", "$1");
    }

    public Entry Add(string name, params string[] values)
    {
        Attributes.Add(new KeyValuePair<string, List<string>>(name, values.ToList()));
        return this;
    }

    public List<string> Values(string name)
    {
        return Attributes.FirstOrDefault(a => a.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value;
    }

    public string First(string name)
    {
        return Values(name)?.FirstOrDefault();
    }

    /// <summary>
    /// Whether the entry is at the scope (0 base, 1 one level, 2 subtree) of the base.
    /// </summary>
    public bool InScope(string baseKey, int scope)
    {
        if (scope == 0) return Key == baseKey;
        if (!Key.EndsWith("," + baseKey)) return scope == 2 && Key == baseKey;
        return scope == 2 || !Key.Substring(0, Key.Length - baseKey.Length - 1).Contains(',');
    }
}

/// <summary>
/// One BER element: its tag, its content, and the elements inside a constructed one.
/// </summary>
sealed class Ber
{
    public byte Tag;
    public byte[] Value;

    public List<Ber> Children
    {
        get
        {
            var list = new List<Ber>();
            using var s = new MemoryStream(Value);
            while (s.Position < s.Length) list.Add(Read(s));
            return list;
        }
    }

    public string Text => Encoding.UTF8.GetString(Value);

    public long Number
    {
        get
        {
            long n = Value.Length > 0 && (Value[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in Value) n = (n << 8) | b;
            return n;
        }
    }

    /// <summary>
    /// The next element of the stream; null at its end.
    /// </summary>
    public static Ber Read(Stream s)
    {
        int tag = s.ReadByte();
        if (tag < 0) return null;
        int first = s.ReadByte();
        if (first < 0) return null;
        long length = first;
        if ((first & 0x80) != 0)
        {
            length = 0;
            for (int i = 0; i < (first & 0x7f); i++) length = (length << 8) | (uint)s.ReadByte();
        }
        byte[] value = new byte[length];
        s.ReadExactly(value);
        return new Ber { Tag = (byte)tag, Value = value };
    }

    public static byte[] Make(byte tag, params byte[][] parts)
    {
        byte[] content = parts.SelectMany(p => p).ToArray();
        var result = new List<byte> { tag };
        if (content.Length < 0x80)
        {
            result.Add((byte)content.Length);
        }
        else
        {
            byte[] len = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
            result.Add((byte)(0x80 | len.Length));
            result.AddRange(len);
        }
        result.AddRange(content);
        return result.ToArray();
    }

    public static byte[] Int(long n, byte tag = 0x02)
    {
        var bytes = new List<byte>();
        do
        {
            bytes.Insert(0, (byte)n);
            n >>= 8;
        } while (n != 0 && n != -1);
        if (n == 0 && (bytes[0] & 0x80) != 0) bytes.Insert(0, 0);
        return Make(tag, bytes.ToArray());
    }

    public static byte[] Str(string text, byte tag = 0x04)
    {
        return Make(tag, Encoding.UTF8.GetBytes(text ?? ""));
    }
}

sealed class LdapConnection
{
    private readonly TcpClient client;
    private readonly LdapDirectory directory;
    private Entry boundAs;

    public LdapConnection(TcpClient client, LdapDirectory directory)
    {
        this.client = client;
        this.directory = directory;
    }

    public void Run()
    {
        using (client)
        {
            client.NoDelay = true;
            NetworkStream s = client.GetStream();
            try
            {
                Ber message;
                while ((message = Ber.Read(s)) != null)
                {
                    // Controls after the operation, such as the paged-results control that AD
                    // honours, are ignored, so paged searches get every entry at once and no
                    // paging control comes back.
                    List<Ber> parts = message.Children;
                    long id = parts[0].Number;
                    Ber op = parts[1];
                    if (op.Tag == 0x42) break; // unbind
                    // All the replies to a request go out in one write, as a server sends them at once: Mono's LDAP
                    // client fails when a reply still comes in as it closes the connection.
                    byte[] bytes = Answer(op).SelectMany(reply => Ber.Make(0x30, Ber.Int(id), reply)).ToArray();
                    s.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e) when (e is IOException || e is EndOfStreamException || e is SocketException)
            {
            }
        }
    }

    private static byte[] Result(byte tag, int code, string matched, string message)
    {
        return Ber.Make(tag, Ber.Int(code, 0x0A), Ber.Str(matched), Ber.Str(message));
    }

    private IEnumerable<byte[]> Answer(Ber op)
    {
        switch (op.Tag)
        {
            case 0x60: // bind
                return new[] { Bind(op.Children) };
            case 0x63: // search
                return Search(op.Children);
            case 0x50: // abandon
                return new byte[0][];
            case 0x77: // extended, such as StartTLS
                return new[] { Result(0x78, 2, "", "unsupported extended operation") };
            default: // add, modify, delete, rename, compare: the stand-in changes and compares nothing
                return new[] { Result((byte)(op.Tag == 0x4A ? 0x6B : op.Tag + 1), 50, "", "insufficient access rights") };
        }
    }

    private byte[] Bind(List<Ber> request)
    {
        string name = request[1].Text;
        if (request[2].Tag != 0x80)
        {
            return Result(0x61, 7, "", "only simple binds are supported");
        }
        string password = request[2].Text;
        boundAs = null;
        if (name == "" && password == "")
        {
            Console.WriteLine("bind anonymous: ok");
            return Result(0x61, 0, "", "");
        }
        boundAs = directory.Check(name, password);
        Console.WriteLine("bind " + name + ": " + (boundAs != null ? "ok" : "refused"));
        return boundAs != null
            ? Result(0x61, 0, "", "")
            : Result(0x61, 49, "", "80090308: LdapErr: DSID-0C09042F, comment: AcceptSecurityContext error, data 52e, v4563");
    }

    private IEnumerable<byte[]> Search(List<Ber> request)
    {
        string baseDn = request[0].Text;
        int scope = (int)request[1].Number;
        // The size and time limits in request[3] and request[4] are never read, so every matching
        // entry is sent, where AD stops at the size limit with sizeLimitExceeded.
        bool typesOnly = request[5].Value.Length > 0 && request[5].Value[0] != 0;
        Ber filter = request[6];
        List<string> wanted = request[7].Children.Select(c => c.Text).ToList();
        var replies = new List<byte[]>();

        // AD's root DSE offers many more attributes, such as supportedControl and
        // supportedSASLMechanisms; this one has only the four added below.
        if (baseDn == "" && scope == 0)
        {
            // The root DSE, which AD shows before any bind.
            var root = new Entry("").Add("namingContexts", directory.Base).Add("defaultNamingContext", directory.Base)
                .Add("supportedLDAPVersion", "3", "2").Add("dnsHostName", "dc." + directory.DnsDomain);
            if (Matches(root, filter)) replies.Add(EntryReply(root, wanted, typesOnly));
            replies.Add(Result(0x65, 0, "", ""));
            return replies;
        }
        if (boundAs == null)
        {
            return new[] { Result(0x65, 1, "", "000004DC: LdapErr: DSID-0C090A5C, comment: In order to perform this operation a successful bind must be completed on the connection., data 0, v4563") };
        }
        if (directory.Find(baseDn) == null)
        {
            return new[] { Result(0x65, 32, directory.Base, "0000208D: NameErr: DSID-03100241, problem 2001 (NO_OBJECT)") };
        }
        string baseKey = Entry.Normalize(baseDn);
        foreach (Entry e in directory.Entries)
        {
            if (e.InScope(baseKey, scope) && Matches(e, filter)) replies.Add(EntryReply(e, wanted, typesOnly));
        }
        replies.Add(Result(0x65, 0, "", ""));
        return replies;
    }

    private static byte[] EntryReply(Entry e, List<string> wanted, bool typesOnly)
    {
        bool all = wanted.Count == 0 || wanted.Contains("*");
        var attributes = e.Attributes
            .Where(a => all || wanted.Any(w => w.Equals(a.Key, StringComparison.OrdinalIgnoreCase)))
            .Select(a => Ber.Make(0x30, Ber.Str(a.Key), Ber.Make(0x31, typesOnly ? new byte[0][] : a.Value.Select(v => Ber.Str(v)).ToArray())));
        return Ber.Make(0x64, Ber.Str(e.Dn), Ber.Make(0x30, attributes.ToArray()));
    }

    private static bool Matches(Entry e, Ber filter)
    {
        switch (filter.Tag)
        {
            case 0xA0: return filter.Children.All(f => Matches(e, f));
            case 0xA1: return filter.Children.Any(f => Matches(e, f));
            case 0xA2: return !Matches(e, filter.Children[0]);
            case 0x87: return e.Values(filter.Text) != null;
            case 0xA3:
            case 0xA8:
            {
                List<Ber> c = filter.Children;
                return e.Values(c[0].Text)?.Any(v => v.Equals(c[1].Text, StringComparison.OrdinalIgnoreCase)) == true;
            }
            case 0xA5:
            case 0xA6:
            {
                List<Ber> c = filter.Children;
                int sign = filter.Tag == 0xA5 ? 1 : -1;
                // Values are compared as text ignoring case, so "10" sorts before "9", while AD
                // compares integer attributes by number.
                return e.Values(c[0].Text)?.Any(v => sign * string.Compare(v, c[1].Text, StringComparison.OrdinalIgnoreCase) >= 0) == true;
            }
            case 0xA4:
            {
                List<Ber> c = filter.Children;
                string pattern = "";
                foreach (Ber part in c[1].Children)
                {
                    string text = Regex.Escape(part.Text);
                    pattern += part.Tag == 0x80 ? "^" + text + ".*" : part.Tag == 0x82 ? ".*" + text + "$" : ".*" + text + ".*";
                }
                return e.Values(c[0].Text)?.Any(v => Regex.IsMatch(v, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline)) == true;
            }
            // Extensible matches, such as AD's bitwise matching rules used on userAccountControl,
            // end here and never match.
            default:
                return false;
        }
    }
}
