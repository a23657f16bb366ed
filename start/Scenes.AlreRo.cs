/*
 * Registers the AlreRo scene and builds it in code. It creates the managers on root objects, the
 * ticket popups, eight booster sprites, the card and chip templates, the chips, the ten spots and
 * the info panel. Chip listeners call BetManager with values they capture. Spot makes the spots,
 * which are then placed into two arrays in different orders. The info panel's members are filled
 * by name through Set.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;
using R = AlreRo;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Hooks the builder in under the name "AlreRo", which is the scene name Main accepts as
        /// its first argument.
        /// </summary>
        static partial void AlreRoScenes() => Player.AddScene("AlreRo", AlreRoScene.Build);

        static class AlreRoScene
        {
            /// <summary>AlreRo: the ten number spots Number_0..Number_9 around the Spine wheel,
            /// eight chips, the result cards (the latest one special) with their booster sprites,
            /// the home "claim all" button and the info panel with its dates.</summary>
            public static void Build()
            {
                // Shared by ApiHandler's m_gameId, the info panel and the printer.
                const string gameId = "alrero";
                Root<R.SoundManager>("SoundManager");
                Root<R.PlayerData>("PlayerData");
                var api = Root<R.ApiHandler>("ApiHandler");
                api.m_gameId = gameId;
                api.winClaimPopup = Child(api, "WinClaimPopup");
                api.winClaimMessageText = Label(api.winClaimPopup, "WinClaimMessage");
                api.noWinPopup = Child(api, "NoWinPopup");
                api.noWinMessageText = Label(api.noWinPopup, "NoWinMessage");
                api.m_PopUp = Child(api, "TicketDetails");
                api.m_ticketIdText = Label(api.m_PopUp, "TicketId");
                api.m_GameId = Label(api.m_PopUp, "GameId");
                api.m_PlayedAmount = Label(api.m_PopUp, "Played");
                api.m_WonAmount = Label(api.m_PopUp, "Won");
                api.m_TicketDetailResult = Label(api.m_PopUp, "Result");

                var history = Root<R.GameHistoryHandler>("GameHistoryHandler");
                // Range(2, 8) yields 2..9, giving eight blank 64×64 sprites with centred pivots,
                // named Booster2X..Booster9X; only their names tell them apart.
                history.boosterSprites = Enumerable.Range(2, 8)
                    .Select(b => { var s = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)); s.name = "Booster" + b + "X"; return s; }).ToList();

                var ui = Root<R.UIManager>("UIManager");
                // Each template gets the component its field's type requires.
                ui.chipsPrefab = Player.Prefab("Chip").AddComponent<R.ChipsGrand>();
                ui.historyPrefab = Player.Prefab("HistoryCard").AddComponent<R.HistoryBase>();
                ui.m_SpecialHistoryPrefab = Player.Prefab("SpecialHistoryCard").AddComponent<R.HistoryBase_Special>();
                ui.m_TakeWinPopUp = Child(ui, "TakeWinPopUp");
                ui.m_TakeButton = Child(ui.m_TakeWinPopUp.transform, "m_TakeButton").AddComponent<Button>();
                ui.m_WinNumber = Label(ui.m_TakeWinPopUp, "WinNumber");
                ui.m_WinDrawTime = Label(ui.m_TakeWinPopUp, "WinDrawTime");
                ui.m_TotalWinAmount_Popup = Label(ui.m_TakeWinPopUp, "TotalWinAmount_Popup");
                // The home claim-all button calls UIManager's handler directly, and no field keeps
                // a reference to it.
                Child(ui, "AllClaimHomeButton").AddComponent<Button>().onClick.AddListener(ui.OnAllClaimHomeButtonClciked);

                // Chips: each picks its value and shows its own highlight.
                var bets = Root<R.BetManager>("BetManager");
                var chips = new GameObject("Chips");
                // The 5 chip's highlight is BetManager's starting currentBetButton, and every
                // highlight starts hidden. A click sets the chip's value and passes that chip's
                // highlight to ScaleBetButton.
                foreach (var value in new[] { 5, 10, 20, 50, 100, 500, 1000, 5000 })
                {
                    var chip = Child(chips.transform, "Chip_" + value).AddComponent<Button>();
                    var selected = Child(chip, "Selected_" + value);
                    selected.SetActive(false);
                    if (value == 5) bets.currentBetButton = selected;
                    // foreach gives each iteration a fresh value, so every listener keeps its own
                    // chip value and highlight.
                    chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.ScaleBetButton(selected); });
                }

                // The spots: the buttons in the order 1..9, 0 (the win glow's), the amounts in the
                // order 0..9 (the number keys').
                var board = new GameObject("Board");
                // spots[n] is Number_n.
                var spots = Enumerable.Range(0, 10).Select(n => Spot(board.transform, n)).ToArray();
                // n % 10 maps 1..10 to 1..9 and then 0, so m_BetableButtons[0] is Number_1's
                // button and m_BetableButtons[9] is Number_0's.
                ui.m_BetableButtons = Enumerable.Range(1, 10).Select(n => spots[n % 10].BetButton).ToArray();
                // Here the index equals the number: m_BetableAmounts[7] is Number_7.
                ui.m_BetableAmounts = spots;

                // The info panel: history (pre-placed rows) and report tabs, each with its dates.
                var info = Root<R.InfoPanel>("InfoPanel");
                info.gameId = gameId;
                Set(ui, "m_InfoPanel", info.gameObject);
                // This close-button member name differs from AlleLio's m_InfoButtonClose, so each
                // string must match its own UIManager.
                Set(ui, "m_InfoCloseButton", Child(info, "m_InfoCloseButton").AddComponent<Button>());
                var historyTab = Child(info, "GameHistory");
                var reportTab = Child(info, "ResultDetails");
                Set(info, "GameHistory", historyTab);
                Set(info, "ResultDetails", reportTab);
                var rows = Child(historyTab.transform, "Rows");
                Set(info, "gameHistoryContentParent", rows.transform);
                // Ten history rows are placed ahead of time, each using its own button's image as
                // its background.
                for (int i = 0; i < 10; i++)
                {
                    var row = Child(rows.transform, "HistoryRow_" + i).AddComponent<R.GameHistoryData>();
                    row.selectButton = row.gameObject.AddComponent<Button>();
                    row.buttonBackground = row.selectButton.image;
                }
                Set(info, "reportDetailsContentParent", Child(reportTab.transform, "Rows").transform);
                Set(info, "reportDetailsItemPrefab", Player.Prefab("ReportDetailsItem").AddComponent<R.ReportDetailsData>().gameObject);
                info.cancelTicketMessageBox = Child(info, "CancelTicketMessage");
                info.cancelTicketText = Label(info.cancelTicketMessageBox, "CancelTicketText");
                var dates = Root<DateSelected>("DateSelected");
                // Chained assignment: DateSelected and UIManager hold the same four DatePickers,
                // in the order history from, history to, report from, report to.
                dates.m_FromHistoryDatePicker = ui.m_FromHistoryDatePicker = Child(historyTab.transform, "FromHistoryDate").AddComponent<DatePicker>();
                dates.m_ToHistoryDatePicker = ui.m_ToHistoryDatePicker = Child(historyTab.transform, "ToHistoryDate").AddComponent<DatePicker>();
                dates.m_FromReportDatePicker = ui.m_FromReportDatePicker = Child(reportTab.transform, "FromReportDate").AddComponent<DatePicker>();
                dates.m_ToReportDatePicker = ui.m_ToReportDatePicker = Child(reportTab.transform, "ToReportDate").AddComponent<DatePicker>();
                ui.datePicker = new[] { ui.m_FromHistoryDatePicker, ui.m_ToHistoryDatePicker, ui.m_FromReportDatePicker, ui.m_ToReportDatePicker };
                // The history tab's seven buttons and the report tab's three are handed to
                // InfoPanel by member name.
                foreach (var button in new[] { "HistoryRefresh", "FetchWithSelectedDateHistory", "CancelTicketButton", "CalimTicketButton", "m_DetailsButton", "ReprintButton", "AllClaimButton" })
                    Set(info, button, Child(historyTab.transform, button).AddComponent<Button>());
                foreach (var button in new[] { "ReportRefresh", "FetchWithSelectedDateReport", "PrintReportButton" })
                    Set(info, button, Child(reportTab.transform, button).AddComponent<Button>());
                // The history tab shows first.
                reportTab.SetActive(false);

                var printer = Root<R.BarcodeGenerator_AlreRo>("BarcodeGenerator");
                printer.gameName = "AlreRo";
                printer.gameId = gameId;
                // The wheel and claim input need no fields here; they only exist as roots.
                Root<R.SpineWheelController>("SpineWheel");
                Root<R.ClaimInputManager>("ClaimInputManager");
            }

            /// <summary>A spot "Number_n": its highlight (the first child), its number, its win
            /// glow and the place of its chip.</summary>
            static R.BetAmount Spot(Transform parent, int n)
            {
                var go = new GameObject("Number_" + n);
                go.transform.SetParent(parent, false);
                // The highlight is added before the other children and starts hidden; the number
                // label shows n.
                Child(go.transform, "HighLight").SetActive(false);
                Child(go.transform, "Number").AddComponent<TextMeshProUGUI>().text = n.ToString();
                var spot = go.AddComponent<R.BetAmount>();
                spot.BetButton = go.AddComponent<Button>();
                // The win glow starts hidden, and chipsParrent points at the Chips child.
                spot.BetButtonGlow = Child(go.transform, "Glow");
                spot.BetButtonGlow.SetActive(false);
                spot.chipsParrent = Child(go.transform, "Chips").transform;
                return spot;
            }

            static TextMeshProUGUI Label(GameObject parent, string name) => Child(parent.transform, name).AddComponent<TextMeshProUGUI>();
        }
    }
}
