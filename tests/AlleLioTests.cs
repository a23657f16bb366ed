/*
 * Drives the AlleLio scene end to end through the console harness. Each test opens the game and
 * clicks cells, chips, tabs and buttons by object name, then reads texts, active flags, stakes and
 * the server's ticket history. Together the tests check the board's limits, Double, undo and
 * clear, printed tickets, a drawn round with its claims, the history and report panels, and the
 * ways out of the scene. Click sends one console click per name and fails the test at the first
 * click that does not answer with an empty string. A static switch, read on every load of the
 * AlleLio scene, decides whether the scene acts as a printing terminal, and Dispose sets it back
 * after each test.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;
using A = AlleLio;

namespace Tests
{
    public class AlleLioTests : DrawGame, IDisposable
    {
        /// <summary>
        /// The scene name and the game id; the id is what Tickets queries and what a printed ticket
        /// shows as "Game ID: allelio".
        /// </summary>
        public AlleLioTests() : base("AlleLio", "allelio") { }

        /// <summary>Whether the scene is the one of a terminal with a printer (its ApiHandler's
        /// inspector value); the tests of the jobs that only run without one switch it off.</summary>
        static bool s_Printer = true;

        /// <summary>
        /// Hooked once for the class. Every time the AlleLio scene loads, its ApiHandler takes the
        /// current s_Printer, so a test must set the switch before it opens the game.
        /// </summary>
        static AlleLioTests()
        {
            Player.SceneLoaded += scene => { if (scene == "AlleLio") A.ApiHandler.Instance.isPrinterEnabled = s_Printer; };
        }

        /// <summary>
        /// xUnit disposes each test's instance when the test ends, so a test that switched the
        /// printer off cannot leave the next test without one.
        /// </summary>
        public void Dispose() => s_Printer = true;

        /// <summary>
        /// Waits up to 5 s for the scene, then up to 5 s more until both the timer and coin texts
        /// are non-empty, before a test reads the board.
        /// </summary>
        static void EnterFromMenu()
        {
            Console("click AlleLio");
            WaitFor(() => Console("scene") == "AlleLio", 5);
            WaitFor(() => Text("m_TimerText") != "" && Text("m_Coins") != "", 5);
        }

        /// <summary>
        /// Reads the betAmount of the named cell's BetAmount inside Player.Run; a cell with nothing
        /// on it gives 0.
        /// </summary>
        static float Stake(string cell) => Player.Run(() => PlayerConsole.Find(cell).GetComponent<A.BetAmount>().betAmount);
        /// <summary>
        /// The data array of the server's game history for DemoId and this game, at most 100
        /// entries; tests wait on its count to know a bet was sent.
        /// </summary>
        JArray Tickets() => (JArray)JObject.Parse(Get($"/api/app/gamehistory?id={DemoId}&gameId={GameId}&limit=100"))["data"];

        static void Click(params string[] names)
        {
            // A click that answers with anything but an empty string fails the test at that name,
            // before the later clicks run.
            foreach (var name in names) Assert.Equal("", Console("click " + name));
        }

        [Fact]
        public void AChipSetsWhatEachClickStakesAndLightsItsGlow()
        {
            // Chip_50 lights Glow_5 and not Glow_1. Two clicks on Bet_128 then stake 50 each: 100
            // on the cell, on its Stake label and in the total, leaving 10000 - 100 = 9900.00
            // coins.
            Open();
            Click("Chip_50");
            Assert.False(Active("Glow_1"));
            Assert.True(Active("Glow_5"));
            Click("Tab_1", "Bet_128", "Bet_128");
            Assert.Equal(100, Stake("Bet_128"));
            Assert.Equal("100", Text("TriplesTable/Page_1/Bet_128/Stake"));
            Assert.Equal("100", Text("m_TotalBetPlaced"));
            Assert.Equal("9900.00", Text("m_Coins"));
        }

        [Fact]
        public void ACellTakesAtMost5000AndNoChipBeyondTheCoins()
        {
            Open();
            Click("Tab_1", "Chip_1000");
            // With the 1000 chip, five clicks reach the 5000 cap, and the sixth is refused with
            // the limit message.
            for (int i = 0; i < 6; i++) Click("Bet_128");
            Assert.Equal(5000, Stake("Bet_128"));
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            // Five more clicks stake the other 5000 on Bet_129 and leave 0 coins, so the next
            // click on Bet_120 stakes nothing.
            for (int i = 0; i < 5; i++) Click("Bet_129");
            Assert.Equal("0.00", Text("m_Coins"));
            Click("Bet_120");
            Assert.Equal(0, Stake("Bet_120"));
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
        }

        [Fact]
        public void DoubleStakesEachCellAgainWhileTheCoinsCoverTheTotal()
        {
            Open();
            // 1000 twice gives 2000 on Bet_128, and Double adds another 2000: 4000 on the cell,
            // 6000 coins left, and the prompt of a board waiting for bets.
            Click("Tab_1", "Chip_1000", "Bet_128", "Bet_128", "m_DoubleButton");
            Assert.Equal(4000, Stake("Bet_128"));
            Assert.Equal("4000", Text("m_TotalBetPlaced"));
            Assert.Equal("Please Bet to Start Game . Minimum Bet=1", Text("m_BottomMessageBox"));
            // 2000 on Bet_129 makes the total 6000. Doubling would need 6000 more against the 4000
            // coins left, so it is refused and every stake stays as it was.
            Click("Bet_129", "Bet_129", "m_DoubleButton");
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
            Assert.Equal(4000, Stake("Bet_128"));
            Assert.Equal("4000.00", Text("m_Coins"));
        }

        [Fact]
        public void DoubleStakesNothingWhereACellWouldPass5000()
        {
            Open();
            // 3000 doubled would be 6000, past the 5000 cap of one cell, so the whole double is
            // refused and the coins stay at 10000 - 3000 = 7000.
            Click("Tab_1", "Chip_1000", "Bet_128", "Bet_128", "Bet_128", "m_DoubleButton");
            Assert.Equal(3000, Stake("Bet_128"));
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            Assert.Equal("7000.00", Text("m_Coins"));
        }

        [Fact]
        public void ARightClickClearsOneCellAndGivesItsCoinsBack()
        {
            Open();
            // "Bet_128 right" is a right click; it clears the cell's 20 at once and leaves
            // Bet_129's 10 as the only stake.
            Click("Tab_1", "Chip_10", "Bet_128", "Bet_128", "Bet_129", "Bet_128 right");
            Assert.Equal(0, Stake("Bet_128"));
            Assert.Equal(10, Stake("Bet_129"));
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void UndoTakesTheLastCellOffWholeAndOnlyOnce()
        {
            Open();
            // Bet_129 gets two clicks, 20 in all. The undo takes both off together, not only the
            // last click, and a second undo leaves Bet_128's 10 where it is.
            Click("Tab_1", "Chip_10", "Bet_128", "Bet_129", "Bet_129");
            Assert.False(Active("CancelSpecificBet1"));
            // Its panel of the zoomed view brings the undo button out.
            Click("LeftPanelZoom", "CancelSpecificBet1");
            Assert.Equal(0, Stake("Bet_129"));
            Assert.Equal(10, Stake("Bet_128"));
            Assert.Equal("9990.00", Text("m_Coins"));
            Click("CancelSpecificBet1");
            Assert.Equal(10, Stake("Bet_128"));
        }

        [Fact]
        public void ClearTakesEveryStakeOffAndGivesTheCoinsBack()
        {
            Open();
            // After RightPanelZoom, m_ClearButton1 is hidden, so the clear goes through
            // m_ClearButton2; both stakes of 20 come back, 10000.00.
            Click("Tab_1", "Chip_20", "Bet_128", "Bet_1", "RightPanelZoom");
            Assert.False(Active("m_ClearButton1"));
            Click("m_ClearButton2");
            Assert.Equal(0, Stake("Bet_128") + Stake("Bet_1"));
            Assert.Equal("10000.00", Text("m_Coins"));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void ATabShowsThePanelsOfOneFirstDigitAndItsRangeArrowsStakeATen()
        {
            Open();
            // Page_0 is the page shown at start.
            Assert.True(Active("Page_0"));
            Assert.False(Active("Page_3"));
            Click("Tab_3");
            Assert.True(Active("Page_3") && Active("TabGlow_3"));
            Assert.False(Active("Page_0") || Active("TabGlow_0"));
            // With the 5 chip, Range_4 stakes each of its seven cells once: 7 × 5 = 35.
            Click("Chip_5", "Range_4");
            var staked = Player.Run(() => PlayerConsole.Find("Range_4").GetComponent<A.ArrowBets>().betButtons.Select(b => b.name).ToArray());
            // The names are sorted before the comparison, so the order in which the arrow holds
            // its cells does not matter.
            Assert.Equal(new[] { "Bet_340", "Bet_344", "Bet_345", "Bet_346", "Bet_347", "Bet_348", "Bet_349" }, staked.OrderBy(n => n));
            Assert.Equal("35", Text("m_TotalBetPlaced"));
            // Its arrow lights while every panel of its ten holds a stake.
            Assert.True(Active("Range_4/Lit"));
            Click("Bet_345 right");
            Assert.False(Active("Range_4/Lit"));
        }

        [Fact]
        public void ADigitArrowStakesEveryPanelOfItsDigitSum()
        {
            Open();
            // No chip is clicked here; 22 cells and a total of 22 mean 1 on each.
            Click("Digit_1");
            var staked = Player.Run(() => PlayerConsole.Find("Digit_1").GetComponent<A.ArrowBets>().betButtons.Select(b => b.name).ToList());
            Assert.Equal(22, staked.Count);
            // Substring(4) drops "Bet_", and the digits are summed mod 10: Bet_128 gives 1 + 2 + 8
            // = 11, so 1, which puts it under Digit_1.
            Assert.All(staked, name => Assert.Equal(1, name.Substring(4).Sum(c => c - '0') % 10));
            Assert.Equal("22", Text("m_TotalBetPlaced"));
            Assert.True(Active("Digit_1/Lit"));
            Assert.False(Active("Digit_2/Lit"));
        }

        [Fact]
        public void PrintSendsTheBetAndPrintsItsTicketWithABarcode()
        {
            Open();
            // Taken before the clicks so that only printouts made after it can match.
            var since = DateTime.UtcNow;
            // 20 on Bet_128 and 10 on Bet_1 make 30, so the server's balance falls to 9970 and the
            // ticket lists cell 1 with 10 and cell 128 with 20.
            Click("Tab_1", "Chip_10", "Bet_128", "Bet_128", "Bet_1", "m_BetButton");
            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));
            WaitFor(() => Tickets().Count == 1, 5);
            Assert.Equal(9970, Coins());
            // A printing terminal clears the board for the next ticket.
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            var id = (string)Tickets()[0]["ticketId"];
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: AlleLio", ticket);
            Assert.Contains("Game ID: allelio", ticket);
            Assert.Contains("Total Point: 30", ticket);
            Assert.Contains("1   10    128 20", ticket);
            Assert.Contains("image", ticket);
        }

        [Fact]
        public void ARoundDrawsTheServersResultAndItsWinningTicketsAreClaimedByIdByRowAndAll()
        {
            // The drawn number is 128, as the asserts on the wheel and the history below show.
            Open(24, "128");
            // Four tickets of 10 each, two on 128, one on 1 and one on 129: 40 in all.
            Click("Tab_1", "Chip_10", "Bet_128", "m_BetButton", "Bet_128", "m_BetButton", "Bet_1", "m_BetButton", "Bet_129", "m_BetButton");
            WaitFor(() => Tickets().Count == 4, 5);
            // Reversed so that ids[0] is the first ticket sent. The history row numbers below
            // follow newest first: HistoryRow_2 is ids[1] of the four.
            var ids = Tickets().Select(t => (string)t["ticketId"]).Reverse().ToArray();
            // A stake not sent before the cut-off is taken off, and the board locks.
            Click("Bet_130");
            WaitFor(() => !Interactable("Bet_128"), 20);
            Assert.Equal(0, Stake("Bet_130"));
            Assert.Equal("Bet Time Over.", Text("m_BottomMessageBox"));
            WaitFor(() => !Interactable("m_CloseButton"), 10);
            // The wheel stops on the server's panel and its digit sum.
            WaitFor(() => Text("m_ResultNumber") == "128", 10);
            // The three wheel texts give the digits of 128 from the last one: 8, 2, 1.
            Assert.Equal(new[] { "8", "2", "1" }, new[] { "m_ResultOnWheelNumber1", "m_ResultOnWheelNumber2", "m_ResultOnWheelNumber3" }.Select(Text));
            // Bet_1 lights with Bet_128, and 1 + 2 + 8 = 11 ends in 1, the digit sum the Digit_1
            // test uses.
            Assert.True(Player.Run(() => PlayerConsole.Find("Bet_128").GetComponent<Image>().enabled && PlayerConsole.Find("Bet_1").GetComponent<Image>().enabled));
            // The two 128 tickets win 1980 each and the Bet_1 ticket wins 90: 1980 + 1980 + 90 =
            // 4050.
            WaitFor(() => Text("UIManager/m_TotalWinAmount") == "4050", 5);
            Assert.Equal("Congratulations!!! You Win.", Text("m_BottomMessageBox"));
            WaitFor(() => Text("tripleDigitParent/HistoryBase(Clone)/m_HistoryResult") == "128", 5);
            Assert.True(Interactable("Bet_128"));

            // By its id in the claim field: paid once.
            Console("type claimInputField " + ids[0]);
            Console("submit claimInputField");
            WaitFor(() => Text("WinClaimMessage").Contains("1980"), 5);
            // 10000 less the 40 staked, plus the one 1980 paid.
            WaitFor(() => Coins() == 10000 - 40 + 1980, 5);
            Console("type claimInputField " + ids[0]);
            Console("submit claimInputField");
            WaitFor(() => Text("NoWinMessage") == "Ticket already claimed", 5);
            // By its row in the history.
            Click("m_InfoButton");
            WaitFor(() => Text("HistoryRow_2/ticketIdText") == ids[1], 5);
            Click("HistoryRow_2", "CalimTicketButton");
            WaitFor(() => Coins() == 10000 - 40 + 1980 * 2, 5);
            // All the rest.
            Click("AllClaimButton");
            // Only the Bet_1 ticket's 90 is left to pay; the losing 129 ticket adds nothing.
            WaitFor(() => Coins() == 10000 - 40 + 1980 * 2 + 90, 5);
            // Row 1 is ids[2], the Bet_1 ticket paid by claiming all; row 0 is the losing 129
            // ticket.
            WaitFor(() => Text("HistoryRow_1/statusText") == "Claimed", 5);
            Assert.Equal("Lost", Text("HistoryRow_0/statusText"));
        }

        [Fact]
        public void WithoutAPrinterTheBetsComeBackOnReturnAndAWinIsTakenThenRebet()
        {
            // Set before Open so the scene-load hook hands it to the ApiHandler.
            s_Printer = false;
            Open(26, "128");
            Assert.Equal("Bet", Text("m_BetButton/Text (TMP)"));
            Click("Tab_1", "Chip_10", "Bet_128", "Bet_1");
            // Return sends the board as the Bet button would.
            Assert.Equal("", Console("key Return"));
            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));
            WaitFor(() => Coins() == 9980, 5);
            Assert.False(Interactable("Bet_128"));
            // Back from the menu, the round's bets are on the board again, locked.
            Click("m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            EnterFromMenu();
            WaitFor(() => Stake("Bet_128") == 10 && Stake("Bet_1") == 10, 5);
            Assert.False(Interactable("Bet_128"));
            // The win waits in the take popup until taken.
            WaitFor(() => Active("TakeWinPopUp"), 30);
            // 1980 for the 10 on Bet_128 and 90 for the 10 on Bet_1 give 2070.
            Assert.Equal("2070", Text("TotalWinAmount_Popup"));
            Click("m_TakeButton");
            WaitFor(() => Coins() == 9980 + 2070, 5);
            // 9980 + 2070 = 12050, and the rebet button comes out once the win is taken.
            WaitFor(() => Text("m_Coins") == "12050.00" && Active("m_RebetButton"), 5);
            Assert.False(Active("TakeWinPopUp"));
            // Rebet puts 10 and 10 back on the same cells, so 12050 - 20 = 12030.
            Click("m_RebetButton");
            Assert.Equal(10, Stake("Bet_128"));
            Assert.Equal(10, Stake("Bet_1"));
            Assert.Equal("12030.00", Text("m_Coins"));
        }

        [Fact]
        public void ClaimingATicketThatHasNotWonShowsTheServersMessageForTwoSeconds()
        {
            Open();
            Click("Tab_1", "Bet_128", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Console("type claimInputField " + (string)Tickets()[0]["ticketId"]);
            Console("submit claimInputField");
            WaitFor(() => Text("NoWinMessage") == "Result not declared yet for this ticket", 5);
            // A ticket id the server does not accept.
            Console("type claimInputField 0000000000");
            Click("claimButton");
            WaitFor(() => Text("NoWinMessage") == "Invalid ticket id", 5);
            // The popup closes by itself within the 4 s wait.
            WaitFor(() => !Active("NoWinPopup"), 4);
            // The assert reads the message right after the click, with no wait, so it must be set
            // on the click itself.
            Click("claimButton");
            Assert.Equal("Please enter a valid ticket ID and make sure you're logged in.", Text("NoWinMessage"));
        }

        [Fact]
        public void TheHistoryListsTheTicketsOfTheChosenDates()
        {
            Open();
            Click("Tab_1", "Chip_10", "Bet_128", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Click("m_InfoButton");
            WaitFor(() => Text("HistoryRow_0/ticketIdText") != "", 5);
            Assert.Equal((string)Tickets()[0]["ticketId"], Text("HistoryRow_0/ticketIdText"));
            Assert.Equal("AlleLio", Text("HistoryRow_0/gameIdText"));
            Assert.Equal("10", Text("HistoryRow_0/playedText"));
            Assert.Equal("Upcoming", Text("HistoryRow_0/statusText"));
            // A range in 2020 holds none of today's tickets, so the list empties; Refresh puts
            // today back in the From field and brings the row back.
            Console("type FromHistoryDate 2020-01-01");
            Console("type ToHistoryDate 2020-01-31");
            Click("FetchWithSelectedDateHistory");
            WaitFor(() => !Active("HistoryRow_0"), 5);
            Click("HistoryRefresh");
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("FromHistoryDate/Text (TMP)"));
            WaitFor(() => Active("HistoryRow_0"), 5);
            Click("m_InfoButtonClose");
            Assert.False(Active("InfoPanel"));
        }

        /// <summary>A ticket of this round, its row selected in the history.</summary>
        string SelectATicket()
        {
            Open();
            Click("Tab_1", "Chip_10", "Bet_128", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Click("m_InfoButton");
            WaitFor(() => Text("HistoryRow_0/ticketIdText") != "", 5);
            Click("HistoryRow_0");
            // A selected row turns green.
            Assert.Equal(Color.green, Player.Run(() => PlayerConsole.Find("HistoryRow_0").GetComponent<Image>().color));
            return Text("HistoryRow_0/ticketIdText");
        }

        [Fact]
        public void DetailsShowTheSelectedTicketForTwoSeconds()
        {
            var id = SelectATicket();
            Click("m_DetailsButton");
            WaitFor(() => Text("TicketDetails/TicketId") == id, 5);
            Assert.Equal("10", Text("TicketDetails/Played"));
            Assert.Equal("allelio", Text("TicketDetails/GameId"));
            // The details panel closes by itself within the 4 s wait.
            WaitFor(() => !Active("TicketDetails"), 4);
        }

        [Fact]
        public void CancelGivesTheSelectedTicketsPointsBack()
        {
            SelectATicket();
            Click("CancelTicketButton");
            // The ticket's 10 comes back on the server and on screen, the row turns Cancelled, and
            // a second cancel is refused.
            WaitFor(() => Text("CancelTicketText") == "Ticket cancelled successfully", 5);
            WaitFor(() => Coins() == 10000 && Text("m_Coins") == "10000.00", 5);
            WaitFor(() => Text("HistoryRow_0/statusText") == "Cancelled", 5);
            Click("CancelTicketButton");
            WaitFor(() => Text("CancelTicketText") == "Ticket already cancelled", 5);
        }

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            var id = SelectATicket();
            // Its first printout, then the one the reprint makes.
            Printed("Ticket ID: " + id, DateTime.UtcNow.AddMinutes(-1));
            // The pause keeps that printout before `since`, so only the reprint can match below.
            Pause(1.5);
            var since = DateTime.UtcNow;
            Click("ReprintButton");
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("128 10", ticket);
            Assert.Contains("Total Point: 10", ticket);
        }

        [Fact]
        public void TheReportSumsTheChosenDatesAndPrints()
        {
            Open();
            Click("Tab_1", "Chip_20", "Bet_128", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Click("m_InfoButton", "m_ResultDetails");
            WaitFor(() => Text("ReportDetailsItem(Clone)/playPointsText") == "20", 5);
            Assert.Equal("demo", Text("ReportDetailsItem(Clone)/nameText"));
            // A 2020 range holds none of today's 20 points, so the sum drops to 0.
            Console("type FromReportDate 2020-01-01");
            Console("type ToReportDate 2020-01-31");
            Click("FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportDetailsItem(Clone)/playPointsText") == "0", 5);
            var since = DateTime.UtcNow;
            Click("PrintReportButton");
            // The printout is found by its From Date line.
            var report = Printed("From Date : 2020-01-01", since);
            Assert.Contains("AlleLio", report);
            Assert.Contains("Retailer Name : demo", report);
            Assert.Contains("To Date : 2020-01-31", report);
            Assert.Contains("Sale Point : 0", report);
            // Refresh goes back to today's range, which holds the 20 again.
            Click("ReportRefresh");
            WaitFor(() => Text("ReportDetailsItem(Clone)/playPointsText") == "20", 5);
        }

        [Fact]
        public void ZoomOffAndOnSwapTheZoomButtons()
        {
            Open();
            // ZoomOn is not interactable at start, so the game opens zoomed in.
            Assert.False(Interactable("ZoomOn"));
            Click("ZoomOff");
            Assert.False(Player.Run(() => A.UIManager.Instance.isZoomedOn));
            Assert.True(Interactable("ZoomOn"));
            Assert.False(Interactable("ZoomOff"));
            Click("ZoomOn");
            Assert.True(Player.Run(() => A.UIManager.Instance.isZoomedOn));
        }

        [Fact]
        public void EscapeClosesToTheMainMenu()
        {
            Open();
            Console("key Escape");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void OpenedWithoutInternetTheGameClosesAndRecordsIt()
        {
            // Logs in from the Login scene itself, then cuts the network before entering the game.
            Load("Login");
            Console("type m_userName demo");
            Console("type m_password demo123");
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Console("network off");
            Console("click AlleLio");
            // The scene stores 1 under NoInternet and leaves within 3 s.
            WaitFor(() => Player.Run(() => PlayerPrefs.GetInt("NoInternet")) == 1, 3);
            WaitFor(() => Console("scene") != "AlleLio", 3);
        }

        [Fact]
        public void LoggingInOnAnotherDeviceSendsTheGameBackToTheLoginScreen()
        {
            Open();
            // A login to the same account elsewhere must send this session to Login within 6 s.
            LogInElsewhere();
            WaitFor(() => Console("scene") == "Login", 6);
        }
    }
}
