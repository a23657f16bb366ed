using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using static Tests.Harness;

namespace Tests
{
    /// <summary>What the three card-wheel games' tests add to DrawGame: opening after a set-up on
    /// the fresh server, the table's spots, printing through the game, the info panel's list, the
    /// tickets the server keeps, and a printed ticket's text and barcode.</summary>
    public abstract class CardGame : DrawGame
    {
        protected CardGame(string scene, string gameId) : base(scene, gameId) { }

        /// <summary>Logs in as demo, runs the set-up (the server is fresh), then opens the game from
        /// the main menu.</summary>
        protected void OpenAfter(Action setUp) => Open(onMenu: setUp);

        /// <summary>Logs demo in on another device, with the menu's socket check gone so that only
        /// the game's own check answers.</summary>
        protected static void LogInElsewhere()
        {
            Player.Run(() => UnityEngine.Object.Destroy(SocketIOManager.Instance.gameObject));
            Post("/api/app/login", "{\"username\":\"demo\",\"password\":\"demo123\",\"deviceId\":\"terminal-2\",\"userDevice\":\"Exe\"}");
        }

        /// <summary>The stake shown on a card's spot ("" for none).</summary>
        protected static string Stake(string card) => Text("Table/Bet_" + card + "/Chips/Chip(Clone)/chipsValueText");

        /// <summary>Picks the chip, clicks each spot and prints; answers the new ticket's id.</summary>
        protected string Print(string chip, params string[] spots)
        {
            int before = StoredTickets().Length;
            Console("click Chip" + chip);
            foreach (var spot in spots) Console("click " + spot);
            Console("click m_BetButton");
            WaitFor(() => StoredTickets().Length > before, 5);
            return (string)StoredTickets().Last()["ticketid"];
        }

        /// <summary>Opens the info panel and waits for its list to show the newest ticket.</summary>
        protected static void OpenInfoPanel(string newest)
        {
            Console("click m_InfoButton");
            WaitFor(() => Active("Row0") && Text("Row0/ticketIdText") == newest, 5);
        }

        /// <summary>The game's tickets as the server keeps them, oldest first.</summary>
        protected JToken[] StoredTickets() =>
            JObject.Parse(Get("/standin/state"))["tickets"].Where(t => (string)t["gameId"] == GameId).ToArray();

        protected static JObject Stored(string ticketId) =>
            (JObject)JObject.Parse(Get("/standin/state"))["tickets"].First(t => (string)t["ticketid"] == ticketId);

        /// <summary>A printed PDF's text (and its image list), each run of white space as one space.</summary>
        protected static string Pdf(string needle, DateTime since) => Regex.Replace(Printed(needle, since), @"\s+", " ");

        /// <summary>The barcode image that the printer saved for a ticket and drew on it.</summary>
        protected static string BarcodeFile(string ticketId) => Path.Combine(@"C:\TeltaTec_Barcodes", "Barcode_" + ticketId + ".png");

        /// <summary>What the barcode saved for a ticket reads.</summary>
        protected static string Barcode(string ticketId)
        {
            using (var bitmap = new Bitmap(BarcodeFile(ticketId)))
                return new ZXing.BarcodeReader().Decode(bitmap)?.Text;
        }
    }
}
