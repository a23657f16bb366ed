/*
 * Drives the roulette scene through the harness console and checks what the player sees, the
 * per-spot stakes held in each spot's BetAmount component, the demo balance on the server and the
 * PDFs that the printer writes. Each test opens the scene through DrawGame.Open: plain, with the
 * round cut to end in a given number of seconds on a given result, with NoPrinter run once the
 * scene is built, or with tickets bought on the main menu before the game opens. Those menu
 * tickets go straight to createbet through the local Ticket, which, unlike the base one, takes
 * fractional totals and a label for each line. The sums in the assertions assume that demo starts
 * each test with 10000 points.
 */
using System;
using System.Linq;
using System.Threading;
using FunRoulette;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class FunRouletteTests : DrawGame
    {
        /// <summary>
        /// The scene name also names the main-menu button that opens the game, and the game id goes
        /// into every createbet and endround request.
        /// </summary>
        public FunRouletteTests() : base("FunRoulette", "funroulette") { }

        /// <summary>The mobile build: the same scene with the printer off.</summary>
        static void NoPrinter() => ApiHandler.Instance.isPrinterEnabled = false;

        /// <summary>A ticket on the current round, as another terminal of this user would send it.</summary>
        string Ticket(params (string drawno, double total, string label)[] lines)
        {
            // Each line stakes total on one number, with drawqty and drawtotal set alike. A split
            // of 10 on 8 and 9 is therefore sent as two lines of 5, each labelled "8-9", just as
            // the game sends it.
            var draws = new JArray(lines.Select(l => new JObject { ["drawno"] = l.drawno, ["drawqty"] = l.total, ["drawtotal"] = l.total, ["label"] = l.label }));
            // totalBet is the sum of the line totals, sent as a string. For example ("8",5),
            // ("9",5) and ("00",20) give "30".
            var body = new JObject { ["userId"] = DemoId, ["adminId"] = AdminId, ["gameId"] = GameId, ["totalBet"] = lines.Sum(l => l.total).ToString(), ["draws"] = draws };
            return (string)JObject.Parse(Post("/api/app/createbet", body.ToString()))["ticketData"]["ticketid"];
        }

        /// <summary>
        /// Reads the stake on the main thread through Player.Run. The float lets tests compare it
        /// with whole numbers and check that it is 0 after a removal.
        /// </summary>
        static float Stake(string spot) => Player.Run(() => PlayerConsole.Find(spot).GetComponent<BetAmount>().betAmount);

        // ------------------------------------------------------------------ placing bets

        [Fact]
        public void AChipPicksTheStake_AndSpotsForAnyNumberTakeIt()
        {
            Open();
            Console("click Chip_50");
            // Picking Chip_50 lights Glow_4 and leaves Glow_1 dark, so the test ties that chip to
            // its glow.
            Assert.True(Active("Glow_4"));
            Assert.False(Active("Glow_1"));
            foreach (var spot in new[] { "MBet_17", "MBet_0", "MBet_00" }) Console("click " + spot);
            Assert.Equal("50", Text("MBet_00/Chips/Chips(Clone)/chipsValueText"));
            // Three spots at 50 each make 150 on the table and leave 10000 - 150 = 9850 points.
            Assert.Equal("150", Text("m_TotalBetPlaced"));
            Assert.Equal("9850.00", Text("m_Coins"));
            // Each bet keeps its numbers in betValues, joined here with "-", and 00 is held as 37.
            Assert.Equal(new[] { "17", "0", "37" }, Player.Run(() => BetManager.Instance.playerBets.Select(b => string.Join("-", b.betValues)).ToArray()));
        }

        [Fact]
        public void SplitAndGroupBetsSpreadTheirStakeOverTheirNumbers_AndAWinPaysByTheNumbersCovered()
        {
            Open();
            Console("click Chip_10");
            Console("click H1Bet_Row_3"); // 8 and 9
            Console("click Bet_1to12");
            // Return submits the bet, as the bet button does.
            Console("key Return");
            WaitFor(() => Text("m_BottomMessageBox") == "Your Bet Has Been Accepted.", 5);
            string ticket = null;
            // The ticket id is read from the game's barcode text. The lambda stores every value it
            // reads, so once the wait ends, ticket holds the first value other than 1234567890.
            WaitFor(() => (ticket = Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText)) != "1234567890", 5);
            var lines = (JArray)JObject.Parse(Get($"/api/app/printticket?ticketid={ticket}&id={DemoId}"))["drawData"];
            // 14 lines: two from the split and twelve from 1to12.
            Assert.Equal(14, lines.Count);
            // The split's 10 becomes 5 on each of its two numbers.
            Assert.Equal(5.0, (double)lines.First(l => (string)l["label"] == "8-9")["drawtotal"], 3);
            // 10 over twelve numbers is about 0.833 on each, checked to three decimals.
            Assert.Equal(10.0 / 12, (double)lines.First(l => (string)l["label"] == "1-2-3-4-5-6-7-8-9-10-11-12")["drawtotal"], 3);

            // Ends the round now with 8, which falls in both the split and 1 to 12.
            EndRoundWith("8", 1, 0);
            Console("type claimInputField " + ticket);
            Console("click claimButton");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 210 points", Text("winClaimMessageText")); // 5 x 36 + 10/12 x 36
            // The two bets of 10 leave 9980, and the win of 210 brings that to 10190.
            Assert.Equal(10000 - 20 + 210, Coins());
        }

        [Fact]
        public void HoldingASpotRepeatsTheChip()
        {
            Open();
            Console("click Chip_5");
            // Keeps MBet_9 held for one second with the 5 chip.
            Console("hold MBet_9 1");
            // One chip after 0.25 s, then one every 0.15 s, and the click on release.
            Assert.InRange(Stake("MBet_9"), 20, 40);
            // Only this spot has stakes, so the total bet must equal its stake.
            Assert.Equal(Stake("MBet_9").ToString(), Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void ARightClickTakesOneSpotsBetBack()
        {
            Open();
            Console("click Chip_10");
            Console("click MBet_3");
            Console("click MBet_3");
            Console("click Bet_Odd");
            // A right click removes everything on MBet_3, here two chips of 10. Odd keeps its 10,
            // so the total falls from 30 to 10 and the points read 9990.
            Console("click MBet_3 right");
            Assert.Equal(0, Stake("MBet_3"));
            // The chip stack's text may clear a little after the stake does, so the test waits up
            // to a second for it.
            WaitFor(() => Text("MBet_3/Chips/Chips(Clone)/chipsValueText") == "", 1);
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("9990.00", Text("m_Coins"));
        }

        [Fact]
        public void UndoTakesBackTheLastSpotBetOn()
        {
            Open();
            Console("click Chip_10");
            Console("click MBet_1");
            Console("click MBet_2");
            Console("click MBet_2");
            // Undo removes all of the last spot's stake, both chips of 10 on MBet_2, not just its
            // last chip.
            Console("click CancelSpecificBet");
            Assert.Equal(0, Stake("MBet_2"));
            Assert.Equal(10, Stake("MBet_1"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("9990.00", Text("m_Coins"));
            // Only the last spot: a second undo has none.
            Console("click CancelSpecificBet");
            Assert.Equal(10, Stake("MBet_1"));
        }

        [Fact]
        public void ClearTakesEveryBetBack()
        {
            Open();
            Console("click Chip_100");
            Console("click MBet_1");
            Console("click Bet_AllRed");
            // Clear refunds both bets of 100.
            Console("click m_ClearButton");
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal("10000.00", Text("m_Coins"));
            Assert.Equal(0, Stake("Bet_AllRed"));
        }

        [Fact]
        public void ASpotTakesAtMost5000_BetsNeedTheCoins_AndDoubleStakesEachSpotAgainWithinBoth()
        {
            Open();
            Console("click Chip_5000");
            Console("click MBet_1");
            // The second 5000 on MBet_1 is refused with the limit message, and the spot keeps
            // 5000.
            Console("click MBet_1");
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            Assert.Equal(5000, Stake("MBet_1"));
            // The second 5000 goes on MBet_2 and uses up the last points, so even a chip of 1 is
            // then refused.
            Console("click MBet_2");
            Assert.Equal("0.00", Text("m_Coins"));
            Console("click Chip_1");
            Console("click MBet_3");
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
            Assert.Equal(0, Stake("MBet_3"));

            // Double stakes each spot again as a click would: one that would pass 5000 keeps its stake.
            Console("click m_ClearButton");
            Console("click Chip_10");
            Console("click MBet_4");
            Console("click Chip_1000");
            foreach (var i in Enumerable.Range(0, 3)) Console("click MBet_5");
            // Double takes MBet_4 from 10 to 20. MBet_5 would go from 3000 to 6000, above the 5000
            // limit, so it stays at 3000. The total is 3020 and the points are 10000 - 3020 =
            // 6980.
            Console("click m_DoubleButton");
            Assert.Equal(20, Stake("MBet_4"));
            Assert.Equal("20", Text("MBet_4/Chips/Chips(Clone)/chipsValueText"));
            Assert.Equal(3000, Stake("MBet_5"));
            Assert.Equal("3020", Text("m_TotalBetPlaced"));
            Assert.Equal("6980.00", Text("m_Coins"));
        }

        [Fact]
        public void HoveringASpotShowsWhatItPays()
        {
            Open();
            // Each kind of spot names its bet and its multiplier while hovered.
            Console("hover MLBet_Row_14");
            Assert.Equal("This is Square Bet Win Points = Bet x 9", Text("m_BottomMessageBox"));
            Console("hover BLBet_Row_5");
            Assert.Equal("This is Street Bet Win Points = Bet x 12", Text("m_BottomMessageBox"));
            Console("hover m_BetButton");
            // Hovering anything that is not a spot clears the message.
            Assert.Equal("", Text("m_BottomMessageBox"));
        }

        [Fact]
        public void ZoomSwitchesTheWheelZoom_AndTheEnlargedTableGoesBackOnBet()
        {
            Open();
            Console("click ZoomButton");
            Assert.Equal("Wheel Zoom: OFF", Text("ZoomButton/Text (TMP)"));
            // With the wheel zoom off, ScaleTable's image is disabled as well.
            Assert.False(Player.Run(() => PlayerConsole.Find("ScaleTable").GetComponent<Image>().enabled));
            Console("click ZoomButton");
            Assert.Equal("Wheel Zoom: ON", Text("ZoomButton/Text (TMP)"));

            Console("click ScaleTable");
            // Leaves 0.7 s for the table to finish scaling before it is measured.
            Thread.Sleep(700);
            Assert.Equal(1.07f, Player.Run(() => UIManager.Instance.Table.transform.localScale.x), 2);
            Assert.False(Active("Wheel"));
            // While the table is enlarged, the wheel and the take button are hidden.
            Assert.False(Active("m_TakeButton"));

            Console("click Chip_10");
            Console("click MBet_12");
            // Sending a bet scales the table back to 1 and shows the wheel again.
            Console("click m_BetButton");
            Thread.Sleep(700);
            Assert.Equal(1f, Player.Run(() => UIManager.Instance.Table.transform.localScale.x), 2);
            Assert.True(Active("Wheel"));
        }

        // ------------------------------------------------------------------ a bet and its round

        [Fact]
        public void SubmittingABetPrintsItsTicketWithABarcode()
        {
            Open();
            // Taken before the bet, so Printed accepts only PDFs written from about one second
            // before this moment.
            var since = DateTime.UtcNow;
            Console("click Chip_10");
            Console("click MBet_00");
            Console("click MBet_7");
            // A street on row 1 spreads its 10 over 1, 2 and 3, about 3.33 each, so the ticket's
            // total is 30.
            Console("click BLBet_Row_1");
            Console("click m_BetButton");
            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));
            // A sent bet locks the table.
            Assert.False(Interactable("MBet_7"));
            string ticket = null;
            WaitFor(() => (ticket = Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText)) != "1234567890", 5);

            var pdf = Printed("Ticket ID: " + ticket, since);
            Assert.Contains("Game Name: Fun Roulette", pdf);
            Assert.Contains("Game ID: funroulette", pdf);
            Assert.Contains("Total Point: 30", pdf);
            Assert.Matches(@"1\s+3\.33\s+2\s+3\.33", pdf);
            Assert.Matches(@"3\s+3\.33\s+7\s+10", pdf);
            Assert.Matches(@"00\s+10", pdf);
            // The pdfimages listing shows the barcode as a 512 by 128 image.
            Assert.Matches(@"image\s+512\s+128", pdf); // the barcode
            // 10000 less the ticket's 30.
            Assert.Equal(9970, Coins());
        }

        [Fact]
        public void ARoundRunsFromTheTimerToTheSpin_ItsWinIsTaken_AndRebetRepeatsItsBets()
        {
            // NoPrinter runs as the scene is built, and the round is cut to end in 16 s with 7.
            Open(NoPrinter, 16, "7");
            Console("click Chip_10");
            Console("click MBet_7");
            Console("click m_BetButton");
            // The bet has reached the server once the balance there reads 9990.
            WaitFor(() => Coins() == 9990, 5);

            // The wheel zooms in while it spins, then the result shows and its spot pulses.
            WaitFor(() => Player.Run(() => UIManager.Instance.spineRoulleteController.spineAnimation.transform.localScale.x) > 1.5f, 20);
            WaitFor(() => Text("m_BottomMessageBox") == "Congratulations!!! You Win.", 5);
            // 10 on 7 pays 10 x 36 = 360.
            Assert.Equal("360", Text("UIManager/m_TotalWinAmount"));
            Func<float> glow = () => Player.Run(() => PlayerConsole.Find("MBet_7/Highlight").GetComponent<Image>().color.a);
            WaitFor(() => glow() > 0.9f, 2);
            // The win spot's highlight pulses: its alpha must rise above 0.9 and fall back below
            // 0.1.
            WaitFor(() => glow() < 0.1f, 2);
            WaitFor(() => Text("m_HistoryBaseParent/HistoryItem(Clone)/m_HistoryResult") == "7", 5);
            WaitFor(() => Active("m_TakeWinPopUp"), 5);
            WaitFor(() => Text("m_WinNumber") == "7", 5);

            Console("key Space");
            // Space takes the win: 9990 + 360 = 10350, both on the server and on screen.
            WaitFor(() => Coins() == 10350 && Text("m_Coins") == "10350.00", 5);
            WaitFor(() => Text("UIManager/m_TotalWinAmount") == "0", 5);
            Assert.False(Active("m_TakeWinPopUp"));

            Console("key Return"); // Enter rebets where there is no bet to send
            WaitFor(() => Stake("MBet_7") == 10, 2);
            // The rebet puts the 10 back on MBet_7 and takes it off the screen's points only. The
            // server still holds 10350 until the second Return sends the bet.
            Assert.Equal("10340.00", Text("m_Coins"));
            Console("key Return");
            WaitFor(() => Coins() == 10340, 5);
        }

        [Fact]
        public void BetsCloseTenSecondsBeforeTheDraw_UnsentBetsAreDropped_AndA00DrawLandsOn00()
        {
            // The round ends in 13 s with 00. Betting closes ten seconds before the draw, so
            // within about 3 s.
            Open(13, "00");
            Console("click Chip_10");
            Console("click MBet_20");
            WaitFor(() => Text("m_BottomMessageBox") == "Bet Time Over.", 8);
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.False(Interactable("MBet_20"));
            Assert.False(Interactable("m_BetButton"));
            // The bet was never sent and has been dropped, so the server's balance is untouched.
            Assert.Equal(10000, Coins());

            WaitFor(() => Player.Run(() => UIManager.Instance.spineRoulleteController.targetAnimation) == "00", 10);
            WaitFor(() => Player.Run(() => PlayerConsole.Find("MBet_00/Highlight").GetComponent<Image>().color.a) > 0.9f, 10);
            // The 0 spot stays dark, so a 00 result lands on 00 and not on 0.
            Assert.Equal(0f, Player.Run(() => PlayerConsole.Find("MBet_0/Highlight").GetComponent<Image>().color.a));
        }

        [Fact]
        public void AWinNotYetTakenOpensTheTakePopupOnArrival()
        {
            // Open runs onMenu before the round is cut, so the ticket on 7 is bought first and the
            // round is then drawn with 7 at once.
            Open(NoPrinter, 0, "7", onMenu: () => Ticket(("7", 10, "7")));
            WaitFor(() => Active("m_TakeWinPopUp"), 5);
            Assert.Equal("360", Text("m_TotalWinAmount_Popup"));
            WaitFor(() => Text("m_WinNumber") == "7", 5);

            Console("click m_TakeButton");
            // 10000 - 10 + 360 = 10350.
            WaitFor(() => Text("m_Coins") == "10350.00", 5);
            Assert.True(Interactable("MBet_1"));
        }

        [Fact]
        public void BetsSentThisRoundAreBackOnTheTableOnReturn()
        {
            Open(NoPrinter, onMenu: () => Ticket(("8", 5, "8-9"), ("9", 5, "8-9"), ("00", 20, "00")));
            // The two halves of the 8-9 split come back as a single 10 on the split spot
            // H1Bet_Row_3.
            WaitFor(() => Stake("H1Bet_Row_3") == 10, 5);
            Assert.Equal(20, Stake("MBet_00"));
            Assert.Equal("30", Text("m_TotalBetPlaced"));
            Assert.Equal("9970.00", Text("m_Coins"));
            // The table is locked, as it is after a bet sent from the game itself.
            Assert.False(Interactable("MBet_1"));
        }

        [Fact]
        public void AClaimByTicketIdNamesWhyItPaysNothing()
        {
            Open();
            Console("type claimInputField 0000000000");
            Console("submit claimInputField");
            WaitFor(() => Active("noWinPopup"), 5);
            Assert.Equal("Invalid ticket id", Text("noWinMessageText"));
            // Waits for the popup to close before the next claim is typed.
            WaitFor(() => !Active("noWinPopup"), 5);

            // A ticket on the current round, which has not been drawn yet.
            var ticket = Ticket(("5", 10, "5"));
            Console("type claimInputField " + ticket);
            Console("click claimButton");
            WaitFor(() => Active("noWinPopup"), 5);
            Assert.Equal("Result not declared yet for this ticket", Text("noWinMessageText"));
        }

        // ------------------------------------------------------------------ the info panel

        static void OpenInfo()
        {
            Console("click m_InfoButton");
            // The panel counts as ready once a first row shows, so each test that uses this helper
            // buys a ticket first.
            WaitFor(() => Active("HistoryRow1"), 5);
        }

        [Fact]
        public void TheInfoPanelListsTodaysTickets_AndFetchesAnotherDateRange()
        {
            var tickets = new string[2];
            // The 20 ms pause keeps the two tickets' times apart, and the newest ticket is listed
            // in the first row.
            Open(onMenu: () => { tickets[0] = Ticket(("1", 10, "1")); Thread.Sleep(20); tickets[1] = Ticket(("2", 20, "2")); });
            OpenInfo();
            Assert.Equal(tickets[1], Text("HistoryRow1/ticketIdText"));
            Assert.Equal(tickets[0], Text("HistoryRow2/ticketIdText"));
            Assert.Equal("20", Text("HistoryRow1/playedText"));
            Assert.False(Active("HistoryRow3"));

            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            Console("type FromHistoryDate " + yesterday);
            Console("type ToHistoryDate " + yesterday);
            Console("click HistoryFetch");
            // Yesterday has no tickets, so the list empties.
            WaitFor(() => !Active("HistoryRow1"), 5);

            Console("click HistoryRefresh");
            WaitFor(() => Active("HistoryRow2"), 5);
            // Refresh resets the range to today and lists both tickets again.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("FromHistoryDate/Text (TMP)"));
        }

        [Fact]
        public void TheReportForADateRangeIsShownAndPrinted()
        {
            Open(onMenu: () => { Ticket(("1", 10, "1")); Ticket(("3", 7, "3")); });
            OpenInfo();
            Console("click ReportTab");
            // The report's own range already counts 10 + 7 = 17, and so does the range starting
            // 2001-02-03.
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "17", 5);
            Console("type FromReportDate 2001-02-03");
            Console("click ReportFetch");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "17", 5);
            var since = DateTime.UtcNow;
            Console("click PrintReport");
            var pdf = Printed("From Date : 2001-02-03", since);
            Assert.Contains("Dream Casino", pdf);
            Assert.Contains("Retailer Name : demo", pdf);
            Assert.Contains("To Date : " + DateTime.Today.ToString("yyyy-MM-dd"), pdf);
            Assert.Contains("Sale Point : 17", pdf);
        }

        [Fact]
        public void ASelectedTicketIsCancelledBeforeItsDraw_ButNotAfter()
        {
            // The ticket on 4 is drawn at once. The ticket on 6 falls in the next round, which is
            // still open, and is the newest, so it appears in HistoryRow1.
            Open(onMenu: () => { Ticket(("4", 10, "4")); EndRoundWith("4", 1, 0); Ticket(("6", 30, "6")); });
            OpenInfo();
            Console("click HistoryRow1");
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            // Cancelling refunds the 30: 10000 - 10 - 30 + 30 = 9990.
            WaitFor(() => Text("m_Coins") == "9990.00", 5);
            WaitFor(() => Text("HistoryRow1/statusText") == "Cancelled", 5);

            Console("click HistoryRow2");
            Console("click CancelTicketButton");
            // HistoryRow2 holds the ticket already drawn, which is refused.
            WaitFor(() => Text("cancelTicketText") == "Ticket cannot be cancelled after the draw", 5);
        }

        [Fact]
        public void TheDetailsOfASelectedTicketShowForTwoSeconds()
        {
            string ticket = null;
            Open(0, "11", onMenu: () => ticket = Ticket(("11", 10, "11")));
            OpenInfo();
            Console("click HistoryRow1");
            Console("click m_DetailsButton");
            WaitFor(() => Text("m_ticketIdText") == ticket, 5);
            Assert.Equal("10", Text("m_PlayedAmount"));
            // 10 on 11, drawn with 11, won 360.
            Assert.Equal("360", Text("m_WonAmount"));
            Assert.Equal("11", Text("m_TicketDetailResult"));
            // The details hide after about two seconds, so the wait allows up to four.
            WaitFor(() => !Active("TicketDetails"), 4);
        }

        [Fact]
        public void AReprintPrintsTheSelectedTicketAgain()
        {
            string ticket = null;
            // A corner bet of 10 on 13, 14, 16 and 17, at 2.5 on each number.
            Open(onMenu: () => ticket = Ticket(("14", 2.5, "13-14-16-17"), ("13", 2.5, "13-14-16-17"), ("16", 2.5, "13-14-16-17"), ("17", 2.5, "13-14-16-17")));
            OpenInfo();
            Console("click HistoryRow1");
            var since = DateTime.UtcNow;
            Console("click ReprintButton");
            var pdf = Printed("Ticket ID: " + ticket, since);
            Assert.Contains("Total Point: 10", pdf);
            Assert.Matches(@"13\s+2\.5\s+14\s+2\.5", pdf);
            Assert.Matches(@"16\s+2\.5\s+17\s+2\.5", pdf);
        }

        [Fact]
        public void AWinningSelectedTicketIsClaimed()
        {
            Open(0, "9", onMenu: () => Ticket(("9", 10, "9")));
            OpenInfo();
            Console("click HistoryRow1");
            Console("click CalimTicketButton");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 360 points", Text("winClaimMessageText"));
            // 10000 - 10 + 360.
            WaitFor(() => Text("m_Coins") == "10350.00", 5);
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicketOfTheGame()
        {
            Open(0, "9", onMenu: () => { Ticket(("9", 10, "9")); Ticket(("9", 5, "9")); Ticket(("1", 5, "1")); });
            OpenInfo();
            Console("click AllClaimButton");
            // The two winners on 9 pay (10 + 5) x 36 = 540 against 20 staked in all, so the points
            // read 10520.
            WaitFor(() => Text("m_Coins") == (10000 - 20 + 540).ToString("0.00"), 5);
            // Exactly two of the three rows are claimed; the ticket on 1 lost.
            WaitFor(() => Enumerable.Range(1, 3).Count(i => Text($"HistoryRow{i}/statusText") == "Claimed") == 2, 5);
        }

        // ------------------------------------------------------------------ leaving

        [Fact]
        public void CloseAndEscapeReturnToTheMainMenu()
        {
            Open();
            // Reopen leaves by m_CloseButton and comes back; Escape then leaves as well.
            Reopen();
            Console("key Escape");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void ALoginOnAnotherDeviceSendsThisTerminalBackToTheLogin()
        {
            Open();
            // Removes the menu's socket check so that the game's own check is what answers the
            // second login.
            StopTheMenusSocket();
            LogInElsewhere();
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login", 5);
        }

        [Fact]
        public void WithoutInternetABetIsNotSent_AndTheGameCloses()
        {
            Open();
            Console("click Chip_10");
            Console("click MBet_8");
            // The finally block turns the network back on even when an assertion fails, so that
            // later tests run with it.
            Console("network off");
            try
            {
                Console("click m_BetButton");
                WaitFor(() => Console("scene") != Game, 5);
                // The game marks that it left for lack of internet in the NoInternet preference.
                Assert.Equal(1, Player.Run(() => PlayerPrefs.GetInt("NoInternet")));
                // The bet never reached the server, so the balance is unchanged.
                Assert.Equal(10000, Coins());
            }
            finally { Console("network on"); }
        }
    }
}
