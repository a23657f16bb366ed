/*
 * Runs Lucky12Fruit's own table rules through the player console on twelve fruits. It covers chip
 * bets, group buttons that bet the chosen chip on every fruit of their group, right-click refunds,
 * a printed ticket, bets closing before the draw, the ring stopping on the drawn fruit, and
 * claims. Checks shared with other chip-board games come from ChipBoardGame, which this class
 * configures through its constructor's arguments. This class supplies where the last ticket's id
 * and the report title are read.
 */
using System;
using System.Linq;
using System.Threading;
using Lucky12Fruit;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>Lucky12Fruit's jobs, from the main menu, on the server and printer stand-ins; those
    /// it does as FunTarget does are ChipBoardGame's.</summary>
    public class Lucky12FruitTests : ChipBoardGame
    {
        public Lucky12FruitTests() : base("Lucky12Fruit", "lucky12fruit", "Fruit_", 11, "m_CloseButton2") { }

        /// <summary>
        /// The last ticket's id is taken as the barcode text held by the UIManager's generator.
        /// </summary>
        protected override string LastTicket() => Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText);
        /// <summary>
        /// This is a regular expression: \s+ lets the printed report pad the colon with any run of
        /// spaces.
        /// </summary>
        protected override string ReportTitle => @"Game Name\s+: Lucky 12 Fruit";

        [Fact]
        public void AChipBetsOnAFruit_AGroupSlotBetsItOnEachFruitOfItsGroup()
        {
            Open();
            // The 10 is chosen at the start: it grows for half a second.
            Thread.Sleep(600);
            Assert.Equal(1.1f, Player.Run(() => PlayerConsole.Find("Bet10").transform.localScale.x), 3);
            // Worked: the 10 chip puts 10 on Fruit_5. With 50 picked, the odd group adds 50 to
            // each of six odd fruits (300) and the jacks group adds 50 to each of its four (200).
            // Fruit 1 is in both groups and so holds 100, fruit 5 holds 60, the total is 10 + 300
            // + 200 = 510 and the balance is 9490.
            Console("click Fruit_5");
            Console("click Bet50");
            Console("click AllOddBet");
            Console("click AllJacksBet");
            Assert.Equal("60", Chips("Fruit_5"));
            Assert.Equal("100", Chips("Fruit_1"));
            Assert.Equal("50", Chips("Fruit_2"));
            Assert.Equal("50", Chips("Fruit_11"));
            Assert.Equal("", Chips("Fruit_6"));
            Assert.Equal("510", Text("m_TotalBetPlaced"));
            Assert.Equal("9490.00", Text("m_Coins"));
            // The newly picked 50 chip grows past 1.09 while the 10 chip shrinks back to 1.
            WaitFor(() => Player.Run(() => PlayerConsole.Find("Bet50").transform.localScale.x) > 1.09f, 2);
            Assert.Equal(1f, Player.Run(() => PlayerConsole.Find("Bet10").transform.localScale.x), 2);
        }

        [Fact]
        public void AFruitTakesAtMost10000_AndAChipOrGroupBeyondTheCoinsShowsNotEnoughCoins()
        {
            // The chip and the group, at 1000 for each fruit, cost more than the 5000 left.
            // Nothing is placed and the balance is untouched.
            OpenAndFillSlot1();
            Console("click Bet1000");
            Console("click AllEvenBet");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Chips("Fruit_2"));
            Assert.Equal("5000.00", Text("m_Coins"));
        }

        [Fact]
        public void RightClickClearsOneFruitForARefund_DoubleAndClearAll_RebetPutsTheLastTicketBack()
        {
            Open();
            Console("click Fruit_3");
            Console("click Fruit_3");
            Console("click Fruit_4");
            // The right click takes back only Fruit_4's 10. The two clicks on Fruit_3 stay, so 20
            // is on the table and the balance is 10000 − 20 = 9980.
            Console("click Fruit_4 right");
            Assert.Equal("", Chips("Fruit_4"));
            Assert.Equal("20", Chips("Fruit_3"));
            Assert.Equal("9980.00", Text("m_Coins"));
            DoubleClearAndRebet(20);
        }

        [Fact]
        public void PrintSendsTheBet_TheBalanceFallsAndTheTicketPrintsEachFruitsAmountAndTheBarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Assert.Equal("Print", Text("m_BetButton/Text (TMP)"));
            // This puts 100 on fruit 2 and 50 on fruit 12, 150 in all. The balance falls from
            // 10000 to 9850, first in Coins() and then on screen.
            var ticket = Submit("Bet50", "Fruit_2", "Fruit_2", "Fruit_12");
            Assert.Equal(9850f, Coins());
            WaitFor(() => Text("m_Coins") == "9850.00", 5);

            var text = Printed("Ticket ID: " + ticket, since);
            Assert.Contains("Game Name: Lucky 12 Fruit", text);
            AssertTicket(text, ticket, 150);
            // Each fruit is its icon; with no icon image the printer writes its number, a little
            // above its amount.
            Assert.Matches(@"2\s+12\s+100\s+50", text);
        }

        [Fact]
        public void TheRoundClosesBetsNearItsEnd_TheRingStopsOnTheServersFruitAndShowsTheWin()
        {
            // As the timer's range of 12 to 17 shows, this round ends within 17 s, with fruit 5
            // drawn.
            Open(17, "5");
            var drawBefore = Text("m_NextDrawTimeText");
            Assert.InRange(int.Parse(Text("m_TimerText")), 12, 17);
            Submit("Bet10", "Fruit_5");
            // A bet left on the board when bets close is lost, not refunded.
            Console("click Fruit_8");
            // The balance reads 9980 because both the 10 sent on fruit 5 and the 10 left unsent on
            // fruit 8 are off it.
            Assert.Equal("9980.00", Text("m_Coins"));

            // Bets close before the round ends: the fruit locks and its unsent chip disappears.
            // The balance stays 9980, so that 10 is not refunded.
            WaitFor(() => !Interactable("Fruit_8"), 10);
            Assert.Equal("", Chips("Fruit_8"));
            Assert.Equal("9980.00", Text("m_Coins"));
            Assert.False(Interactable("AllOddBet"));

            // At zero the light runs round the ring and stops on the fifth fruit: 10 × 11 won.
            WaitFor(() => Text("m_TotalWinAmount") == "110", 20);
            // Exactly one slot glow is lit, and it is the fifth.
            Assert.Equal(new[] { "SlotGlow5" }, Player.Run(() => UIManager.Instance.m_LuckyFruitAnim.m_SlotGlows.Where(g => g.activeSelf).Select(g => g.name).ToArray()));
            WaitFor(() => Text("SpecialHistoryCard(Clone)/m_WinNumber") == "5" && Text("m_NextDrawTimeText") != drawBefore, 5);
            Assert.True(Interactable("Fruit_8"));
            // A new round has begun, with its timer back between 80 and 90.
            Assert.InRange(int.Parse(Text("m_TimerText")), 80, 90);
        }

        [Fact]
        public void WithoutAPrinterTheHomeClaimAllTakesAnUntakenWinAsTheTakeButtonDoes()
        {
            // The device is marked as mobile before the game opens, which is the case the test
            // name calls without a printer.
            Open(onMenu: () => Player.Run(() => DeviceCheck.Instance.isMobile = true));
            Console("click Fruit_6");
            Console("click m_BetButton");
            WaitFor(() => Coins() == 9990f, 5);
            EndRoundWith("6", 1, 0);
            // This round's bet, sent from another terminal, comes back on the table at its stake.
            Ticket(("4", 20));
            Reopen("m_CloseButton2");
            WaitFor(() => Active("m_TakeWinPopUp") && Chips("Fruit_4") == "20", 5);
            Console("click AllClaimHomeButton");
            // Worked: 10000 − 10 on fruit 6 − 20 on fruit 4 leaves 9970. The claim adds the
            // winning 10 on fruit 6 at Pays per point.
            WaitFor(() => Text("m_Coins") == (9970 + 10 * Pays) + ".00", 5);
            Assert.False(Active("m_TakeWinPopUp"));
            Assert.False(Interactable("m_TakeButton"));
            Assert.True(Interactable("Fruit_1"));
            // As Take does, the claim takes the paid bet off the table: Clear gives nothing back.
            WaitFor(() => Chips("Fruit_4") == "", 1);
            Console("click m_ClearButton");
            Assert.Equal((9970 + 10 * Pays) + ".00", Text("m_Coins"));
        }

        [Fact]
        public void AWinningTicketPaysByItsIdOrFromTheHistory_ALosingAUsedOrUnknownOneShowsTheServersMessage()
        {
            Open();
            // The stakes are 10 + 10 + 100 = 120, leaving 9880. With fruit 4 drawn, the two
            // tickets on fruit 4 win and the one on fruit 6 loses.
            var win = Submit("Bet10", "Fruit_4");
            var lose = Submit("Bet10", "Fruit_6");
            var listed = Submit("Bet100", "Fruit_4");
            EndRoundWith("4", 1, 7);

            ClaimByIdThenRefused(win, lose);
            // 9880 plus the first ticket's 10 × 11 = 110 gives 9990; the losing ticket adds
            // nothing.
            Assert.Equal(9990f, Coins());

            WaitFor(() => !Active("noWinPopup"), 5);
            SelectRow(listed);
            Console("click CalimTicketButton");
            WaitFor(() => Active("winClaimPopup"), 5);
            // The listed ticket's 100 × 11 = 1100 brings 9990 to 11090.
            Assert.Equal(11090f, Coins());
            WaitFor(() => Text("m_Coins") == "11090.00", 5);
        }
    }
}
