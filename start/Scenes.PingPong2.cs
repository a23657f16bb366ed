using System.Linq;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    using PingPong2;

    public static partial class Scenes
    {
        static partial void PingPong2Scenes() => Player.AddScene("PingPong2", PingPong2);

        /// <summary>The game id that stubs/server/data.json approves for PingPong2.</summary>
        const string PingPong2Id = "ccqOpdpE";

        /// <summary>The chip values on PingPong2's chip buttons (10 is the one picked at start).</summary>
        static readonly float[] s_PingPong2Chips = { 10, 20, 50, 100, 500, 1000 };

        /// <summary>The twelve animals, in slot order, as WinAnimation's sounds name them.</summary>
        static readonly string[] s_PingPong2Animals =
            { "Lion", "Sparrow", "Cat", "Sparrow2", "Crow", "Goat", "Chicken", "Horse", "Dog", "Cow", "Monkey", "Elephant" };

        static void PingPong2()
        {
            // Awake order: the device check before ApiHandler, SoundManager before BetManager.
            Root<DeviceCheck>("DeviceCheck");
            Root<SoundManager>("SoundManager");
            Root<PlayerData>("PlayerData");
            var dates = Root<DateSelected>("DateSelected");

            // The chip buttons: each picks its value and is tinted.
            var bets = Root<BetManager>("BetManager");
            foreach (var value in s_PingPong2Chips)
            {
                var chip = Child(bets, "Chip" + value).AddComponent<Button>();
                chip.GetComponentInChildren<TextMeshProUGUI>().text = value.ToString();
                chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.ScaleBetButton(chip.gameObject); });
                if (value == 10) bets.currentBetButton = chip.gameObject;
            }

            // The server's popups, each with the texts it shows.
            var api = Root<ApiHandler>("ApiHandler");
            api.m_gameId = PingPong2Id;
            api.winClaimPopup = Child(api, "winClaimPopup");
            api.winClaimMessageText = Child(api.winClaimPopup.transform, "winClaimMessageText").AddComponent<TextMeshProUGUI>();
            api.noWinPopup = Child(api, "noWinPopup");
            api.noWinMessageText = Child(api.noWinPopup.transform, "noWinMessageText").AddComponent<TextMeshProUGUI>();
            api.m_PopUp = Child(api, "m_PopUp");
            foreach (var name in new[] { "m_ticketIdText", "m_GameId", "m_PlayedAmount", "m_WonAmount", "m_Result" })
                Set(api, name, Child(api.m_PopUp.transform, name).AddComponent<TextMeshProUGUI>());
            Root<GameHistoryHandler>("GameHistoryHandler");

            // The symbols that the result pulses through, a sprite each, and the one it reveals.
            var win = Root<WinAnimation>("WinAnimation");
            win.objectsToAnimate = s_PingPong2Animals.Select(a => Child(win, a)).ToList();
            win.spriteList = s_PingPong2Animals.Select(a => Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f))).ToList();
            win.targetObject = Child(win, "targetObject");
            win.targetImage = win.targetObject.AddComponent<Image>();
            win.winNumber = Child(win.targetObject.transform, "winNumber").AddComponent<TextMeshProUGUI>();

            var printer = Root<BarcodeGenerator>("BarcodeGenerator");
            printer.gameName = "PingPong2";
            printer.gameId = PingPong2Id;
            // ApiHandler shows and hides the same claim field and button that ClaimInputManager reads.
            var claim = Root<ClaimInputManager>("ClaimInputManager");
            api.claimInputField = claim.claimInputField = Child(claim, "claimInputField").AddComponent<TMP_InputField>();
            api.claimButton = claim.claimButton = Child(claim, "claimButton").AddComponent<Button>();

            // The info panel: the history tab with its pool of ticket rows, the report tab, and the
            // date pickers of both.
            var info = Root<InfoPanel>("InfoPanel");
            info.gameId = PingPong2Id;
            var history = Child(info, "GameHistory");
            var report = Child(info, "ResultDetails");
            report.SetActive(false);
            Set(info, "GameHistory", history);
            Set(info, "ResultDetails", report);
            dates.m_FromHistoryDatePicker = Child(history.transform, "m_FromHistoryDatePicker").AddComponent<DatePicker>();
            dates.m_ToHistoryDatePicker = Child(history.transform, "m_ToHistoryDatePicker").AddComponent<DatePicker>();
            dates.m_FromReportDatePicker = Child(report.transform, "m_FromReportDatePicker").AddComponent<DatePicker>();
            dates.m_ToReportDatePicker = Child(report.transform, "m_ToReportDatePicker").AddComponent<DatePicker>();
            var tickets = Child(history.transform, "Tickets");
            Set(info, "gameHistoryContentParent", tickets.transform);
            for (int i = 1; i <= 10; i++)
            {
                var row = Child(tickets.transform, "Ticket" + i);
                var select = row.AddComponent<Button>();
                var data = row.AddComponent<GameHistoryData>();
                data.selectButton = select;
                data.buttonBackground = select.image;
            }
            var reportItem = Player.Prefab("ReportItem");
            reportItem.AddComponent<ReportDetailsData>();
            Set(info, "reportDetailsItemPrefab", reportItem);
            Set(info, "reportDetailsContentParent", Child(report.transform, "Report").transform);

            var ui = Root<UIManager>("UIManager");
            Set(ui, "m_InfoPanel", info.gameObject);
            Set(ui, "m_InfoCloseButton", Child(info, "m_InfoCloseButton").AddComponent<Button>());
            ui.datePicker = new[] { dates.m_FromHistoryDatePicker, dates.m_ToHistoryDatePicker, dates.m_FromReportDatePicker, dates.m_ToReportDatePicker };
            // The home screen's claim-all button (inspector OnClick).
            Child(ui, "AllClaimHomeButton").AddComponent<Button>().onClick.AddListener(ui.OnAllClaimHomeButtonClciked);

            var chips = Player.Prefab("Chip");
            chips.AddComponent<ChipsGrand>();
            ui.chipsPrefab = chips.GetComponent<ChipsGrand>();
            var historyItem = Player.Prefab("HistoryItem");
            ui.historyPrefab = historyItem.AddComponent<HistoryBase>();

            // The twelve slots, named "Slot_<n>" as the bet code parses them.
            var board = Child(ui, "Board");
            ui.m_BetableButtons = Enumerable.Range(1, 12).Select(n =>
            {
                var slot = Child(board.transform, "Slot_" + n).AddComponent<Button>();
                var amount = slot.gameObject.AddComponent<BetAmount>();
                amount.BetButton = slot;
                amount.chipsParrent = slot.transform;
                return slot;
            }).ToArray();

            var print = Child(ui, "m_PrintButton").AddComponent<Button>();
            ui.m_PrintButton = print;
            ui.m_PrintButtonImage = print.image;

            // Cancel the last ticket, and the popup that tells how it went.
            ui.m_CancelPopup = Child(ui, "m_CancelPopup");
            ui.m_CancelPopupText = Child(ui.m_CancelPopup.transform, "m_CancelPopupText").AddComponent<TextMeshProUGUI>();

            // The take-win popup and what it shows.
            var take = ui.m_TakeWinPopUp = Child(ui, "m_TakeWinPopUp");
            ui.m_TakeButton = Child(take.transform, "m_TakeButton").AddComponent<Button>();
            ui.m_WinNumber = Child(take.transform, "m_WinNumber").AddComponent<TextMeshProUGUI>();
            ui.m_WinDrawTime = Child(take.transform, "m_WinDrawTime").AddComponent<TextMeshProUGUI>();
            ui.m_TotalWinAmount_Popup = Child(take.transform, "m_TotalWinAmount_Popup").AddComponent<TextMeshProUGUI>();
        }
    }
}
