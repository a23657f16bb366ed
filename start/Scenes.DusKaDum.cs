using System.Collections.Generic;
using DusKaDum;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>DusKaDum's scenes. "DusKaDum" is the one the menu opens and "DusKaDam" the one
        /// BraleTra's desktop build switches to (both isExe: closing goes to the main menu);
        /// "DusKaDam_T" and "DusKaDam_M" are the terminal and mobile builds that BraleTra_T and
        /// BraleTra_M switch to, whose close button goes back to them.</summary>
        static partial void DusKaDumScenes()
        {
            Player.AddScene("DusKaDum", () => DusKaDumScene(exe: true));
            Player.AddScene("DusKaDam", () => DusKaDumScene(exe: true));
            Player.AddScene("DusKaDam_T", () => DusKaDumScene(exe: false));
            Player.AddScene("DusKaDam_M", () => DusKaDumScene(exe: false));
        }

        static void DusKaDumScene(bool exe)
        {
            // The terminal and mobile builds' scenes can be started by name: the device check,
            // which ApiHandler and UIManager read, comes first.
            if (!exe) Root<DeviceCheck>("DeviceCheck");
            // SoundManager before BetManager, whose Awake plays a sound. Both stay across scene
            // loads, as BraleTra's do, so their objects are named after the game.
            Root<SoundManager>("DusKaDumSoundManager");
            Root<PlayerData>("DusKaDumPlayerData");
            var dates = DatePickers();

            var api = Root<ApiHandler>("ApiHandler");
            api.m_gameId = "duskadum";

            // The board: boxes "Bet1" to "Bet12", each showing its stake on its label.
            var bets = Root<BetManager>("BetManager");
            var board = new GameObject("Board");
            var betable = new List<Button>();
            for (int n = 1; n <= 12; n++)
            {
                var button = Child(board.transform, "Bet" + n).AddComponent<Button>();
                var box = button.gameObject.AddComponent<BetAmount>();
                box.BetButton = button;
                box.totalBetPlaced = button.GetComponentInChildren<TextMeshProUGUI>();
                betable.Add(button);
            }

            // The chips: each button picks its value and lights its glow (inspector OnClick).
            var chips = new GameObject("Chips");
            foreach (var value in s_BraleTraChips)
            {
                var chip = Child(chips.transform, "Chip" + value).AddComponent<Button>();
                var glow = Child(chip, "Glow");
                glow.SetActive(false);
                chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.GlowBetButton(glow); });
                if (value == 10) bets.currentBetButton = glow;
            }

            var ui = Root<UIManager>("UIManager");
            ui.isExe = exe;
            ui.m_BetableButtons = betable.ToArray();
            ui.datePicker = new[] { dates.m_FromHistoryDatePicker, dates.m_ToHistoryDatePicker, dates.m_FromReportDatePicker, dates.m_ToReportDatePicker, dates.m_SingleDatePicker };
            // The home screen's claim-all button (inspector OnClick).
            Child(ui, "m_AllClaimHomeButton").AddComponent<Button>().onClick.AddListener(ui.OnAllClaimHomeButtonClciked);
            ui.m_FromHistoryDatePicker = dates.m_FromHistoryDatePicker;
            ui.m_ToHistoryDatePicker = dates.m_ToHistoryDatePicker;
            ui.m_FromReportDatePicker = dates.m_FromReportDatePicker;
            ui.m_ToReportDatePicker = dates.m_ToReportDatePicker;

            // The panels that UIManager opens and closes, each with the component it shows.
            var advance = Child(ui, "m_AdvanceDrawPanel").AddComponent<AdvanceDraw>();
            ui.m_AdvanceDrawPanel = advance.gameObject;
            advance.advanceDrawPrefab = Player.Prefab("AdvanceDrawRow").AddComponent<AdvanceDrawItem>();
            advance.advanceDrawParent = Child(advance, "Draws").transform;

            var cancel = Child(ui, "m_CancelTicketPanel").AddComponent<CancelTicket>();
            ui.m_CancelTicketPanel = cancel.gameObject;
            cancel.ticketPrefab = Player.Prefab("CancelTicketRow").AddComponent<CancelTicketData>().gameObject;

            var reprint = Child(ui, "m_ReprintTicketPanel").AddComponent<ReprintTicket>();
            ui.m_ReprintTicketPanel = reprint.gameObject;
            reprint.ticketPrefab = Player.Prefab("ReprintTicketRow").AddComponent<ReprintTicketData>().gameObject;

            var account = Child(ui, "m_AccountPanel").AddComponent<AccountPanel>();
            ui.m_AccountPanel = account.gameObject;
            account.historyDataPrefab = Player.Prefab("AccountRow").AddComponent<HistoryData>().gameObject;

            var results = Child(ui, "m_ResultPanel").AddComponent<GameResult>();
            ui.m_ResultPanel = results.gameObject;
            results.resultItemPrefab = Player.Prefab("ResultRow").AddComponent<GameResultItem>().gameObject;

            // The info panel: its ticket history shows in rows placed in the scene (ten), its
            // report in a row made from a prefab.
            var info = Child(ui, "infoPanel").AddComponent<InfoPanel>();
            info.gameId = "duskadum";
            var history = Child(info, "GameHistory");
            Set(info, "GameHistory", history);
            var rows = Child(history.transform, "Tickets");
            Set(info, "gameHistoryContentParent", rows.transform);
            for (int i = 1; i <= 10; i++) Child(rows.transform, "Ticket" + i).AddComponent<GameHistoryData>();
            var report = Child(info, "ResultDetails");
            Set(info, "ResultDetails", report);
            Set(info, "reportDetailsContentParent", Child(report.transform, "Report").transform);
            Set(info, "reportDetailsItemPrefab", Player.Prefab("ReportRow").AddComponent<ReportDetailsData>().gameObject);

            // The history strip: a time column and a result column, with the boosters' icons.
            var strip = Root<GameHistoryHandler>("GameHistoryHandler");
            strip.historyTimePrefab = Player.Prefab("HistoryTime").AddComponent<HistoryBase_Time>().gameObject;
            strip.historyResultPrefab = Player.Prefab("HistoryResult").AddComponent<HistoryBase_Result>().gameObject;
            strip.boosterIcons = new List<Sprite>(BlankSprites("Booster", 2));

            Root<WinAnimation>("WinAnimation");
            Root<ClaimInputManager>("ClaimInputManager");
            var printer = Root<PrintTicket_DusKaDum>("PrintTicket");
            printer.gameName = "Dus Ka Dum";
            printer.gameId = "duskadum";
        }
    }
}
