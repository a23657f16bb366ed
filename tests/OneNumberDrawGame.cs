/*
 * Holds the checks that GrandChance and HorseRace share, each run through the player console on
 * the subclass's own scene and game id. The checks cover chips and slot stakes, the 10000 cap per
 * slot, the not-enough-coins warning, clear, double, rebet, sending and printing a ticket, claims,
 * history, the report, details, cancelling, reprinting and a second login elsewhere. A subclass
 * passes its first chip, multiplier and printed texts to the constructor, and says where the bets
 * on the table and the shown results are found; xUnit then runs every inherited [Fact] once for
 * each subclass. Expected balances are traced from the opening 10000, and wins as stake ×
 * multiplier.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>What GrandChance and HorseRace do alike, as each runs it: slots Bet_n that pay a
    /// stake times the game's multiplier times the booster when n is drawn, chips, the table's
    /// buttons, the printed ticket, claims and the info panel (the same code in both).</summary>
    public abstract class OneNumberDrawGame : DrawGame
    {
        /// <summary>
        /// These are set once by the constructor: firstChip and multiplier feed the expected
        /// numbers below, and the strings feed the expected texts and the button name.
        /// </summary>
        readonly int firstChip, multiplier;
        readonly string printedName, club, resultLabel, closeButton;

        /// <param name="firstChip">the chip picked on opening</param>
        /// <param name="multiplier">what a winning number pays a stake of 1</param>
        /// <param name="printedName">the game's name on a ticket</param>
        /// <param name="club">the name on top of a printed report</param>
        /// <param name="resultLabel">the ticket details' result text</param>
        /// <param name="closeButton">the button back to the main menu</param>
        protected OneNumberDrawGame(string scene, string gameId, int firstChip, int multiplier, string printedName, string club, string resultLabel, string closeButton)
            : base(scene, gameId)
        {
            this.firstChip = firstChip;
            this.multiplier = multiplier;
            this.printedName = printedName;
            this.club = club;
            this.resultLabel = resultLabel;
            this.closeButton = closeButton;
        }

        /// <summary>For Player.Run: the BetManager's playerBets; the result strip's HistoryBase
        /// objects.</summary>
        protected abstract System.Collections.ICollection BetsOnTheTable { get; }
        /// <summary>
        /// This is the number of results the strip holds; the opening check expects it to be 9.
        /// </summary>
        protected abstract int ResultsShown { get; }

        /// <summary>
        /// Reads a slot's stake from its chip clone's label. An empty string means there is no
        /// chip, since Text gives "" for a path that is not on screen.
        /// </summary>
        protected static string Chip(string slot) => Text(slot + "/chipsParrent/Chips(Clone)/chipsValueText");

        /// <summary>Opens the game and checks the balance, the next draw, the game id, the bet
        /// button's label, the result strip and the running timer; gives the last result.</summary>
        protected string OpenAndCheckTheTable(string betLabel)
        {
            Open();
            // Waits until the balance reads 10000 and a next draw time is shown, because both are
            // filled in after the scene opens.
            WaitFor(() => Text("m_Coins") == "10000.00" && Text("m_NextDrawTimeText") != "", 5);
            Assert.Equal(GameId, Text("m_GameIdText"));
            Assert.Equal(betLabel, Text("m_BetButton/Text (TMP)"));
            // The newest result is the first entry of the server's lastresults list, and the
            // strip's special card must show that same result.
            var last = (string)JObject.Parse(Get($"/api/app/lastresults?adminId={AdminId}&gameId={GameId}&limit=10"))["data"][0]["drawno"];
            WaitFor(() => Text("HistoryBase_Special(Clone)/m_Result") == last, 5);
            Assert.Equal(9, Player.Run(() => ResultsShown));
            // Two readings 1.5 s apart show the timer counting down; a stalled timer would give
            // the same number twice.
            var first = int.Parse(Text("m_TimerText"));
            Pause(1.5);
            Assert.True(int.Parse(Text("m_TimerText")) < first);
            return last;
        }

        /// <summary>A round that ends in 16 s with 7 and the 2x booster: 20 sent on 7, then what
        /// is left on the table goes and the buttons lock when bets close at 11 s.</summary>
        protected void Send20On7AndCloseTheBets()
        {
            Open(16, "7", 2);
            // Two clicks with the 10 chip put 20 on 7, which is then sent. The later 10 on Bet_1
            // stays on the table unsent.
            Console("click Chip_10");
            Console("click Bet_7");
            Console("click Bet_7");
            Console("click m_BetButton");
            Console("click Bet_1");
            // Waits for bets to close. The unsent 10 on Bet_1 is then gone, not returned, and both
            // that slot and the cancel button are locked.
            WaitFor(() => !Interactable("m_BetButton"), 8);
            Assert.Equal("", Chip("Bet_1"));
            Assert.False(Interactable("Bet_1"));
            Assert.False(Interactable("CancelTicketButton"));
        }

        /// <summary>After the draw: the table opens again and the next round's timer runs.</summary>
        protected static void TheNextRoundOpens()
        {
            Assert.True(Interactable("m_BetButton"));
            Assert.True(Interactable("CancelTicketButton"));
            // A timer above 80 can only belong to the next round, because the closed round ended
            // within 16 s.
            WaitFor(() => int.Parse(Text("m_TimerText")) > 80, 5);
        }

        [Fact]
        public void AChipPicksTheStakeThatEachClickOnASlotAddsAndTakesOffTheBalance()
        {
            Open();
            // Worked: the first click adds firstChip, and two clicks with Chip_50 add 100. With a
            // first chip of 10, the slot and the total show 110 and the balance shows 9890.
            Console("click Bet_4");
            Console("click Chip_50");
            Console("click Bet_4");
            Console("click Bet_4");
            var staked = firstChip + 100;
            Assert.Equal(staked.ToString(), Chip("Bet_4"));
            Assert.Equal(staked.ToString(), Text("m_TotalBetPlaced"));
            Assert.Equal($"{10000 - staked}.00", Text("m_Coins"));
        }

        [Fact]
        public void ARightClickTakesTheSlotsStakeBackToTheBalance()
        {
            Open();
            // Bet_4 gets 2 × firstChip and Bet_9 gets firstChip. The right click returns Bet_4's
            // whole stake, so only Bet_9's firstChip stays on the table and off the balance.
            Console("click Bet_4");
            Console("click Bet_4");
            Console("click Bet_9");
            Console("click Bet_4 right");
            WaitFor(() => Chip("Bet_4") == "", 1);
            Assert.Equal(firstChip.ToString(), Text("m_TotalBetPlaced"));
            Assert.Equal($"{10000 - firstChip}.00", Text("m_Coins"));
        }

        [Fact]
        public void ASlotTakesNoMoreThan10000()
        {
            // GiveDemo adds 5000 before the game opens, so the balance of 15000 can cover more
            // than one slot's cap.
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Console("click Chip_1000");
            // Eleven clicks of 1000 would make 11000, but the slot stops at 10000 and only 10000
            // leaves the balance. No not-enough-coins warning appears, because the cap is not a
            // shortage of coins.
            for (int i = 0; i < 11; i++) Console("click Bet_1");
            Assert.Equal("10000", Chip("Bet_1"));
            Assert.Equal("5000.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));
        }

        [Fact]
        public void AClickBeyondTheBalanceShowsNotEnoughCoinsForTwoSecondsAndStakesNothing()
        {
            Open();
            Console("click Chip_1000");
            // Ten clicks of 1000 use up the whole 10000, so the next click, even on another slot,
            // has nothing to pay with.
            for (int i = 0; i < 10; i++) Console("click Bet_2");
            Assert.Equal("0.00", Text("m_Coins"));
            Console("click Bet_3");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Chip("Bet_3"));
            Assert.Equal("10000", Text("m_TotalBetPlaced"));
            // The warning goes away by itself; the 3 s limit leaves room for its two seconds.
            WaitFor(() => !Active("m_NotEnoughCoins"), 3);
        }

        [Fact]
        public void ClearTakesEveryStakeOffTheTableAndReturnsItToTheBalance()
        {
            Open();
            Console("click Bet_1");
            Console("click Bet_9");
            // The balance is checked at once, but the chips are waited for, since they can leave
            // the slots a moment later.
            Console("click m_ClearButton");
            Assert.Equal("10000.00", Text("m_Coins"));
            WaitFor(() => Chip("Bet_1") == "" && Chip("Bet_9") == "", 1);
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            // No entry may remain in the manager's list of bets either, not only on screen.
            Assert.Empty(Player.Run(() => BetsOnTheTable));
        }

        [Fact]
        public void DoubleDoublesEachStakeAndTakesTheSameAgainOffTheBalance()
        {
            Open();
            Console("click Bet_1");
            Console("click Chip_50");
            Console("click Bet_9");
            // Worked: firstChip on Bet_1 and 50 on Bet_9 become 2 × firstChip and 100. With a
            // first chip of 10, the total is 120 and the balance is 9880.
            Console("click m_DoubleButton");
            Assert.Equal((2 * firstChip).ToString(), Chip("Bet_1"));
            Assert.Equal("100", Chip("Bet_9"));
            Assert.Equal((2 * firstChip + 100).ToString(), Text("m_TotalBetPlaced"));
            Assert.Equal($"{10000 - 2 * firstChip - 100}.00", Text("m_Coins"));
        }

        [Fact]
        public void DoubleWithLessOnTheBalanceThanOnTheTableShowsNotEnoughCoins()
        {
            Open();
            Console("click Chip_1000");
            for (int i = 0; i < 6; i++) Console("click Bet_5");
            // With 6000 on the table and 4000 left, doubling would need another 6000. It is
            // refused and the total stays 6000.
            Console("click m_DoubleButton");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("6000", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void TheBetButtonSendsTheBetClearsTheTableAndPrintsTheTicketWithItsBarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Console("click Chip_10");
            Console("click Bet_1");
            Console("click Bet_3");
            Console("click Bet_3");
            Console("click m_BetButton");
            JToken tickets = null;
            // The lambda stores the server's ticket list while it checks it, so the list the wait
            // saw is the one asserted on. The chip leaving Bet_3 shows that the table was cleared.
            WaitFor(() => Chip("Bet_3") == "" && (tickets = JObject.Parse(Get($"/api/app/gamehistory?id={DemoId}&gameId={GameId}"))["data"]).Any(), 5);
            // Single fails unless the server recorded exactly one ticket.
            var id = (string)tickets.Single()["ticketId"];
            // 10 on Bet_1 plus 20 on Bet_3 makes 30 played.
            Assert.Equal(30, (int)tickets[0]["played"]);
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: " + printedName, ticket);
            Assert.Contains("Terminal: demo", ticket);
            Assert.Contains("Total Point: 30", ticket);
            // Each slot number is followed by its amount, in slot order: 1 with 10, then 3 with
            // 20.
            Assert.Matches(@"1\s+10\s+3\s+20", ticket);
            // The barcode is looked for as an image entry in the printed text.
            Assert.Contains(" image ", ticket);
            WaitFor(() => Text("m_Coins") == "9970.00", 5);
        }

        [Fact]
        public void RebetPutsTheLastPrintedBetsBackOnTheTable()
        {
            Open();
            Console("click Bet_6");
            Console("click Bet_8");
            Console("click m_BetButton");
            WaitFor(() => Chip("Bet_6") == "", 1);
            // Rebet brings back the sent ticket: firstChip on Bet_6 and firstChip on Bet_8, 2 ×
            // firstChip in total. The rebet button is then no longer clickable.
            Console("click m_RebetButton");
            Assert.Equal(firstChip.ToString(), Chip("Bet_6"));
            Assert.Equal((2 * firstChip).ToString(), Text("m_TotalBetPlaced"));
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void RebetPutsNothingBackWhereASlotWouldPass10000()
        {
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Console("click Chip_10");
            Console("click Bet_7");
            Console("click m_BetButton");
            WaitFor(() => Chip("Bet_7") == "", 1);
            Console("click Chip_1000");
            // Worked: the 10 sent on Bet_7 leaves 14990, and ten clicks of 1000 put 10000 unsent
            // on Bet_7, leaving 4990. Rebet would add the sent 10 to make 10010, past the cap, so
            // nothing comes back and the balance stays 4990.
            for (int i = 0; i < 10; i++) Console("click Bet_7");
            Console("click m_RebetButton");
            Assert.Equal("10000", Chip("Bet_7"));
            Assert.Equal("4990.00", Text("m_Coins"));
        }

        [Fact]
        public void WithoutAPrinterTheRoundsSentBetComesBackOnReopening()
        {
            // The device is marked as mobile before the game opens, which is the case the test
            // name calls without a printer.
            Open(onMenu: () => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Console("click Chip_10");
            Console("click Bet_7");
            Console("click Bet_7");
            Console("click m_BetButton");
            WaitFor(() => Coins() == 9980, 5);
            Reopen(closeButton);
            // The sent 20 comes back as a locked stake that is shown but cannot be changed.
            WaitFor(() => Chip("Bet_7") == "20", 5);
            Assert.False(Interactable("Bet_7"));
        }

        [Fact]
        public void ClaimingAWinningTicketByItsIdPaysItsWin()
        {
            Open();
            // WinningTicket leaves a sent, winning ticket of 20, which takes the balance to 9980.
            // The claim then pays 20 × multiplier on top.
            var id = WinningTicket();
            Console("type claimInputField " + id);
            Console("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal($"Congratulations! You won {20 * multiplier} points", Text("winClaimMessageText"));
            WaitFor(() => Text("m_Coins") == $"{9980 + 20 * multiplier}.00", 5);
            // The id field is emptied once the claim goes through.
            Assert.Equal("", Text("claimInputField/Text Area/Text"));
            WaitFor(() => !Active("winClaimPopup"), 3);
        }

        [Fact]
        public void ClaimingALosingTicketShowsTheServersAnswerAndPaysNothing()
        {
            Open();
            var id = Ticket(("3", 20));
            // 20 on 3 loses when 7 is drawn, so the server's balance stays at 10000 − 20 = 9980.
            EndRoundWith("7", 1, 0);
            Console("type claimInputField " + id);
            Console("click claimButton");
            WaitFor(() => Active("noWinPopup"), 5);
            Assert.Equal("Better luck next time! This ticket did not win", Text("noWinMessageText"));
            Assert.Contains("\"balance\":9980", Balance());
        }

        [Fact]
        public void HistoryListsTheDaysTicketsAndAnEarlierRangeListsNone()
        {
            Open();
            var id = Ticket(("5", 10));
            Console("click m_InfoButton");
            // The day's only ticket is row 1, still Upcoming because its round has not been drawn,
            // and there is no row 2.
            WaitFor(() => Text("Row1/ticketIdText") == id, 5);
            Assert.Equal("Upcoming", Text("Row1/statusText"));
            Assert.Equal("10", Text("Row1/playedText"));
            Assert.False(Active("Row2"));

            // A one-day range three days back holds no tickets, so row 1 disappears.
            // HistoryRefresh lists today again and resets the from date to today.
            var day = DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd");
            Console("type m_FromHistoryDatePicker " + day);
            Console("type m_ToHistoryDatePicker " + day);
            Console("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("Row1"), 5);

            Console("click HistoryRefresh");
            WaitFor(() => Active("Row1"), 5);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("m_FromHistoryDatePicker/Text (TMP)"));
        }

        [Fact]
        public void TheReportSumsTheDateRangeAndPrints()
        {
            Open();
            WinningTicket();
            var win = (20 * multiplier).ToString();
            var since = DateTime.UtcNow;
            Console("click m_InfoButton");
            Console("click m_ResultDetails");
            // A range starting 23 days back takes in today's winning ticket.
            var from = DateTime.Today.AddDays(-23).ToString("yyyy-MM-dd");
            Console("type m_FromReportDatePicker " + from);
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportDetailsItem(Clone)/playPointsText") == "20", 5);
            Assert.Equal(win, Text("ReportDetailsItem(Clone)/winPointsText"));
            Assert.Equal(win, Text("ReportDetailsItem(Clone)/unclaimText"));
            // Worked: net is played minus won, 20 − 20 × multiplier, so a multiplier of 10 gives
            // 20 − 200 = −180. The whole win is still counted as unclaimed.
            Assert.Equal((20 - 20 * multiplier).ToString(), Text("ReportDetailsItem(Clone)/netText"));

            Console("click PrintReportButton");
            // The printed report is found by its from date among what was printed after since.
            var report = Printed("From Date : " + from, since);
            Assert.Contains(club, report);
            Assert.Contains("Retailer Name : demo", report);
            Assert.Contains("Win Point : " + win, report);
        }

        [Fact]
        public void DetailsShowTheSelectedTicketForTwoSeconds()
        {
            Open();
            var id = WinningTicket();
            SelectRow(id);
            Console("click m_DetailsButton");
            WaitFor(() => Text("m_ticketIdText") == id, 5);
            Assert.Equal("20", Text("m_PlayedAmount"));
            Assert.Equal((20 * multiplier).ToString(), Text("m_WonAmount"));
            // The result label shows 7, the number drawn in WinningTicket's round.
            Assert.Equal("7", Text(resultLabel));
            // The details popup closes by itself, within the 3 s allowed for its two seconds.
            WaitFor(() => !Active("m_PopUp"), 3);
        }

        [Fact]
        public void CancellingTheSelectedTicketRefundsIt()
        {
            Open();
            var id = Ticket(("4", 50));
            SelectRow(id);
            Console("click CancelTicketButton");
            // 50 on 4 in a round not yet drawn is refunded in full, back to 10000, and its row
            // changes to Cancelled.
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            WaitFor(() => Text("m_Coins") == "10000.00" && Text("Row1/statusText") == "Cancelled", 5);
            WaitFor(() => !Active("cancelTicketMessageBox"), 3);
        }

        [Fact]
        public void ATicketWhoseDrawIsOverCannotBeCancelled()
        {
            Open();
            var id = WinningTicket();
            SelectRow(id);
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cannot be cancelled after the draw", 5);
            // The server's balance keeps the 20 stake off: it reads 9980, with no refund and no
            // win paid.
            Assert.Contains("\"balance\":9980", Balance());
        }

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            Open();
            var id = Ticket(("2", 15), ("9", 25));
            SelectRow(id);
            var since = DateTime.UtcNow;
            Console("click ReprintButton");
            var ticket = Printed("Ticket ID: " + id, since);
            // The total is 15 + 25 = 40, and each slot is followed by its amount.
            Assert.Contains("Total Point: 40", ticket);
            Assert.Matches(@"2\s+15\s+9\s+25", ticket);
            Assert.Contains(" image ", ticket);
        }

        [Fact]
        public void TheClaimButtonOfTheInfoPanelClaimsTheSelectedTicket()
        {
            Open();
            var id = WinningTicket();
            SelectRow(id);
            Console("click CalimTicketButton");
            WaitFor(() => Active("winClaimPopup"), 5);
            WaitFor(() => Text("m_Coins") == $"{9980 + 20 * multiplier}.00", 5);
            WaitFor(() => Text("Row1/statusText") == "Claimed", 5);
        }

        /// <summary>From the info panel, then from the home screen's button.</summary>
        [Fact]
        public void ClaimAllPaysEveryWinningTicketOfTheGame()
        {
            // Worked: 20 on 7, then 10 on 7 plus 10 on 1, stake 40 and leave 9960; with 7 drawn,
            // the 30 on 7 wins 30 × multiplier. A further WinningTicket stakes 20, leaving 9940,
            // and the home button pays its 20 × multiplier, 50 × multiplier in all. No unclaimed
            // ticket is then left on the server.
            Open();
            Ticket(("7", 20));
            Ticket(("7", 10), ("1", 10));
            EndRoundWith("7", 1, 0);
            Console("click m_InfoButton");
            Console("click AllClaimButton");
            WaitFor(() => Text("m_Coins") == $"{9960 + 30 * multiplier}.00", 5);

            WinningTicket();
            Console("click AllClaimHomeButton");
            WaitFor(() => Text("m_Coins") == $"{9940 + 50 * multiplier}.00", 5);
            Assert.DoesNotContain("\"claimed\":false", Get("/standin/state"));
        }

        [Fact]
        public void CloseGoesBackToTheMainMenu()
        {
            Open();
            Console("click " + closeButton);
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void ALoginOfTheSameUserOnAnotherDeviceSendsTheGameBackToTheLogin()
        {
            Open();
            StopTheMenusSocket();
            LogInElsewhere();
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login", 5);
        }
    }
}
