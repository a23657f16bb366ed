/*
 * Drives the twelve-horse game through the shared one-number draw tests and adds checks of its
 * own: the last race shown on opening, the odd group, the random bet and a full race. Each test
 * opens from the main menu on a fresh server state, so coins start at 10000 and the figures below
 * are taken off that.
 */
using System.Collections;
using System.Linq;
using HorseRace;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>HorseRace, twelve horses, from the main menu on the server and printer stand-ins:
    /// what it shares with GrandChance (OneNumberDrawGame), the opening with the last race, groups
    /// and random bets, and the race.</summary>
    public class HorseRaceTests : OneNumberDrawGame
    {
        /// <summary>
        /// 11 is the payout in the race test's 20 × 11 × 2 = 440, and 10 matches the chip each
        /// random bet places.
        /// </summary>
        public HorseRaceTests() : base("HorseRace", "horserace", 10, 11, "Horse Race", "Star Arcade", "m_ResultAmount", "m_CloseButton2") { }

        protected override ICollection BetsOnTheTable => BetManager.Instance.playerBets;
        protected override int ResultsShown => Object.FindObjectsOfType<HistoryBase>().Length;

        [Fact]
        public void OpeningShowsTheBalanceTheLastRaceTheResultStripTheNextDrawAndTheRunningTimer()
        {
            var last = OpenAndCheckTheTable("BET");
            Assert.Equal("demo", Text("m_UserName"));
            // The last result returned by the opening check must be the horse shown, and its name
            // must be the one GameHistoryHandler holds for that number.
            Assert.Equal(last, Text("m_HorseNumer"));
            Assert.Equal(Player.Run(() => GameHistoryHandler.Instance.GetHorseDetails(int.Parse(last)).horseName), Text("m_HorseName"));
        }

        [Fact]
        public void TheOddGroupStakesTheChipOnEveryOddHorse()
        {
            Open();
            Console("click Chip_20");
            Console("click AllOddBet");
            // Six of the twelve horses are odd, at 20 each: 120 placed, and 10000 − 120 = 9880.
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
            // Eight different horses at the 10 chip: 80 placed, leaving coins at 9920.00.
            Assert.Equal(8, Enumerable.Range(1, 12).Count(n => Chip("Bet_" + n) == "10"));
            Assert.Equal("80", Text("m_TotalBetPlaced"));
            Assert.Equal("9920.00", Text("m_Coins"));
        }

        [Fact]
        public void TheRoundRunsOnTheServersTimer_ClosesBetsAt11s_RunsTheRaceOfTheResultAndShowsTheWinAndItsBooster()
        {
            Send20On7AndCloseTheBets();

            // The race of horse 7, then the win 20 × 11 × 2 and its booster popup.
            WaitFor(() => Active("m_HorseAnimGameObject"), 20);
            // The spine animation is picked from the drawn horse, "H" followed by its number.
            Assert.Equal("H7", Player.Run(() => UIManager.Instance.m_horseRaceSpineAnimController.targetAnimation));
            WaitFor(() => Text("m_TotalWinAmount") == "440", 5);
            // The race view has gone by the time the win is shown.
            Assert.False(Active("m_HorseAnimGameObject"));
            WaitFor(() => Text("m_BoosterPopUpText") == "BONUS | 2X | Amount - 440", 5);
            Assert.Equal("7", Text("m_HorseNumer"));
            Assert.Equal("Toofan", Text("m_HorseName"));
            TheNextRoundOpens();
        }
    }
}
