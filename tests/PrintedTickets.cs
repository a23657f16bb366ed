using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using static Tests.Harness;

namespace Tests
{
    /// <summary>What the printer and the server hold for demo's tickets: the printouts read back
    /// from ~/PDF (where other runs print too, so a printout is found by its own text), the
    /// balance and the ticket list.</summary>
    public static class PrintedTickets
    {
        public const string DemoId = "64a1f0c2e4b0a1b2c3d4e501";
        static readonly Dictionary<string, string> s_Read = new Dictionary<string, string>();

        public static float Balance() => JObject.Parse(Get("/api/app/getBalance?id=" + DemoId)).Value<float>("balance");

        /// <summary>demo's tickets of a game, newest first.</summary>
        public static JArray Tickets(string gameId) => (JArray)JObject.Parse(Get($"/api/app/gamehistory?id={DemoId}&gameId={gameId}&limit=100"))["data"];

        /// <summary>The text (and image list) of the newest printout that holds all the given
        /// texts, once there are count of them.</summary>
        public static string Printed(int count, params string[] texts)
        {
            var dir = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");
            var end = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                if (Directory.Exists(dir))
                    foreach (var f in new DirectoryInfo(dir).GetFiles("*.pdf").Where(f => f.LastWriteTimeUtc > DateTime.UtcNow.AddMinutes(-2)))
                        if (!s_Read.TryGetValue(f.FullName, out var t) || t == "") s_Read[f.FullName] = Run("pdftotext", $"-layout \"{f.FullName}\" -");
                var hits = s_Read.Where(p => File.Exists(p.Key) && texts.All(p.Value.Contains)).OrderBy(p => File.GetLastWriteTimeUtc(p.Key)).ToList();
                if (hits.Count >= count) return hits.Last().Value + Run("pdfimages", $"-list \"{hits.Last().Key}\"");
                if (DateTime.UtcNow > end) throw new TimeoutException("no printout with " + string.Join(", ", texts));
                Thread.Sleep(300);
            }
        }

        static string Run(string exe, string args)
        {
            var p = Process.Start(new ProcessStartInfo(exe, args) { RedirectStandardOutput = true, UseShellExecute = false });
            var text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }
    }
}
