/*
 * Drives the FunTarget scene through console clicks and keystrokes on named objects, then checks
 * the chip stakes, balance, printed tickets, the round's wheel and claims. Values shown in the
 * scene are read with Text, Chips and Active. Anything inside Unity objects is read through
 * Player.Run. Steps shared with the other chip-board game, such as Open, Submit, EndRoundWith and
 * the claim and rebet checks, come from ChipBoardGame.
 */
using System;
using FunTarget;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>FunTarget's jobs, from the main menu, on the server and printer stand-ins; those it
    /// does as Lucky12Fruit does are ChipBoardGame's.</summary>
    public class FunTargetTests : ChipBoardGame
    {
        /// <summary>
        /// Cell names carry the "Number_" prefix used throughout, so the number 3 is the object
        /// Number_3.
        /// </summary>
        public FunTargetTests() : base("FunTarget", "wbzegyzA", "Number_", 9, "m_CloseButton") { }

        /// <summary>
        /// The barcode text is read on the player side. The tests wait until it differs from
        /// 1234567890 to know that a new ticket was issued.
        /// </summary>
        protected override string LastTicket() => Player.Run(() => UIManager.Instance.barcodeGenerator.barcodeText);

        [Fact]
        public void AChipBetsOnANumberByClickAndByItsKey()
        {
            Open();
            Console("click Bet10");
            Console("click Number_3");
            Console("key Alpha3");
            Console("click Bet5");
            Console("key Keypad0");
            // Bet10 on Number_3, once by click and once by Alpha3, makes 20. Bet5 then Keypad0
            // puts 5 on Number_0, so the total is 25 and the balance is 10000 − 25 = 9975. The key
            // bet is waited for rather than asserted at once.
            WaitFor(() => Chips("Number_0") == "5", 2);
            Assert.Equal("20", Chips("Number_3"));
            Assert.Equal("25", Text("m_TotalBetPlaced"));
            Assert.Equal("9975.00", Text("m_Coins"));
            // The chosen chip glows.
            Assert.Equal(1.1f, Player.Run(() => PlayerConsole.Find("Bet5").transform.localScale.x), 3);
            Assert.Equal(1f, Player.Run(() => PlayerConsole.Find("Bet10").transform.localScale.x), 3);
        }

        [Fact]
        public void ANumberTakesAtMost10000_AndAChipBeyondTheCoinsShowsNotEnoughCoins()
        {
            // demo holds more than one number's limit.
            OpenAndFillSlot1();
            // With the coins used up, the chip on Number_3 shows the message, places nothing and
            // leaves the balance at 0.00.
            Console("click Number_2");
            Console("click Number_3");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Chips("Number_3"));
            Assert.Equal("0.00", Text("m_Coins"));
        }

        [Fact]
        public void UndoTakesBackTheLastChipFirst_DoubleAndClear_RebetPutsTheLastTicketBack()
        {
            Open();
            Console("click Bet10");
            Console("click Number_3");
            Console("click Bet5");
            Console("click Number_3");
            Console("click Number_7");
            // Undo works newest first: Number_7's 5 goes, then Number_3's second 5, leaving 10 and
            // a balance of 10000 − 10 = 9990.
            Console("click cancelLastBetButton");
            Assert.Equal("", Chips("Number_7"));
            Console("click cancelLastBetButton");
            Assert.Equal("10", Chips("Number_3"));
            Assert.Equal("9990.00", Text("m_Coins"));
            DoubleClearAndRebet(10);
        }

        [Fact]
        public void UndoAfterARebetOnTheSameNumberTakesBackOnlyTheLastChip()
        {
            Open();
            Submit("Bet10", "Number_3");
            Console("click Bet5");
            Console("click Number_3");
            // Rebet adds the submitted ticket's 10 to the fresh 5 for 15. Undo then removes only
            // the 5 chip, leaving 10 in total.
            Console("click m_RebetButton");
            Assert.Equal("15", Chips("Number_3"));
            Console("click cancelLastBetButton");
            Assert.Equal("10", Chips("Number_3"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void EnterSubmitsTheBet_TheBalanceFallsAndTheTicketPrintsWithItsNumbersAndBarcode()
        {
            Open();
            var since = DateTime.UtcNow;
            Console("click Bet10");
            Console("click Number_3");
            Console("click Bet50");
            Console("click Number_0");
            Console("key Return");
            // Return sends the bet. The ticket id is known only once the barcode text changes.
            WaitFor(() => LastTicket() != "1234567890", 5);
            var ticket = LastTicket();
            // 10 on 3 plus 50 on 0 takes 60, so the balance is 10000 − 60 = 9940.
            Assert.Equal(9940f, Coins());
            WaitFor(() => Text("m_Coins") == "9940.00", 5);

            var text = Printed("Ticket ID: " + ticket, since);
            Assert.Contains("Game Name: Fun Target", text);
            AssertTicket(text, ticket, 60);
            Assert.Matches(@"Draw Time: \d\d:\d\d:\d\d [AP]M", text);
            // The ticket lists each number followed by its stake.
            Assert.Matches(@"3\s+10\s+0\s+50", text);
        }

        [Fact]
        public void TheRoundClosesBetsNearItsEnd_StopsTheWheelOnTheServersResultAndShowsTheWin()
        {
            // The timer check shows about 17 s are left, and the wheel below rests on 3.
            Open(17, "3");
            var drawBefore = Text("m_NextDrawTimeText");
            Assert.InRange(int.Parse(Text("m_TimerText")), 12, 17);
            Submit("Bet10", "Number_3");
            // A bet left on the board when bets close is lost, not refunded.
            Console("click Number_5");
            // Two 10 chips are taken on placing: 10000 − 20 = 9980. The unsent one on Number_5 is
            // cleared when bets close, and the balance stays at 9980.
            Assert.Equal("9980.00", Text("m_Coins"));

            WaitFor(() => !Interactable("Number_5"), 10);
            Assert.Equal("", Chips("Number_5"));
            Assert.Equal("9980.00", Text("m_Coins"));
            Assert.False(Interactable("m_BetButton"));

            // The wheel turns 5 s after zero, then rests on the 3 and shows the win (10 × 9).
            WaitFor(() => Text("m_TotalWinAmount") == "90", 16);
            Assert.Equal(3, Player.Run(() => UIManager.Instance.roulette.GetWinNumber()));
            // The wheel's z angle rests at 360 − 290 = 70 degrees, within 1 degree.
            Assert.Equal(360f - 290f, Player.Run(() => UIManager.Instance.roulette.transform.eulerAngles.z), 1);
            WaitFor(() => Text("SpecialHistoryCard(Clone)/m_Result") == "3" && Text("m_NextDrawTimeText") != drawBefore, 5);
            Assert.True(Interactable("Number_5"));
            // The next round's timer restarts between 50 and 60.
            Assert.InRange(int.Parse(Text("m_TimerText")), 50, 60);
        }

        [Fact]
        public void AWinningTicketClaimedByItsIdPays_ALosingAUsedOrUnknownOneShowsTheServersMessage()
        {
            Open();
            var win = Submit("Bet10", "Number_4");
            var lose = Submit("Bet10", "Number_5");
            EndRoundWith("4", 1, 7);

            ClaimByIdThenRefused(win, lose);
            // Two 10 bets leave 9980, and the win on 4 pays 10 × 9 = 90, giving 10070.
            Assert.Equal(10070f, Coins());
            WaitFor(() => Text("m_Coins") == "10070.00", 5);
        }
    }
}
