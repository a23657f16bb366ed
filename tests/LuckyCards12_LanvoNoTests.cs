/*
 * Runs the shared card-game tests for the LanvoNo twelve-card wheel, where the king of diamonds is
 * drawn. It adds checks of this game's ticket layout, the print toggle, both close buttons, and
 * the welcome and wheel lights. Its tickets group stakes by points with a quantity. Each printed
 * ticket's text is fetched by its "Draw Id: " label together with a time taken before printing.
 */
using System;
using System.Threading;
using LuckyCards12_LanvoNo;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class LuckyCards12_LanvoNoTests : CardGame
    {
        public LuckyCards12_LanvoNoTests() : base("LuckyCards12_LanvoNo", "lanvono", ranks: "JQK", win: 110,
            reportHeading: "For Amusement Only Sample Arcade Game Name : Lucky Cards 12 - LanvoNo", ticketLabel: "Draw Id: ") { }

        protected override string DrawnCard => "KD";

        protected override void TheWheelStopsOnTheDrawnCardWithBooster2()
        {
            var roulette = Player.Run(() => UIManager.Instance.roulette);
            WaitFor(() => roulette.m_CardName.gameObject.activeSelf, 20);
            Assert.Same(roulette.m_King, roulette.m_CardName.sprite);
            Assert.Same(roulette.m_Diamond, roulette.m_CardType.sprite);
            Assert.True(roulette.m_BoosterImage.gameObject.activeSelf);
            Assert.Same(roulette.m_BossterSprites[0], roulette.m_BoosterImage.sprite);
            Assert.Equal(60f, Player.Run(() => roulette.Out.transform.eulerAngles.z), 1);
            // The outer ring rests at 60° and the inner ring at a whole turn, both checked to one
            // decimal.
            Assert.Equal(0f, Player.Run(() => roulette.In.transform.eulerAngles.z) % 360f, 1);
        }

        protected override bool TheLastResultIsTheDrawnCard() =>
            GameObject.Find("LastResult(Clone)").GetComponent<HistoryBase_Special>().m_CardName.sprite == UIManager.Instance.name_K;

        protected override bool TheDetailsShowTheJackOfHearts() =>
            ApiHandler.Instance.cardNameImage.sprite == UIManager.Instance.name_J && ApiHandler.Instance.cardTypeImage.sprite == UIManager.Instance.type_H;

        [Fact]
        public void PrintSendsTheStakesAndPrintsTheLanvoNoTicketWithItsBarcode()
        {
            Open();
            // Taken before printing, so Pdf is given the moment from which this test's tickets
            // were made.
            var since = DateTime.UtcNow;
            var id = PrintAndCheckTheSentStakes("KC");
            var text = Pdf("Draw Id: " + id, since);
            Assert.Contains("PSG (For Amusement Purpose Only) LUCKY CARD TIMER Terminal: demo Hand Id: lanvono", text);
            // 70 = one JH at 20 plus five at 10: KC and the four queens written as All Q.
            Assert.Contains("Total Points: 70", text);
            // The stakes grouped by points, a whole rank as "All Q".
            Assert.Contains("Points: 20 Qty: 1 JH Points: 10 Qty: 5 KC, All Q " + id, text);
            Assert.Contains("** Ticket not for sale ** ** Duplicate Ticket **", text);
            Assert.Contains("image 512 128", text);
            Assert.Equal(id, Barcode(id));

            // The next ticket holds only its own stakes.
            var next = Print("10", "Bet_QS");
            // The second ticket's totals must hold only QS's 10 and carry nothing from the first
            // ticket.
            Assert.Contains("Total Points: 10 Points: 10 Qty: 1 QS " + next, Pdf("Draw Id: " + next, since));
        }

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            Open();
            var id = Print("10", "Bet_JH", "Bet_KC", "Bet_KC");
            var text = Reprint(id);
            // KC's two 10s print as one row of 20, here ahead of JH's row of 10, for a total of
            // 30.
            Assert.Contains("Total Points: 30 Points: 20 Qty: 1 KC Points: 10 Qty: 1 JH " + id, text);
            Assert.Contains("image 512 128", text);
            Assert.Equal(id, Barcode(id));
        }

        [Fact]
        public void WithThePrintToggleOffATicketIsSentButNotPrinted()
        {
            Open();
            Console("toggle m_PrintToggle off");
            var id = Print("10", "Bet_JH");
            // The pause leaves time for any print before the barcode file is checked. The balance
            // of 9990 shows the 10 stake still reached the server.
            Thread.Sleep(1000);
            // The ticket's barcode is made when it prints: none was made.
            Assert.False(System.IO.File.Exists(BarcodeFile(id)));
            Assert.Equal("{\"balance\":9990}", Balance());

            // The next printed ticket holds only its own stakes.
            Console("toggle m_PrintToggle on");
            var since = DateTime.UtcNow;
            var next = Print("10", "Bet_QS");
            Assert.Contains("Total Points: 10 Points: 10 Qty: 1 QS " + next, Pdf("Draw Id: " + next, since));
        }

        [Fact]
        public void EitherCloseButtonGoesBackToTheMainMenu()
        {
            Open();
            Reopen();
            Console("click m_CloseButton2");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        [Fact]
        public void TheGameWelcomesThePlayerAndLightsTheWheelInTurn()
        {
            Open();
            Assert.Equal("Welcome demo", Text("m_UserName"));
            var lights = Player.Run(() => UnityEngine.Object.FindObjectOfType<WheelBackgroundAnim>());
            var seen = new System.Collections.Generic.HashSet<string>();
            // The lights must show three different sprites within 3 s. The set keeps every sprite
            // name seen across the polls.
            WaitFor(() => { seen.Add(Player.Run(() => lights.targetImage.sprite.name)); return seen.Count == 3; }, 3);
        }
    }
}
