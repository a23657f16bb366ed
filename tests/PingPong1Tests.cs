/*
 * Runs PingPong1 through the shared PingPongTests jobs and supplies the hooks they read: the
 * barcode text, the enlarged scale that marks a picked chip, the print button's text, and a
 * labelled bet button. Its own tests drive the scene by console commands and check the texts
 * shown: undo after slot bets, and a round ended by the server in which the crow flies, the slots
 * lock and the win and history follow.
 */
using PingPong1;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>PingPong1's jobs: the shared ones, and its own undo and round, where an animal flies
    /// to the result.</summary>
    public class PingPong1Tests : PingPongTests
    {
        public PingPong1Tests() : base("PingPong1", "pingpong1", "Demo Arcade") { }

        protected override string BarcodeText() => UIManager.Instance.barcodeGenerator.barcodeText;

        /// <summary>The picked chip is enlarged, the one picked before shrinks back.</summary>
        protected override bool ShownPicked(string chip) => PlayerConsole.Find(chip).transform.localScale.x > 1.09f;

        protected override bool PrintShownOn() => Text("m_PrintButton/Text (TMP)") == "Print ON";

        protected override bool LabelsTheBetButton => true;

        [Fact]
        public void UndoTakesBackTheLastBetOnceForEachBetAdded()
        {
            Open();
            Console("click Slot_1");
            Console("click Slot_2");
            Console("click m_PreviousCancelButton");
            // Slot_2 was the last bet, so undo clears it and refunds its 10, leaving 9990 coins
            // and Slot_1's 10.
            WaitFor(() => Stake(2) == "", 1);
            Assert.Equal("10", Stake(1));
            Assert.Equal("9990.00", Text("m_Coins"));
            // A second undo with no new bet in between does nothing; once Slot_3 is added, undo
            // works again and leaves a total of 10.
            Console("click m_PreviousCancelButton");
            Assert.Equal("10", Stake(1));
            Console("click Slot_3");
            Console("click m_PreviousCancelButton");
            WaitFor(() => Stake(3) == "", 1);
            Assert.Equal("10", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void TheRoundEndsOnTheServersResult_TheAnimalFliesAndTheWinAndResultShow()
        {
            Open();
            BetAndPrint(5);
            EndRoundWith("5", 1, 8);
            Reopen();
            // Slot 5 is the crow's.
            WaitFor(() => PlayerConsole.Find("Crow").activeSelf, 12);
            Assert.False(Interactable("Slot_1"));
            // The crow hides again before the 1100 win shows; the newest history entry, child 0,
            // then shows draw 5 and the slots unlock.
            WaitFor(() => !PlayerConsole.Find("Crow").activeSelf && Text("m_TotalWinAmount") == "1100", 12);
            WaitFor(() => GameHistoryHandler.Instance.m_HistoryBaseParent.GetChild(0).GetComponent<HistoryBase>().m_BaseDrawNo.text == "5", 3);
            Assert.True(Interactable("Slot_1"));
        }
    }
}
