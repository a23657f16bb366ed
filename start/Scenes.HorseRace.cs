/*
 * Builds the HorseRace scene in code and registers it under the name "HorseRace". The builder
 * makes the root managers (sound, player data, API handler, UI manager, bet manager, result strip,
 * printer, claim input). It then creates the named objects each manager reads: popups and their
 * labels, twelve horse slots plus the odd and even group slots, the Spine race object, the info
 * panel with its rows and four date pickers, and six chips. Several managers are handed the same
 * instances, so they all work on one set of slots and pickers. The BetAmount objects are shared by
 * UIManager's bettable buttons and BetManager's group lists, and the date pickers by UIManager and
 * DateSelected.
 */
using System.Collections.Generic;
using System.Linq;
using HorseRace;
using Spine.Unity;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// GameScenes reaches this registration through the partial declaration; the builder only
        /// runs when the scene is loaded through Player.
        /// </summary>
        static partial void HorseRaceScenes() => Player.AddScene("HorseRace", HorseRace);

        /// <summary>The race of twelve horses: bet slots Bet_1..Bet_12 and the odd and even groups,
        /// the chips and the random-bet buttons, the race (a Spine skeleton playing "H&lt;n&gt;"),
        /// the info panel with its pooled history rows and date pickers, and the game id that
        /// data.json approves. Popups hold their own texts.</summary>
        static void HorseRace()
        {
            // One id feeds the API handler, the info panel and the printer, so all three name the
            // same game.
            const string gameId = "horserace";
            // Kept across scene loads, and there before BetManager's Awake plays a click.
            Root<SoundManager>("SoundManager");
            Root<PlayerData>("PlayerData");

            var api = Root<ApiHandler>("ApiHandler");
            api.m_gameId = gameId;
            // Each popup is created before its labels, because Label needs the popup's GameObject
            // as its parent argument.
            api.winClaimPopup = Child(api, "winClaimPopup");
            api.winClaimMessageText = Label(api.winClaimPopup, "winClaimMessageText");
            api.noWinPopup = Child(api, "noWinPopup");
            api.noWinMessageText = Label(api.noWinPopup, "noWinMessageText");
            api.m_PopUp = Child(api, "m_PopUp");
            api.m_ticketIdText = Label(api.m_PopUp, "m_ticketIdText");
            api.m_GameId = Label(api.m_PopUp, "m_GameId");
            api.m_PlayedAmount = Label(api.m_PopUp, "m_PlayedAmount");
            api.m_WonAmount = Label(api.m_PopUp, "m_WonAmount");
            api.m_ResultAmount = Label(api.m_PopUp, "m_ResultAmount");

            var ui = Root<UIManager>("UIManager");
            // The prefabs get their components added here, and the UI manager keeps the component
            // reference rather than the GameObject.
            ui.chipsPrefab = Player.Prefab("Chips").AddComponent<ChipsGrand>();
            ui.historyPrefab = Player.Prefab("HistoryBase").AddComponent<HistoryBase>();
            ui.m_SpecialHistoryPrefab = Player.Prefab("HistoryBase_Special").AddComponent<HistoryBase_Special>();
            var horses = new List<BetAmount>();
            // n runs from 1 to 12, so the slots are Bet_1 to Bet_12, and list index i holds horse
            // i + 1. For example, index 0 is Bet_1.
            for (int n = 1; n <= 12; n++)
            {
                var slot = Child(ui, "Bet_" + n).AddComponent<Button>();
                var bet = slot.gameObject.AddComponent<BetAmount>();
                bet.BetButton = slot;
                horses.Add(bet);
            }
            var odd = Group("AllOddBet", b => b.isTop_Odd = true);
            var even = Group("AllEvenBet", b => b.isTop_Even = true);
            // The bettable buttons are the twelve horses in order, then odd, then even: 14 buttons
            // in all.
            ui.m_BetableButtons = horses.Append(odd).Append(even).Select(b => b.BetButton).ToArray();
            ui.m_TakeWinPopUp = Child(ui, "m_TakeWinPopUp");
            ui.m_TakeButton = Child(ui.m_TakeWinPopUp.transform, "m_TakeButton").AddComponent<Button>();
            ui.m_WinNumber = Label(ui.m_TakeWinPopUp, "m_WinNumber");
            ui.m_WinDrawTime = Label(ui.m_TakeWinPopUp, "m_WinDrawTime");
            ui.m_TotalWinAmount_Popup = Label(ui.m_TakeWinPopUp, "m_TotalWinAmount_Popup");
            // The home screen's claim-all button (inspector OnClick).
            Child(ui, "AllClaimHomeButton").AddComponent<Button>().onClick.AddListener(ui.OnAllClaimHomeButtonClciked);
            ui.m_BoosterPopUp = Child(ui, "m_BoosterPopUp");
            ui.m_BoosterPopUpText = Label(ui.m_BoosterPopUp, "m_BoosterPopUpText");
            // The booster popup starts hidden, with only its text wired.
            ui.m_BoosterPopUp.SetActive(false);

            // The race: the Spine skeleton on the object that shows while the horses run.
            var race = ui.m_HorseAnimGameObject = Child(ui, "m_HorseAnimGameObject");
            // The next-draw label shown on the race object is held by the API handler, not the UI
            // manager.
            api.m_NextDrawTimeText_Anim = Label(race, "m_NextDrawTimeText_Anim");
            // The Spine controller is its own root object; only its SkeletonGraphic sits on the
            // race object, under the name HorseRaceSkeleton.
            var spine = ui.m_horseRaceSpineAnimController = Root<HorseRaceSpineAnimController>("HorseRaceSpineAnimController");
            spine.spineAnimation = Child(race.transform, "HorseRaceSkeleton").AddComponent<SkeletonGraphic>();

            // The info panel: the history tab with its pooled rows (not made from a prefab) and
            // its date pickers, the report tab with its pickers; its buttons come from the wiring.
            var panelObject = Child(ui, "m_InfoPanel");
            // Set receives the field name as a string and is given the GameObject. The next line
            // stores the InfoPanel component of that same object in infoPanel.
            Set(ui, "m_InfoPanel", panelObject);
            var panel = ui.infoPanel = panelObject.AddComponent<InfoPanel>();
            panel.gameId = gameId;
            panel.cancelTicketMessageBox = Child(panel, "cancelTicketMessageBox");
            panel.cancelTicketText = Label(panel.cancelTicketMessageBox, "cancelTicketText");
            var history = Child(panel, "GameHistory");
            Set(panel, "GameHistory", history);
            var rows = Child(history.transform, "gameHistoryContentParent").transform;
            Set(panel, "gameHistoryContentParent", rows);
            // i runs from 1 to 10, giving Row1 to Row10, each carrying a GameHistoryData.
            for (int i = 1; i <= 10; i++) Child(rows, "Row" + i).AddComponent<GameHistoryData>();
            var report = Child(panel, "ResultDetails");
            Set(panel, "ResultDetails", report);
            // The report tab starts hidden, so the history tab is the one shown first.
            report.SetActive(false);
            Set(panel, "reportDetailsContentParent", Child(report.transform, "reportDetailsContentParent").transform);
            // Unlike the history rows, the report row is a prefab, and its ReportDetailsData is
            // added before the prefab is handed to the panel.
            var reportItem = Player.Prefab("ReportDetailsItem");
            reportItem.AddComponent<ReportDetailsData>();
            Set(panel, "reportDetailsItemPrefab", reportItem);
            ui.m_FromHistoryDatePicker = Child(history.transform, "m_FromHistoryDatePicker").AddComponent<DatePicker>();
            ui.m_ToHistoryDatePicker = Child(history.transform, "m_ToHistoryDatePicker").AddComponent<DatePicker>();
            ui.m_FromReportDatePicker = Child(report.transform, "m_FromReportDatePicker").AddComponent<DatePicker>();
            ui.m_ToReportDatePicker = Child(report.transform, "m_ToReportDatePicker").AddComponent<DatePicker>();
            // The order is From and To history, then From and To report. DateSelected is given
            // these same four instances below, so a date picked in one picker is what both
            // managers read.
            ui.datePicker = new[] { ui.m_FromHistoryDatePicker, ui.m_ToHistoryDatePicker, ui.m_FromReportDatePicker, ui.m_ToReportDatePicker };
            var dates = panelObject.AddComponent<DateSelected>();
            dates.m_FromHistoryDatePicker = ui.m_FromHistoryDatePicker;
            dates.m_ToHistoryDatePicker = ui.m_ToHistoryDatePicker;
            dates.m_FromReportDatePicker = ui.m_FromReportDatePicker;
            dates.m_ToReportDatePicker = ui.m_ToReportDatePicker;

            var printer = ui.barcodeGenerator = Root<BarcodeGenerator_HorseRace>("BarcodeGenerator");
            printer.gameName = "Horse Race";
            printer.gameId = gameId;

            // The chips: no code listens to them, the scene's buttons call the BetManager. The
            // groups list the horses they stake on.
            var bets = Root<BetManager>("BetManager");
            // Chip values run from 10 to 1000. Each pass of foreach gets a fresh value variable,
            // so each listener keeps its own value and chip. The 10 chip is the one selected at
            // the start.
            foreach (var value in new[] { 10, 20, 50, 100, 500, 1000 })
            {
                var chip = Child(bets, "Chip_" + value).AddComponent<Button>();
                chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.ScaleBetButton(chip.gameObject); });
                if (value == 10) bets.currentBetButton = chip.gameObject;
            }
            // Index i is horse i + 1, so the even indices 0, 2, … 10 are horses 1, 3, … 11 and go
            // to allOdd, while the odd indices are horses 2 to 12 and go to allEven. For example,
            // index 4 is Bet_5, which goes to allOdd. The group slots are not in horses, so
            // neither list contains them.
            bets.allOdd = horses.Where((h, i) => i % 2 == 0).Select(h => new BetData { bet = h }).ToList();
            bets.allEven = horses.Where((h, i) => i % 2 == 1).Select(h => new BetData { bet = h }).ToList();

            // The result strip: booster n shows sprite n - 2, horse n sprite n - 1.
            var strip = Root<GameHistoryHandler>("GameHistoryHandler");
            // Only index 0 exists here, and by the rule above it serves booster 2. The horse
            // sprites put Horse1 at index 0, so horse n gets the sprite named Horse<n>.
            strip.boosterSprites = new List<Sprite> { Art("Booster2x") };
            strip.horsesSprites = Enumerable.Range(1, 12).Select(n => Art("Horse" + n)).ToList();
            Root<ClaimInputManager>("ClaimInputManager");

            // Group slots are flagged isSpecialBet before the passed action sets their kind's
            // flag, for example isTop_Odd.
            BetAmount Group(string name, System.Action<BetAmount> kind)
            {
                var button = Child(ui, name).AddComponent<Button>();
                var group = button.gameObject.AddComponent<BetAmount>();
                group.BetButton = button;
                group.isSpecialBet = true;
                kind(group);
                return group;
            }
            // This local function is static, so it captures nothing from the builder.
            static TextMeshProUGUI Label(GameObject parent, string name) => Child(parent.transform, name).AddComponent<TextMeshProUGUI>();
            static Sprite Art(string name)
            {
                // Each sprite uses a blank 64×64 texture with a centred pivot, so only the
                // sprite's name tells one from another.
                var sprite = UnityEngine.Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
        }
    }
}
