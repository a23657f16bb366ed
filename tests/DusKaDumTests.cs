/*
 * Drives a betting-table scene end to end: a test opens the game, works UI objects by name with
 * text commands such as "click", "type", "toggle" and "submit", then reads labels, active flags
 * and interactability back. Shown figures are compared against server-side figures (Tickets,
 * Points, a state read through Get) and against printed text captured after a recorded time. Setup
 * that must happen before the table opens, such as extra points, runs in an onMenu callback. Stake
 * and CoinsShown read fixed object paths, and WaitForTheDraw waits out one lock-and-reopen cycle
 * of the bet button. The coin assertions in this file are worked out from a starting balance of
 * 10000.
 */
using System;
using System.Linq;
using DusKaDum;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class DusKaDumTests : BraleTraAndDusKaDum
    {
        public DusKaDumTests() : base("DusKaDum", "duskadum", "Login_E") { }

        /// <summary>
        /// Builds the label path from the box number, so box 3 reads "Bet3/Text (TMP)"; an empty
        /// string means the box holds no stake.
        /// </summary>
        static string Stake(int box) => Text("Bet" + box + "/Text (TMP)");
        /// <summary>
        /// The balance is shown with two decimals, so a spend of 220 from 10000 reads "9780.00".
        /// </summary>
        static string CoinsShown() => Text("DusKaDumPlayerData/m_Coins");

        /// <summary>Waits for the round's close (bets locked) and its draw (bets open again).</summary>
        static void WaitForTheDraw()
        {
            // The lock must be seen first: waiting only for an interactable button would return at
            // once while bets are still open.
            WaitFor(() => !Interactable("m_BetButton"), 5);
            WaitFor(() => Interactable("m_BetButton"), 10);
        }

        [Fact]
        public void AChipSetsTheStakeAndLightsItsGlow_ABoxShowsItsStake()
        {
            Open();
            // The round timer is shown as two-digit minutes and seconds.
            Assert.Matches(@"^\d\d:\d\d$", Text("m_TimerText"));
            Do("click Chip100");
            // Selecting a chip lights its own glow and leaves another chip's glow off.
            Assert.True(Active("Chip100/Glow"));
            Assert.False(Active("Chip10/Glow"));
            Do("click Bet3");
            Do("click Bet3");
            Do("click Chip20");
            Do("click Bet12");
            // Two clicks of Chip100 on Bet3 give 200 and one of Chip20 on Bet12 gives 20, so the
            // total is 220 and the balance is 10000 − 220 = 9780.00.
            Assert.Equal("200", Stake(3));
            Assert.Equal("20", Stake(12));
            Assert.Equal("220", Text("m_TotalBetPlaced"));
            Assert.Equal("9780.00", CoinsShown());
        }

        [Fact]
        public void ABoxHoldsAtMost10000_AndAChipAboveTheCoinsShowsNotEnoughCoins()
        {
            // 5000 more points from player2 before the game opens.
            Open(onMenu: () => GiveDemo(5000));
            // The points granted on the menu show up in the table's balance only after a delay, so
            // this waits up to 5 s for 10000 + 5000.
            WaitFor(() => CoinsShown() == "15000.00", 5);

            Do("click Chip1000");
            // The first ten clicks of 1000 bring Bet1 to the 10000 cap and the eleventh is
            // refused, so the balance drops by exactly 10000, from 15000 to 5000.
            for (int i = 0; i < 11; i++) Do("click Bet1");
            Assert.Equal("10000", Stake(1));
            Assert.Equal("5000.00", CoinsShown());
            Assert.False(Active("m_NotEnoughCoins"));
            // Five more 1000s on Bet2 use the last 5000, so the Bet3 click that follows finds no
            // coins, shows the warning and leaves the box empty.
            for (int i = 0; i < 5; i++) Do("click Bet2");
            Do("click Bet3");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Stake(3));
            Assert.Equal("0.00", CoinsShown());
        }

        [Fact]
        public void RebetPutsNothingBackWhereABoxWouldPass10000()
        {
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => CoinsShown() == "15000.00", 5);
            // The 10 on this ticket is what Rebet would later put back on Bet1.
            Submit("10", "Bet1");
            Do("click Chip1000");
            for (int i = 0; i < 10; i++) Do("click Bet1");
            // Bet1 already holds 10000 and the rebet would take it to 10010, so nothing is added
            // and the balance stays 15000 − 10 − 10000 = 4990.
            Do("click m_RebetButton");
            Assert.Equal("10000", Stake(1));
            Assert.Equal("4990.00", CoinsShown());
        }

        [Fact]
        public void ARightClickTakesABoxBack_RefundingItForEachAdvanceDraw()
        {
            Open();
            Do("click m_AdvanceDrawButton");
            // The advance-draw items are created after the panel opens, so the count is typed only
            // once at least one exists.
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<AdvanceDrawItem>().Length) > 0, 5);
            Do("type selectCountInput 3");
            Do("click m_AdvanceDrawCloseButton");
            Do("click Bet1");
            // With 3 draws chosen, one click of the default chip books 10 on each draw: 10 × 3 =
            // 30.
            Assert.Equal("30", Text("m_TotalBetPlaced"));
            Assert.Equal("9970.00", CoinsShown());
            // A right click is sent by calling the box's pointer handler on the player side with a
            // Right-button event.
            Player.Run(() => PlayerConsole.Find("Bet1").GetComponent<BetAmount>()
                .OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }));
            Assert.Equal("", Stake(1));
            // The whole 30 comes back, not just one draw's 10, and no bet is left in the bet
            // manager.
            Assert.Equal("10000.00", CoinsShown());
            Assert.Empty(Player.Run(() => BetManager.Instance.playerBets));
        }

        [Fact]
        public void ARightClickTakesBackABoxRebetOverItsStake_WhichClearThenLeavesAlone()
        {
            Open();
            Submit("50", "Bet1");
            // The chip left selected by Submit is 50, so this click puts 50 on Bet1, and Rebet
            // adds the last ticket's 50: 100 on the box, balance 10000 − 50 − 100 = 9850.
            Do("click Bet1");
            Do("click m_RebetButton");
            Assert.Equal("100", Stake(1));
            Assert.Equal("9850.00", CoinsShown());
            Player.Run(() => PlayerConsole.Find("Bet1").GetComponent<BetAmount>()
                .OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }));
            // After the right click returned the 100, Clear has nothing left to return, so the
            // balance ends at 9850 + 100 = 9950.
            Do("click m_ClearButton");
            Assert.Equal("", Stake(1));
            Assert.Equal("9950.00", CoinsShown());
        }

        [Fact]
        public void ClearReturnsEveryStake()
        {
            Open();
            Do("click Bet1");
            Do("click Bet2");
            // Two clicks of the default chip (10 each) are returned, giving a total of 0 and the
            // full 10000.
            Do("click m_ClearButton");
            Assert.Equal("", Stake(1));
            Assert.Equal("", Stake(2));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal("10000.00", CoinsShown());
        }

        [Fact]
        public void DoubleAddsEveryStakeAgain()
        {
            Open();
            Do("click Chip20");
            Do("click Bet1");
            Do("click Bet12");
            // Each stake of 20 is added again, to 40, so the total is 80 and the balance 10000 −
            // 80 = 9920.
            Do("click m_DoubleButton");
            Assert.Equal("40", Stake(1));
            Assert.Equal("40", Stake(12));
            Assert.Equal("80", Text("m_TotalBetPlaced"));
            Assert.Equal("9920.00", CoinsShown());
        }

        [Fact]
        public void RebetPutsTheLastTicketsStakesBack_TakingTheirCoins()
        {
            Open();
            // Two boxes of 50 make a ticket of 100, leaving 9900.
            Submit("50", "Bet1", "Bet12");
            Assert.Equal("9900.00", CoinsShown());
            Do("click m_RebetButton");
            Assert.Equal("50", Stake(1));
            Assert.Equal("50", Stake(12));
            Assert.Equal("100", Text("m_TotalBetPlaced"));
            Assert.Equal("9800.00", CoinsShown());
            // Rebet works once per ticket: after one use its button is disabled.
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void BuyingSendsTheBoardAsATicketAndPrintsIt()
        {
            var since = DateTime.UtcNow;
            Open();
            Do("click Chip100");
            Do("click Bet3");
            // The 100 already on Bet3 goes onto the ticket with the two 20s on Bet7, so the ticket
            // carries 100 + 40 = 140 and the server holds 10000 − 140 = 9860.
            var id = Submit("20", "Bet7", "Bet7");
            Assert.Equal("", Stake(3));
            Assert.Equal("140", (string)Tickets()[0]["playpoints"]);
            Assert.Equal("9860", Points());

            // Only print output after the recorded time counts, so an older printout with this id
            // cannot match.
            var text = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: Dus Ka Dum", text);
            Assert.Contains("Game ID: duskadum", text);
            Assert.Contains("Total Point: 140", text);
            // The printed lines list each box beside its stake: box 3 at 100 and box 7 at 40.
            Assert.Matches(@"3\s+100\s+7\s+40", text);
            Assert.Matches(@"\d+\s+\d+\s+image\s", text);
        }

        [Fact]
        public void AdvanceDrawsBookTheBoardOnEachChosenDraw_AndPrintATicketEach()
        {
            var since = DateTime.UtcNow;
            Open();
            Do("click m_AdvanceDrawButton");
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<AdvanceDrawItem>().Length) > 0, 5);
            // Selecting all open draws reveals how many there are, and the test expects more than
            // 20 of them.
            Do("toggle selectAllToggle on");
            int open = Player.Run(() => UIManager.Instance.advanceDrawTotal);
            Assert.True(open > 20);
            Do("toggle selectAllToggle off");
            Do("type selectCountInput 2");
            Do("click Bet5");
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            // With no boxes named, Submit buys the board as it stands: 10 on Bet5 for each of 2
            // draws, so two tickets and 10000 − 20 = 9980.
            Submit("10");
            WaitFor(() => Tickets().Count == 2, 5);
            Assert.Equal("9980", Points());
            // Reads the server's full state, keeps this game's tickets and counts distinct round
            // ids, so the two tickets must sit on two different rounds.
            var rounds = JObject.Parse(Get("/standin/state"))["tickets"].Where(t => (string)t["gameId"] == "duskadum").Select(t => (string)t["roundId"]).Distinct();
            Assert.Equal(2, rounds.Count());
            foreach (var t in Tickets()) Printed("Ticket ID: " + (string)t["ticketid"], since);
            // After buying, the chosen advance-draw count goes back to 0.
            WaitFor(() => Player.Run(() => UIManager.Instance.advanceDrawTotal) == 0, 5);
        }

        [Fact]
        public void TheRoundRunsFromTheTimerToItsResult_AndTheWinningTicketIsClaimedByItsBarcode()
        {
            Open();
            var id = Submit("100", "Bet4");
            // A stake left on the board when bets close is dropped without a refund.
            Do("click Bet8");
            // Result 4 with booster 2 pays 100 × 11 × 2 = 2200 on the Bet4 ticket.
            EndRoundWith("4", 2);
            WaitFor(() => !Interactable("m_BetButton"), 5);
            // While the round is closed, the boxes and the cancel button are disabled as well as
            // the bet button.
            Assert.False(Interactable("Bet4"));
            Assert.False(Interactable("cancelTicketButton"));
            Assert.Equal("", Stake(8));
            // 10000 − 100 for the ticket − 100 dropped from Bet8 leaves 9800 on screen.
            Assert.Equal("9800.00", CoinsShown());

            WaitFor(() => Interactable("m_BetButton"), 10);
            Assert.True(Interactable("cancelTicketButton"));
            Assert.Equal("2200", Text("m_TotalWinAmount"));
            // The history strip's newest draw: its time and its result with the booster's icon.
            WaitFor(() => Player.Run(() => GameHistoryHandler.Instance.m_HistoryBaseParent_Result.Cast<Transform>()
                .Any(t => t.GetComponent<HistoryBase_Result>().m_Result.text == "4" && t.GetComponent<HistoryBase_Result>().m_Booster.gameObject.activeSelf)), 5);

            // A ticket is claimed by typing its id into the claim field and submitting it.
            Do("type claimInputField " + id);
            Do("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal(id, Text("ApiHandler/m_TicketId"));
            Assert.Equal("4", Text("m_LuckyNumber"));
            Assert.Equal("2200", Text("m_WonPoins"));
            // The balance reaches 10000 − 100 + 2200 = 12100; the 100 dropped from Bet8 is not
            // part of this figure.
            WaitFor(() => CoinsShown() == "12100.00", 5);
            WaitFor(() => !Active("winClaimPopup"), 5);

            // The next round closes and draws as well.
            Submit("10", "Bet1");
            // A losing ticket on box 1 with result 2 leaves the round's win total at 0 after the
            // draw.
            EndRoundWith("2", 1);
            WaitForTheDraw();
            Assert.Equal("0", Text("m_TotalWinAmount"));
        }

        [Fact]
        public void TheHomeClaimButtonClaimsEveryWinningTicket()
        {
            Open();
            Submit("10", "Bet6");
            Submit("20", "Bet6");
            EndRoundWith("6", 1, 6);
            Do("click m_AllClaimHomeButton");
            // Tickets of 10 and 20 on box 6 win (10 + 20) × 11 = 330, so the balance becomes 10000
            // − 30 + 330 = 10300.
            WaitFor(() => CoinsShown() == (10000 - 30 + 330).ToString() + ".00", 5);
            Assert.Equal("0", Text("m_TotalWinAmount_Popup"));
            Assert.All(Tickets(), t => Assert.Equal("Claimed", (string)t["statusName"]));
        }

        [Fact]
        public void TheInfoPanelListsTheTicketsOfADateRange()
        {
            Open();
            var id = Submit("10", "Bet1");
            Do("click m_InfoPanelButton");
            // The newest ticket is the first row, and with one ticket bought no second row is
            // shown.
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Assert.Equal("Upcoming", Text("Ticket1/statusText"));
            Assert.Equal("DUSKADUM", Text("Ticket1/gameIdText"));
            Assert.False(Active("Ticket2"));

            Do("type m_FromHistoryDatePicker 2020-01-01");
            Do("type m_ToHistoryDatePicker 2020-01-31");
            Do("click FetchWithSelectedDateHistory");
            // A range from 2020 holds none of today's tickets, so the first row hides; Refresh
            // brings today's list back.
            WaitFor(() => !Active("Ticket1"), 5);
            Do("click HistoryRefresh");
            WaitFor(() => Active("Ticket1"), 5);
            Do("click m_InfoPanelCloseButton");
            Assert.False(Active("infoPanel"));

            // The other info panel grows in and shrinks away.
            Do("click m_InfoButton");
            Assert.True(Active("m_InfoPanel"));
            Do("click m_InfoCloseButton");
            // This panel closes with an animation, so its deactivation is awaited for up to 2 s
            // instead of asserted at once.
            WaitFor(() => !Active("m_InfoPanel"), 2);
        }

        [Fact]
        public void TheInfoPanelsReportCoversADateRange_AndPrints()
        {
            var since = DateTime.UtcNow;
            Open();
            Submit("100", "Bet1", "Bet12");
            Do("click m_InfoPanelButton");
            Do("click m_ResultDetails");
            // Two boxes of 100 make 200 sale points in today's report row.
            WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "200", 5);

            Do("click PrintReportButton");
            var report = Printed("Game Name       : Dus Ka Dum", since);
            Assert.Matches(@"Sale Point\s+: 200", report);
            Assert.Matches(@"Retailer Name\s+: demo", report);

            Do("type m_FromReportDatePicker 2020-01-01");
            Do("type m_ToReportDatePicker 2020-01-31");
            Do("click FetchWithSelectedDateReport");
            // The old range has no sales, so the row falls to 0.
            WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "0", 5);
        }

        [Fact]
        public void TheInfoPanelShowsASelectedTicketsDetails_CancelsIt_AndReprintsIt()
        {
            var since = DateTime.UtcNow;
            Open();
            var id = Submit("100", "Bet1", "Bet2");
            Do("click m_InfoPanelButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Do("click Ticket1/selectButton");
            Do("click m_DetailsButton");
            WaitFor(() => Text("m_ticketIdText") == id && Active("m_PopUp"), 5);
            // The details popup shows the played amount of both boxes: 100 + 100.
            Assert.Equal("200", Text("m_PlayedAmount"));

            Printed("Ticket ID: " + id, since);
            // The pause and the fresh timestamp make the reprint match only a new printout, not
            // the one made at purchase.
            Pause(1.5);
            since = DateTime.UtcNow;
            Do("click infoPanel/ReprintButton");
            Printed("Ticket ID: " + id, since);

            Do("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            // Cancelling refunds the 200, returning the balance to 10000, and marks the row
            // Cancelled.
            WaitFor(() => CoinsShown() == "10000.00" && Text("Ticket1/statusText") == "Cancelled", 5);
        }

        [Fact]
        public void TheInfoPanelClaimsASelectedWinningTicket_OrAllOfThem()
        {
            Open();
            var first = Submit("10", "Bet9");
            Submit("20", "Bet9");
            EndRoundWith("9", 1, 6);
            Do("click m_InfoPanelButton");
            // Rows run newest first, so the first ticket bought sits in the second row.
            WaitFor(() => Text("Ticket2/ticketIdText") == first, 5);
            Do("click Ticket2/selectButton");
            Do("click CalimTicketButton");
            // The selected ticket of 10 wins 10 × 11 = 110.
            WaitFor(() => Text("m_WonPoins") == "110", 5);
            Do("click AllClaimButton");
            WaitFor(() => Text("Ticket1/statusText") == "Claimed", 5);
            // Claim All then pays the other ticket's 220, bringing the server to 10000 − 30 + 330
            // = 10300.
            Assert.Equal((10000 - 30 + 330).ToString(), Points());
        }

        [Fact]
        public void TheCancelPanelListsTheTickets_AndCancelsTheSelectedOne()
        {
            Open();
            var id = Submit("100", "Bet1");
            Do("click m_CancelTicketButton");
            WaitFor(() => Text("CancelTicketRow(Clone)/TicketId") == id, 5);
            Assert.Equal("Upcoming", Text("CancelTicketRow(Clone)/ResultMessage"));
            Do("click m_SelectTicket");
            Do("click cancelTicketButton");
            // The selected row's message changes to "Canceled" and the 100 comes back.
            WaitFor(() => Text("CancelTicketRow(Clone)/ResultMessage") == "Canceled", 5);
            WaitFor(() => CoinsShown() == "10000.00", 5);
            Do("click m_CancelTicketCloseButton");
            Assert.False(Active("m_CancelTicketPanel"));
        }

        [Fact]
        public void TheReprintPanelPrintsTheChosenTicketAgain()
        {
            var since = DateTime.UtcNow;
            Open();
            var id = Submit("10", "Bet1");
            Printed("Ticket ID: " + id, since);
            // The pause and the new timestamp make the reprint distinct from the purchase
            // printout.
            Pause(1.5);
            since = DateTime.UtcNow;
            Do("click m_ReprintTicketButton");
            WaitFor(() => Text("ReprintTicketRow(Clone)/TicketId") == id, 5);
            Do("click ReprintTicketRow(Clone)/ReprintButton");
            var pdf = Printed("Ticket ID: " + id, since);
            // The reprinted ticket lists box 1 beside its stake of 10.
            Assert.Matches(@"1\s+10", pdf);
        }

        [Fact]
        public void TheResultPanelShowsTodaysResults_OrThoseOfAPickedDay()
        {
            Open();
            Do("click m_ResultButton");
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<GameResultItem>().Length) > 0, 5);
            var first = Player.Run(() => UnityEngine.Object.FindObjectsOfType<GameResultItem>()[0]);
            // Each result row shows a 12-hour clock time and a draw number from 1 to 12.
            Assert.Matches(@"^\d\d:\d\d:\d\d [AP]M$", Player.Run(() => first.TimeText.text));
            Assert.Matches(@"^([1-9]|1[0-2])$", Player.Run(() => first.DrawnoText.text));
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("m_SelectedDate"));

            Do("type m_SingleDatePicker 2020-01-01");
            Do("click m_ResultPanel/FetchWithSelectedDate");
            // A day with no draws shows the no-data panel, and the picked date is shown as
            // selected.
            WaitFor(() => Active("m_NoDataGameResult"), 5);
            Assert.Equal("2020-01-01", Text("m_SelectedDate"));
        }

        [Fact]
        public void TheAccountPanelShowsTheDaysSales_ForADateRange_AndPrintsItsSlips()
        {
            var since = DateTime.UtcNow;
            Open();
            Submit("100", "Bet1");
            Do("click m_AccountButton");
            WaitFor(() => Text("m_AccountPanel/playPointsText") == "100", 5);
            Assert.Equal("100", Text("AccountRow(Clone)/playPointsText"));

            Do("click PrintButtonCounterSale");
            // The counter sale slip reports the 100 played on the ticket.
            var counter = Printed("Dus Ka Dum :\nCounter Sale", since);
            Assert.Contains("Play : 100", counter);
            Do("click NetToPayButton");
            Do("click PrintButtonNetToPay");
            var net = Printed("Dus Ka Dum :\nNet To Pay", since);
            Assert.Matches(@"Net To Pay :\s+100", net);

            Do("type m_FromHistoryDatePicker 2020-01-01");
            Do("type m_ToHistoryDatePicker 2020-01-02");
            Do("click m_AccountPanel/FetchWithSelectedDate");
            // An old range shows 0 play points and no history rows.
            WaitFor(() => Text("m_AccountPanel/playPointsText") == "0" && Player.Run(() => UnityEngine.Object.FindObjectsOfType<HistoryData>().Length) == 0, 5);
        }

        [Fact]
        public void TheDesktopBuildClosesToTheMainMenu()
        {
            Open();
            Do("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void TheTerminalAndMobileBuildsCloseToBraleTra()
        {
            // Started by name, as the terminal build starts; it reads the device (not a mobile one)
            // and shows its claim field.
            StartByName("DusKaDam_T");
            WaitFor(() => Active("claimInputField"), 5);
            Do("click m_CloseButton");
            WaitFor(() => Console("scene") == "BraleTra_T", 5);
            // The second scene is loaded directly on the player side, and its close button leads
            // to the BraleTra scene of the matching build.
            Player.Run(() => SceneManager.LoadScene("DusKaDam_M"));
            WaitFor(() => Console("scene") == "DusKaDam_M", 5);
            Do("click m_CloseButton");
            WaitFor(() => Console("scene") == "BraleTra_M", 5);
        }

    }
}
