using System;
using System.Linq;
using System.Threading;
using DusKaDum;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class DusKaDumTests
    {
        const string DemoId = "64a1f0c2e4b0a1b2c3d4e501", Player2Id = "64a1f0c2e4b0a1b2c3d4e502";

        /// <summary>Logs in and opens DusKaDum from the menu; another of its scenes is then loaded
        /// as its build would start it.</summary>
        static void Open(string scene = "DusKaDum")
        {
            OpenGame("DusKaDum");
            if (scene != "DusKaDum")
            {
                Player.Run(() => SceneManager.LoadScene(scene));
                WaitFor(() => Console("scene") == scene, 5);
            }
            WaitFor(() => !Active("Loader") && Text("m_TimerText") != "", 10);
        }

        static void Do(string command) => Assert.Equal("", Console(command));
        static bool Active(string name) => Player.Run(() => { try { return PlayerConsole.Find(name).activeInHierarchy; } catch (Exception) { return false; } });
        static bool Interactable(string name) => Player.Run(() => PlayerConsole.Find(name).GetComponent<Selectable>().interactable);
        static string Stake(int box) => Text("Bet" + box + "/Text (TMP)");
        static string Coins() => Text("DusKaDumPlayerData/m_Coins");

        /// <summary>The user's DusKaDum tickets on the server, newest first.</summary>
        static JArray Tickets() => (JArray)JObject.Parse(Get("/api/app/tickets?id=" + DemoId + "&limit=10&gameId=duskadum"))["data"];
        static string Balance() => (string)JObject.Parse(Get("/api/app/getBalance?id=" + DemoId))["balance"];

        /// <summary>Bets the chip on the boxes and submits them; the new ticket's id.</summary>
        static string Submit(string chip, params int[] boxes)
        {
            int before = Tickets().Count;
            Do("click Chip" + chip);
            foreach (var box in boxes) Do("click Bet" + box);
            Do("click m_BetButton");
            var end = DateTime.UtcNow.AddSeconds(5);
            while (Tickets().Count == before)
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("no ticket");
                Thread.Sleep(100);
            }
            return (string)Tickets()[0]["ticketid"];
        }

        /// <summary>Ends the round in a few seconds with the given result (the server stand-in's own
        /// path), and has the game read the timer again, as it does on loading or resuming.</summary>
        static void EndRoundWith(string drawno, int booster)
        {
            Post("/standin/endround", "{\"gameId\":\"duskadum\",\"drawno\":\"" + drawno + "\",\"booster\":" + booster + "}");
            Player.Run(() => ApiHandler.Instance.GetTimer());
        }

        /// <summary>Waits for the round's close (bets locked) and its draw (bets open again).</summary>
        static void WaitForTheDraw()
        {
            WaitFor(() => !Interactable("m_BetButton"), 5);
            WaitFor(() => Interactable("m_BetButton"), 10);
        }

        [Fact]
        public void AChipSetsTheStakeAndLightsItsGlow_ABoxShowsItsStake()
        {
            Open();
            Assert.Matches(@"^\d\d:\d\d$", Text("m_TimerText"));
            Do("click Chip100");
            Assert.True(Active("Chip100/Glow"));
            Assert.False(Active("Chip10/Glow"));
            Do("click Bet3");
            Do("click Bet3");
            Do("click Chip20");
            Do("click Bet12");
            Assert.Equal("200", Stake(3));
            Assert.Equal("20", Stake(12));
            Assert.Equal("220", Text("m_TotalBetPlaced"));
            Assert.Equal("9780.00", Coins());
        }

        [Fact]
        public void ABoxHoldsAtMost10000_AndAChipAboveTheCoinsShowsNotEnoughCoins()
        {
            Open();
            // 5000 more points from player2, then back to the game through the menu.
            Post("/api/app/transfer", "{\"receiverId\":\"demo\",\"id\":\"" + Player2Id + "\",\"amount\":\"5000\",\"password\":\"pass123\"}");
            var receivable = (string)JObject.Parse(Get("/api/app/receivables?id=" + DemoId))["data"][0]["_id"];
            Post("/api/app/receive", "{\"id\":\"" + DemoId + "\",\"receiveData\":[\"" + receivable + "\"]}");
            Do("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
            Do("click DusKaDum");
            WaitFor(() => Console("scene") == "DusKaDum" && Coins() == "15000.00", 10);

            Do("click Chip1000");
            for (int i = 0; i < 11; i++) Do("click Bet1");
            Assert.Equal("10000", Stake(1));
            Assert.Equal("5000.00", Coins());
            Assert.False(Active("m_NotEnoughCoins"));
            for (int i = 0; i < 5; i++) Do("click Bet2");
            Do("click Bet3");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Stake(3));
            Assert.Equal("0.00", Coins());
        }

        [Fact]
        public void ARightClickTakesABoxBack_RefundingItForEachAdvanceDraw()
        {
            Open();
            Do("click m_AdvanceDrawButton");
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<AdvanceDrawItem>().Length) > 0, 5);
            Do("type selectCountInput 3");
            Do("click m_AdvanceDrawCloseButton");
            Do("click Bet1");
            Assert.Equal("30", Text("m_TotalBetPlaced"));
            Assert.Equal("9970.00", Coins());
            Player.Run(() => PlayerConsole.Find("Bet1").GetComponent<BetAmount>()
                .OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }));
            Assert.Equal("", Stake(1));
            Assert.Equal("10000.00", Coins());
            Assert.Empty(Player.Run(() => BetManager.Instance.playerBets));
        }

        [Fact]
        public void ClearReturnsEveryStake()
        {
            Open();
            Do("click Bet1");
            Do("click Bet2");
            Do("click m_ClearButton");
            Assert.Equal("", Stake(1));
            Assert.Equal("", Stake(2));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal("10000.00", Coins());
        }

        [Fact]
        public void DoubleAddsEveryStakeAgain()
        {
            Open();
            Do("click Chip20");
            Do("click Bet1");
            Do("click Bet12");
            Do("click m_DoubleButton");
            Assert.Equal("40", Stake(1));
            Assert.Equal("40", Stake(12));
            Assert.Equal("80", Text("m_TotalBetPlaced"));
            Assert.Equal("9920.00", Coins());
        }

        [Fact]
        public void RebetPutsTheLastTicketsStakesBack_WithoutTakingCoins()
        {
            Open();
            Submit("50", 1, 12);
            Assert.Equal("9900.00", Coins());
            Do("click m_RebetButton");
            Assert.Equal("50", Stake(1));
            Assert.Equal("50", Stake(12));
            Assert.Equal("100", Text("m_TotalBetPlaced"));
            Assert.Equal("9900.00", Coins());
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void BuyingSendsTheBoardAsATicketAndPrintsIt()
        {
            var since = DateTime.Now;
            Open();
            Do("click Chip100");
            Do("click Bet3");
            var id = Submit("20", 7, 7);
            Assert.Equal("", Stake(3));
            Assert.Equal("140", (string)Tickets()[0]["playpoints"]);
            Assert.Equal("9860", Balance());

            var pdf = Printed.Wait(since, 1, "Ticket ID: " + id);
            var text = Printed.Text(pdf);
            Assert.Contains("Game Name: Dus Ka Dum", text);
            Assert.Contains("Game ID: duskadum", text);
            Assert.Contains("Total Point: 140", text);
            Assert.Matches(@"3\s+100\s+7\s+40", text);
            Assert.True(Printed.HasImage(pdf));
        }

        [Fact]
        public void BuyingWithAnEmptyBoardIsRefusedByTheServer()
        {
            Open();
            Do("click m_BetButton");
            Thread.Sleep(1000);
            Assert.Empty(Tickets());
            Assert.Equal("10000", Balance());
        }

        [Fact]
        public void AdvanceDrawsBookTheBoardOnEachChosenDraw_AndPrintATicketEach()
        {
            var since = DateTime.Now;
            Open();
            Do("click m_AdvanceDrawButton");
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<AdvanceDrawItem>().Length) > 0, 5);
            Do("toggle selectAllToggle on");
            int open = Player.Run(() => UIManager.Instance.advanceDrawTotal);
            Assert.True(open > 20);
            Do("toggle selectAllToggle off");
            Do("type selectCountInput 2");
            Do("click Bet5");
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            Submit("10");
            WaitFor(() => Tickets().Count == 2, 5);
            Assert.Equal("9980", Balance());
            var rounds = JObject.Parse(Get("/standin/state"))["tickets"].Where(t => (string)t["gameId"] == "duskadum").Select(t => (string)t["roundId"]).Distinct();
            Assert.Equal(2, rounds.Count());
            foreach (var t in Tickets()) Printed.Wait(since, 1, "Ticket ID: " + (string)t["ticketid"]);
            WaitFor(() => Player.Run(() => UIManager.Instance.advanceDrawTotal) == 0, 5);
        }

        [Fact]
        public void TheRoundRunsFromTheTimerToItsResult_AndTheWinningTicketIsClaimedByItsBarcode()
        {
            Open();
            var id = Submit("100", 4);
            // A stake left on the board when bets close is dropped without a refund.
            Do("click Bet8");
            EndRoundWith("4", 2);
            WaitFor(() => !Interactable("m_BetButton"), 5);
            Assert.False(Interactable("Bet4"));
            Assert.False(Interactable("cancelTicketButton"));
            Assert.Equal("", Stake(8));
            Assert.Equal("9800.00", Coins());

            WaitFor(() => Interactable("m_BetButton"), 10);
            Assert.True(Interactable("cancelTicketButton"));
            Assert.Equal("2200", Text("m_TotalWinAmount"));
            // The history strip's newest draw: its time and its result with the booster's icon.
            WaitFor(() => Player.Run(() => GameHistoryHandler.Instance.m_HistoryBaseParent_Result.Cast<Transform>()
                .Any(t => t.GetComponent<HistoryBase_Result>().m_Result.text == "4" && t.GetComponent<HistoryBase_Result>().m_Booster.gameObject.activeSelf)), 5);

            Do("type claimInputField " + id);
            Do("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal(id, Text("ApiHandler/m_TicketId"));
            Assert.Equal("4", Text("m_LuckyNumber"));
            Assert.Equal("2200", Text("m_WonPoins"));
            WaitFor(() => Coins() == "12100.00", 5);
            WaitFor(() => !Active("winClaimPopup"), 5);

            // The next round closes and draws as well.
            Submit("10", 1);
            EndRoundWith("2", 1);
            WaitForTheDraw();
            Assert.Equal("0", Text("m_TotalWinAmount"));
        }

        [Fact]
        public void ClaimingAnUnknownTicketShowsTheNoWinPopupForTwoSeconds()
        {
            Open();
            Do("type claimInputField 0000000000");
            Do("click claimButton");
            WaitFor(() => Active("noWinPopup"), 5);
            Assert.Equal("Invalid ticket id", Text("noWinMessageText"));
            WaitFor(() => !Active("noWinPopup"), 4);
        }

        [Fact]
        public void TheHomeClaimButtonClaimsEveryWinningTicket()
        {
            Open();
            Submit("10", 6);
            Submit("20", 6);
            Post("/standin/endround", "{\"gameId\":\"duskadum\",\"drawno\":\"6\",\"booster\":1}");
            Do("click m_AllClaimHomeButton");
            WaitFor(() => Coins() == (10000 - 30 + 330).ToString() + ".00", 5);
            Assert.Equal("0", Text("m_TotalWinAmount_Popup"));
            Assert.All(Tickets(), t => Assert.Equal("Claimed", (string)t["statusName"]));
        }

        [Fact]
        public void TheInfoPanelListsTheTicketsOfADateRange()
        {
            Open();
            var id = Submit("10", 1);
            Do("click m_InfoPanelButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Assert.Equal("Upcoming", Text("Ticket1/statusText"));
            Assert.Equal("DUSKADUM", Text("Ticket1/gameIdText"));
            Assert.False(Active("Ticket2"));

            Do("type m_FromHistoryDatePicker 2020-01-01");
            Do("type m_ToHistoryDatePicker 2020-01-31");
            Do("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("Ticket1"), 5);
            Do("click HistoryRefresh");
            WaitFor(() => Active("Ticket1"), 5);
            Do("click m_InfoPanelCloseButton");
            Assert.False(Active("infoPanel"));

            // The other info panel grows in and shrinks away.
            Do("click m_InfoButton");
            Assert.True(Active("m_InfoPanel"));
            Do("click m_InfoCloseButton");
            WaitFor(() => !Active("m_InfoPanel"), 2);
        }

        [Fact]
        public void TheInfoPanelsReportCoversADateRange_AndPrints()
        {
            var since = DateTime.Now;
            Open();
            Submit("100", 1, 12);
            Do("click m_InfoPanelButton");
            Do("click m_ResultDetails");
            WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "200", 5);

            Do("click PrintReportButton");
            var report = Printed.Text(Printed.Wait(since, 1, "Dream Casino", "Dus Ka Dum", "Sale Point"));
            Assert.Matches(@"Sale Point\s+: 200", report);
            Assert.Matches(@"Retailer Name\s+: demo", report);

            Do("type m_FromReportDatePicker 2020-01-01");
            Do("type m_ToReportDatePicker 2020-01-31");
            Do("click FetchWithSelectedDateReport");
            WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "0", 5);
        }

        [Fact]
        public void TheInfoPanelShowsASelectedTicketsDetails_CancelsIt_AndReprintsIt()
        {
            var since = DateTime.Now;
            Open();
            var id = Submit("100", 1, 2);
            Do("click m_InfoPanelButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Do("click Ticket1/selectButton");
            Do("click m_DetailsButton");
            WaitFor(() => Text("m_ticketIdText") == id && Active("m_PopUp"), 5);
            Assert.Equal("200", Text("m_PlayedAmount"));

            Do("click infoPanel/ReprintButton");
            Printed.Wait(since, 2, "Ticket ID: " + id);

            Do("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            WaitFor(() => Coins() == "10000.00" && Text("Ticket1/statusText") == "Cancelled", 5);
        }

        [Fact]
        public void TheInfoPanelClaimsASelectedWinningTicket_OrAllOfThem()
        {
            Open();
            var first = Submit("10", 9);
            Submit("20", 9);
            Post("/standin/endround", "{\"gameId\":\"duskadum\",\"drawno\":\"9\",\"booster\":1}");
            Do("click m_InfoPanelButton");
            WaitFor(() => Text("Ticket2/ticketIdText") == first, 5);
            Do("click Ticket2/selectButton");
            Do("click CalimTicketButton");
            WaitFor(() => Text("m_WonPoins") == "110", 5);
            Do("click AllClaimButton");
            WaitFor(() => Text("Ticket1/statusText") == "Claimed", 5);
            Assert.Equal((10000 - 30 + 330).ToString(), Balance());
        }

        [Fact]
        public void TheCancelPanelListsTheTickets_AndCancelsTheSelectedOne()
        {
            Open();
            var id = Submit("100", 1);
            Do("click m_CancelTicketButton");
            WaitFor(() => Text("CancelTicketRow(Clone)/TicketId") == id, 5);
            Assert.Equal("Upcoming", Text("CancelTicketRow(Clone)/ResultMessage"));
            Do("click m_SelectTicket");
            Do("click cancelTicketButton");
            WaitFor(() => Text("CancelTicketRow(Clone)/ResultMessage") == "Canceled", 5);
            WaitFor(() => Coins() == "10000.00", 5);
            Do("click m_CancelTicketCloseButton");
            Assert.False(Active("m_CancelTicketPanel"));
        }

        [Fact]
        public void TheReprintPanelPrintsTheChosenTicketAgain()
        {
            var since = DateTime.Now;
            Open();
            var id = Submit("10", 1);
            Printed.Wait(since, 1, "Ticket ID: " + id);
            Do("click m_ReprintTicketButton");
            WaitFor(() => Text("ReprintTicketRow(Clone)/TicketId") == id, 5);
            Do("click ReprintTicketRow(Clone)/ReprintButton");
            var pdf = Printed.Text(Printed.Wait(since, 2, "Ticket ID: " + id));
            Assert.Matches(@"1\s+10", pdf);
        }

        [Fact]
        public void TheResultPanelShowsTodaysResults_OrThoseOfAPickedDay()
        {
            Open();
            Do("click m_ResultButton");
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<GameResultItem>().Length) > 0, 5);
            var first = Player.Run(() => UnityEngine.Object.FindObjectsOfType<GameResultItem>()[0]);
            Assert.Matches(@"^\d\d:\d\d:\d\d [AP]M$", Player.Run(() => first.TimeText.text));
            Assert.Matches(@"^([1-9]|1[0-2])$", Player.Run(() => first.DrawnoText.text));
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("m_SelectedDate"));

            Do("type m_SingleDatePicker 2020-01-01");
            Do("click m_ResultPanel/FetchWithSelectedDate");
            WaitFor(() => Active("m_NoDataGameResult"), 5);
            Assert.Equal("2020-01-01", Text("m_SelectedDate"));
        }

        [Fact]
        public void TheAccountPanelShowsTheDaysSales_ForADateRange_AndPrintsItsSlips()
        {
            var since = DateTime.Now;
            Open();
            Submit("100", 1);
            Do("click m_AccountButton");
            WaitFor(() => Text("m_AccountPanel/playPointsText") == "100", 5);
            Assert.Equal("100", Text("AccountRow(Clone)/playPointsText"));

            Do("click PrintButtonCounterSale");
            var counter = Printed.Text(Printed.Wait(since, 1, "Dus Ka Dum", "Counter Sale"));
            Assert.Contains("Play : 100", counter);
            Do("click NetToPayButton");
            Do("click PrintButtonNetToPay");
            var net = Printed.Text(Printed.Wait(since, 1, "Dus Ka Dum", "Net To Pay", "Commission"));
            Assert.Matches(@"Net To Pay :\s+100", net);

            Do("type m_FromHistoryDatePicker 2020-01-01");
            Do("type m_ToHistoryDatePicker 2020-01-02");
            Do("click m_AccountPanel/FetchWithSelectedDate");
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
            Open("DusKaDam_T");
            Do("click m_CloseButton");
            WaitFor(() => Console("scene") == "BraleTra_T", 5);
            Player.Run(() => SceneManager.LoadScene("DusKaDam_M"));
            WaitFor(() => Console("scene") == "DusKaDam_M", 5);
            Do("click m_CloseButton");
            WaitFor(() => Console("scene") == "BraleTra_M", 5);
        }

        [Fact]
        public void ALoginOnAnotherDeviceSendsThisOneBackToTheLogin()
        {
            Open();
            // Without the menu's socket check, which would send the player to its own login first.
            Player.Run(() => UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<SocketIOManager>().gameObject));
            Post("/api/app/login", "{\"username\":\"demo\",\"password\":\"demo123\",\"deviceId\":\"another-device\"}");
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login_E", 5);
        }
    }
}
