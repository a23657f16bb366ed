/*
 * Holds the tests of the three card-wheel games, each written once and run by every subclass with
 * its own values. A subclass passes its scene, game id, ranks, payout, report heading and ticket
 * label, and implements the abstract checks that differ between the wheels. The tests send console
 * commands ("click", "type", "submit"), read texts, and compare them with the tickets in the
 * server's state and with printed PDFs. Replies to commands go unchecked here, so a failed command
 * shows up in a later read. Every test opens first, and the claim tests end the round before
 * claiming.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>What the three card-wheel games' tests add to DrawGame: opening after a set-up on
    /// the fresh server, the table's spots, printing through the game, the info panel's list, the
    /// tickets the server keeps, and a printed ticket's text and barcode; and the tests of what the
    /// three games do alike, each run by every game's class with that game's values.</summary>
    public abstract class CardGame : DrawGame
    {
        /// <summary>The ranks on the table ("JQK" or "JQKA"); what 10 on the drawn card wins; the
        /// printed report's heading; the label before a printed ticket's id.</summary>
        protected readonly string Ranks, ReportHeading, TicketLabel;
        /// <summary>
        /// The tests scale the payout: 2 × Win at booster 2, and n × Win when n winning JH stakes
        /// of 10 are paid.
        /// </summary>
        protected readonly int Win;

        protected CardGame(string scene, string gameId, string ranks, int win, string reportHeading, string ticketLabel) : base(scene, gameId)
        {
            Ranks = ranks; Win = win; ReportHeading = reportHeading; TicketLabel = ticketLabel;
        }

        /// <summary>The card that the round test draws with booster 2.</summary>
        protected abstract string DrawnCard { get; }

        /// <summary>Waits for the wheel to stop and checks that it shows the drawn card, its angles
        /// and booster 2.</summary>
        protected abstract void TheWheelStopsOnTheDrawnCardWithBooster2();

        /// <summary>
        /// Polled by WaitFor once the win has shown.
        /// </summary>
        protected abstract bool TheLastResultIsTheDrawnCard();

        /// <summary>Whether the details popup shows the jack of hearts.</summary>
        protected abstract bool TheDetailsShowTheJackOfHearts();

        [Fact]
        public void AChipPicksTheStakeAndEachClickStakesItOnTheCard()
        {
            Open();
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
            Console("click Chip50");
            Console("click Bet_JH");
            Console("click Bet_JH");
            Console("click Bet_QS");
            Assert.Equal("100", Stake("JH"));
            Assert.Equal("50", Stake("QS"));
            Assert.Equal("150", Text("m_TotalBetPlaced"));
            Assert.Equal("9850.00", Text("m_Coins"));
            // 50 twice on JH makes 100 and 50 on QS makes 50, so 150 is staked and 9850.00 is
            // left. The chip's scale is polled because it may grow over several frames.
            WaitFor(() => Player.Run(() => GameObject.Find("Chip50").transform.localScale.x) > 1.05f, 2);
        }

        [Fact]
        public void ASpotTakesNoMoreThan10000AndNoStakeGoesPastTheBalance()
        {
            OpenAfter(() => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Console("click Chip1000");
            // The eleventh chip is refused at the 10000 cap, leaving 15000 - 10000 = 5000.
            for (int i = 0; i < 11; i++) Console("click Bet_JH");
            Assert.Equal("10000", Stake("JH"));
            Assert.Equal("5000.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));
            for (int i = 0; i < 5; i++) Console("click Bet_QS");
            Assert.Equal("0.00", Text("m_Coins"));
            // With 0 coins, a sixth chip on QS is refused: QS stays at 5000 and the message shows.
            Console("click Bet_QS");
            Assert.Equal("5000", Stake("QS"));
            Assert.True(Active("m_NotEnoughCoins"));
        }

        [Fact]
        public void AGroupSpotStakesTheChipOnEveryCardOfItsRankOrSuit()
        {
            Open();
            Console("click Chip10");
            Console("click AllKingsBet");
            Assert.Equal(new[] { "10", "10", "10", "10" }, new[] { "KH", "KS", "KD", "KC" }.Select(Stake));
            Console("click AllHeartBet");
            // KH already holds 10 from AllKingsBet, so it reaches 20 and the other hearts hold 10.
            Assert.Equal(Ranks.Select(r => r == 'K' ? "20" : "10"), Ranks.Select(r => Stake(r + "H")));
            // The kings add 40 and the hearts add 10 per rank: "JQK" gives 70 and "JQKA" gives 80.
            int staked = 40 + 10 * Ranks.Length;
            // With aces the total grows by 40, and AH shows 20 because AllHeartBet already staked
            // it; "JQKA" then gives 120 and 9880.00.
            if (Ranks.Contains('A'))
            {
                Console("click AllAceBet");
                Assert.Equal(new[] { "20", "10", "10", "10" }, new[] { "AH", "AS", "AD", "AC" }.Select(Stake));
                staked += 40;
            }
            Assert.Equal(staked.ToString(), Text("m_TotalBetPlaced"));
            Assert.Equal((10000 - staked).ToString("F2"), Text("m_Coins"));
        }

        [Fact]
        public void ARightClickClearsOneSpotAndClearReturnsEveryStake()
        {
            Open();
            Console("click Chip10");
            Console("click Bet_JH");
            Console("click Bet_QS");
            Console("click AllClubsBet");
            Console("click Bet_JH right");
            WaitFor(() => Stake("JH") == "", 1);
            // QS and every club.
            int staked = 10 + 10 * Ranks.Length;
            // QS makes 10 and the clubs make 10 per rank, so "JQK" gives 40 and 9960.00.
            Assert.Equal((10000 - staked).ToString("F2"), Text("m_Coins"));
            Assert.Equal(staked.ToString(), Text("m_TotalBetPlaced"));
            Console("click m_ClearButton");
            WaitFor(() => Stake("QS") == "", 1);
            Assert.Equal("", Stake("KC"));
            Assert.Equal("10000.00", Text("m_Coins"));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void DoubleDoublesEveryStakeAndIsRefusedWithoutTheCoins()
        {
            Open();
            Console("click Chip100");
            Console("click Bet_JH");
            Console("click Bet_QS");
            Console("click m_DoubleButton");
            Assert.Equal("200", Stake("JH"));
            Assert.Equal("200", Stake("QS"));
            Assert.Equal("9600.00", Text("m_Coins"));
            Console("click Chip1000");
            // KD takes 5000, leaving 4600 coins against a board total of 5400.
            for (int i = 0; i < 5; i++) Console("click Bet_KD");
            // Doubling needs another 5400, which is more than the 4600 left, so nothing changes
            // and the message shows.
            Console("click m_DoubleButton");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("5000", Stake("KD"));
            Assert.Equal("5400", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void RebetPutsTheLastPrintedStakesBack()
        {
            Open();
            // The ticket carries JH 10 and KC 20, 30 in all; rebet spends another 30, leaving
            // 9940.
            Print("10", "Bet_JH", "Bet_KC", "Bet_KC");
            Console("click m_RebetButton");
            Assert.Equal("10", Stake("JH"));
            Assert.Equal("20", Stake("KC"));
            Assert.Equal("9940.00", Text("m_Coins"));
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void RebetPutsNothingBackWhereASpotWouldPass10000()
        {
            OpenAfter(() => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Print("10", "Bet_JH");
            Console("click Chip1000");
            for (int i = 0; i < 10; i++) Console("click Bet_JH");
            Console("click m_RebetButton");
            Assert.Equal("10000", Stake("JH"));
            Assert.Equal("4990.00", Text("m_Coins"));
        }

        [Fact]
        public void TheRoundRunsFromTheServersTimerToTheWheelsResultAndItsWin()
        {
            // Opening with 18 leaves the timer between 14 and 18 once the table is ready.
            Open(18, DrawnCard, 2);
            Assert.InRange(int.Parse(Text("m_TimerText")), 14, 18);
            Print("10", "Bet_" + DrawnCard);
            Console("click Bet_QS");
            // At 11 s the stakes not sent are cleared and the table locks.
            WaitFor(() => int.Parse(Text("m_TimerText")) <= 10, 10);
            Assert.Equal("", Stake("QS"));
            Assert.False(Interactable("m_BetButton"));
            Assert.False(Interactable("Bet_" + DrawnCard));
            Assert.False(Interactable("CancelTicketButton"));

            TheWheelStopsOnTheDrawnCardWithBooster2();
            // The win doubled by the booster.
            WaitFor(() => Text("m_TotalWinAmount") == (2 * Win).ToString(), 5);
            Assert.True(Interactable("m_BetButton"));
            WaitFor(TheLastResultIsTheDrawnCard, 5);
            // A timer above 80 means the next round has begun.
            WaitFor(() => int.Parse(Text("m_TimerText")) > 80, 5);
        }

        [Fact]
        public void ClaimingATicketByItsIdPaysAWinAndShowsWhyAnotherPaysNothing()
        {
            Open();
            var won = Print("10", "Bet_JH");
            var lost = Print("10", "Bet_QS");
            // JH wins at booster 1, and the round ends at once.
            EndRoundWith("JH", 1, 0);
            Console("type claimInputField " + won);
            Console("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won " + Win + " points", Text("winClaimMessageText"));
            Assert.Equal("", Player.Run(() => PlayerConsole.Find("claimInputField").GetComponent<TMP_InputField>().text));
            WaitFor(() => Text("m_Coins") == (10000 - 20 + Win).ToString("F2"), 5);
            WaitFor(() => !Active("winClaimPopup"), 5);

            Console("type claimInputField " + lost);
            Console("click claimButton");
            WaitFor(() => Active("noWinPopup"), 5);
            Assert.Equal("Better luck next time! This ticket did not win", Text("noWinMessageText"));
            // A second click of claimButton gets the invalid-id message instead of the no-win one.
            Console("click claimButton");
            Assert.Equal("Please enter a valid ticket ID and make sure you're logged in.", Text("noWinMessageText"));
        }

        [Fact]
        public void WithoutAPrinterTheBetStaysUntilTheDrawAndTheWinIsTaken()
        {
            OpenAfter(() =>
            {
                // The flag is set while still on the menu, so the game opens as a mobile one,
                // without the claim field.
                Player.Run(() => DeviceCheck.Instance.isMobile = true);
                // The round ends in 16 s with JH, which leaves time to bet before the close.
                EndRoundWith("JH", 1, 16);
            });
            Assert.Equal("Bet", Text("m_BetButton/Text (TMP)"));
            Assert.False(Active("claimInputField"));
            Console("click Chip10");
            Console("click Bet_JH");
            Console("click m_BetButton");
            // The bet reaches the server but stays on the table, and the table locks.
            WaitFor(() => StoredTickets().Length == 1, 5);
            Assert.Equal("10", Stake("JH"));
            Assert.False(Interactable("Bet_QS"));

            WaitFor(() => Active("m_TakeWinPopUp"), 25);
            Assert.Equal(Win.ToString(), Text("m_TotalWinAmount_Popup"));
            WaitFor(() => Text("m_WinNumber") == "JH", 5);
            Assert.True(Interactable("m_TakeButton"));
            Assert.False(Interactable("m_BetButton"));
            Console("click m_TakeButton");
            Assert.False(Active("m_TakeWinPopUp"));
            Assert.True(Interactable("m_BetButton"));
            WaitFor(() => Text("m_TotalWinAmount") == "0", 5);
            // Taking the win pays it: 10000 - 10 + Win.
            WaitFor(() => Text("m_Coins") == (10000 - 10 + Win).ToString("F2"), 5);
            Assert.True((bool)StoredTickets()[0]["claimed"]);
        }

        [Fact]
        public void WithoutAPrinterTheRoundsSentBetComesBackOnReopening()
        {
            OpenAfter(() => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Print("10", "Bet_JH", "Bet_JH");
            // The 20 on JH was sent but never drawn, so it is read back onto the table after
            // reopening.
            Reopen();
            WaitFor(() => Stake("JH") == "20", 5);
            Assert.False(Interactable("Bet_QS"));
        }

        [Fact]
        public void WithoutAPrinterClaimAllTakesThePendingWinAsTheTakeButtonDoes()
        {
            OpenAfter(() => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Print("10", "Bet_JH");
            EndRoundWith("JH", 1, 0);
            // This round's bet, sent from another terminal, comes back on the table at its stake.
            Ticket(("QS", 20));
            Reopen();
            WaitFor(() => Active("m_TakeWinPopUp") && Stake("QS") == "20", 5);
            Console("click ClaimAllButton");
            // 30 was spent in all: the JH 10 bet and the QS ticket's 20.
            WaitFor(() => Text("m_Coins") == (10000 - 30 + Win).ToString("F2"), 5);
            Assert.False(Active("m_TakeWinPopUp"));
            Assert.False(Interactable("m_TakeButton"));
            Assert.True(Interactable("m_BetButton"));
            // As Take does, the claim takes the paid bet off the table: Clear gives nothing back.
            WaitFor(() => Stake("QS") == "", 1);
            Console("click m_ClearButton");
            Assert.Equal((10000 - 30 + Win).ToString("F2"), Text("m_Coins"));
        }

        [Fact]
        public void TheInfoPanelListsTheDaysTicketsAndNoneForAnEarlierRange()
        {
            Open();
            var first = Print("10", "Bet_JH");
            var second = Print("50", "Bet_QS");
            OpenInfoPanel(second);
            // Row0 is the newest ticket, so the second one.
            Assert.Equal(second, Text("Row0/ticketIdText"));
            Assert.Equal("50", Text("Row0/playedText"));
            Assert.Equal("Upcoming", Text("Row0/statusText"));
            Assert.Equal(first, Text("Row1/ticketIdText"));
            Assert.False(Active("Row2"));

            Console("type m_FromHistoryDatePicker 2020-01-01");
            Console("type m_ToHistoryDatePicker 2020-01-31");
            Console("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("Row0"), 5);
            Console("click HistoryRefresh");
            WaitFor(() => Active("Row1"), 5);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("m_FromHistoryDatePicker/Text (TMP)"));
            Console("click m_InfoCloseButton");
            Assert.False(Active("InfoPanel"));
        }

        [Fact]
        public void TheReportShowsTheRangesTotalsAndPrintsThem()
        {
            Open();
            var id = Print("10", "Bet_JH", "Bet_KD");
            OpenInfoPanel(id);
            Console("click m_ResultDetails");
            // 10 on JH and 10 on KD make 20.
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "20", 5);
            Assert.Equal("demo", Text("ReportItem(Clone)/nameText"));
            Console("type m_FromReportDatePicker 2020-01-01");
            Console("type m_ToReportDatePicker 2020-01-31");
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "0", 5);
            Console("click ReportRefresh");
            WaitFor(() => Text("ReportItem(Clone)/playPointsText") == "20", 5);

            var since = DateTime.UtcNow;
            Console("click PrintReportButton");
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            // The PDF whose text holds "Retailer Name" is matched, with its white space collapsed
            // so that spaced columns compare as single spaces.
            var text = Pdf("Retailer Name", since);
            Assert.Contains(ReportHeading + " Retailer Name : demo", text);
            Assert.Contains("From Date : " + today, text);
            Assert.Contains("To Date : " + today, text);
            Assert.Contains("Sale Point : 20", text);
            Assert.Contains("NTP Point : 20", text);
        }

        [Fact]
        public void DetailsShowTheSelectedTicketsPointsAndResultForTwoSeconds()
        {
            Open();
            var id = Print("10", "Bet_JH");
            EndRoundWith("JH", 1, 0);
            OpenInfoPanel(id);
            Console("click Row0/selectButton");
            Console("click m_DetailsButton");
            WaitFor(() => Text("m_ticketIdText") == id, 5);
            Assert.Equal("10", Text("m_PlayedAmount"));
            Assert.Equal(Win.ToString(), Text("m_WonAmount"));
            // The picture check runs inside the player.
            Assert.True(Player.Run(TheDetailsShowTheJackOfHearts));
            WaitFor(() => !Active("m_PopUp"), 4);
        }

        [Fact]
        public void CancelRefundsAnUpcomingTicketAndIsRefusedAfterTheDraw()
        {
            Open();
            var upcoming = Print("50", "Bet_JH");
            OpenInfoPanel(upcoming);
            Console("click Row0/selectButton");
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            WaitFor(() => Text("Row0/statusText") == "Cancelled", 5);
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
            WaitFor(() => !Active("cancelTicketMessageBox"), 4);

            Console("click m_InfoCloseButton");
            var drawn = Print("10", "Bet_QS");
            EndRoundWith("JH", 1, 0);
            OpenInfoPanel(drawn);
            Console("click Row0/selectButton");
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cannot be cancelled after the draw", 5);
            // Only the drawn 10 ticket remains charged: 10000 - 10.
            Assert.Equal("{\"balance\":9990}", Balance());
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicketFromThePanelAndFromTheTable()
        {
            Open();
            var a = Print("10", "Bet_JH");
            // Both a and b have 10 on JH, so each wins Win; b cost 20.
            var b = Print("10", "Bet_JH", "Bet_QS");
            EndRoundWith("JH", 1, 0);
            OpenInfoPanel(b);
            Console("click AllClaimButton");
            // 30 was spent and two tickets won, so the balance is 10000 - 30 + 2 × Win.
            WaitFor(() => Text("m_Coins") == (10000 - 30 + 2 * Win).ToString("F2"), 5);
            Assert.True((bool)Stored(a)["claimed"] && (bool)Stored(b)["claimed"]);
            WaitFor(() => Text("Row0/statusText") == "Claimed", 5);
            Console("click m_InfoCloseButton");

            Print("10", "Bet_KD");
            EndRoundWith("KD", 1, 0);
            Console("click ClaimAllButton");
            // The KD ticket cost 10 more and won once more.
            WaitFor(() => Text("m_Coins") == (10000 - 40 + 3 * Win).ToString("F2"), 5);
            Assert.Equal("0", Text("m_TotalWinAmount"));
        }

        [Fact]
        public void ALoginOnAnotherDeviceShowsThePopupAndGoesBackToTheLoginScreen()
        {
            Open();
            StopTheMenusSocket();
            LogInElsewhere();
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login", 5);
        }

        /// <summary>Logs in as demo, runs the set-up (the server is fresh), then opens the game from
        /// the main menu.</summary>
        protected void OpenAfter(Action setUp) => Open(onMenu: setUp);

        /// <summary>The stake shown on a card's spot ("" for none).</summary>
        protected static string Stake(string card) => Text("Table/Bet_" + card + "/Chips/Chip(Clone)/chipsValueText");

        /// <summary>Picks the chip, clicks each spot and prints; answers the new ticket's id.</summary>
        protected string Print(string chip, params string[] spots)
        {
            // Counted first, so the wait below sees the new ticket.
            int before = StoredTickets().Length;
            Console("click Chip" + chip);
            foreach (var spot in spots) Console("click " + spot);
            Console("click m_BetButton");
            WaitFor(() => StoredTickets().Length > before, 5);
            // StoredTickets keeps the server's order, oldest first, so Last is the ticket just
            // bought.
            return (string)StoredTickets().Last()["ticketid"];
        }

        /// <summary>Prints 10 on JH twice, on every queen and on the given card, and checks what the
        /// server got and that printing cleared the table without a refund (the stakes are on the
        /// ticket); answers the ticket's id.</summary>
        protected string PrintAndCheckTheSentStakes(string card)
        {
            // JH twice makes 20, the four queens 10 each and card 10, so 70 in all; the expected
            // list below holds only when card is neither JH nor a queen.
            var id = Print("10", "Bet_JH", "Bet_JH", "AllQueensBet", "Bet_" + card);
            var ticket = Stored(id);
            Assert.Equal(70, (int)ticket["playpoints"]);
            // Each draw of the ticket is read as drawno:drawtotal, in the server's order.
            Assert.Equal(new[] { "JH:20", "QH:10", "QS:10", "QD:10", "QC:10", card + ":10" }, ticket["draws"].Select(d => (string)d["drawno"] + ":" + (int)d["drawtotal"]));
            // 10000 - 70.
            Assert.Equal("{\"balance\":9930}", Balance());
            Assert.Equal("", Stake("JH"));
            Assert.Equal("9930.00", Text("m_Coins"));
            Assert.True(Interactable("m_RebetButton"));
            return id;
        }

        /// <summary>The print test of the two games whose ticket names the game and lists each card's
        /// stake: prints the stakes of PrintAndCheckTheSentStakes and reads the ticket back.</summary>
        protected void PrintsTheTicketWithItsBarcode(string gameName, string card)
        {
            Open();
            var since = DateTime.UtcNow;
            var id = PrintAndCheckTheSentStakes(card);
            var text = Pdf("Ticket ID: " + id, since);
            Assert.Contains("Game Name: " + gameName, text);
            Assert.Contains("Terminal: demo", text);
            Assert.Contains("Game ID: " + GameId, text);
            Assert.Contains("Total Point: 70", text);
            Assert.Matches(@"Draw Time: \d\d:\d\d:\d\d [AP]M", text);
            // JH's 20 comes first, then the five stakes of 10, as Amounts reads them from the card
            // table.
            Assert.Equal(new[] { "20", "10", "10", "10", "10", "10" }, Amounts(text));
            foreach (var printed in new[] { "JH", "QH", "QS", "QD", "QC", card }) Assert.Contains(printed, text);
            // The text must list the image entry with 512 and 128.
            Assert.Contains("image 512 128", text);
            // The barcode file saved for the ticket must decode back to its id.
            Assert.Equal(id, Barcode(id));
        }

        /// <summary>Selects a printed ticket in the info panel, reprints it and answers the reprint's
        /// text.</summary>
        protected string Reprint(string id)
        {
            // This waits for the original print, accepting a PDF up to 5 s old, so it cannot later
            // pass as the reprint.
            Printed(TicketLabel + id, DateTime.UtcNow.AddSeconds(-5));
            OpenInfoPanel(id);
            Console("click Row0/selectButton");
            // since is set 1 s ahead and the sleep lets that second pass, so only a PDF written
            // after the click matches.
            var since = DateTime.UtcNow.AddSeconds(1);
            Thread.Sleep(1000);
            Console("click ReprintButton");
            return Pdf(TicketLabel + id, since);
        }

        /// <summary>Opens the info panel and waits for its list to show the newest ticket.</summary>
        protected static void OpenInfoPanel(string newest)
        {
            Console("click m_InfoButton");
            // Row0 must also name the newest ticket, so an older list still on screen is not
            // accepted.
            WaitFor(() => Active("Row0") && Text("Row0/ticketIdText") == newest, 5);
        }

        /// <summary>The game's tickets as the server keeps them, oldest first.</summary>
        protected JToken[] StoredTickets() =>
            JObject.Parse(Get("/standin/state"))["tickets"].Where(t => (string)t["gameId"] == GameId).ToArray();

        /// <summary>
        /// Searches all games' tickets, and First throws when no ticket has the id.
        /// </summary>
        protected static JObject Stored(string ticketId) =>
            (JObject)JObject.Parse(Get("/standin/state"))["tickets"].First(t => (string)t["ticketid"] == ticketId);

        /// <summary>A printed PDF's text (and its image list), each run of white space as one space.</summary>
        protected static string Pdf(string needle, DateTime since) => Regex.Replace(Printed(needle, since), @"\s+", " ");

        /// <summary>The amounts in a printed ticket's card table, in the order printed (the cards'
        /// names, printed where their icons would stand, left out).</summary>
        protected static string[] Amounts(string ticket) =>
            ticket.Split(new[] { "Card Amt Card Amt" }, StringSplitOptions.None)[1].Split('-')[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(t => t.All(char.IsDigit)).ToArray();

        /// <summary>What the barcode saved for a ticket reads.</summary>
        protected static string Barcode(string ticketId)
        {
            // The bitmap is disposed after decoding, and the ?. gives null when ZXing finds no
            // barcode.
            using (var bitmap = new Bitmap(BarcodeFile(ticketId)))
                return new ZXing.BarcodeReader().Decode(bitmap)?.Text;
        }
    }
}
