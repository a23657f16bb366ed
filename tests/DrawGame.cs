using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Tests.Harness;

namespace Tests
{
    /// <summary>What the tests of a draw game opened from the main menu share: opening it (with a
    /// short round where a test needs the draw), tickets bought and rounds drawn on the server
    /// stand-in, and reading a printed ticket back from its PDF.</summary>
    public abstract class DrawGame
    {
        protected const string DemoId = "64a1f0c2e4b0a1b2c3d4e501", AdminId = "64a1f0c2e4b0a1b2c3d4e500";
        protected readonly string Game, GameId;

        protected DrawGame(string scene, string gameId) { Game = scene; GameId = gameId; }

        /// <summary>Back to the main menu by the close button and into the game again: the game
        /// reads the server's timer anew.</summary>
        protected void Reopen(string closeButton = "m_CloseButton")
        {
            Console("click " + closeButton);
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Console("click " + Game);
            WaitFor(() => Console("scene") == Game, 5);
        }

        /// <summary>Logs in and opens the game; with seconds, the current round is first cut to end
        /// that soon with the given result, so that the game reads the short round on opening;
        /// onMenu runs on the main menu, before the game opens.</summary>
        protected void Open(int? seconds = null, string drawno = null, int booster = 1, Action onMenu = null)
        {
            if (seconds == null && onMenu == null) { OpenGame(Game); }
            else
            {
                Load("Login");
                Console("type m_userName demo");
                Console("type m_password demo123");
                Console("click m_LoginButton");
                WaitFor(() => Console("scene") == "MainMenu", 5);
                onMenu?.Invoke();
                if (seconds != null) EndRoundWith(drawno, booster, seconds.Value);
                Console("click " + Game);
                WaitFor(() => Console("scene") == Game, 5);
            }
            WaitFor(() => Text("m_Coins") != "" && Text("m_TimerText") != "", 5);
        }

        protected void EndRoundWith(string drawno, int booster, int seconds) =>
            Post("/standin/endround", $"{{\"gameId\":\"{GameId}\",\"drawno\":\"{drawno}\",\"booster\":{booster},\"seconds\":{seconds}}}");

        /// <summary>A ticket bought on the server for the current round, as a game sends it: number →
        /// stake.</summary>
        protected string Ticket(params (string drawno, int stake)[] lines)
        {
            var draws = string.Join(",", lines.Select(l => $"{{\"drawno\":\"{l.drawno}\",\"drawqty\":{l.stake},\"drawtotal\":{l.stake},\"label\":\"{l.stake}\"}}"));
            var reply = JObject.Parse(Post("/api/app/createbet", $"{{\"userId\":\"{DemoId}\",\"adminId\":\"{AdminId}\",\"gameId\":\"{GameId}\",\"totalBet\":\"{lines.Sum(l => l.stake)}\",\"draws\":[{draws}]}}"));
            return (string)reply["ticketData"]["ticketid"];
        }

        /// <summary>A ticket of 20 on 7 whose round is drawn now with 7 (booster 1).</summary>
        protected string WinningTicket()
        {
            var id = Ticket(("7", 20));
            EndRoundWith("7", 1, 0);
            return id;
        }

        /// <summary>player2 sends demo the points, and demo receives them.</summary>
        protected static void GiveDemo(int points)
        {
            Post("/api/app/transfer", "{\"receiverId\":\"demo\",\"id\":\"64a1f0c2e4b0a1b2c3d4e502\",\"amount\":\"" + points + "\",\"password\":\"pass123\"}");
            var pending = (string)JObject.Parse(Get("/api/app/receivables?id=" + DemoId))["data"][0]["_id"];
            Post("/api/app/receive", $"{{\"id\":\"{DemoId}\",\"receiveData\":[\"{pending}\"]}}");
        }

        /// <summary>demo logs in on another terminal.</summary>
        protected static void LogInElsewhere() =>
            Post("/api/app/login", "{\"username\":\"demo\",\"password\":\"demo123\",\"deviceId\":\"terminal-2\",\"userDevice\":\"Exe\"}");

        /// <summary>Removes the menu's socket check, kept across scenes, which would answer a login
        /// elsewhere before the game's own check does.</summary>
        protected static void StopTheMenusSocket() => Player.Run(() => UnityEngine.Object.Destroy(SocketIOManager.Instance.gameObject));

        protected static bool Active(string name) => Player.Run(() => PlayerConsole.Find(name).activeInHierarchy);
        protected static bool Interactable(string name) => Player.Run(() => PlayerConsole.Find(name).GetComponent<Selectable>().interactable);
        protected static string Balance() => Get("/api/app/getBalance?id=" + DemoId);
        protected static float Coins() => JObject.Parse(Balance()).Value<float>("balance");

        /// <summary>The barcode image that the printer saves for a ticket.</summary>
        protected static string BarcodeFile(string ticketId) => Path.Combine(@"C:\TeltaTec_Barcodes", "Barcode_" + ticketId + ".png");

        /// <summary>The text of the newest PDF printed since the given time that holds the needle.</summary>
        protected static string Printed(string needle, DateTime since)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            string found = null;
            WaitFor(() =>
            {
                if (!Directory.Exists(folder)) return false; // cups-pdf makes it with its first PDF
                foreach (var file in new DirectoryInfo(folder).GetFiles("*.pdf").Where(f => f.LastWriteTimeUtc >= since.AddSeconds(-1)).OrderByDescending(f => f.LastWriteTimeUtc))
                {
                    var text = Run("pdftotext", $"-layout \"{file.FullName}\" -");
                    if (text.Contains(needle)) { found = text + "\n" + Run("pdfimages", $"-list \"{file.FullName}\""); return true; }
                }
                return false;
            }, 20);
            return found;
        }

        static string Run(string exe, string args)
        {
            var p = Process.Start(new ProcessStartInfo(exe, args) { RedirectStandardOutput = true, UseShellExecute = false });
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        protected static void SelectRow(string ticket)
        {
            Console("click m_InfoButton");
            WaitFor(() => Text("Row1/ticketIdText") == ticket, 5);
            Console("click Row1/selectButton");
        }

        protected static void Pause(double seconds) => System.Threading.Thread.Sleep((int)(seconds * 1000));

        /// <summary>Open, with built run once the game's scene is built and awake, before its first
        /// frame: where a test changes a value that the scene table sets (a terminal without a
        /// printer).</summary>
        protected void Open(Action built, int? seconds = null, string drawno = null, Action onMenu = null)
        {
            Action<string> loaded = name => { if (name == Game) built(); };
            Player.SceneLoaded += loaded;
            try { Open(seconds, drawno, onMenu: onMenu); }
            finally { Player.SceneLoaded -= loaded; }
        }
    }
}
