using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PingPong1;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>PingPong1's jobs, driven from the main menu through the console as a person would,
    /// on the server and printer stand-ins.</summary>
    public class PingPong1Tests
    {
        const string Game = "PingPong1", GameId = "pingpong1", DemoId = "64a1f0c2e4b0a1b2c3d4e501";

        /// <summary>Logs in as demo and opens the game; setUp runs on the fresh server state before
        /// the game is opened.</summary>
        static void Open(Action setUp = null)
        {
            if (setUp == null) OpenGame(Game);
            else
            {
                Load("Login");
                setUp();
                Console("type m_userName demo");
                Console("type m_password demo123");
                Console("click m_LoginButton");
                WaitFor(() => Console("scene") == "MainMenu", 5);
                Console("click " + Game);
                WaitFor(() => Console("scene") == Game, 5);
            }
            WaitFor(() => Text("m_Coins") == "10000.00" && Text("m_TimerText") != "", 5);
        }

        /// <summary>Back to the main menu and into the game again: the game reads the server's timer
        /// anew.</summary>
        static void Reopen()
        {
            Console("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Console("click " + Game);
            WaitFor(() => Console("scene") == Game, 5);
        }

        /// <summary>Ends the current round in so many seconds with the given number and no booster.</summary>
        static void EndRoundOn(string drawno, int seconds) =>
            Post("/standin/endround", $"{{\"gameId\":\"{GameId}\",\"drawno\":\"{drawno}\",\"booster\":1,\"seconds\":{seconds}}}");

        static string Stake(int slot) => Text($"Slot_{slot}/Chip(Clone)/chipsValueText");
        static bool Active(string name) => Player.Run(() => PlayerConsole.Find(name).activeInHierarchy);
        static bool Interactable(string name) => Player.Run(() => PlayerConsole.Find(name).GetComponent<Selectable>().interactable);

        /// <summary>Bets 100 on a slot and sends the bet; answers the ticket's id.</summary>
        static string BetAndPrint(int slot)
        {
            var before = Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText);
            Console("click Chip100");
            Console("click Slot_" + slot);
            Console("click m_BetButton");
            WaitFor(() => UIManager.Instance.barcodeGenerator.barcodeText != before, 5);
            return Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText);
        }

        /// <summary>The text of the newest PDF made since the given time that holds all of the given
        /// strings.</summary>
        static string Pdf(DateTime since, params string[] holds)
        {
            var dir = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", "PDF");
            string found = null;
            var end = DateTime.UtcNow.AddSeconds(20);
            while (found == null && DateTime.UtcNow < end)
            {
                found = (Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles("*.pdf") : new FileInfo[0])
                    .Where(f => f.LastWriteTimeUtc >= since.AddSeconds(-1)).OrderByDescending(f => f.LastWriteTimeUtc)
                    .Select(f => PdfText(f.FullName)).FirstOrDefault(t => holds.All(t.Contains));
                if (found == null) System.Threading.Thread.Sleep(300);
            }
            Assert.True(found != null, "no PDF holding " + string.Join(", ", holds));
            return found;
        }

        static string PdfText(string file)
        {
            var p = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{file}\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            var text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }

        static bool HasBarcodeImage(string pdfText, DateTime since)
        {
            var dir = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", "PDF");
            var file = new DirectoryInfo(dir).GetFiles("*.pdf").Where(f => f.LastWriteTimeUtc >= since.AddSeconds(-1))
                .First(f => PdfText(f.FullName) == pdfText);
            var p = Process.Start(new ProcessStartInfo("pdfimages", $"-list \"{file.FullName}\"") { RedirectStandardOutput = true, UseShellExecute = false });
            var list = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return list.Contains(" 512   128 ");
        }

        // ---------------------------------------------------------------- bets

        [Fact]
        public void PickingAChipSetsTheStakeOfASlotBet()
        {
            Open();
            Console("click Chip50");
            Console("click Slot_3");
            Assert.Equal("50", Stake(3));
            Assert.Equal("50", Text("m_TotalBetPlaced"));
            Assert.Equal("9950.00", Text("m_Coins"));
            WaitFor(() => PlayerConsole.Find("Chip50").transform.localScale.x > 1.09f && PlayerConsole.Find("Chip10").transform.localScale.x < 1.01f, 3);
        }

        [Fact]
        public void LineAndOddEvenButtonsBetTheChipOnEachOfTheirSlots()
        {
            Open();
            Console("click m_UpperLineButton");
            Console("click m_EvenButton");
            Console("click m_LowerLineButton");
            Console("click m_OddButton");
            // 1..6 and 7..12 once each, then the even and the odd ones once more.
            Assert.All(Enumerable.Range(1, 12), n => Assert.Equal("20", Stake(n)));
            Assert.Equal("240", Text("m_TotalBetPlaced"));
            Assert.Equal("9760.00", Text("m_Coins"));
        }

        [Fact]
        public void ASlotTakesAtMost5000AndABetNeedsTheChipInTheBalance()
        {
            Open();
            Console("click Chip1000");
            for (int i = 0; i < 6; i++) Console("click Slot_1");
            Assert.Equal("5000", Stake(1));
            for (int i = 0; i < 5; i++) Console("click Slot_2");
            Assert.Equal("0.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));
            Console("click Slot_3");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Stake(3));
            WaitFor(() => !Active("m_NotEnoughCoins"), 3);
        }

        [Fact]
        public void UndoTakesBackTheLastBetOnceForEachBetAdded()
        {
            Open();
            Console("click Slot_1");
            Console("click Slot_2");
            Console("click m_PreviousCancelButton");
            WaitFor(() => Stake(2) == "", 1);
            Assert.Equal("10", Stake(1));
            Assert.Equal("9990.00", Text("m_Coins"));
            Console("click m_PreviousCancelButton");
            Assert.Equal("10", Stake(1));
            Console("click Slot_3");
            Console("click m_PreviousCancelButton");
            WaitFor(() => Stake(3) == "", 1);
            Assert.Equal("10", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void ClearTakesEveryChipOffAndReturnsTheCoins()
        {
            Open();
            Console("click Slot_1");
            Console("click m_OddButton");
            Console("click m_ClearButton");
            WaitFor(() => Enumerable.Range(1, 12).All(n => Stake(n) == ""), 1);
            Assert.Equal("10000.00", Text("m_Coins"));
        }

        [Fact]
        public void DoubleStakesEachSlotAgain()
        {
            Open();
            Console("click Slot_1");
            Console("click Chip50");
            Console("click Slot_2");
            Console("click m_DoubleButton");
            Assert.Equal("20", Stake(1));
            Assert.Equal("100", Stake(2));
            Assert.Equal("120", Text("m_TotalBetPlaced"));
            Assert.Equal("9880.00", Text("m_Coins"));
        }

        [Fact]
        public void RebetPutsTheLastSentBetBackOnceAndChargesIt()
        {
            Open();
            BetAndPrint(4);
            WaitFor(() => Stake(4) == "", 1);
            Console("click m_RebetButton");
            Assert.Equal("100", Stake(4));
            Assert.Equal("9800.00", Text("m_Coins"));
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void SendingABetPrintsItsTicketWithABarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Console("click Slot_2");
            Console("click Chip50");
            Console("click Slot_11");
            Assert.Equal("Print", Text("m_BetButton/Text (TMP)"));
            Console("click m_BetButton");
            WaitFor(() => UIManager.Instance.barcodeGenerator.barcodeText != "1234567890", 5);
            var id = Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText);
            var ticket = Pdf(since, "Ticket ID: " + id);
            Assert.Contains("Game Name: PingPong1", ticket);
            Assert.Contains("Terminal: demo", ticket);
            Assert.Contains("Game ID: " + GameId, ticket);
            Assert.Contains("Total Point: 60", ticket);
            Assert.Matches(@"2\s+10\s+11\s+50", ticket);
            Assert.True(HasBarcodeImage(ticket, since));
            // The server holds the ticket and took its stake; the table is clear for the next one.
            Assert.Contains("\"balance\":9940", Get("/api/app/getBalance?id=" + DemoId));
            WaitFor(() => Stake(2) == "", 1);
        }

        [Fact]
        public void ThePrintButtonSwitchesItsLabel()
        {
            Open();
            Assert.Equal("Print ON", Text("m_PrintButton/Text (TMP)"));
            Console("click m_PrintButton");
            Assert.Equal("Print OFF", Text("m_PrintButton/Text (TMP)"));
        }

        // ---------------------------------------------------------------- the round

        [Fact]
        public void TheRoundEndsOnTheServersResult_TheAnimalFliesAndTheWinAndResultShow()
        {
            Open();
            BetAndPrint(5);
            EndRoundOn("5", 8);
            Reopen();
            // Slot 5 is the crow's.
            WaitFor(() => PlayerConsole.Find("Crow").activeSelf, 12);
            Assert.False(Interactable("Slot_1"));
            WaitFor(() => !PlayerConsole.Find("Crow").activeSelf && Text("m_TotalWinAmount") == "1100", 12);
            WaitFor(() => GameHistoryHandler.Instance.m_HistoryBaseParent.GetChild(0).GetComponent<HistoryBase>().m_BaseDrawNo.text == "5", 3);
            Assert.True(Interactable("Slot_1"));
        }

        [Fact]
        public void AtElevenSecondsUnsentBetsGoWithoutRefundAndBettingLocks()
        {
            Open(() => EndRoundOn("1", 17));
            Console("click Slot_1");
            Assert.Equal("9990.00", Text("m_Coins"));
            WaitFor(() => Stake(1) == "" && !Interactable("m_BetButton"), 9);
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("Slot_1 is not interactable", Console("click Slot_1"));
        }

        [Fact]
        public void PausingDropsTheUnsentBetsAndResumingReloadsTheBalance()
        {
            Open();
            Console("click Slot_1");
            Assert.Equal("9990.00", Text("m_Coins"));
            // What the player sends the game when the app goes to the background and comes back.
            Player.Run(() => ApiHandler.Instance.gameObject.SendMessage("OnApplicationPause", true));
            WaitFor(() => Stake(1) == "", 1);
            Assert.Equal("9990.00", Text("m_Coins"));
            Player.Run(() => ApiHandler.Instance.gameObject.SendMessage("OnApplicationPause", false));
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
        }

        // ---------------------------------------------------------------- claims

        [Fact]
        public void ClaimingAWinningTicketByItsIdPaysIt()
        {
            Open();
            var id = BetAndPrint(7);
            EndRoundOn("7", 0);
            Console("type claimInputField " + id);
            Console("submit claimInputField");
            WaitFor(() => Text("winClaimMessageText") == "Congratulations! You won 1100 points", 5);
            WaitFor(() => Text("m_Coins") == "11000.00", 5);
            Assert.Equal("", Player.Run(() => UIManager.Instance.claimInputManager.claimInputField.text));
            WaitFor(() => !Active("winClaimPopup"), 4);
        }

        [Fact]
        public void ClaimingALosingTicketShowsTheServersRefusal()
        {
            Open();
            var id = BetAndPrint(7);
            EndRoundOn("8", 0);
            Console("type claimInputField " + id);
            Console("click claimButton");
            WaitFor(() => Text("noWinMessageText") == "Better luck next time! This ticket did not win", 5);
            Assert.Equal("9900.00", Text("m_Coins"));
        }

        [Fact]
        public void ClaimingWithNoIdAsksForOne()
        {
            Open();
            Console("click claimButton");
            Assert.Equal("Please enter a valid ticket ID and make sure you're logged in.", Text("noWinMessageText"));
        }

        [Fact]
        public void WithoutAPrinterTheNextVisitOffersThePendingWinToTake()
        {
            Open(() => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Assert.Equal("Bet", Text("m_BetButton/Text (TMP)"));
            Console("click Chip100");
            Console("click Slot_5");
            Console("click m_BetButton");
            WaitFor(() => Get("/api/app/getBalance?id=" + DemoId).Contains("9900"), 5);
            EndRoundOn("5", 6);
            Reopen();
            WaitFor(() => Active("m_TakeWinPopUp") && Text("m_TotalWinAmount_Popup") == "1100", 5);
            Assert.False(Interactable("m_BetButton"));
            Console("click m_TakeButton");
            WaitFor(() => Text("m_Coins") == "11000.00" && Text("m_TotalWinAmount") == "0", 5);
            Assert.False(Active("m_TakeWinPopUp"));
        }

        [Fact]
        public void WithoutAPrinterTheRoundsSentBetsComeBackOnTheNextVisit()
        {
            Open(() => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Console("click Chip50");
            Console("click Slot_9");
            Console("click Slot_10");
            Console("click m_BetButton");
            WaitFor(() => Get("/api/app/getBalance?id=" + DemoId).Contains("9900"), 5);
            Reopen();
            WaitFor(() => Stake(9) == "50" && Stake(10) == "50", 5);
            Assert.False(Interactable("Slot_1"));
        }

        // ---------------------------------------------------------------- the info panel

        [Fact]
        public void TheInfoPanelListsTodaysTicketsAndNoneForAnEarlierRange()
        {
            Open();
            var id = BetAndPrint(3);
            Console("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Assert.Equal("100", Text("Ticket1/playedText"));
            Assert.Equal("Upcoming", Text("Ticket1/statusText"));
            Console("type m_FromHistoryDatePicker 2020-01-01");
            Console("type m_ToHistoryDatePicker 2020-01-31");
            Console("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("Ticket1"), 5);
            Console("click m_InfoCloseButton");
            Assert.False(Active("InfoPanel"));
        }

        [Fact]
        public void TheReportForADateRangeShowsAndPrints()
        {
            Open();
            BetAndPrint(3);
            Console("click Chip20");
            Console("click Slot_4");
            Console("click m_BetButton");
            Console("click m_InfoButton");
            Console("click m_ResultDetails");
            var from = DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd");
            Console("type m_FromReportDatePicker " + from);
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "120", 5);
            Assert.Equal("demo", Text("ReportItem(Clone)/nameText"));
            var since = DateTime.UtcNow;
            Console("click PrintReportButton");
            var report = Pdf(since, "Demo Arcade", "From Date : " + from, "Sale Point : 120");
            Assert.Contains("Retailer Name : demo", report);
            Assert.Contains("To Date : " + DateTime.Today.ToString("yyyy-MM-dd"), report);
        }

        [Fact]
        public void ASelectedTicketsDetailsShowForTwoSeconds()
        {
            Open();
            var id = BetAndPrint(6);
            Console("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Console("click Ticket1");
            Console("click m_DetailsButton");
            WaitFor(() => Text("m_ticketIdText") == id && Active("m_PopUp"), 5);
            Assert.Equal("100", Text("m_PlayedAmount"));
            Assert.Equal(GameId, Text("m_PopUp/m_GameId"));
            WaitFor(() => !Active("m_PopUp"), 4);
        }

        [Fact]
        public void CancellingASelectedTicketRefundsIt()
        {
            Open();
            var id = BetAndPrint(6);
            Console("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Console("click Ticket1");
            Console("click CancelTicketButton");
            WaitFor(() => Text("Ticket1/statusText") == "Cancelled", 5);
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
        }

        [Fact]
        public void ReprintingASelectedTicketPrintsItAgain()
        {
            Open();
            var id = BetAndPrint(12);
            Console("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Pdf(DateTime.UtcNow.AddSeconds(-10), "Ticket ID: " + id);
            var since = DateTime.UtcNow.AddSeconds(1);
            Console("click Ticket1");
            Console("click ReprintButton");
            var ticket = Pdf(since, "Ticket ID: " + id);
            Assert.Matches(@"12\s+100", ticket);
        }

        [Fact]
        public void ClaimingASelectedWinningTicketPaysIt()
        {
            Open();
            var id = BetAndPrint(2);
            EndRoundOn("2", 0);
            Console("click m_InfoButton");
            WaitFor(() => Text("Ticket1/statusText") == "Won", 5);
            Console("click Ticket1");
            Console("click CalimTicketButton");
            WaitFor(() => Text("winClaimMessageText") == "Congratulations! You won 1100 points", 5);
            WaitFor(() => Text("Ticket1/statusText") == "Claimed" && Text("m_Coins") == "11000.00", 5);
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicket()
        {
            Open();
            BetAndPrint(2);
            BetAndPrint(2);
            EndRoundOn("2", 0);
            Console("click m_InfoButton");
            WaitFor(() => Text("Ticket2/statusText") == "Won", 5);
            Console("click AllClaimButton");
            WaitFor(() => Text("Ticket1/statusText") == "Claimed" && Text("Ticket2/statusText") == "Claimed", 5);
            WaitFor(() => Text("m_Coins") == "12000.00", 5);
        }

        // ---------------------------------------------------------------- leaving

        [Fact]
        public void CloseGoesBackToTheMainMenu()
        {
            Open();
            Console("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void ALoginOnAnotherDeviceSendsThisOneBackToTheLogin()
        {
            Open();
            // The menu's own socket check would answer first: stopped, so that the game's check is
            // what answers.
            Player.Run(() => UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<SocketIOManager>().gameObject));
            Post("/api/app/login", "{\"username\":\"demo\",\"password\":\"demo123\",\"deviceId\":\"another-device\"}");
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login", 5);
        }
    }
}
