// Stand-in for the licence vendor's web API: command-line start of the LicenseServer.

using System;
using System.IO;
using System.Threading;

namespace LicenseServer
{
    /// <summary>
    /// Starts the stand-in: <c>LicenseServer.exe [--port N] [--data FOLDER] [--data-file FILE]</c>.
    /// Port 0 (the default) takes a free port. The data folder defaults to <c>LicenseServerData</c> beside the
    /// program. It prints the base address and runs until the process is ended.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 0;
            var dataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseServerHost.DefaultDataFolderName);
            string dataFile = null;

            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--data":
                        dataFolder = args[i + 1];
                        break;
                    case "--data-file":
                        dataFile = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine($"Unknown argument {args[i]}");
                        return 2;
                }
            }

            using (var server = new LicenseServerHost(dataFolder, port, dataFile))
            {
                server.Start();
                Console.WriteLine($"LicenseServer listening on {server.BaseUrl}");
                Console.Out.Flush();

                Thread.Sleep(Timeout.Infinite);
            }

            return 0;
        }
    }
}
