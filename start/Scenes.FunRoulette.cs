/*
 * Registers and builds the FunRoulette scene. FunRouletteScenes hands BuildFunRoulette to
 * Player.AddScene, and the builder then wires, in turn, the API popups, the UI manager, the bet
 * table, the chips, the wheel and zoom controls, the printer and the info panel. The table comes
 * from FrSpots, which lazily yields each spot's name and the numbers it covers. FrSpot turns each
 * of those pairs into a button carrying a BetAmount. One game id constant is shared by the API
 * handler, the barcode printer and the info panel, while FrText and FrSprites are shorthands for
 * adding a text label to a named child and for loading sprites by name.
 */
using System.Collections.Generic;
using System.Linq;
using FunRoulette;
using Spine.Unity;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        static partial void FunRouletteScenes()
        {
            // Only the delegate is registered; BuildFunRoulette is not called here.
            Player.AddScene("FunRoulette", BuildFunRoulette);
        }

        /// <summary>FunRoulette: the table of bet spots (each names the numbers it covers, 37 being
        /// 00), the chips, the Spine wheel, the info panel with its pooled history rows and date
        /// pickers, and the game id that data.json approves.</summary>
        static void BuildFunRoulette()
        {
            // One id is passed to the API handler, the barcode printer and the info panel, so all
            // three carry the same game id.
            const string gameId = "funroulette";

            // Each of the API handler's three popups (win claim, no win, ticket details) gets its
            // message or detail labels as TextMeshPro components on named children.
            var api = Root<ApiHandler>("ApiHandler");
            api.m_gameId = gameId;
            api.isPrinterEnabled = true; // the terminal's build, which prints its tickets
            api.winClaimPopup = Child(api, "winClaimPopup");
            api.winClaimMessageText = FrText(api.winClaimPopup, "winClaimMessageText");
            api.noWinPopup = Child(api, "noWinPopup");
            api.noWinMessageText = FrText(api.noWinPopup, "noWinMessageText");
            api.m_PopUp = Child(api, "TicketDetails");
            api.m_ticketIdText = FrText(api.m_PopUp, "m_ticketIdText");
            api.m_GameId = FrText(api.m_PopUp, "m_GameId");
            api.m_PlayedAmount = FrText(api.m_PopUp, "m_PlayedAmount");
            api.m_WonAmount = FrText(api.m_PopUp, "m_WonAmount");
            api.m_TicketDetailResult = FrText(api.m_PopUp, "m_TicketDetailResult");

            var ui = Root<UIManager>("UIManager");
            ui.mainMenuScence = "MainMenu";
            // The chip and history prefabs get their scripts added here, so the prefabs UIManager
            // holds carry ChipsGrand and HistoryBase.
            ui.chipsPrefab = Player.Prefab("Chips").AddComponent<ChipsGrand>();
            ui.historyPrefab = Player.Prefab("HistoryItem").AddComponent<HistoryBase>();
            // Sprites are loaded from Resources by name; a name that is not found leaves a null
            // entry in the array rather than throwing.
            ui.TitleSprites = FrSprites("Title_1", "Title_2");
            ui.DiamondSprites = FrSprites("Diamond_1", "Diamond_2", "Diamond_3");
            // Each glow object gets an Image so it has something to draw.
            ui.BetOkGlow = Child(ui, "BetOkGlow");
            ui.BetOkGlow.AddComponent<Image>();
            ui.PrevGlow = Child(ui, "PrevGlow");
            ui.PrevGlow.AddComponent<Image>();
            ui.m_TakeWinPopUp = Child(ui, "m_TakeWinPopUp");
            ui.m_WinNumber = FrText(ui.m_TakeWinPopUp, "m_WinNumber");
            ui.m_WinDrawTime = FrText(ui.m_TakeWinPopUp, "m_WinDrawTime");
            ui.m_TotalWinAmount_Popup = FrText(ui.m_TakeWinPopUp, "m_TotalWinAmount_Popup");

            // The table: every spot is a button whose BetAmount lists the numbers it covers.
            ui.Table = Child(ui, "Table");
            // ToList runs FrSpots once, so each spot's button is made once even though the list is
            // read twice below; without it, ToArray and Where would each enumerate the lazy query
            // and build a second set of buttons.
            var spots = FrSpots().Select(s => FrSpot(ui.Table, s.name, s.numbers)).ToList();
            // All 158 spots are bettable: 38 single numbers, 12 outside bets, 72 spots between
            // columns and 36 spots within columns.
            ui.m_BetableButtons = spots.ToArray();
            // Only the single-number spots are glow buttons: the prefix MBet_ matches MBet_0,
            // MBet_00 and MBet_1..MBet_36 (38 buttons) but not MLBet_, which starts with ML.
            Set(ui, "m_TableGlowButtons", spots.Where(b => b.name.StartsWith("MBet_")).ToArray());

            // The chips: a chip picks its value and lights its glow (Glow_1..Glow_8).
            var bets = Root<BetManager>("BetManager");
            var chips = Child(ui, "Chips");
            var coins = new List<Button>();
            // Index i pairs values[i] with glow Glow_(i+1); for example the 50 chip is index 3 and
            // lights Glow_4.
            var values = new[] { 1, 5, 10, 50, 100, 500, 1000, 5000 };
            for (int i = 0; i < values.Length; i++)
            {
                // The value is copied into a loop-local float so each click handler keeps its own
                // chip's value; the int 50 becomes 50f for SetCurrentBet.
                float value = values[i];
                var chip = Child(chips.transform, "Chip_" + values[i]).AddComponent<Button>();
                var glow = Child(chip, "Glow_" + (i + 1));
                // Only the first chip (value 1) starts lit, matching the default glow chosen
                // below.
                glow.SetActive(i == 0);
                // BetManager.Instance is read when the chip is clicked, not when the scene is
                // built.
                chip.onClick.AddListener(() => { BetManager.Instance.SetCurrentBet(value); BetManager.Instance.SetBetGlow(glow); });
                coins.Add(chip);
            }
            ui.m_CoinsButtons = coins.ToArray();
            // GetChild(0) is expected to be Chip_1, the first chip the loop added, so the default
            // glow is the same Glow_1 left active above.
            bets.DefaultLastSelectedGlow = chips.transform.GetChild(0).Find("Glow_1").gameObject;

            // The wheel, and the controls that the table zoom moves out of its way.
            var wheel = Child(ui, "Wheel").AddComponent<SkeletonGraphic>();
            // The Spine wheel is shared: the spin controller animates it, and the zoom animation
            // takes its transform as its target.
            Root<SpineRoulleteController>("SpineRoulleteController").spineAnimation = wheel;
            var zoom = Root<RouletteAnimations>("RouletteAnimations");
            zoom.RoulletetargetObject = wheel.transform;
            Set(zoom, "Table", ui.Table);
            // BetMoveRoullete is added on the zoom object itself; below it is given the rebet
            // button as betObject and a Target3 child as target.
            zoom.betMoveRoullete = zoom.gameObject.AddComponent<BetMoveRoullete>();
            ui.m_RebetButton = Child(ui, "m_RebetButton").AddComponent<Button>();
            ui.m_BetButton = Child(ui, "m_BetButton").AddComponent<Button>();
            ui.m_TakeButton = Child(ui, "m_TakeButton").AddComponent<Button>();
            var clear = Child(ui, "m_ClearButton").AddComponent<Button>();
            var cancel = Child(ui, "CancelSpecificBet").AddComponent<Button>();
            var zoomButton = Child(ui, "ZoomButton").AddComponent<Button>();
            // The clear, cancel-specific, bet and take buttons go to both UIManager and the zoom
            // animation, so both act on the same objects; the zoom side gets their GameObjects.
            Set(ui, "m_ClearButton", clear);
            Set(ui, "CancelSpecificBet", cancel);
            Set(zoom, "ZoomButton", zoomButton);
            // The zoom label is the first TextMeshProUGUI found on the zoom button or under it;
            // GetComponentInChildren returns null if there is none.
            Set(zoom, "ZoomButtonText", zoomButton.GetComponentInChildren<TextMeshProUGUI>());
            Set(zoom, "CancelBet", clear.gameObject);
            Set(zoom, "CancelSpecificBet", cancel.gameObject);
            Set(zoom, "BetOkButton", ui.m_BetButton.gameObject);
            Set(zoom, "ZoomButtonObject", zoomButton.gameObject);
            Set(zoom, "TakeButton", ui.m_TakeButton.gameObject);
            zoom.betMoveRoullete.betObject = ui.m_RebetButton.gameObject;
            zoom.betMoveRoullete.target = Child(zoom, "Target3");

            // These roots are created or looked up only for their presence in the scene; nothing
            // is kept from them.
            Root<PlayerData>("PlayerData");
            Root<SoundManager>("SoundManager");
            Root<GameHistoryHandler>("GameHistoryHandler");
            Root<ClaimInputManager>("ClaimInputManager");
            // The printer carries the display name and the same game id as the API handler.
            var printer = Root<BarcodeGenerator_FunRoullete>("BarcodeGenerator");
            printer.gameName = "Fun Roulette";
            printer.gameId = gameId;

            // The info panel (closed until the Info button opens it): history with its pooled rows,
            // the report, and the date pickers that DateSelected reads.
            var info = Child(ui, "InfoPanel").AddComponent<InfoPanel>();
            info.gameObject.SetActive(false);
            // UIManager holds the panel twice, as the GameObject it opens and as the InfoPanel
            // script.
            Set(ui, "m_InfoPanel", info.gameObject);
            ui.infoPanel = info;
            info.gameId = gameId;
            var history = Child(info, "GameHistory");
            var report = Child(info, "ResultDetails");
            // The report view starts hidden, so when the panel is first activated the history view
            // is the one showing.
            report.SetActive(false);
            Set(info, "GameHistory", history);
            Set(info, "ResultDetails", report);
            // These are the tab buttons for the history and report views.
            Set(info, "m_GameHistory", Child(info, "HistoryTab").AddComponent<Button>());
            Set(info, "m_ResultDetails", Child(info, "ReportTab").AddComponent<Button>());
            var rows = Child(history.transform, "HistoryList");
            // Exactly ten rows, HistoryRow1..HistoryRow10, are made here, each with its own select
            // button and background.
            for (int i = 1; i <= 10; i++)
            {
                var row = Child(rows.transform, "HistoryRow" + i).AddComponent<GameHistoryData>();
                row.selectButton = row.gameObject.AddComponent<Button>();
                row.buttonBackground = row.GetComponent<Image>();
            }
            Set(info, "gameHistoryContentParent", rows.transform);
            Set(info, "reportDetailsContentParent", Child(report.transform, "ReportList").transform);
            // Report rows, unlike history rows, are not made up front; only a prefab carrying
            // ReportDetailsData is given, along with the ReportList parent passed above.
            Set(info, "reportDetailsItemPrefab", Player.Prefab("ReportItem").AddComponent<ReportDetailsData>().gameObject);
            // Each view has its own fetch-by-date and refresh buttons and a No Data Found object.
            info.FetchWithSelectedDateHistory = Child(history.transform, "HistoryFetch").AddComponent<Button>();
            info.HistoryRefresh = Child(history.transform, "HistoryRefresh").AddComponent<Button>();
            info.m_HistoryNoData = Child(history.transform, "HistoryNoData");
            FrText(info.m_HistoryNoData, "Text").text = "No Data Found";
            info.FetchWithSelectedDateReport = Child(report.transform, "ReportFetch").AddComponent<Button>();
            info.ReportRefresh = Child(report.transform, "ReportRefresh").AddComponent<Button>();
            info.PrintReportButton = Child(report.transform, "PrintReport").AddComponent<Button>();
            info.m_ReportNoData = Child(report.transform, "ReportNoData");
            FrText(info.m_ReportNoData, "Text").text = "No Data Found";
            info.cancelTicketMessageBox = Child(info, "cancelTicketMessageBox");
            info.cancelTicketText = FrText(info.cancelTicketMessageBox, "cancelTicketText");

            var dates = Root<DateSelected>("DateSelected");
            // Each picker is a single instance held by both UIManager and DateSelected, so a date
            // set on it is what both read.
            ui.m_FromHistoryDatePicker = dates.m_FromHistoryDatePicker = Child(history.transform, "FromHistoryDate").AddComponent<DatePicker>();
            ui.m_ToHistoryDatePicker = dates.m_ToHistoryDatePicker = Child(history.transform, "ToHistoryDate").AddComponent<DatePicker>();
            ui.m_FromReportDatePicker = dates.m_FromReportDatePicker = Child(report.transform, "FromReportDate").AddComponent<DatePicker>();
            ui.m_ToReportDatePicker = dates.m_ToReportDatePicker = Child(report.transform, "ToReportDate").AddComponent<DatePicker>();
            // The datePicker array keeps the order from-history, to-history, from-report,
            // to-report.
            ui.datePicker = new[] { ui.m_FromHistoryDatePicker, ui.m_ToHistoryDatePicker, ui.m_FromReportDatePicker, ui.m_ToReportDatePicker };
        }

        /// <summary>The spots of the table, by the names the code parses (payout hints, win glow),
        /// with the numbers each covers. Numbers stand in three rows of twelve columns: column c
        /// holds 3c-2 (bottom), 3c-1 (middle) and 3c (top); 0 and 00 stand at the left.</summary>
        static IEnumerable<(string name, int[] numbers)> FrSpots()
        {
            // 00 is encoded as 37 wherever a spot lists its numbers, since the lists are numeric.
            const int dz = 37; // 00
            // The range is inclusive: Range(1, 36) gives 36 numbers, and Range(4, 6) gives 4, 5
            // and 6.
            int[] Range(int from, int to) => Enumerable.Range(from, to - from + 1).ToArray();
            // These are the 18 red numbers; black is every other number from 1 to 36, so 0 and 00
            // are neither red nor black.
            var red = new[] { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

            yield return ("MBet_0", new[] { 0 });
            yield return ("MBet_00", new[] { dz });
            for (int n = 1; n <= 36; n++) yield return ("MBet_" + n, new[] { n });
            // Column bets by row: r = 1 keeps the n with (n - 1) % 3 == 0, that is 1, 4, ..., 34
            // (bottom row), and r = 3 gives 3, 6, ..., 36 (top row).
            for (int r = 1; r <= 3; r++) yield return ($"Bet_2to1({r})", Range(1, 36).Where(n => (n - r) % 3 == 0).ToArray());
            // Dozens: d = 2 gives Range(13, 24).
            for (int d = 1; d <= 3; d++) yield return ($"Bet_{d}to12", Range(12 * d - 11, 12 * d));
            yield return ("Bet_1to18", Range(1, 18));
            yield return ("Bet_19to36", Range(19, 36));
            yield return ("Bet_Even", Range(1, 36).Where(n => n % 2 == 0).ToArray());
            yield return ("Bet_Odd", Range(1, 36).Where(n => n % 2 == 1).ToArray());
            yield return ("Bet_AllRed", red);
            yield return ("Bet_Black", Range(1, 36).Except(red).ToArray());

            // Six lines of twelve: the first spot of each touches 0/00, the others lie between
            // columns i and i+1 (splits, corners and six-lines) along the rows.
            var first = new[] { new[] { dz, 3 }, new[] { dz, 2, 3 }, new[] { 0, dz, 2 }, new[] { 0, 1, 2 }, new[] { 0, 1 }, new[] { 0, dz, 1, 2, 3 } };
            // b picks the kind of spot and i its place along the rows; names run from MLBet_Row_1
            // (b = 0, i = 0) to MLBet_Row_72 (b = 5, i = 11).
            for (int b = 0; b < 6; b++)
                for (int i = 0; i < 12; i++)
                {
                    int[] numbers = i == 0 ? first[b] : b switch
                    {
                        0 => new[] { 3 * i, 3 * i + 3 },
                        1 => new[] { 3 * i - 1, 3 * i, 3 * i + 2, 3 * i + 3 },
                        2 => new[] { 3 * i - 1, 3 * i + 2 },
                        3 => new[] { 3 * i - 2, 3 * i - 1, 3 * i + 1, 3 * i + 2 },
                        4 => new[] { 3 * i - 2, 3 * i + 1 },
                        _ => Range(3 * i - 2, 3 * i + 3),
                    };
                    yield return ("MLBet_Row_" + (12 * b + i + 1), numbers);
                }

            // Within each column: the splits top-middle (H1) and middle-bottom (H2), and the street.
            for (int c = 1; c <= 12; c++) yield return ("H1Bet_Row_" + c, new[] { 3 * c - 1, 3 * c });
            for (int c = 1; c <= 12; c++) yield return ("H2Bet_Row_" + c, new[] { 3 * c - 2, 3 * c - 1 });
            for (int c = 1; c <= 12; c++) yield return ("BLBet_Row_" + c, Range(3 * c - 2, 3 * c));
        }

        /// <summary>
        /// Builds one spot: a button with a BetAmount listing its numbers as floats (00 as 37f),
        /// one highlight Image, and a Chips child given as the spot's chip parent.
        /// </summary>
        static Button FrSpot(GameObject table, string name, int[] numbers)
        {
            var button = Child(table.transform, name).AddComponent<Button>();
            var spot = button.gameObject.AddComponent<BetAmount>();
            spot.BetButton = button;
            spot.BetValues = numbers.Select(n => (float)n).ToList();
            var highlight = Child(button, "Highlight").AddComponent<Image>();
            highlight.color = new Color(1, 1, 1, 0); // lit while pointed at, and when the spot wins
            spot.BetHighligts.Add(highlight);
            spot.chipsParrent = Child(button, "Chips").transform;
            return button;
        }

        /// <summary>
        /// Adds a TextMeshPro label to the named child of parent.
        /// </summary>
        static TextMeshProUGUI FrText(GameObject parent, string name) => Child(parent.transform, name).AddComponent<TextMeshProUGUI>();

        /// <summary>
        /// Loads each named sprite from Resources, keeping the order of the names.
        /// </summary>
        static Sprite[] FrSprites(params string[] names) => names.Select(n => Resources.Load<Sprite>(n)).ToArray();
    }
}
