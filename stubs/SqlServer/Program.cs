// A stand-in for Microsoft SQL Server, for running and testing FENMERO on machines without one.
// It listens on 127.0.0.1, answers System.Data.SqlClient in TDS without encryption, loads the
// T-SQL scripts named on its command line and runs each stored procedure's body on an in-memory
// SQLite database. Usage: SqlServerStandIn [port] script.sql ... (the port defaults to 14330).
using System;
using System.Collections.Generic;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Starts the stand-in with the port and scripts of the command line and serves until killed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 14330;
            List<string> scripts = new List<string>();
            foreach (string arg in args)
            {
                if (int.TryParse(arg, out int number)) port = number;
                else scripts.Add(arg);
            }
            using (new StandInServer(port, scripts))
            {
                Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
