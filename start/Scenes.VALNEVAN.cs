/*
 * Builds the VALNEVAN scene. The builder creates the root managers and a canvas, then places under
 * the canvas the chip, rebet, clear and undo buttons, the chip and history prefabs, and two
 * betting boards with the same layout. It also adds the win-animation overlay with its twelve
 * tickets, a drop zone, the printer, the popups, today's results panel, and the info panel with
 * its history and report tabs. ValnevanBoard makes the eighteen spots of one board, and
 * ValnevanPopup makes each hidden popup with its message text. The four date pickers are shared by
 * UIManager and DateSelected.
 */
using System.Collections.Generic;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    using VALNEVAN;

    public static partial class Scenes
    {
        /// <summary>
        /// Registers ValnevanScene with Player under the scene name "VALNEVAN".
        /// </summary>
        static partial void VALNEVANScenes() => Player.AddScene("VALNEVAN", ValnevanScene);

        /// <summary>The table of twelve icons: a spot per icon, the rows of three, and the odd and even
        /// specials that spread their stake over their icons; the crossed-ticket board; the
        /// win-animation board that mirrors the spots; the info panel and today's results.</summary>
        static void ValnevanScene()
        {
            // The id "valnevan" goes to ApiHandler, the printer and InfoPanel.
            const string gameId = "valnevan";
            Root<SoundManager>("SoundManager");
            var api = Root<ApiHandler>("ApiHandler");
            api.gameId = gameId;
            api.isPrinterEnabled = true;
            Root<PlayerData>("PlayerData");
            var canvas = Root<Canvas>("Canvas");
            // UIManager sits on a child of the canvas rather than on a root object.
            var ui = Child(canvas, "UIManager").AddComponent<UIManager>();
            ui.mainMenuScence = "MainMenu";
            var bets = Root<BetManager>("BetManager");
            Root<GameHistoryHandler>("GameHistoryHandler");
            Root<ClaimInputManager>("ClaimInputManager");

            // Chips: the value buttons that a scene wires to SetCurrentBet and SetBetGlow; 5 is chosen
            // at the start.
            var chips = Child(canvas, "Chips");
            // value is captured fresh on each pass, so Chip_100's listener sets a bet of 100 and
            // lights Chip_100's own Glow; BetManager.Instance is looked up when the button is
            // clicked.
            foreach (var value in new[] { 5, 10, 100, 1000 })
            {
                var chip = Child(chips.transform, "Chip_" + value).AddComponent<Button>();
                var glow = Child(chip, "Glow");
                chip.onClick.AddListener(() => { BetManager.Instance.SetCurrentBet(value); BetManager.Instance.SetBetGlow(glow); });
                if (value == 5) bets.DefaultLastSelectedGlow = glow;
            }
            Child(canvas, "RebetButton").AddComponent<Button>().onClick.AddListener(() => BetManager.Instance.Rebet());
            Child(canvas, "ClearButton").AddComponent<Button>().onClick.AddListener(() => BetManager.Instance.ClearAllBetAndReturnCoins());
            Child(canvas, "UndoButton").AddComponent<Button>().onClick.AddListener(() => BetManager.Instance.CancelSpecificBet());

            // The chip prefab carries both ChipsGrand and DraggableChip; its background image and
            // value text are children that ChipsGrand points to.
            var chipPrefab = Player.Prefab("Chip");
            var chipsGrand = chipPrefab.AddComponent<ChipsGrand>();
            chipPrefab.AddComponent<DraggableChip>();
            chipsGrand.chipBackground = Child(chipsGrand, "chipBackground").AddComponent<Image>();
            chipsGrand.chipsValueText = Child(chipsGrand, "chipsValueText").AddComponent<TextMeshProUGUI>();
            ui.chipsPrefab = chipsGrand;

            var history = Player.Prefab("HistoryBase").AddComponent<HistoryBase>();
            history.m_HistoryResult = history.gameObject.AddComponent<Image>();
            ui.historyPrefab = history;

            // The betting table and the win-animation board that mirrors it.
            ui.m_BetableButtons = ValnevanBoard(Child(canvas, "Board").transform, "Spot_");
            // The component and its overlay child keep their names as they stand, WinAimation and
            // WinAnimation. The overlay's WinBoard is built by the same ValnevanBoard call with
            // the WinSpot_ prefix, so m_BetDataWinAnimButton[i] mirrors m_BetableButtons[i]; for
            // example, index 16 is Spot_Odd on one board and WinSpot_Odd on the other.
            var winAnimation = Child(canvas, "WinAimation").AddComponent<WinAimation>();
            var overlay = Child(winAnimation, "WinAnimation");
            winAnimation.WinAnimation = overlay;
            ui.m_BetDataWinAnimButton = ValnevanBoard(Child(overlay.transform, "WinBoard").transform, "WinSpot_");
            // Slot i of WinAnimBetTexts gets the text named WinAnimBet_(i + 1), so slot 0 is
            // WinAnimBet_1 and slot 11 is WinAnimBet_12.
            for (int i = 0; i < 12; i++) winAnimation.WinAnimBetTexts[i] = Child(overlay.transform, "WinAnimBet_" + (i + 1)).AddComponent<TextMeshProUGUI>();
            // The wait popup sits inside its parent under the overlay, and its text sits inside
            // the popup; all three are stored through Set.
            var waitParent = Child(overlay.transform, "waitPopupParent");
            var waitPopup = Child(waitParent.transform, "waitPopup");
            Set(winAnimation, "waitPopupParent", waitParent);
            Set(winAnimation, "waitPopup", waitPopup);
            Set(winAnimation, "waitPopupText", Child(waitPopup.transform, "waitPopupText").AddComponent<TextMeshProUGUI>());
            // The crossed-ticket board: twelve tickets, each with its Glow, Icon and TicketAnim.
            var tickets = new List<Image>();
            var board = Child(canvas, "Tickets");
            // Tickets are added in order, so playingPictures[i] is Ticket_(i + 1). Only the Icon
            // child gets an Image; Glow and TicketAnim stay plain objects.
            for (int i = 1; i <= 12; i++)
            {
                var ticket = Child(board.transform, "Ticket_" + i).AddComponent<Image>();
                Child(ticket, "Glow");
                Child(ticket, "Icon").AddComponent<Image>();
                Child(ticket, "TicketAnim");
                tickets.Add(ticket);
            }
            Set(winAnimation, "playingPictures", tickets);
            ui.m_winAnimation = winAnimation;

            // The drop zone that takes a chip dragged off its spot.
            var drop = Child(canvas, "DropZone").AddComponent<DropZone>();
            // The Image gives the zone a graphic, which Unity's UI raycasts need in order to hit
            // it and deliver drop events.
            drop.gameObject.AddComponent<Image>();

            // The printer is also handed to UIManager as barcodeGenerator, so both hold the same
            // instance.
            var printer = Child(canvas, "BarcodeGenerator").AddComponent<BarcodeGenerator_Valnevan>();
            printer.gameId = gameId;
            ui.barcodeGenerator = printer;

            // Popups, shown by the code.
            ui.m_TakeWinPopUp = Child(canvas, "TakeWinPopUp");
            // Each take-win text is a child of the popup already stored in ui.m_TakeWinPopUp.
            ui.m_TakeButton = Child(ui.m_TakeWinPopUp.transform, "m_TakeButton").AddComponent<Button>();
            ui.m_WinNumber = Child(ui.m_TakeWinPopUp.transform, "m_WinNumber").AddComponent<TextMeshProUGUI>();
            ui.m_WinDrawTime = Child(ui.m_TakeWinPopUp.transform, "m_WinDrawTime").AddComponent<TextMeshProUGUI>();
            ui.m_TotalWinAmount_Popup = Child(ui.m_TakeWinPopUp.transform, "m_TotalWinAmount_Popup").AddComponent<TextMeshProUGUI>();
            // ValnevanPopup returns the hidden popup and, in the same call, fills the out field
            // with its Text child; here that field is ui.m_BetMessage.
            ui.m_BetMessagePanel = ValnevanPopup(canvas, "BetMessagePanel", out ui.m_BetMessage);
            api.winClaimPopup = ValnevanPopup(canvas, "WinClaimPopup", out api.winClaimMessageText);
            api.noWinPopup = ValnevanPopup(canvas, "NoWinPopup", out api.noWinMessageText);
            // The ticket-details popup's Text child becomes m_ticketIdText, and its other four
            // texts are added next as named children of the same popup.
            api.m_PopUp = ValnevanPopup(canvas, "TicketDetailsPopup", out api.m_ticketIdText);
            api.m_GameId = Child(api.m_PopUp.transform, "m_GameId").AddComponent<TextMeshProUGUI>();
            api.m_PlayedAmount = Child(api.m_PopUp.transform, "m_PlayedAmount").AddComponent<TextMeshProUGUI>();
            api.m_WonAmount = Child(api.m_PopUp.transform, "m_WonAmount").AddComponent<TextMeshProUGUI>();
            api.m_TicketDetailResult = Child(api.m_PopUp.transform, "m_TicketDetailResult").AddComponent<TextMeshProUGUI>();

            // Today's results, fetched when the panel opens.
            ui.m_ResultPanel = Child(canvas, "ResultPanel");
            // The results panel starts hidden. Its items come from the ResultItem prefab, whose
            // root Image is m_Icon and whose m_TimeText child holds the time.
            ui.m_ResultPanel.SetActive(false);
            var results = ui.m_ResultPanel.AddComponent<CurrentDayResult>();
            results.m_ResultParent = Child(results, "Results").transform;
            var resultItem = Player.Prefab("ResultItem").AddComponent<CurrentDayResultItem>();
            resultItem.m_Icon = resultItem.gameObject.AddComponent<Image>();
            resultItem.m_TimeText = Child(resultItem, "m_TimeText").AddComponent<TextMeshProUGUI>();
            results.m_ResultPrefab = resultItem;
            ui.m_CloseResultPanel = Child(results, "m_CloseResultPanel").AddComponent<Button>();

            // The info panel: the history tab with its ten rows and the ticket buttons, the report
            // tab, and the date pickers joined to DateSelected.
            ui.m_InfoPanel = Child(canvas, "InfoPanel");
            // The info panel starts hidden and is reachable from UIManager both as the m_InfoPanel
            // object and as the infoPanel component.
            ui.m_InfoPanel.SetActive(false);
            var info = ui.m_InfoPanel.AddComponent<InfoPanel>();
            info.gameId = gameId;
            ui.infoPanel = info;
            ui.m_CloseInfoPanel = Child(info, "m_CloseInfoPanel").AddComponent<Button>();
            var historyTab = Child(info, "GameHistory");
            var reportTab = Child(info, "ResultDetails");
            reportTab.SetActive(false);
            Set(info, "GameHistory", historyTab);
            Set(info, "ResultDetails", reportTab);
            var rows = Child(historyTab.transform, "Rows");
            Set(info, "gameHistoryContentParent", rows.transform);
            // Ten history rows, HistoryRow_1 to HistoryRow_10. Each row's added Button is its
            // selectButton, and its buttonBackground is whatever Image GetComponent finds on the
            // row.
            for (int i = 1; i <= 10; i++)
            {
                var row = Child(rows.transform, "HistoryRow_" + i).AddComponent<GameHistoryData>();
                row.selectButton = row.gameObject.AddComponent<Button>();
                row.buttonBackground = row.GetComponent<Image>();
                row.m_ResultImage = Child(row, "m_ResultImage").AddComponent<Image>();
            }
            info.CancelTicketButton = Child(historyTab.transform, "CancelTicketButton").AddComponent<Button>();
            info.CalimTicketButton = Child(historyTab.transform, "CalimTicketButton").AddComponent<Button>();
            info.m_DetailsButton = Child(historyTab.transform, "m_DetailsButton").AddComponent<Button>();
            info.ReprintButton = Child(historyTab.transform, "ReprintButton").AddComponent<Button>();
            info.AllClaimButton = Child(historyTab.transform, "AllClaimButton").AddComponent<Button>();
            info.HistoryRefresh = Child(historyTab.transform, "HistoryRefresh").AddComponent<Button>();
            info.FetchWithSelectedDateHistory = Child(historyTab.transform, "FetchWithSelectedDateHistory").AddComponent<Button>();
            info.m_HistoryNoData = Child(historyTab.transform, "m_HistoryNoData");
            Child(info.m_HistoryNoData.transform, "Text").AddComponent<TextMeshProUGUI>().text = "No Data Found";
            // The cancel message box hangs under the info panel rather than the canvas, and it
            // starts hidden.
            info.cancelTicketMessageBox = ValnevanPopup(info, "cancelTicketMessageBox", out info.cancelTicketText);
            var reportRows = Child(reportTab.transform, "ReportRows");
            Set(info, "reportDetailsContentParent", reportRows.transform);
            var reportItem = Player.Prefab("ReportItem").AddComponent<ReportDetailsData>();
            Set(info, "reportDetailsItemPrefab", reportItem.gameObject);
            info.PrintReportButton = Child(reportTab.transform, "PrintReportButton").AddComponent<Button>();
            info.ReportRefresh = Child(reportTab.transform, "ReportRefresh").AddComponent<Button>();
            info.FetchWithSelectedDateReport = Child(reportTab.transform, "FetchWithSelectedDateReport").AddComponent<Button>();
            info.m_ReportNoData = Child(reportTab.transform, "m_ReportNoData");
            Child(info.m_ReportNoData.transform, "Text").AddComponent<TextMeshProUGUI>().text = "No Data Found";

            // DateSelected is made only after both tabs exist. The chained assignments store each
            // picker in UIManager and DateSelected at once, so both hold the same four instances.
            var dates = Root<DateSelected>("DateSelected");
            ui.m_FromHistoryDatePicker = dates.m_FromHistoryDatePicker = Child(historyTab.transform, "FromHistoryDate").AddComponent<DatePicker>();
            ui.m_ToHistoryDatePicker = dates.m_ToHistoryDatePicker = Child(historyTab.transform, "ToHistoryDate").AddComponent<DatePicker>();
            ui.m_FromReportDatePicker = dates.m_FromReportDatePicker = Child(reportTab.transform, "FromReportDate").AddComponent<DatePicker>();
            ui.m_ToReportDatePicker = dates.m_ToReportDatePicker = Child(reportTab.transform, "ToReportDate").AddComponent<DatePicker>();
            ui.datePicker = new[] { ui.m_FromHistoryDatePicker, ui.m_ToHistoryDatePicker, ui.m_FromReportDatePicker, ui.m_ToReportDatePicker };
            // m_BetDataLocalUI is an empty array rather than null.
            ui.m_BetDataLocalUI = new Button[0];
        }

        /// <summary>A spot per icon, the four rows of three and the odd and even specials, each a
        /// button with its BetAmount, named prefix + its label.</summary>
        static Button[] ValnevanBoard(Transform parent, string prefix)
        {
            // spots collects every button in creation order: indices 0–11 are singles 1–12, 12–15
            // are the rows, 16 is Odd and 17 is Even, eighteen in all.
            var spots = new List<Button>();
            // Builds one button named prefix + label and gives it a BetAmount holding the values
            // it covers, plus an m_BetInfo child with its value text. It also adds three hidden
            // children, each stored through Set under its own name, then appends the button to
            // spots and returns the BetAmount.
            BetAmount Spot(string label, params float[] values)
            {
                var button = Child(parent, prefix + label).AddComponent<Button>();
                var spot = button.gameObject.AddComponent<BetAmount>();
                spot.BetButton = button;
                spot.BetValues = new List<float>(values);
                spot.m_BetInfo = Child(spot, "m_BetInfo");
                spot.m_BetInfoValue = Child(spot.m_BetInfo.transform, "m_BetInfoValue").AddComponent<TextMeshProUGUI>();
                foreach (var name in new[] { "m_Tick", "m_GreenGlow", "specialBetHighlightObjects" })
                {
                    var go = Child(spot, name);
                    go.SetActive(false);
                    Set(spot, name, go);
                }
                spots.Add(button);
                return spot;
            }
            var singles = new BetAmount[12];
            // singles[n - 1] keeps the BetAmount for icon n, whose only value is n, for the
            // specials below.
            for (int n = 1; n <= 12; n++) singles[n - 1] = Spot(n.ToString(), n);
            // n runs 1, 4, 7, 10, giving the rows 1-2-3, 4-5-6, 7-8-9 and 10-11-12.
            for (int n = 1; n <= 12; n += 3) Spot($"{n}-{n + 1}-{n + 2}", n, n + 1, n + 2);
            foreach (var (label, first) in new[] { ("Odd", 1), ("Even", 2) })
            {
                var targets = new List<BetAmount>();
                // Stepping by two from first picks 1, 3, 5, 7, 9, 11 for Odd and 2, 4, 6, 8, 10,
                // 12 for Even.
                for (int n = first; n <= 12; n += 2) targets.Add(singles[n - 1]);
                // Each target's first value is its icon number, so Odd's BetValues become 1, 3, 5,
                // 7, 9, 11, and the special also keeps its target spots.
                var special = Spot(label, targets.ConvertAll(t => t.BetValues[0]).ToArray());
                special.isSpecialBet = true;
                special.specialBetTargets = targets.ToArray();
            }
            return spots.ToArray();
        }

        /// <summary>A hidden popup with its message text.</summary>
        static GameObject ValnevanPopup(Component parent, string name, out TextMeshProUGUI text)
        {
            // The message text is created before the popup is hidden; parent may be any component,
            // such as the canvas or InfoPanel.
            var popup = Child(parent, name);
            text = Child(popup.transform, "Text").AddComponent<TextMeshProUGUI>();
            popup.SetActive(false);
            return popup;
        }
    }
}
