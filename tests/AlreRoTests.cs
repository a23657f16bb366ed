/*
 * Runs the AlreRo scene through the same console harness. Tests pick chips and number cells by
 * object name or by key, then check stakes, chip labels and coins, the cap of 10000 on one number,
 * Double, clear and rebet, a server-drawn round with a booster and its claims, and the history,
 * report, cancel and reprint panels. Stakes are read from each Number_n's BetAmount, the shown
 * chip from the chip clone under the cell, and sent tickets from the server's game history. The
 * mobile case is set through DeviceCheck on the menu, before the game opens.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;
using R = AlreRo;

namespace Tests
{
    public class AlreRoTests : DrawGame
    {
        /// <summary>
        /// The scene name and the game id that Tickets queries and the history rows show.
        /// </summary>
        public AlreRoTests() : base("AlreRo", "alrero") { }

        /// <summary>
        /// Waits up to 5 s for the scene, then up to 5 s more until the timer and coin texts are
        /// non-empty.
        /// </summary>
        static void EnterFromMenu()
        {
            Console("click AlreRo");
            WaitFor(() => Console("scene") == "AlreRo", 5);
            WaitFor(() => Text("m_TimerText") != "" && Text("m_Coins") != "", 5);
        }

        /// <summary>
        /// Reads the betAmount of Number_n's BetAmount inside Player.Run; a number with nothing on
        /// it gives 0.
        /// </summary>
        static float Stake(int n) => Player.Run(() => PlayerConsole.Find("Number_" + n).GetComponent<R.BetAmount>().betAmount);
        /// <summary>
        /// The value text of the chip clone placed under the number; with no chip there it reads
        /// "", as the clear test shows.
        /// </summary>
        static string Chip(int n) => Text($"Number_{n}/Chips/Chip(Clone)/chipsValueText");
        JArray Tickets() => (JArray)JObject.Parse(Get($"/api/app/gamehistory?id={DemoId}&gameId={GameId}&limit=100"))["data"];

        static void Click(params string[] names)
        {
            foreach (var name in names) Assert.Equal("", Console("click " + name));
        }

        [Fact]
        public void AChipSetsWhatEachClickStakesAndShowsItIsPicked()
        {
            Open();
            // Selected_5 is shown at start, so the 5 chip is picked until another is clicked.
            Assert.True(Active("Selected_5"));
            Click("Chip_10");
            Assert.False(Active("Selected_5"));
            Assert.True(Active("Selected_10"));
            // Two clicks of 10 show one chip of 20, light the number, and leave 9980.00.
            Click("Number_7", "Number_7");
            Assert.Equal("20", Chip(7));
            Assert.True(Active("Number_7/HighLight"));
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            Assert.Equal("9980.00", Text("m_Coins"));
        }

        [Fact]
        public void TheNumberKeysBetOnTheirNumber()
        {
            Open();
            // The keys stake the starting 5 chip: 5 on 3, then 10 on 0 after two presses, 15 in
            // all, so 9985.00 is left.
            Console("key Alpha3");
            Console("key Alpha0");
            Console("key Alpha0");
            Assert.Equal(5, Stake(3));
            Assert.Equal(10, Stake(0));
            Assert.Equal("9985.00", Text("m_Coins"));
        }

        [Fact]
        public void ANumberTakesAtMost10000AndNoChipBeyondTheCoins()
        {
            Open();
            // Two 5000 chips fill the 10000 cap and all the coins, so the third click adds nothing
            // and Number_2 then gets no stake, only the not-enough-coins notice.
            Click("Chip_5000", "Number_1", "Number_1", "Number_1");
            Assert.Equal(10000, Stake(1));
            Assert.Equal("0.00", Text("m_Coins"));
            Click("Number_2");
            Assert.Equal(0, Stake(2));
            Assert.True(Active("m_NotEnoughCoins"));
        }

        [Fact]
        public void DoubleStakesEachNumberAgainWhileTheCoinsCoverTheTotal()
        {
            Open();
            // 1000 on 7 and 2000 on 3 double to 2000 and 4000, 6000 of the 10000, leaving 4000.
            Click("Chip_1000", "Number_7", "Number_3", "Number_3", "m_DoubleButton");
            Assert.Equal(2000, Stake(7));
            Assert.Equal(4000, Stake(3));
            Assert.Equal("4000.00", Text("m_Coins"));
            // Another double would need 6000 more against the 4000 left, so nothing changes.
            Click("m_DoubleButton");
            Assert.Equal(2000, Stake(7));
            Assert.True(Active("m_NotEnoughCoins"));
        }

        [Fact]
        public void ClearTakesEveryStakeOffAndGivesTheCoinsBack()
        {
            Open();
            // A right click takes one number's stake off.
            Click("Chip_20", "Number_7", "Number_0", "Number_3", "Number_3 right");
            Assert.Equal(0, Stake(3));
            Assert.Equal("", Chip(3));
            Assert.Equal("40", Text("m_TotalBetPlaced"));
            Assert.Equal("9960.00", Text("m_Coins"));
            Click("m_ClearButton");
            Assert.Equal(0, Stake(7) + Stake(0));
            Assert.Equal("", Chip(7));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal("10000.00", Text("m_Coins"));
        }

        [Fact]
        public void PrintSendsTheBetAndPrintsItsTicketWithABarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            // 20 on 7, 10 on 3 and 10 on 0 make 40, so the server's balance falls to 9960 and the
            // board is emptied once the ticket is sent.
            Click("Chip_10", "Number_7", "Number_7", "Number_3", "Number_0", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Assert.Equal(9960, Coins());
            Assert.Equal(0, Stake(7));
            var id = (string)Tickets()[0]["ticketId"];
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: AlreRo", ticket);
            Assert.Contains("Total Point: 40", ticket);
            Assert.Contains("3      10     7      20", ticket);
            Assert.Contains("0      10", ticket);
            Assert.Contains("image", ticket);
            // Rebet puts the last ticket's stakes back on the board.
            Click("m_RebetButton");
            Assert.Equal(20, Stake(7));
            Assert.Equal(10, Stake(0));
            // After one use the rebet button is no longer interactable.
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void ARebetOntoAStakedNumberAddsToItsOneStake()
        {
            Open();
            Click("Chip_10", "Number_7", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            // A right click then takes the whole stake off, and with it the whole total.
            Click("Number_7", "m_RebetButton", "Number_7 right");
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal("9990.00", Text("m_Coins"));
        }

        [Fact]
        public void ARoundSpinsToTheServersNumberAndBoosterAndItsWinsAreClaimedByIdByRowAndAll()
        {
            // The asserts below show the draw: 7 with a booster of 2.
            Open(22, "7", booster: 2);
            // Three tickets of 10 on 7 and one on 3: 40 in all.
            Click("Chip_10", "Number_7", "m_BetButton", "Number_7", "m_BetButton", "Number_7", "m_BetButton", "Number_3", "m_BetButton");
            WaitFor(() => Tickets().Count == 4, 5);
            var ids = Tickets().Select(t => (string)t["ticketId"]).Reverse().ToArray();
            // Bets close at 11 s: the board and the cancel button lock.
            WaitFor(() => !Interactable("Number_7"), 15);
            Assert.False(Interactable("CancelTicketButton"));
            // The wheel plays the booster's spin to the server's number, which then blinks.
            WaitFor(() => Player.Run(() => R.UIManager.Instance.isWinSpriteChanged), 15);
            // The wheel's target animation names the booster and the number.
            Assert.Equal("A2X_7", Player.Run(() => UnityEngine.Object.FindObjectOfType<R.SpineWheelController>().targetAnimation));
            WaitFor(() => Active("Number_7/Glow"), 2);
            // Each of the three tickets on 7 wins 180: 3 × 180 = 540.
            WaitFor(() => Text("UIManager/m_TotalWinAmount") == "540", 5);
            WaitFor(() => Text("SpecialHistoryCard(Clone)/m_Result") == "7", 5);
            // The history card shows the booster's sprite.
            Assert.Equal("Booster2X", Player.Run(() => PlayerConsole.Find("SpecialHistoryCard(Clone)/m_BoosterImage").GetComponent<Image>().sprite.name));
            Assert.True(Interactable("Number_7"));

            // By its id in the claim field: paid once.
            Console("type claimInputField " + ids[0]);
            Console("submit claimInputField");
            WaitFor(() => Text("WinClaimMessage").Contains("180"), 5);
            // 10000 less the 40 staked, plus one 180.
            WaitFor(() => Coins() == 10000 - 40 + 180, 5);
            // ids[3] is the ticket on 3, which lost.
            Console("type claimInputField " + ids[3]);
            Click("claimButton");
            WaitFor(() => Text("NoWinMessage").StartsWith("Better luck next time"), 5);
            // By its row in the history.
            Click("m_InfoButton");
            WaitFor(() => Text("HistoryRow_2/ticketIdText") == ids[1], 5);
            Assert.Equal("alrero", Text("HistoryRow_2/gameIdText"));
            Click("HistoryRow_2", "CalimTicketButton");
            // A second 180: 10000 - 40 + 360.
            WaitFor(() => Coins() == 10000 - 40 + 360, 5);
            // All the rest, from the home button.
            Click("m_InfoCloseButton", "AllClaimHomeButton");
            // The last 180 brings 10000 - 40 + 540 = 10500, and the coin label then follows.
            WaitFor(() => Coins() == 10000 - 40 + 540, 5);
            WaitFor(() => Text("m_Coins") == "10500.00", 5);
        }

        [Fact]
        public void OnAMobileTheBetsComeBackOnReturnAndAWinIsTaken()
        {
            // DeviceCheck reports a mobile (kept across scenes): no printer there.
            Open(24, "7", onMenu: () => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Assert.Equal("Bet", Text("m_BetButton/Text (TMP)"));
            // The claim field is hidden on a mobile.
            Assert.False(Active("claimInputField"));
            Click("Chip_10", "Number_7", "Number_7");
            // Return sends the 20 on 7 as the Bet button would.
            Console("key Return");
            WaitFor(() => Coins() == 9980, 5);
            Assert.False(Interactable("Number_7"));
            // Back from the menu, the round's bets are on the board again, locked.
            Click("m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            EnterFromMenu();
            WaitFor(() => Stake(7) == 20, 5);
            Assert.False(Interactable("Number_7"));
            // The win waits in the take popup until taken.
            WaitFor(() => Active("TakeWinPopUp"), 30);
            // The 20 on the drawn 7 wins 180, shown with the number.
            WaitFor(() => Text("TotalWinAmount_Popup") == "180" && Text("WinNumber") == "7", 5);
            Click("m_TakeButton");
            // 9980 + 180 = 10160.
            WaitFor(() => Coins() == 9980 + 180, 5);
            WaitFor(() => Text("m_Coins") == "10160.00", 5);
            Assert.False(Active("TakeWinPopUp"));
            Assert.True(Interactable("Number_7"));
        }

        [Fact]
        public void ClaimingATicketThatHasNotWonShowsTheServersMessage()
        {
            Open();
            Click("Number_7", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Console("type claimInputField " + (string)Tickets()[0]["ticketId"]);
            Console("submit claimInputField");
            // The ticket is valid, but its round has not been drawn yet.
            WaitFor(() => Text("NoWinMessage") == "Result not declared yet for this ticket", 5);
            Console("type claimInputField 0000000000");
            Click("claimButton");
            WaitFor(() => Text("NoWinMessage") == "Invalid ticket id", 5);
        }

        [Fact]
        public void TheHistoryListsTheTicketsOfTheChosenDates()
        {
            Open();
            Click("Chip_10", "Number_7", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Click("m_InfoButton");
            // Waits until the newest row carries the ticket just sent.
            WaitFor(() => Text("HistoryRow_0/ticketIdText") == (string)Tickets()[0]["ticketId"], 5);
            Assert.Equal("10", Text("HistoryRow_0/playedText"));
            Assert.Equal("Upcoming", Text("HistoryRow_0/statusText"));
            Console("type FromHistoryDate 2020-01-01");
            Console("type ToHistoryDate 2020-01-31");
            Click("FetchWithSelectedDateHistory");
            WaitFor(() => !Active("HistoryRow_0"), 5);
            Click("HistoryRefresh");
            WaitFor(() => Active("HistoryRow_0"), 5);
            // Here Refresh puts today back in the To field.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("ToHistoryDate/Text (TMP)"));
        }

        /// <summary>A ticket of this round, its row selected in the history.</summary>
        string SelectATicket()
        {
            Open();
            Click("Chip_10", "Number_7", "m_BetButton");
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
            // The details panel closes by itself within the 4 s wait.
            WaitFor(() => !Active("TicketDetails"), 4);
        }

        [Fact]
        public void CancelGivesTheSelectedTicketsPointsBack()
        {
            SelectATicket();
            Click("CancelTicketButton");
            WaitFor(() => Text("CancelTicketText") == "Ticket cancelled successfully", 5);
            // The ticket's 10 comes back, to 10000 on the server and on screen.
            WaitFor(() => Coins() == 10000 && Text("m_Coins") == "10000.00", 5);
            WaitFor(() => Text("HistoryRow_0/statusText") == "Cancelled", 5);
        }

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            var id = SelectATicket();
            // Its first printout, then the one the reprint makes.
            Printed("Ticket ID: " + id, DateTime.UtcNow.AddMinutes(-1));
            // The pause keeps the first printout before `since`, so only the reprint can match
            // below.
            Pause(1.5);
            var since = DateTime.UtcNow;
            Click("ReprintButton");
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("7      10", ticket);
        }

        [Fact]
        public void TheReportSumsTheChosenDatesAndPrints()
        {
            Open();
            Click("Chip_20", "Number_7", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            Click("m_InfoButton", "m_ResultDetails");
            WaitFor(() => Text("ReportDetailsItem(Clone)/playPointsText") == "20", 5);
            // A 2019 range holds none of today's 20 points.
            Console("type FromReportDate 2019-03-07");
            Console("type ToReportDate 2019-03-17");
            Click("FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportDetailsItem(Clone)/playPointsText") == "0", 5);
            var since = DateTime.UtcNow;
            Click("PrintReportButton");
            // The printout is found by its From Date line.
            var report = Printed("From Date : 2019-03-07", since);
            Assert.Contains("Dream Casino", report);
            Assert.Contains("To Date : 2019-03-17", report);
            Assert.Contains("Sale Point : 0", report);
        }

        [Fact]
        public void ClaimAllWithNothingWonPaysNothing()
        {
            Open();
            Click("Number_7", "m_BetButton");
            WaitFor(() => Tickets().Count == 1, 5);
            // Nothing has won, so claiming all pays nothing.
            Click("m_InfoButton", "AllClaimButton");
            // A short wait so that any payment would have landed before the reads.
            Pause(0.5);
            // Only the 5 of the starting chip is spent: 10000 - 5 = 9995.
            Assert.Equal(9995, Coins());
            Assert.Equal("Upcoming", Text("HistoryRow_0/statusText"));
        }

        [Fact]
        public void CloseReturnsToTheMainMenu()
        {
            Open();
            Click("m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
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
