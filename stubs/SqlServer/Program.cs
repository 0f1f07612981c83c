// Stand-in for SQL Server, which cannot be had here. Listens on 127.0.0.1 and speaks just the TDS
// that SqlClient uses; storage and queries are SQLite's (Database.cs).
// Usage: SqlServer <port> <database file> [<install script> <databaseOwner> <objectQualifier>]
// Given an install script and a new database file, it plays DNN's installer: it replaces the
// {databaseOwner} and {objectQualifier} tokens and runs each batch of the script once.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Program
{
    static void Main(string[] args)
    {
        bool isNew = !File.Exists(args[1]);
        var database = new Database(args[1]);
        if (isNew && args.Length > 2)
        {
            database.Install(File.ReadAllText(args[2]), args[3], args[4]);
        }

        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client, database).Run()) { IsBackground = true }.Start();
        }
    }
}
