using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>One player for the test process: each test loads the scene it drives, with fresh
    /// PlayerPrefs and a fresh server stand-in state.</summary>
    public static class Harness
    {
        public static string Server => Resources.Load<ApiConfig>("ApiConfig").baseUrl;
        static readonly HttpClient s_Http = new HttpClient();
        static bool s_Booted;

        public static void Load(string scene)
        {
            if (!s_Booted)
            {
                var data = Path.Combine(Path.GetTempPath(), "program-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
                Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
                // The player's working folder, where the games' barcode images land (outside the
                // sources, whose build globs a folder named C:\TeltaTec_Barcodes would upset).
                Environment.CurrentDirectory = Directory.CreateDirectory(data).FullName;
                Player.ExitOnQuit = false;
                Start.Scenes.Register();
            }
            // A fresh start of the program: what the last test left across scene loads goes too.
            if (s_Booted)
                Player.Run(() =>
                {
                    foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
                        if (go.scene.name == "DontDestroyOnLoad" && go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
                });
            Player.Run(() => PlayerPrefs.DeleteAll());
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Post("/standin/reset", "{}");
            if (!s_Booted) { Player.Boot(scene); s_Booted = true; }
            else Player.Run(() => UnityEngine.SceneManagement.SceneManager.LoadScene(scene));
            WaitFor(() => Console("scene") == scene, 5);
            Thread.Sleep(100);
        }

        /// <summary>Logs in as demo and opens a game from the main menu, as a person would.</summary>
        public static void OpenGame(string scene)
        {
            Load("Login");
            Console("type m_userName demo");
            Console("type m_password demo123");
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Console("click " + scene);
            WaitFor(() => Console("scene") == scene, 5);
            Thread.Sleep(500);
        }

        /// <summary>Ends the game's current round within a few seconds (the server stand-in's own
        /// path), with the given result where one is named.</summary>
        public static string EndRound(string gameId, string drawno = null, int? seconds = null) =>
            Post("/standin/endround", "{\"gameId\":\"" + gameId + "\"" + (drawno != null ? ",\"drawno\":\"" + drawno + "\"" : "") + (seconds != null ? ",\"seconds\":" + seconds : "") + "}");

        public static string Console(string line) => PlayerConsole.Execute(line);

        /// <summary>What the screen shows under an object's path.</summary>
        public static string Text(string path) =>
            PlayerConsole.Show().Select(l => l.Split(new[] { ": " }, 2, StringSplitOptions.None))
                .Where(p => p[0] == path || p[0].EndsWith("/" + path)).Select(p => p[1]).FirstOrDefault() ?? "";

        public static void WaitFor(Func<bool> condition, double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Player.Run(condition))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("condition not met in " + seconds + " s");
                Thread.Sleep(50);
            }
        }

        public static string Get(string path) => s_Http.GetStringAsync(Server + path).Result;
        public static string Post(string path, string json) =>
            s_Http.PostAsync(Server + path, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
    }
}
