using System.Collections.Generic;
using System.Linq;
using Lucky12Fruit;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        static partial void Lucky12FruitScenes() => Player.AddScene("Lucky12Fruit", Lucky12FruitScene);

        /// <summary>Lucky12Fruit: twelve fruits on a board of three rows and four columns, with the
        /// group bets over its rows, columns, colours and odd/even numbers, and the slot ring that
        /// lights the drawn fruit. Its game id is the one data.json approves.</summary>
        static void Lucky12FruitScene()
        {
            const string gameId = "lucky12fruit";
            Root<ApiHandler>("ApiHandler").m_gameId = gameId;
            // BetManager's Awake plays a click, so the sound manager wakes first.
            Root<SoundManager>("SoundManager");
            Root<PlayerData>("PlayerData");
            var ui = Root<UIManager>("UIManager");
            var bets = Root<BetManager>("BetManager");
            Root<ClaimInputManager>("ClaimInputManager");
            var barcode = Root<BarcodeGenerator_12Fruit>("BarcodeGenerator");
            barcode.gameName = "Lucky 12 Fruit";
            barcode.gameId = gameId;
            Root<GameHistoryHandler>("GameHistoryHandler").boosterSprites = new List<Sprite> { SceneSprite("Booster2") };
            ui.historyPrefab = Player.Prefab("HistoryCard").AddComponent<HistoryBase>();
            ui.m_SpecialHistoryPrefab = Player.Prefab("SpecialHistoryCard").AddComponent<HistoryBase_Special>();
            ui.chipsPrefab = Player.Prefab("Chips").AddComponent<ChipsGrand>();

            // The slot ring: a light per fruit, index drawno - 1.
            var ring = Root<LuckyFruitAnim>("LuckyFruitAnim");
            ring.m_SlotGlows = Enumerable.Range(1, 12).Select(n => Child(ring, "SlotGlow" + n)).ToArray();

            // The fruits, each named "Fruit_<n>" (n is sent as its drawno); fruit n sits in row
            // (n-1)/4 and column (n-1)%4.
            var board = new GameObject("Board");
            var fruits = Enumerable.Range(1, 12).Select(n => FruitSlot(board, "Fruit_" + n)).ToArray();
            List<BetData> Group(System.Func<int, bool> member) =>
                fruits.Where((f, i) => member(i)).Select(f => new BetData { bet = f }).ToList();
            bets.allLeft1 = Group(i => i / 4 == 0);
            bets.allLeft2 = Group(i => i / 4 == 1);
            bets.allLeft3 = Group(i => i / 4 == 2);
            bets.allBottom1 = Group(i => i % 4 == 0);
            bets.allBottom2 = Group(i => i % 4 == 1);
            bets.allBottom3 = Group(i => i % 4 == 2);
            bets.allBottom4 = Group(i => i % 4 == 3);
            bets.allRed = Group(i => (i / 4 + i % 4) % 2 == 0);
            bets.allBlack = Group(i => (i / 4 + i % 4) % 2 == 1);
            bets.allOdd = Group(i => i % 2 == 0);
            bets.allEven = Group(i => i % 2 == 1);

            // The group slots, named as CheckPlayerPlacedBets knows them, each with its flag.
            var groups = new (string name, string flag)[]
            {
                ("AllHeartBet", "isBottom1"), ("AllClubsBet", "isBottom2"), ("AllDiamondBet", "isBottom3"), ("AllSpadeBet", "isBottom4"),
                ("AllJacksBet", "isLeft1"), ("AllQueensBet", "isLeft2"), ("AllKingsBet", "isLeft3"), ("AllAceBet", "isLeft4"),
                ("AllRedBet", "isTop_Red"), ("AllBlackBet", "isTop_Black"), ("AllOddBet", "isTop_Odd"), ("AllEvenBet", "isTop_Even"),
            }.Select(g =>
            {
                var slot = FruitSlot(board, g.name);
                slot.isSpecialBet = true;
                Set(slot, g.flag, true);
                return slot;
            }).ToArray();
            ui.m_BetableButtons = fruits.Concat(groups).Select(s => s.BetButton).ToArray();

            // The chips; each picks its value (the inspector's OnClick: SetCurrentBet and
            // ScaleBetButton). The 10 is the one chosen at the start.
            var chips = new GameObject("ChipButtons");
            foreach (var value in new[] { 1, 5, 10, 50, 100, 500, 1000, 5000 })
            {
                var chip = Child(chips.transform, "Bet" + value).AddComponent<Button>();
                chip.onClick.AddListener(() => { bets.SetCurrentBet(value); bets.ScaleBetButton(chip.gameObject); });
                if (value == 10) bets.currentBetButton = chip.gameObject;
            }
            Child(ui, "AllClaimHomeButton").AddComponent<Button>().onClick.AddListener(ui.OnAllClaimHomeButtonClciked);

            // The info panel, as in FunTarget: ten history rows, the pickers shared with DateSelected.
            var info = Root<InfoPanel>("InfoPanel");
            info.gameId = gameId;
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

        /// <summary>A bet slot: a button with its BetAmount, its chips stacking on it.</summary>
        static BetAmount FruitSlot(GameObject board, string name)
        {
            var button = Child(board.transform, name).AddComponent<Button>();
            var slot = button.gameObject.AddComponent<BetAmount>();
            slot.BetButton = button;
            slot.chipsParrent = button.transform;
            return slot;
        }
    }
}
