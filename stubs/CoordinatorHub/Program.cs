// Stand-in for the Symenex coordinator service, started as its own program: runs the hub on the port
// of the setting SYMENEX_COORDINATOR_PORT (default 48620) until it is stopped (Ctrl+C).
using System;
using System.Threading;

namespace Stubs.Coordinator
{
    public static class Program
    {
        public static void Main()
        {
            CoordinatorHub hub = new CoordinatorHub();
            hub.Start();
            Console.WriteLine("Coordinator hub listening on 127.0.0.1:" + hub.Port + " (" + CoordinatorHub.PortSettingName + "); Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
