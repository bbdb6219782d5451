// Stand-in for the RBIM platform server (the platform is not rebuilt here, sign-in included).
using System;
using System.Linq;
using System.Threading;

namespace RbimPlatform
{
    /// <summary>
    /// Command line: RbimPlatform PORT user:password [user:password ...]
    /// (port 0 picks a free one). Runs until Ctrl+C or until the process is ended.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Stand-in for the RBIM platform server.");
                Console.Error.WriteLine("Usage: RbimPlatform PORT user:password [user:password ...]");
                return 2;
            }

            using (PlatformServer server = new PlatformServer())
            using (ManualResetEvent stop = new ManualResetEvent(false))
            {
                server.Start(port, args.Skip(1));
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                Console.WriteLine("RBIM platform stand-in listening on " + server.BaseAddress);
                stop.WaitOne();
            }
            return 0;
        }
    }
}
