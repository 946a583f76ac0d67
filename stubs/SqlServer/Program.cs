// Stand-in for SQL Server, for running MvePublicService where SQL Server can't be had. It listens
// on 127.0.0.1, speaks the part of TDS that SqlClient uses, and runs the schema's stored procedures
// on a SQLite file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 1433;
            string databaseFile = "MvePublicService.db";
            string schemaFile = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--database": databaseFile = args[i + 1]; break;
                    case "--schema": schemaFile = args[i + 1]; break;
                    default: schemaFile = null; i = args.Length; break;
                }
            }
            if (schemaFile == null || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("usage: SqlServer --schema FILE.sql [--database FILE.db] [--port 1433]");
                return 2;
            }

            var database = new Database(databaseFile, File.ReadAllText(schemaFile));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, database {1}", port, databaseFile);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new TdsSession(client, database).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
