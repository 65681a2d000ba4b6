// The start command: starts the app (with a file path, opens that file as a file manager would)
// and keeps it running until standard input ends or reads "quit"; then it waits until the app is
// idle and stops it. Exits with 1 if the app crashed.
using System;

namespace RalmeRia.Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = AppHost.Start(args.Length > 0 ? args[0] : null);
            string line;
            while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
            {
            }
            try
            {
                host.WaitForIdle(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(60));
            }
            catch (TimeoutException)
            {
                // Still busy after a minute: stopped all the same.
            }
            host.Stop();
            return host.Output.Contains("[crash]") ? 1 : 0;
        }
    }
}
