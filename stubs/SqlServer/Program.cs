// Stand-in for SQL Server: runs the TDS listener on 127.0.0.1 at the given port until killed.
using System;
using System.Threading;

namespace SqlServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            TdsServer server = new TdsServer(args.Length > 0 ? int.Parse(args[0]) : 14330);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
