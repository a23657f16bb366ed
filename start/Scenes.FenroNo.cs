/*
 * Builds the FenroNo scene in code, in the same way as the other games' scene builders. It makes
 * the root managers and a canvas holding UIManager, then the chip buttons, the twelve bet cards
 * with their matching win-animation items, the results strip, the barcode printer, claim input,
 * popups and the info panel with its date pickers. Each object is created and its component is
 * stored in a field of UIManager, ApiHandler, BetManager, InfoPanel or DateSelected, so those
 * components find their references already filled. Fields with no plain assignment here are
 * written by name through Set.
 */
using System.Collections.Generic;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    using FenroNo;

    public static partial class Scenes
    {
        /// <summary>
        /// One scene name and one build, with no parameters, unlike the other games, which register
        /// several builds of one builder.
        /// </summary>
        static partial void FenroNoScenes() => Player.AddScene("FenroNo", FenroNoScene);

        /// <summary>The twelve cards, each a bet slot named "Card_&lt;n&gt;"; the chips; the spin
        /// over the twelve cards; the last results; the info panel with its date pickers.</summary>
        static void FenroNoScene()
        {
            // This one id goes to ApiHandler, InfoPanel and the barcode printer, so requests,
            // history and printed tickets all carry the same game.
            const string gameId = "fenrono";
            // As in the other scenes, SoundManager is created before BetManager.
            Root<SoundManager>("SoundManager");
            var api = Root<ApiHandler>("ApiHandler");
            api.m_gameId = gameId;
            Root<PlayerData>("PlayerData");
            // Most of the scene's UI hangs under this canvas. Child takes the canvas as a
            // Component parent.
            var canvas = Root<Canvas>("Canvas");
            var ui = Child(canvas, "UIManager").AddComponent<UIManager>();
            var bets = Root<BetManager>("BetManager");

            // Chips: the value buttons that a scene wires to SetCurrentBet; 1 is chosen at the start.
            var chips = new List<GameObject>();
            // Each foreach iteration has its own value, so each lambda keeps its own chip. For
            // example, Chip_100 calls SetCurrentBet(100).
            foreach (var value in new[] { 1, 5, 10, 100, 500 })
            {
                var chip = Child(canvas, "Chip_" + value).AddComponent<Button>();
                // BetManager.Instance is read when the chip is clicked, not while the scene is
                // being built.
                chip.onClick.AddListener(() => BetManager.Instance.SetCurrentBet(value));
                chips.Add(chip.gameObject);
            }
            bets.betButtons = chips.ToArray();
            // The list follows the array order, so chips[0] is the chip worth 1. Reordering the
            // array changes the starting chip.
            bets.currentBetButton = chips[0];

            var chipPrefab = Player.Prefab("Chip").AddComponent<ChipsGrand>();
            // The value text is a child of the chip prefab itself, so every chip made from the
            // prefab carries it.
            chipPrefab.chipsValueText = Child(chipPrefab, "chipsValueText").AddComponent<TextMeshProUGUI>();
            ui.chipsPrefab = chipPrefab;

            // The twelve cards and the spin that runs over them.
            var cards = new List<Button>();
            var board = Child(canvas, "Cards");
            for (int n = 1; n <= 12; n++)
            {
                var card = Child(board.transform, "Card_" + n).AddComponent<Button>();
                // Each card's BetAmount points back at its own button.
                card.gameObject.AddComponent<BetAmount>().BetButton = card;
                cards.Add(card);
            }
            // The cards are in board order, so index 0 is Card_1 and index 11 is Card_12.
            ui.m_BetableButtons = cards.ToArray();
            var spin = Child(canvas, "WinAnimation").AddComponent<WinAnimation>();
            var items = new List<GameObject>();
            // Twelve animation items, one per card. Index i holds WinCard_(i+1), in the same order
            // as the cards.
            for (int n = 1; n <= 12; n++)
            {
                var item = Child(spin, "WinCard_" + n);
                // Each item gets an Image for its picture and a CanvasGroup.
                item.AddComponent<Image>();
                item.AddComponent<CanvasGroup>();
                items.Add(item);
            }
            spin.items = items.ToArray();
            ui.winAnimation = spin;

            // The last results, each with its card and, above 1, its booster's badge.
            var results = Root<GameHistoryHandler>("GameHistoryHandler");
            // Sprites are added in card order, so historySprites[0] is Card1 and
            // historySprites[11] is Card12.
            for (int n = 1; n <= 12; n++) results.historySprites.Add(FenroNoSprite("Card" + n));
            // The booster list holds a single sprite.
            results.boosterSprites = new List<Sprite> { FenroNoSprite("Booster2x") };
            var history = Player.Prefab("HistoryBase").AddComponent<HistoryBase>();
            // The history prefab's draw number, icon and booster badge are its own children, so
            // every history entry made from it has all three.
            history.m_BaseDrawNo = Child(history, "m_BaseDrawNo").AddComponent<TextMeshProUGUI>();
            history.m_BaseIcon = Child(history, "m_BaseIcon").AddComponent<Image>();
            history.m_BoosterValue = Child(history, "m_BoosterValue").AddComponent<Image>();
            ui.historyPrefab = history;

            // The printer gets the display name and the shared game id.
            var printer = Child(canvas, "BarcodeGenerator").AddComponent<BarcodeGenerator_Sorat>();
            printer.gameName = "FenroNo";
            printer.gameId = gameId;
            ui.barcodeGenerator = printer;

            var claim = Child(canvas, "ClaimInputManager").AddComponent<ClaimInputManager>();
            ui.claimInputManager = claim;

            // Popups, shown by the code.
            ui.m_TakeWinPopUp = Child(canvas, "TakeWinPopUp");
            ui.m_TakeButton = Child(ui.m_TakeWinPopUp.transform, "m_TakeButton").AddComponent<Button>();
            ui.m_WinNumber = Child(ui.m_TakeWinPopUp.transform, "m_WinNumber").AddComponent<TextMeshProUGUI>();
            ui.m_WinDrawTime = Child(ui.m_TakeWinPopUp.transform, "m_WinDrawTime").AddComponent<TextMeshProUGUI>();
            ui.m_TotalWinAmount_Popup = Child(ui.m_TakeWinPopUp.transform, "m_TotalWinAmount_Popup").AddComponent<TextMeshProUGUI>();
            // FenroNoPopup returns the popup already hidden and writes its Text child straight
            // into the ApiHandler field given as out.
            api.winClaimPopup = FenroNoPopup(canvas, "WinClaimPopup", out api.winClaimMessageText);
            api.noWinPopup = FenroNoPopup(canvas, "NoWinPopup", out api.noWinMessageText);
            // This popup's text stays in a local variable and gets its fixed message on the next
            // line.
            api.UserAlreadyLoginPopup = FenroNoPopup(canvas, "UserAlreadyLoginPopup", out var already);
            already.text = "User already logged in on another device";
            // The ticket-details popup's Text becomes the ticket id field. The close button and
            // the detail texts below are further children of the same popup.
            api.m_PopUp = FenroNoPopup(canvas, "TicketDetailsPopup", out api.m_ticketIdText);
            api.m_TicketDetailClose = Child(api.m_PopUp.transform, "m_TicketDetailClose").AddComponent<Button>();
            api.m_GameId = Child(api.m_PopUp.transform, "m_GameId").AddComponent<TextMeshProUGUI>();
            api.m_PlayedAmount = Child(api.m_PopUp.transform, "m_PlayedAmount").AddComponent<TextMeshProUGUI>();
            api.m_WonAmount = Child(api.m_PopUp.transform, "m_WonAmount").AddComponent<TextMeshProUGUI>();
            api.m_Result = Child(api.m_PopUp.transform, "m_Result").AddComponent<TextMeshProUGUI>();

            // The info panel (hidden by UIManager at the start): the history tab with its ten rows
            // and the ticket buttons, the report tab, and the date pickers joined to DateSelected.
            var infoObject = Child(canvas, "InfoPanel");
            // The panel object goes to UIManager by name through Set. Its InfoPanel component goes
            // into ui.infoPanel.
            Set(ui, "m_InfoPanel", infoObject);
            var info = infoObject.AddComponent<InfoPanel>();
            info.gameId = gameId;
            ui.infoPanel = info;
            Set(ui, "m_InfoCloseButton", Child(info, "m_InfoCloseButton").AddComponent<Button>());
            var historyTab = Child(info, "GameHistory");
            var reportTab = Child(info, "ResultDetails");
            // The report tab starts hidden, so the history tab is the one that shows first.
            reportTab.SetActive(false);
            Set(info, "GameHistory", historyTab);
            Set(info, "ResultDetails", reportTab);
            var rows = Child(historyTab.transform, "Rows");
            Set(info, "gameHistoryContentParent", rows.transform);
            // Ten history rows are placed in the scene instead of being made from a prefab.
            for (int i = 1; i <= 10; i++)
            {
                var row = Child(rows.transform, "HistoryRow_" + i).AddComponent<GameHistoryData>();
                // Each row is itself the button that selects it. buttonBackground is whatever
                // Image the row object already carries.
                row.selectButton = row.gameObject.AddComponent<Button>();
                row.buttonBackground = row.GetComponent<Image>();
            }
            info.CancelTicketButton = Child(historyTab.transform, "CancelTicketButton").AddComponent<Button>();
            info.CalimTicketButton = Child(historyTab.transform, "CalimTicketButton").AddComponent<Button>();
            info.m_DetailsButton = Child(historyTab.transform, "m_DetailsButton").AddComponent<Button>();
            info.ReprintButton = Child(historyTab.transform, "ReprintButton").AddComponent<Button>();
            info.AllClaimButton = Child(historyTab.transform, "AllClaimButton").AddComponent<Button>();
            info.HistoryRefresh = Child(historyTab.transform, "HistoryRefresh").AddComponent<Button>();
            info.FetchWithSelectedDateHistory = Child(historyTab.transform, "FetchWithSelectedDateHistory").AddComponent<Button>();
            info.m_HistoryNoData = Child(historyTab.transform, "m_HistoryNoData");
            // Each tab has its own "No Data Found" object, shown by the code when a fetch returns
            // nothing.
            Child(info.m_HistoryNoData.transform, "Text").AddComponent<TextMeshProUGUI>().text = "No Data Found";
            var reportRows = Child(reportTab.transform, "ReportRows");
            Set(info, "reportDetailsContentParent", reportRows.transform);
            // Report rows are made from this prefab under ReportRows.
            var reportItem = Player.Prefab("ReportItem").AddComponent<ReportDetailsData>();
            Set(info, "reportDetailsItemPrefab", reportItem.gameObject);
            info.PrintReportButton = Child(reportTab.transform, "PrintReportButton").AddComponent<Button>();
            info.ReportRefresh = Child(reportTab.transform, "ReportRefresh").AddComponent<Button>();
            info.FetchWithSelectedDateReport = Child(reportTab.transform, "FetchWithSelectedDateReport").AddComponent<Button>();
            info.m_ReportNoData = Child(reportTab.transform, "m_ReportNoData");
            Child(info.m_ReportNoData.transform, "Text").AddComponent<TextMeshProUGUI>().text = "No Data Found";

            // Unlike the DatePickers helper the other scenes use, these pickers sit inside the two
            // tabs. There is no single-day picker, so ui.datePicker holds four entries.
            var dates = Root<DateSelected>("DateSelected");
            dates.m_FromHistoryDatePicker = Child(historyTab.transform, "FromHistoryDate").AddComponent<DatePicker>();
            dates.m_ToHistoryDatePicker = Child(historyTab.transform, "ToHistoryDate").AddComponent<DatePicker>();
            dates.m_FromReportDatePicker = Child(reportTab.transform, "FromReportDate").AddComponent<DatePicker>();
            dates.m_ToReportDatePicker = Child(reportTab.transform, "ToReportDate").AddComponent<DatePicker>();
            ui.datePicker = new[] { dates.m_FromHistoryDatePicker, dates.m_ToHistoryDatePicker, dates.m_FromReportDatePicker, dates.m_ToReportDatePicker };

            // Claim all from the table, a public method that the scene wires.
            Child(canvas, "AllClaimHomeButton").AddComponent<Button>().onClick.AddListener(() => UIManager.Instance.OnAllClaimHomeButtonClciked());
        }

        /// <summary>A blank sprite with a name, as the stand-in's placeholders are.</summary>
        static Sprite FenroNoSprite(string name)
        {
            // A 64 by 64 texture with its pivot at the centre. Only the name set on the next line
            // tells one sprite from another.
            var sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>A hidden popup with its message text.</summary>
        static GameObject FenroNoPopup(Component parent, string name, out TextMeshProUGUI text)
        {
            var popup = Child(parent, name);
            // The message text is the popup's child named "Text".
            text = Child(popup.transform, "Text").AddComponent<TextMeshProUGUI>();
            // The popup is hidden before it is returned, so it starts closed until the code shows
            // it.
            popup.SetActive(false);
            return popup;
        }
    }
}
