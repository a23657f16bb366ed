/*
 * Drives BraleTra in the running player from xUnit and checks the screen against the server. Each
 * test opens the game through Open, which waits for Ready, and then works the UI by object name
 * with console commands and text reads. It then compares what it sees with the server's balance,
 * its ticket list and the PDFs the game prints. BraleTraAndDusKaDum holds the opening, the buying
 * and the round-ending steps, plus two tests that every subclass inherits. BraleTraTests supplies
 * BraleTra's scene, game id and login scene, and adds the board, panel and navigation tests. The
 * tests' figures start from a balance of 10000 and pay 11 times the stake, times the booster.
 */
using System;
using System.Linq;
using BraleTra;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    /// <summary>What the tests of BraleTra and of DusKaDum, the game its builds switch to, share:
    /// opening either from the menu or one of its builds' scenes after it, clicks that must be taken,
    /// tickets bought through the board, rounds ended while the game runs, and the jobs that both
    /// do alike.</summary>
    public abstract class BraleTraAndDusKaDum : DrawGame
    {
        /// <summary>
        /// The scene a forced logout must land on; each subclass passes its own, and BraleTra's is
        /// Menu_E.
        /// </summary>
        readonly string m_LoginScene;

        /// <summary>
        /// Scene and game id go on to DrawGame; only the login scene is kept here, for the
        /// other-device login test.
        /// </summary>
        protected BraleTraAndDusKaDum(string scene, string gameId, string loginScene) : base(scene, gameId) { m_LoginScene = loginScene; }

        /// <summary>Whether the game has read its balance and timer.</summary>
        protected virtual bool Ready() => !Active("Loader") && Text("m_TimerText") != "";

        /// <summary>Logs in and opens the game from the menu (onMenu runs on the menu first); with a
        /// scene, that scene is then loaded as its build would start it.</summary>
        protected void Open(string scene = null, Action onMenu = null)
        {
            // onMenu is passed on so that a set-up such as GiveDemo happens before the game reads
            // its balance; the tests that wait for 15000.00 depend on this order.
            base.Open(onMenu: onMenu);
            if (scene != null)
            {
                // The scene is loaded inside the player, and the wait then polls the console's
                // scene query until it names that scene, for at most 5 s.
                Player.Run(() => SceneManager.LoadScene(scene));
                WaitFor(() => Console("scene") == scene, 5);
            }
            // Both paths end here, so no test starts before Ready holds; a subclass's stricter
            // Ready lengthens this wait as well.
            WaitFor(Ready, 10);
        }

        /// <summary>
        /// Commands that succeed answer with an empty string, so any reply fails the test, and
        /// Assert.Equal shows the reply as the actual value.
        /// </summary>
        protected static void Do(string command) => Assert.Equal("", Console(command));

        /// <summary>The user's balance on the server.</summary>
        protected static string Points() => (string)JObject.Parse(Balance())["balance"];

        /// <summary>The user's tickets of this game on the server, newest first.</summary>
        protected JArray Tickets() => (JArray)JObject.Parse(Get($"/api/app/tickets?id={DemoId}&limit=10&gameId={GameId}"))["data"];

        /// <summary>Bets the chip on the cells and submits them; the new ticket's id.</summary>
        protected string Submit(string chip, params string[] cells)
        {
            // The count is taken before any click, so the wait below sees the new ticket even when
            // the list already holds older ones.
            int before = Tickets().Count;
            Do("click Chip" + chip);
            foreach (var cell in cells) Do("click " + cell);
            Do("click m_BetButton");
            // This needs only one new ticket; with advance draws a caller waits separately for the
            // rest.
            WaitFor(() => Tickets().Count > before, 5);
            // Index 0 is the newest ticket because Tickets lists newest first.
            return (string)Tickets()[0]["ticketid"];
        }

        /// <summary>Ends the round in a few seconds with the given result, and has the game read the
        /// timer again, as it does on loading or resuming.</summary>
        protected void EndRoundWith(string drawno, int booster)
        {
            // The three-argument DrawGame overload is called with 6; the GetTimer message is sent
            // afterwards, to whichever components on the ApiHandler object define that method.
            EndRoundWith(drawno, booster, 6);
            Player.Run(() => GameObject.Find("ApiHandler").SendMessage("GetTimer"));
        }

        /// <summary>Starts a scene by name, as ./start.sh does: no scene before it made the device
        /// check (which this process still holds from the tests before).</summary>
        protected static void StartByName(string scene)
        {
            // The target is null because Instance is static, so the next scene starts with no
            // device check in place.
            Player.Run(() => typeof(DeviceCheck).GetProperty("Instance").SetValue(null, null));
            Load(scene);
        }

        /// <summary>
        /// The id 0000000000 belongs to no ticket, so the claim fails; the field must be emptied,
        /// and the popup must close again within 4 s.
        /// </summary>
        [Fact]
        public void ClaimingAnUnknownTicketShowsTheNoWinPopupForTwoSeconds()
        {
            Open();
            Do("type claimInputField 0000000000");
            Do("click claimButton");
            WaitFor(() => Active("noWinPopup"), 5);
            Assert.Equal("Invalid ticket id", Text("noWinMessageText"));
            Assert.Equal("", Text("claimInputField"));
            WaitFor(() => !Active("noWinPopup"), 4);
        }

        [Fact]
        public void ALoginOnAnotherDeviceSendsThisOneBackToTheLogin()
        {
            Open();
            // The menu's socket is stopped before the second login, so the popup and the return to
            // m_LoginScene are what the open game scene does.
            StopTheMenusSocket();
            LogInElsewhere();
            WaitFor(() => Active("UserAlreadyLoginPopup"), 5);
            WaitFor(() => Console("scene") == m_LoginScene, 5);
        }
    }

    public class BraleTraTests : BraleTraAndDusKaDum
    {
        /// <summary>
        /// BraleTra's scene, its game id as the server knows it, and the Menu_E login scene.
        /// </summary>
        public BraleTraTests() : base("BraleTra", "braletra", "Menu_E") { }

        /// <summary>
        /// Ready also waits until at least one AdvanceDrawItem exists, because several tests type a
        /// draw count into selectCountInput straight after opening.
        /// </summary>
        protected override bool Ready() => base.Ready() && Player.Run(() => UnityEngine.Object.FindObjectsOfType<AdvanceDrawItem>().Length) > 0;

        /// <summary>
        /// Reads the label on the chip under a cell; the tests read "" here for a cell with no
        /// stake.
        /// </summary>
        static string Stake(string cell) => Text(cell + "/Chip(Clone)/chipsValueText");

        /// <summary>
        /// Chip10 glows at first. Two Chip100 clicks on JackHearts_1 make 200 and one Chip20 click
        /// on KingSpades_12 makes 20, so the total is 220 and the coins are 10000 - 220 = 9780.00.
        /// </summary>
        [Fact]
        public void AChipSetsTheStakeAndLightsItsGlow_ACellTakesItOffTheCoins()
        {
            Open();
            Assert.True(Active("Chip10/Glow"));
            Do("click Chip100");
            Assert.True(Active("Chip100/Glow"));
            Assert.False(Active("Chip10/Glow"));
            Do("click JackHearts_1");
            Do("click JackHearts_1");
            Do("click Chip20");
            Do("click KingSpades_12");
            Assert.Equal("200", Stake("JackHearts_1"));
            Assert.Equal("20", Stake("KingSpades_12"));
            Assert.Equal("220", Text("m_TotalBetPlaced"));
            Assert.Equal("9780.00", Text("m_Coins"));
        }

        /// <summary>
        /// The gift makes 15000, and the ticket takes 10, leaving 14990. Ten 1000 chips then fill
        /// JackHearts_1 to 10000 and leave 4990. Rebet would add 10 and reach 10010, so it adds
        /// nothing and the coins stay at 4990.
        /// </summary>
        [Fact]
        public void RebetPutsNothingBackWhereACellWouldPass10000()
        {
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);
            Submit("10", "JackHearts_1");
            Do("click Chip1000");
            for (int i = 0; i < 10; i++) Do("click JackHearts_1");
            Do("click m_RebetButton");
            Assert.Equal("10000", Stake("JackHearts_1"));
            Assert.Equal("4990.00", Text("m_Coins"));
        }

        [Fact]
        public void ACellHoldsAtMost10000_AndAChipAboveTheCoinsShowsNotEnoughCoins()
        {
            // 5000 more points from player2 before the game opens.
            Open(onMenu: () => GiveDemo(5000));
            WaitFor(() => Text("m_Coins") == "15000.00", 5);

            Do("click Chip1000");
            // The eleventh click is refused by the 10000 cap, and the coins show 15000 - 10000 =
            // 5000. m_NotEnoughCoins stays hidden, so the cap refuses without that message.
            for (int i = 0; i < 11; i++) Do("click JackHearts_1");
            Assert.Equal("10000", Stake("JackHearts_1"));
            Assert.Equal("5000.00", Text("m_Coins"));
            Assert.False(Active("m_NotEnoughCoins"));

            // Five 1000 chips on QueenHearts_5 use up the last 5000. The KingHearts_9 click then
            // finds no coins, shows the message and places no chip.
            for (int i = 0; i < 5; i++) Do("click QueenHearts_5");
            Do("click KingHearts_9");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("", Stake("KingHearts_9"));
            Assert.Equal("0.00", Text("m_Coins"));
        }

        [Fact]
        public void GroupCellsStakeASuitARankOrAColour_WithTheirLineTotals()
        {
            Open();
            // Hearts has three cells here (jack, queen and king), so 10 on each makes a bottom
            // line of 30.
            Do("click AllHeartBet");
            Assert.Equal(new[] { "10", "10", "10" }, new[] { Stake("JackHearts_1"), Stake("QueenHearts_5"), Stake("KingHearts_9") });
            Assert.Equal("30", Text("m_Bottom1Text"));
            // JackHearts_1 is now 20, and the jacks' line is 20 + 10 + 10 + 10 = 50.
            Do("click AllJacksBet");
            Assert.Equal(new[] { "20", "10", "10", "10" }, new[] { Stake("JackHearts_1"), Stake("JackClubs_2"), Stake("JackDiamonds_3"), Stake("JackSpades_4") });
            Assert.Equal("50", Text("m_Left1Text"));
            // A single cell of a staked suit and rank updates both lines.
            Do("click JackHearts_1");
            // JackHearts_1 is now 30, so hearts come to 30 + 10 + 10 = 50 and jacks to 30 + 30 =
            // 60.
            Assert.Equal("50", Text("m_Bottom1Text"));
            Assert.Equal("60", Text("m_Left1Text"));
            // AllRedBet adds 10 to the three hearts and the three diamonds, while the clubs stay
            // as they were.
            Do("click AllRedBet");
            Assert.Equal("40", Stake("JackHearts_1"));
            Assert.Equal("20", Stake("JackDiamonds_3"));
            Assert.Equal("10", Stake("JackClubs_2"));
            Assert.Equal("", Stake("QueenClubs_6"));
            // Before AllRedBet the board held 80; six red cells at 10 each add 60, making 140, and
            // the coins show 9860.00.
            Assert.Equal("140", Text("m_TotalBetPlaced"));
            Assert.Equal("9860.00", Text("m_Coins"));
        }

        /// <summary>
        /// JackHearts_1 holds 20 and KingSpades_12 holds 10. Remove mode clears JackHearts_1 and
        /// refunds it, leaving 10 and 9990. Picking Chip50 ends remove mode, so the next click
        /// stakes 50.
        /// </summary>
        [Fact]
        public void RemoveModeClearsATappedCell_UntilAChipIsPicked()
        {
            Open();
            Do("click JackHearts_1");
            Do("click JackHearts_1");
            Do("click KingSpades_12");
            Do("click m_RemoveButton");
            Do("click JackHearts_1");
            WaitFor(() => Stake("JackHearts_1") == "", 1);
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("9990.00", Text("m_Coins"));
            Do("click Chip50");
            Do("click JackHearts_1");
            Assert.Equal("50", Stake("JackHearts_1"));
        }

        [Fact]
        public void ARightClickTakesTheCellBack_RefundingItForEachAdvanceDraw()
        {
            Open();
            // With three advance draws, each chip costs three times its value: 10 stakes 30 and
            // the coins show 9970.00.
            Do("type selectCountInput 3");
            Do("click JackHearts_1");
            Assert.Equal("30", Text("m_TotalBetPlaced"));
            Assert.Equal("9970.00", Text("m_Coins"));
            // The handler is called directly with a right-button event built here, on the
            // BetAmount component of the cell found by name.
            Player.Run(() => PlayerConsole.Find("JackHearts_1").GetComponent<BetAmount>()
                .OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }));
            WaitFor(() => Stake("JackHearts_1") == "", 1);
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal("10000.00", Text("m_Coins"));
        }

        [Fact]
        public void WithAdvanceDrawsACellTakesAChipOnlyWhenTheCoinsCoverEveryDraw()
        {
            Open();
            Do("type selectCountInput 3");
            Do("click Chip1000");
            // Each 1000 chip costs 3000. Three clicks stake 3000 and leave 1000, and the fourth
            // click, needing 3000, is refused.
            for (int i = 0; i < 4; i++) Do("click JackHearts_1");
            Assert.True(Active("m_NotEnoughCoins"));
            Assert.Equal("3000", Stake("JackHearts_1"));
            Assert.Equal("1000.00", Text("m_Coins"));
        }

        [Fact]
        public void ClearReturnsEveryStake()
        {
            Open();
            Do("click JackHearts_1");
            Do("click AllSpadeBet");
            Do("click m_ClearButton");
            WaitFor(() => Stake("JackHearts_1") == "" && Stake("KingSpades_12") == "", 1);
            // The stake list of BetManager must also be empty, not just the labels.
            Assert.Empty(Player.Run(() => BetManager.Instance.playerBets));
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal("10000.00", Text("m_Coins"));
        }

        /// <summary>
        /// Two Chip20 stakes make 40 in all; Double adds another 40, giving 80 and 9920.00.
        /// </summary>
        [Fact]
        public void DoubleAddsEveryStakeAgain()
        {
            Open();
            Do("click Chip20");
            Do("click JackHearts_1");
            Do("click KingSpades_12");
            Do("click m_DoubleButton");
            Assert.Equal("40", Stake("JackHearts_1"));
            Assert.Equal("40", Stake("KingSpades_12"));
            Assert.Equal("80", Text("m_TotalBetPlaced"));
            Assert.Equal("9920.00", Text("m_Coins"));
        }

        [Fact]
        public void BuyingSendsTheBoardAsATicketAndPrintsIt()
        {
            // Captured before opening, so Printed only accepts a PDF written after this test
            // began.
            var since = DateTime.UtcNow;
            Open();
            Do("click Chip100");
            Do("click JackHearts_1");
            Do("click Chip20");
            Do("click QueenClubs_6");
            Assert.Equal("Buy(F6)", Text("m_BetButton/Text (TMP)"));
            // This second Chip20 click makes QueenClubs_6 40, so the ticket is 100 + 40 = 140 and
            // the server balance is 9860. Buying also empties the board.
            var id = Submit("20", "QueenClubs_6");
            Assert.Equal("", Stake("JackHearts_1"));
            var ticket = Tickets()[0];
            Assert.Equal("140", (string)ticket["playpoints"]);
            Assert.Equal("9860", Points());

            var text = Printed("Ticket ID: " + id, since);
            Assert.Contains("Game Name: BraleTra", text);
            Assert.Contains("Game ID: braletra", text);
            Assert.Contains("Total Point: 140", text);
            Assert.Contains("Terminal: demo", text);
            // A printed table line gives each cell's number, taken from its name's suffix, with
            // its stake: cell 1 with 100 and cell 6 with 40.
            Assert.Matches(@"1\s+100\s+6\s+40", text);
            // The printed text must list an image entry with two numbers before the word image.
            Assert.Matches(@"\d+\s+\d+\s+image\s", text);
        }

        [Fact]
        public void BuyingWithAnEmptyBoardSendsNothing()
        {
            Open();
            Do("click m_BetButton");
            // The pause gives a request time to reach the server, so the empty list shows that
            // nothing was sent, not that nothing had arrived yet.
            Pause(1);
            Assert.Empty(Tickets());
        }

        [Fact]
        public void RebetPutsTheLastTicketsStakesBackOnTheBoard()
        {
            Open();
            Submit("50", "JackHearts_1", "KingSpades_12");
            Assert.Equal("9900.00", Text("m_Coins"));
            Do("click m_RebetButton");
            Assert.Equal("50", Stake("JackHearts_1"));
            Assert.Equal("50", Stake("KingSpades_12"));
            Assert.Equal("9800.00", Text("m_Coins"));
            // The 100 rebet takes the coins from 9900 to 9800. The button is then disabled, so the
            // stakes come back only once.
            Assert.False(Interactable("m_RebetButton"));
        }

        [Fact]
        public void AdvanceDrawsBookTheBoardOnEachChosenDraw_AndPrintATicketEach()
        {
            var since = DateTime.UtcNow;
            Open();
            Do("type selectCountInput 2");
            Do("click JackHearts_1");
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            Assert.Equal("9980.00", Text("m_Coins"));
            // Submit with no cells only picks Chip10 and buys the board staked above.
            Submit("10");
            // The two tickets may land apart, so this waits for both after Submit has seen the
            // first.
            WaitFor(() => Tickets().Count == 2, 5);
            var tickets = Tickets();
            Assert.Equal("9980", Points());
            var state = JObject.Parse(Get("/standin/state"));
            // Reads every ticket in the server's state and needs two distinct round ids among
            // BraleTra's, meaning one ticket on each chosen draw.
            var rounds = state["tickets"].Where(t => (string)t["gameId"] == "braletra").Select(t => (string)t["roundId"]).Distinct();
            Assert.Equal(2, rounds.Count());
            foreach (var t in tickets) Printed("Ticket ID: " + (string)t["ticketid"], since);
            // The chosen draws are cleared once the tickets are booked.
            WaitFor(() => Player.Run(() => UIManager.Instance.advanceDrawTotal) == 0, 5);
            Assert.Equal("", Player.Run(() => UIManager.Instance.advanceDraw.selectCountInput.text));
        }

        [Fact]
        public void TheRoundRunsFromTheTimerToItsResult_AndTheWinningTicketIsClaimedByItsBarcode()
        {
            Open();
            var id = Submit("100", "JackHearts_1");
            // A stake left on the board when bets close is dropped without a refund.
            Do("click KingSpades_12");
            // 100 is on the ticket and 100 is still on the board, so the coins show 9800, while
            // the server holds 9900 because only the ticket was sent.
            Assert.Equal("9800.00", Text("m_Coins"));
            // Draw number 1 is JackHearts_1, and the booster is 2.
            EndRoundWith("1", 2);
            WaitFor(() => Active("LoadingObject") && Text("loadingText").StartsWith("Draw Closed"), 5);
            Assert.False(Interactable("m_BetButton"));
            Assert.False(Interactable("JackHearts_1"));
            Assert.Equal("", Stake("KingSpades_12"));
            Assert.Equal("9800.00", Text("m_Coins"));

            // The bet button comes back once the result has been shown and a new round is open.
            WaitFor(() => Interactable("m_BetButton"), 15);
            Assert.Equal("Card1", Player.Run(() => UIManager.Instance.m_WinAnimation.targetImage.sprite.name));
            Assert.Equal("2x", Text("m_BossterText"));
            Assert.False(Active("LoadingObject"));
            Assert.StartsWith("00:01:", Text("m_TimerText"));
            // The draw labels, read 2 s before the round ended, name the draw just held and the
            // one now taking bets.
            var held = JObject.Parse(Get("/api/app/gamecurrentdraw?gameId=braletra"))["currentdraw"];
            var next = JObject.Parse(Get("/api/app/gamenextdraw?gameId=braletra"))["nextdraw"];
            Assert.Equal(held["timeopen"] + " " + held["timeclose"], Text("m_CurrentDrawTimeText"));
            Assert.Equal(next["timeopen"] + " " + next["timeclose"], Text("m_NextDrawTimeText"));

            Do("type claimInputField " + id);
            Do("submit claimInputField");
            WaitFor(() => Active("winClaimPopup"), 5);
            Assert.Equal("Congratulations! You won 2200 points", Text("winClaimMessageText"));
            // The claim pays 100 × 11 × 2 = 2200 onto the server's 9900, so the coins reach
            // 12100.00.
            WaitFor(() => Text("m_Coins") == "12100.00", 5);
            WaitFor(() => !Active("winClaimPopup"), 4);
        }

        [Fact]
        public void OnTheMobileBuildAWinIsTaken_AndAWinLeftUntakenWaitsForTheNextVisit()
        {
            Open("BraleTra_M");
            Assert.False(Active("claimInputField"));
            Submit("100", "QueenClubs_6");
            // Draw 6 is QueenClubs_6, the booster is 1, and 100 wins 1100.
            EndRoundWith("6", 1);
            WaitFor(() => Active("m_TakeWinPopUp"), 15);
            Assert.Equal("1100", Text("m_TotalWinAmount"));
            WaitFor(() => Text("m_WinNumber") == "6", 5);
            Assert.False(Interactable("m_BetButton"));

            // Leaving without taking it: the next visit shows it again and keeps betting locked.
            Player.Run(() => SceneManager.LoadScene("BraleTra_M"));
            WaitFor(() => Console("scene") == "BraleTra_M", 5);
            // The popup is read again after the reload with the same amount, so the untaken win
            // outlives the scene.
            WaitFor(() => Active("m_TakeWinPopUp") && Text("m_TotalWinAmount") == "1100", 5);
            Assert.False(Interactable("JackHearts_1"));
            Do("click m_TakeButton");
            Assert.False(Active("m_TakeWinPopUp"));
            Assert.True(Interactable("JackHearts_1"));
            // The win is paid when it is taken: 9900 + 1100 = 11000, on screen and on the server.
            WaitFor(() => Text("m_Coins") == "11000.00", 5);
            Assert.Equal("11000", Points());
        }

        [Fact]
        public void TheInfoPanelListsTheTicketsOfADateRange()
        {
            Open();
            var id = Submit("10", "JackHearts_1");
            Do("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Assert.Equal("Upcoming", Text("Ticket1/statusText"));
            Assert.Equal("10", Text("Ticket1/playedText"));
            Assert.False(Active("Ticket2"));

            // No ticket falls in January 2020, so the list empties; HistoryRefresh then brings
            // back today's list and resets the from-date to today.
            Do("type m_FromHistoryDatePicker 2020-01-01");
            Do("type m_ToHistoryDatePicker 2020-01-31");
            Do("click FetchWithSelectedDateHistory");
            WaitFor(() => !Active("Ticket1"), 5);
            Do("click HistoryRefresh");
            WaitFor(() => Active("Ticket1"), 5);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("m_FromHistoryDatePicker/Text (TMP)"));
        }

        [Fact]
        public void TheInfoPanelsReportCoversADateRange_AndPrints()
        {
            var since = DateTime.UtcNow;
            Open();
            Submit("100", "JackHearts_1", "KingSpades_12");
            Do("click m_InfoButton");
            Do("click m_ResultDetails");
            // 100 on each of two cells makes 200 played.
            WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "200", 5);
            Assert.Equal("demo", Text("ReportRow(Clone)/nameText"));

            Do("click PrintReportButton");
            var report = Printed("Game Name       : BraleTra", since);
            Assert.Matches(@"Sale Point\s+: 200", report);
            Assert.Matches(@"Retailer Name\s+: demo", report);
            Assert.Matches(@"From Date\s+: " + DateTime.Today.ToString("yyyy-MM-dd"), report);

            Do("type m_FromReportDatePicker 2020-01-01");
            Do("type m_ToReportDatePicker 2020-01-31");
            Do("click FetchWithSelectedDateReport");
            // A January 2020 range has no sales, so the row shows 0.
            WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "0", 5);
        }

        [Fact]
        public void TheInfoPanelShowsASelectedTicketsDetailsForTwoSeconds()
        {
            Open();
            var id = Submit("10", "JackHearts_1", "QueenHearts_5");
            Do("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Do("click Ticket1/selectButton");
            Do("click m_DetailsButton");
            WaitFor(() => Text("m_ticketIdText") == id, 5);
            Assert.True(Active("m_PopUp"));
            // Two cells at 10 make 20 played.
            Assert.Equal("20", Text("m_PlayedAmount"));
            Assert.Equal("braletra", Text("ApiHandler/m_GameId"));
            WaitFor(() => !Active("m_PopUp"), 4);
        }

        [Fact]
        public void TheInfoPanelCancelsASelectedTicket_OnceOnly()
        {
            Open();
            var id = Submit("100", "JackHearts_1");
            Do("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Do("click Ticket1/selectButton");
            Do("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully", 5);
            WaitFor(() => Text("m_Coins") == "10000.00" && Text("Ticket1/statusText") == "Cancelled", 5);
            // The second cancel is refused, and the server stays at 10000, so the stake is
            // refunded only once.
            Do("click CancelTicketButton");
            WaitFor(() => Text("cancelTicketText") == "Ticket already cancelled", 5);
            Assert.Equal("10000", Points());
        }

        [Fact]
        public void TheInfoPanelReprintsASelectedTicket()
        {
            var since = DateTime.UtcNow;
            Open();
            var id = Submit("10", "JackHearts_1");
            Printed("Ticket ID: " + id, since);
            // The pause and the new since keep the first ticket's PDF from passing as the reprint.
            Pause(1.5);
            since = DateTime.UtcNow;
            Do("click m_InfoButton");
            WaitFor(() => Text("Ticket1/ticketIdText") == id, 5);
            Do("click Ticket1/selectButton");
            Do("click m_InfoPanel/ReprintButton");
            Printed("Ticket ID: " + id, since);
        }

        [Fact]
        public void TheInfoPanelClaimsASelectedWinningTicket_OrAllOfThem()
        {
            Open();
            Submit("10", "JackHearts_1");
            EndRoundWith("1", 1);
            // The bet button goes off when the round closes and comes back with the next round, so
            // the result exists before the claim.
            WaitFor(() => !Interactable("m_BetButton"), 5);
            WaitFor(() => Interactable("m_BetButton"), 15);
            // The home screen's claim-all button claims it in the info panel, which it opens.
            Do("click m_AllCalimHomeTicketsButton");
            WaitFor(() => Text("Ticket1/statusText") == "Claimed", 5);
            // 10 at booster 1 wins 110.
            Assert.Equal((10000 - 10 + 110).ToString(), Points());
            Do("click m_InfoCloseButton");
            var second = Submit("20", "JackHearts_1");
            Submit("50", "JackHearts_1");
            // DrawGame's overload is used directly here, without the GetTimer message.
            EndRoundWith("1", 1, 6);
            Do("click m_InfoButton");
            // Newest first: Ticket1 is the 50 ticket, Ticket2 the 20 ticket and Ticket3 the first
            // one, which is already claimed.
            WaitFor(() => Text("Ticket2/ticketIdText") == second, 5);

            Do("click Ticket2/selectButton");
            Do("click CalimTicketButton");
            WaitFor(() => Text("winClaimMessageText") == "Congratulations! You won 220 points", 5);

            Do("click AllClaimButton");
            WaitFor(() => Text("Ticket1/statusText") == "Claimed" && Text("Ticket3/statusText") == "Claimed", 5);
            // 20 wins 220, and AllClaim pays the 50 ticket's 550; 10000 - 80 + 110 + 220 + 550 =
            // 10800.
            Assert.Equal((10000 - 80 + 110 + 220 + 550).ToString(), Points());
            WaitFor(() => Text("m_Coins") == "10800.00", 5);
        }

        /// <summary>
        /// The ticket shows as Upcoming with 100; cancelling it marks it Canceled and brings the
        /// coins back to 10000.
        /// </summary>
        [Fact]
        public void TheCancelPanelListsTheTickets_AndCancelsTheSelectedOne()
        {
            Open();
            var id = Submit("100", "JackHearts_1");
            Do("click m_CancelReprintSectionButton");
            Do("click m_CancelButton");
            WaitFor(() => Text("CancelTicketRow(Clone)/TicketId") == id, 5);
            Assert.Equal("Upcoming", Text("CancelTicketRow(Clone)/ResultMessage"));
            Assert.Equal("100", Text("CancelTicketRow(Clone)/TotalPoints"));
            Do("click m_SelectTicket");
            Do("click cancelTicketButton");
            WaitFor(() => Text("CancelTicketRow(Clone)/ResultMessage") == "Canceled", 5);
            WaitFor(() => Text("m_Coins") == "10000.00", 5);
        }

        /// <summary>
        /// The same timing as the info panel's reprint test, reached through the cancel-and-reprint
        /// section instead.
        /// </summary>
        [Fact]
        public void TheReprintPanelPrintsTheChosenTicketAgain()
        {
            var since = DateTime.UtcNow;
            Open();
            var id = Submit("10", "JackHearts_1");
            Printed("Ticket ID: " + id, since);
            Pause(1.5);
            since = DateTime.UtcNow;
            Do("click m_CancelReprintSectionButton");
            Do("click m_ReprintButton");
            WaitFor(() => Text("ReprintTicketRow(Clone)/TicketId") == id, 5);
            Do("click ReprintTicketRow(Clone)/ReprintButton");
            Printed("Ticket ID: " + id, since);
            // In printer mode the info panel's reprint close buttons keep the panel open.
            Do("click m_InfoReprintButtonClose");
            Assert.True(Active("m_ReprintPanel"));
        }

        [Fact]
        public void OnTheMobileBuildTheReprintListViewsATicketsBets()
        {
            Open("BraleTra_M");
            Submit("50", "JackHearts_1", "KingSpades_12");
            Do("click m_CancelReprintSectionButton");
            Do("click m_ReprintButton");
            WaitFor(() => Text("ReprintTicketRow(Clone)/ReprintButton/Text (TMP)") == "View", 5);
            Do("click ReprintTicketRow(Clone)/ReprintButton");
            WaitFor(() => Active("viewBetPanel"), 5);
            // Each console line is split at its first ": ", and the value after it is kept for the
            // rows under ViewBetRow.
            var rows = Player.Run(() => PlayerConsole.Show()).Where(l => l.Contains("ViewBetRow(Clone)/")).Select(l => l.Split(new[] { ": " }, 2, StringSplitOptions.None)[1]).ToArray();
            // The rows give cell 1 with 50 and cell 12 with 50, in the order listed.
            Assert.Equal(new[] { "1", "50", "12", "50" }, rows);
            Do("click m_CloseViewBUtton");
            Assert.False(Active("viewBetPanel"));
        }

        [Fact]
        public void TheResultsPanelShowsTodaysResults_OrThoseOfAPickedDay()
        {
            Open();
            Do("click m_ResultsPanelButton");
            WaitFor(() => Player.Run(() => UnityEngine.Object.FindObjectsOfType<GameResultItem>().Length) > 0, 5);
            var first = Player.Run(() => UnityEngine.Object.FindObjectsOfType<GameResultItem>()[0]);
            // Result times read as hh:mm AM or PM, and each result image is a Card sprite.
            Assert.Matches(@"^\d\d:\d\d [AP]M$", Player.Run(() => first.TimeText.text));
            Assert.StartsWith("Card", Player.Run(() => first.ResultImage.sprite.name));
            Assert.False(Active("m_NoDataGameResult"));

            // No results exist for that day, so the no-data label shows and no GameResultItem is
            // left.
            Do("type m_SingleDatePicker 2020-01-01");
            Do("click m_ResultsPanel/FetchWithSelectedDate");
            WaitFor(() => Active("m_NoDataGameResult"), 5);
            Assert.Empty(Player.Run(() => UnityEngine.Object.FindObjectsOfType<GameResultItem>()));
        }

        [Fact]
        public void TheAccountPanelShowsTheDaysSales_ForADateRange_AndPrintsItsSlips()
        {
            var since = DateTime.UtcNow;
            Open();
            Submit("100", "JackHearts_1");
            Do("click m_AccountButton");
            // One 100 ticket makes the day's play points 100.
            WaitFor(() => Text("m_AccountPanel/playPointsText") == "100", 5);
            Assert.Equal("demo", Text("m_AccountUserNameText"));
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Text("AccountRow(Clone)/dateText"));
            Assert.Equal("100", Text("AccountRow(Clone)/playPointsText"));

            Do("click PrintButtonCounterSale");
            var counter = Printed("BraleTra:\nCounter Sale", since);
            Assert.Contains("Play : 100", counter);
            Assert.Matches(@"OutStanding :\s+100", counter);
            Do("click NetToPayButton");
            Do("click PrintButtonNetToPay");
            var net = Printed("BraleTra :\nNet To Pay", since);
            Assert.Matches(@"Net To Pay :\s+100", net);

            Do("click m_SelectDateButton");
            Assert.True(Active("m_DateObject"));
            Do("type m_FromHistoryDatePicker 2020-01-01");
            Do("type m_ToHistoryDatePicker 2020-01-02");
            Do("click m_AccountPanel/FetchWithSelectedDate");
            // Both the total of 0 and the absence of AccountData rows are awaited, so the old rows
            // must be removed as well.
            WaitFor(() => Text("m_AccountPanel/playPointsText") == "0" && Player.Run(() => UnityEngine.Object.FindObjectsOfType<AccountData>().Length) == 0, 5);
            Assert.Equal("2020-01-01", Text("m_AccountFromDate"));
        }

        /// <summary>
        /// The game's close button leads to Menu_M, and that menu's closeButton leads on to
        /// MainMenu.
        /// </summary>
        [Fact]
        public void TheCloseButtonsGoBackToTheMenu()
        {
            Open();
            Do("click m_CloseButton");
            WaitFor(() => Console("scene") == "Menu_M", 5);
            Do("click BraleTra");
            WaitFor(() => Console("scene") == "BraleTra", 5);
            Do("click closeButton");
            WaitFor(() => Console("scene") == "MainMenu", 5);
        }

        /// <summary>
        /// From the plain build the button leads to DusKaDam; after StartByName, the _T and _M
        /// builds lead to their matching DusKaDam scenes.
        /// </summary>
        [Fact]
        public void TheDusKaDumButtonSwitchesToThatBuildsDusKaDum()
        {
            Open();
            Do("click dumGameButton");
            WaitFor(() => Console("scene") == "DusKaDam", 5);
            // The terminal and mobile builds start on their own scene; DusKaDum's builds then read
            // the device (not a mobile one) and show their claim field.
            StartByName("BraleTra_T");
            Do("click dumGameButton");
            WaitFor(() => Console("scene") == "DusKaDam_T", 5);
            WaitFor(() => Active("claimInputField"), 5);
            StartByName("BraleTra_M");
            Do("click dumGameButton");
            WaitFor(() => Console("scene") == "DusKaDam_M", 5);
            WaitFor(() => Active("claimInputField"), 5);
        }

    }
}
