/*
 * Drives the FunTripleChance scene through console clicks, keys, holds and hovers. Singles,
 * doubles and triples are separate cells named Bet_7, Bet_07 and Bet_007, and each Tab_n shows the
 * Bet_n00 to Bet_n99 triples. The helpers read a cell's BetAmount stake or Image alpha on the
 * player side through Player.Run. Opening, seeding tickets before entry (onMenu), ending rounds
 * and reading prints come from DrawGame and Harness. Tests cover placing bets, a sent bet through
 * its round, the info panel's history, report, cancel and claims, and leaving the scene.
 */
using System;
using System.Linq;
using System.Threading;
using FunTripleChance;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class FunTripleChanceTests : DrawGame
    {
        /// <summary>
        /// The second argument matches the "Game ID: funtriplechance" printed on tickets.
        /// </summary>
        public FunTripleChanceTests() : base("FunTripleChance", "funtriplechance") { }

        /// <summary>The mobile build: the same scene with the printer off.</summary>
        static void NoPrinter() => ApiHandler.Instance.isPrinterEnabled = false;

        /// <summary>
        /// Each click must answer with an empty reply, so a click on a missing or refused object
        /// fails the test at that point.
        /// </summary>
        static void Click(params string[] names) { foreach (var name in names) Assert.Equal("", Console("click " + name)); }
        /// <summary>
        /// A stake of 0 means the cell holds no bet.
        /// </summary>
        static float Stake(string cell) => Player.Run(() => PlayerConsole.Find(cell).GetComponent<BetAmount>().betAmount);
        /// <summary>
        /// All cells are read in one Player.Run call. Each int is formatted without leading zeros,
        /// so this reads triples such as Bet_240 but cannot reach Bet_07-style cells.
        /// </summary>
        static float[] Stakes(params int[] cells) => Player.Run(() => cells.Select(n => PlayerConsole.Find("Bet_" + n).GetComponent<BetAmount>().betAmount).ToArray());
        /// <summary>
        /// The alpha of the cell's Image is what blinks on a winning cell.
        /// </summary>
        static float Glow(string cell) => Player.Run(() => PlayerConsole.Find(cell).GetComponent<Image>().color.a);

        // ------------------------------------------------------------------ placing bets

        [Fact]
        public void AChipPicksTheStake_ForSinglesDoublesAndTheTriplesOfATab()
        {
            Open();
            Click("Chip_20");
            Assert.True(Active("Glow_4"));
            Assert.False(Active("Glow_1"));
            // Four cells take 20 each, Bet_507 on tab 5's table among them, so the total is 80 and
            // the balance 9920. The double's label keeps its leading zero, "07".
            Click("Bet_7", "Bet_07", "Bet_007", "Tab_5", "Bet_507");
            Assert.Equal("20", Text("Bet_507/Stake"));
            Assert.Equal("80", Text("m_TotalBetPlaced"));
            Assert.Equal("9920.00", Text("m_Coins"));
            Assert.Equal("07", Text("Bet_07/Number"));
        }

        [Fact]
        public void TabsShowOneTableOfTriplesAtATime()
        {
            Open();
            Assert.True(Active("Bet_042"));
            Assert.False(Active("Bet_342"));
            Click("Tab_3");
            Assert.True(Active("Bet_342"));
            Assert.False(Active("Bet_042"));
            Assert.True(Active("TabGlow_3"));
            Assert.False(Active("TabGlow_0"));
        }

        [Fact]
        public void ArrowsBetOnARowAColumnOrTheWholeTable_FollowingTheTab()
        {
            Open();
            Click("Chip_5", "Tab_2", "Row_4");
            // Row_4 on tab 2 covers Bet_240 to Bet_249 only, so Bet_250 stays empty.
            Assert.All(Stakes(Enumerable.Range(240, 10).ToArray()), stake => Assert.Equal(5, stake));
            Assert.Equal(0, Stake("Bet_250"));
            Assert.True(Active("Row_4/Lit"));
            Click("Column_7");
            // Column_7 covers Bet_207, Bet_217 and on to Bet_297. Bet_247 (k = 4) already had the
            // row's 5, so it holds 10.
            Assert.Equal(Enumerable.Range(0, 10).Select(k => k == 4 ? 10f : 5f), Stakes(Enumerable.Range(0, 10).Select(k => 207 + 10 * k).ToArray()));
            Click("DoubleRow_3");
            Assert.Equal(5, Stake("Bet_35"));
            // The row's 10 chips, the column's 10 and DoubleRow_3's 10 make 30 chips of 5, which
            // is 150.
            Assert.Equal((30 * 5).ToString(), Text("m_TotalBetPlaced"));

            // Another tab moves the arrows to its table.
            Click("Tab_6");
            Assert.False(Active("Row_4/Lit"));
            // On tab 6 the whole-table arrow covers all 100 cells from Bet_600 to Bet_699.
            Click("AllTable");
            Assert.All(Stakes(Enumerable.Range(600, 100).ToArray()), stake => Assert.Equal(5, stake));
            Assert.True(Active("AllTable/Lit"));
        }

        [Fact]
        public void HoldingACellRepeatsTheChip()
        {
            Open();
            Click("Chip_5");
            // Holding for 1 s gives repeats at 0.15, 0.35, 0.55 and 0.75 s and near 0.95 s, plus
            // the release click: about 6 chips of 5, or 30. The range allows for timing.
            Console("hold Bet_55 1");
            // One chip after 0.15 s, then one every 0.2 s, and the click on release.
            Assert.InRange(Stake("Bet_55"), 20, 35);
        }

        [Fact]
        public void PointingAtACellShowsWhatItsStakeWouldBe()
        {
            Open();
            Click("Chip_50", "Bet_44");
            // Hovering shows the would-be stake 50 + 50 = 100 without placing it. Moving away
            // restores 50, and the total stays 50.
            Console("hover Bet_44");
            Assert.Equal("100", Text("Bet_44/Stake"));
            Console("hover Bet_45");
            Assert.Equal("50", Text("Bet_44/Stake"));
            Assert.Equal("50", Text("Bet_45/Stake"));
            Assert.Equal("50", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void ARightClickTakesOneCellsBetBack()
        {
            Open();
            Click("Chip_10", "Bet_3", "Bet_3", "Bet_33");
            // The right click removes both 10 chips on Bet_3 and leaves Bet_33's 10.
            Console("click Bet_3 right");
            Assert.Equal(0, Stake("Bet_3"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("9990.00", Text("m_Coins"));
        }

        [Fact]
        public void AZoomedPanelsUndoTakesBackTheLastCell_AndItsClearTakesBackAll()
        {
            Open();
            Assert.False(Active("CancelSpecificBet2"));
            // The right panel's zoom shows its own timer and the CancelSpecificBet2 button, which
            // is hidden beforehand.
            Click("Chip_10", "Bet_1", "Bet_001", "Bet_001", "RightPanelZoom");
            Assert.True(Active("m_TimerText_Right"));
            // Undo clears the whole last cell, Bet_001 with both its chips, and keeps Bet_1, so
            // the balance is 10000 − 10 = 9990.
            Click("CancelSpecificBet2");
            Assert.Equal(0, Stake("Bet_001"));
            Assert.Equal(10, Stake("Bet_1"));
            Assert.Equal("9990.00", Text("m_Coins"));

            Click("Bet_02", "LeftPanelZoom");
            Assert.False(Active("CancelSpecificBet2"));
            // The left panel's clear takes back Bet_1 and Bet_02 alike, restoring the full 10000.
            Click("m_ClearButton1");
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal("10000.00", Text("m_Coins"));
        }

        [Fact]
        public void ACellTakesAtMost5000_BetsNeedTheCoins_AndDoubleStakesEachCellAgain()
        {
            Open();
            Click("Chip_1000");
            // Five 1000 chips reach the 5000 limit, and the sixth is refused with the message.
            for (int i = 0; i < 6; i++) Click("Bet_12");
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            Assert.Equal(5000, Stake("Bet_12"));
            // Five more on Bet_13 spend the remaining 5000, so the next chip on Bet_14 is refused
            // for lack of coins.
            for (int i = 0; i < 5; i++) Click("Bet_13");
            Assert.Equal("0.00", Text("m_Coins"));
            Click("Bet_14");
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
            Assert.Equal(0, Stake("Bet_14"));

            // After clearing, Double turns Bet_15's 10 into 20 and takes another 10, giving 9980.
            Click("LeftPanelZoom", "m_ClearButton1", "Chip_10", "Bet_15", "m_DoubleButton");
            Assert.Equal(20, Stake("Bet_15"));
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            Assert.Equal("9980.00", Text("m_Coins"));
        }

        [Fact]
        public void ZoomOffAndOnSwapTheZoomButtonsAndTheScaleImages()
        {
            Open();
            Func<bool> scaleImage = () => Player.Run(() => PlayerConsole.Find("LeftScaleImage").GetComponent<Image>().enabled);
            // The scene opens zoomed on: ZoomOn is locked and the scale image shows.
            Assert.False(Interactable("ZoomOn"));
            Assert.True(scaleImage());
            Click("ZoomOff");
            Assert.True(Interactable("ZoomOn"));
            Assert.False(Interactable("ZoomOff"));
            Assert.False(scaleImage());
            Click("ZoomOn");
            Assert.True(scaleImage());
        }

        // ------------------------------------------------------------------ a bet and its round

        [Fact]
        public void PrintingABetPrintsItsTicketWithABarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Assert.Equal("Print", Text("m_BetButton/Text (TMP)"));
            // Three cells at 20 make a 60 ticket, printed with the Print button.
            Click("Chip_20", "Bet_5", "Bet_45", "Tab_3", "Bet_345", "m_BetButton");
            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));
            string ticket = null;
            WaitFor(() => (ticket = Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText)) != "1234567890", 5);

            var pdf = Printed("Ticket ID: " + ticket, since);
            Assert.Contains("Game Name: Triple Chance", pdf);
            Assert.Contains("Game ID: funtriplechance", pdf);
            Assert.Contains("Total Point: 60", pdf);
            // Each printed line holds a number and its stake, and the single 5 stands on a line of
            // its own.
            Assert.Matches(@"345\s+20\s+45\s+20", pdf);
            Assert.Matches(@"\n\s*5\s+20", pdf);
            Assert.Matches(@"image\s+512\s+128", pdf); // the barcode
            // The balance falls by the ticket's 60 and the table is emptied for the next bet.
            Assert.Equal(9940, Coins());
            // The terminal clears the table for its next ticket.
            Assert.Equal(0, Stake("Bet_345"));
            Assert.True(Interactable("Bet_345"));
        }

        [Fact]
        public void ARoundRunsFromTheTimerToTheSpin_ItsWinIsTaken_AndRebetRepeatsItsBets()
        {
            // The round opens with 19 s left, and the draw is 792, which matches the 792, 92 and 2
            // bets.
            Open(NoPrinter, 19, "792");
            Click("Chip_10", "Bet_92", "Bet_2", "Tab_7", "Bet_792", "m_BetButton");
            WaitFor(() => Coins() == 9970, 5);
            // Once a bet is sent, the other cells stay locked for the rest of the round.
            Assert.False(Interactable("Bet_93"));

            // The wheel zooms in while it spins, shows the draw, and its cells glow.
            WaitFor(() => Player.Run(() => PlayerConsole.Find("Wheel").transform.localScale.x) > 1.5f, 20);
            WaitFor(() => Text("m_BottomMessageBox") == "Congratulations!!! You Win.", 5);
            Assert.Equal("792", Text("m_ResultNumber"));
            Assert.True(Active("m_MiddleAnimParent")); // the centre animation
            Assert.Equal("2", Text("m_ResultOnWheelNumber1"));
            Assert.Equal("9990", Text("UIManager/m_TotalWinAmount")); // 10 x 900 + 10 x 90 + 10 x 9
            foreach (var cell in new[] { "Bet_792", "Bet_92", "Bet_2" })
            {
                WaitFor(() => Glow(cell) > 0.9f, 2);
                WaitFor(() => Glow(cell) < 0.1f, 2);
            }
            WaitFor(() => Text("tripleDigitParent/HistoryItem(Clone)/m_HistoryResult") == "792", 5);
            WaitFor(() => Active("m_TakeWinPopUp"), 5);
            WaitFor(() => Text("m_WinNumber") == "7-9-2", 5);

            Console("key Space");
            // Taking the win adds 9990 to the 9970 left after the bet: 19960.
            WaitFor(() => Coins() == 19960 && Text("m_Coins") == "19960.00", 5);
            WaitFor(() => Text("UIManager/m_TotalWinAmount") == "0", 5);
            Assert.False(Active("m_TakeWinPopUp"));

            Console("key Return"); // Enter rebets where there is no bet to send
            WaitFor(() => Stake("Bet_792") == 10, 2);
            Assert.Equal(10, Stake("Bet_2"));
            // Rebet puts the three 10 bets back and shows 19930 at once. Coins() changes only when
            // the second Return sends them.
            Assert.Equal("19930.00", Text("m_Coins"));
            Console("key Return");
            WaitFor(() => Coins() == 19930, 5);
        }

        [Fact]
        public void BetsCloseTwelveSecondsBeforeTheDraw_UnsentBetsAreDropped_AndCloseWaitsOutTheDraw()
        {
            Open(15);
            Click("Chip_10", "Bet_20");
            // With 15 s left and bets closing 12 s before the draw, the message comes within about
            // 3 s. The unsent 10 is dropped and was never charged.
            WaitFor(() => Text("m_BottomMessageBox") == "Bet Time Over.", 8);
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.False(Interactable("Bet_20"));
            Assert.False(Interactable("Tab_1"));
            Assert.Equal(10000, Coins());

            WaitFor(() => !Interactable("m_CloseButton"), 10);
            Console("key Escape");
            Thread.Sleep(500);
            // While the draw runs, Close is locked and Escape leaves the scene where it is.
            Assert.Equal(Game, Console("scene"));
        }

        [Fact]
        public void AWinNotYetTakenOpensTheTakePopupOnArrival()
        {
            // The ticket placed before entry bets 10 on the double 38, which the draw 138 ends
            // with, so the win is 10 × 90 = 900.
            Open(NoPrinter, 0, "138", onMenu: () => Ticket(("38", 10)));
            WaitFor(() => Active("m_TakeWinPopUp"), 5);
            Assert.Equal("900", Text("m_TotalWinAmount_Popup"));
            WaitFor(() => Text("m_WinNumber") == "1-3-8", 5);

            Click("m_TakeButton");
            // Taking the win gives 10000 − 10 + 900 = 10890, and the board opens again.
            WaitFor(() => Text("m_Coins") == "10890.00", 5);
            Assert.True(Interactable("Bet_38"));
        }

        [Fact]
        public void AWinNotYetTakenLocksClearAndCancelOnTheThirdTableToo()
        {
            Open(NoPrinter, 0, "138", onMenu: () => Ticket(("38", 10)));
            WaitFor(() => Active("m_TakeWinPopUp"), 5);
            Assert.False(Interactable("m_ClearButton3"));
            Assert.False(Interactable("CancelSpecificBet3"));
        }

        [Fact]
        public void BetsSentThisRoundAreBackOnTheTableOnReturn()
        {
            // Tickets sent before entry come back onto the table: 10 + 20 + 30 = 60, with the
            // balance 10000 − 60 = 9940 and the other cells locked.
            Open(NoPrinter, onMenu: () => Ticket(("4", 10), ("64", 20), ("064", 30)));
            WaitFor(() => Stake("Bet_064") == 30, 5);
            Assert.Equal(20, Stake("Bet_64"));
            Assert.Equal(10, Stake("Bet_4"));
            Assert.Equal("60", Text("m_TotalBetPlaced"));
            Assert.Equal("9940.00", Text("m_Coins"));
            Assert.False(Interactable("Bet_65"));
        }

        [Fact]
        public void AClaimByTicketIdPaysAWin_AndNamesWhyItPaysNothing()
        {
            string win = null;
            Open(0, "345", onMenu: () => win = Ticket(("5", 10)));
            // An id of ten zeros is unknown to the server. Its message shows and then hides by
            // itself before the real claim.
            Console("type claimInputField 0000000000");
            Console("submit claimInputField");
            WaitFor(() => Active("noWinPopup"), 5);
            Assert.Equal("Invalid ticket id", Text("noWinMessageText"));
            WaitFor(() => !Active("noWinPopup"), 5);

            Console("type claimInputField " + win);
            Click("claimButton");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 90 points", Text("winClaimMessageText"));
            // The single 5 wins 10 × 9 = 90 on 345: 10000 − 10 + 90 = 10080.
            WaitFor(() => Text("m_Coins") == "10080.00", 5);
        }

        // ------------------------------------------------------------------ the info panel

        static void OpenInfo()
        {
            Click("m_InfoButton");
            // The panel counts as loaded once its first history row appears.
            WaitFor(() => Active("HistoryRow1"), 5);
        }

        [Fact]
        public void TheInfoPanelListsTodaysTickets_AndFetchesAnotherDateRange()
        {
            var tickets = new string[2];
            // The 20 ms pause separates the two tickets in time. The newest is listed first, so
            // row 1 holds tickets[1].
            Open(onMenu: () => { tickets[0] = Ticket(("1", 10)); Thread.Sleep(20); tickets[1] = Ticket(("22", 20)); });
            OpenInfo();
            Assert.Equal(tickets[1], Text("HistoryRow1/ticketIdText"));
            Assert.Equal(tickets[0], Text("HistoryRow2/ticketIdText"));
            Assert.Equal("Triple Chance", Text("HistoryRow1/gameIdText"));
            Assert.False(Active("HistoryRow3"));

            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            Console("type FromHistoryDate " + yesterday);
            Console("type ToHistoryDate " + yesterday);
            Click("HistoryFetch");
            // Yesterday's range holds no tickets, so every row disappears. Refresh returns to
            // today's range and rows.
            WaitFor(() => !Active("HistoryRow1"), 5);

            Click("HistoryRefresh");
            WaitFor(() => Active("HistoryRow2"), 5);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("FromHistoryDate/Text (TMP)"));
        }

        [Fact]
        public void TheReportForADateRangeIsShownAndPrinted()
        {
            Open(onMenu: () => { Ticket(("1", 10)); Ticket(("333", 9)); });
            OpenInfo();
            Click("ReportTab");
            // The play points are the two stakes, 10 + 9 = 19, and an earlier From date still
            // covers both.
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "19", 5);
            Console("type FromReportDate 2002-03-04");
            Click("ReportFetch");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "19", 5);
            var since = DateTime.UtcNow;
            Click("PrintReport");
            // The report print is found by its From Date line.
            var pdf = Printed("From Date : 2002-03-04", since);
            Assert.Contains("Triple Chance", pdf);
            Assert.Contains("Retailer Name : demo", pdf);
            Assert.Contains("Sale Point : 19", pdf);
        }

        [Fact]
        public void ASelectedTicketIsCancelledBeforeItsDraw_ButNotAfter()
        {
            // The 10 on 4 has had its draw. Row 1 is the newest ticket, 30 on 6, and cancelling it
            // refunds 30: 10000 − 40 + 30 = 9990.
            Open(onMenu: () => { Ticket(("4", 10)); EndRoundWith("444", 1, 0); Ticket(("6", 30)); });
            OpenInfo();
            Click("HistoryRow1", "CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            WaitFor(() => Text("m_Coins") == "9990.00", 5);
            WaitFor(() => Text("HistoryRow1/statusText") == "Cancelled", 5);

            Click("HistoryRow2", "CancelTicketButton");
            // Row 2 is the ticket on 4, whose round ended, so the server refuses it.
            WaitFor(() => Text("cancelTicketText") == "Ticket cannot be cancelled after the draw", 5);
        }

        [Fact]
        public void TheDetailsOfASelectedTicketShowForTwoSeconds()
        {
            string ticket = null;
            // The double 11 on the draw 311 wins 10 × 90 = 900.
            Open(0, "311", onMenu: () => ticket = Ticket(("11", 10)));
            OpenInfo();
            Click("HistoryRow1", "m_DetailsButton");
            WaitFor(() => Text("m_ticketIdText") == ticket, 5);
            Assert.Equal("10", Text("m_PlayedAmount"));
            Assert.Equal("900", Text("m_WonAmount"));
            Assert.Equal("3-1-1", Text("m_TicketDetailResult"));
            // The details panel hides itself, waited for up to 4 s.
            WaitFor(() => !Active("TicketDetails"), 4);
        }

        [Fact]
        public void AReprintPrintsTheSelectedTicketAgain()
        {
            string ticket = null;
            // One ticket holds two bets, 15 + 25 = 40, and the print lists the 9 line before the
            // 909 one.
            Open(onMenu: () => ticket = Ticket(("909", 15), ("9", 25)));
            OpenInfo();
            var since = DateTime.UtcNow;
            Click("HistoryRow1", "ReprintButton");
            var pdf = Printed("Ticket ID: " + ticket, since);
            Assert.Contains("Total Point: 40", pdf);
            Assert.Matches(@"9\s+25\s+909\s+15", pdf);
        }

        [Fact]
        public void AWinningSelectedTicketIsClaimed()
        {
            Open(0, "999", onMenu: () => Ticket(("9", 10)));
            OpenInfo();
            Click("HistoryRow1", "CalimTicketButton");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 90 points", Text("winClaimMessageText"));
            // The 10 on 9 wins 90 on 999: 10000 − 10 + 90 = 10080.
            WaitFor(() => Text("m_Coins") == "10080.00", 5);
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicketOfTheGame()
        {
            // On 199 the 9 wins 10 × 9 = 90, the 99 wins 5 × 90 = 450 and the 1 loses. That gives
            // 10000 − 20 + 90 + 450 = 10520, and two of the three rows turn Claimed.
            Open(0, "199", onMenu: () => { Ticket(("9", 10)); Ticket(("99", 5)); Ticket(("1", 5)); });
            OpenInfo();
            Click("AllClaimButton");
            WaitFor(() => Text("m_Coins") == (10000 - 20 + 90 + 450).ToString("0.00"), 5);
            WaitFor(() => Enumerable.Range(1, 3).Count(i => Text($"HistoryRow{i}/statusText") == "Claimed") == 2, 5);
        }

        // ------------------------------------------------------------------ leaving

        [Fact]
        public void CloseAndEscapeReturnToTheMainMenu()
        {
            Open();
            Click("m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            // The main menu's button for the game carries the game's own name.
            Click(Game);
            WaitFor(() => Console("scene") == Game, 10);
            Thread.Sleep(300);
            Console("key Escape");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void ALoginOnAnotherDeviceSendsThisTerminalBackToTheLogin()
        {
            Open();
            // A second login with the same account ends this session, and the scene changes to one
            // whose name starts with Login.
            LogInElsewhere();
            WaitFor(() => Console("scene").StartsWith("Login"), 8);
        }

        [Fact]
        public void WithoutInternetTheGameClosesOnArrival()
        {
            // The login is done by hand, so the network can be switched off on the menu before the
            // game loads.
            Load("Login");
            Console("type m_userName demo");
            Console("type m_password demo123");
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Console("network off");
            try
            {
                Click(Game);
                // The NoInternet pref set to 1 marks the missing connection before the scene
                // closes.
                WaitFor(() => Player.Run(() => PlayerPrefs.GetInt("NoInternet")) == 1, 5);
                WaitFor(() => Console("scene") != Game, 5);
            }
            finally { Console("network on"); }
        }
    }
}
