/*
 * Represents one bet cell on the table: a click stakes BetManager's currently selected chip amount
 * on it, takes the coins from PlayerData, records the bet and shows a chip and a bet-info badge. A
 * cell flagged as a special bet splits each stake evenly over its target cells, charging the
 * wallet once and recording one entry for itself; each target adds its share to both betAmount and
 * specialBetShare. That split matters on removal: clearing the special cell refunds the whole
 * stake and strips the shares from the targets, while clearing a target refunds only its own part
 * and keeps the special shares on display. Right-click, chip drop and BackBetAmount are the
 * removal paths.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;

namespace VALNEVAN
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Total staked on this cell, including shares received from special bets; it drives the
        /// chip sprite, the chip label and the badge.
        /// </summary>
        public float betAmount;
        /// <summary>
        /// The removal paths subtract this from betAmount to find the refundable part, clamping a
        /// negative result to 0.
        /// </summary>
        internal float specialBetShare; // Portion of betAmount from special bet (counts towards win, but not UI)
        public Button BetButton;
        public Transform chipsParrent;
        internal ChipsGrand currentChips;

        [Header("BET VALUES")]
        public List<Image> BetHighligts = new List<Image>();

        /// <summary>
        /// Only emptiness is checked: with an empty list, stakes on this cell are still charged and
        /// shown but never passed to BetManager.UpdateBetAmount.
        /// </summary>
        public List<float> BetValues = new List<float>();

        [Space(10)]
        [Header("SPECIAL BET")]
        public bool isSpecialBet = false;
        /// <summary>
        /// Cells that each receive an equal share of every stake placed here; removal divides by
        /// the same array length, so changing the array while stakes are placed changes the shares
        /// taken back.
        /// </summary>
        public BetAmount[] specialBetTargets;
        public GameObject specialBetHighlightObjects; // Can be a single highlight or multiple objects like chips and highlights each

        [Space(10)]
        [Header("BET INFO")]
        public GameObject m_BetInfo;
        public GameObject m_Tick;
        public GameObject m_GreenGlow;
        public TextMeshProUGUI m_BetInfoValue;

        /// <summary>
        /// Starts with the badge and tick hidden and the label at 00; m_BetInfoValue is used
        /// without a check whenever m_BetInfo is assigned.
        /// </summary>
        private void Awake()
        {
            if (m_BetInfo != null)
            {
                if (m_BetInfo.gameObject != null)
                {
                    m_BetInfo.gameObject.SetActive(false);
                }

                if (m_Tick != null && m_Tick.gameObject != null)
                {
                    m_Tick.gameObject.SetActive(false);
                }

                m_BetInfoValue.text = "00";
            }
        }

        private void Start()
        {
            // Left clicks arrive through the Button; right clicks come in through OnPointerClick
            // instead.
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        void OnBetButtonClicked()
        {
            // The 0.2 s flash only runs when a chip amount is selected; AddBet runs either way and
            // does its own checks.
            if (BetManager.Instance.currentBetAmount > 0f)
            {
                StartCoroutine(TemporaryHighlight());
            }
            AddBet();
        }

        IEnumerator TemporaryHighlight()
        {
            SetHighlightsAlpha(1f);

            yield return new WaitForSeconds(0.2f);

            SetHighlightsAlpha(0f);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A disabled button gets no press highlight; release resets the alpha to 0 through the
            // same chip check.
            if (BetButton.interactable)
            {
                SetHighlightsAlpha(1f);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            SetHighlightsAlpha(0f);
        }

        void SetHighlightsAlpha(float alpha)
        {
            // With no chip selected the highlights keep their current alpha, so a release at that
            // moment does not hide them.
            if (BetManager.Instance.currentBetAmount > 0f)
            {
                foreach (var highlight in BetHighligts)
                {
                    Color c = highlight.color;
                    c.a = alpha;
                    highlight.color = c;
                }
            }
        }

        void AddBet()
        {
            // Checked before either path, so an unaffordable stake changes nothing: no coins are
            // taken, nothing is recorded and no visuals change.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            //If this is a special bet button with targets, distribute the bet to targets
            if (isSpecialBet && specialBetTargets != null && specialBetTargets.Length > 0)
            {
                // Example: a stake of 30 over three targets charges 30 once, adds 30 to this cell
                // and 10 to each target's betAmount and specialBetShare.
                float totalAmount = BetManager.Instance.currentBetAmount;
                float splitAmount = totalAmount / specialBetTargets.Length;

                SoundManager.Instance.PlayBetPlaceSound();

                // Subtract only ONCE for the entire special bet
                PlayerData.Instance.SubtractCoins(totalAmount);

                // Track the full amount on this special bet button (for win calculation)
                betAmount += totalAmount;

                // Record a single BetData entry for the whole special bet
                if (BetValues.Count > 0)
                {
                    BetManager.Instance.UpdateBetAmount(this, totalAmount);
                }

                // Distribute equally to each target cell (display + payout)
                foreach (var t in specialBetTargets)
                {
                    t.betAmount += splitAmount;
                    t.specialBetShare += splitAmount; // Track that this portion came from special bet
                    // Targets get badge updates only, not chips, so the stake appears as a single
                    // chip on this special cell.
                    t.UpdateBetInfoOnly();
                    // Every pass sets the same last-selected bet, this special cell.
                    BetManager.Instance.SetLastSelectedBet(this);
                }

                // Update visuals once
                SetCurrentBetAmountOnChips();

                // Enable required visuals on each involved button
                foreach (var t in specialBetTargets)
                {
                    // Glow and special highlights are switched on for the targets; this special
                    // cell itself gets only its chip and badge.
                    if (t.specialBetHighlightObjects != null)
                    {
                        t.specialBetHighlightObjects.SetActive(true);
                    }
                    if (t.m_GreenGlow != null)
                    {
                        t.m_GreenGlow.SetActive(true);
                    }
                }
            }
            else
            {
                if (BetManager.Instance.currentBetAmount > 0f)
                {
                    GetBetValue();

                    //Only record a valid bet if BetValues were enabled (filled)
                    if (BetValues.Count > 0)
                    {
                        // Passes this click's stake, not the running betAmount.
                        BetManager.Instance.UpdateBetAmount(this, BetManager.Instance.currentBetAmount);
                    }

                    PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                    SoundManager.Instance.PlayBetPlaceSound();
                    // betAmount is raised before the chip refresh, so the sprite and label show
                    // the new total.
                    betAmount += BetManager.Instance.currentBetAmount;
                    SetCurrentBetAmountOnChips();

                    // Track last selected bet
                    BetManager.Instance.SetLastSelectedBet(this);

                    m_GreenGlow.SetActive(true);
                }
            }
        }

        float GetBetValue()
        {
            if (betAmount > 0)
            {
                return betAmount;
            }
            return 0f;
        }

        /// <summary>
        /// Creates the chip on first use under chipsParrent and tells its DraggableChip which cell
        /// owns it; later calls only refresh the sprite and label. The sprite is picked from the
        /// running total, so after stakes of 10 and 5 it is chosen for 15.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);

                // ✅ Tell the chip which button owns it
                var drag = currentChips.GetComponent<DraggableChip>();
                if (drag != null)
                    drag.SourceBet = this;
            }

            Sprite caseChipSprite = UIManager.Instance.GetChipSprite(betAmount);
            if (currentChips.chipBackground != null)
            {
                currentChips.chipBackground.sprite = caseChipSprite;
            }
            else
            {
                Debug.LogWarning("[CHIP SPRITE] chipBackground is NULL on ChipsGrand prefab for: " + this.gameObject.name);
            }

            currentChips.chipsValueText.text = betAmount.ToString();

            // The table-wide total is refreshed on every chip update, so callers need no separate
            // refresh.
            UIManager.Instance.SetTotalBetPlacedValue();

            if (m_BetInfo != null)
            {
                // A zero or negative total hides the badge and tick and resets the label to 00.
                if (betAmount > 0f)
                {
                    if (m_BetInfo.gameObject != null)
                    {
                        m_BetInfo.gameObject.SetActive(true);
                    }

                    if (m_Tick != null && m_Tick.gameObject != null)
                    {
                        m_Tick.gameObject.SetActive(true);
                    }

                    m_BetInfoValue.text = betAmount.ToString();
                }
                else
                {
                    m_BetInfo.SetActive(false);

                    if (m_Tick != null)
                    {
                        m_Tick.SetActive(false);
                    }

                    m_BetInfoValue.text = "00";
                }
            }
        }

        /// <summary>
        /// Same badge logic as SetCurrentBetAmountOnChips without touching any chip; the table
        /// total is refreshed even when there is no badge to update.
        /// </summary>
        public void UpdateBetInfoOnly()
        {
            // Update only the BET INFO UI text and chip sprite tied to part of a special bet
            UIManager.Instance.SetTotalBetPlacedValue();
            if (m_BetInfo == null) return;

            if (betAmount > 0f)
            {
                m_BetInfo.SetActive(true);
                if (m_Tick != null)
                {
                    m_Tick.SetActive(true);
                }
                m_BetInfoValue.text = betAmount.ToString();
            }
            else
            {
                m_BetInfo.SetActive(false);

                if (m_Tick != null)
                {
                    m_Tick.SetActive(false);
                }
                m_BetInfoValue.text = "00";
            }
        }

        /// <summary>
        /// Handles the chip drop logic.
        ///
        /// Resets currentChips = null so that SetCurrentBetAmountOnChips()
        /// creates a new chip visual next time.
        /// </summary>
        public void NotifyChipDropped()
        {
            // Special cell: refund the whole stake, drop its BetManager entries and take each
            // target's share back. Shares are recomputed as betAmount divided by the target count,
            // which equals what was handed out: stakes of 30 and 15 over three targets gave each
            // 10 + 5, and 45 / 3 takes back 15.
            if (isSpecialBet && specialBetTargets != null && specialBetTargets.Length > 0)
            {
                if (betAmount > 0f)
                {
                    PlayerData.Instance.AddCoins(betAmount);
                }

                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);

                float originalAmount = betAmount;
                float splitAmount = originalAmount / specialBetTargets.Length;

                foreach (var target in specialBetTargets)
                {
                    if (target == null) continue;
                    target.RemoveSpecialShare(splitAmount);
                    if (target.specialBetHighlightObjects != null)
                    {
                        target.specialBetHighlightObjects.SetActive(false);
                    }
                }

                betAmount = 0f;
                specialBetShare = 0f;

                // Only the reference is cleared; the chip object is not destroyed here, unlike in
                // ClearBetAmount.
                currentChips = null;

                ClearOwnBetVisuals();
                UIManager.Instance.SetTotalBetPlacedValue();
                return;
            }

            // ── Handle portions of special bets attached to this button ──
            float normalBetAmount = betAmount - specialBetShare;
            // Example: a cell holding 25, of which 10 came from a special bet, refunds 15 and
            // keeps 10 on its badge; the special cell still owns and refunds that 10.
            if (normalBetAmount < 0f) normalBetAmount = 0f;

            // Only return the normal portion to the player's wallet
            if (normalBetAmount > 0f)
            {
                PlayerData.Instance.AddCoins(normalBetAmount);
            }

            // Removes every entry for this cell, however many clicks made them; special shares are
            // recorded under the special cell, so they are not affected.
            BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);

            // What remains is purely special-bet money, so betAmount and specialBetShare are now
            // equal.
            betAmount = specialBetShare;

            currentChips = null;

            if (betAmount > 0f)
            {
                // Show the remaining special bet portion
                UpdateBetInfoOnly();
            }
            else
            {
                ClearOwnBetVisuals();
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Called by the source button when its special bet is removed.
        /// Removes this target's share of that special bet.
        /// </summary>
        public void RemoveSpecialShare(float share)
        {
            // No coins move here and no BetManager entries are touched, because the special cell
            // refunds its whole stake itself; both values are clamped so a share larger than what
            // is held leaves 0, not a negative.
            specialBetShare -= share;
            if (specialBetShare < 0f) specialBetShare = 0f;

            betAmount -= share;
            if (betAmount < 0f) betAmount = 0f;

            // A fully emptied cell loses its chip, badge and glow; a cell still holding stakes
            // keeps its glow and gets its chip or badge refreshed.
            if (betAmount <= 0f)
            {
                // Fully cleared — destroy the chip visual if one was created
                if (currentChips != null)
                {
                    Destroy(currentChips.gameObject);
                    currentChips = null;
                }

                UpdateBetInfoOnly();
                if (m_GreenGlow != null)
                {
                    m_GreenGlow.SetActive(false);
                }
            }
            else
            {
                if (currentChips != null)
                {
                    // Only an existing chip is refreshed, because SetCurrentBetAmountOnChips would
                    // otherwise create a chip for a cell that never had one.
                    SetCurrentBetAmountOnChips();
                }
                else
                {
                    // No chip visual; ensure bet info is up to date
                    UpdateBetInfoOnly();
                }
            }
        }

        /// <summary>
        /// Each visual is null-checked, so cells without a badge, tick or glow can still be
        /// cleared.
        /// </summary>
        void ClearOwnBetVisuals()
        {
            if (m_GreenGlow != null) m_GreenGlow.SetActive(false);
            if (m_BetInfo != null) m_BetInfo.SetActive(false);
            if (m_Tick != null) m_Tick.SetActive(false);
            if (m_BetInfoValue != null) m_BetInfoValue.text = "00";
        }

        /// <summary>
        /// The parameter shadows the field, hence this.betAmount, and coins return only when
        /// addCoins is true. Only an exact 0 total clears the special share and destroys the chip;
        /// any other result, e.g. 20 minus 5 leaving 15, refreshes the chip and creates one if none
        /// exists.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;

            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            if (this.betAmount == 0)
            {
                // Reset special bet share when bet is completely removed
                specialBetShare = 0f;

                if (currentChips != null)
                {
                    Destroy(currentChips.gameObject);
                    currentChips = null;
                }
            }
            else
            {
                SetCurrentBetAmountOnChips();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only the right button clears; left clicks are handled by the Button listener.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                ClearBetAmount();
            }
        }

        /// <summary>
        /// Right-click clear: refunds the bet to the wallet and clears its visuals.
        /// </summary>
        public void ClearBetAmount()
        {
            // Nothing is cleared for an empty cell or while the button is not interactable.
            if (betAmount > 0 && BetButton.interactable)
            {
                // If this is a special bet button, clear all targets too
                if (isSpecialBet && specialBetTargets != null && specialBetTargets.Length > 0)
                {
                    // Same refund and share removal as NotifyChipDropped, except that the chip
                    // object is destroyed here; 30 over three targets refunds 30 and takes 10 from
                    // each target.
                    PlayerData.Instance.AddCoins(betAmount);

                    // Remove bet from BetManager
                    BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);

                    // Remove shares from targets (visual only - no wallet refund)
                    float originalAmount = betAmount;
                    float splitAmount = originalAmount / specialBetTargets.Length;

                    foreach (var target in specialBetTargets)
                    {
                        if (target == null) continue;
                        target.RemoveSpecialShare(splitAmount);
                        if (target.specialBetHighlightObjects != null)
                        {
                            target.specialBetHighlightObjects.SetActive(false);
                        }
                    }

                    betAmount = 0f;
                    specialBetShare = 0f;

                    if (currentChips != null)
                    {
                        Destroy(currentChips.gameObject);
                        currentChips = null;
                    }

                    ClearOwnBetVisuals();
                    UIManager.Instance.SetTotalBetPlacedValue();
                    return;
                }

                // ── for portions of special bets attached to this button ──
                float normalBetAmount = betAmount - specialBetShare;
                // The refund leaves out special shares: 25 with 10 from specials refunds 15, keeps
                // 10 and redraws the badge for it.
                if (normalBetAmount < 0f) normalBetAmount = 0f;

                if (normalBetAmount > 0f)
                {
                    PlayerData.Instance.AddCoins(normalBetAmount);
                }

                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);

                betAmount = specialBetShare;

                // The chip is destroyed even when special shares remain; those shares then show
                // only on the badge until a new stake creates a chip again.
                if (currentChips != null)
                {
                    Destroy(currentChips.gameObject);
                    currentChips = null;
                }

                if (betAmount > 0f)
                {
                    UpdateBetInfoOnly();
                }
                else
                {
                    ClearOwnBetVisuals();
                }

                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }
    }
}
