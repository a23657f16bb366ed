using System;
using System.IO;
using System.Linq;
using System.Threading;
using FunTarget;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>FunTarget's jobs, from the main menu, on the server and printer stand-ins.</summary>
    public class FunTargetTests : DrawGame
    {
        public FunTargetTests() : base("FunTarget", "wbzegyzA") { }

        static float ServerBalance() => JObject.Parse(Balance()).Value<float>("balance");
        /// <summary>A slot's chip stack, read a frame later (a removed stack goes at the frame's end).</summary>
        static string Chips(string slot) { Thread.Sleep(50); return Text(slot + "/Chips(Clone)/chipsValueText"); }
        static string LastTicket() => Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText);

        /// <summary>Bets chip on each slot in turn and submits, as a person would; answers the
        /// ticket id that the program printed.</summary>
        static string Submit(string chip, params string[] slots)
        {
            var before = LastTicket();
            Console("click " + chip);
            foreach (var s in slots) Console("click " + s);
            Console("click m_BetButton");
            WaitFor(() => LastTicket() != before, 5);
            return LastTicket();
        }

        [Fact]
        public void AChipBetsOnANumberByClickAndByItsKey()
        {
            Open();
            Console("click Bet10");
            Console("click Number_3");
            Console("key Alpha3");
            Console("click Bet5");
            Console("key Keypad0");
            WaitFor(() => Chips("Number_0") == "5", 2);
            Assert.Equal("20", Chips("Number_3"));
            Assert.Equal("25", Text("m_TotalBetPlaced"));
            Assert.Equal("9975.00", Text("m_Coins"));
            // The chosen chip glows.
            Assert.Equal(1.1f, Player.Run(() => PlayerConsole.Find("Bet5").transform.localScale.x), 3);
            Assert.Equal(1f, Player.Run(() => PlayerConsole.Find("Bet10").transform.localScale.x), 3);
        }

        [Fact]
        public void ANumberTakesAtMost10000_AndAChipBeyondTheCoinsShowsNotEnoughCoins()
        {
            // demo holds more than one number's limit.
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Console("click Bet5000");
            for (int i = 0; i < 3; i++) Console("click Number_1");
            Assert.Equal("10000", Chips("Number_1"));
            Assert.Equal("5000.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));

            Console("click Number_2");
            Console("click Number_3");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Chips("Number_3"));
            Assert.Equal("0.00", Text("m_Coins"));
        }

        [Fact]
        public void UndoTakesBackTheLastChipFirst_DoubleAndClear_RebetPutsTheLastTicketBack()
        {
            Open();
            Console("click Bet10");
            Console("click Number_3");
            Console("click Bet5");
            Console("click Number_3");
            Console("click Number_7");
            Console("click cancelLastBetButton");
            Assert.Equal("", Chips("Number_7"));
            Console("click cancelLastBetButton");
            Assert.Equal("10", Chips("Number_3"));
            Assert.Equal("9990.00", Text("m_Coins"));

            Console("click m_DoubleButton");
            Assert.Equal("20", Chips("Number_3"));
            Assert.Equal("9980.00", Text("m_Coins"));
            Console("click m_ClearButton");
            Assert.Equal("", Chips("Number_3"));
            Assert.Equal("10000.00", Text("m_Coins"));

            Submit("Bet50", "Number_4", "Number_9");
            Assert.Equal("", Chips("Number_4"));
            Console("click m_RebetButton");
            Assert.Equal("50", Chips("Number_4"));
            Assert.Equal("50", Chips("Number_9"));
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void EnterSubmitsTheBet_TheBalanceFallsAndTheTicketPrintsWithItsNumbersAndBarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Console("click Bet10");
            Console("click Number_3");
            Console("click Bet50");
            Console("click Number_0");
            Console("key Return");
            WaitFor(() => LastTicket() != "1234567890", 5);
            var ticket = LastTicket();
            Assert.Equal(9940f, ServerBalance());
            WaitFor(() => Text("m_Coins") == "9940.00", 5);

            var text = Printed("Ticket ID: " + ticket, since);
            Assert.Contains("Game Name: Fun Target", text);
            Assert.Contains("Terminal: demo", text);
            Assert.Contains("Game ID: " + GameId, text);
            Assert.Contains("Total Point: 60", text);
            Assert.Matches(@"Draw Time: \d\d:\d\d:\d\d [AP]M", text);
            Assert.Matches(@"3\s+10\s+0\s+50", text);
            Assert.True(File.Exists(Path.Combine(@"C:\TeltaTec_Barcodes", "Barcode_" + ticket + ".png")));
            Assert.Matches(@"\bimage\b", text);
        }

        [Fact]
        public void TheRoundClosesBetsNearItsEnd_StopsTheWheelOnTheServersResultAndShowsTheWin()
        {
            Open(17, "3");
            var drawBefore = Text("m_NextDrawTimeText");
            Assert.InRange(int.Parse(Text("m_TimerText")), 12, 17);
            Submit("Bet10", "Number_3");
            // A bet left on the board when bets close is lost, not refunded.
            Console("click Number_5");
            Assert.Equal("9980.00", Text("m_Coins"));

            WaitFor(() => !Interactable("Number_5"), 10);
            Assert.Equal("", Chips("Number_5"));
            Assert.Equal("9980.00", Text("m_Coins"));
            Assert.False(Interactable("m_BetButton"));

            // The wheel turns 5 s after zero, then rests on the 3 and shows the win (10 × 9).
            WaitFor(() => Text("m_TotalWinAmount") == "90", 16);
            Assert.Equal(3, Player.Run(() => UIManager.Instance.roulette.GetWinNumber()));
            Assert.Equal(360f - 290f, Player.Run(() => UIManager.Instance.roulette.transform.eulerAngles.z), 1);
            WaitFor(() => Text("SpecialHistoryCard(Clone)/m_Result") == "3" && Text("m_NextDrawTimeText") != drawBefore, 5);
            Assert.True(Interactable("Number_5"));
            Assert.InRange(int.Parse(Text("m_TimerText")), 50, 60);
        }

        [Fact]
        public void AWinningTicketClaimedByItsIdPays_ALosingAUsedOrUnknownOneShowsTheServersMessage()
        {
            Open();
            var win = Submit("Bet10", "Number_4");
            var lose = Submit("Bet10", "Number_5");
            EndRoundWith("4", 1, 7);

            Console("type claimInputField " + win);
            Console("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 90 points", Text("winClaimMessageText"));
            Assert.Equal(10070f, ServerBalance());
            WaitFor(() => Text("m_Coins") == "10070.00", 5);

            foreach (var (id, message) in new[] { (lose, "Better luck next time! This ticket did not win"), (win, "Ticket already claimed"), ("0000000000", "Invalid ticket id") })
            {
                WaitFor(() => !Active("winClaimPopup") && !Active("noWinPopup"), 5);
                Console("type claimInputField " + id);
                Console("click claimButton");
                WaitFor(() => Active("noWinPopup"), 5);
                Assert.Equal(message, Text("noWinMessageText"));
            }
            Assert.Equal(10070f, ServerBalance());
        }

        [Fact]
        public void OnATerminalWithoutPrinterAnUntakenWinIsOfferedOnOpening_TakeAddsItToTheBalance()
        {
            Open(onMenu: () => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Console("click Bet10");
            Console("click Number_6");
            Console("click m_BetButton");
            WaitFor(() => ServerBalance() == 9990f, 5);
            // Without a printer the bet stays on the board and betting waits for the round.
            Assert.Equal("10", Chips("Number_6"));
            Assert.False(Interactable("Number_1"));
            EndRoundWith("6", 1, 7);

            Console("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Console("click FunTarget");
            WaitFor(() => Console("scene") == "FunTarget", 5);
            WaitFor(() => Active("m_TakeWinPopUp"), 5);
            Assert.Equal("90", Text("m_TotalWinAmount"));
            WaitFor(() => Chips("Number_6") == "10", 5);
            Console("click m_TakeButton");
            WaitFor(() => ServerBalance() == 10080f, 5);
            WaitFor(() => Text("m_Coins") == "10080.00", 5);
            Assert.False(Active("m_TakeWinPopUp"));
            Assert.False(Interactable("m_TakeButton"));
        }

        [Fact]
        public void InfoPanelListsTheTicketsOfADateRange_AndPrintsTheReportOfOne()
        {
            Open();
            var since = DateTime.UtcNow;
            var ticket = Submit("Bet10", "Number_2");
            Console("click m_InfoButton");
            WaitFor(() => Text("Row1/ticketIdText") == ticket, 5);
            Assert.Equal("10", Text("Row1/playedText"));
            Assert.Equal("Upcoming", Text("Row1/statusText"));
            Assert.False(Active("Row2"));

            Console("type m_FromHistoryDatePicker 2020-01-01");
            Console("type m_ToHistoryDatePicker 2020-01-31");
            Console("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("Row1"), 5);

            var today = DateTime.Now.ToString("yyyy-MM-dd");
            Console("click m_ResultDetails");
            Console("type m_FromReportDatePicker 2021-03-04");
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "10", 5);
            Assert.Equal("demo", Text("ReportRow(Clone)/nameText"));
            Console("click PrintReportButton");
            var report = Printed("From Date : 2021-03-04", since);
            Assert.Contains("To Date : " + today, report);
            Assert.Contains("Retailer Name : demo", report);
            Assert.Contains("Sale Point : 10", report);
        }

        [Fact]
        public void ASelectedTicketShowsItsDetails_PrintsAgain_AndCancelsOnceForARefund()
        {
            Open();
            var since = DateTime.UtcNow;
            var ticket = Submit("Bet100", "Number_8");
            Console("click m_InfoButton");
            WaitFor(() => Text("Row1/ticketIdText") == ticket, 5);
            Console("click Row1/selectButton");

            Console("click m_DetailsButton");
            WaitFor(() => Active("m_PopUp") && Text("m_ticketIdText") == ticket, 5);
            Assert.Equal("100", Text("m_PlayedAmount"));

            Printed("Ticket ID: " + ticket, since);
            Pause(1.1);
            var printed = DateTime.UtcNow;
            Console("click ReprintButton");
            Printed("Ticket ID: " + ticket, printed);

            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            Assert.Equal(10000f, ServerBalance());
            WaitFor(() => Text("Row1/statusText") == "Cancelled" && Text("m_Coins") == "10000.00", 5);
            WaitFor(() => !Active("cancelTicketMessageBox"), 5);
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket already cancelled", 5);
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicket()
        {
            Open();
            Submit("Bet10", "Number_1");
            Submit("Bet50", "Number_1");
            EndRoundWith("1", 1, 7);
            Console("click m_InfoButton");
            WaitFor(() => Text("Row2/statusText") == "Won", 5);
            Console("click AllClaimButton");
            WaitFor(() => Text("Row1/statusText") == "Claimed" && Text("Row2/statusText") == "Claimed", 5);
            Assert.Equal(10480f, ServerBalance());
            WaitFor(() => Text("m_Coins") == "10480.00", 5);
        }

        [Fact]
        public void CloseReturnsToTheMainMenu()
        {
            Open();
            Console("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void ALoginOfTheSameUserOnAnotherDeviceShowsThePopupAndReturnsToTheLogin()
        {
            Open();
            // The menu's socket check, kept across scenes, would see it first: this is the game's own.
            Player.Run(() => UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<SocketIOManager>().gameObject));
            Post("/api/app/login", "{\"username\":\"demo\",\"password\":\"demo123\",\"deviceId\":\"terminal-2\",\"userDevice\":\"Exe\"}");
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login", 5);
        }
    }
}
