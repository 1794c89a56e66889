// Stand-in for SQL Server: loads --init T-SQL scripts into a new SQLite file, then serves TDS on 127.0.0.1.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using SqlServerStandIn;

// Reads the port and file, rebuilds the database from any init scripts split at GO lines, then
// gives each accepted client its own background thread.
if (args.Length < 2 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: SqlServer <port> <dbfile> [--init file.sql ...]");
    return 2;
}
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
string dbFile = Path.GetFullPath(args[1]);
var inits = new List<string>();
for (int i = 2; i < args.Length; i++)
{
    if (args[i] == "--init") { continue; }
    inits.Add(args[i]);
}
if (inits.Count > 0)
{
    foreach (string suffix in new[] { "", "-wal", "-shm", "-journal" }) { File.Delete(dbFile + suffix); }
}

using (var setup = new Session(dbFile))
{
    setup.InitializeFile();
    foreach (string file in inits)
    {
        string[] batches = Regex.Split(File.ReadAllText(file), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        for (int b = 0; b < batches.Length; b++)
        {
            if (batches[b].Trim().Length == 0) { continue; }
            try
            {
                setup.ExecuteBatch(batches[b], null, new DiscardResults());
            }
            catch (TsqlException e)
            {
                Console.Error.WriteLine(file + ": batch " + (b + 1) + ": " + e.Message);
                return 1;
            }
        }
    }
}

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("listening on 127.0.0.1:" + port);
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    client.NoDelay = true;
    var connection = new TdsConnection(client, dbFile);
    new Thread(connection.Run) { IsBackground = true }.Start();
}

// The results of --init scripts are not shown.
sealed class DiscardResults : IResults
{
    public void ResultSet(List<Col> cols, List<object[]> rows)
    {
    }

    public void Done(ushort curCmd, long count)
    {
    }
}
