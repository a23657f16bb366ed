using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Tests.Harness;

namespace Tests
{
    /// <summary>Steps that the game tests share: opening a game from the menu, what the screen
    /// and the server show, and the printed PDFs.</summary>
    public static class GameSteps
    {
        /// <summary>Logs in as demo and opens the game from the menu; beforeOpen runs on the menu.</summary>
        public static void OpenFromMenu(string scene, Action beforeOpen = null)
        {
            Load("Login");
            Console("type m_userName demo");
            Console("type m_password demo123");
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            beforeOpen?.Invoke();
            Console("click " + scene);
            WaitFor(() => Console("scene") == scene, 5);
            WaitFor(() => Text("m_Coins") != "" && Text("m_TimerText") != "", 5);
        }

        public const string DemoId = "64a1f0c2e4b0a1b2c3d4e501";

        /// <summary>player2 sends demo the points, and demo receives them.</summary>
        public static void GiveDemo(int points)
        {
            Post("/api/app/transfer", "{\"receiverId\":\"demo\",\"id\":\"64a1f0c2e4b0a1b2c3d4e502\",\"amount\":\"" + points + "\",\"password\":\"pass123\"}");
            var id = JObject.Parse(Get("/api/app/receivables?id=" + DemoId))["data"][0]["_id"];
            Post("/api/app/receive", "{\"id\":\"" + DemoId + "\",\"receiveData\":[\"" + id + "\"]}");
        }

        public static float Balance(string userId) => JObject.Parse(Get("/api/app/getBalance?id=" + userId)).Value<float>("balance");
        public static bool Active(string name) => Player.Run(() => PlayerConsole.Find(name).activeInHierarchy);
        public static bool Interactable(string name) => Player.Run(() => PlayerConsole.Find(name).GetComponent<Selectable>().interactable);

        static string PdfFolder => Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");

        /// <summary>The text of the newest PDF printed after the given time that holds the given
        /// text (other programs print into the same folder).</summary>
        public static string Printed(string holding, DateTime? after = null)
        {
            var since = after ?? DateTime.UtcNow.AddMinutes(-2);
            var end = DateTime.UtcNow.AddSeconds(20);
            while (DateTime.UtcNow < end)
            {
                var text = (Directory.Exists(PdfFolder) ? Directory.GetFiles(PdfFolder, "*.pdf") : new string[0])
                    .Where(f => File.GetLastWriteTimeUtc(f) > since).OrderByDescending(File.GetLastWriteTimeUtc)
                    .Select(PdfText).FirstOrDefault(t => t.Contains(holding));
                if (text != null) return text;
                Thread.Sleep(300);
            }
            throw new TimeoutException("no PDF holds " + holding);
        }

        static string PdfText(string file)
        {
            var p = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{file}\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            var text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }
    }
}
