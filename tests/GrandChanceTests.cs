using System;
using System.Linq;
using GrandChance;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>GrandChance, the digit wheel, from the main menu on the server and printer
    /// stand-ins: chips and slots, the table's buttons, the printed ticket, the round, claims and
    /// the info panel.</summary>
    public class GrandChanceTests : DrawGame
    {
        public GrandChanceTests() : base("GrandChance", "grandchance") { }

        [Fact]
        public void OpeningShowsTheBalanceTheLastResultsTheNextDrawAndTheRunningTimer()
        {
            Open();
            WaitFor(() => Text("m_Coins") == "10000.00" && Text("m_NextDrawTimeText") != "", 5);
            Assert.Equal("grandchance", Text("m_GameIdText"));
            Assert.Equal("Print", Text("m_BetButton/Text (TMP)"));
            var results = JObject.Parse(Get($"/api/app/lastresults?adminId={AdminId}&gameId={GameId}&limit=10"))["data"];
            WaitFor(() => Text("HistoryBase_Special(Clone)/m_Result") == (string)results[0]["drawno"], 5);
            Assert.Equal(9, Player.Run(() => UnityEngine.Object.FindObjectsOfType<HistoryBase>().Length));
            var first = int.Parse(Text("m_TimerText"));
            Pause(1.5);
            Assert.True(int.Parse(Text("m_TimerText")) < first);
        }

        [Fact]
        public void AChipPicksTheStakeThatEachClickOnASlotAddsAndTakesOffTheBalance()
        {
            Open();
            Console("click Bet_4");
            Console("click Chip_50");
            Console("click Bet_4");
            Console("click Bet_4");
            Assert.Equal("105", Text("Bet_4/chipsParrent/Chips(Clone)/chipsValueText"));
            Assert.Equal("105", Text("m_TotalBetPlaced"));
            Assert.Equal("9895.00", Text("m_Coins"));
        }

        [Fact]
        public void ASlotTakesNoMoreThan10000()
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
            Assert.Equal("10000", Text("Bet_1/chipsParrent/Chips(Clone)/chipsValueText"));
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
            Assert.Equal("", Text("Bet_3/chipsParrent/Chips(Clone)/chipsValueText"));
            Assert.Equal("10000", Text("m_TotalBetPlaced"));
            WaitFor(() => !Active("m_NotEnoughCoins"), 3);
        }

        [Fact]
        public void ClearTakesEveryStakeOffTheTableAndReturnsItToTheBalance()
        {
            Open();
            Console("click Bet_1");
            Console("click Bet_9");
            Console("click m_ClearButton");
            Assert.Equal("10000.00", Text("m_Coins"));
            WaitFor(() => Text("Bet_1/chipsParrent/Chips(Clone)/chipsValueText") == "" && Text("Bet_9/chipsParrent/Chips(Clone)/chipsValueText") == "", 1);
            Assert.Empty(Player.Run(() => BetManager.Instance.playerBets));
        }

        [Fact]
        public void DoubleDoublesEachStakeAndTakesTheSameAgainOffTheBalance()
        {
            Open();
            Console("click Bet_1");
            Console("click Chip_10");
            Console("click Bet_9");
            Console("click m_DoubleButton");
            Assert.Equal("10", Text("Bet_1/chipsParrent/Chips(Clone)/chipsValueText"));
            Assert.Equal("20", Text("Bet_9/chipsParrent/Chips(Clone)/chipsValueText"));
            Assert.Equal("30", Text("m_TotalBetPlaced"));
            Assert.Equal("9970.00", Text("m_Coins"));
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
        public void PrintSendsTheBetClearsTheTableAndPrintsTheTicketWithItsBarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Console("click Chip_10");
            Console("click Bet_0");
            Console("click Bet_3");
            Console("click Bet_3");
            Console("click m_BetButton");
            WaitFor(() => Text("Bet_3/chipsParrent/Chips(Clone)/chipsValueText") == "", 1);
            var tickets = JObject.Parse(Get($"/api/app/gamehistory?id={DemoId}&gameId={GameId}"))["data"];
            var id = (string)tickets.Single()["ticketId"];
            Assert.Equal(30, (int)tickets[0]["played"]);
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: Grand Chance", ticket);
            Assert.Contains("Terminal: demo", ticket);
            Assert.Contains("Total Point: 30", ticket);
            Assert.Matches(@"3\s+20\s+0\s+10", ticket);
            Assert.Contains(" image ", ticket);
            WaitFor(() => Text("m_Coins") == "9970.00", 5);
        }

        [Fact]
        public void RebetPutsTheLastPrintedBetsBackOnTheTable()
        {
            Open();
            Console("click Bet_6");
            Console("click Bet_8");
            Console("click m_BetButton");
            WaitFor(() => Text("Bet_6/chipsParrent/Chips(Clone)/chipsValueText") == "", 1);
            Console("click m_RebetButton");
            Assert.Equal("5", Text("Bet_6/chipsParrent/Chips(Clone)/chipsValueText"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void TheRoundRunsOnTheServersTimer_ClosesBetsAt11s_TurnsTheWheelToTheResultAndShowsTheWin()
        {
            Open(16, "7", 2);
            Console("click Chip_10");
            Console("click Bet_7");
            Console("click Bet_7");
            Console("click m_BetButton");
            Console("click Bet_1");

            // No more bets: what is left on the table goes, the buttons lock.
            WaitFor(() => !Interactable("m_BetButton"), 8);
            Assert.Equal("", Text("Bet_1/chipsParrent/Chips(Clone)/chipsValueText"));
            Assert.False(Interactable("Bet_1"));
            Assert.False(Interactable("CancelTicketButton"));

            // The draw: the wheel stops on 7 with the 2x booster, the win is 20 × 9 × 2.
            WaitFor(() => Text("m_TotalWinAmount") == "360", 25);
            Assert.Equal(0, Player.Run(() => Mathf.DeltaAngle(GameObject.Find("In").transform.eulerAngles.z, -36 * 7)), 1);
            Assert.True(Active("Roulette/m_BoosterImage"));
            WaitFor(() => Text("HistoryBase_Special(Clone)/m_Result") == "7", 5);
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
            Assert.Equal("Congratulations! You won 180 points", Text("winClaimMessageText"));
            WaitFor(() => Text("m_Coins") == "10160.00", 5);
            Assert.Equal("", Text("claimInputField/Text Area/Text"));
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
            Assert.Equal("10", Text("Row1/playedText"));
            Assert.False(Active("Row2"));

            var day = DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd");
            Console("type m_FromHistoryDatePicker " + day);
            Console("type m_ToHistoryDatePicker " + day);
            Console("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("Row1"), 5);

            Console("click HistoryRefresh");
            WaitFor(() => Active("Row1"), 5);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("m_FromHistoryDatePicker/Text (TMP)"));
        }

        [Fact]
        public void TheReportSumsTheDateRangeAndPrints()
        {
            Open();
            WinningTicket();
            var since = DateTime.UtcNow;
            Console("click m_InfoButton");
            Console("click m_ResultDetails");
            var from = DateTime.Today.AddDays(-23).ToString("yyyy-MM-dd");
            Console("type m_FromReportDatePicker " + from);
            Console("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportDetailsItem(Clone)/playPointsText") == "20", 5);
            Assert.Equal("180", Text("ReportDetailsItem(Clone)/winPointsText"));
            Assert.Equal("180", Text("ReportDetailsItem(Clone)/unclaimText"));
            Assert.Equal("-160", Text("ReportDetailsItem(Clone)/netText"));

            Console("click PrintReportButton");
            var report = Printed("From Date : " + from, since);
            Assert.Contains("Sample Club", report);
            Assert.Contains("Retailer Name : demo", report);
            Assert.Contains("Win Point : 180", report);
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
            Assert.Equal("180", Text("m_WonAmount"));
            Assert.Equal("7", Text("m_TicketDetailResult"));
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
            WaitFor(() => !Active("cancelTicketMessageBox"), 3);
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
            var id = Ticket(("2", 15), ("9", 25));
            SelectRow(id);
            var since = DateTime.UtcNow;
            Console("click ReprintButton");
            var ticket = Printed("Ticket ID: " + id, since);
            Assert.Contains("Total Point: 40", ticket);
            Assert.Matches(@"2\s+15\s+9\s+25", ticket);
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
            WaitFor(() => Text("m_Coins") == "10160.00", 5);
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
            WaitFor(() => Text("m_Coins") == "10230.00", 5);
            Assert.DoesNotContain("\"claimed\":false", Get("/standin/state"));
        }

        [Fact]
        public void CloseGoesBackToTheMainMenu()
        {
            Open();
            Console("click m_CloseButton");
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
