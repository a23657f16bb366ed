/*
 * Selects a range of numbered bet buttons, places a bet on each one, and drives a hover preview
 * and an arrow highlight for that range. The range lives in the strings from and to.
 * SetRangeFromTriplesIndex sets them, either from Start on right tables or from the table
 * selector, and AllTableBet sets them when IsAllBet is on. Both UpdateBetButtons and
 * ForEachBetInRange parse the bounds and look up buttons by the name "Bet_" plus the zero-padded
 * number in UIManager's button array. The arrow shows only when every button in the range holds a
 * bet. A static list of enabled arrows lets RefreshAllHighlights update them all together.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FunTripleChance;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class ArrowBets : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Inclusive bounds, parsed as integers. The longer of the two strings sets the zero padding of
    /// the expected button names, so "000" to "009" looks for names such as "Bet_005".
    /// </summary>
    [Header("Range (inclusive)")]
    public string from = "000";
    public string to = "009";

    /// <summary>
    /// In SetRangeFromTriplesIndex, IsRangeDynamic wins over IsBottomDynamic, and neither applies
    /// while IsAllBet is set.
    /// </summary>
    [Header("Dynamic Range Settings")]
    public bool IsRangeDynamic = false;  // Inspector me tick karo to rangeDynamicIndex se range banegi
    /// <summary>
    /// Picks a row of ten numbers inside the table. With table index 2 and this index at 3, the
    /// range is 230 to 239.
    /// </summary>
    [Range(0, 9)]
    public int rangeDynamicIndex = 0;
    public bool IsBottomDynamic = false; // Bottom dynamic ke liye, agar zarurat ho

    /// <summary>
    /// Picks a column inside the table. With table index 2 and this index at 3, the range is 203 to
    /// 293; with skipByUnitDigit on, only numbers ending in 3 remain, which is ten buttons.
    /// </summary>
    [Range(0, 9)]
    public int bottomDynamicIndex = 0;     // Bottom dynamic ke liye ek index

    [Header("Filtered Bet Buttons")]
    public List<Button> betButtons = new List<Button>();

    [Header("Filter Settings")]
    public bool skipByUnitDigit = false;

    [Header("UI Elements")]
    public Button updateButton;
    public GameObject highlightArrow;
    public bool isRightTable;

    [Header("All Bet Setting")]
    public bool IsAllBet = false;
    /// <summary>
    /// Passed to each button's BetAmount.OnBetButtonClicked on every bet placed by this arrow.
    /// </summary>
    public bool isAllSound;

    private void Start()
    {
        // Right-table arrows take their range for table 0 immediately, before any table button is
        // pressed.
        if (isRightTable)
        {
            // Default range based on triple table index 0
            SetRangeFromTriplesIndex(0);
        }

        if (updateButton != null)
        {
            // Clicking the update button places a bet on every button in the current range.
            updateButton.onClick.AddListener(UpdateBetButtons);
        }
    }

    /// <summary>
    /// Builds a row range with no table offset, so index 4 gives "040" to "049". An out-of-range
    /// index logs an error and leaves from and to unchanged.
    /// </summary>
    private void AssignTopDynamicRange()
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
    /// Builds a column range with no table offset, so index 4 gives "004" to "094". An out-of-range
    /// index returns silently.
    /// </summary>
    private void AssignBottomDynamicRange()
    {
        if (bottomDynamicIndex < 0 || bottomDynamicIndex > 9)
        {
            return;
        }

        int start = bottomDynamicIndex;
        int end = bottomDynamicIndex + 90;

        from = start.ToString("D3");
        to = end.ToString("D3");
    }

    /// <summary>
    /// Rebuilds betButtons from the current range and places a bet on each match. It stops before
    /// changing anything if total coins are below currentBetAmount.
    /// </summary>
    public void UpdateBetButtons()
    {
        if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
        {
            Debug.Log("Not enough coins44");
            return;
        } 

        // Cleared first so the list holds only the buttons matched by this call.
        betButtons.Clear();

        if (UIManager.Instance == null || UIManager.Instance.m_AllGlowBetableButtons == null)
        {
            Debug.LogError("ArrowBets: UIManager.Instance or m_AllGlowBetableButtons is null!");
            return;
        }

        Button[] allButtons = UIManager.Instance.m_AllGlowBetableButtons;

        if (!int.TryParse(from, out int parsedFrom) || !int.TryParse(to, out int parsedTo))
        {
            Debug.LogError("ArrowBets: 'from' or 'to' is not a valid number!");
            return;
        }

        // Padding follows the bound strings, so "000"/"099" pads to three digits and number 7
        // becomes "Bet_007".
        int padDigits = Mathf.Max(from.Length, to.Length);

        // For "003" to "093" this gives 3. It is -1 when the filter is off, and then it is never
        // compared.
        int unitDigit = skipByUnitDigit ? parsedFrom % 10 : -1;

        // Each number is looked up with a linear scan over all buttons, and only the first button
        // with a matching name receives the bet.
        for (int i = parsedFrom; i <= parsedTo; i++)
        {
            if (skipByUnitDigit && i % 10 != unitDigit)
            {
                continue;
            }

            string expectedName = "Bet_" + i.ToString().PadLeft(padDigits, '0');
            bool found = false;

            foreach (Button btn in allButtons)
            {
                if (btn != null && btn.name == expectedName)
                {
                    betButtons.Add(btn);
                    BetButtonClicked(btn);
                    found = true;
                    break;
                }
            }
        }

        // Re-evaluates the arrow now that the bets have changed.
        RefreshHighlight();
        
    }

    /// <summary>
    /// The index chooses the hundreds block of a table. The inspector flags decide whether the
    /// range is a row, a column, the first ten numbers, or the whole hundred.
    /// </summary>
    public void SetRangeFromTriplesIndex(int index)
    {

        if (IsAllBet)
        {
            AllTableBet(index);
        }
        else
        {
            int min;
            int max;

            // Example for a row: index 5 with rangeDynamicIndex 2 gives min 520 and max 529.
            if (IsRangeDynamic)
            {
                // Dynamic range based on rangeDynamicIndex (jaisa e table me hai)
                min = (index * 100) + (rangeDynamicIndex * 10);
                max = min + 9;
            }
            else if (IsBottomDynamic)
            {
                // Dynamic range based on bottomDynamicIndex
                min = (index * 100) + bottomDynamicIndex;
                max = min + 90;
            }
            else
            {
                // Default fixed range
                min = index * 100;
                max = min + 9;
            }

            // D3 formatting keeps three digits, so index 0 gives "000" rather than "0" and the
            // button names still match. Index 9 with bottomDynamicIndex 9 gives 909 to 999.
            from = min.ToString("D3");
            to = max.ToString("D3");
        }

        RefreshHighlight();
    }

    /// <summary>
    /// Maps table index n to the full block n00 to n99. Any index outside 0 to 9 logs a warning and
    /// falls back to 000 to 009.
    /// </summary>
    private void AllTableBet(int index)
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
                // Default: 000-009 range agar index galat ho
                from = "000";
                to = "009";
                break;
        }

    }

    /// <summary>
    /// Requires a BetAmount component on the button, because its result is used without a null
    /// check.
    /// </summary>
    public void BetButtonClicked(Button btn)
    {
        BetAmount betAmount = btn.GetComponent<BetAmount>();
        betAmount.OnBetButtonClicked(isAllSound);
    }

    /// <summary>
    /// Hover preview is skipped when coins are below the current bet amount, or when the update
    /// button is missing or not interactable.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
        {
            Debug.Log("Not enough coins11");
            return; // Agar coins kam hai to hover nahi hoga
        }

        if (updateButton == null || !updateButton.interactable) return;

        PreviewHoverEffect(from, to);

        if (highlightArrow != null)
            highlightArrow.SetActive(true);
    }



    /// <summary>
    /// Restores each button's own visual state, then re-checks the arrow. An arrow that was lit
    /// only by the hover stays on only if the whole range already has bets.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        ResetHoverEffect(from, to);
        RefreshHighlight();
    }

    /// <summary>
    /// Shows what each total would become after betting. An existing bet of 20 with currentBet 10
    /// displays "30"; a currentBet of 0 or less shows the existing amount unchanged.
    /// </summary>
    private void PreviewHoverEffect(string from, string to)
    {
        float currentBet = BetManager.Instance.currentBetAmount;

        ForEachBetInRange(from, to, bet =>
        {
            bet.totalBetPlaced.text = currentBet > 0 ?
                (bet.betAmount + currentBet).ToString() :
                bet.betAmount.ToString();

            bet.BetHighLight.SetActive(true);
            bet.MoveBetNumber();
        });
    }


    private void ResetHoverEffect(string from, string to)
    {
        ForEachBetInRange(from, to, bet =>
        {
            bet.RefreshVisualState();
        });
    }

    /// <summary>
    /// The arrow lights only when at least one button is covered and all covered buttons have
    /// betAmount above 0. An empty or unparsable range hides it.
    /// </summary>
    public void RefreshHighlight()
    {
        if (highlightArrow == null) return;

        int covered = 0;
        int withBet = 0;

        ForEachBetInRange(from, to, bet =>
        {
            covered++;
            if (bet.betAmount > 0) withBet++;
        });

        highlightArrow.SetActive(covered > 0 && covered == withBet);
    }

    // Refreshes the highlight of every enabled arrow.
    public static void RefreshAllHighlights()
    {
        for (int i = 0; i < activeArrows.Count; i++)
        {
            if (activeArrows[i] != null) activeArrows[i].RefreshHighlight();
        }
    }

    /// <summary>
    /// Shared by all instances. OnEnable adds an arrow once, with Contains preventing duplicates,
    /// and OnDisable removes it, so only enabled arrows are refreshed.
    /// </summary>
    private static readonly List<ArrowBets> activeArrows = new List<ArrowBets>();

    void OnEnable()
    {
        if (!activeArrows.Contains(this)) activeArrows.Add(this);
    }

    void OnDisable()
    {
        activeArrows.Remove(this);
    }

    /// <summary>
    /// Scans every button instead of every number and keeps those inside the range. It returns
    /// silently on a missing manager or bad bounds, whereas UpdateBetButtons logs those cases.
    /// </summary>
    private void ForEachBetInRange(string from, string to, System.Action<BetAmount> action)
    {
        if (UIManager.Instance == null || UIManager.Instance.m_AllGlowBetableButtons == null)
        {
            return;
        }

        if (!int.TryParse(from, out int parsedFrom) || !int.TryParse(to, out int parsedTo))
        {
            return;
        }

        int padDigits = Mathf.Max(from.Length, to.Length);
        Button[] allButtons = UIManager.Instance.m_AllGlowBetableButtons;

        int unitDigit = skipByUnitDigit ? parsedFrom % 10 : -1;

        foreach (Button btn in allButtons)
        {
            if (btn == null) continue;
            // Buttons whose name is not "Bet_" followed by an integer are skipped.
            if (!int.TryParse(btn.name.Replace("Bet_", ""), out int num)) continue;
            if (num < parsedFrom || num > parsedTo) continue;
            if (skipByUnitDigit && num % 10 != unitDigit) continue;

            // The exact padded name must match, so with three-digit bounds "Bet_5" parses as 5 but
            // is skipped, and only "Bet_005" counts.
            string expectedName = "Bet_" + num.ToString().PadLeft(padDigits, '0');
            if (btn.name != expectedName) continue;

            BetAmount bet = btn.GetComponent<BetAmount>();
            if (bet != null) action(bet);
        }
    }
}
