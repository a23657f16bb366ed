using System.Collections;
using GrandChance;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>GrandChance, the digit wheel, from the main menu on the server and printer
    /// stand-ins: what it shares with HorseRace (OneNumberDrawGame), the opening and the wheel's
    /// round.</summary>
    public class GrandChanceTests : OneNumberDrawGame
    {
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
            Assert.Equal(0, Player.Run(() => Mathf.DeltaAngle(GameObject.Find("In").transform.eulerAngles.z, -36 * 7)), 1);
            Assert.True(Active("Roulette/m_BoosterImage"));
            WaitFor(() => Text("HistoryBase_Special(Clone)/m_Result") == "7", 5);
            TheNextRoundOpens();
        }
    }
}
