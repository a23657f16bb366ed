/*
 * Builds the PingPong1 scene in code. It registers a builder under the scene name, creates the
 * root managers, and wires each chip button to BetManager. It then gives ApiHandler, the printer
 * and InfoPanel the game id and the popups and texts they fill, and hands UIManager its info
 * panel, date pickers, prefabs, twelve betting slots and take-win popup. DateSelected is made
 * early, but its four date pickers are filled in only once the info panel's tabs exist. Members
 * named by string go through Set rather than direct assignment.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    using PingPong1;

    public static partial class Scenes
    {
        /// <summary>
        /// Player.AddScene receives the builder method itself, so nothing in the scene is made
        /// until Player invokes it for the name "PingPong1".
        /// </summary>
        static partial void PingPong1Scenes() => Player.AddScene("PingPong1", PingPong1);

        /// <summary>The game id that stubs/server/data.json approves for PingPong1.</summary>
        const string PingPong1Id = "pingpong1";

        /// <summary>The chip values on PingPong1's chip buttons (10 is the one picked at start).</summary>
        static readonly float[] s_PingPong1Chips = { 10, 20, 50, 100, 500, 1000 };

        /// <summary>The twelve animals, in slot order, as WinAnimation's sounds name them.</summary>
        static readonly string[] s_PingPong1Animals =
            { "Lion", "Sparrow", "Cat", "Sparrow2", "Crow", "Goat", "Chicken", "Horse", "Dog", "Cow", "Monkey", "Elephant" };

        /// <summary>
        /// Each reference is kept in a local so that a later group can fill it in; for example,
        /// dates is made here but gets its pickers only after the history and report tabs exist.
        /// </summary>
        static void PingPong1()
        {
            // Awake order: the device check before ApiHandler, SoundManager before BetManager.
            Root<DeviceCheck>("DeviceCheck");
            Root<SoundManager>("SoundManager");
            Root<PlayerData>("PlayerData");
            var dates = Root<DateSelected>("DateSelected");

            // The chip buttons: each picks its value and enlarges itself.
            var bets = Root<BetManager>("BetManager");
            // value is a fresh variable on each pass, so each listener keeps its own chip value:
            // the Chip500 button calls SetCurrentBet(500), not the loop's last value.
            foreach (var value in s_PingPong1Chips)
            {
                // These values have no fraction, so ToString gives "10" through "1000" and the
                // children are named Chip10 to Chip1000.
                var chip = Child(bets, "Chip" + value).AddComponent<Button>();
                chip.GetComponentInChildren<TextMeshProUGUI>().text = value.ToString();
                chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.ScaleBetButton(chip.gameObject); });
                // Only the 10 chip becomes currentBetButton; the float comparison is exact because
                // 10 is held exactly.
                if (value == 10) bets.currentBetButton = chip.gameObject;
            }

            // The server's popups, each with the texts it shows.
            var api = Root<ApiHandler>("ApiHandler");
            // The same PingPong1Id also goes to the printer and InfoPanel below.
            api.m_gameId = PingPong1Id;
            api.winClaimPopup = Child(api, "winClaimPopup");
            api.winClaimMessageText = Child(api.winClaimPopup.transform, "winClaimMessageText").AddComponent<TextMeshProUGUI>();
            api.noWinPopup = Child(api, "noWinPopup");
            api.noWinMessageText = Child(api.noWinPopup.transform, "noWinMessageText").AddComponent<TextMeshProUGUI>();
            api.m_PopUp = Child(api, "m_PopUp");
            // Each string is both the name of the child under m_PopUp and the member that Set
            // fills with that child's text.
            foreach (var name in new[] { "m_ticketIdText", "m_GameId", "m_PlayedAmount", "m_WonAmount", "m_Result" })
                Set(api, name, Child(api.m_PopUp.transform, name).AddComponent<TextMeshProUGUI>());
            // GameHistoryHandler gets a one-entry boosterSprites list: a blank 64×64 sprite cut
            // from a new texture and pivoted at its centre.
            Root<GameHistoryHandler>("GameHistoryHandler").boosterSprites = new List<Sprite> { Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)) };

            var win = Root<WinAnimation>("WinAnimation");
            // Select keeps the order of s_PingPong1Animals, so gameObjects[0] is the Lion child
            // and gameObjects[11] is the Elephant child.
            win.gameObjects = s_PingPong1Animals.Select(a => Child(win, a)).ToArray();

            var printer = Root<BarcodeGenerator_PingPong1>("BarcodeGenerator");
            printer.gameName = "PingPong1";
            printer.gameId = PingPong1Id;
            Root<ClaimInputManager>("ClaimInputManager");

            // The info panel: the history tab with its pool of ticket rows, the report tab, and the
            // date pickers of both.
            var info = Root<InfoPanel>("InfoPanel");
            info.gameId = PingPong1Id;
            var history = Child(info, "GameHistory");
            var report = Child(info, "ResultDetails");
            // The report tab starts hidden, which leaves the history tab as the one shown.
            report.SetActive(false);
            Set(info, "GameHistory", history);
            Set(info, "ResultDetails", report);
            dates.m_FromHistoryDatePicker = Child(history.transform, "m_FromHistoryDatePicker").AddComponent<DatePicker>();
            dates.m_ToHistoryDatePicker = Child(history.transform, "m_ToHistoryDatePicker").AddComponent<DatePicker>();
            dates.m_FromReportDatePicker = Child(report.transform, "m_FromReportDatePicker").AddComponent<DatePicker>();
            dates.m_ToReportDatePicker = Child(report.transform, "m_ToReportDatePicker").AddComponent<DatePicker>();
            var tickets = Child(history.transform, "Tickets");
            Set(info, "gameHistoryContentParent", tickets.transform);
            // Ten rows, Ticket1 to Ticket10. Each row is a button plus a GameHistoryData whose
            // selectButton and buttonBackground point at that button and its image.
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
            // The pickers are listed as history from, history to, report from and report to, the
            // same four instances DateSelected holds.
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
            // Range(1, 12) yields 1 to 12, so index 0 of m_BetableButtons is Slot_1 and index 11
            // is Slot_12; ToArray runs the lambda once per slot right here.
            ui.m_BetableButtons = Enumerable.Range(1, 12).Select(n =>
            {
                var slot = Child(board.transform, "Slot_" + n).AddComponent<Button>();
                var amount = slot.gameObject.AddComponent<BetAmount>();
                amount.BetButton = slot;
                // Chips placed on a slot go under that slot's own transform.
                amount.chipsParrent = slot.transform;
                return slot;
            }).ToArray();

            var print = Child(ui, "m_PrintButton").AddComponent<Button>();
            ui.m_PrintButton = print;
            ui.m_PrintButtonText = print.GetComponentInChildren<TextMeshProUGUI>();

            // The take-win popup and what it shows.
            var take = ui.m_TakeWinPopUp = Child(ui, "m_TakeWinPopUp");
            ui.m_TakeButton = Child(take.transform, "m_TakeButton").AddComponent<Button>();
            ui.m_WinNumber = Child(take.transform, "m_WinNumber").AddComponent<TextMeshProUGUI>();
            ui.m_WinDrawTime = Child(take.transform, "m_WinDrawTime").AddComponent<TextMeshProUGUI>();
            ui.m_TotalWinAmount_Popup = Child(take.transform, "m_TotalWinAmount_Popup").AddComponent<TextMeshProUGUI>();
        }
    }
}
