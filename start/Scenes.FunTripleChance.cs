/*
 * Registers and builds the FunTripleChance scene. FunTripleChanceScenes hands
 * FunTripleChanceScene.Build to Player.AddScene, and Build wires the API popups, the three
 * zoomable panels, the wheel, the chips, the bet cells, the arrow bets and the info panel. The 100
 * doubles and 1000 triples are made by Cell in one list whose order UIManager depends on; the ten
 * singles are then appended only to the glow list. The panels' zoom buttons share one array of
 * per-panel control sets, so clicking one panel shows its controls and hides the rest. Cell,
 * Arrow, Button, Label and Sprites are small helpers that add a named child with its component.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;
using F = FunTripleChance;

namespace Start
{
    public static partial class Scenes
    {
        static partial void FunTripleChanceScenes()
        {
            // Only the delegate is registered; Build is not called here.
            Player.AddScene("FunTripleChance", FunTripleChanceScene.Build);
        }

        /// <summary>
        /// Its helpers, including ones named Button and Label, are private to this nested class and
        /// are not visible elsewhere in Scenes.
        /// </summary>
        static class FunTripleChanceScene
        {
            /// <summary>FunTripleChance: the zoomed view's three panels (left: the 100 doubles,
            /// middle: the wheel and the ten singles, right: ten tabs of 100 triples each), arrows
            /// over rows and columns of a table, eight chips, the info panel with pooled rows and
            /// date pickers, and a terminal with its ticket printer. UIManager names the doubles
            /// and triples at Start by their place in m_BetableButtons (Bet_00..Bet_99, then
            /// Bet_000..Bet_999); the singles are named here.</summary>
            public static void Build()
            {
                // One id is shared by the API handler, the barcode printer and the info panel.
                const string gameId = "funtriplechance";

                // The API handler here is FunTripleChance's own type through the alias F, whose id
                // field is gameId rather than m_gameId.
                var api = Root<F.ApiHandler>("ApiHandler");
                api.gameId = gameId;
                api.isPrinterEnabled = true; // the terminal's build, which prints its tickets
                api.winClaimPopup = Child(api, "winClaimPopup");
                api.winClaimMessageText = Label(api.winClaimPopup, "winClaimMessageText");
                api.noWinPopup = Child(api, "noWinPopup");
                api.noWinMessageText = Label(api.noWinPopup, "noWinMessageText");
                api.m_PopUp = Child(api, "TicketDetails");
                api.m_ticketIdText = Label(api.m_PopUp, "m_ticketIdText");
                api.m_GameId = Label(api.m_PopUp, "m_GameId");
                api.m_PlayedAmount = Label(api.m_PopUp, "m_PlayedAmount");
                api.m_WonAmount = Label(api.m_PopUp, "m_WonAmount");
                api.m_TicketDetailResult = Label(api.m_PopUp, "m_TicketDetailResult");
                // All three popups start hidden; here the builder switches them off itself.
                foreach (var popup in new[] { api.winClaimPopup, api.noWinPopup, api.m_PopUp }) popup.SetActive(false);

                Root<F.PlayerData>("PlayerData");
                Root<F.SoundManager>("SoundManager");
                Root<F.GameHistoryHandler>("GameHistoryHandler");
                var bets = Root<F.BetManager>("BetManager");
                var ui = Root<F.UIManager>("UIManager");
                ui.mainMenuScence = "MainMenu";
                ui.historyPrefab = Player.Prefab("HistoryItem").AddComponent<F.HistoryBase>();
                // Each name serves both as the child object's name and as the UIManager member it
                // is assigned to; each object gets an Image, and UIManager receives its
                // GameObject.
                foreach (var glow in new[] { "BetOkGlow", "PrevGlow", "TakeGlow", "TitleStart", "CenterRedStar" })
                    Set(ui, glow, Child(ui, glow).AddComponent<Image>().gameObject);
                ui.m_TakeWinPopUp = Child(ui, "m_TakeWinPopUp");
                ui.m_WinNumber = Label(ui.m_TakeWinPopUp, "m_WinNumber");
                ui.m_WinDrawTime = Label(ui.m_TakeWinPopUp, "m_WinDrawTime");
                ui.m_TotalWinAmount_Popup = Label(ui.m_TakeWinPopUp, "m_TotalWinAmount_Popup");

                // The zoomed view's panels: a click on one brings out its clear and undo buttons
                // (and its timer) and puts the others' away; the left table is drawn above the
                // others while its panel is out.
                var anim = Root<FunTripleChanceAnim>("FunTripleChanceAnim");
                anim.leftPanel = Child(anim, "LeftPanel").transform;
                anim.middlePanel = Child(anim, "MiddlePanel").transform;
                anim.rightPanel = Child(anim, "RightPanel").transform;
                // The timers sit inside the left and right panels and start hidden; they appear
                // with their panel's controls when that panel's zoom button is clicked.
                ui.m_TimerText_LeftObject = Child(anim.leftPanel, "m_TimerText_LeftObject");
                ui.m_TimerText_Left = Label(ui.m_TimerText_LeftObject, "m_TimerText_Left");
                ui.m_TimerText_RightObject = Child(anim.rightPanel, "m_TimerText_RightObject");
                ui.m_TimerText_Right = Label(ui.m_TimerText_RightObject, "m_TimerText_Right");
                ui.m_TimerText_LeftObject.SetActive(false);
                ui.m_TimerText_RightObject.SetActive(false);
                // Clear and undo buttons are numbered by panel: 1 for left, 2 for right, 3 for
                // middle.
                ui.m_ClearButton1 = Button(anim.leftPanel, "m_ClearButton1");
                ui.CancelSpecificBet1 = Button(anim.leftPanel, "CancelSpecificBet1");
                ui.m_ClearButton2 = Button(anim.rightPanel, "m_ClearButton2");
                ui.CancelSpecificBet2 = Button(anim.rightPanel, "CancelSpecificBet2");
                ui.m_ClearButton3 = Button(anim.middlePanel, "m_ClearButton3");
                ui.CancelSpecificBet3 = Button(anim.middlePanel, "CancelSpecificBet3");
                // The order manager moves the doubles table between the Up parent and the left
                // panel.
                var order = Root<TableUIOrderManager>("TableUIOrderManager");
                order.upParent = Child(order, "Up").transform;
                order.downParent = anim.leftPanel;
                // sets[k] is the control set of the k-th entry of the panel array below (left,
                // right, middle), so the two orders must stay matched; the middle panel's set has
                // no timer.
                var sets = new[]
                {
                    new[] { ui.m_ClearButton1.gameObject, ui.CancelSpecificBet1.gameObject, ui.m_TimerText_LeftObject },
                    new[] { ui.m_ClearButton2.gameObject, ui.CancelSpecificBet2.gameObject, ui.m_TimerText_RightObject },
                    new[] { ui.m_ClearButton3.gameObject, ui.CancelSpecificBet3.gameObject },
                };
                // Select's index i is captured per button, so each click handler knows which set
                // to show and whether it is the left panel.
                anim.animButtons = new[] { anim.leftPanel, anim.rightPanel, anim.middlePanel }.Select((panel, i) =>
                {
                    // Each zoom button is named after its panel, for example LeftPanelZoom for a
                    // panel named LeftPanel.
                    var zoom = Button(panel, panel.name + "Zoom");
                    zoom.onClick.AddListener(() =>
                    {
                        // Clicking the right panel (i = 1) shows m_ClearButton2,
                        // CancelSpecificBet2 and the right timer, and hides the other two sets.
                        for (int k = 0; k < sets.Length; k++) foreach (var go in sets[k]) go.SetActive(k == i);
                        // Only the left panel's click moves the doubles table to the Up parent;
                        // the right and middle panels move it back under the left panel.
                        if (i == 0) order.MoveLeftTableToUpParent(); else order.MoveLeftTableToDownParent();
                    });
                    return zoom;
                }).ToArray();
                anim.leftScaleImage = Child(anim.leftPanel, "LeftScaleImage").AddComponent<Image>();
                anim.rightScaleImage = Child(anim.rightPanel, "RightScaleImage").AddComponent<Image>();

                // The wheel in the middle, with its centre animation.
                var wheel = Child(anim.middlePanel, "Wheel").AddComponent<SkeletonGraphic>();
                // The same wheel is both the zoom animation's target and the Spine controller's
                // animation.
                anim.RoulletetargetObject = wheel.transform;
                var spin = Root<F.SpineTripleFunController>("SpineTripleFunController");
                spin.spineAnimation = wheel;
                // Three middle sprites and three glow sprites are loaded from Resources by name;
                // any missing name gives a null entry.
                spin.m_MiddleSprite = Sprites("Middle_1", "Middle_2", "Middle_3");
                spin.m_MiddleCircleGlowSprite = Sprites("MiddleGlow_1", "MiddleGlow_2", "MiddleGlow_3");
                var stars = Root<ShineStar>("ShineStar");
                // Four stars, Star_1..Star_4, each an object with an Image.
                stars.stars = Enumerable.Range(1, 4).Select(i => Child(stars, "Star_" + i).AddComponent<Image>().gameObject).ToArray();

                var printer = Root<F.BarcodeGenerator_TripleChance>("BarcodeGenerator");
                printer.gameName = "Triple Chance";
                printer.gameId = gameId;

                // Chips: each picks its value and lights its glow (Glow_1..Glow_8).
                var chips = Child(ui, "Chips");
                var chipButtons = new List<Button>();
                // These eight values include 20 and stop at 1000; index i pairs with Glow_(i+1),
                // so the 20 chip lights Glow_4.
                var values = new[] { 1, 5, 10, 20, 50, 100, 500, 1000 };
                for (int i = 0; i < values.Length; i++)
                {
                    var chip = Child(chips.transform, "Chip_" + values[i]).AddComponent<Button>();
                    var glow = Child(chip, "Glow_" + (i + 1));
                    glow.SetActive(i == 0);
                    // The first chip, value 1, starts lit and is also the default glow.
                    if (i == 0) bets.DefaultLastSelectedGlow = glow;
                    // A loop-local copy, so each handler keeps its own value as a float.
                    float value = values[i];
                    chip.onClick.AddListener(() => { F.BetManager.Instance.SetCurrentBet(value); F.BetManager.Instance.SetBetGlow(glow); });
                    chipButtons.Add(chip);
                }
                ui.m_CoinsButtons = chipButtons.ToArray();

                // The cells: the doubles on the left, the triples on ten tabbed tables on the right,
                // the singles in the middle.
                var doubles = Child(anim.leftPanel, "Doubles");
                // The doubles table is the one the order manager moves between its two parents.
                order.leftTable = doubles;
                var tables = Root<TriplesTableController>("TriplesTable");
                // Passing false for worldPositionStays keeps the triples controller's local
                // position, rotation and scale under the right panel.
                tables.transform.SetParent(anim.rightPanel, false);
                // There are ten tables, Table_0..Table_9, each with a tab and a tab glow matched
                // by index d; UIManager gets the same tab buttons.
                tables.betTable = Enumerable.Range(0, 10).Select(d => Child(tables, "Table_" + d)).ToArray();
                tables.betButton = Enumerable.Range(0, 10).Select(d => Button(tables.transform, "Tab_" + d)).ToArray();
                tables.betHighLights = tables.betButton.Select((b, d) => Child(b, "TabGlow_" + d)).ToArray();
                ui.m_TableControllerButtons = tables.betButton;
                // Order matters: positions 0..99 are Double_0..Double_99 and positions 100..1099
                // are Triple_0..Triple_999, since UIManager names cells by position. Triple n goes
                // into table n / 100, so Triple_357 sits at position 457 in Table_3. ToList makes
                // each cell once, although the list is read twice.
                var cells = Enumerable.Range(0, 100).Select(n => Cell(doubles.transform, "Double_" + n))
                    .Concat(Enumerable.Range(0, 1000).Select(n => Cell(tables.betTable[n / 100].transform, "Triple_" + n))).ToList();
                // This gives 1100 bettable buttons, the doubles followed by the triples.
                Set(ui, "m_BetableButtons", cells.Select(c => c.BetButton).ToArray());
                var singles = Child(anim.middlePanel, "Singles");
                // The glow list is the 1100 cells plus the ten singles Bet_0..Bet_9 at positions
                // 1100..1109; the singles are not in m_BetableButtons.
                ui.m_AllGlowBetableButtons = cells.Concat(Enumerable.Range(0, 10).Select(d => Cell(singles.transform, "Bet_" + d)))
                    .Select(c => c.BetButton).ToArray();

                // Arrows over a row (a ten) and a column (one last digit) of the open table and over
                // the whole table; over a row and a column of the doubles.
                var arrows = Child(anim.rightPanel, "Arrows");
                var tableArrows = new List<ArrowBets>();
                // Each k adds a row arrow and then a column arrow, so the array reads Row_0,
                // Column_0, Row_1, ..., Column_9 and then AllTable: 21 arrows in all.
                for (int k = 0; k < 10; k++)
                {
                    var row = Arrow(arrows.transform, "Row_" + k);
                    // The chained assignment sets both flags to true.
                    row.isRightTable = row.IsRangeDynamic = true;
                    row.rangeDynamicIndex = k;
                    var column = Arrow(arrows.transform, "Column_" + k);
                    // A column arrow is indexed by a last digit and skips by unit digit; a row
                    // arrow is indexed by its ten.
                    column.isRightTable = column.IsBottomDynamic = column.skipByUnitDigit = true;
                    column.bottomDynamicIndex = k;
                    tableArrows.Add(row);
                    tableArrows.Add(column);
                }
                var all = Arrow(arrows.transform, "AllTable");
                // The whole-table arrow also sets isAllSound.
                all.isRightTable = all.IsAllBet = all.isAllSound = true;
                tableArrows.Add(all);
                tables.arrowBetsArray = tableArrows.ToArray();
                // The double arrows hold their range as two-digit strings rather than indexes, and
                // they are not collected into any array here.
                var doubleArrows = Child(anim.leftPanel, "DoubleArrows");
                for (int k = 0; k < 10; k++)
                {
                    var row = Arrow(doubleArrows.transform, "DoubleRow_" + k);
                    // Row k runs from k0 to k9, so k = 3 gives 30..39; adding an int and a string
                    // concatenates them.
                    row.from = k + "0";
                    row.to = k + "9";
                    var column = Arrow(doubleArrows.transform, "DoubleColumn_" + k);
                    // Column k runs from 0k to 9k, so k = 3 gives 03..93, stepping by unit digit.
                    column.from = "0" + k;
                    column.to = "9" + k;
                    column.skipByUnitDigit = true;
                }

                // The info panel (UIManager closes it at Start): history with its pooled rows and
                // the report, each with its dates.
                var info = Child(ui, "InfoPanel").AddComponent<F.InfoPanel>();
                // ui.infoPanel and m_InfoPanel refer to the same panel, once as the script and
                // once as its GameObject.
                ui.infoPanel = info;
                info.gameId = gameId;
                Set(ui, "m_InfoPanel", info.gameObject);
                var history = Child(info, "GameHistory");
                var report = Child(info, "ResultDetails");
                Set(info, "GameHistory", history);
                Set(info, "ResultDetails", report);
                Set(info, "m_GameHistory", Button(info.transform, "HistoryTab"));
                Set(info, "m_ResultDetails", Button(info.transform, "ReportTab"));
                var rows = Child(history.transform, "HistoryList");
                // Ten history rows, HistoryRow1..HistoryRow10, each with its own select button and
                // background.
                for (int i = 1; i <= 10; i++)
                {
                    var row = Child(rows.transform, "HistoryRow" + i).AddComponent<F.GameHistoryData>();
                    row.selectButton = row.gameObject.AddComponent<Button>();
                    row.buttonBackground = row.GetComponent<Image>();
                }
                Set(info, "gameHistoryContentParent", rows.transform);
                Set(info, "reportDetailsContentParent", Child(report.transform, "ReportList").transform);
                // Report rows come from a prefab carrying ReportDetailsData, with ReportList given
                // as their parent.
                Set(info, "reportDetailsItemPrefab", Player.Prefab("ReportItem").AddComponent<F.ReportDetailsData>().gameObject);
                info.FetchWithSelectedDateHistory = Button(history.transform, "HistoryFetch");
                info.HistoryRefresh = Button(history.transform, "HistoryRefresh");
                info.m_HistoryNoData = Child(history.transform, "HistoryNoData");
                Label(info.m_HistoryNoData, "Text").text = "No Data Found";
                info.FetchWithSelectedDateReport = Button(report.transform, "ReportFetch");
                info.ReportRefresh = Button(report.transform, "ReportRefresh");
                info.PrintReportButton = Button(report.transform, "PrintReport");
                info.m_ReportNoData = Child(report.transform, "ReportNoData");
                Label(info.m_ReportNoData, "Text").text = "No Data Found";
                info.cancelTicketMessageBox = Child(info, "cancelTicketMessageBox");
                info.cancelTicketText = Label(info.cancelTicketMessageBox, "cancelTicketText");
                // The report view is hidden only after its children are wired, so the history view
                // is the one showing when the panel is first opened.
                report.SetActive(false);

                var dates = Root<DateSelected>("DateSelected");
                // Each picker is a single object shared by UIManager and DateSelected.
                ui.m_FromHistoryDatePicker = dates.m_FromHistoryDatePicker = Child(history.transform, "FromHistoryDate").AddComponent<DatePicker>();
                ui.m_ToHistoryDatePicker = dates.m_ToHistoryDatePicker = Child(history.transform, "ToHistoryDate").AddComponent<DatePicker>();
                ui.m_FromReportDatePicker = dates.m_FromReportDatePicker = Child(report.transform, "FromReportDate").AddComponent<DatePicker>();
                ui.m_ToReportDatePicker = dates.m_ToReportDatePicker = Child(report.transform, "ToReportDate").AddComponent<DatePicker>();
                // The array order is from-history, to-history, from-report, to-report.
                ui.datePicker = new[] { ui.m_FromHistoryDatePicker, ui.m_ToHistoryDatePicker, ui.m_FromReportDatePicker, ui.m_ToReportDatePicker };
            }

            /// <summary>A cell: its button (whose image is its win glow, unlit), its number label,
            /// its stake label and its highlight.</summary>
            static F.BetAmount Cell(Transform parent, string name)
            {
                // new GameObject gives each of the 1110 cells its own object; passing false to
                // SetParent keeps its default local transform under the parent.
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                var cell = go.AddComponent<F.BetAmount>();
                cell.BetButton = go.AddComponent<Button>();
                // Alpha 0 keeps the cell's image invisible until it is lit as a win glow.
                cell.BetButton.image.color = new Color(1, 1, 1, 0);
                // The number label is stored by its RectTransform, while the stake label is stored
                // as the text component itself.
                cell.BetNumber = Child(go.transform, "Number").AddComponent<TextMeshProUGUI>().rectTransform;
                cell.totalBetPlaced = Child(go.transform, "Stake").AddComponent<TextMeshProUGUI>();
                cell.BetHighLight = Child(go.transform, "HighLight");
                return cell;
            }

            /// <summary>
            /// Builds an ArrowBets with its button and a Lit child, which starts hidden.
            /// </summary>
            static ArrowBets Arrow(Transform parent, string name)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                var arrow = go.AddComponent<ArrowBets>();
                arrow.updateButton = go.AddComponent<Button>();
                arrow.highlightArrow = Child(go.transform, "Lit");
                arrow.highlightArrow.SetActive(false);
                return arrow;
            }

            /// <summary>
            /// Adds a Button to the named child of parent.
            /// </summary>
            static Button Button(Transform parent, string name) => Child(parent, name).AddComponent<Button>();

            /// <summary>
            /// Adds a TextMeshPro label to the named child of parent.
            /// </summary>
            static TextMeshProUGUI Label(GameObject parent, string name) => Child(parent.transform, name).AddComponent<TextMeshProUGUI>();

            /// <summary>
            /// Loads each named sprite from Resources, keeping the order of the names.
            /// </summary>
            static Sprite[] Sprites(params string[] names) => names.Select(n => Resources.Load<Sprite>(n)).ToArray();
        }
    }
}
