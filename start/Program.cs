using UnityEngine;

namespace Start
{
    /// <summary>Boots the engine stand-in with the first scene ("Splash", or the scene named on
    /// the command line) and hands standard input to its console.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Register();
            Player.Boot(args.Length > 0 ? args[0] : "Splash");
            PlayerConsole.RunStdin();
            return 0;
        }
    }
}
