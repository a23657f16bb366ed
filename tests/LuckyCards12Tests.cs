using System;
using System.Linq;
using System.Threading;
using LuckyCards12;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class LuckyCards12Tests : CardGame
    {
        public LuckyCards12Tests() : base("LuckyCards12", "8S8FZ5CDJEOH") { }

        [Fact]
        public void AChipPicksTheStakeAndEachClickStakesItOnTheCard()
        {
            Open();
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
            Console("click Chip50");
            Console("click Bet_JH");
            Console("click Bet_JH");
            Console("click Bet_QS");
            Assert.Equal(50f, Player.Run(() => BetManager.Instance.currentBetAmount));
            Assert.Equal("100", Stake("JH"));
            Assert.Equal("50", Stake("QS"));
            Assert.Equal("150", Text("m_TotalBetPlaced"));
            Assert.Equal("9850.00", Text("m_Coins"));
            WaitFor(() => Player.Run(() => GameObject.Find("Chip50").transform.localScale.x) > 1.05f, 2);
        }

        [Fact]
        public void ASpotTakesNoMoreThan10000AndNoStakeGoesPastTheBalance()
        {
            OpenAfter(() => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Console("click Chip1000");
            for (int i = 0; i < 11; i++) Console("click Bet_JH");
            Assert.Equal("10000", Stake("JH"));
            Assert.Equal("5000.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));
            for (int i = 0; i < 5; i++) Console("click Bet_QS");
            Assert.Equal("0.00", Text("m_Coins"));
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
            Assert.Equal(new[] { "10", "10", "20" }, new[] { "JH", "QH", "KH" }.Select(Stake));
            Assert.Equal("70", Text("m_TotalBetPlaced"));
            Assert.Equal("9930.00", Text("m_Coins"));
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
            Assert.Equal("9960.00", Text("m_Coins"));
            Assert.Equal("40", Text("m_TotalBetPlaced"));
            Console("click m_ClearButton");
            WaitFor(() => Stake("QS") == "", 1);
            Assert.Equal("", Stake("KC"));
            Assert.Equal("10000.00", Text("m_Coins"));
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
            for (int i = 0; i < 5; i++) Console("click Bet_KD");
            Console("click m_DoubleButton");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("5000", Stake("KD"));
            Assert.Equal("5400", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void PrintSendsTheStakesAndPrintsTheTicketWithItsBarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            var id = Print("10", "Bet_JH", "Bet_JH", "AllQueensBet");
            var ticket = Stored(id);
            Assert.Equal(60, (int)ticket["playpoints"]);
            Assert.Equal(new[] { "JH:20", "QH:10", "QS:10", "QD:10", "QC:10" }, ticket["draws"].Select(d => (string)d["drawno"] + ":" + (int)d["drawtotal"]));
            Assert.Equal("{\"balance\":9940}", Balance());
            // Printing clears the table without a refund: the stakes are on the ticket.
            Assert.Equal("", Stake("JH"));
            Assert.Equal("9940.00", Text("m_Coins"));
            Assert.True(Interactable("m_RebetButton"));

            var text = Pdf("Ticket ID: " + id, since);
            Assert.Contains("Game Name: Lucky Card 12", text);
            Assert.Contains("Terminal: demo", text);
            Assert.Contains("Game ID: " + GameId, text);
            Assert.Contains("Total Point: 60", text);
            Assert.Matches(@"Draw Time: \d\d:\d\d:\d\d [AP]M", text);
            Assert.Equal(new[] { "20", "10", "10", "10", "10" }, Amounts(text));
            foreach (var card in new[] { "JH", "QH", "QS", "QD", "QC" }) Assert.Contains(card, text);
            Assert.Contains("image 512 128", text);
            Assert.Equal(id, Barcode(id));
        }

        /// <summary>The amounts in a printed ticket's card table, in the order printed.</summary>
        static string[] Amounts(string ticket) =>
            ticket.Split(new[] { "Card Amt Card Amt" }, StringSplitOptions.None)[1].Split('-')[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(t => t.All(char.IsDigit)).ToArray();

        [Fact]
        public void RebetPutsTheLastPrintedStakesBack()
        {
            Open();
            Print("10", "Bet_JH", "Bet_KC", "Bet_KC");
            Console("click m_RebetButton");
            Assert.Equal("10", Stake("JH"));
            Assert.Equal("20", Stake("KC"));
            Assert.Equal("9940.00", Text("m_Coins"));
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void TheRoundRunsFromTheServersTimerToTheWheelsResultAndItsWin()
        {
            Open(18, "JH", 2);
            Assert.InRange(int.Parse(Text("m_TimerText")), 14, 18);
            Print("10", "Bet_JH");
            Console("click Bet_QS");
            // At 11 s the stakes not sent are cleared and the table locks.
            WaitFor(() => int.Parse(Text("m_TimerText")) <= 10, 10);
            Assert.Equal("", Stake("QS"));
            Assert.False(Interactable("m_BetButton"));
            Assert.False(Interactable("Bet_JH"));
            Assert.False(Interactable("CancelTicketButton"));

            var roulette = Player.Run(() => UIManager.Instance.roulette);
            WaitFor(() => roulette.m_CardName.gameObject.activeSelf, 20);
            Assert.Same(roulette.m_Jack, roulette.m_CardName.sprite);
            Assert.Same(roulette.m_Heart, roulette.m_CardType.sprite);
            Assert.True(roulette.m_BoosterImage.gameObject.activeSelf);
            Assert.Same(roulette.m_BossterSprites[0], roulette.m_BoosterImage.sprite);
            Assert.Equal(30f, Player.Run(() => roulette.Out.transform.eulerAngles.z), 1);
            Assert.Equal(300f, Player.Run(() => roulette.In.transform.eulerAngles.z), 1);
            // 10 on the card at 11 times, doubled by the booster.
            WaitFor(() => Text("m_TotalWinAmount") == "220", 5);
            Assert.True(Interactable("m_BetButton"));
            WaitFor(() => Player.Run(() => GameObject.Find("LastResult(Clone)").GetComponent<HistoryBase_Special>().m_CardName.sprite == UIManager.Instance.name_J), 5);
            WaitFor(() => int.Parse(Text("m_TimerText")) > 80, 5);
        }

        [Fact]
        public void ClaimingATicketByItsIdPaysAWinAndShowsWhyAnotherPaysNothing()
        {
            Open();
            var won = Print("10", "Bet_JH");
            var lost = Print("10", "Bet_QS");
            EndRoundWith("JH", 1, 0);
            Console("type claimInputField " + won);
            Console("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 110 points", Text("winClaimMessageText"));
            Assert.Equal("", Player.Run(() => UIManager.Instance.claimInputManager.claimInputField.text));
            WaitFor(() => Text("m_Coins") == "10090.00", 5);
            WaitFor(() => !Active("winClaimPopup"), 5);

            Console("type claimInputField " + lost);
            Console("click claimButton");
            WaitFor(() => Active("noWinPopup"), 5);
            Assert.Equal("Better luck next time! This ticket did not win", Text("noWinMessageText"));
            Console("click claimButton");
            Assert.Equal("Please enter a valid ticket ID and make sure you're logged in.", Text("noWinMessageText"));
        }

        [Fact]
        public void WithoutAPrinterTheBetStaysUntilTheDrawAndTheWinIsTaken()
        {
            OpenAfter(() =>
            {
                Player.Run(() => DeviceCheck.Instance.isMobile = true);
                EndRoundWith("JH", 1, 16);
            });
            Assert.Equal("Bet", Text("m_BetButton/Text (TMP)"));
            Assert.False(Active("claimInputField"));
            Console("click Chip10");
            Console("click Bet_JH");
            Console("click m_BetButton");
            WaitFor(() => StoredTickets().Length == 1, 5);
            Assert.Equal("10", Stake("JH"));
            Assert.False(Interactable("Bet_QS"));

            WaitFor(() => Active("m_TakeWinPopUp"), 25);
            Assert.Equal("110", Text("m_TotalWinAmount_Popup"));
            WaitFor(() => Text("m_WinNumber") == "JH", 5);
            Assert.True(Interactable("m_TakeButton"));
            Assert.False(Interactable("m_BetButton"));
            Console("click m_TakeButton");
            Assert.False(Active("m_TakeWinPopUp"));
            Assert.True(Interactable("m_BetButton"));
            WaitFor(() => Text("m_TotalWinAmount") == "0", 5);
            WaitFor(() => Text("m_Coins") == "10100.00", 5);
            Assert.True((bool)StoredTickets()[0]["claimed"]);
        }

        [Fact]
        public void TheInfoPanelListsTheDaysTicketsAndNoneForAnEarlierRange()
        {
            Open();
            var first = Print("10", "Bet_JH");
            var second = Print("50", "Bet_QS");
            OpenInfoPanel(second);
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
            var text = Pdf("Lukcy 12 Card", since);
            Assert.Contains("Retailer Name : demo", text);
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
            Assert.Equal("110", Text("m_WonAmount"));
            Assert.True(Player.Run(() => ApiHandler.Instance.cardNameImage.sprite == UIManager.Instance.name_J && ApiHandler.Instance.cardTypeImage.sprite == UIManager.Instance.type_H));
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
            Assert.Equal("{\"balance\":9990}", Balance());
        }

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            Open();
            var id = Print("10", "Bet_JH", "Bet_KC", "Bet_KC");
            Printed("Ticket ID: " + id, DateTime.UtcNow.AddSeconds(-5));
            OpenInfoPanel(id);
            Console("click Row0/selectButton");
            var since = DateTime.UtcNow.AddSeconds(1);
            Thread.Sleep(1000);
            Console("click ReprintButton");
            var text = Pdf("Ticket ID: " + id, since);
            Assert.Contains("Total Point: 30", text);
            Assert.Equal(new[] { "10", "20" }, Amounts(text));
            Assert.Contains("image 512 128", text);
            Assert.Equal(id, Barcode(id));
        }

        [Fact]
        public void ClaimAllPaysEveryWinningTicketFromThePanelAndFromTheTable()
        {
            Open();
            var a = Print("10", "Bet_JH");
            var b = Print("10", "Bet_JH", "Bet_QS");
            EndRoundWith("JH", 1, 0);
            OpenInfoPanel(b);
            Console("click AllClaimButton");
            WaitFor(() => Text("m_Coins") == "10190.00", 5);
            Assert.True((bool)Stored(a)["claimed"] && (bool)Stored(b)["claimed"]);
            WaitFor(() => Text("Row0/statusText") == "Claimed", 5);
            Console("click m_InfoCloseButton");

            Print("10", "Bet_KD");
            EndRoundWith("KD", 1, 0);
            Console("click ClaimAllButton");
            WaitFor(() => Text("m_Coins") == "10290.00", 5);
            Assert.Equal("0", Text("m_TotalWinAmount"));
        }

        [Fact]
        public void CloseGoesBackToTheMainMenu()
        {
            Open();
            Console("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void ALoginOnAnotherDeviceShowsThePopupAndGoesBackToTheLoginScreen()
        {
            Open();
            LogInElsewhere();
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == "Login", 5);
        }
    }
}
