// This program is a stand-in for Microsoft SQL Server, for this project's tests and runs.
// It speaks TDS 7.4 (server side, without TLS) on 127.0.0.1 to the SqlClient of Mono/.NET and
// hands the T-SQL to the engine in Engine/, which runs it on one SQLite file.
// The TDS front end (Program.cs, Tds*.cs) is written from the public protocol description [MS-TDS].
//
// Usage: SqlServerStandIn [--port N] [--db FILE] [--scripts DIR]
//   environment: SQLSTANDIN_PORT (default 14330), SQLSTANDIN_DB (default enterprise.db),
//   SQLSTANDIN_SCRIPTS (the db/ folder, run when the database file is new)
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        string Arg(string name, string env, string dflt)
        {
            int i = Array.IndexOf(args, name);
            if (i >= 0 && i + 1 < args.Length) return args[i + 1];
            var e = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(e) ? dflt : e;
        }
        int port = int.Parse(Arg("--port", "SQLSTANDIN_PORT", "14330"));
        string dbFile = Path.GetFullPath(Arg("--db", "SQLSTANDIN_DB", "enterprise.db"));
        string scripts = Arg("--scripts", "SQLSTANDIN_SCRIPTS", null);
        if (scripts != null) scripts = Path.GetFullPath(scripts);

        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        ISqlEngine engine = new Engine.SqlEngine(dbFile, scripts);

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{port}");
        ushort spid = 51;
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            spid = (ushort)(spid == ushort.MaxValue ? 51 : spid + 1);
            var conn = new TdsConnection(client, engine, spid);
            new Thread(conn.Run) { IsBackground = true, Name = "tds-" + spid }.Start();
        }
    }
}
