/*
 * Drives a twelve-card draw table through console commands whose returned strings are also
 * checked, for example "Card_5 is not interactable" from a disabled object. Setup runs on the main
 * menu before the table opens: tickets are placed with Ticket, rounds are ended with EndRoundWith,
 * and the local Open overload can also switch the printer off. The table's labels are compared
 * with server figures from Tickets, which reads the game-history endpoint, and from Coins, and
 * printouts are matched by text printed after a recorded time. Each card's stake appears in the
 * value text of its stacked chip, which reads empty when the card holds no bet. Coin figures are
 * worked out from a starting balance of 10000.
 */
using System;
using System.Linq;
using System.Threading;
using FenroNo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>FenroNo, the twelve cards, from the main menu on the server and printer
    /// stand-ins.</summary>
    public class FenroNoTests : DrawGame
    {
        public FenroNoTests() : base("FenroNo", "fenrono") { }

        /// <summary>Logs in and opens FenroNo from the menu; setUp runs on the menu, on the fresh server
        /// state. A terminal without a printer (a mobile device) is the scene with the printer off.</summary>
        void Open(Action setUp, bool printer = true) =>
            Open(() => { if (!printer) ApiHandler.Instance.isPrinterEnabled = false; }, onMenu: setUp);

        /// <summary>
        /// Reads up to 100 history entries for the demo account and this game; tests take element 0
        /// as the newest ticket.
        /// </summary>
        JArray Tickets() => (JArray)JObject.Parse(Get($"/api/app/gamehistory?id={DemoId}&gameId={GameId}&limit=100"))["data"];

        [Fact]
        public void ABetOnACardTakesTheChipsValueAndStacksIt()
        {
            Open();
            // A click before any chip is chosen places the default chip of 1, so 1 + 100 + 100 =
            // 201 on Card_5 and 10000 − 201 = 9799.
            Console("click Card_5");
            Console("click Chip_100");
            Console("click Card_5");
            Console("click Card_5");
            Assert.Equal("9799.00", Text("m_Coins"));
            Assert.Equal("201", Text("m_TotalBetPlaced"));
            Assert.Equal("201", Text("Card_5/chipsParrent/Chip(Clone)/chipsValueText"));
        }

        [Fact]
        public void ACardTakesAtMost5000()
        {
            Open();
            Console("click Chip_500");
            // Ten chips of 500 reach the 5000 cap and the eleventh is refused, leaving 10000 −
            // 5000.
            for (int i = 0; i < 11; i++) Console("click Card_2");
            Assert.Equal("5000", Text("Card_2/chipsParrent/Chip(Clone)/chipsValueText"));
            Assert.Equal("5000.00", Text("m_Coins"));
        }

        [Fact]
        public void RebetPutsNothingBackWhereACardWouldPass5000()
        {
            Open();
            Console("click Chip_10");
            Console("click Card_4");
            Console("click m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            // Sending the bet clears the card's chip stack.
            WaitFor(() => Text("Card_4/chipsParrent/Chip(Clone)/chipsValueText") == "", 1);
            Console("click Chip_500");
            for (int i = 0; i < 10; i++) Console("click Card_4");
            // Card_4 holds 5000, and the ticket's 10 would take it to 5010, so Rebet adds nothing:
            // 10000 − 10 − 5000 = 4990.
            Console("click m_RebetButton");
            Assert.Equal("5000", Text("Card_4/chipsParrent/Chip(Clone)/chipsValueText"));
            Assert.Equal("4990.00", Text("m_Coins"));
        }

        [Fact]
        public void AChipAboveTheBalanceShowsNotEnoughCoins()
        {
            Open();
            Console("click Chip_500");
            // i / 10 sends clicks 0 to 9 to Card_1 and clicks 10 to 19 to Card_2: 5000 each, which
            // uses up the whole balance.
            for (int i = 0; i < 20; i++) Console("click Card_" + (1 + i / 10));
            Assert.Equal("5000", Text("Card_2/chipsParrent/Chip(Clone)/chipsValueText"));
            Assert.Equal("0.00", Text("m_Coins"));
            Console("click Card_3");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Text("Card_3/chipsParrent/Chip(Clone)/chipsValueText"));
        }

        [Fact]
        public void UndoTakesBackTheLastCardsBet()
        {
            Open();
            Console("click Chip_10");
            Console("click Card_1");
            Console("click Card_7");
            Console("click Card_7");
            // Undo removes the whole bet on the last card clicked, both chips of 10 on Card_7, so
            // only Card_1's 10 remains.
            Console("click m_PreviousCancelButton");
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            WaitFor(() => Text("Card_7/chipsParrent/Chip(Clone)/chipsValueText") == "", 1);
        }

        [Fact]
        public void UndoTakesBackTheCardBetOnLast_ThoughItHeldABetBefore()
        {
            Open();
            Console("click Chip_10");
            Console("click Card_7");
            Console("click Card_1");
            Console("click Card_7");
            // Card_7 was also bet on before Card_1, but it was clicked last, so its whole 20 comes
            // off and Card_1 keeps its 10.
            Console("click m_PreviousCancelButton");
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("Card_1/chipsParrent/Chip(Clone)/chipsValueText"));
            WaitFor(() => Text("Card_7/chipsParrent/Chip(Clone)/chipsValueText") == "", 1);
        }

        [Fact]
        public void ClearTakesBackEveryBet()
        {
            Open();
            Console("click Chip_10");
            Console("click Card_1");
            Console("click Card_7");
            Console("click m_ClearButton");
            Assert.Equal("10000.00", Text("m_Coins"));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            // Once no chip stack objects remain, every card is empty.
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<ChipsGrand>().Length) == 0, 1);
        }

        [Fact]
        public void DoubleDoublesEveryBet_NotWithoutTheCoinsForIt()
        {
            Open();
            Console("click Chip_10");
            Console("click Card_1");
            Console("click Card_7");
            // 10 + 10 doubles to 20 + 20 = 40, leaving 9960.
            Console("click m_DoubleButton");
            Assert.Equal("20", Text("Card_7/chipsParrent/Chip(Clone)/chipsValueText"));
            Assert.Equal("40", Text("m_TotalBetPlaced"));
            Assert.Equal("9960.00", Text("m_Coins"));

            Console("click Chip_500");
            // i % 3 spreads eleven chips of 500 over Cards 2, 3 and 4, adding 5500: the total is
            // 5540 and 4460 is left.
            for (int i = 0; i < 11; i++) Console("click Card_" + (2 + i % 3));
            Assert.Equal("5540", Text("m_TotalBetPlaced"));
            // Doubling 5540 would need another 5540 against 4460, so it is refused and the total
            // stays put.
            Console("click m_DoubleButton");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("5540", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void RebetPutsTheLastTicketsBetsBackOnce()
        {
            Open();
            Console("click Chip_10");
            Console("click Card_4");
            Console("click Card_11");
            Console("click m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<ChipsGrand>().Length) == 0, 1);
            Console("click m_RebetButton");
            Assert.Equal("10", Text("Card_11/chipsParrent/Chip(Clone)/chipsValueText"));
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            // After one use the Rebet button is disabled, so the console reports it as not
            // interactable.
            Assert.Equal("m_RebetButton is not interactable", Console("click m_RebetButton"));
        }

        [Fact]
        public void SendingTheBetPrintsItsTicketWithABarcode()
        {
            Open();
            Console("click Chip_10");
            Console("click Card_3");
            Console("click Card_4");
            Console("click Card_4");
            // Taken just before sending, so only this bet's printout can match.
            var since = DateTime.UtcNow;
            Console("click m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            var id = (string)Tickets()[0]["ticketId"];
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: FenroNo", ticket);
            Assert.Contains("Game ID: fenrono", ticket);
            Assert.Contains("Total Point: 30", ticket);
            // The bet line lists 10 on card 3 and 20 on card 4.
            Assert.Matches(@"\n\s*10\s+20\s*\n", ticket);
            // The line after the stakes holds an image entry of 512 by 128.
            Assert.Matches(@"\n\s*1\s+0\s+image\s+512\s+128", ticket);
            Assert.Equal(9970, Coins());
        }

        [Fact]
        public void AtElevenSecondsUnsentBetsComeOffAndBettingLocks()
        {
            Open(() => EndRoundWith("6", 1, 16));
            Console("click Chip_10");
            Console("click Card_5");
            // Within 8 s an unsent bet is taken off the card, the card is locked, and no ticket
            // reaches the server.
            WaitFor(() => Text("Card_5/chipsParrent/Chip(Clone)/chipsValueText") == "", 8);
            Assert.Equal("Card_5 is not interactable", Console("click Card_5"));
            Assert.Empty(Tickets());
        }

        [Fact]
        public void TheRoundSpinsToItsResultCard12AndTheWinningTicketIsClaimed()
        {
            string thrown = null;
            // Captures any exception logged while the round runs, so a failure inside the spin
            // fails the test even though the round still ends.
            Action<LogType, string> onLog = (t, m) => { if (t == LogType.Exception) thrown = m; };
            Open(() => EndRoundWith("12", 1, 18));
            UnityEngine.Debug.Logged += onLog;
            try
            {
                Console("click Chip_10");
                Console("click Card_12");
                Console("click m_BetButton");
                WaitFor(() => Tickets().Count == 1, 5);
                // 10 × 11 with booster 1 gives 110; the round may take up to 35 s.
                WaitFor(() => Text("m_TotalWinAmount") == "110", 35);
                // The short sleep leaves room for an exception logged just after the win total
                // appears, before the handler is removed.
                Thread.Sleep(300);
            }
            finally { UnityEngine.Debug.Logged -= onLog; }
            Assert.Null(thrown);
            Assert.True(Active("WinCard_12"));
            // Exactly one win-animation item is active, the one for card 12.
            Assert.Equal(1, Player.Run(() => UIManager.Instance.winAnimation.items.Count(i => i.activeSelf)));
            Console("type claimInputField " + Tickets()[0]["ticketId"]);
            Console("submit claimInputField");
            WaitFor(() => Active("WinClaimPopup"), 5);
            // 10000 − 10 + 110 = 10100, both on screen and on the server.
            WaitFor(() => Text("m_Coins") == "10100.00", 5);
            Assert.Equal(10100, Coins());
        }

        [Fact]
        public void WithoutAPrinterAWinLeftUntakenShowsAtTheStart_TakeAddsIt()
        {
            Open(() => { Ticket(("5", 10)); EndRoundWith("5", 1, 0); }, printer: false);
            // The win left from the round before opening is offered at start: 10 × 11 = 110.
            WaitFor(() => Active("m_TakeButton") && Text("m_WinNumber") == "5", 5);
            Assert.Equal("110", Text("m_TotalWinAmount_Popup"));
            Console("click m_TakeButton");
            Assert.False(Active("TakeWinPopUp"));
            // Take pays the 110 and clears the table's win total.
            WaitFor(() => Text("m_Coins") == "10100.00" && Text("m_TotalWinAmount") == "0", 5);
            Assert.Equal(10100, Coins());
        }

        [Fact]
        public void WithoutAPrinterThisRoundsBetsComeBackOnTheCards()
        {
            // The first ticket wins the ended round; the next three fall in the current round, so
            // Card_5 shows 10 + 20 = 30, Card_9 shows 10 and the total is 40, with the cards
            // locked.
            Open(() => { Ticket(("8", 10)); EndRoundWith("8", 1, 0); Ticket(("5", 10), ("9", 10)); Ticket(("5", 20)); }, printer: false);
            WaitFor(() => Text("Card_5/chipsParrent/Chip(Clone)/chipsValueText") == "30", 5);
            Assert.Equal("10", Text("Card_9/chipsParrent/Chip(Clone)/chipsValueText"));
            Assert.Equal("40", Text("m_TotalBetPlaced"));
            Assert.Equal("Card_5 is not interactable", Console("click Card_5"));

            // Claiming the last round's win from the table takes them off, as Take does: Clear then
            // gives nothing back.
            Console("click AllClaimHomeButton");
            // The win of 110 gives 10000 − 10 − 20 − 20 + 110 = 10060.
            WaitFor(() => Text("m_Coins") == "10060.00", 5);
            WaitFor(() => Text("Card_5/chipsParrent/Chip(Clone)/chipsValueText") == "", 1);
            Console("click m_ClearButton");
            // Clear returns nothing, since the bets shown were from tickets already bought.
            Assert.Equal("10060.00", Text("m_Coins"));
        }

        [Fact]
        public void WithoutAPrinterABetSentFromTheTableComesBackAtItsStakeOnTheNextVisit()
        {
            // Marking the device as mobile on the menu brings the table up without a printer.
            Open(() => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Console("click Chip_10");
            Console("click Card_7");
            Console("click Card_7");
            Console("click m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Reopen();
            // After reopening, the sent ticket's 20 is shown on Card_7 again.
            WaitFor(() => Text("Card_7/chipsParrent/Chip(Clone)/chipsValueText") == "20", 5);
        }

        [Fact]
        public void ClaimingAWinningTicketByItsIdPaysIt_ALosingOneIsRefused()
        {
            string win = null, lose = null;
            Open(() => { win = Ticket(("8", 10)); lose = Ticket(("9", 10)); EndRoundWith("8", 1, 0); });
            Console("type claimInputField " + win);
            Console("submit claimInputField");
            WaitFor(() => Active("WinClaimPopup"), 5);
            Assert.StartsWith("Congratulations", Text("WinClaimPopup/Text"));
            // Only the winning ticket pays: 10000 − 20 + 110 = 10090.
            WaitFor(() => Text("m_Coins") == "10090.00", 5);
            Console("type claimInputField " + lose);
            // A losing id is refused through the claim button, and the balance does not change.
            Console("click claimButton");
            WaitFor(() => Active("NoWinPopup"), 5);
            Assert.StartsWith("Better luck next time", Text("NoWinPopup/Text"));
            Assert.Equal(10090, Coins());
        }

        [Fact]
        public void TheLastResultsShowTheirCardsAndADoubleBoostersBadge()
        {
            Open(() => EndRoundWith("3", 2, 0));
            var last = (JArray)JObject.Parse(Get($"/api/app/lastresults?adminId={AdminId}&gameId={GameId}&limit=5"))["data"];
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<HistoryBase>().Length) == 5, 5);
            var shown = Player.Run(() => UnityEngine.Object.FindObjectsOfType<HistoryBase>()
                .Select(h => h.m_BaseDrawNo.text + " " + h.m_BaseIcon.sprite.name + " " + (h.m_BoosterValue.gameObject.activeSelf ? h.m_BoosterValue.sprite.name : "-")).ToList());
            // The newest entry shows draw 3, its card image and the double-booster badge.
            Assert.Equal("3 Card3 Booster2x", shown[0]);
            // All five entries match the server's last results in order, with a badge only where
            // the booster is 2.
            Assert.Equal(last.Select(r => $"{r["drawno"]} Card{r["drawno"]} {((int)r["booster"] == 2 ? "Booster2x" : "-")}"), shown);
            Assert.Matches(@"^\d{1,2}:\d\d$", Text("m_NextDrawTimeText"));
        }

        [Fact]
        public void TheInfoPanelListsTheTicketsOfTheDatesPickedAndCloses()
        {
            string id = null;
            Open(() => id = Ticket(("3", 20)));
            Assert.False(Active("InfoPanel"));
            Console("click m_InfoButton");
            WaitFor(() => Text("HistoryRow_1/ticketIdText") == id, 5);
            Assert.Equal("20", Text("HistoryRow_1/playedText"));
            Assert.Equal("Upcoming", Text("HistoryRow_1/statusText"));
            Assert.Matches(@"^\d{1,2}:\d\d [AP]M, \d{4}-\w{3}-\d\d$", Text("HistoryRow_1/ticketTimeText"));
            // A range from three days ago to yesterday excludes today's ticket, so the row hides.
            Console("type FromHistoryDate " + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"));
            Console("type ToHistoryDate " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Console("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("HistoryRow_1"), 5);
            // Refresh sets the pickers back to today and lists today's tickets again.
            Console("click HistoryRefresh");
            WaitFor(() => Text("HistoryRow_1/ticketIdText") == id, 5);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("FromHistoryDate/Text (TMP)"));
            Console("click m_InfoCloseButton");
            Assert.False(Active("InfoPanel"));
        }

        [Fact]
        public void TheReportSumsTheDatesPicked_AndPrints()
        {
            Open(() => { Ticket(("3", 20)); Ticket(("4", 30)); EndRoundWith("4", 1, 0); });
            Console("click m_InfoButton");
            Console("click m_ResultDetails");
            // 20 + 30 played, and the ticket of 30 on the winning card 4 gives 30 × 11 = 330.
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "50", 5);
            Assert.Equal("330", Text("ReportItem(Clone)/winPointsText"));
            var from = DateTime.Today.AddDays(-222).ToString("yyyy-MM-dd");
            Console("type FromReportDate " + from);
            Console("type ToReportDate " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Console("click FetchWithSelectedDateReport");
            // A range ending yesterday holds no sales.
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "0", 5);
            Console("click ReportRefresh");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "50", 5);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("FromReportDate/Text (TMP)"));
            // Only the from-date is changed; the to-date keeps the value Refresh set, so today's
            // 50 falls inside the range again.
            Console("type FromReportDate " + from);
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "50", 5);
            var since = DateTime.UtcNow;
            Console("click PrintReportButton");
            // The printed report opens with the chosen from-date.
            var report = Printed("From Date : " + from, since);
            Assert.Contains("Sample Arcade", report);
            Assert.Contains("Sale Point : 50", report);
            Assert.Contains("Win Point : 330", report);
        }

        /// <summary>Opens the info panel on the newest ticket of this round and selects its row.</summary>
        string OpenOnATicket(Action more = null, params (string, int)[] lines)
        {
            string id = null;
            // With no lines given, the ticket is 10 on card 7; more runs after the ticket is
            // placed and before the table opens.
            Open(() => { id = Ticket(lines.Length > 0 ? lines : new[] { ("7", 10) }); more?.Invoke(); });
            Console("click m_InfoButton");
            WaitFor(() => Text("HistoryRow_1/ticketIdText") == id, 5);
            Console("click HistoryRow_1");
            return id;
        }

        [Fact]
        public void TicketDetailsShowTheSelectedTicketUntilClosed()
        {
            var id = OpenOnATicket(() => EndRoundWith("7", 1, 0));
            Console("click m_DetailsButton");
            WaitFor(() => Text("TicketDetailsPopup/Text") == id, 5);
            Assert.Equal("10", Text("m_PlayedAmount"));
            // 10 played on the winning card 7 gives 110.
            Assert.Equal("110", Text("m_WonAmount"));
            Assert.Equal("7", Text("m_Result"));
            Assert.Equal("fenrono", Text("m_GameId"));
            Console("click m_TicketDetailClose");
            Assert.False(Active("TicketDetailsPopup"));
        }

        [Fact]
        public void CancellingTheSelectedTicketRefundsIt()
        {
            OpenOnATicket();
            Console("click CancelTicketButton");
            WaitFor(() => Text("HistoryRow_1/statusText") == "Cancelled", 5);
            // Cancelling returns the 10, bringing the server back to 10000.
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
            Assert.Equal(10000, Coins());
        }

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgainWithCards3And4InPlace()
        {
            var id = OpenOnATicket(null, ("3", 10), ("4", 20));
            var since = DateTime.UtcNow;
            Console("click ReprintButton");
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Total Point: 30", ticket);
            // Cards 3 and 4 print their stakes of 10 and 20 side by side.
            Assert.Matches(@"\n\s*10\s+20\s*\n", ticket);
        }

        [Fact]
        public void ClaimFromTheHistoryPaysTheSelectedTicket()
        {
            OpenOnATicket(() => EndRoundWith("7", 1, 0));
            Console("click CalimTicketButton");
            WaitFor(() => Active("WinClaimPopup"), 5);
            // 10000 − 10 + 110 = 10100.
            WaitFor(() => Text("m_Coins") == "10100.00", 5);
            WaitFor(() => Text("HistoryRow_1/statusText") == "Claimed", 5);
        }

        [Fact]
        public void ClaimAllFromTheInfoPanelPaysEveryWinningTicket()
        {
            Open(() => { Ticket(("2", 10)); Ticket(("2", 20)); Ticket(("3", 10)); EndRoundWith("2", 1, 0); });
            Console("click m_InfoButton");
            Console("click AllClaimButton");
            // Tickets of 10 and 20 on card 2 win 330, giving 10000 − 40 + 330 = 10290.
            WaitFor(() => Text("m_Coins") == "10290.00", 5);
            WaitFor(() => Text("HistoryRow_2/statusText") == "Claimed" && Text("HistoryRow_3/statusText") == "Claimed", 5);
            // The newest ticket, on card 3, is in the first row and lost.
            Assert.Equal("Lost", Text("HistoryRow_1/statusText"));
        }

        [Fact]
        public void ClaimAllFromTheTablePaysEveryWinningTicket()
        {
            Open(() => { Ticket(("6", 10)); Ticket(("6", 5)); EndRoundWith("6", 1, 0); });
            Console("click AllClaimHomeButton");
            // 10 + 5 on card 6 wins 15 × 11 = 165, giving 10000 − 15 + 165 = 10150.
            WaitFor(() => Text("m_Coins") == "10150.00", 5);
            Assert.Equal("0", Text("m_TotalWinAmount"));
        }

        [Fact]
        public void ThePrintButtonSwitchesItsLabel_WithPrintingOffABetPrintsNoTicket()
        {
            string earlier = null;
            Open(() => earlier = Ticket(("4", 20)));
            Assert.Equal("Print ON", Text("m_PrintButtonText"));
            // 10 on card 3 with printing off: the ticket is made, nothing is printed, and its card
            // is on neither the next printed ticket nor a reprint of the earlier one.
            void Unprinted()
            {
                Console("click m_PrintButton");
                Assert.Equal("Print OFF", Text("m_PrintButtonText"));
                var count = Tickets().Count;
                Console("click Chip_10");
                Console("click Card_3");
                Console("click m_BetButton");
                WaitFor(() => Tickets().Count == count + 1, 5);
                // The wait gives a printout time to appear, so a missing barcode file means none
                // was made.
                Thread.Sleep(3000);
                Assert.False(System.IO.File.Exists(BarcodeFile((string)Tickets()[0]["ticketId"])));
                Console("click m_PrintButton");
            }
            Unprinted();
            var since = DateTime.UtcNow;
            // Chip_10 is still selected, so card 5 gets 10, and the printout lists only that 10
            // with no stake from card 3.
            Console("click Card_5");
            Console("click m_BetButton");
            WaitFor(() => Tickets().Count == 3, 5);
            Assert.Matches(@"\n\s*10\s*\n", Printed("Ticket ID: " + Tickets()[0]["ticketId"], since));
            Unprinted();
            Console("click m_InfoButton");
            // After four tickets the earlier one is the oldest row; its reprint shows only its own
            // 20.
            WaitFor(() => Text("HistoryRow_4/ticketIdText") == earlier, 5);
            Console("click HistoryRow_4");
            since = DateTime.UtcNow;
            Console("click ReprintButton");
            Assert.Matches(@"\n\s*20\s*\n", Printed("Ticket ID: " + earlier, since));
        }

        [Fact]
        public void CloseReturnsToTheMainMenu()
        {
            Open();
            Console("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void LoggingInOnAnotherDeviceSendsTheTableBackToTheLogin()
        {
            Open();
            // Waiting here first shows the table stays open before the login elsewhere happens.
            Thread.Sleep(2500);
            Assert.Equal("FenroNo", Console("scene"));
            LogInElsewhere();
            // A login from another device returns the table to the login scene within 6 s.
            WaitFor(() => Console("scene") == "Login", 6);
        }
    }
}
