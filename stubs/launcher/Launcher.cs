// Stand-in for the external game launcher that ExternalGameLauncher starts (ExternalApps/app.exe,
// with the player's path and the game's URL): it records each start's arguments, one line a start
// with the arguments separated by tabs, in app.log beside itself.
using System;
using System.IO;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.log");
            File.AppendAllText(log, string.Join("\t", args) + Environment.NewLine);
            return 0;
        }
    }
}
