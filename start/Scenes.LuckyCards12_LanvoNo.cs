/*
 * Builds the LuckyCards12_LanvoNo scene and registers it under that name, laying out the same
 * managers, popups, two-part wheel, twelve card spots and seven group spots, chips, take-win
 * popup, info panel and date pickers as the LuckyCards12 builder. It also adds a
 * WheelBackgroundAnim root with an Image and three light sprites. It ends with a BarcodeGenerator
 * set for the LanvoNo ticket, with its print toggle on. As in that builder, objects are shared:
 * booster sprites between the result strip and the wheel, card spots between the table and
 * BetManager's lists, and date pickers between UIManager and DateSelected.
 */
using System.Collections.Generic;
using System.Linq;
using LuckyCards12_LanvoNo;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// GameScenes reaches this registration through its partial declaration.
        /// </summary>
        static partial void LuckyCards12_LanvoNoScenes() => Player.AddScene("LuckyCards12_LanvoNo", LuckyCards12_LanvoNoScene);

        /// <summary>LuckyCards12's twelve-card wheel with the LanvoNo ticket: as LuckyCards12's scene, with
        /// the wheel's lit background, a second close button and the shared printer set to the LanvoNo
        /// layout.</summary>
        static void LuckyCards12_LanvoNoScene()
        {
            // The API handler, the info panel and the printer are all given this id.
            const string gameId = "lanvono";
            // Badge makes named blank sprites: four for the boosters and three for the wheel
            // lights.
            Sprite Badge(string name) { var s = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
            // The helpers take a Component, so a popup is passed by its transform.
            Button NewButton(Component parent, string name) => Child(parent, name).AddComponent<Button>();
            TextMeshProUGUI NewText(Component parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();

            // Kept across scene loads; the sound manager wakes first, as the bet manager's Awake
            // plays the chip click.
            Root<SoundManager>("SoundManager");
            Root<PlayerData>("PlayerData");

            var api = Root<ApiHandler>("ApiHandler");
            api.m_gameId = gameId;
            // Each popup is made first, because its texts need it as their parent argument.
            api.winClaimPopup = Child(api, "winClaimPopup");
            api.winClaimMessageText = NewText(api.winClaimPopup.transform, "winClaimMessageText");
            api.noWinPopup = Child(api, "noWinPopup");
            api.noWinMessageText = NewText(api.noWinPopup.transform, "noWinMessageText");
            api.m_PopUp = Child(api, "m_PopUp");
            api.m_ticketIdText = NewText(api.m_PopUp.transform, "m_ticketIdText");
            api.m_GameId = NewText(api.m_PopUp.transform, "m_GameId");
            api.m_PlayedAmount = NewText(api.m_PopUp.transform, "m_PlayedAmount");
            api.m_WonAmount = NewText(api.m_PopUp.transform, "m_WonAmount");
            // The card's name and type images sit in the ticket popup next to its texts.
            api.cardNameImage = Child(api.m_PopUp.transform, "cardNameImage").AddComponent<Image>();
            api.cardTypeImage = Child(api.m_PopUp.transform, "cardTypeImage").AddComponent<Image>();

            var ui = Root<UIManager>("UIManager");
            var bets = Root<BetManager>("BetManager");
            var history = Root<GameHistoryHandler>("GameHistoryHandler");
            // The boosters run from 2x to 5x, at indices 0 to 3.
            history.boosterSprites = new List<Sprite> { Badge("Booster2x"), Badge("Booster3x"), Badge("Booster4x"), Badge("Booster5x") };

            // The wheel: two bodies that the physics step turns.
            var wheel = Root<Roulette>("Roulette");
            wheel.Out = Child(wheel, "Out");
            wheel.Out.AddComponent<Rigidbody2D>();
            wheel.In = Child(wheel, "In");
            wheel.In.AddComponent<Rigidbody2D>();
            // The wheel gets an array copy made now, so boosters added to the strip's list later
            // would not reach it.
            wheel.m_BossterSprites = history.boosterSprites.ToArray();
            // The lit background is its own root object. Its Image is added to that same object,
            // and it is given the three sprites WheelLight1 to WheelLight3.
            var lights = Root<WheelBackgroundAnim>("WheelBackground");
            lights.targetImage = lights.gameObject.AddComponent<Image>();
            lights.sprites = new List<Sprite> { Badge("WheelLight1"), Badge("WheelLight2"), Badge("WheelLight3") };

            // The table: a spot per card, named "<x>_<card>" as the bet request reads it, and the
            // group spots that stake every card of a suit or rank.
            var table = new GameObject("Table");
            // Keys are rank followed by suit, for example "JC", whose value is the spot Bet_JC.
            var spots = new Dictionary<string, BetAmount>();
            BetAmount Spot(string name)
            {
                // Each spot gets its BetAmount first and then a Button, which is stored in
                // BetButton; its chips stack under a child named Chips.
                var spot = Child(table.transform, name).AddComponent<BetAmount>();
                spot.BetButton = spot.gameObject.AddComponent<Button>();
                spot.chipsParrent = Child(spot, "Chips").transform;
                return spot;
            }
            // Looping three ranks over four suits gives twelve spots.
            foreach (var rank in new[] { "J", "Q", "K" })
                foreach (var suit in new[] { "H", "S", "D", "C" })
                    spots[rank + suit] = Spot("Bet_" + rank + suit);
            List<BetData> Group(System.Func<string, bool> member) =>
                spots.Where(p => member(p.Key)).Select(p => new BetData { bet = p.Value }).ToList();
            // These filters read the key's last letter as the suit and its first letter as the
            // rank, so "JC" lands in allClubsBets and in alJacksBets.
            bets.allHeartsBets = Group(c => c.EndsWith("H"));
            bets.allSpadesBets = Group(c => c.EndsWith("S"));
            bets.allDiamondsBets = Group(c => c.EndsWith("D"));
            bets.allClubsBets = Group(c => c.EndsWith("C"));
            bets.alJacksBets = Group(c => c.StartsWith("J"));
            bets.allQuuensBets = Group(c => c.StartsWith("Q"));
            bets.allKingsBets = Group(c => c.StartsWith("K"));
            var groups = new List<BetAmount>();
            // Group spots are built like card spots but flagged isSpecialBet and kept apart in
            // groups, so the suit and rank lists hold card spots only.
            BetAmount GroupSpot(string name) { var g = Spot(name); g.isSpecialBet = true; groups.Add(g); return g; }
            GroupSpot("AllHeartBet").isAllHearts = true;
            GroupSpot("AllSpadeBet").isAllSpades = true;
            GroupSpot("AllDiamondBet").isAllDiamonds = true;
            GroupSpot("AllClubsBet").isAllClubs = true;
            GroupSpot("AllJacksBet").isAllJacks = true;
            GroupSpot("AllQueensBet").isAllQueens = true;
            GroupSpot("AllKingsBet").isAllKings = true;
            // The bettable buttons are the twelve cards, then the seven groups: 19 buttons.
            ui.m_BetableButtons = spots.Values.Concat(groups).Select(s => s.BetButton).ToArray();

            // The chips: each button picks its value and grows, as the scene's OnClick does.
            var chips = new GameObject("Chips");
            // Values run from 5 to 1000, with 5 selected at the start; every listener looks up
            // BetManager.Instance at click time.
            foreach (var value in new[] { 5, 10, 50, 100, 500, 1000 })
            {
                var chip = NewButton(chips.transform, "Chip" + value);
                chip.onClick.AddListener(() => { BetManager.Instance.SetCurrentBet(value); BetManager.Instance.ScaleBetButton(chip.gameObject); });
                if (value == 5) bets.currentBetButton = chip.gameObject;
            }
            // The value text is added to the chip prefab before the UI manager receives it.
            var chipPrefab = Player.Prefab("Chip").AddComponent<ChipsGrand>();
            chipPrefab.chipsValueText = NewText(chipPrefab, "chipsValueText");
            ui.chipsPrefab = chipPrefab;
            ui.historyPrefab = Player.Prefab("HistoryItem").AddComponent<HistoryBase>();
            ui.m_SpecialHistoryPrefab = Player.Prefab("LastResult").AddComponent<HistoryBase_Special>();
            // UIManager.Instance is looked up when the button is clicked.
            NewButton(ui, "ClaimAllButton").onClick.AddListener(() => UIManager.Instance.OnAllClaimHomeButtonClciked());

            // The take-win popup (without a printer).
            ui.m_TakeWinPopUp = Child(ui, "m_TakeWinPopUp");
            // The take-win popup is made first, since its button and texts need its transform.
            ui.m_TakeButton = NewButton(ui.m_TakeWinPopUp.transform, "m_TakeButton");
            ui.m_WinNumber = NewText(ui.m_TakeWinPopUp.transform, "m_WinNumber");
            ui.m_WinDrawTime = NewText(ui.m_TakeWinPopUp.transform, "m_WinDrawTime");
            ui.m_TotalWinAmount_Popup = NewText(ui.m_TakeWinPopUp.transform, "m_TotalWinAmount_Popup");

            // The info panel: history and report tabs, ten pooled history rows, the report row.
            var info = Root<InfoPanel>("InfoPanel");
            info.gameId = gameId;
            // Set receives the field name as a string and is given the info panel's GameObject.
            Set(ui, "m_InfoPanel", info.gameObject);
            var historyPanel = Child(info, "GameHistory");
            var reportPanel = Child(info, "ResultDetails");
            Set(info, "GameHistory", historyPanel);
            Set(info, "ResultDetails", reportPanel);
            var rows = Child(historyPanel.transform, "HistoryContent");
            // Ten rows, Row0 to Row9, each with a GameHistoryData.
            for (int i = 0; i < 10; i++) Child(rows.transform, "Row" + i).AddComponent<GameHistoryData>();
            Set(info, "gameHistoryContentParent", rows.transform);
            Set(info, "reportDetailsContentParent", Child(reportPanel.transform, "ReportContent").transform);
            // The report row is a prefab given a ReportDetailsData, while its content parent lives
            // on the report tab.
            Set(info, "reportDetailsItemPrefab", Player.Prefab("ReportItem").AddComponent<ReportDetailsData>().gameObject);
            info.cancelTicketMessageBox = Child(info, "cancelTicketMessageBox");
            info.cancelTicketText = NewText(info.cancelTicketMessageBox.transform, "cancelTicketText");

            // The date pickers: the history pair and the report pair, read through DateSelected.
            var dates = Root<DateSelected>("DateSelected");
            // Each picker goes to DateSelected first, and the same instance to the UI manager, so
            // both read one picker.
            ui.m_FromHistoryDatePicker = dates.m_FromHistoryDatePicker = Child(historyPanel.transform, "m_FromHistoryDatePicker").AddComponent<DatePicker>();
            ui.m_ToHistoryDatePicker = dates.m_ToHistoryDatePicker = Child(historyPanel.transform, "m_ToHistoryDatePicker").AddComponent<DatePicker>();
            ui.m_FromReportDatePicker = dates.m_FromReportDatePicker = Child(reportPanel.transform, "m_FromReportDatePicker").AddComponent<DatePicker>();
            ui.m_ToReportDatePicker = dates.m_ToReportDatePicker = Child(reportPanel.transform, "m_ToReportDatePicker").AddComponent<DatePicker>();
            // The order is From and To history, then From and To report.
            ui.datePicker = new[] { ui.m_FromHistoryDatePicker, ui.m_ToHistoryDatePicker, ui.m_FromReportDatePicker, ui.m_ToReportDatePicker };

            Root<ClaimInputManager>("ClaimInputManager");
            // The printer prints the LanvoNo ticket while its print toggle is on.
            var printer = Root<BarcodeGenerator>("BarcodeGenerator");
            // This builder uses the BarcodeGenerator type itself and sets no gameName on it.
            printer.gameId = gameId;
            printer.isNewLanvoNoTicket = true;
            // The toggle is created and stored before isOn is set through that field.
            printer.m_PrintToggle = Child(printer, "m_PrintToggle").AddComponent<Toggle>();
            printer.m_PrintToggle.isOn = true;
        }
    }
}
