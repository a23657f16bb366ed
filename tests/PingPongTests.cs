/*
 * Drives the betting table shared by the two games through text console commands, then checks
 * on-screen texts, the server's balance and what was printed. Every test calls Open first, so play
 * starts at 10000 coins with the 10 chip picked until another chip is clicked. BetAndPrint is the
 * common way to send a bet: it returns the new ticket id once the printer's barcode text changes.
 * The abstract members let each derived game say how its barcode, picked chip and print state are
 * read. EndRoundWith settles a round on demand so claims can be tested, and Reopen brings the game
 * back for the tests without a printer.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>The jobs that PingPong1 and PingPong2 share (the same twelve slots, chips, line
    /// buttons, claims and info panel), driven from the main menu through the console as a person
    /// would, on the server and printer stand-ins.</summary>
    public abstract class PingPongTests : DrawGame
    {
        /// <summary>
        /// Arcade name that the printed report must contain. Only the report test reads it.
        /// </summary>
        readonly string m_Arcade;

        /// <summary>
        /// The scene and game id go to DrawGame; only the arcade name is kept here.
        /// </summary>
        protected PingPongTests(string scene, string gameId, string arcade) : base(scene, gameId) { m_Arcade = arcade; }

        /// <summary>The id that the printer last took, the ticket's.</summary>
        protected abstract string BarcodeText();

        /// <summary>Whether the chip shows itself picked.</summary>
        protected abstract bool ShownPicked(string chip);

        /// <summary>Whether the print button shows printing on.</summary>
        protected abstract bool PrintShownOn();

        /// <summary>Whether the bet button reads "Print" with a printer and "Bet" without.</summary>
        protected virtual bool LabelsTheBetButton => false;

        /// <summary>
        /// Text of the chip clone under a slot. The tests read an empty string as a slot with no
        /// chip.
        /// </summary>
        protected static string Stake(int slot) => Text($"Slot_{slot}/Chip(Clone)/chipsValueText");

        /// <summary>Bets 100 on a slot and sends the bet; answers the ticket's id.</summary>
        protected string BetAndPrint(int slot)
        {
            // Reads the id before betting so that the wait below can tell the new ticket's id from
            // the last one. Without this, a stale id could be returned.
            var before = Player.Run(() => BarcodeText());
            Console("click Chip100");
            Console("click Slot_" + slot);
            Console("click m_BetButton");
            // Gives the server and printer up to five seconds to produce the new id.
            WaitFor(() => BarcodeText() != before, 5);
            return Player.Run(() => BarcodeText());
        }

        // ---------------------------------------------------------------- bets

        [Fact]
        public void UndoTakesBackTheLastChipEvenOnASlotBetEarlier()
        {
            Open();
            Console("click Slot_1");
            Console("click Slot_2");
            Console("click Slot_1");
            // The undo removes the second 10 on slot 1, leaving 10 on each slot: 10000 − 20 = 9980
            // coins.
            Console("click m_PreviousCancelButton");
            Assert.Equal("10", Stake(1));
            Assert.Equal("10", Stake(2));
            Assert.Equal("9980.00", Text("m_Coins"));
            Assert.Equal("20", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void RebetPutsNothingBackWhereASlotWouldPass5000()
        {
            Open();
            BetAndPrint(4);
            // Waits for the table to clear after sending; that clear is what leaves 100 on slot 4
            // for rebet to restore.
            WaitFor(() => Stake(4) == "", 1);
            Console("click Chip1000");
            for (int i = 0; i < 5; i++) Console("click Slot_4");
            // Five 1000 chips fill slot 4 to 5000, and coins are 9900 − 5000 = 4900. Rebet's 100
            // would make 5100, so nothing is added and nothing is charged.
            Console("click m_RebetButton");
            Assert.Equal("5000", Stake(4));
            Assert.Equal("4900.00", Text("m_Coins"));
        }

        [Fact]
        public void PickingAChipSetsTheStakeOfASlotBet()
        {
            Open();
            Console("click Chip50");
            Console("click Slot_3");
            Assert.Equal("50", Stake(3));
            Assert.Equal("50", Text("m_TotalBetPlaced"));
            Assert.Equal("9950.00", Text("m_Coins"));
            // The highlight may lag the click, so the test waits up to three seconds for 50 to be
            // shown picked and 10 not.
            WaitFor(() => ShownPicked("Chip50") && !ShownPicked("Chip10"), 3);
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
            // 12 slots × 20 = 240 staked, and 10000 − 240 = 9760.
            Assert.Equal("240", Text("m_TotalBetPlaced"));
            Assert.Equal("9760.00", Text("m_Coins"));
        }

        [Fact]
        public void ASlotTakesAtMost5000AndABetNeedsTheChipInTheBalance()
        {
            Open();
            Console("click Chip1000");
            for (int i = 0; i < 6; i++) Console("click Slot_1");
            // The sixth 1000 is refused. Coins reaching exactly 0.00 after slot 2 shows it was not
            // charged either: 10000 − 5000 − 5000.
            Assert.Equal("5000", Stake(1));
            for (int i = 0; i < 5; i++) Console("click Slot_2");
            Assert.Equal("0.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));
            Console("click Slot_3");
            Assert.True(Active("m_NotEnoughCoins"));
            // The refused click leaves no chip on slot 3. The warning then hides itself within
            // three seconds.
            Assert.Equal("", Stake(3));
            WaitFor(() => !Active("m_NotEnoughCoins"), 3);
        }

        [Fact]
        public void ClearTakesEveryChipOffAndReturnsTheCoins()
        {
            Open();
            Console("click Slot_1");
            Console("click m_OddButton");
            Console("click m_ClearButton");
            // Slot 1 holds 10 and the odd slots hold 10 each. Clearing them may not be instant,
            // hence the wait, and the full 10000 comes back.
            WaitFor(() => Enumerable.Range(1, 12).All(n => Stake(n) == ""), 1);
            Assert.Equal("10000.00", Text("m_Coins"));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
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
            // Slot 1 had the default 10 and slot 2 had 50. Doubling gives 20 + 100 = 120 staked
            // and 9880 coins.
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
            // Sending charged 100 (9900), and rebet charges the same 100 again (9800). The button
            // then locks, so the bet comes back only once.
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
            // Only games that set LabelsTheBetButton show "Print" while a printer is in use.
            if (LabelsTheBetButton) Assert.Equal("Print", Text("m_BetButton/Text (TMP)"));
            Console("click m_BetButton");
            // Waits until the barcode text no longer reads its initial value, meaning this bet's
            // ticket has an id.
            WaitFor(() => BarcodeText() != "1234567890", 5);
            var id = Player.Run(() => BarcodeText());
            // Looks for printed output carrying this ticket's id line, printed no earlier than the
            // time taken before betting.
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: " + Game, ticket);
            Assert.Contains("Terminal: demo", ticket);
            Assert.Contains("Game ID: " + GameId, ticket);
            // 10 on slot 2 plus 50 on slot 11 makes 60.
            Assert.Contains("Total Point: 60", ticket);
            // Rows list slot then stake, in slot order, separated by whitespace.
            Assert.Matches(@"2\s+10\s+11\s+50", ticket);
            Assert.Matches(@"image\s+512\s+128", ticket);
            Assert.True(File.Exists(BarcodeFile(id)));
            // The server holds the ticket and took its stake; the table is clear for the next one.
            Assert.Contains("\"balance\":9940", Balance());
            WaitFor(() => Stake(2) == "", 1);
        }

        [Fact]
        public void WithPrintingSwitchedOffABetPrintsNoTicket()
        {
            Open();
            // Printing starts switched on; one click turns it off.
            Assert.True(PrintShownOn());
            Console("click m_PrintButton");
            Assert.False(PrintShownOn());
            var id = BetAndPrint(1);
            // The bet still reaches the server and is charged.
            Assert.Contains("\"balance\":9900", Balance());
            // The ticket's details come back and nothing is printed: no barcode image.
            Pause(3);
            Assert.False(File.Exists(BarcodeFile(id)));
            Console("click m_PrintButton");
            Assert.True(PrintShownOn());
            // The next printed ticket holds its own slot alone, not the unprinted ticket's too.
            var since = DateTime.UtcNow;
            // The pattern wants a line with slot 5 and 100 only; a row for slot 1 left over from
            // the unprinted ticket would break it.
            Assert.Matches(@"\n\s*5\s+100\s*\n", Printed("Ticket ID: " + BetAndPrint(5), since));
        }

        // ---------------------------------------------------------------- the round

        [Fact]
        public void AtElevenSecondsUnsentBetsGoWithoutRefundAndBettingLocks()
        {
            Open(17, "1");
            Console("click Slot_1");
            // The chip is charged on the screen as soon as it is placed.
            Assert.Equal("9990.00", Text("m_Coins"));
            // Within nine seconds the round must take the unsent chip and lock the bet button.
            WaitFor(() => Stake(1) == "" && !Interactable("m_BetButton"), 9);
            // No refund: the screen stays at 9990 after the chip goes.
            Assert.Equal("9990.00", Text("m_Coins"));
            // The console answers a click on a locked control with this message rather than
            // clicking it.
            Assert.Equal("Slot_1 is not interactable", Console("click Slot_1"));
        }

        [Fact]
        public void PausingDropsTheUnsentBetsAndResumingReloadsTheBalance()
        {
            Open();
            Console("click Slot_1");
            Assert.Equal("9990.00", Text("m_Coins"));
            // What the player sends the game when the app goes to the background and comes back.
            Player.Run(() => PlayerConsole.Find("ApiHandler").SendMessage("OnApplicationPause", true));
            WaitFor(() => Stake(1) == "", 1);
            // Dropping the chip refunds nothing on screen.
            Assert.Equal("9990.00", Text("m_Coins"));
            Player.Run(() => PlayerConsole.Find("ApiHandler").SendMessage("OnApplicationPause", false));
            // Resuming reloads the balance from the server, which never took the unsent 10, so
            // 10000 shows again.
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
        }

        // ---------------------------------------------------------------- claims

        [Fact]
        public void ClaimingAWinningTicketByItsIdPaysIt()
        {
            Open();
            var id = BetAndPrint(7);
            // Slot "7" matches the ticket's slot, so the ticket wins.
            EndRoundWith("7", 1, 0);
            Console("type claimInputField " + id);
            // Submitting the field is one claim path; the losing test uses the claim button
            // instead.
            Console("submit claimInputField");
            WaitFor(() => Text("winClaimMessageText") == "Congratulations! You won 1100 points", 5);
            // 9900 after the bet + 1100 won = 11000.
            WaitFor(() => Text("m_Coins") == "11000.00", 5);
            // A paid claim empties the field.
            Assert.Equal("", Player.Run(() => PlayerConsole.Find("claimInputField").GetComponent<TMP_InputField>().text));
            WaitFor(() => !Active("winClaimPopup"), 4);
        }

        [Fact]
        public void ClaimingALosingTicketShowsTheServersRefusal()
        {
            Open();
            var id = BetAndPrint(7);
            // Slot "8" misses the ticket's slot 7, so the ticket loses.
            EndRoundWith("8", 1, 0);
            Console("type claimInputField " + id);
            Console("click claimButton");
            WaitFor(() => Text("noWinMessageText") == "Better luck next time! This ticket did not win", 5);
            // The server refuses the claim and the balance stays at 9900.
            Assert.Equal("9900.00", Text("m_Coins"));
        }

        [Fact]
        public void ClaimingWithNoIdAsksForOne()
        {
            Open();
            Console("click claimButton");
            // Read straight after the click with no wait: an empty id is answered on the screen.
            Assert.Equal("Please enter a valid ticket ID and make sure you're logged in.", Text("noWinMessageText"));
        }

        [Fact]
        public void WithoutAPrinterTheNextVisitOffersThePendingWinToTake()
        {
            // isMobile is set before the game opens, so it starts without the printer path.
            Open(onMenu: () => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            if (LabelsTheBetButton) Assert.Equal("Bet", Text("m_BetButton/Text (TMP)"));
            Console("click Chip100");
            Console("click Slot_5");
            Console("click m_BetButton");
            // Without a printer there is no barcode to wait on, so the test waits for the server
            // balance instead.
            WaitFor(() => Balance().Contains("9900"), 5);
            EndRoundWith("5", 1, 6);
            Reopen();
            WaitFor(() => Active("m_TakeWinPopUp") && Text("m_TotalWinAmount_Popup") == "1100", 5);
            // Betting stays locked while the win popup is open.
            Assert.False(Interactable("m_BetButton"));
            Console("click m_TakeButton");
            // Taking the 1100 gives 11000 coins and sets the table's win total back to 0.
            WaitFor(() => Text("m_Coins") == "11000.00" && Text("m_TotalWinAmount") == "0", 5);
            Assert.False(Active("m_TakeWinPopUp"));
        }

        [Fact]
        public void WithoutAPrinterTheRoundsSentBetsComeBackOnTheNextVisit()
        {
            Open(onMenu: () => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Console("click Chip50");
            Console("click Slot_9");
            Console("click Slot_10");
            Console("click m_BetButton");
            // 50 each on slots 9 and 10: 10000 − 100 = 9900.
            WaitFor(() => Balance().Contains("9900"), 5);
            Reopen();
            WaitFor(() => Stake(9) == "50" && Stake(10) == "50", 5);
            // The table that comes back holds the round's sent bets, and betting stays locked for
            // that round.
            Assert.False(Interactable("Slot_1"));
        }

        // ---------------------------------------------------------------- the info panel

        [Fact]
        public void TheInfoPanelListsTodaysTicketsAndNoneForAnEarlierRange()
        {
            Open();
            var id = BetAndPrint(3);
            Console("click m_InfoButton");
            // The new ticket is the first row in today's list.
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Assert.Equal("100", Text("Ticket1/playedText"));
            Assert.Equal("Upcoming", Text("Ticket1/statusText"));
            Console("type m_FromHistoryDatePicker 2020-01-01");
            Console("type m_ToHistoryDatePicker 2020-01-31");
            Console("click FetchWithSelectedDateHistory");
            // A range with no tickets leaves no Ticket1 row.
            WaitFor(() => !Active("Ticket1"), 5);
            // Refresh sets the pickers back to today and lists today's tickets again.
            Console("click HistoryRefresh");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            // The from picker's label must read today's date after Refresh.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("m_FromHistoryDatePicker/Text (TMP)"));
            Console("click m_InfoCloseButton");
            // Closing hides the whole panel.
            Assert.False(Active("InfoPanel"));
        }

        [Fact]
        public void TheReportForADateRangeShowsAndPrints()
        {
            Open();
            BetAndPrint(3);
            Console("click Chip20");
            Console("click Slot_4");
            // 20 more on slot 4 brings the day's play to 100 + 20 = 120. No wait is needed,
            // because the report fetch below waits for that sum.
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
            // The report is found by its from-date line, printed no earlier than just before the
            // click.
            var report = Printed("From Date : " + from, since);
            Assert.Contains(m_Arcade, report);
            Assert.Contains("Sale Point : 120", report);
            Assert.Contains("Retailer Name : demo", report);
            Assert.Contains("To Date : " + DateTime.Today.ToString("yyyy-MM-dd"), report);
            // An earlier range sums nothing; Refresh goes back to today's.
            Console("type m_ToReportDatePicker " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Console("click FetchWithSelectedDateReport");
            // Moving the to date back to yesterday leaves a range before both bets, which sums to
            // 0.
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "0", 5);
            Console("click ReportRefresh");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "120", 5);
            // Refresh also resets the from picker to today.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("m_FromReportDatePicker/Text (TMP)"));
        }

        [Fact]
        public void ShownAgainTheInfoPanelPrintsTodaysReportForTodaysDates()
        {
            Open();
            BetAndPrint(3);
            Console("click m_InfoButton");
            Console("click m_ResultDetails");
            Console("type m_ToReportDatePicker " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Console("click FetchWithSelectedDateReport");
            // The panel first holds a range that sums to 0.
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "0", 5);
            Console("click m_InfoCloseButton");
            Console("click m_InfoButton");
            // Opening the panel again resets the range to today's, showing the 100 bet today.
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "100", 5);
            var since = DateTime.UtcNow;
            Console("click PrintReportButton");
            // The printed report follows the reset range, so its to date is today.
            var report = Printed("To Date : " + DateTime.Today.ToString("yyyy-MM-dd"), since);
            Assert.Contains("Sale Point : 100", report);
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
            // The popup opens with the selected ticket's id.
            WaitFor(() => Text("m_ticketIdText") == id && Active("m_PopUp"), 5);
            Assert.Equal("100", Text("m_PlayedAmount"));
            Assert.Equal(GameId, Text("m_PopUp/m_GameId"));
            // The popup closes by itself; four seconds leaves room around its two.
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
            // Cancelling returns the 100 stake: 9900 + 100 = 10000.
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
        }

        [Fact]
        public void ReprintingASelectedTicketPrintsItAgain()
        {
            Open();
            var id = BetAndPrint(12);
            Console("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            // First waits for the original print, from at most ten seconds back, so it is done
            // before the reprint is asked for.
            Printed("Ticket ID: " + id, DateTime.UtcNow.AddSeconds(-10));
            // One second past now, so the original print cannot be mistaken for the reprint.
            var since = DateTime.UtcNow.AddSeconds(1);
            Console("click Ticket1");
            Console("click ReprintButton");
            var ticket = Printed("Ticket ID: " + id, since);
            // The reprint holds the same row: slot 12, stake 100.
            Assert.Matches(@"12\s+100", ticket);
        }

        [Fact]
        public void ClaimingASelectedWinningTicketPaysIt()
        {
            Open();
            BetAndPrint(2);
            EndRoundWith("2", 1, 0);
            Console("click m_InfoButton");
            // Once the round ends on slot "2", the list marks the ticket as won.
            WaitFor(() => Text("Ticket1/statusText") == "Won", 5);
            Console("click Ticket1");
            Console("click CalimTicketButton");
            WaitFor(() => Text("winClaimMessageText") == "Congratulations! You won 1100 points", 5);
            // The row turns to "Claimed", and coins go from 9900 to 11000.
            WaitFor(() => Text("Ticket1/statusText") == "Claimed" && Text("m_Coins") == "11000.00", 5);
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicket()
        {
            Open();
            BetAndPrint(2);
            BetAndPrint(2);
            EndRoundWith("2", 1, 0);
            Console("click m_InfoButton");
            // Both tickets are listed; the test waits on the second row.
            WaitFor(() => Text("Ticket2/statusText") == "Won", 5);
            Console("click AllClaimButton");
            WaitFor(() => Text("Ticket1/statusText") == "Claimed" && Text("Ticket2/statusText") == "Claimed", 5);
            // Two bets leave 9800, and two wins of 1100 bring it to 12000.
            WaitFor(() => Text("m_Coins") == "12000.00", 5);
            // The table's own claim-all button pays the next round's win.
            Console("click m_InfoCloseButton");
            WinningTicket();
            Console("click AllClaimHomeButton");
            // WinningTicket followed by the table's own button moves the balance from 12000 to
            // 12200.
            WaitFor(() => Text("m_Coins") == "12200.00", 5);
        }

        // ---------------------------------------------------------------- leaving

        [Fact]
        public void CloseGoesBackToTheMainMenu()
        {
            Open();
            Console("click m_CloseButton");
            // The console's "scene" command answers the active scene's name.
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void ALoginOnAnotherDeviceSendsThisOneBackToTheLogin()
        {
            Open();
            StopTheMenusSocket();
            LogInElsewhere();
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            // The already-logged-in popup shows first, then the game returns to the Login scene.
            WaitFor(() => Console("scene") == "Login", 5);
        }
    }
}
