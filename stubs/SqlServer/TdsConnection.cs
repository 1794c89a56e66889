// Stand-in for SQL Server: the TDS 7.x wire protocol for one client connection (login, SQL batches, RPC, results).
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

sealed class TdsConnection : IResults
{
    const byte PacketBatch = 1, PacketRpc = 3, PacketReply = 4, PacketAttention = 6, PacketTransaction = 14, PacketLogin = 16, PacketPrelogin = 18;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

    // Chinese_PRC_CI_AS: LCID 0x0804, case-insensitive, kana- and width-insensitive; varchar uses code page 936.
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

    readonly TcpClient client;
    readonly Stream stream;
    readonly string dbFile;
    readonly MemoryStream output = new MemoryStream();
    Session session;
    int packetSize = 4096;
    uint tdsVersion = 0x74000004;
    byte packetId;
    bool inRpc;

    public TdsConnection(TcpClient client, string dbFile)
    {
        this.client = client;
        this.dbFile = dbFile;
        stream = new BufferedStream(client.GetStream(), 65536);
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out byte status, out byte[] payload))
            {
                if ((status & 0x18) != 0) { session?.Reset(); }
                switch (type)
                {
                    case PacketPrelogin: PreLogin(); break;
                    case PacketLogin: Login(payload); break;
                    case PacketBatch: Batch(payload); break;
                    case PacketRpc: Rpc(payload); break;
                    case PacketAttention:
                        WriteDone(0xFD, DoneAttention, 0, 0);
                        Flush();
                        break;
                    case PacketTransaction:
                        inRpc = false;
                        // Transaction manager requests are always answered with an
                        // unsupported-feature error here, whereas SQL Server carries out begin,
                        // commit and rollback requests sent this way.
                        Execute(() => throw Translator.Unsupported("transactions"));
                        break;
                    default:
                        return;
                }
            }
        }
        catch (IOException)
        {
        }
        catch (SocketException)
        {
        }
        finally
        {
            session?.Dispose();
            client.Close();
        }
    }

    // ---------------------------------------------------------------- packets

    bool ReadExact(byte[] buf, int count)
    {
        int got = 0;
        while (got < count)
        {
            int n = stream.Read(buf, got, count - got);
            if (n <= 0) { return false; }
            got += n;
        }
        return true;
    }

    bool ReadMessage(out byte type, out byte status, out byte[] payload)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        type = 0;
        status = 0;
        payload = null;
        bool first = true;
        while (true)
        {
            if (!ReadExact(header, 8)) { return false; }
            if (first)
            {
                type = header[0];
                status = header[1];
                first = false;
            }
            int len = header[2] << 8 | header[3];
            var data = new byte[Math.Max(0, len - 8)];
            if (!ReadExact(data, data.Length)) { return false; }
            body.Write(data, 0, data.Length);
            if ((header[1] & 1) != 0) { break; }
        }
        payload = body.ToArray();
        return true;
    }

    void Flush(byte type = PacketReply)
    {
        byte[] data = output.ToArray();
        output.SetLength(0);
        int max = packetSize - 8;
        int pos = 0;
        var header = new byte[8];
        do
        {
            int n = Math.Min(max, data.Length - pos);
            bool last = pos + n >= data.Length;
            header[0] = type;
            header[1] = (byte)(last ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(2), (ushort)(n + 8));
            // Every reply packet carries SPID 51, whereas SQL Server puts the session's own SPID
            // in these two header bytes.
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(4), 51);
            header[6] = ++packetId;
            header[7] = 0;
            stream.Write(header, 0, 8);
            stream.Write(data, pos, n);
            pos += n;
        }
        while (pos < data.Length);
        stream.Flush();
    }

    void U8(int v) => output.WriteByte((byte)v);

    void U16(int v)
    {
        Span<byte> b = stackalloc byte[2];
        BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v);
        output.Write(b);
    }

    void I32(int v)
    {
        Span<byte> b = stackalloc byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(b, v);
        output.Write(b);
    }

    void I64(long v)
    {
        Span<byte> b = stackalloc byte[8];
        BinaryPrimitives.WriteInt64LittleEndian(b, v);
        output.Write(b);
    }

    void Bytes(byte[] b) => output.Write(b, 0, b.Length);

    void BVarChar(string s)
    {
        if (s.Length > 255) { s = s.Substring(0, 255); }
        U8(s.Length);
        Bytes(Encoding.Unicode.GetBytes(s));
    }

    void UsVarChar(string s)
    {
        if (s.Length > 4000) { s = s.Substring(0, 4000); }
        U16(s.Length);
        Bytes(Encoding.Unicode.GetBytes(s));
    }

    // Writes a token whose body starts with a 2-byte length.
    void Token(byte token, Action body)
    {
        U8(token);
        long lenPos = output.Position;
        U16(0);
        long start = output.Position;
        body();
        long end = output.Position;
        output.Position = lenPos;
        U16((int)(end - start));
        output.Position = end;
    }

    void WriteDone(byte token, ushort status, ushort cmd, long count)
    {
        U8(token);
        U16(status);
        U16(cmd);
        I64(count);
    }

    void WriteError(int number, string message)
    {
        Token(0xAA, () =>
        {
            I32(number);
            U8(1);
            U8(16);
            UsVarChar(message);
            BVarChar("STANDIN");
            BVarChar("");
            I32(1);
        });
    }

    void EnvChange(byte type, string newValue, string oldValue)
    {
        Token(0xE3, () =>
        {
            U8(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        });
    }

    // ---------------------------------------------------------------- login

    void PreLogin()
    {
        // The client's PRELOGIN payload is never read, and the reply always gives encryption value
        // 2 (not supported) and MARS off. SQL Server instead negotiates these options with the
        // client and normally wraps the login exchange in TLS.
        var options = new (byte Token, byte[] Value)[]
        {
            (0, new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }),
            (1, new byte[] { 2 }),
            (2, new byte[] { 0 }),
            (3, new byte[0]),
            (4, new byte[] { 0 })
        };
        int offset = options.Length * 5 + 1;
        foreach (var (token, value) in options)
        {
            U8(token);
            U8(offset >> 8);
            U8(offset & 0xFF);
            U8(value.Length >> 8);
            U8(value.Length & 0xFF);
            offset += value.Length;
        }
        U8(0xFF);
        foreach (var (_, value) in options) { Bytes(value); }
        Flush();
    }

    static string LoginString(byte[] p, int at)
    {
        int offset = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at));
        int length = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at + 2));
        return length == 0 ? "" : Encoding.Unicode.GetString(p, offset, length * 2);
    }

    void Login(byte[] p)
    {
        tdsVersion = BinaryPrimitives.ReadUInt32LittleEndian(p.AsSpan(4));
        int requested = (int)BinaryPrimitives.ReadUInt32LittleEndian(p.AsSpan(8));
        // The user name and password in the login record are never read, so every login succeeds,
        // whereas SQL Server checks credentials. The session always opens dbFile, and the
        // requested database name only appears in the ENVCHANGE reply.
        string database = LoginString(p, 68);
        if (database.Length == 0) { database = "master"; }
        session = new Session(dbFile);
        EnvChange(1, database, "master");
        Token(0xE3, () =>
        {
            U8(7);
            U8(Collation.Length);
            Bytes(Collation);
            U8(0);
        });
        EnvChange(2, "us_english", "");
        Token(0xAD, () =>
        {
            U8(1);
            var v = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(v, tdsVersion);
            Bytes(v);
            BVarChar("SQL Server stand-in");
            Bytes(new byte[] { 16, 0, 0x07, 0xD0 });
        });
        int size = requested >= 512 && requested <= 32767 ? requested : 4096;
        EnvChange(4, size.ToString(CultureInfo.InvariantCulture), "4096");
        WriteDone(0xFD, 0, 0, 0);
        Flush();
        packetSize = size;
    }

    // ---------------------------------------------------------------- requests

    int SkipAllHeaders(byte[] p)
    {
        if (tdsVersion >= 0x72000000 && p.Length >= 4)
        {
            uint total = BinaryPrimitives.ReadUInt32LittleEndian(p);
            if (total >= 4 && total <= p.Length) { return (int)total; }
        }
        return 0;
    }

    void Batch(byte[] p)
    {
        int pos = SkipAllHeaders(p);
        string text = Encoding.Unicode.GetString(p, pos, p.Length - pos);
        inRpc = false;
        Execute(() => session.ExecuteBatch(text, null, this));
    }

    void Rpc(byte[] p)
    {
        var r = new TdsReader(p, SkipAllHeaders(p));
        inRpc = true;
        Execute(() =>
        {
            while (!r.End)
            {
                int nameLen = r.U16();
                string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "procedure id") : r.Chars(nameLen);
                r.U16();
                var prms = new List<(string Name, SqlType Type, object Value)>();
                while (!r.End && r.Peek() != 0x80 && r.Peek() != 0xFF) { prms.Add(r.Parameter()); }
                if (!r.End) { r.U8(); }
                string name = proc.Split('.').Last().Trim('[', ']').ToLowerInvariant();
                // sp_executesql is the only procedure that runs. Any other name, or any procedure
                // id other than 10, fails with error 2812, whereas SQL Server runs any procedure
                // that exists.
                if (name == "sp_executesql" && prms.Count > 0)
                {
                    string stmt = prms[0].Value as string ?? "";
                    // The second parameter, the declaration string, is skipped, so each
                    // parameter's type comes only from its own TYPE_INFO. SQL Server instead takes
                    // the parameter types from that declaration.
                    session.ExecuteBatch(stmt, prms.Skip(2), this);
                }
                else
                {
                    throw new TsqlException("stand-in: unsupported T-SQL: remote procedure call " + proc, 2812);
                }
            }
        });
    }

    void Execute(Action action)
    {
        ushort status = 0;
        try
        {
            action();
        }
        catch (TsqlException e)
        {
            WriteError(e.Number, e.Message);
            status = DoneError;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            WriteError(50000, "stand-in: internal error: " + e.Message);
            status = DoneError;
        }
        if (inRpc)
        {
            if (status == 0)
            {
                U8(0x79);
                I32(0);
            }
            WriteDone(0xFE, status, 0, 0);
        }
        else
        {
            WriteDone(0xFD, status, 0, 0);
        }
        Flush();
    }

    // ---------------------------------------------------------------- results

    public void Done(ushort curCmd, long count)
    {
        WriteDone(inRpc ? (byte)0xFF : (byte)0xFD, (ushort)(DoneMore | (count >= 0 ? DoneCount : 0)), curCmd, Math.Max(count, 0));
    }

    public void ResultSet(List<Col> cols, List<object[]> rows)
    {
        var max = new bool[cols.Count];
        for (int i = 0; i < cols.Count; i++)
        {
            foreach (var row in rows)
            {
                if (row[i] is string s && s.Length > 4000) { max[i] = true; }
            }
        }
        U8(0x81);
        U16(cols.Count);
        for (int i = 0; i < cols.Count; i++)
        {
            I32(0);
            // Every column is flagged as nullable with user type 0, whereas SQL Server reports
            // each column's real nullability and user type.
            U16(0x0001);
            TypeInfo(cols[i].Type, max[i]);
            BVarChar(cols[i].Name);
        }
        foreach (var row in rows)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) { Value(cols[i].Type, max[i], row[i]); }
        }
    }

    void TypeInfo(SqlType t, bool max)
    {
        switch (t.Name)
        {
            case "tinyint": U8(0x26); U8(1); break;
            case "smallint": U8(0x26); U8(2); break;
            case "int": U8(0x26); U8(4); break;
            case "bigint": U8(0x26); U8(8); break;
            case "bit": U8(0x68); U8(1); break;
            case "float": U8(0x6D); U8(8); break;
            case "real": U8(0x6D); U8(4); break;
            case "decimal": U8(0x6A); U8(17); U8(t.Precision); U8(t.Scale); break;
            case "money":
            case "smallmoney": U8(0x6E); U8(8); break;
            case "datetime": U8(0x6F); U8(8); break;
            case "uniqueidentifier": U8(0x24); U8(16); break;
            // Every type without a case above goes out as nvarchar, including varchar, char, text,
            // date and datetime2. Its maximum length is 8000 bytes, or max when some value in the
            // column exceeds 4000 characters. SQL Server instead sends each column's declared
            // type, length and collation.
            default: U8(0xE7); U16(max ? 0xFFFF : 8000); Bytes(Collation); break;
        }
    }

    void Value(SqlType t, bool max, object v)
    {
        switch (t.Name)
        {
            case "tinyint":
            case "smallint":
            case "int":
            case "bigint":
            {
                int size = t.Name switch { "tinyint" => 1, "smallint" => 2, "int" => 4, _ => 8 };
                if (v == null) { U8(0); return; }
                U8(size);
                long l = (long)v;
                for (int i = 0; i < size; i++) { U8((int)(l >> (8 * i)) & 0xFF); }
                return;
            }
            case "bit":
                if (v == null) { U8(0); return; }
                U8(1);
                U8((bool)v ? 1 : 0);
                return;
            case "float":
                if (v == null) { U8(0); return; }
                U8(8);
                I64(BitConverter.DoubleToInt64Bits((double)v));
                return;
            case "real":
                if (v == null) { U8(0); return; }
                U8(4);
                I32(BitConverter.SingleToInt32Bits((float)(double)v));
                return;
            case "decimal":
            {
                if (v == null) { U8(0); return; }
                decimal m = (decimal)v;
                BigInteger n = Values.Unscaled(m, t.Scale);
                var mag = new byte[16];
                n.ToByteArray(isUnsigned: true, isBigEndian: false).AsSpan().CopyTo(mag);
                U8(17);
                U8(m < 0 ? 0 : 1);
                Bytes(mag);
                return;
            }
            case "money":
            case "smallmoney":
            {
                if (v == null) { U8(0); return; }
                long l = (long)Math.Round((decimal)v * 10000m, MidpointRounding.AwayFromZero);
                U8(8);
                I32((int)(l >> 32));
                I32((int)(l & 0xFFFFFFFF));
                return;
            }
            case "datetime":
            {
                if (v == null) { U8(0); return; }
                var d = (DateTime)v;
                int days = (d.Date - Epoch1900).Days;
                long ticks = (long)Math.Round(d.TimeOfDay.Ticks / 10000.0 * 0.3, MidpointRounding.AwayFromZero);
                if (ticks >= 25920000)
                {
                    days++;
                    ticks = 0;
                }
                U8(8);
                I32(days);
                I32((int)ticks);
                return;
            }
            case "uniqueidentifier":
                if (v == null) { U8(0); return; }
                U8(16);
                Bytes(((Guid)v).ToByteArray());
                return;
        }
        byte[] data = v == null ? null : Encoding.Unicode.GetBytes((string)v);
        if (!max)
        {
            U16(data == null ? 0xFFFF : data.Length);
            if (data != null) { Bytes(data); }
            return;
        }
        if (data == null)
        {
            I64(-1);
            return;
        }
        I64(data.Length);
        if (data.Length > 0)
        {
            I32(data.Length);
            Bytes(data);
        }
        I32(0);
    }
}

// Reads the parameters of an RPC request.
sealed class TdsReader
{
    static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
    static readonly Encoding Ansi = Encoding.GetEncoding(936);
    readonly byte[] p;
    int pos;

    public TdsReader(byte[] p, int pos)
    {
        this.p = p;
        this.pos = pos;
    }

    public bool End => pos >= p.Length;

    public byte Peek() => p[pos];

    public byte U8() => p[pos++];

    public int U16()
    {
        int v = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(pos));
        pos += 2;
        return v;
    }

    int I32()
    {
        int v = BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(pos));
        pos += 4;
        return v;
    }

    byte[] Take(int n)
    {
        var b = p.AsSpan(pos, n).ToArray();
        pos += n;
        return b;
    }

    public string Chars(int n) => Encoding.Unicode.GetString(Take(n * 2));

    long Int(int size)
    {
        long v = 0;
        for (int i = 0; i < size; i++) { v |= (long)p[pos + i] << (8 * i); }
        pos += size;
        return size switch { 1 => v, 2 => (short)v, 4 => (int)v, _ => v };
    }

    byte[] Plp()
    {
        ulong total = BinaryPrimitives.ReadUInt64LittleEndian(p.AsSpan(pos));
        pos += 8;
        if (total == ulong.MaxValue) { return null; }
        var ms = new MemoryStream();
        while (true)
        {
            int chunk = I32();
            if (chunk == 0) { break; }
            ms.Write(p, pos, chunk);
            pos += chunk;
        }
        return ms.ToArray();
    }

    DateTime DateTime8()
    {
        int days = I32();
        uint ticks = (uint)I32();
        return Epoch1900.AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3));
    }

    static DateTime Date3(byte[] b) => new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);

    public (string Name, SqlType Type, object Value) Parameter()
    {
        string name = Chars(U8());
        U8();
        byte type = U8();
        SqlType t;
        object v;
        switch (type)
        {
            case 0x1F: t = SqlType.Int; v = null; break;
            case 0x30: t = new SqlType("tinyint"); v = Int(1); break;
            case 0x34: t = new SqlType("smallint"); v = Int(2); break;
            case 0x38: t = SqlType.Int; v = Int(4); break;
            case 0x7F: t = SqlType.BigInt; v = Int(8); break;
            case 0x32: t = SqlType.Bit; v = (long)(U8() != 0 ? 1 : 0); break;
            case 0x26:
            {
                int size = U8();
                t = size switch { 1 => new SqlType("tinyint"), 2 => new SqlType("smallint"), 8 => SqlType.BigInt, _ => SqlType.Int };
                int len = U8();
                v = len == 0 ? null : Int(len);
                break;
            }
            case 0x68:
            {
                U8();
                t = SqlType.Bit;
                int len = U8();
                v = len == 0 ? null : (object)(long)(U8() != 0 ? 1 : 0);
                break;
            }
            case 0x3B: t = new SqlType("real"); v = (double)BitConverter.Int32BitsToSingle(I32()); break;
            case 0x3E: t = SqlType.Float; v = BitConverter.Int64BitsToDouble(Int(8)); break;
            case 0x6D:
            {
                int size = U8();
                t = size == 4 ? new SqlType("real") : SqlType.Float;
                int len = U8();
                v = len == 0 ? null : len == 4 ? (double)BitConverter.Int32BitsToSingle(I32()) : (object)BitConverter.Int64BitsToDouble(Int(8));
                break;
            }
            case 0x3C: t = SqlType.Money; v = Money(8); break;
            case 0x7A: t = SqlType.Money; v = Money(4); break;
            case 0x6E:
            {
                U8();
                t = SqlType.Money;
                int len = U8();
                v = len == 0 ? null : Money(len);
                break;
            }
            case 0x3D: t = SqlType.DateTime; v = Values.FormatDate(DateTime8()); break;
            case 0x3A: t = SqlType.DateTime; v = Values.FormatDate(Epoch1900.AddDays(U16()).AddMinutes(U16())); break;
            case 0x6F:
            {
                U8();
                t = SqlType.DateTime;
                int len = U8();
                v = len == 0 ? null : len == 4 ? Values.FormatDate(Epoch1900.AddDays(U16()).AddMinutes(U16())) : Values.FormatDate(DateTime8());
                break;
            }
            case 0x6A:
            case 0x6C:
            {
                U8();
                int precision = U8();
                int scale = U8();
                t = SqlType.Decimal(precision, scale);
                int len = U8();
                if (len == 0)
                {
                    v = null;
                    break;
                }
                bool positive = U8() == 1;
                var mag = new BigInteger(Take(len - 1), isUnsigned: true, isBigEndian: false);
                // The magnitude is turned into a double, so digits beyond roughly 15 to 17
                // significant figures are lost, whereas SQL Server keeps decimal parameters exact.
                double d = (double)mag / Math.Pow(10, scale);
                v = positive ? d : -d;
                break;
            }
            case 0x28:
            {
                t = SqlType.Date;
                int len = U8();
                v = len == 0 ? null : Values.FormatDate(Date3(Take(3)));
                break;
            }
            case 0x2A:
            {
                int scale = U8();
                t = new SqlType("datetime2");
                int len = U8();
                if (len == 0)
                {
                    v = null;
                    break;
                }
                var time = Take(len - 3);
                long units = 0;
                for (int i = 0; i < time.Length; i++) { units |= (long)time[i] << (8 * i); }
                var date = Date3(Take(3));
                v = Values.FormatDate(date.AddTicks(units * (long)Math.Pow(10, 7 - scale)));
                break;
            }
            case 0x24:
            {
                U8();
                t = SqlType.Guid;
                int len = U8();
                v = len == 0 ? null : new Guid(Take(16)).ToString("D").ToUpperInvariant();
                break;
            }
            case 0xE7:
            case 0xEF:
            case 0xA7:
            case 0xAF:
            {
                int max = U16();
                // The five collation bytes are skipped, so varchar and text data are always
                // decoded with code page 936, whatever collation the client sends. SQL Server
                // instead decodes them by the collation given with the value.
                Take(5);
                bool unicode = type == 0xE7 || type == 0xEF;
                t = new SqlType(unicode ? "nvarchar" : "varchar", max == 0xFFFF ? -1 : unicode ? max / 2 : max);
                byte[] data;
                if (max == 0xFFFF) { data = Plp(); }
                else
                {
                    int len = U16();
                    data = len == 0xFFFF ? null : Take(len);
                }
                v = data == null ? null : Text(unicode ? Encoding.Unicode.GetString(data) : Ansi.GetString(data));
                break;
            }
            case 0x63:
            case 0x23:
            {
                I32();
                Take(5);
                bool unicode = type == 0x63;
                t = new SqlType(unicode ? "nvarchar" : "varchar", -1);
                int len = I32();
                v = len < 0 ? null : Text(unicode ? Encoding.Unicode.GetString(Take(len)) : Ansi.GetString(Take(len)));
                break;
            }
            default:
                throw new TsqlException("stand-in: unsupported T-SQL: parameter type 0x" + type.ToString("X2"));
        }
        return (name, t, v);
    }

    // A string parameter that holds a date in one of the program's forms is stored like a date.
    static string Text(string s) => Values.NormalizeDateLiteral(s) ?? s;

    double Money(int len)
    {
        if (len == 4) { return I32() / 10000.0; }
        long hi = I32();
        long lo = (uint)I32();
        return (hi << 32 | lo) / 10000.0;
    }
}
