/*
 * Runs PingPong2 through the shared PingPongTests jobs with its own hooks: the barcode text, the
 * gold tint that marks a picked chip, and the print button's sprite name, read inside Player.Run.
 * Its own tests cover undo taking bets back newest first, the cancel-last-ticket button acting on
 * the server's newest ticket of the day along with its two refusals, and a round ended by the
 * server in which the symbols pulse, the slots lock, and the result, win, booster and history
 * entry appear.
 */
using UnityEngine;
using UnityEngine.UI;
using PingPong2;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>PingPong2's jobs: the shared ones, its own undo, its cancel-last-ticket button, and
    /// its round, where the symbols pulse to the result.</summary>
    public class PingPong2Tests : PingPongTests
    {
        public PingPong2Tests() : base("PingPong2", "ccqOpdpE", "Royal Arcade") { }

        protected override string BarcodeText() => UIManager.Instance.barcodeGenerator.barcodeText;

        /// <summary>The picked chip is tinted gold, the one picked before gets its colour back.</summary>
        protected override bool ShownPicked(string chip) =>
            new Color32(0xFE, 0xD7, 0x00, 0xFF).Equals((Color32)PlayerConsole.Find(chip).GetComponent<Image>().color);

        /// <summary>
        /// Printing counts as shown on only when the button's sprite is named m_PrintOnSprite; any
        /// other sprite reads as off.
        /// </summary>
        protected override bool PrintShownOn() => Player.Run(() => UIManager.Instance.m_PrintButtonImage.sprite.name) == "m_PrintOnSprite";

        [Fact]
        public void UndoTakesBackTheBetsLastFirst()
        {
            Open();
            Console("click Slot_1");
            Console("click Slot_2");
            Console("click Slot_3");
            Console("click m_PreviousCancelButton");
            // Unlike PingPong1, repeated undo keeps going: the first click clears Slot_3 and
            // leaves Slot_2 at 10, the second clears Slot_2, leaving 9990 coins and a total of 10.
            WaitFor(() => Stake(3) == "" && Stake(2) == "10", 1);
            Console("click m_PreviousCancelButton");
            WaitFor(() => Stake(2) == "", 1);
            Assert.Equal("10", Stake(1));
            Assert.Equal("9990.00", Text("m_Coins"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void CancelLastTicketCancelsTodaysNewestTicketOnce()
        {
            Open();
            BetAndPrint(1);
            var id = BetAndPrint(2);
            Console("click m_CancelPreviousTicket");
            WaitFor(() => Text("m_CancelPopupText") == "Ticket Cancelled Successfully!", 5);
            // The cancel is checked on the server as well as on screen: the balance is back at
            // 9900 and the ticket's details report the status Cancelled.
            Assert.Contains("\"balance\":9900", Balance());
            Assert.Contains("\"statusName\":\"Cancelled\"", Get("/api/app/ticketdetails?ticketId=" + id + "&gameId=" + GameId));
            WaitFor(() => Text("m_Coins") == "9900.00", 5);
            WaitFor(() => !Active("m_CancelPopup"), 4);
            // The newest ticket is the cancelled one: the server refuses it again.
            Console("click m_CancelPreviousTicket");
            WaitFor(() => Text("m_CancelPopupText") == "Failed to Cancel Ticket. Ticket Already Expired!.", 5);
            Assert.Contains("\"balance\":9900", Balance());
        }

        [Fact]
        public void CancelLastTicketWithNoTicketTodaySaysSo()
        {
            Open();
            Console("click m_CancelPreviousTicket");
            // With no ticket today, the popup reports that no history was found and nothing is
            // cancelled.
            WaitFor(() => Text("m_CancelPopupText") == "No Game History Found!", 5);
        }

        [Fact]
        public void TheRoundEndsOnTheServersResult_TheSymbolsPulseToItAndTheWinAndResultShow()
        {
            Open();
            BetAndPrint(5);
            EndRoundWith("5", 1, 8);
            Reopen();
            // Every symbol pulses, then the first five again, and the fifth is revealed.
            WaitFor(() => PlayerConsole.Find("Elephant").transform.localScale.x < 0.9f, 14);
            Assert.False(Interactable("Slot_1"));
            // While the pulse runs, slot 1 is locked and no win number shows yet; later it reads
            // 5, along with the 1100 win.
            Assert.Equal("", Text("winNumber"));
            WaitFor(() => Text("winNumber") == "5" && Text("m_TotalWinAmount") == "1100", 6);
            // The revealed sprite is the fifth symbol's, the crow's.
            Assert.Equal(4, Player.Run(() => UIManager.Instance.winAnimation.spriteList.IndexOf(UIManager.Instance.winAnimation.targetImage.sprite)));
            WaitFor(() => GameHistoryHandler.Instance.m_HistoryBaseParent.GetChild(0).GetComponent<HistoryBase>().m_BaseDrawNo.text == "5", 3);
            // The newest history entry, child 0, shows draw 5 and a booster text of 0x.
            Assert.Equal("0x", Player.Run(() => GameHistoryHandler.Instance.m_HistoryBaseParent.GetChild(0).GetComponent<HistoryBase>().m_BoosterValue.text));
            Assert.True(Interactable("Slot_1"));
        }
    }
}
