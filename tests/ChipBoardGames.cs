using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>What FunTarget's and Lucky12Fruit's tests share: a board of slots "Prefix_n" that
    /// chips Bet1..Bet5000 stake on, a win of the stake times the game's multiplier, and the jobs
    /// that the two games do alike (tickets in the info panel, claim all, close, a second login).</summary>
    public abstract class ChipBoardGame : DrawGame
    {
        readonly string m_Slot, m_CloseButton;
        protected readonly int Pays;

        /// <summary>slot: the slots' prefix; pays: a winning stake's multiplier; closeButton: the
        /// button that the terminal without printer leaves by.</summary>
        protected ChipBoardGame(string scene, string gameId, string slot, int pays, string closeButton) : base(scene, gameId)
        {
            m_Slot = slot;
            Pays = pays;
            m_CloseButton = closeButton;
        }

        /// <summary>The id of the last ticket that the game printed.</summary>
        protected abstract string LastTicket();

        /// <summary>A line that the game's report prints beside the dates and totals, or null.</summary>
        protected virtual string ReportTitle => null;

        protected string Slot(int n) => m_Slot + n;
        /// <summary>A slot's chip stack, read a frame later (a removed stack goes at the frame's end).</summary>
        protected static string Chips(string slot) { Thread.Sleep(50); return Text(slot + "/Chips(Clone)/chipsValueText"); }

        /// <summary>Bets the chip on each slot in turn and submits, as a person would; answers the
        /// ticket id that the program printed.</summary>
        protected string Submit(string chip, params string[] slots)
        {
            var before = LastTicket();
            Console("click " + chip);
            foreach (var s in slots) Console("click " + s);
            Console("click m_BetButton");
            WaitFor(() => LastTicket() != before, 5);
            return LastTicket();
        }

        /// <summary>With 5000 more points, three 5000 chips on slot 1 stop at its limit of 10000.</summary>
        protected void OpenAndFillSlot1()
        {
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Console("click Bet5000");
            for (int i = 0; i < 3; i++) Console("click " + Slot(1));
            Assert.Equal("10000", Chips(Slot(1)));
            Assert.Equal("5000.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));
        }

        /// <summary>Double stakes slot 3 (holding stake) again, Clear gives everything back, and Rebet
        /// puts the last ticket back on the board once.</summary>
        protected void DoubleClearAndRebet(int stake)
        {
            Console("click m_DoubleButton");
            Assert.Equal((2 * stake).ToString(), Chips(Slot(3)));
            Assert.Equal((10000 - 2 * stake) + ".00", Text("m_Coins"));
            Console("click m_ClearButton");
            Assert.Equal("", Chips(Slot(3)));
            Assert.Equal("10000.00", Text("m_Coins"));
            Assert.Equal("0", Text("m_TotalBetPlaced"));

            Submit("Bet50", Slot(4), Slot(9));
            Assert.Equal("", Chips(Slot(4)));
            Console("click m_RebetButton");
            Assert.Equal("50", Chips(Slot(4)));
            Assert.Equal("50", Chips(Slot(9)));
            Assert.False(Interactable("m_RebetButton"));
        }

        /// <summary>What a printed ticket of the game shows beside its lines.</summary>
        protected void AssertTicket(string text, string ticket, int total)
        {
            Assert.Contains("Terminal: demo", text);
            Assert.Contains("Game ID: " + GameId, text);
            Assert.Contains("Total Point: " + total, text);
            Assert.True(File.Exists(BarcodeFile(ticket)));
            Assert.Matches(@"\bimage\b", text);
        }

        /// <summary>Claims the winning ticket of 10 by its id, then shows the server's message for
        /// the losing one, the used one and an unknown id.</summary>
        protected void ClaimByIdThenRefused(string win, string lose)
        {
            Console("type claimInputField " + win);
            Console("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal($"Congratulations! You won {10 * Pays} points", Text("winClaimMessageText"));

            foreach (var (id, message) in new[] { (lose, "Better luck next time! This ticket did not win"), (win, "Ticket already claimed"), ("0000000000", "Invalid ticket id") })
            {
                WaitFor(() => !Active("winClaimPopup") && !Active("noWinPopup"), 5);
                Console("type claimInputField " + id);
                Console("click claimButton");
                WaitFor(() => Active("noWinPopup"), 5);
                Assert.Equal(message, Text("noWinMessageText"));
            }
        }

        [Fact]
        public void RebetPutsNothingBackWhereASlotWouldPass10000()
        {
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Submit("Bet10", Slot(4));
            Console("click Bet5000");
            Console("click " + Slot(4));
            Console("click " + Slot(4));
            Console("click m_RebetButton");
            Assert.Equal("10000", Chips(Slot(4)));
            Assert.Equal("4990.00", Text("m_Coins"));
        }

        [Fact]
        public void OnATerminalWithoutPrinterAnUntakenWinIsOfferedOnOpening_TakeAddsItToTheBalance()
        {
            Open(onMenu: () => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Assert.Equal("Bet", Text("m_BetButton/Text (TMP)"));
            Console("click Bet10");
            Console("click " + Slot(6));
            Console("click m_BetButton");
            WaitFor(() => Coins() == 9990f, 5);
            // Without a printer the bet stays on the board and betting waits for the round.
            Assert.Equal("10", Chips(Slot(6)));
            Assert.False(Interactable(Slot(1)));
            EndRoundWith("6", 1, 7);

            Reopen(m_CloseButton);
            WaitFor(() => Active("m_TakeWinPopUp"), 5);
            Assert.Equal((10 * Pays).ToString(), Text("m_TotalWinAmount"));
            WaitFor(() => Chips(Slot(6)) == "10" && Text("m_WinNumber") == "6", 5);
            Console("click m_TakeButton");
            WaitFor(() => Coins() == 9990f + 10 * Pays, 5);
            WaitFor(() => Text("m_Coins") == (9990 + 10 * Pays) + ".00", 5);
            Assert.False(Active("m_TakeWinPopUp"));
            Assert.False(Interactable("m_TakeButton"));
        }

        [Fact]
        public void InfoPanelListsTheTicketsOfADateRange_AndPrintsTheReportOfOne()
        {
            Open();
            var since = DateTime.UtcNow;
            var ticket = Submit("Bet10", Slot(2));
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
            var report = Printed(": 2021-03-04", since);
            if (ReportTitle != null) Assert.Matches(ReportTitle, report);
            Assert.Matches(@"From Date\s+: 2021-03-04", report);
            Assert.Matches(@"To Date\s+: " + today, report);
            Assert.Matches(@"Retailer Name\s+: demo", report);
            Assert.Matches(@"Sale Point\s+: 10\b", report);
        }

        [Fact]
        public void ASelectedTicketShowsItsDetails_PrintsAgain_AndCancelsOnceForARefund()
        {
            Open();
            var since = DateTime.UtcNow;
            var ticket = Submit("Bet100", Slot(8));
            SelectRow(ticket);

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
            Assert.Equal(10000f, Coins());
            WaitFor(() => Text("Row1/statusText") == "Cancelled" && Text("m_Coins") == "10000.00", 5);
            WaitFor(() => !Active("cancelTicketMessageBox"), 5);
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket already cancelled", 5);
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicket()
        {
            Open();
            Submit("Bet10", Slot(1));
            Submit("Bet50", Slot(1));
            EndRoundWith("1", 1, 7);
            Console("click m_InfoButton");
            WaitFor(() => Text("Row2/statusText") == "Won", 5);
            Console("click AllClaimButton");
            WaitFor(() => Text("Row1/statusText") == "Claimed" && Text("Row2/statusText") == "Claimed", 5);
            Assert.Equal(9940f + 60 * Pays, Coins());
            WaitFor(() => Text("m_Coins") == (9940 + 60 * Pays) + ".00", 5);

            // The home screen's button claims the win of the next round.
            WaitFor(() => !JObject.Parse(Get("/standin/round?gameId=" + GameId)).Value<bool>("declared"), 10);
            WinningTicket();
            Console("click AllClaimHomeButton");
            WaitFor(() => Coins() == 9920f + 80 * Pays, 5);
            WaitFor(() => Text("m_Coins") == (9920 + 80 * Pays) + ".00", 5);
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
            StopTheMenusSocket();
            LogInElsewhere();
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login", 5);
        }
    }
}
