/*
 * Drives the digit wheel game through the shared one-number draw tests, giving them this game's
 * bet list and a count of the results on screen. It adds a full round and a check without a
 * printer. Each test opens the game from the main menu on a fresh server state, so coins start at
 * 10000.
 */
using System.Collections;
using GrandChance;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>GrandChance, the digit wheel, from the main menu on the server and printer
    /// stand-ins: what it shares with HorseRace (OneNumberDrawGame), the opening and the wheel's
    /// round.</summary>
    public class GrandChanceTests : OneNumberDrawGame
    {
        /// <summary>
        /// The 9 is the payout in the round test's 20 × 9 × 2 = 360, and the 5 matches the chip the
        /// right-click test finds on Bet_4.
        /// </summary>
        public GrandChanceTests() : base("GrandChance", "grandchance", 5, 9, "Grand Chance", "Sample Club", "m_TicketDetailResult", "m_CloseButton") { }

        protected override ICollection BetsOnTheTable => BetManager.Instance.playerBets;
        protected override int ResultsShown => Object.FindObjectsOfType<HistoryBase>().Length;

        [Fact]
        public void OpeningShowsTheBalanceTheLastResultsTheNextDrawAndTheRunningTimer() => OpenAndCheckTheTable("Print");

        [Fact]
        public void TheRoundRunsOnTheServersTimer_ClosesBetsAt11s_TurnsTheWheelToTheResultAndShowsTheWin()
        {
            Send20On7AndCloseTheBets();

            // The draw: the wheel stops on 7 with the 2x booster, the win is 20 × 9 × 2.
            WaitFor(() => Text("m_TotalWinAmount") == "360", 25);
            // Ten digits sit 36° apart, so 7 rests at −252°. Mathf.DeltaAngle ignores whole turns,
            // and the gap to that angle must round to 0 at one decimal.
            Assert.Equal(0, Player.Run(() => Mathf.DeltaAngle(GameObject.Find("In").transform.eulerAngles.z, -36 * 7)), 1);
            Assert.True(Active("Roulette/m_BoosterImage"));
            WaitFor(() => Text("HistoryBase_Special(Clone)/m_Result") == "7", 5);
            TheNextRoundOpens();
        }

        [Fact]
        public void WithoutAPrinterARightClickAfterTheBetIsSentLeavesTheStakeAndTheCoins()
        {
            Open(() => ApiHandler.Instance.isPrinterEnabled = false);
            Console("click Bet_4");
            Console("click m_BetButton");
            // Once sent, the stake's button is locked. The right click is then called directly on
            // its BetAmount, and the stake, the coins (10000 − 5) and the single bet must all stay
            // as they were.
            Assert.False(Interactable("Bet_4"));
            Player.Run(() => PlayerConsole.Find("Bet_4").GetComponent<BetAmount>()
                .OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }));
            Assert.Equal("5", Chip("Bet_4"));
            Assert.Equal("9995.00", Text("m_Coins"));
            Assert.Single(Player.Run(() => BetManager.Instance.playerBets));
        }
    }
}
