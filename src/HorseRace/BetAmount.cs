/*
 * Runs one bet spot on the table. A left click stakes the currently selected chip amount, a right
 * click takes the whole stake back, and a chip object under chipsParrent shows the running total.
 * Normal spots debit PlayerData coins, record the bet in BetManager.playerBets and keep the total
 * in betAmount. Spots flagged isSpecialBet instead forward the click to a BetManager method chosen
 * by the first set position flag. BackBetAmount lets other code reduce the stake and optionally
 * refund it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Linq;

namespace HorseRace
{
    public class BetAmount : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Total staked on this spot. Normal clicks add to it, a right click resets it to 0 and
        /// BackBetAmount subtracts from it.
        /// </summary>
        public float betAmount;

        public Button BetButton;

        public Transform chipsParrent;

        /// <summary>
        /// When set, clicks are only forwarded to a BetManager group method; this component changes
        /// neither its betAmount, the coins nor playerBets.
        /// </summary>
        public bool isSpecialBet;

        [Space]
        public bool isBottom1, isBottom2, isBottom3, isBottom4;
        [Space]
        public bool isLeft1, isLeft2, isLeft3, isLeft4;
        [Space]
        public bool isTop_Red, isTop_Black, isTop_Odd, isTop_Even;

        /// <summary>
        /// Chip instance showing betAmount. It is created on demand and destroyed when the amount
        /// falls to zero or below.
        /// </summary>
        internal ChipsGrand currentChips;

        private void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only a right click on an interactable button clears the bet; left clicks arrive
            // through BetButton.onClick.
            if (eventData.button == PointerEventData.InputButton.Right && BetButton.interactable)
            {
                OnRightClickClearBet();
            }
        }

        private void OnRightClickClearBet()
        {
            // Nothing happens at 0, so repeated right clicks never refund twice.
            if (betAmount > 0f)
            {
                SoundManager.Instance.PlayButtonClickSound();

                // Refund coins to player only if it's a normal bet
                if (!isSpecialBet)
                {
                    // Special spots are never debited in this class, so only normal spots get
                    // coins back.
                    PlayerData.Instance.AddCoins(betAmount);
                }

                // Remove from bet tracking list
                BetData existingBet = BetManager.Instance.playerBets.Find(b => b.bet == this);
                // Find returns the first entry whose bet is this spot, so at most one BetData is
                // removed per clear.
                if (existingBet != null)
                {
                    BetManager.Instance.playerBets.Remove(existingBet);
                }

                // Reset local bet
                betAmount = 0;

                // Update UI
                SetCurrentBetAmountOnChips();
                UIManager.Instance.SetTotalBetPlacedValue();

                Debug.Log("Bet cleared via right-click");
            }
        }

        private void OnBetButtonClicked()
        {
            float playerCoins = PlayerData.Instance.GetTotalCoins();
            float current_BetAmount = BetManager.Instance.currentBetAmount;

            // Compared against the selected chip amount, so a zero chip passes this check and then
            // does nothing below.
            if (playerCoins < current_BetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Check if total bet would exceed 10,000
            if (betAmount + current_BetAmount > 10000f)
            {
                // Reached when, for example, betAmount is 9,500 and the chip is 1,000. A 500 chip
                // would total exactly 10,000 and pass.
                Debug.Log("Bet exceeds 10,000 limit!");
                return;
            }

            if (isSpecialBet)
            {
                if (current_BetAmount > 0f)
                {
                    // Flags are tested in this order and the first true one wins. If none is set,
                    // an error is logged and no sound plays.
                    if (isBottom1)
                    {
                        BetManager.Instance.AllHeartButtonsClicked();
                    }
                    else if (isBottom2)
                    {
                        BetManager.Instance.AllClubsButtonsClicked();
                    }
                    else if (isBottom3)
                    {
                        BetManager.Instance.AllDiamondsButtonsClicked();
                    }
                    else if (isBottom4)
                    {
                        BetManager.Instance.AllSpadesButtonsClicked();
                    }
                    else if (isLeft1)
                    {
                        BetManager.Instance.AllJacksButtonsClicked();
                    }
                    else if (isLeft2)
                    {
                        BetManager.Instance.AllQueensButtonsClicked();
                    }
                    else if (isLeft3)
                    {
                        BetManager.Instance.AllKingsButtonsClicked();
                    }
                    else if (isLeft4)
                    {
                        BetManager.Instance.AllAcesButtonsClicked();
                    }
                    else if (isTop_Red)
                    {
                        BetManager.Instance.AllRedButtonsClicked();
                    }
                    else if (isTop_Black)
                    {
                        BetManager.Instance.AllBlackButtonClicked();
                    }
                    else if (isTop_Odd)
                    {
                        BetManager.Instance.AllOddButtonClicked();
                    }
                    else if (isTop_Even)
                    {
                        BetManager.Instance.AllEvenButtonClicked();
                    }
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
                SoundManager.Instance.PlayButtonClickSound();

                if (current_BetAmount > 0f)
                {
                    // The bet is recorded first, then coins are debited, then the local total and
                    // chip are updated. For example, a 100 chip on a spot holding 200 leaves
                    // betAmount at 300.
                    BetManager.Instance.AddBets(this, current_BetAmount);
                    PlayerData.Instance.SubtractCoins(current_BetAmount);
                    betAmount += current_BetAmount;
                    SetCurrentBetAmountOnChips();
                }
            }
        }

        public void SetCurrentBetAmountOnChips()
        {
            // A chip is created even when betAmount is 0 and then destroyed just below, leaving
            // currentChips null.
            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }

            if (betAmount <= 0f)
            {
                Destroy(currentChips.gameObject);
                currentChips = null;  
            }

            if (betAmount > 0f)
            {
                currentChips.chipsValueText.text = betAmount.ToString();
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void BackBetAmount(float betAmount, bool addCoins)
        {
            // The parameter shadows the field. this.betAmount is the spot's total, and betAmount
            // is the amount being returned.
            this.betAmount -= betAmount;

            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            // Exact float comparison. Any other value, including a negative one, goes through
            // SetCurrentBetAmountOnChips, which destroys the chip at or below zero and otherwise
            // updates its label.
            if(this.betAmount == 0)
            {
                Destroy(currentChips.gameObject);
            }
            else
            {
                SetCurrentBetAmountOnChips();
            }
        }
    }
}
