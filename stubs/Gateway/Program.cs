// Stand-in for the DALI gateway device (see GatewayServer): listens on 127.0.0.1 at the port
// given and prints each request it gets, one line each.
// Usage: Gateway.exe PORT [STATE_FILE] [--no-templates]
using System;
using System.IO;
using System.Linq;

namespace Gateway
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string[] files = args.Where(arg => !arg.StartsWith("--")).ToArray();
            int port;
            if (files.Length < 1 || !int.TryParse(files[0], out port))
            {
                Console.Error.WriteLine("usage: Gateway.exe PORT [STATE_FILE] [--no-templates]");
                return 2;
            }
            string stateFile = files.Length > 1 ? files[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state.xml");
            TextWriter log = TextWriter.Synchronized(Console.Out);
            using (GatewayServer server = new GatewayServer(stateFile, !args.Contains("--no-templates"), log))
            {
                Console.WriteLine("Gateway stand-in on 127.0.0.1:{0}, state {1}", server.Start(port), stateFile);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
