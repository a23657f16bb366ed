using System;
using System.Linq;
using HorseRace;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>HorseRace, twelve horses, from the main menu on the server and printer stand-ins:
    /// chips, slots, groups and random bets, the table's buttons, the printed ticket, the race,
    /// claims and the info panel.</summary>
    public class HorseRaceTests : DrawGame
    {
        public HorseRaceTests() : base("HorseRace", "horserace") { }

        static string Chip(string slot) => Text(slot + "/chipsParrent/Chips(Clone)/chipsValueText");

        [Fact]
        public void OpeningShowsTheBalanceTheLastRaceTheResultStripTheNextDrawAndTheRunningTimer()
        {
            Open();
            WaitFor(() => Text("m_Coins") == "10000.00" && Text("m_NextDrawTimeText") != "", 5);
            Assert.Equal("horserace", Text("m_GameIdText"));
            Assert.Equal("demo", Text("m_UserName"));
            Assert.Equal("BET", Text("m_BetButton/Text (TMP)"));
            var last = (string)JObject.Parse(Get($"/api/app/lastresults?adminId={AdminId}&gameId={GameId}&limit=10"))["data"][0]["drawno"];
            WaitFor(() => Text("m_HorseNumer") == last, 5);
            Assert.Equal(Player.Run(() => GameHistoryHandler.Instance.GetHorseDetails(int.Parse(last)).horseName), Text("m_HorseName"));
            Assert.Equal(last, Text("HistoryBase_Special(Clone)/m_Result"));
            Assert.Equal(9, Player.Run(() => UnityEngine.Object.FindObjectsOfType<HistoryBase>().Length));
            var first = int.Parse(Text("m_TimerText"));
            Pause(1.5);
            Assert.True(int.Parse(Text("m_TimerText")) < first);
        }

        [Fact]
        public void AChipPicksTheStakeThatEachClickOnAHorseAddsAndTakesOffTheBalance()
        {
            Open();
            Console("click Bet_12");
            Console("click Chip_50");
            Console("click Bet_12");
            Assert.Equal("60", Chip("Bet_12"));
            Assert.Equal("60", Text("m_TotalBetPlaced"));
            Assert.Equal("9940.00", Text("m_Coins"));
        }

        [Fact]
        public void ARightClickTakesTheHorsesStakeBackToTheBalance()
        {
            Open();
            Console("click Bet_4");
            Console("click Bet_4");
            Console("click Bet_9");
            Console("click Bet_4 right");
            WaitFor(() => Chip("Bet_4") == "", 1);
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("9990.00", Text("m_Coins"));
        }

        [Fact]
        public void TheOddGroupStakesTheChipOnEveryOddHorse()
        {
            Open();
            Console("click Chip_20");
            Console("click AllOddBet");
            Assert.Equal(new[] { "20", "20", "20", "20", "20", "20" }, new[] { "Bet_1", "Bet_3", "Bet_5", "Bet_7", "Bet_9", "Bet_11" }.Select(Chip));
            Assert.Equal("", Chip("Bet_2"));
            Assert.Equal("120", Text("m_TotalBetPlaced"));
            Assert.Equal("9880.00", Text("m_Coins"));
        }

        [Fact]
        public void ARandomBetStakesTheChipOnThatManyDifferentHorses()
        {
            Open();
            Console("click m_8BetButton");
            Assert.Equal(8, Enumerable.Range(1, 12).Count(n => Chip("Bet_" + n) == "10"));
            Assert.Equal("80", Text("m_TotalBetPlaced"));
            Assert.Equal("9920.00", Text("m_Coins"));
        }

        [Fact]
        public void AHorseTakesNoMoreThan10000()
        {
            // 15,000 on the balance: player2 sends 5,000 that demo takes.
            Load("Login");
            Post("/api/app/transfer", "{\"receiverId\":\"demo\",\"id\":\"64a1f0c2e4b0a1b2c3d4e502\",\"amount\":\"5000\",\"password\":\"pass123\"}");
            var pending = (string)JObject.Parse(Get("/api/app/receivables?id=" + DemoId))["data"][0]["_id"];
            Post("/api/app/receive", $"{{\"id\":\"{DemoId}\",\"receiveData\":[\"{pending}\"]}}");
            Console("type m_userName demo");
            Console("type m_password demo123");
            Console("click m_LoginButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Console("click " + Game);
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Console("click Chip_1000");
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
            for (int i = 0; i < 10; i++) Console("click Bet_2");
            Assert.Equal("0.00", Text("m_Coins"));
            Console("click Bet_3");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Chip("Bet_3"));
            WaitFor(() => !Active("m_NotEnoughCoins"), 3);
        }

        [Fact]
        public void ClearTakesEveryStakeOffTheTableAndReturnsItToTheBalance()
        {
            Open();
            Console("click Bet_1");
            Console("click Bet_10");
            Console("click m_ClearButton");
            Assert.Equal("10000.00", Text("m_Coins"));
            WaitFor(() => Chip("Bet_1") == "" && Chip("Bet_10") == "", 1);
            Assert.Empty(Player.Run(() => BetManager.Instance.playerBets));
        }

        [Fact]
        public void DoubleDoublesEachStakeAndTakesTheSameAgainOffTheBalance()
        {
            Open();
            Console("click Bet_1");
            Console("click Chip_20");
            Console("click Bet_11");
            Console("click m_DoubleButton");
            Assert.Equal("20", Chip("Bet_1"));
            Assert.Equal("40", Chip("Bet_11"));
            Assert.Equal("60", Text("m_TotalBetPlaced"));
            Assert.Equal("9940.00", Text("m_Coins"));
        }

        [Fact]
        public void DoubleWithLessOnTheBalanceThanOnTheTableShowsNotEnoughCoins()
        {
            Open();
            Console("click Chip_1000");
            for (int i = 0; i < 6; i++) Console("click Bet_5");
            Console("click m_DoubleButton");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("6000", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void BetSendsTheBetClearsTheTableAndPrintsTheTicketWithItsBarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Console("click Bet_12");
            Console("click Bet_3");
            Console("click Bet_3");
            Console("click m_BetButton");
            JToken tickets = null;
            WaitFor(() => Chip("Bet_3") == "" && (tickets = JObject.Parse(Get($"/api/app/gamehistory?id={DemoId}&gameId={GameId}"))["data"]).Any(), 5);
            var id = (string)tickets.Single()["ticketId"];
            Assert.Equal(30, (int)tickets[0]["played"]);
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: Horse Race", ticket);
            Assert.Contains("Terminal: demo", ticket);
            Assert.Contains("Total Point: 30", ticket);
            Assert.Matches(@"3\s+20\s+12\s+10", ticket);
            Assert.Contains(" image ", ticket);
            WaitFor(() => Text("m_Coins") == "9970.00", 5);
        }

        [Fact]
        public void RebetPutsTheLastBetsBackOnTheTable()
        {
            Open();
            Console("click Bet_6");
            Console("click Bet_8");
            Console("click m_BetButton");
            WaitFor(() => Chip("Bet_6") == "", 1);
            Console("click m_RebetButton");
            Assert.Equal("10", Chip("Bet_6"));
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void TheRoundRunsOnTheServersTimer_ClosesBetsAt11s_RunsTheRaceOfTheResultAndShowsTheWinAndItsBooster()
        {
            Open(16, "7", 2);
            Console("click Chip_20");
            Console("click Bet_7");
            Console("click m_BetButton");
            Console("click Bet_1");

            // No more bets: what is left on the table goes, the buttons lock.
            WaitFor(() => !Interactable("m_BetButton"), 8);
            Assert.Equal("", Chip("Bet_1"));
            Assert.False(Interactable("Bet_1"));
            Assert.False(Interactable("CancelTicketButton"));

            // The race of horse 7, then the win 20 × 11 × 2 and its booster popup.
            WaitFor(() => Active("m_HorseAnimGameObject"), 20);
            Assert.Equal("H7", Player.Run(() => UIManager.Instance.m_horseRaceSpineAnimController.targetAnimation));
            WaitFor(() => Text("m_TotalWinAmount") == "440", 5);
            Assert.False(Active("m_HorseAnimGameObject"));
            WaitFor(() => Text("m_BoosterPopUpText") == "BONUS | 2X | Amount - 440", 5);
            Assert.Equal("7", Text("m_HorseNumer"));
            Assert.Equal("Toofan", Text("m_HorseName"));
            Assert.True(Interactable("m_BetButton"));
            Assert.True(Interactable("CancelTicketButton"));
            WaitFor(() => int.Parse(Text("m_TimerText")) > 80, 5);
        }

        [Fact]
        public void ClaimingAWinningTicketByItsIdPaysItsWin()
        {
            Open();
            var id = WinningTicket();
            Console("type claimInputField " + id);
            Console("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 220 points", Text("winClaimMessageText"));
            WaitFor(() => Text("m_Coins") == "10200.00", 5);
            WaitFor(() => !Active("winClaimPopup"), 3);
        }

        [Fact]
        public void ClaimingALosingTicketShowsTheServersAnswerAndPaysNothing()
        {
            Open();
            var id = Ticket(("3", 20));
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
            WaitFor(() => Text("Row1/ticketIdText") == id, 5);
            Assert.Equal("Upcoming", Text("Row1/statusText"));
            Assert.False(Active("Row2"));

            var day = DateTime.Today.AddDays(-4).ToString("yyyy-MM-dd");
            Console("type m_FromHistoryDatePicker " + day);
            Console("type m_ToHistoryDatePicker " + day);
            Console("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("Row1"), 5);

            Console("click HistoryRefresh");
            WaitFor(() => Active("Row1"), 5);
        }

        [Fact]
        public void TheReportSumsTheDateRangeAndPrints()
        {
            Open();
            WinningTicket();
            var since = DateTime.UtcNow;
            Console("click m_InfoButton");
            Console("click m_ResultDetails");
            var from = DateTime.Today.AddDays(-29).ToString("yyyy-MM-dd");
            Console("type m_FromReportDatePicker " + from);
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportDetailsItem(Clone)/playPointsText") == "20", 5);
            Assert.Equal("220", Text("ReportDetailsItem(Clone)/winPointsText"));
            Assert.Equal("-200", Text("ReportDetailsItem(Clone)/netText"));

            Console("click PrintReportButton");
            var report = Printed("From Date : " + from, since);
            Assert.Contains("Star Arcade", report);
            Assert.Contains("Retailer Name : demo", report);
            Assert.Contains("Win Point : 220", report);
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
            Assert.Equal("220", Text("m_WonAmount"));
            Assert.Equal("7", Text("m_ResultAmount"));
            WaitFor(() => !Active("m_PopUp"), 3);
        }

        [Fact]
        public void CancellingTheSelectedTicketRefundsIt()
        {
            Open();
            var id = Ticket(("4", 50));
            SelectRow(id);
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            WaitFor(() => Text("m_Coins") == "10000.00" && Text("Row1/statusText") == "Cancelled", 5);
        }

        [Fact]
        public void ATicketWhoseDrawIsOverCannotBeCancelled()
        {
            Open();
            var id = WinningTicket();
            SelectRow(id);
            Console("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cannot be cancelled after the draw", 5);
            Assert.Contains("\"balance\":9980", Balance());
        }

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            Open();
            var id = Ticket(("2", 15), ("11", 25));
            SelectRow(id);
            var since = DateTime.UtcNow;
            Console("click ReprintButton");
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Total Point: 40", ticket);
            Assert.Matches(@"2\s+15\s+11\s+25", ticket);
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
            WaitFor(() => Text("m_Coins") == "10200.00", 5);
            WaitFor(() => Text("Row1/statusText") == "Claimed", 5);
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicketOfTheGame()
        {
            Open();
            Ticket(("7", 20));
            Ticket(("7", 10), ("1", 10));
            EndRoundWith("7", 1, 0);
            Console("click m_InfoButton");
            Console("click AllClaimButton");
            WaitFor(() => Text("m_Coins") == "10290.00", 5);
        }

        [Fact]
        public void CloseGoesBackToTheMainMenu()
        {
            Open();
            Console("click m_CloseButton2");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void ALoginOfTheSameUserOnAnotherDeviceSendsTheGameBackToTheLogin()
        {
            Open();
            // The menu's socket check would send the user back too: without it, the game's own.
            Player.Run(() => UnityEngine.Object.Destroy(SocketIOManager.Instance.gameObject));
            Post("/api/app/login", "{\"username\":\"demo\",\"password\":\"demo123\",\"deviceId\":\"another-terminal\",\"userDevice\":\"Windows\"}");
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login", 5);
        }
    }
}
