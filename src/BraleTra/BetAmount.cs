/*
 * Drives one betting spot on the board. A left click adds the manager's current chip value to the
 * spot; a right click, or a click in remove mode, clears it; a chip object shows the running
 * total. Coins move through PlayerData, placed bets are kept in BetManager.playerBets, and
 * UIManager supplies the chip prefab, the advance draw count, the remove-mode flag and the total
 * display. Spots flagged isSpecialBet don't stake on themselves: they pass the click to the
 * BetManager group method chosen by the first true flag. Normal spots may also call BetManager
 * print methods when their row or column group is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraleTra
{
    public class BetAmount : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Total staked on this spot across clicks; the click handler keeps it at or below 10000.
        /// </summary>
        public float betAmount;

        public Button BetButton;
        public Transform chipsParrent;
        /// <summary>
        /// A special spot places bets through a BetManager group method instead of on itself, and
        /// the two clear paths give it no coin refund.
        /// </summary>
        public bool isSpecialBet;

        [Space]
        public bool isBottom1;
        public bool isBottom2;
        public bool isBottom3;
        public bool isBottom4;
        [Space]
        public bool isLeft1;
        public bool isLeft2;
        public bool isLeft3;
        public bool isLeft4;
        [Space]
        public bool isTop_Red;
        public bool isTop_Black;
        public bool isTop_Odd;
        public bool isTop_Even;
        public bool isAll_Bets;

        /// <summary>
        /// Chip display under chipsParrent, created on demand by SetCurrentBetAmountOnChips and
        /// destroyed there when the amount is not positive.
        /// </summary>
        internal ChipsGrand currentChips;

        private void Start()
        {
            // Left clicks come through the Button's onClick; right clicks arrive separately
            // through OnPointerClick.
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only the right mouse button clears the bet; other buttons are ignored here.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnRightClickClearBet();
            }
        }

        /// <summary>
        /// The refund is multiplied by the advance draw count, with a minimum of 1. For example, 50
        /// staked with 3 advance draws returns 150 coins.
        /// </summary>
        private void OnRightClickClearBet()
        {
            if (betAmount > 0)
            {
                SoundManager.Instance.PlayButtonClickSound();

                // Refund only non-special bets
                if (!isSpecialBet)
                {
                    int drawCount = Mathf.Max(1, UIManager.Instance.advanceDrawTotal);
                    PlayerData.Instance.AddCoins(betAmount * drawCount);
                }

                // Remove from BetManager
                BetData foundBet = BetManager.Instance.playerBets.Find(b => b.bet == this);
                // Find followed by RemoveAll removes every entry that points at this spot, not
                // only the first.
                if (foundBet != null)
                {
                    BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);
                }

                // Clear bet amount
                betAmount = 0f;
                // With betAmount now 0, this destroys the chip and refreshes the total display.
                SetCurrentBetAmountOnChips();
                UIManager.Instance.SetTotalBetPlacedValue();

                Debug.Log("Bet cleared via right-click");
            }
        }

        /// <summary>
        /// Checks run in this order: remove mode, coins, the 10000 cap, then the bet type. A
        /// failing check returns before any coins or list entries change.
        /// </summary>
        private void OnBetButtonClicked()
        {
            // Remove Mode
            if (UIManager.Instance.isRemoveMode)
            {
                ClearThisBet();
                return;
            }

            // Check coins
            float playerTotalCoins = PlayerData.Instance.GetTotalCoins();
            float betAmountFromManager = BetManager.Instance.currentBetAmount;

            // A chip value above the player's coins, counted once for each advance draw, is
            // rejected before any limit or bet type is checked.
            if (playerTotalCoins < betAmountFromManager * Mathf.Max(1, UIManager.Instance.advanceDrawTotal))
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Check limit
            if (betAmount + betAmountFromManager > 10000f)
            {
                Debug.Log("Bet exceeds 10,000 limit!");
                return;
            }

            // Special Bets
            if (isSpecialBet)
            {
                // A chip value of zero does nothing on a special spot and plays no sound.
                if (betAmountFromManager > 0)
                {
                    if (isBottom1) BetManager.Instance.AllHeartButtonsClicked();
                    else if (isBottom2) BetManager.Instance.AllClubsButtonsClicked();
                    else if (isBottom3) BetManager.Instance.AllDiamondsButtonsClicked();
                    else if (isBottom4) BetManager.Instance.AllSpadesButtonsClicked();

                    else if (isLeft1) BetManager.Instance.AllJacksButtonsClicked();
                    else if (isLeft2) BetManager.Instance.AllQueensButtonsClicked();
                    else if (isLeft3) BetManager.Instance.AllKingsButtonsClicked();
                    else if (isLeft4) BetManager.Instance.AllAcesButtonsClicked();

                    else if (isTop_Red) BetManager.Instance.AllRedButtonsClicked();
                    else if (isTop_Black) BetManager.Instance.AllBlackButtonClicked();
                    else if (isTop_Odd) BetManager.Instance.AllOddButtonClicked();
                    else if (isTop_Even) BetManager.Instance.AllEvenButtonClicked();
                    else if (isAll_Bets) BetManager.Instance.AllBetsButtonClicked();
                    else
                    {
                        Debug.LogError("Unknown special bet type!");
                        return;
                    }

                    SoundManager.Instance.PlayButtonClickSound();
                }
            }
            else
            {
                // Normal Bet
                SoundManager.Instance.PlayButtonClickSound();

                if (betAmountFromManager > 0)
                {
                    // A normal bet is recorded in BetManager, the chip value is subtracted from
                    // coins once per click, the total grows, and the chip is redrawn.
                    BetManager.Instance.AddBets(this, betAmountFromManager);
                    PlayerData.Instance.SubtractCoins(betAmountFromManager);
                    betAmount += betAmountFromManager;
                    SetCurrentBetAmountOnChips();

                    // Live print triggers
                    if (isBottom1 && BetManager.Instance.isBottom1Clicked)
                        BetManager.Instance.PrintAllBottom1GrandTotal();
                    else if (isBottom2 && BetManager.Instance.isBottom2Clicked)
                        BetManager.Instance.PrintAllBottom2GrandTotal();
                    else if (isBottom3 && BetManager.Instance.isBottom3Clicked)
                        BetManager.Instance.PrintAllBottom3GrandTotal();
                    else if (isBottom4 && BetManager.Instance.isBottom4Clicked)
                        BetManager.Instance.PrintAllBottom4GrandTotal();

                    else if (isLeft1 && BetManager.Instance.isLeft1Clicked)
                        BetManager.Instance.PrintAllLeft1GrandTotal();
                    else if (isLeft2 && BetManager.Instance.isLeft2Clicked)
                        BetManager.Instance.PrintAllLeft2GrandTotal();
                    else if (isLeft3 && BetManager.Instance.isLeft3Clicked)
                        BetManager.Instance.PrintAllLeft3GrandTotal();

                    // All combined combos
                    if (isLeft1 && isBottom1 && BetManager.Instance.isLeft1Clicked && BetManager.Instance.isBottom1Clicked)
                    {
                        // A spot in left row n and bottom column n with both groups active prints
                        // both group totals. The single-group chain above has already run, so the
                        // bottom total can print twice for one click.
                        BetManager.Instance.PrintAllBottom1GrandTotal();
                        BetManager.Instance.PrintAllLeft1GrandTotal();
                    }
                    else if (isLeft2 && isBottom2 && BetManager.Instance.isLeft2Clicked && BetManager.Instance.isBottom2Clicked)
                    {
                        BetManager.Instance.PrintAllBottom2GrandTotal();
                        BetManager.Instance.PrintAllLeft2GrandTotal();
                    }
                    else if (isLeft3 && isBottom3 && BetManager.Instance.isLeft3Clicked && BetManager.Instance.isBottom3Clicked)
                    {
                        BetManager.Instance.PrintAllBottom3GrandTotal();
                        BetManager.Instance.PrintAllLeft3GrandTotal();
                    }

                    // The three if-chains for rows 1, 2 and 3 against the other bottom columns are
                    // independent of each other and of the chains above, so more than one of them
                    // can fire for one click.
                    if (isLeft1 && isBottom2 && BetManager.Instance.isLeft1Clicked && BetManager.Instance.isBottom2Clicked)
                    {
                        BetManager.Instance.PrintAllBottom2GrandTotal();
                        BetManager.Instance.PrintAllLeft1GrandTotal();
                    }
                    else if (isLeft1 && isBottom3 && BetManager.Instance.isLeft1Clicked && BetManager.Instance.isBottom3Clicked)
                    {
                        BetManager.Instance.PrintAllBottom3GrandTotal();
                        BetManager.Instance.PrintAllLeft1GrandTotal();
                    }
                    else if (isLeft1 && isBottom4 && BetManager.Instance.isLeft1Clicked && BetManager.Instance.isBottom4Clicked)
                    {
                        BetManager.Instance.PrintAllBottom4GrandTotal();
                        BetManager.Instance.PrintAllLeft1GrandTotal();
                    }

                    if (isLeft2 && isBottom1 && BetManager.Instance.isLeft2Clicked && BetManager.Instance.isBottom1Clicked)
                    {
                        BetManager.Instance.PrintAllBottom1GrandTotal();
                        BetManager.Instance.PrintAllLeft2GrandTotal();
                    }
                    else if (isLeft2 && isBottom3 && BetManager.Instance.isLeft2Clicked && BetManager.Instance.isBottom3Clicked)
                    {
                        BetManager.Instance.PrintAllBottom3GrandTotal();
                        BetManager.Instance.PrintAllLeft2GrandTotal();
                    }
                    else if (isLeft2 && isBottom4 && BetManager.Instance.isLeft2Clicked && BetManager.Instance.isBottom4Clicked)
                    {
                        BetManager.Instance.PrintAllBottom4GrandTotal();
                        BetManager.Instance.PrintAllLeft2GrandTotal();
                    }

                    if (isLeft3 && isBottom1 && BetManager.Instance.isLeft3Clicked && BetManager.Instance.isBottom1Clicked)
                    {
                        BetManager.Instance.PrintAllBottom1GrandTotal();
                        BetManager.Instance.PrintAllLeft3GrandTotal();
                    }
                    else if (isLeft3 && isBottom2 && BetManager.Instance.isLeft3Clicked && BetManager.Instance.isBottom2Clicked)
                    {
                        BetManager.Instance.PrintAllBottom2GrandTotal();
                        BetManager.Instance.PrintAllLeft3GrandTotal();
                    }
                    else if (isLeft3 && isBottom4 && BetManager.Instance.isLeft3Clicked && BetManager.Instance.isBottom4Clicked)
                    {
                        BetManager.Instance.PrintAllBottom4GrandTotal();
                        BetManager.Instance.PrintAllLeft3GrandTotal();
                    }
                }
            }
        }

        /// <summary>
        /// The remove-mode clear refunds betAmount once, without the draw-count factor used by the
        /// right-click path, then removes the spot's entries from BetManager and the chip.
        /// </summary>
        private void ClearThisBet()
        {
            if (betAmount <= 0)
                return;

            SoundManager.Instance.PlayButtonClickSound();

            if (!isSpecialBet)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            BetData foundBet = BetManager.Instance.playerBets.Find(b => b.bet == this);
            if (foundBet != null)
            {
                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);
            }

            betAmount = 0f;
            SetCurrentBetAmountOnChips();
            UIManager.Instance.SetTotalBetPlacedValue();

            Debug.Log("Bet cleared: " + name);
        }

        /// <summary>
        /// Creates the chip first if it is missing, then destroys it when the amount is not
        /// positive, or otherwise shows the amount; both cases end by refreshing UIManager's total.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }

            if (betAmount <= 0)
            {
                Destroy(currentChips.gameObject);
                currentChips = null;
            }

            if (betAmount > 0)
            {
                currentChips.chipsValueText.text = betAmount.ToString();
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Takes back part of the stake and refunds it if addCoins is true; the parameter shares
        /// the field's name, hence this.betAmount. With 100 staked, backing 30 leaves 70 and
        /// relabels the chip; backing all 100 destroys the chip object and returns without
        /// refreshing the total.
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
                Destroy(currentChips.gameObject);
                return;
            }

            SetCurrentBetAmountOnChips();
        }


    }
}
