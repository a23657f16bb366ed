using System.Collections.Generic;
using BraleTra;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>BraleTra's scenes. "BraleTra" is the one the menu opens (the desktop build:
        /// isExe, printing tickets); "BraleTra_T" (terminal, printing) and "BraleTra_M" (mobile: no
        /// printer, wins taken with Take, the reprint list views a ticket's bets) are the builds that
        /// DusKaDum's close button comes back to.</summary>
        static partial void BraleTraScenes()
        {
            Player.AddScene("BraleTra", () => BraleTraScene(exe: true, printer: true));
            Player.AddScene("BraleTra_T", () => BraleTraScene(exe: false, printer: true));
            Player.AddScene("BraleTra_M", () => BraleTraScene(exe: false, printer: false));
        }

        // The board: J, Q and K of hearts, clubs, diamonds and spades; a card's draw number is
        // rank * 4 + suit + 1 (1 = jack of hearts, 12 = king of spades).
        static readonly string[] s_BraleTraRanks = { "Jack", "Queen", "King" };
        static readonly string[] s_BraleTraSuits = { "Hearts", "Clubs", "Diamonds", "Spades" };
        static readonly float[] s_BraleTraChips = { 10, 20, 50, 100, 500, 1000 };

        static void BraleTraScene(bool exe, bool printer)
        {
            // The terminal and mobile builds start on their own scene, so they make the device
            // check that DusKaDum's scenes read. SoundManager before BetManager, whose Awake plays
            // a sound.
            if (!exe) Root<DeviceCheck>("DeviceCheck");
            Root<SoundManager>("SoundManager");
            Root<PlayerData>("PlayerData");
            var dates = DatePickers();

            var api = Root<ApiHandler>("ApiHandler");
            api.m_gameId = "braletra";
            api.isPrinterEnabled = printer;
            api.ViewBet = !printer;
            api.viewBetPanel = Child(api, "viewBetPanel");
            api.viewBetParent = Child(api.viewBetPanel.transform, "Bets").transform;
            api.m_CloseViewBUtton = Child(api.viewBetPanel.transform, "m_CloseViewBUtton").AddComponent<Button>();
            var viewRow = Player.Prefab("ViewBetRow").AddComponent<ViewBetRow>();
            viewRow.drawNoText = PrefabChild(viewRow.gameObject, "DrawNo").AddComponent<TextMeshProUGUI>();
            viewRow.betValueText = PrefabChild(viewRow.gameObject, "BetValue").AddComponent<TextMeshProUGUI>();
            api.viewDataPrefab = viewRow.gameObject;

            // The board's cells, "<card>_<draw number>", and the group cells over a suit, a rank, a
            // colour, odd or even numbers and the whole board.
            var bets = Root<BetManager>("BetManager");
            var board = new GameObject("Board");
            var cells = new List<BetAmount>();
            var betable = new List<Button>();
            BetAmount Cell(string name)
            {
                var button = Child(board.transform, name).AddComponent<Button>();
                var cell = button.gameObject.AddComponent<BetAmount>();
                cell.BetButton = button;
                cell.chipsParrent = button.transform;
                betable.Add(button);
                return cell;
            }
            var bottoms = new[] { bets.allBottom1, bets.allBottom2, bets.allBottom3, bets.allBottom4 };
            var lefts = new[] { bets.allLeft1, bets.allLeft2, bets.allLeft3 };
            for (int r = 0; r < 3; r++)
                for (int s = 0; s < 4; s++)
                {
                    int n = r * 4 + s + 1;
                    var cell = Cell(s_BraleTraRanks[r] + s_BraleTraSuits[s] + "_" + n);
                    Set(cell, "isBottom" + (s + 1), true);
                    Set(cell, "isLeft" + (r + 1), true);
                    cells.Add(cell);
                    var entry = new BetData { bet = cell };
                    bottoms[s].Add(entry);
                    lefts[r].Add(entry);
                    bets.allBets.Add(entry);
                    // Hearts and diamonds are red, clubs and spades black.
                    (s % 2 == 0 ? bets.allRed : bets.allBlack).Add(entry);
                    (n % 2 == 1 ? bets.allOdd : bets.allEven).Add(entry);
                }
            void Group(string name, string flag)
            {
                var cell = Cell(name);
                cell.isSpecialBet = true;
                Set(cell, flag, true);
            }
            Group("AllHeartBet", "isBottom1"); Group("AllClubsBet", "isBottom2");
            Group("AllDiamondBet", "isBottom3"); Group("AllSpadeBet", "isBottom4");
            Group("AllJacksBet", "isLeft1"); Group("AllQueensBet", "isLeft2"); Group("AllKingsBet", "isLeft3");
            Group("AllRedBet", "isTop_Red"); Group("AllBlackBet", "isTop_Black");
            Group("AllOddBet", "isTop_Odd"); Group("AllEvenBet", "isTop_Even"); Group("AllBetsBet", "isAll_Bets");

            // The chips: each button picks its value and lights its glow (inspector OnClick).
            var chips = new GameObject("Chips");
            foreach (var value in s_BraleTraChips)
            {
                var chip = Child(chips.transform, "Chip" + value).AddComponent<Button>();
                var glow = Child(chip, "Glow");
                glow.SetActive(false);
                chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.ScaleBetButton(glow); });
                if (value == 10) bets.currentBetButton = glow;
            }

            var ui = Root<UIManager>("UIManager");
            ui.m_BetableButtons = betable.ToArray();
            var chipPrefab = Player.Prefab("Chip").AddComponent<ChipsGrand>();
            ui.chipsPrefab = chipPrefab;
            ui.historyPrefab = Player.Prefab("HistoryCard").AddComponent<HistoryBase>();
            var loading = Child(ui, "LoadingObject").AddComponent<Loading>();
            ui.LoadingObject = loading.gameObject;
            ui.datePicker = new[] { dates.m_FromHistoryDatePicker, dates.m_ToHistoryDatePicker, dates.m_FromReportDatePicker, dates.m_ToReportDatePicker, dates.m_SingleDatePicker };
            ui.m_FromHistoryDatePicker = dates.m_FromHistoryDatePicker;
            ui.m_ToHistoryDatePicker = dates.m_ToHistoryDatePicker;
            ui.m_FromReportDatePicker = dates.m_FromReportDatePicker;
            ui.m_ToReportDatePicker = dates.m_ToReportDatePicker;

            // The cancel-reprint section and its two panels; the info panel's reprint button opens
            // the same reprint panel.
            var cancelReprint = ui.m_CancelReprintParent = Child(ui, "m_CancelReprintParent");
            ui.m_CancelReprintSection = Child(cancelReprint.transform, "m_CancelReprintSection");
            ui.m_CancelButton = Child(ui.m_CancelReprintSection.transform, "m_CancelButton").AddComponent<Button>();
            ui.m_ReprintButton = Child(ui.m_CancelReprintSection.transform, "m_ReprintButton").AddComponent<Button>();
            var cancel = Child(cancelReprint.transform, "m_CancelPanel").AddComponent<CancelTicket>();
            ui.m_CancelPanel = cancel.gameObject;
            var cancelRow = Player.Prefab("CancelTicketRow").AddComponent<CancelTicketData>();
            cancel.ticketPrefab = cancelRow.gameObject;
            var reprint = Child(cancelReprint.transform, "m_ReprintPanel").AddComponent<ReprintTicket>();
            ui.m_ReprintPanel = reprint.gameObject;
            reprint.ticketPrefab = Player.Prefab("ReprintTicketRow").AddComponent<ReprintTicketData>().gameObject;
            ui.ReprintMainParent = cancelReprint;
            ui.ReprintPanel = reprint.gameObject;
            ui.m_CancelReprintSection.SetActive(false);
            cancel.gameObject.SetActive(false);
            reprint.gameObject.SetActive(false);
            cancelReprint.SetActive(false);

            var results = Child(ui, "m_ResultsPanel").AddComponent<GameResult>();
            ui.m_ResultsPanel = results.gameObject;
            var resultRow = Player.Prefab("ResultRow").AddComponent<GameResultItem>();
            results.resultItemPrefab = resultRow.gameObject;
            results.m_ResultSprites = BlankSprites("Card", 12);
            results.gameObject.SetActive(false);

            var account = Child(ui, "m_AccountPanel").AddComponent<AccountPanel>();
            ui.m_AccountPanel = account.gameObject;
            account.historyDataPrefab = Player.Prefab("AccountRow").AddComponent<AccountData>().gameObject;

            // The info panel: its ticket history shows in rows placed in the scene (ten), its
            // report in a row made from a prefab.
            var info = Child(ui, "m_InfoPanel").AddComponent<InfoPanel>();
            Set(ui, "m_InfoPanel", info.gameObject);
            info.gameId = "braletra";
            var history = Child(info, "GameHistory");
            Set(info, "GameHistory", history);
            var rows = Child(history.transform, "Tickets");
            Set(info, "gameHistoryContentParent", rows.transform);
            for (int i = 1; i <= 10; i++) Child(rows.transform, "Ticket" + i).AddComponent<GameHistoryData>();
            var report = Child(info, "ResultDetails");
            Set(info, "ResultDetails", report);
            Set(info, "reportDetailsContentParent", Child(report.transform, "Report").transform);
            Set(info, "reportDetailsItemPrefab", Player.Prefab("ReportRow").AddComponent<ReportDetailsData>().gameObject);
            // The home screen's claim-all button (inspector OnClick): the info panel's claim runs
            // on the panel, so the panel opens first.
            ui.m_AllCalimHomeTicketsButton = Child(ui, "m_AllCalimHomeTicketsButton").AddComponent<Button>();
            ui.m_AllCalimHomeTicketsButton.onClick.AddListener(ui.InfoButton);
            ui.m_AllCalimHomeTicketsButton.onClick.AddListener(info.OnAllClaimButtonClicked);

            var advance = Root<AdvanceDraw>("AdvanceDraw");
            advance.advanceDrawPrefab = Player.Prefab("AdvanceDrawRow").AddComponent<AdvanceDrawItem>();
            advance.advanceDrawParent = Child(advance, "Draws").transform;

            var win = Root<WinAnimation>("WinAnimation");
            win.sprites = new List<Sprite>(BlankSprites("Card", 12));
            Root<GameHistoryHandler>("GameHistoryHandler");
            Root<ClaimInputManager>("ClaimInputManager");
            Root<BarcodeGenerator_12Fruit>("BarcodeGenerator").gameId = "braletra";
            Root<BraleTraController>("BraleTraController").isExe = exe;
            Root<MobileUI>("MobileUI").isMobile = !printer;
        }

        /// <summary>The date pickers (history, report and the results' single day) and DateSelected,
        /// which reads them.</summary>
        static DateSelected DatePickers()
        {
            var dates = Root<DateSelected>("DateSelected");
            dates.m_FromHistoryDatePicker = Child(dates, "m_FromHistoryDatePicker").AddComponent<DatePicker>();
            dates.m_ToHistoryDatePicker = Child(dates, "m_ToHistoryDatePicker").AddComponent<DatePicker>();
            dates.m_FromReportDatePicker = Child(dates, "m_FromReportDatePicker").AddComponent<DatePicker>();
            dates.m_ToReportDatePicker = Child(dates, "m_ToReportDatePicker").AddComponent<DatePicker>();
            dates.m_SingleDatePicker = Child(dates, "m_SingleDatePicker").AddComponent<DatePicker>();
            return dates;
        }

        static Sprite[] BlankSprites(string prefix, int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
                sprites[i].name = prefix + (i + 1);
            }
            return sprites;
        }

        /// <summary>A child object inside a prefab.</summary>
        static GameObject PrefabChild(GameObject prefab, string name)
        {
            var go = Player.Prefab(name);
            go.transform.SetParent(prefab.transform, false);
            return go;
        }
    }
}
