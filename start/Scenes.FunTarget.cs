using System.Linq;
using FunTarget;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        static partial void FunTargetScenes() => Player.AddScene("FunTarget", FunTargetScene);

        /// <summary>FunTarget: the 0–9 wheel. Its game id is the one data.json approves (and the
        /// InfoPanel's default).</summary>
        static void FunTargetScene()
        {
            const string gameId = "wbzegyzA";
            Root<ApiHandler>("ApiHandler").m_gameId = gameId;
            var ui = Root<UIManager>("UIManager");
            var bets = Root<BetManager>("BetManager");
            Root<PlayerData>("PlayerData");
            Root<SoundManager>("SoundManager");
            Root<ClaimInputManager>("ClaimInputManager");
            var barcode = Root<BarcodeGenerator_FunTarget>("BarcodeGenerator");
            barcode.gameName = "Fun Target";
            barcode.gameId = gameId;

            // The wheel turns on its 2D body; the centre ball stops on sprite 0, 5, 10 or 15.
            Root<Rigidbody2D>("Wheel").gameObject.AddComponent<Roulette>();
            Root<FunTargetAnim>("FunTargetAnim").CenterBallSprites = Enumerable.Range(0, 20).Select(i => SceneSprite("CenterBall" + i)).ToArray();
            Root<GameHistoryHandler>("GameHistoryHandler").boosterSprites = new System.Collections.Generic.List<Sprite> { SceneSprite("Booster2") };
            ui.historyPrefab = Player.Prefab("HistoryCard").AddComponent<HistoryBase>();
            ui.m_SpecialHistoryPrefab = Player.Prefab("SpecialHistoryCard").AddComponent<HistoryBase_Special>();
            ui.chipsPrefab = Player.Prefab("Chips").AddComponent<ChipsGrand>();

            // The ten numbers, ordered 1..9 then 0 (the keys and the win glow read that order);
            // each slot's name ends in the number that is sent as its drawno.
            var board = new GameObject("Board");
            var slots = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 0 }.Select(n =>
            {
                var button = Child(board.transform, "Number_" + n).AddComponent<Button>();
                var slot = button.gameObject.AddComponent<BetAmount>();
                slot.BetButton = button;
                slot.chipsParrent = button.transform;
                return slot;
            }).ToArray();
            bets.betAmountButtons = slots;
            ui.m_BetableButtons = slots.Select(s => s.BetButton).ToArray();

            // The chips, named as BetManager's glow expects; each picks its value (the inspector's
            // OnClick: SetCurrentBet and SetBetGlow).
            var chips = new GameObject("ChipButtons");
            foreach (var value in new[] { 1, 5, 10, 50, 100, 500, 1000, 5000 })
            {
                var chip = Child(chips.transform, "Bet" + value).AddComponent<Button>();
                chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.SetBetGlow(chip.gameObject); });
                if (value == 1) bets.DefaultLastSelectedGlow = chip.gameObject;
            }
            var betButton = Child(ui, "m_BetButton").AddComponent<Button>();
            Set(ui, "m_BetButton", betButton);
            Set(Root<FunTargetTitleGlow>("TitleGlow"), "BetButton", betButton.gameObject);
            Child(ui, "AllClaimHomeButton").AddComponent<Button>().onClick.AddListener(ui.OnAllClaimHomeButtonClciked);

            // The info panel is the object that the info button opens; its history list is a pool
            // of ten rows; the date pickers serve both the panel's refresh and DateSelected.
            var info = Root<InfoPanel>("InfoPanel");
            Set(ui, "m_InfoPanel", info.gameObject);
            var history = Child(info, "GameHistory");
            Set(info, "GameHistory", history);
            var rows = Child(history.transform, "Rows");
            for (int i = 1; i <= 10; i++) Child(rows.transform, "Row" + i).AddComponent<GameHistoryData>();
            Set(info, "gameHistoryContentParent", rows.transform);
            Set(info, "reportDetailsItemPrefab", Player.Prefab("ReportRow").AddComponent<ReportDetailsData>().gameObject);
            var pickers = new[] { "m_FromHistoryDatePicker", "m_ToHistoryDatePicker", "m_FromReportDatePicker", "m_ToReportDatePicker" }
                .Select(n => Child(info, n).AddComponent<DatePicker>()).ToArray();
            ui.datePicker = pickers;
            var dates = Root<DateSelected>("DateSelected");
            (ui.m_FromHistoryDatePicker, ui.m_ToHistoryDatePicker, ui.m_FromReportDatePicker, ui.m_ToReportDatePicker) = (pickers[0], pickers[1], pickers[2], pickers[3]);
            (dates.m_FromHistoryDatePicker, dates.m_ToHistoryDatePicker, dates.m_FromReportDatePicker, dates.m_ToReportDatePicker) = (pickers[0], pickers[1], pickers[2], pickers[3]);
        }

        /// <summary>A sprite that the scene holds (a blank image here).</summary>
        internal static Sprite SceneSprite(string name)
        {
            var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }
}
