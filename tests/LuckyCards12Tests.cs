/*
 * Runs the shared card-game tests for the twelve-card wheel (ranks J, Q, K), where the jack of
 * hearts is drawn, and adds a reprint test and a close test. The overrides tell the base tests how
 * this game's wheel, last result and ticket details look once that card is drawn.
 */
using System;
using LuckyCards12;
using UnityEngine;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class LuckyCards12Tests : CardGame
    {
        public LuckyCards12Tests() : base("LuckyCards12", "8S8FZ5CDJEOH", ranks: "JQK", win: 110,
            reportHeading: "For Amusement Only Dream Casino Game Name : Lukcy 12 Card", ticketLabel: "Ticket ID: ") { }

        protected override string DrawnCard => "JH";

        protected override void TheWheelStopsOnTheDrawnCardWithBooster2()
        {
            var roulette = Player.Run(() => UIManager.Instance.roulette);
            WaitFor(() => roulette.m_CardName.gameObject.activeSelf, 20);
            Assert.Same(roulette.m_Jack, roulette.m_CardName.sprite);
            Assert.Same(roulette.m_Heart, roulette.m_CardType.sprite);
            Assert.True(roulette.m_BoosterImage.gameObject.activeSelf);
            Assert.Same(roulette.m_BossterSprites[0], roulette.m_BoosterImage.sprite);
            // Both rings must rest at fixed angles, checked to one decimal: the outer ring at 30°
            // and the inner ring at 300°.
            Assert.Equal(30f, Player.Run(() => roulette.Out.transform.eulerAngles.z), 1);
            Assert.Equal(300f, Player.Run(() => roulette.In.transform.eulerAngles.z), 1);
        }

        protected override bool TheLastResultIsTheDrawnCard() =>
            GameObject.Find("LastResult(Clone)").GetComponent<HistoryBase_Special>().m_CardName.sprite == UIManager.Instance.name_J;

        protected override bool TheDetailsShowTheJackOfHearts() =>
            ApiHandler.Instance.cardNameImage.sprite == UIManager.Instance.name_J && ApiHandler.Instance.cardTypeImage.sprite == UIManager.Instance.type_H;

        [Fact]
        public void PrintSendsTheStakesAndPrintsTheTicketWithItsBarcode() => PrintsTheTicketWithItsBarcode("Lucky Card 12", "KC");

        [Fact]
        public void ReprintPrintsTheSelectedTicketAgain()
        {
            Open();
            var id = Print("10", "Bet_JH", "Bet_KC", "Bet_KC");
            // The chip goes on JH once and on KC twice. KC's two stakes merge, so the amounts read
            // 10 and 20 and the total is 30.
            var text = Reprint(id);
            Assert.Contains("Total Point: 30", text);
            Assert.Equal(new[] { "10", "20" }, Amounts(text));
            // The ticket holds a 512 × 128 image, and the barcode made for it must give back the
            // ticket id.
            Assert.Contains("image 512 128", text);
            Assert.Equal(id, Barcode(id));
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
