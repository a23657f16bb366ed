/*
 * Places bets on a block of numbered bet buttons in one action, and shows a hover preview and an
 * arrow highlight for that block. The block is an inclusive from/to range of zero-padded numbers.
 * It is set in the Inspector or by SetRangeFromTriplesIndex, which maps a hundreds index plus
 * optional dynamic settings to a range, and a non-empty betAmountTargets list replaces the range
 * entirely. UpdateBetButtons places the bets, pointer enter and exit drive PreviewHoverEffect and
 * ResetHoverEffect, and RefreshHighlight keeps the arrow on only while every covered bet has a
 * stake. A static list of enabled instances lets RefreshAllHighlights update every arrow at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace AlleLio
{
    public class ArrowBets : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Range (inclusive)")]
        public string from = "000";
        public string to = "009";

        [Header("Dynamic Range Settings")]
        public bool IsRangeDynamic;
        /// <summary>
        /// Selects ten consecutive numbers within a hundred: with index 1 and value 4,
        /// SetRangeFromTriplesIndex gives 140 to 149.
        /// </summary>
        [Range(0, 9)] public int rangeDynamicIndex;
        /// <summary>
        /// IsRangeDynamic is checked first, so this only applies when IsRangeDynamic is false.
        /// </summary>
        public bool IsBottomDynamic;
        /// <summary>
        /// Acts as a unit-digit offset: with index 1 and value 4 the range is 104 to 194, which
        /// reduces to one column only when skipByUnitDigit is also set.
        /// </summary>
        [Range(0, 9)] public int bottomDynamicIndex;

        /// <summary>
        /// When set, only numbers whose last digit equals that of from are covered; from "104" to
        /// "194" then covers 104, 114, and so on up to 194.
        /// </summary>
        [Header("Filter Settings")]
        public bool skipByUnitDigit;

        [Header("UI Elements")]
        public Button updateButton;
        [Header("Filtered Bet Buttons")]
        public List<Button> betButtons = new List<Button>();
        /// <summary>
        /// Shown while hovering and otherwise kept on only when every covered bet holds a stake;
        /// both methods that activate it check it for null first.
        /// </summary>
        public GameObject highlightArrow;
        /// <summary>
        /// When true, Start gives this arrow the range for index 0.
        /// </summary>
        public bool isRightTable;

        [Header("All Bet Setting")]
        public bool IsAllBet;
        /// <summary>
        /// Forwarded to every OnBetButtonClicked call made from this component.
        /// </summary>
        public bool isAllSound;

        /// <summary>
        /// When non-empty, these targets are the covered set in place of from/to, for betting,
        /// preview and highlight alike.
        /// </summary>
        [Header("BetAmount References")]
        public List<BetAmount> betAmountTargets = new List<BetAmount>();
        /// <summary>
        /// Static, so shared by every instance: holds the currently enabled arrows for
        /// RefreshAllHighlights.
        /// </summary>
        private static readonly List<ArrowBets> activeArrows = new List<ArrowBets>();

        void OnEnable()
        {
            // The Contains check keeps an arrow from being listed twice.
            if (!activeArrows.Contains(this))
                activeArrows.Add(this);
        }

        void OnDisable()
        {
            activeArrows.Remove(this);
        }

        void Start()
        {
            if (isRightTable)
            {
                // Gives the arrow a starting range and arrow state before any index is chosen;
                // RefreshHighlight runs inside this call.
                SetRangeFromTriplesIndex(0);
            }

            if (updateButton != null)
                updateButton.onClick.AddListener(UpdateBetButtons); // Set up listener
        }

        /// <summary>
        /// Sets a ten-number range in the first hundred, so index 3 gives 030 to 039; an
        /// out-of-range value logs an error and leaves from/to unchanged.
        /// </summary>
        void AssignTopDynamicRange()
        {
            if (rangeDynamicIndex < 0 || rangeDynamicIndex > 9)
            {
                Debug.LogError("ArrowBets: Invalid rangeDynamicIndex. Must be between 0 and 9.");
                return;
            }

            int start = rangeDynamicIndex * 10;
            int end = start + 9;

            from = start.ToString("D3");
            to = end.ToString("D3");
        }

        /// <summary>
        /// Sets a range that starts at the index and ends 90 higher, so index 4 gives 004 to 094;
        /// an out-of-range value is ignored without logging.
        /// </summary>
        void AssignBottomDynamicRange()
        {
            if (bottomDynamicIndex < 0 || bottomDynamicIndex > 9)
                return;

            int start = bottomDynamicIndex;
            int end = bottomDynamicIndex + (10 * 9);

            from = start.ToString("D3");
            to = end.ToString("D3");
        }

        /// <summary>
        /// Places one bet on each covered button, then refreshes the arrow. The coin check compares
        /// the balance with a single bet amount, once, before any bet is placed.
        /// </summary>
        public void UpdateBetButtons()
        {
            Debug.Log("[ArrowBets] UpdateBetButtons Called");

            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("[ArrowBets] Not enough coins to place bet.");
                return;
            }

            // Cleared before either path, so the list reflects only this call.
            betButtons.Clear();

            // Targets take priority: their bets are placed and the method returns without reading
            // from/to.
            if (betAmountTargets != null && betAmountTargets.Count > 0)
            {
                Debug.Log($"[ArrowBets] Using BetAmountTargets Array. Count: {betAmountTargets.Count}");

                int valid = 0;
                foreach (var target in betAmountTargets)
                {
                    if (target == null)
                    {
                        Debug.Log("[ArrowBets] NULL BetAmount found in array.");
                        continue;
                    }

                    betButtons.Add(target.BetButton);
                    target.OnBetButtonClicked(isAllSound);
                    valid++;
                }

                Debug.Log($"[ArrowBets] Total Bets Placed from Array → {valid}");
                RefreshHighlight();
                return;
            }

            if (UIManager.Instance == null || UIManager.Instance.m_AllGlowBetableButtons == null)
            {
                Debug.LogError("[ArrowBets] UIManager buttons list is NULL!");
                return;
            }

            var allButtons = UIManager.Instance.m_AllGlowBetableButtons;

            // A non-numeric from or to stops here before any bet is placed.
            if (!int.TryParse(from, out var fromNum) || !int.TryParse(to, out var toNum))
            {
                Debug.LogError("[ArrowBets] Invalid FROM or TO value.");
                return;
            }

            Debug.Log($"[ArrowBets] Calculated Range → FROM: {fromNum} TO: {toNum}");

            // The padding width comes from the longer string, so "000" and "099" yield names like
            // Bet_005.
            int maxDigits = Mathf.Max(from.Length, to.Length);
            // -1 matches no unit digit, but it is only compared when skipByUnitDigit is true.
            int filterDigit = skipByUnitDigit ? (fromNum % 10) : -1;
            int totalMatched = 0;

            // For each number, a linear search finds the button with the exact padded name; break
            // stops at the first match, so a duplicated name gets one bet.
            for (int number = fromNum; number <= toNum; number++)
            {
                if (skipByUnitDigit && (number % 10) != filterDigit)
                {
                    continue;
                }

                string buttonName = "Bet_" + number.ToString().PadLeft(maxDigits, '0');

                foreach (var b in allButtons)
                {
                    if (b == null || b.name != buttonName) continue;

                    Debug.Log($"[ArrowBets] Matched button → {b.name}");
                    betButtons.Add(b);
                    BetButtonClicked(b);
                    totalMatched++;
                    break;
                }
            }

            Debug.Log($"[ArrowBets] Total Bets Placed by Arrow → {totalMatched}");
            RefreshHighlight();
        }

        /// <summary>
        /// Maps a hundreds index to a range and refreshes the arrow. With index 2, IsRangeDynamic
        /// with rangeDynamicIndex 5 gives 250 to 259, IsBottomDynamic with bottomDynamicIndex 5
        /// gives 205 to 295, and neither gives 200 to 209. IsAllBet overrides all three.
        /// </summary>
        public void SetRangeFromTriplesIndex(int index)
        {
            if (IsAllBet)
            {
                AllTableBet(index);
            }
            else
            {
                int startDigit;
                int endDigit;

                if (IsRangeDynamic)
                {
                    startDigit = index * 100 + (rangeDynamicIndex * 10);
                    endDigit = startDigit + 9;
                }
                else if (IsBottomDynamic)
                {
                    startDigit = index * 100 + (bottomDynamicIndex);
                    endDigit = startDigit + (10 * 9);
                }
                else
                {
                    startDigit = index * 100;
                    endDigit = startDigit + 9;
                }

                from = startDigit.ToString("D3");
                to = endDigit.ToString("D3");
            }

            RefreshHighlight();
        }

        /// <summary>
        /// Indexes 0 to 9 cover index*100 through index*100+99; any other index logs a warning and
        /// falls back to 000 to 009.
        /// </summary>
        void AllTableBet(int index)
        {
            switch (index)
            {
                case 0:
                    from = "000";
                    to = "099";
                    break;
                case 1:
                    from = "100";
                    to = "199";
                    break;
                case 2:
                    from = "200";
                    to = "299";
                    break;
                case 3:
                    from = "300";
                    to = "399";
                    break;
                case 4:
                    from = "400";
                    to = "499";
                    break;
                case 5:
                    from = "500";
                    to = "599";
                    break;
                case 6:
                    from = "600";
                    to = "699";
                    break;
                case 7:
                    from = "700";
                    to = "799";
                    break;
                case 8:
                    from = "800";
                    to = "899";
                    break;
                case 9:
                    from = "900";
                    to = "999";
                    break;
                default:
                    Debug.LogWarning("ArrowBets: Invalid index passed to AllTableBet.");
                    from = "000";
                    to = "009";
                    break;
            }
        }

        /// <summary>
        /// Delegates the bet to the button's BetAmount component, passing the sound flag.
        /// </summary>
        public void BetButtonClicked(Button btn)
        {
            btn.GetComponent<BetAmount>().OnBetButtonClicked(isAllSound);
        }

        /// <summary>
        /// The hover preview runs only when the player can afford one bet and the update button
        /// exists and is interactable.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins11");
                return;
            }
            if (updateButton == null || !updateButton.interactable)
                return;

            PreviewHoverEffect(from, to);

            if (highlightArrow != null)
                highlightArrow.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // ResetHoverEffect restores each bet's own visuals, then RefreshHighlight decides
            // whether the arrow stays on, undoing the unconditional activation from
            // OnPointerEnter.
            ResetHoverEffect(from, to); // pass range
            RefreshHighlight();
        }

        /// <summary>
        /// Shows each covered bet's total as if the current bet were added: a stake of 20 with a
        /// current bet of 10 displays 30. A current bet of 0 or less shows the stake unchanged.
        /// </summary>
        void PreviewHoverEffect(string from, string to)
        {
            float currentBet = BetManager.Instance.currentBetAmount;

            ForEachCoveredBet(from, to, (bet) =>
            {
                bet.totalBetPlaced.text = currentBet > 0
                    ? (bet.betAmount + currentBet).ToString() // preview
                    : bet.betAmount.ToString();

                bet.BetHighLight.SetActive(true);
                bet.MoveBetNumber();
            });
        }

        void ResetHoverEffect(string from, string to)
        {
            ForEachCoveredBet(from, to, (bet) =>
            {
                bet.RefreshVisualState();
            });
        }

        /// <summary>
        /// The arrow is on only when at least one bet is covered and all covered bets have a
        /// positive stake; an empty range turns it off.
        /// </summary>
        public void RefreshHighlight()
        {
            if (highlightArrow == null) return;

            int covered = 0, withBet = 0;

            ForEachCoveredBet(from, to, (bet) =>
            {
                covered++;
                if (bet.betAmount > 0)
                    withBet++;
            });

            highlightArrow.SetActive(covered > 0 && covered == withBet);
        }

        /// <summary>
        /// Lets other code update every enabled arrow after stakes change; null entries are
        /// skipped.
        /// </summary>
        public static void RefreshAllHighlights()
        {
            for (int i = 0; i < activeArrows.Count; i++)
            {
                if (activeArrows[i] != null)
                    activeArrows[i].RefreshHighlight();
            }
        }

        /// <summary>
        /// Visits the same range and filter UpdateBetButtons bets on, but scans the button list
        /// once instead of searching per number.
        /// </summary>
        void ForEachCoveredBet(string from, string to, System.Action<BetAmount> action)
        {
            // Highest priority: directly assigned BetAmount targets.
            if (betAmountTargets != null && betAmountTargets.Count > 0)
            {
                foreach (var bet in betAmountTargets)
                {
                    if (bet == null) continue;
                    action(bet);
                }
                return;
            }

            if (UIManager.Instance == null || UIManager.Instance.m_AllGlowBetableButtons == null)
            {
                return;
            }

            if (!int.TryParse(from, out var fromNum) || !int.TryParse(to, out var toNum))
                return;

            int maxDigits = Mathf.Max(from.Length, to.Length);

            var allButtons = UIManager.Instance.m_AllGlowBetableButtons;
            int filterDigit = skipByUnitDigit ? (fromNum % 10) : -1;

            // Every button with a matching name is visited, including duplicates, whereas
            // UpdateBetButtons bets on the first one only.
            foreach (var btn in allButtons)
            {
                if (btn == null) continue;
                // Removing the prefix and parsing the rest yields the number; names that do not
                // parse are skipped.
                if (!int.TryParse(btn.name.Replace("Bet_", ""), out int num)) continue;
                if (num < fromNum || num > toNum) continue;

                // Apply UnitDigit filter
                if (skipByUnitDigit && (num % 10) != filterDigit)
                    continue;

                // Rejects names that parse into range but are padded differently: with from "000",
                // Bet_07 parses to 7, but the expected name is Bet_007.
                string expectedName = "Bet_" + num.ToString().PadLeft(maxDigits, '0');
                if (btn.name != expectedName) continue;

                var bet = btn.GetComponent<BetAmount>();
                if (bet != null)
                    action(bet);
            }
        }
    }
}
