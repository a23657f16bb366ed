using System;
using System.IO;
using System.Linq;
using System.Threading;
using Lucky12Fruit;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>Lucky12Fruit's jobs, from the main menu, on the server and printer stand-ins.</summary>
    public class Lucky12FruitTests : DrawGame
    {
        public Lucky12FruitTests() : base("Lucky12Fruit", "lucky12fruit") { }

        static float ServerBalance() => JObject.Parse(Balance()).Value<float>("balance");
        /// <summary>A fruit's chip stack, read a frame later (a removed stack goes at the frame's end).</summary>
        static string Chips(string fruit) { Thread.Sleep(50); return Text(fruit + "/Chips(Clone)/chipsValueText"); }
        static string LastTicket() => Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText);

        /// <summary>Bets the chip on each fruit in turn and prints, as a person would; answers the
        /// ticket id that the program printed.</summary>
        static string Submit(string chip, params string[] fruits)
        {
            var before = LastTicket();
            Console("click " + chip);
            foreach (var f in fruits) Console("click " + f);
            Console("click m_BetButton");
            WaitFor(() => LastTicket() != before, 5);
            return LastTicket();
        }

        [Fact]
        public void AChipBetsOnAFruit_AGroupSlotBetsItOnEachFruitOfItsGroup()
        {
            Open();
            // The 10 is chosen at the start: it grows for half a second.
            Thread.Sleep(600);
            Assert.Equal(1.1f, Player.Run(() => PlayerConsole.Find("Bet10").transform.localScale.x), 3);
            Console("click Fruit_5");
            Console("click Bet50");
            Console("click AllOddBet");
            Console("click AllJacksBet");
            Assert.Equal("60", Chips("Fruit_5"));
            Assert.Equal("100", Chips("Fruit_1"));
            Assert.Equal("50", Chips("Fruit_2"));
            Assert.Equal("50", Chips("Fruit_11"));
            Assert.Equal("", Chips("Fruit_6"));
            Assert.Equal("510", Text("m_TotalBetPlaced"));
            Assert.Equal("9490.00", Text("m_Coins"));
            WaitFor(() => Player.Run(() => PlayerConsole.Find("Bet50").transform.localScale.x) > 1.09f, 2);
            Assert.Equal(1f, Player.Run(() => PlayerConsole.Find("Bet10").transform.localScale.x), 2);
        }

        [Fact]
        public void AFruitTakesAtMost10000_AndAChipOrGroupBeyondTheCoinsShowsNotEnoughCoins()
        {
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Console("click Bet5000");
            for (int i = 0; i < 3; i++) Console("click Fruit_1");
            Assert.Equal("10000", Chips("Fruit_1"));
            Assert.Equal("5000.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));

            Console("click Bet1000");
            Console("click AllEvenBet");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Chips("Fruit_2"));
            Assert.Equal("5000.00", Text("m_Coins"));
        }

        [Fact]
        public void RightClickClearsOneFruitForARefund_DoubleAndClearAll_RebetPutsTheLastTicketBack()
        {
            Open();
            Console("click Fruit_3");
            Console("click Fruit_3");
            Console("click Fruit_4");
            Console("click Fruit_4 right");
            Assert.Equal("", Chips("Fruit_4"));
            Assert.Equal("20", Chips("Fruit_3"));
            Assert.Equal("9980.00", Text("m_Coins"));

            Console("click m_DoubleButton");
            Assert.Equal("40", Chips("Fruit_3"));
            Assert.Equal("9960.00", Text("m_Coins"));
            Console("click m_ClearButton");
            Assert.Equal("", Chips("Fruit_3"));
            Assert.Equal("10000.00", Text("m_Coins"));

            Submit("Bet50", "Fruit_4", "Fruit_9");
            Assert.Equal("", Chips("Fruit_4"));
            Console("click m_RebetButton");
            Assert.Equal("50", Chips("Fruit_4"));
            Assert.Equal("50", Chips("Fruit_9"));
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void PrintSendsTheBet_TheBalanceFallsAndTheTicketPrintsEachFruitsAmountAndTheBarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Assert.Equal("Print", Text("m_BetButton/Text (TMP)"));
            var ticket = Submit("Bet50", "Fruit_2", "Fruit_2", "Fruit_12");
            Assert.Equal(9850f, ServerBalance());
            WaitFor(() => Text("m_Coins") == "9850.00", 5);

            var text = Printed("Ticket ID: " + ticket, since);
            Assert.Contains("Game Name: Lucky 12 Fruit", text);
            Assert.Contains("Terminal: demo", text);
            Assert.Contains("Game ID: " + GameId, text);
            Assert.Contains("Total Point: 150", text);
            // Each fruit is its icon; with no icon image the printer writes its number, a little
            // above its amount.
            Assert.Matches(@"2\s+12\s+100\s+50", text);
            Assert.True(File.Exists(Path.Combine(@"C:\TeltaTec_Barcodes", "Barcode_" + ticket + ".png")));
            Assert.Matches(@"\bimage\b", text);
        }

        [Fact]
        public void TheRoundClosesBetsNearItsEnd_TheRingStopsOnTheServersFruitAndShowsTheWin()
        {
            Open(17, "5");
            var drawBefore = Text("m_NextDrawTimeText");
            Assert.InRange(int.Parse(Text("m_TimerText")), 12, 17);
            Submit("Bet10", "Fruit_5");
            // A bet left on the board when bets close is lost, not refunded.
            Console("click Fruit_8");
            Assert.Equal("9980.00", Text("m_Coins"));

            WaitFor(() => !Interactable("Fruit_8"), 10);
            Assert.Equal("", Chips("Fruit_8"));
            Assert.Equal("9980.00", Text("m_Coins"));
            Assert.False(Interactable("AllOddBet"));

            // At zero the light runs round the ring and stops on the fifth fruit: 10 × 11 won.
            WaitFor(() => Text("m_TotalWinAmount") == "110", 20);
            Assert.Equal(new[] { "SlotGlow5" }, Player.Run(() => UIManager.Instance.m_LuckyFruitAnim.m_SlotGlows.Where(g => g.activeSelf).Select(g => g.name).ToArray()));
            WaitFor(() => Text("SpecialHistoryCard(Clone)/m_WinNumber") == "5" && Text("m_NextDrawTimeText") != drawBefore, 5);
            Assert.True(Interactable("Fruit_8"));
            Assert.InRange(int.Parse(Text("m_TimerText")), 80, 90);
        }

        [Fact]
        public void AWinningTicketPaysByItsIdOrFromTheHistory_ALosingAUsedOrUnknownOneShowsTheServersMessage()
        {
            Open();
            var win = Submit("Bet10", "Fruit_4");
            var lose = Submit("Bet10", "Fruit_6");
            var listed = Submit("Bet100", "Fruit_4");
            EndRoundWith("4", 1, 7);

            Console("type claimInputField " + win);
            Console("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 110 points", Text("winClaimMessageText"));
            Assert.Equal(9990f, ServerBalance());

            foreach (var (id, message) in new[] { (lose, "Better luck next time! This ticket did not win"), (win, "Ticket already claimed"), ("0000000000", "Invalid ticket id") })
            {
                WaitFor(() => !Active("winClaimPopup") && !Active("noWinPopup"), 5);
                Console("type claimInputField " + id);
                Console("click claimButton");
                WaitFor(() => Active("noWinPopup"), 5);
                Assert.Equal(message, Text("noWinMessageText"));
            }

            WaitFor(() => !Active("noWinPopup"), 5);
            Console("click m_InfoButton");
            WaitFor(() => Text("Row1/ticketIdText") == listed, 5);
            Console("click Row1/selectButton");
            Console("click CalimTicketButton");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal(11090f, ServerBalance());
            WaitFor(() => Text("m_Coins") == "11090.00", 5);
        }

        [Fact]
        public void OnATerminalWithoutPrinterAnUntakenWinIsOfferedOnOpening_TakeAddsItToTheBalance()
        {
            Open(onMenu: () => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Assert.Equal("Bet", Text("m_BetButton/Text (TMP)"));
            Console("click Fruit_6");
            Console("click m_BetButton");
            WaitFor(() => ServerBalance() == 9990f, 5);
            // Without a printer the bet stays on the board and betting waits for the round.
            Assert.Equal("10", Chips("Fruit_6"));
            Assert.False(Interactable("Fruit_1"));
            EndRoundWith("6", 1, 7);

            Console("click m_CloseButton2");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Console("click Lucky12Fruit");
            WaitFor(() => Console("scene") == "Lucky12Fruit", 5);
            WaitFor(() => Active("m_TakeWinPopUp"), 5);
            Assert.Equal("110", Text("m_TotalWinAmount"));
            WaitFor(() => Chips("Fruit_6") == "10" && Text("m_WinNumber") == "6", 5);
            Console("click m_TakeButton");
            WaitFor(() => ServerBalance() == 10100f, 5);
            WaitFor(() => Text("m_Coins") == "10100.00", 5);
            Assert.False(Active("m_TakeWinPopUp"));
            Assert.False(Interactable("m_TakeButton"));
        }

        [Fact]
        public void InfoPanelListsTheTicketsOfADateRange_AndPrintsTheReportOfOne()
        {
            Open();
            var since = DateTime.UtcNow;
            var ticket = Submit("Bet10", "Fruit_2");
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
            Console("type m_FromReportDatePicker 2021-05-06");
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "10", 5);
            Console("click PrintReportButton");
            var report = Printed(": 2021-05-06", since);
            Assert.Matches(@"Game Name\s+: Lucky 12 Fruit", report);
            Assert.Matches(@"To Date\s+: " + today, report);
            Assert.Matches(@"Retailer Name\s+: demo", report);
            Assert.Matches(@"Sale Point\s+: 10\b", report);
        }

        [Fact]
        public void ASelectedTicketShowsItsDetails_PrintsAgain_AndCancelsOnceForARefund()
        {
            Open();
            var since = DateTime.UtcNow;
            var ticket = Submit("Bet100", "Fruit_8");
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
            Assert.Matches(@"8\s+100", Printed("Ticket ID: " + ticket, printed));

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
            Submit("Bet10", "Fruit_1");
            Submit("Bet50", "Fruit_1");
            EndRoundWith("1", 1, 7);
            Console("click m_InfoButton");
            WaitFor(() => Text("Row2/statusText") == "Won", 5);
            Console("click AllClaimButton");
            WaitFor(() => Text("Row1/statusText") == "Claimed" && Text("Row2/statusText") == "Claimed", 5);
            Assert.Equal(10600f, ServerBalance());
            WaitFor(() => Text("m_Coins") == "10600.00", 5);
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
