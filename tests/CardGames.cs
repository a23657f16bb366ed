using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using static Tests.Harness;

namespace Tests
{
    /// <summary>What the card-wheel games' tests share: opening a game after a set-up on the fresh
    /// server, ending a round with a chosen result, and reading printed tickets back.</summary>
    public static class CardGames
    {
        public const string DemoId = "64a1f0c2e4b0a1b2c3d4e501";

        /// <summary>Logs in as demo, runs the set-up (the server is fresh), then opens the game from
        /// the main menu.</summary>
        public static void OpenAfter(string scene, Action setUp)
        {
            Load("Login");
            Console("type m_userName demo");
            Console("type m_password demo123");
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            setUp();
            Console("click " + scene);
            WaitFor(() => Console("scene") == scene, 5);
            Thread.Sleep(500);
        }

        /// <summary>Ends the game's current round after the given seconds with the given card and
        /// booster (seconds 0: the round is drawn at once).</summary>
        public static void EndRoundWith(string gameId, string drawno, int booster, int seconds) =>
            Post("/standin/endround", $"{{\"gameId\":\"{gameId}\",\"drawno\":\"{drawno}\",\"booster\":{booster},\"seconds\":{seconds}}}");

        /// <summary>Points sent to demo from player2 and received, so that demo has more than its
        /// first balance.</summary>
        public static void GiveDemo(int amount)
        {
            Post("/api/app/transfer", $"{{\"receiverId\":\"demo\",\"id\":\"64a1f0c2e4b0a1b2c3d4e502\",\"amount\":\"{amount}\",\"password\":\"pass123\"}}");
            var pending = JObject.Parse(Get("/api/app/receivables?id=" + DemoId))["data"].Select(r => (string)r["_id"]);
            Post("/api/app/receive", $"{{\"id\":\"{DemoId}\",\"receiveData\":[\"{string.Join("\",\"", pending)}\"]}}");
        }

        /// <summary>The stake shown on a card's spot ("" for none).</summary>
        public static string Stake(string card) => Text("Table/Bet_" + card + "/Chips/Chip(Clone)/chipsValueText");
        public static bool Active(string name) => Player.Run(() => PlayerConsole.Find(name).activeInHierarchy);
        public static bool Interactable(string name) => Player.Run(() => PlayerConsole.Find(name).GetComponent<UnityEngine.UI.Button>().interactable);

        /// <summary>Picks the chip, clicks each spot and prints; answers the new ticket's id.</summary>
        public static string PrintTicket(string gameId, string chip, params string[] spots)
        {
            int before = Tickets(gameId).Length;
            Console("click Chip" + chip);
            foreach (var spot in spots) Console("click " + spot);
            Console("click m_BetButton");
            WaitFor(() => Tickets(gameId).Length > before, 5);
            return (string)Tickets(gameId).Last()["ticketid"];
        }

        /// <summary>Opens the info panel and waits for its list to show the newest ticket.</summary>
        public static void OpenInfoPanel(string newest)
        {
            Console("click m_InfoButton");
            WaitFor(() => Active("Row0") && Text("Row0/ticketIdText") == newest, 5);
        }

        /// <summary>Logs demo in on another device, with the menu's socket check gone so that only
        /// the game's own check answers.</summary>
        public static void LogInElsewhere()
        {
            Player.Run(() => UnityEngine.Object.Destroy(SocketIOManager.Instance.gameObject));
            Post("/api/app/login", "{\"username\":\"demo\",\"password\":\"demo123\",\"deviceId\":\"terminal-2\",\"userDevice\":\"Exe\"}");
        }

        public static JObject Ticket(string ticketId) =>
            (JObject)JObject.Parse(Get("/standin/state"))["tickets"].First(t => (string)t["ticketid"] == ticketId);

        public static JToken[] Tickets(string gameId) =>
            JObject.Parse(Get("/standin/state"))["tickets"].Where(t => (string)t["gameId"] == gameId).ToArray();

        public static float Balance() => (float)JObject.Parse(Get("/api/app/getBalance?id=" + DemoId))["balance"];

        static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true, UseShellExecute = false });
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>The newest PDF printed since the given time whose text holds the given text
        /// (other runs print into ~/PDF too): its path and its text, each run of white space as one
        /// space.</summary>
        public static (string path, string text) Printed(DateTime since, string holding, double seconds = 15)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                if (Directory.Exists(folder))
                    foreach (var f in new DirectoryInfo(folder).GetFiles("*.pdf").Where(f => f.LastWriteTimeUtc >= since.AddSeconds(-1)).OrderByDescending(f => f.LastWriteTimeUtc))
                    {
                        var text = Regex.Replace(Run("pdftotext", $"\"{f.FullName}\" -"), @"\s+", " ");
                        if (text.Contains(holding)) return (f.FullName, text);
                    }
                if (DateTime.UtcNow > end) throw new TimeoutException("no PDF holding " + holding);
                Thread.Sleep(300);
            }
        }

        /// <summary>What the barcode image in a printed PDF reads.</summary>
        public static string Barcode(string pdf)
        {
            var prefix = Path.Combine(Path.GetTempPath(), "barcode-" + Guid.NewGuid().ToString("N"));
            Run("pdfimages", $"-png \"{pdf}\" \"{prefix}\"");
            var image = Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(prefix) + "*.png").Single();
            try
            {
                using (var bitmap = new Bitmap(image))
                    return new ZXing.BarcodeReader().Decode(bitmap)?.Text;
            }
            finally { File.Delete(image); }
        }
    }
}
