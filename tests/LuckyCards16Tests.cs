/*
 * Runs the shared card-game tests for the sixteen-card wheel (ranks J, Q, K, A), where the ace of
 * spades is drawn, and adds a reprint test, a print-toggle test and a close test. The overrides
 * tell the base tests how the wheel, the last result and the ticket details look after that draw.
 */
using System;
using System.Threading;
using LuckyCards16;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class LuckyCards16Tests : CardGame
    {
        public LuckyCards16Tests() : base("LuckyCards16", "luckycards16", ranks: "JQKA", win: 150,
            reportHeading: "For Amusement Only Sample Arcade Game Name : Lucky Cards 16", ticketLabel: "Ticket ID: ") { }

        protected override string DrawnCard => "AS";

        protected override void TheWheelStopsOnTheDrawnCardWithBooster2()
        {
            var roulette = Player.Run(() => UIManager.Instance.roulette);
            WaitFor(() => roulette.m_CardName.gameObject.activeSelf, 20);
            Assert.Same(roulette.m_Ace, roulette.m_CardName.sprite);
            Assert.Same(roulette.m_Spade, roulette.m_CardType.sprite);
            Assert.True(roulette.m_BoosterImage.gameObject.activeSelf);
            // The booster is checked by its sprite's name, Booster2x. The rings are checked by
            // angle to one decimal: outer 44.5°, inner 315°.
            Assert.Equal("Booster2x", roulette.m_BoosterImage.sprite.name);
            Assert.Equal(44.5f, Player.Run(() => roulette.Out.transform.eulerAngles.z), 1);
            Assert.Equal(315f, Player.Run(() => roulette.In.transform.eulerAngles.z), 1);
        }

        protected override bool TheLastResultIsTheDrawnCard() =>
            GameObject.Find("LastResult(Clone)").GetComponent<HistoryBase_Special>().m_CardName.sprite == UIManager.Instance.name_A;

        protected override bool TheDetailsShowTheJackOfHearts() =>
            ApiHandler.Instance.cardNameImage.sprite == UIManager.Instance.name_J && ApiHandler.Instance.cardTypeImage.sprite == UIManager.Instance.type_H;

        [Fact]
        public void PrintSendsTheStakesAndPrintsTheTicketWithItsBarcode() => PrintsTheTicketWithItsBarcode("Lucky Cards 16", "AC");

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            Open();
            // KC's two 10s merge, so the reprint lists 10 (JH), 20 (KC) and 10 (AD) in the order
            // staked, 40 in all.
            var id = Print("10", "Bet_JH", "Bet_KC", "Bet_KC", "Bet_AD");
            var text = Reprint(id);
            Assert.Contains("Total Point: 40", text);
            Assert.Equal(new[] { "10", "20", "10" }, Amounts(text));
            Assert.Contains("image 512 128", text);
            Assert.Equal(id, Barcode(id));
        }

        [Fact]
        public void WithThePrintToggleOffATicketIsSentButNotPrinted()
        {
            Open();
            Console("toggle m_PrintToggle off");
            var id = Print("10", "Bet_AH");
            // A second is left for any print to finish before checking that no barcode file was
            // made. The balance of 10000 − 10 = 9990 shows the ticket was still sent.
            Thread.Sleep(1000);
            // The ticket's barcode is made when it prints: none was made.
            Assert.False(System.IO.File.Exists(BarcodeFile(id)));
            Assert.Equal("{\"balance\":9990}", Balance());

            // The next printed ticket holds only its own stakes.
            Console("toggle m_PrintToggle on");
            var since = DateTime.UtcNow;
            var next = Print("10", "Bet_QS");
            // Only QS's single 10 may appear, so no stake from the unprinted ticket carried over.
            var text = Pdf("Ticket ID: " + next, since);
            Assert.Contains("Total Point: 10", text);
            Assert.Equal(new[] { "10" }, Amounts(text));
        }

        [Fact]
        public void CloseGoesBackToTheMainMenu()
        {
            Open();
            Console("click m_CloseButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }
    }
}
