/*
 * Drives the VALNEVAN table end to end: each test logs in, can prepare the server from the main
 * menu, opens the table, then clicks, drags, types and switches the network through console
 * commands. It checks the texts on screen, the server's ticket, history, result and report
 * endpoints, and the printed output. The helpers place tickets directly through the server's
 * createbet endpoint and read the day's tickets back, so winning, losing or grouped tickets exist
 * before the table loads. Amounts start from a fresh balance of 10000, and wins here pay 11 times
 * the stake, so 10 on the drawn icon wins 110.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using VALNEVAN;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>VALNEVAN, the twelve icons with grouped and special bets, from the main menu on the
    /// server and printer stand-ins.</summary>
    public class VALNEVANTests : DrawGame
    {
        public VALNEVANTests() : base("VALNEVAN", "valnevan") { }

        /// <summary>Logs in and opens VALNEVAN from the menu; setUp runs on the menu, on the fresh server
        /// state. A terminal without a printer is the scene with the printer unticked.</summary>
        void Open(Action setUp, bool printer = true) =>
            Open(() => { if (!printer) ApiHandler.Instance.isPrinterEnabled = false; }, onMenu: setUp);

        /// <summary>A ticket of one number, labelled with it as the game labels a spot: its id.</summary>
        string Bet(string drawno, int amount) =>
            (string)JObject.Parse(Post("/api/app/createbet", $"{{\"userId\":\"{DemoId}\",\"adminId\":\"{AdminId}\",\"gameId\":\"{GameId}\",\"totalBet\":\"{amount}\",\"draws\":[{{\"drawno\":\"{drawno}\",\"drawqty\":{amount},\"drawtotal\":{amount},\"label\":\"{drawno}\"}}]}}"))["ticketData"]["ticketid"];

        /// <summary>
        /// Gets today's tickets for the demo user, up to 100, as the gamehistory data array; tests
        /// count it or read the first entry's ticketId and played.
        /// </summary>
        JArray Tickets() => (JArray)JObject.Parse(Get($"/api/app/gamehistory?id={DemoId}&gameId={GameId}&limit=100"))["data"];

        /// <summary>
        /// Fetches the named object's component inside Player.Run, as the other scene reads here
        /// do.
        /// </summary>
        static T Find<T>(string name) where T : Component => Player.Run(() => PlayerConsole.Find(name).GetComponent<T>());

        [Fact]
        public void ChipsSetTheStake_PlusAndMinusStepItByOneButNotBelowOne()
        {
            Open();
            Assert.Equal("5", Text("m_CurrentBetAmount"));
            Console("click Chip_1000");
            Assert.Equal("1K", Text("m_CurrentBetAmount"));
            Console("click Chip_10");
            // Chip_10 sets 10 and plus makes 11; eleven minus clicks would reach 0, but the stake
            // stops at 1.
            Console("click m_PlusCurrentBetButton");
            Assert.Equal("11", Text("m_CurrentBetAmount"));
            for (int i = 0; i < 11; i++) Console("click m_MinusCurrentBetButton");
            Assert.Equal("1", Text("m_CurrentBetAmount"));
        }

        [Fact]
        public void ABetOnASpotTakesItsStakeAndStacksItsChip()
        {
            Open();
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click Spot_5");
            // Two clicks of 10 on Spot_5 stack into one chip showing 20, and 20 leaves the 10000
            // balance.
            Assert.Equal("9980.00", Text("m_Coins"));
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            Assert.Equal("20", Text("Spot_5/chipsParrent/Chip(Clone)/chipsValueText"));
            Assert.Equal("20", Text("Spot_5/m_BetInfo/m_BetInfoValue"));
        }

        [Fact]
        public void AStakeAboveTheBalanceIsRefusedWithNotEnoughCoins()
        {
            Open();
            Console("click Chip_1000");
            // Ten bets of 1000 spend the whole 10000, down to 0.00, with no warning yet; the
            // eleventh, on Spot_2, brings up the not-enough-coins message and places nothing, so
            // the total stays 10000.
            for (int i = 0; i < 10; i++) Console("click Spot_1");
            Assert.Equal("0.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));
            Console("click Spot_2");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("10000", Text("m_TotalBetPlaced"));
            Assert.Equal("", Text("Spot_2/m_BetInfo/m_BetInfoValue"));
        }

        [Fact]
        public void AGroupedBetSplitsItsStakeOverItsNumbers()
        {
            Open();
            Console("click Chip_10");
            // Three clicks of 10 put 30 on the 1-2-3 group; the sent ticket splits it into three
            // draws of 10, each labelled 1-2-3, and the server balance reads 9970.
            for (int i = 0; i < 3; i++) Console("click Spot_1-2-3");
            Console("click m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            // The ticket id comes from the history, and printticket then returns its drawData.
            var draws = (JArray)JObject.Parse(Get($"/api/app/printticket?ticketid={Tickets()[0]["ticketId"]}&id={DemoId}"))["drawData"];
            Assert.Equal(new[] { "1", "2", "3" }, draws.Select(d => (string)d["drawno"]));
            Assert.All(draws, d => { Assert.Equal(10.0, (double)d["drawtotal"], 3); Assert.Equal("1-2-3", (string)d["label"]); });
            Assert.Equal(9970, Coins());
        }

        [Fact]
        public void ASpecialBetSpreadsItsStakeOverItsTargets_RemovingItTakesTheSharesOffAndRefundsItOnce()
        {
            Open();
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click Spot_Even");
            Assert.Equal("9980.00", Text("m_Coins"));
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            // Each share of Even is 10/6, shown as 1.666667 on Spot_2, while the Even spot's own
            // chip shows the full 10.
            Assert.Equal("1.666667", Text("Spot_2/m_BetInfo/m_BetInfoValue"));
            Assert.Equal("10", Text("Spot_Even/chipsParrent/Chip(Clone)/chipsValueText"));
            // Right-clicking the special takes back its whole 10: the coins return to 9990, its
            // share leaves Spot_2, and Spot_5's own 10 stays.
            Console("click Spot_Even right");
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("", Text("Spot_2/m_BetInfo/m_BetInfoValue"));
            Assert.Equal("10", Text("Spot_5/m_BetInfo/m_BetInfoValue"));
        }

        [Fact]
        public void RightClickingASpotRefundsItsOwnBet_ASpecialsShareStaysOnIt()
        {
            Open();
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click Spot_Odd");
            // Right-clicking Spot_5 refunds only its own 10; the 1.666667 share from Odd stays on
            // it, the total drops to 10, and its chip goes.
            Console("click Spot_5 right");
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("1.666667", Text("Spot_5/m_BetInfo/m_BetInfoValue"));
            WaitFor(() => Text("Spot_5/chipsParrent/Chip(Clone)/chipsValueText") == "", 1);
        }

        [Fact]
        public void DraggingAChipOntoTheDropZoneRefundsItsBet_DroppedElsewhereItGoesBack()
        {
            Open();
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click Spot_7");
            // Spot_9 is not the drop zone, so the chip goes back and Spot_7 still shows 10.
            Console("drag Spot_7/chipsParrent/Chip(Clone) Spot_9");
            Assert.Equal("10", Text("Spot_7/chipsParrent/Chip(Clone)/chipsValueText"));
            // On the drop zone, Spot_5's bet is refunded and its chip removed, leaving one
            // DraggableChip, Spot_7's.
            Console("drag Spot_5/chipsParrent/Chip(Clone) DropZone");
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("", Text("Spot_5/m_BetInfo/m_BetInfoValue"));
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<DraggableChip>().Length) == 1, 1);
        }

        [Fact]
        public void UndoTakesBackTheLastSpotsWholeBet()
        {
            Open();
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click Spot_7");
            Console("click Spot_7");
            // Spot_7 had two clicks, 20 in all; one undo removes the whole 20 rather than one
            // click's 10, leaving 9990 and Spot_5's 10.
            Console("click UndoButton");
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("", Text("Spot_7/m_BetInfo/m_BetInfoValue"));
            Assert.Equal("10", Text("Spot_5/m_BetInfo/m_BetInfoValue"));
            WaitFor(() => Text("Spot_7/chipsParrent/Chip(Clone)/chipsValueText") == "", 1);

            // After a special, undo takes back the special's stake, not a share of it, and its
            // shares leave its spots.
            Console("click Spot_Even");
            Console("click UndoButton");
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("", Text("Spot_2/m_BetInfo/m_BetInfoValue"));
        }

        [Fact]
        public void ClearTakesBackEveryBet()
        {
            Open();
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click Spot_4-5-6");
            Console("click Spot_Odd");
            // Clear refunds all three bets of 10, so the coins read 10000.00 and no ChipsGrand
            // remains; spots that held only a share, such as Spot_1 from Odd, are empty too.
            Console("click ClearButton");
            Assert.Equal("10000.00", Text("m_Coins"));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal(0, Player.Run(() => UnityEngine.Object.FindObjectsOfType<ChipsGrand>().Length));
            Assert.Equal("", Text("Spot_5/m_BetInfo/m_BetInfoValue"));
            Assert.Equal("", Text("Spot_1/m_BetInfo/m_BetInfoValue"));
        }

        [Fact]
        public void RebetPutsTheLastSentBetsBackOnTheTable()
        {
            Open();
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click Spot_10-11-12");
            Console("click m_BetButton");
            // The total drops to 0 once the sent bet goes through; Rebet restakes the same 20, and
            // the coins fall from 9980 to 9960.
            WaitFor(() => Text("m_TotalBetPlaced") == "0", 5);
            Console("click RebetButton");
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            Assert.Equal("10", Text("Spot_10-11-12/chipsParrent/Chip(Clone)/chipsValueText"));
            WaitFor(() => Text("m_Coins") == "9960.00", 5);
        }

        [Fact]
        public void SendingTheBetPrintsItsTicketWithABarcode()
        {
            Open();
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click Spot_1-2-3");
            // The time taken just before sending goes to Printed together with the ticket id line,
            // to pick out this send's print.
            var since = DateTime.UtcNow;
            Console("click m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            var id = (string)Tickets()[0]["ticketId"];
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game ID: valnevan", ticket);
            Assert.Contains("Terminal: demo", ticket);
            Assert.Contains("Total Point: 20", ticket);
            // The 10 on 1-2-3 prints as 3.33 on each of 1, 2 and 3, beside Spot_5's 10; the last
            // pattern checks the line that carries the barcode image.
            Assert.Matches(@"1\s+3\.33\s+2\s+3\.33", ticket);
            Assert.Matches(@"3\s+3\.33\s+5\s+10", ticket);
            Assert.Matches(@"\n\s*1\s+0\s+image\s+512\s+128", ticket);
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal(9980, Coins());
        }

        [Fact]
        public void ARefusedBetShowsTheServersMessageAndGivesTheStakeBack()
        {
            Open();
            // The round is ended from the test before the bet is sent, so the send is refused: the
            // server's text shows on the panel, the 10 returns to the coins, and no ticket exists.
            EndRound(GameId, seconds: 6);
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click m_BetButton");
            WaitFor(() => Text("BetMessagePanel/Text") == "Betting is closed for this draw", 5);
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Empty(Tickets());
        }

        [Fact]
        public void AtTenSecondsAPendingBetIsSentByItselfAndBettingLocks()
        {
            // The round is set up on the menu; the bet is left unsent, and the test waits for the
            // table to send it by itself, as one ticket of 10.
            Open(() => EndRound(GameId, seconds: 16));
            Console("click Chip_10");
            Console("click Spot_8");
            Assert.Empty(Tickets());
            WaitFor(() => Tickets().Count == 1, 10);
            Assert.Equal(10, (int)Tickets()[0]["played"]);
            // After the automatic send, the bet button is locked and a click on Spot_8 is answered
            // as not interactable.
            Assert.False(Find<Button>("m_BetButton").interactable);
            Assert.Equal("Spot_8 is not interactable", Console("click Spot_8"));
        }

        [Fact]
        public void TheRoundShowsItsResultOnTheNextTicket_AWinIsTakenFromThePopup()
        {
            Open(() => EndRound(GameId, "5", 18), printer: false);
            // next is read before betting: it is the number of today's results so far, so this
            // round's result lands on board slot Ticket_(next+1).
            int next = Player.Run(() => UIManager.Instance.m_winAnimation.totalTodayResults);
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click m_BetButton");
            // Without a printer the result comes in a take-win popup showing 110 for the 10 on
            // icon 5; the server balance stays 9990 until Take, then both balances read 10100.
            WaitFor(() => Active("m_TakeButton"), 30);
            Assert.Equal("110", Text("m_TotalWinAmount_Popup"));
            Assert.Equal("5", Text("m_WinNumber"));
            Assert.Equal("m_Icon5", Player.Run(() => PlayerConsole.Find("Ticket_" + (next + 1) + "/Icon").GetComponent<Image>().sprite.name));
            Assert.Equal(9990, Coins());
            Console("click m_TakeButton");
            WaitFor(() => Text("m_Coins") == "10100.00", 5);
            Assert.Equal(10100, Coins());
            Assert.False(Active("TakeWinPopUp"));
        }

        [Fact]
        public void ABetPlacedWhileTheWinCountsUpStaysOffTheShownBalance()
        {
            Open(() => EndRound(GameId, "5", 18), printer: false);
            Console("click Chip_10");
            Console("click Spot_5");
            Console("click m_BetButton");
            WaitFor(() => Active("m_TakeButton"), 30);
            Console("click m_TakeButton");
            WaitFor(() => Text("m_Coins") != "9990.00", 5);
            // Once the count-up has started, another 10 goes on Spot_5; after the pause the shown
            // coins must read 10100 minus 10, that is 10090.
            Console("click Spot_5");
            Thread.Sleep(1500);
            Assert.Equal("10090.00", Text("m_Coins"));
        }

        [Fact]
        public void TheCrossedTicketBoardShowsTodaysResultsOfTheRunningBoard()
        {
            Open();
            var count = JObject.Parse(Get($"/api/app/declareresultcount?adminId={AdminId}&gameId={GameId}"));
            var data = (JArray)count["data"];
            int n = (int)count["currentCount"];
            Player.Run(() =>
            {
                for (int i = 0; i < 12; i++)
                {
                    var ticket = PlayerConsole.Find("Ticket_" + (i + 1));
                    var icon = ticket.transform.Find("Icon");
                    // The first n of the twelve board tickets are crossed: the background image is
                    // off, the icon shows that draw's result from the count data, and TicketAnim
                    // is off; from n on, it is the reverse.
                    Assert.Equal(i >= n, ticket.GetComponent<Image>().enabled);
                    Assert.Equal(i < n, icon.gameObject.activeSelf);
                    Assert.Equal(i >= n, ticket.transform.Find("TicketAnim").gameObject.activeSelf);
                    if (i < n) Assert.Equal("m_Icon" + data[i]["drawno"], icon.GetComponent<Image>().sprite.name);
                }
            });
        }

        [Fact]
        public void TodaysResultsListEachDrawOfTheDayWithItsTime()
        {
            Open();
            // These are the server's results for today's local date; the panel must show one
            // CurrentDayResultItem for each, in the same order, with sprite Icon plus drawno and
            // the same time.
            var today = (JArray)JObject.Parse(Get($"/api/app/dayresults?adminId={AdminId}&gameId={GameId}&date={DateTime.Now:yyyy-MM-dd}"))["data"];
            Console("click m_ResultButton");
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<CurrentDayResultItem>().Length) == today.Count, 5);
            var shown = Player.Run(() => UnityEngine.Object.FindObjectsOfType<CurrentDayResultItem>().Select(i => i.m_Icon.sprite.name + " " + i.m_TimeText.text).ToList());
            Assert.Equal(today.Select(r => "Icon" + r["drawno"] + " " + r["time"]), shown);
            Console("click m_CloseResultPanel");
            Assert.False(Active("ResultPanel"));
        }

        [Fact]
        public void ClaimingAWinningTicketByItsIdPaysIt_ALosingOneIsRefused()
        {
            string win = null, lose = null;
            // On the menu, 10 goes on 5 and 10 on 6, then 5 is drawn, so the coins start at 9980
            // and claiming the winner adds 110 for 10090.
            Open(() => { win = Bet("5", 10); lose = Bet("6", 10); EndRound(GameId, "5", 0); });
            Console("type claimInputField " + win);
            Console("submit claimInputField");
            WaitFor(() => Active("WinClaimPopup"), 5);
            Assert.StartsWith("Congratulations", Text("WinClaimPopup/Text"));
            WaitFor(() => Text("m_Coins") == "10090.00", 5);
            // The losing ticket is claimed with the button instead of submit; it gets the no-win
            // popup, and the balance stays 10090.
            Console("type claimInputField " + lose);
            Console("click claimButton");
            WaitFor(() => Active("NoWinPopup"), 5);
            Assert.StartsWith("Better luck next time", Text("NoWinPopup/Text"));
            Assert.Equal(10090, Coins());
        }

        [Fact]
        public void TheHistoryListsTheTicketsOfTheDatesPicked()
        {
            string id = null;
            Open(() => id = Bet("3", 20));
            Console("click m_InfoPanelButton");
            // A ticket of 20 on 3, placed on the menu, shows as the only row and is still
            // Upcoming.
            WaitFor(() => Text("HistoryRow_1/ticketIdText") == id, 5);
            Assert.Equal("20", Text("HistoryRow_1/playedText"));
            Assert.Equal("Upcoming", Text("HistoryRow_1/statusText"));
            Assert.False(Active("HistoryRow_2"));
            Console("type FromHistoryDate " + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"));
            Console("type ToHistoryDate " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            // Three days ago to yesterday holds none of today's tickets, so the row goes; refresh
            // brings today back and resets From to today.
            Console("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("HistoryRow_1"), 5);
            Console("click HistoryRefresh");
            WaitFor(() => Text("HistoryRow_1/ticketIdText") == id, 5);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("FromHistoryDate/Text (TMP)"));
        }

        [Fact]
        public void TheReportSumsTheDatesPicked_AndPrints()
        {
            // 20 on 3 and 30 on 4 with 4 drawn: 50 played, and 30 at 11 times wins 330.
            Open(() => { Bet("3", 20); Bet("4", 30); EndRound(GameId, "4", 0); });
            Console("click m_InfoPanelButton");
            Console("click m_ResultDetails");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "50", 5);
            Assert.Equal("330", Text("ReportItem(Clone)/winPointsText"));
            Assert.Equal("demo", Text("ReportItem(Clone)/nameText"));
            Console("type FromReportDate " + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"));
            Console("type ToReportDate " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            // The two days before today show 0; refresh returns to today's 50.
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "0", 5);
            Console("click ReportRefresh");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "50", 5);
            // A range that no other report printed here is likely to have, to find this one by.
            var from = DateTime.Today.AddDays(-333).ToString("yyyy-MM-dd");
            Console("type FromReportDate " + from);
            Console("click FetchWithSelectedDateReport");
            // Exactly one report row must show before printing, and the print is then found by its
            // From Date line.
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<ReportDetailsData>().Length) == 1, 5);
            var since = DateTime.UtcNow;
            Console("click PrintReportButton");
            var report = Printed("From Date : " + from, since);
            Assert.Contains("Dream Casino", report);
            Assert.Contains("Sale Point : 50", report);
            Assert.Contains("Win Point : 330", report);
        }

        /// <summary>Opens the info panel on a ticket of this round and selects its row.</summary>
        string OpenOnATicket(Action more = null)
        {
            string id = null;
            // more runs on the menu after the ticket of 10 on 7 is placed and before the table
            // opens; the row's id is awaited before the row is selected.
            Open(() => { id = Bet("7", 10); more?.Invoke(); });
            Console("click m_InfoPanelButton");
            WaitFor(() => Text("HistoryRow_1/ticketIdText") == id, 5);
            Console("click HistoryRow_1");
            return id;
        }

        [Fact]
        public void TicketDetailsShowTheSelectedTicketForTwoSeconds()
        {
            // Drawing 7 makes the ticket a winner: details show played 10, won 110 and result 7,
            // then the popup closes by itself.
            var id = OpenOnATicket(() => EndRound(GameId, "7", 0));
            Console("click m_DetailsButton");
            WaitFor(() => Text("TicketDetailsPopup/Text") == id, 5);
            Assert.Equal("10", Text("m_PlayedAmount"));
            Assert.Equal("110", Text("m_WonAmount"));
            Assert.Equal("7", Text("m_TicketDetailResult"));
            Assert.Equal("valnevan", Text("m_GameId"));
            WaitFor(() => !Active("TicketDetailsPopup"), 4);
        }

        [Fact]
        public void CancellingTheSelectedTicketRefundsIt_ADrawnTicketCannotBeCancelled()
        {
            OpenOnATicket();
            Console("click CancelTicketButton");
            // The undrawn ticket cancels: its row turns Cancelled, and both the server and the
            // shown balance return to 10000.
            WaitFor(() => Text("cancelTicketMessageBox/Text") == "Ticket cancelled successfully", 5);
            WaitFor(() => Text("HistoryRow_1/statusText") == "Cancelled", 5);
            Assert.Equal(10000, Coins());
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
            WaitFor(() => !Active("cancelTicketMessageBox"), 4);

            // A new ticket on 8 is drawn at once, so after refresh the newest row reads Won, and
            // cancelling it is refused with the server's draw message.
            Bet("8", 10);
            EndRound(GameId, "8", 0);
            Console("click HistoryRefresh");
            WaitFor(() => Text("HistoryRow_1/statusText") == "Won", 5);
            Console("click HistoryRow_1");
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketMessageBox/Text") == "Ticket cannot be cancelled after the draw", 5);
        }

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            var id = OpenOnATicket();
            var since = DateTime.UtcNow;
            Console("click ReprintButton");
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Total Point: 10", ticket);
            // The reprint shows the single draw as a line of 7 and its 10.
            Assert.Matches(@"\n7\s+10\s*\n", ticket);
        }

        [Fact]
        public void ClaimFromTheHistoryPaysTheSelectedTicket()
        {
            string win = null;
            // The winner on 7 is placed first, so it is row 2 under the newer ticket on 9;
            // claiming it adds 110 to 9980 for 10090.
            Open(() => { win = Bet("7", 10); Bet("9", 10); EndRound(GameId, "7", 0); });
            Console("click m_InfoPanelButton");
            WaitFor(() => Text("HistoryRow_2/ticketIdText") == win, 5);
            Console("click HistoryRow_2");
            Console("click CalimTicketButton");
            WaitFor(() => Active("WinClaimPopup"), 5);
            WaitFor(() => Text("m_Coins") == "10090.00", 5);
            WaitFor(() => Text("HistoryRow_2/statusText") == "Claimed", 5);
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicket()
        {
            // 40 is staked in all, leaving 9960; the two tickets on 2 win 110 and 220, which gives
            // 10290, while the newest, on 3, is row 1 and Lost.
            Open(() => { Bet("2", 10); Bet("2", 20); Bet("3", 10); EndRound(GameId, "2", 0); });
            Console("click m_InfoPanelButton");
            Console("click AllClaimButton");
            WaitFor(() => Text("m_Coins") == "10290.00", 5);
            WaitFor(() => Text("HistoryRow_2/statusText") == "Claimed" && Text("HistoryRow_3/statusText") == "Claimed", 5);
            Assert.Equal("Lost", Text("HistoryRow_1/statusText"));
        }

        [Fact]
        public void EscapeLeavesTheTableForTheMainMenu()
        {
            Open();
            Console("key Escape");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void LeavingFromTheMenuPanelReturnsToTheMainMenu()
        {
            Open();
            Assert.False(Active("m_MenuPanel"));
            Console("click m_MenuButton");
            Assert.True(Active("m_MenuPanel"));
            Console("click m_MenuPanelCloseButton");
            Assert.False(Active("m_MenuPanel"));
            // The leave button is clicked after the panel has been closed, and it still takes the
            // table to the main menu.
            Console("click m_LeaveTableButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void OfflineTheTimerRunsOnTheLocalClock_BackOnlineTheServersTimerTakesOver()
        {
            Open();
            // Held off, the shared connectivity watcher would take the player to the login within
            // the second.
            Player.Run(() => NetworkConnectivity.Instance.gameObject.SetActive(false));
            bool local = false, restored = false;
            // local turns true on the first log that starts with Local Timer, restored on the
            // first timer API response log; finally removes the handler so it does not outlive the
            // test.
            Action<LogType, string> onLog = (t, m) => { local |= m.StartsWith("Local Timer: "); restored |= m.StartsWith("⏱️ Timer API Response"); };
            UnityEngine.Debug.Logged += onLog;
            try
            {
                Console("network off");
                WaitFor(() => local, 3);
                // Offline, the shown timer must still fall while the scene stays VALNEVAN; back
                // online, the server's timer response must be logged.
                var shown = int.Parse(Text("m_TimerText"));
                WaitFor(() => int.Parse(Text("m_TimerText")) < shown, 3);
                Assert.Equal("VALNEVAN", Console("scene"));
                Console("network on");
                WaitFor(() => restored, 4);
            }
            finally { UnityEngine.Debug.Logged -= onLog; }
        }

        [Fact]
        public void OfflineTheLocalTimerReachingZeroLeavesTheTable()
        {
            // With the round set to 12 and the watcher off, the local timer runs out offline; the
            // table goes to the main menu and leaves NoInternet at 1 in PlayerPrefs.
            Open(() => EndRound(GameId, "5", 12));
            Player.Run(() => NetworkConnectivity.Instance.gameObject.SetActive(false));
            Console("network off");
            WaitFor(() => Console("scene") == "MainMenu", 16);
            Assert.Equal(1, Player.Run(() => PlayerPrefs.GetInt("NoInternet")));
        }

        [Fact]
        public void OfflineSendingABetLeavesTheTable()
        {
            Open();
            Player.Run(() => NetworkConnectivity.Instance.gameObject.SetActive(false));
            Console("click Chip_10");
            Console("click Spot_5");
            // The network goes off after the bet is placed but before it is sent; the send leaves
            // the table, NoInternet is 1 and no ticket reaches the server.
            Console("network off");
            Console("click m_BetButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Assert.Equal(1, Player.Run(() => PlayerPrefs.GetInt("NoInternet")));
            Assert.Empty(Tickets());
        }

        [Fact]
        public void WithoutAPrinterThisRoundsBetsComeBackOnTheTableWhenItOpens()
        {
            // Two tickets go in on the menu without a printer: 10 on 5 labelled 5, and 30 as three
            // draws of 10 labelled 4-5-6. On opening, the group spot shows 30, Spot_5's chip its
            // own 10 and its info 20 with the group's share, the total 40, and the bet button is
            // locked.
            Open(() => { Bet("5", 10); Post("/api/app/createbet", $"{{\"userId\":\"{DemoId}\",\"adminId\":\"{AdminId}\",\"gameId\":\"{GameId}\",\"totalBet\":\"30\",\"draws\":[{{\"drawno\":\"4\",\"drawqty\":10,\"drawtotal\":10,\"label\":\"4-5-6\"}},{{\"drawno\":\"5\",\"drawqty\":10,\"drawtotal\":10,\"label\":\"4-5-6\"}},{{\"drawno\":\"6\",\"drawqty\":10,\"drawtotal\":10,\"label\":\"4-5-6\"}}]}}"); }, printer: false);
            WaitFor(() => Text("Spot_4-5-6/m_BetInfo/m_BetInfoValue") == "30", 5);
            Assert.Equal("10", Text("Spot_5/chipsParrent/Chip(Clone)/chipsValueText"));
            Assert.Equal("20", Text("Spot_5/m_BetInfo/m_BetInfoValue"));
            Assert.Equal("40", Text("m_TotalBetPlaced"));
            Assert.False(Find<Button>("m_BetButton").interactable);
        }

        [Fact]
        public void LoggingInOnAnotherDeviceSendsTheTableBackToTheLogin()
        {
            Open();
            // The pause shows the table staying open until the login elsewhere, after which it
            // must reach the Login scene.
            Thread.Sleep(1500);
            Assert.Equal("VALNEVAN", Console("scene"));
            LogInElsewhere();
            WaitFor(() => Console("scene") == "Login", 6);
        }
    }
}
