/*
 * Registers the AlleLio scene and builds it entirely in code. Build creates each manager on a root
 * object, adds named children, labels and buttons, and hands each manager the references its
 * fields expect, either directly or by member name through Set. Cells, Cell, Arrow, Button and
 * Label make the repeated pieces. Cells reads each table's panel numbers by reflection, so every
 * cell lands under the tab page of its first digit. The click listeners added here capture arrays
 * and objects built earlier in Build, so the order of construction matters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;
using A = AlleLio;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Hooks the builder in under the name "AlleLio", which is the scene name Main accepts as
        /// its first argument.
        /// </summary>
        static partial void AlleLioScenes() => Player.AddScene("AlleLio", AlleLioScene.Build);

        static class AlleLioScene
        {
            /// <summary>AlleLio: the 220 panels (left table 120, right table 100, named by
            /// UIManager at Start), the ten single digits Bet_0..Bet_9, ten tabs that show the
            /// panels of one first digit, arrows over a ten (following the tab) and over a column of
            /// one digit sum, eight chips, and a terminal with its ticket printer.</summary>
            public static void Build()
            {
                // One id for ApiHandler, the printer and the info panel, so all three carry the
                // same value.
                const string gameId = "allelio";
                var api = Root<A.ApiHandler>("ApiHandler");
                api.gameId = gameId;
                api.isPrinterEnabled = true;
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
                // Hidden only after their labels are created, so every popup starts closed with
                // its labels already in place.
                foreach (var popup in new[] { api.winClaimPopup, api.noWinPopup, api.m_PopUp }) popup.SetActive(false);

                // These three get no fields here; they only need to exist as roots.
                Root<A.PlayerData>("PlayerData");
                Root<A.SoundManager>("SoundManager");
                Root<A.GameHistoryHandler>("GameHistoryHandler");
                var bets = Root<A.BetManager>("BetManager");
                var ui = Root<A.UIManager>("UIManager");
                ui.mainMenuScence = "MainMenu";
                ui.isSpecialTripleChance = true;
                // Player.Prefab gives a template object; the HistoryBase added to it is what the
                // historyPrefab field's type requires.
                ui.historyPrefab = Player.Prefab("HistoryBase").AddComponent<A.HistoryBase>();
                // Five glow objects are handed to Set by name, so each string must be a UIManager
                // member name; each object gets an Image.
                foreach (var glow in new[] { "BetOkGlow", "PrevGlow", "TakeGlow", "TitleStart", "CenterRedStar" })
                    Set(ui, glow, Child(ui, glow).AddComponent<Image>().gameObject);
                ui.m_TakeWinPopUp = Child(ui, "TakeWinPopUp");
                ui.m_TakeButton = Child(ui.m_TakeWinPopUp.transform, "m_TakeButton").AddComponent<Button>();
                ui.m_WinNumber = Label(ui.m_TakeWinPopUp, "WinNumber");
                ui.m_WinDrawTime = Label(ui.m_TakeWinPopUp, "WinDrawTime");
                ui.m_TotalWinAmount_Popup = Label(ui.m_TakeWinPopUp, "TotalWinAmount_Popup");

                // The three panels of the zoomed view: a click on one brings out its clear and
                // undo buttons (and its timer), and puts the others' away.
                var anim = Root<FunTripleChanceAnim>("FunTripleChanceAnim");
                anim.leftPanel = Child(anim, "LeftPanel").transform;
                anim.middlePanel = Child(anim, "MiddlePanel").transform;
                anim.rightPanel = Child(anim, "RightPanel").transform;
                ui.m_TimerText_LeftObject = Child(anim.leftPanel, "m_TimerText_LeftObject");
                ui.m_TimerText_Left = Label(ui.m_TimerText_LeftObject, "m_TimerText_Left");
                ui.m_TimerText_RightObject = Child(anim.rightPanel, "m_TimerText_RightObject");
                ui.m_TimerText_Right = Label(ui.m_TimerText_RightObject, "m_TimerText_Right");
                ui.m_ClearButton1 = Button(anim.leftPanel, "m_ClearButton1");
                ui.CancelSpecificBet1 = Button(anim.leftPanel, "CancelSpecificBet1");
                ui.m_ClearButton2 = Button(anim.rightPanel, "m_ClearButton2");
                ui.CancelSpecificBet2 = Button(anim.rightPanel, "CancelSpecificBet2");
                ui.m_ClearButton3 = Button(anim.middlePanel, "m_ClearButton3");
                ui.CancelSpecificBet3 = Button(anim.middlePanel, "CancelSpecificBet3");
                // For each panel, in the order left, right, middle, these are the objects a zoom
                // reveals; the middle set has no timer. The order must match animButtons, since
                // zoom i shows sets[i] and hides all the others.
                var sets = new[]
                {
                    new[] { ui.m_ClearButton1.gameObject, ui.CancelSpecificBet1.gameObject, ui.m_TimerText_LeftObject },
                    new[] { ui.m_ClearButton2.gameObject, ui.CancelSpecificBet2.gameObject, ui.m_TimerText_RightObject },
                    new[] { ui.m_ClearButton3.gameObject, ui.CancelSpecificBet3.gameObject },
                };
                ui.m_TimerText_LeftObject.SetActive(false);
                ui.m_TimerText_RightObject.SetActive(false);
                // Zoom i shows only sets[i]. For example, clicking MiddlePanelZoom (i = 2) shows
                // m_ClearButton3 and CancelSpecificBet3 and hides both timers and the other four
                // buttons. ToArray forces the lazy Select to run, so the buttons exist from this
                // point on.
                anim.animButtons = new[] { anim.leftPanel, anim.rightPanel, anim.middlePanel }.Select((panel, i) =>
                {
                    var zoom = Button(panel, panel.name + "Zoom");
                    zoom.onClick.AddListener(() => { for (int k = 0; k < sets.Length; k++) foreach (var go in sets[k]) go.SetActive(k == i); });
                    return zoom;
                }).ToArray();

                var printer = Root<A.BarcodeGenerator_Metro>("BarcodeGenerator");
                printer.gameName = "AlleLio";
                printer.gameId = gameId;

                // Chips: each button picks its value and lights its glow (Glow_1..Glow_8).
                var chips = new GameObject("Chips");
                var chipButtons = new List<Button>();
                // Chip i lights Glow_(i+1). Only the glow of the 1 chip starts on, and it is also
                // BetManager's default glow.
                var values = new[] { 1, 5, 10, 20, 50, 100, 500, 1000 };
                for (int i = 0; i < values.Length; i++)
                {
                    var chip = Child(chips.transform, "Chip_" + values[i]).AddComponent<Button>();
                    var glow = Child(chip, "Glow_" + (i + 1));
                    glow.SetActive(i == 0);
                    if (i == 0) bets.DefaultLastSelectedGlow = glow;
                    // Copied inside the loop body so each listener keeps its own value and glow;
                    // the for variable i is shared by all iterations.
                    float value = values[i];
                    chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.SetBetGlow(glow); });
                    chipButtons.Add(chip);
                }
                ui.m_CoinsButtons = chipButtons.ToArray();

                // The tabs and their pages: page d holds the panels that begin with d.
                var tables = Root<A.TriplesTableController>("TriplesTable");
                var pages = Enumerable.Range(0, 10).Select(d => Child(tables, "Page_" + d)).ToArray();
                tables.betTable = pages;
                // Pages, tabs and tab glows share the index d, so tab d, TabGlow_d and Page_d
                // belong together.
                tables.betButton = Enumerable.Range(0, 10).Select(d => Child(tables, "Tab_" + d).AddComponent<Button>()).ToArray();
                tables.betHighLights = tables.betButton.Select((b, d) => Child(b, "TabGlow_" + d)).ToArray();
                ui.m_TableControllerButtons = tables.betButton;

                // Left cells come first, then right. In the combined arrays below, indices 0..119
                // are Left_0..Left_119 and 120..219 are Right_0..Right_99.
                var left = Cells("leftTableNumbers", 120, pages, isLeft: true);
                var right = Cells("rightTableNumbers", 100, pages, isLeft: false);
                Set(ui, "m_BetableButtons_Left", left.Select(c => c.BetButton).ToArray());
                Set(ui, "m_BetableButtons_Right", right.Select(c => c.BetButton).ToArray());
                var singlesRow = new GameObject("Singles");
                // The singles get their digit as label text and sit outside the pages; they take
                // indices 220..229 of m_AllGlowBetableButtons.
                var singles = Enumerable.Range(0, 10).Select(d => Cell(singlesRow.transform, "Bet_" + d, d.ToString())).ToList();
                ui.m_AllGlowBetableButtons = left.Concat(right).Concat(singles).Select(c => c.BetButton).ToArray();

                // Arrows over a ten of the open tab (d k0..d k9), and over the panels of one digit sum
                // (a column of both tables: column c holds the panels whose digit sum ends in c+1).
                var arrows = new GameObject("Arrows");
                // Arrow k gets from "0k0" and to "0k9", along with rangeDynamicIndex k. For
                // example, k = 4 gives "040" and "049".
                tables.arrowBetsArray = Enumerable.Range(0, 10).Select(k =>
                {
                    var arrow = Arrow(arrows.transform, "Range_" + k);
                    arrow.IsRangeDynamic = true;
                    arrow.rangeDynamicIndex = k;
                    arrow.from = "0" + k + "0";
                    arrow.to = "0" + k + "9";
                    return arrow;
                }).ToArray();
                // Column c takes the cells whose index within their own table ends in c; i - 120
                // turns a right cell's combined index into its own. For c = 2 that is Left_2,
                // Left_12 … Left_112 and Right_2 … Right_92, 22 cells in all, on the arrow
                // Digit_3. Column c = 9 names its arrow Digit_0.
                for (int c = 0; c < 10; c++)
                {
                    int column = c;
                    Arrow(arrows.transform, "Digit_" + (c + 1) % 10).betAmountTargets =
                        left.Concat(right).Where((cell, i) => (i < 120 ? i : i - 120) % 10 == column).ToList();
                }

                // The info panel: history (pre-placed rows) and report tabs, each with its dates.
                var info = Root<A.InfoPanel>("InfoPanel");
                info.gameId = gameId;
                // The info panel and its close button are given to UIManager by member name
                // through Set.
                Set(ui, "m_InfoPanel", info.gameObject);
                Set(ui, "m_InfoButtonClose", Child(info, "m_InfoButtonClose").AddComponent<Button>());
                var history = Child(info, "GameHistory");
                var report = Child(info, "ResultDetails");
                Set(info, "GameHistory", history);
                Set(info, "ResultDetails", report);
                var rows = Child(history.transform, "Rows");
                Set(info, "gameHistoryContentParent", rows.transform);
                // Ten rows are placed ahead of time under Rows; each row uses its own button's
                // image as its background.
                for (int i = 0; i < 10; i++)
                {
                    var row = Child(rows.transform, "HistoryRow_" + i).AddComponent<A.GameHistoryData>();
                    row.selectButton = row.gameObject.AddComponent<Button>();
                    row.buttonBackground = row.selectButton.image;
                }
                Set(info, "reportDetailsContentParent", Child(report.transform, "Rows").transform);
                // Given by name, like the history parent; the report template carries a
                // ReportDetailsData.
                Set(info, "reportDetailsItemPrefab", Player.Prefab("ReportDetailsItem").AddComponent<A.ReportDetailsData>().gameObject);
                info.cancelTicketMessageBox = Child(info, "CancelTicketMessage");
                info.cancelTicketText = Label(info.cancelTicketMessageBox, "CancelTicketText");
                var dates = Root<DateSelected>("DateSelected");
                // Each DatePicker is shared: the chained assignment gives DateSelected and
                // UIManager the same object.
                dates.m_FromHistoryDatePicker = ui.m_FromHistoryDatePicker = Child(history.transform, "FromHistoryDate").AddComponent<DatePicker>();
                dates.m_ToHistoryDatePicker = ui.m_ToHistoryDatePicker = Child(history.transform, "ToHistoryDate").AddComponent<DatePicker>();
                dates.m_FromReportDatePicker = ui.m_FromReportDatePicker = Child(report.transform, "FromReportDate").AddComponent<DatePicker>();
                dates.m_ToReportDatePicker = ui.m_ToReportDatePicker = Child(report.transform, "ToReportDate").AddComponent<DatePicker>();
                // The array order is history from, history to, report from, report to.
                ui.datePicker = new[] { ui.m_FromHistoryDatePicker, ui.m_ToHistoryDatePicker, ui.m_FromReportDatePicker, ui.m_ToReportDatePicker };
                // These seven buttons sit under the history tab and the next three under the
                // report tab. Each string is an InfoPanel member name for Set.
                foreach (var button in new[] { "HistoryRefresh", "FetchWithSelectedDateHistory", "CancelTicketButton", "CalimTicketButton", "m_DetailsButton", "ReprintButton", "AllClaimButton" })
                    Set(info, button, Child(history.transform, button).AddComponent<Button>());
                foreach (var button in new[] { "ReportRefresh", "FetchWithSelectedDateReport", "PrintReportButton" })
                    Set(info, button, Child(report.transform, button).AddComponent<Button>());
                // Only the history tab shows at first.
                report.SetActive(false);
            }

            /// <summary>The cells of one table, each under the page of its panel's first digit (the
            /// panel that BetAmount gives the cell's index).</summary>
            static List<A.BetAmount> Cells(string numbers, int count, GameObject[] pages, bool isLeft)
            {
                // Reads the private instance field named by numbers from a BetAmount made with
                // new, so it sees only a value set by the field initializer or the constructor.
                // The array needs at least count entries, each in 0..999, so that panel / 100 is a
                // valid page index.
                var panels = (int[])typeof(A.BetAmount).GetField(numbers, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(new A.BetAmount());
                var cells = new List<A.BetAmount>();
                for (int i = 0; i < count; i++)
                {
                    int panel = panels[i];
                    // For example, panel 347 puts the cell on Page_3. The label stays empty here,
                    // and the name uses the cell's position, such as Left_5, not its panel.
                    var cell = Cell(pages[panel / 100].transform, (isLeft ? "Left_" : "Right_") + i, "");
                    // Exactly one of the two flags is true.
                    cell.isLeftTable = isLeft;
                    cell.isRightTable = !isLeft;
                    cells.Add(cell);
                }
                return cells;
            }

            /// <summary>A cell: its button, its number label, its stake label and its highlight.</summary>
            static A.BetAmount Cell(Transform parent, string name, string number)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                var label = Child(go.transform, "Number").AddComponent<TextMeshProUGUI>();
                label.text = number;
                var cell = go.AddComponent<A.BetAmount>();
                cell.BetButton = go.AddComponent<Button>();
                // BetNumber is the number label's RectTransform, and totalBetPlaced is a second
                // label named Stake.
                cell.BetNumber = label.rectTransform;
                cell.totalBetPlaced = Child(go.transform, "Stake").AddComponent<TextMeshProUGUI>();
                cell.BetHighLight = Child(go.transform, "HighLight");
                return cell;
            }

            static A.ArrowBets Arrow(Transform parent, string name)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                var arrow = go.AddComponent<A.ArrowBets>();
                arrow.updateButton = go.AddComponent<Button>();
                arrow.highlightArrow = Child(go.transform, "Lit");
                // Every arrow starts unlit.
                arrow.highlightArrow.SetActive(false);
                return arrow;
            }

            /// <summary>
            /// Button takes a Transform and Label a GameObject; both create the named child and add
            /// the component to it.
            /// </summary>
            static Button Button(Transform parent, string name) => Child(parent, name).AddComponent<Button>();

            static TextMeshProUGUI Label(GameObject parent, string name) => Child(parent.transform, name).AddComponent<TextMeshProUGUI>();
        }
    }
}
