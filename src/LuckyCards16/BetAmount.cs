/*
 * A betting spot on the table. A click stakes BetManager's current chip value on this spot, and a
 * right-click takes the stake back off. The spot's betAmount is kept in step with its entry in
 * BetManager.playerBets, and a chip instance under chipsParrent shows the amount. Special spots
 * hold no stake of their own. Their click hands off to one of BetManager's group methods, which
 * stakes the chip value on every spot in that group's list.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LuckyCards16
{
    public class BetAmount : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Running stake on this spot. The click handler caps it at 10000, and it should match the
        /// amount in this spot's BetData entry.
        /// </summary>
        public float betAmount = 0;

        public Button BetButton;
        public Transform chipsParrent;
        /// <summary>
        /// When true, a click spreads the chip value over a group of spots through BetManager, and
        /// a right-click clear returns no coins.
        /// </summary>
        public bool isSpecialBet;

        /// <summary>
        /// Chip object that shows betAmount; it is null until SetCurrentBetAmountOnChips first
        /// creates one.
        /// </summary>
        internal ChipsGrand currentChips;

        /// <summary>
        /// For a special spot these flags pick the BetManager group method. They are tested in the
        /// order hearts, clubs, diamonds, spades, jacks, queens, kings, aces, and the first true
        /// flag wins.
        /// </summary>
        public bool isAllHearts, isAllClubs, isAllDiamonds, isAllSpades, isAllAce, isAllJacks, isAllQueens, isAllKings;

        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);

        }

        /// <summary>
        /// Detects right-click on the bet button and clears the current bet amount.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // The clear runs only while the button is interactable, so a locked table cannot be
            // cleared by right-click.
            if (eventData.button == PointerEventData.InputButton.Right && BetButton.interactable)
            {
                OnRightClickClearBet();
            }
        }

        /// <summary>
        /// Handles the right-click event to clear the current bet amount.
        /// </summary>
        private void OnRightClickClearBet()
        {
            // With no stake there is nothing to clear, and no sound plays.
            if (betAmount > 0)
            {
                SoundManager.Instance.PlayButtonClickSound();
                if (!isSpecialBet)
                {
                    PlayerData.Instance.AddCoins(betAmount); // Return previous bet if any
                }
                // Remove from BetManager.playerBets list

                BetData betData = BetManager.Instance.playerBets.Find(b => b.bet == this);
                if(betData != null)
                    BetManager.Instance.playerBets.Remove(betData);
                betAmount = 0;
                // With betAmount now 0, this call destroys the chip.
                SetCurrentBetAmountOnChips();
                UIManager.Instance.SetTotalBetPlacedValue();
                Debug.Log("Bet cleared via right-click");
            }
        }

        /// <summary>
        /// Checks the balance against one chip, then checks the 10000 cap, then either places a
        /// single stake or calls a group method. A chip value of 0 does nothing.
        /// </summary>
        void OnBetButtonClicked()
        {
            float totalCoins = PlayerData.Instance.GetTotalCoins();
            float currentBetAmount = BetManager.Instance.currentBetAmount;

            if (totalCoins < currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Example: a stake of 9,990 with a chip of 20 gives 10,010, so the click is refused
            // and nothing changes.
            if (betAmount + currentBetAmount > 10000)
            {
                Debug.Log("Bet exceeds 10,000 limit!");
                return;
            }
            if (isSpecialBet)
            {
                if (currentBetAmount > 0)
                {
                    if (isAllHearts)
                    {
                        BetManager.Instance.AllHeartButtonsClicked();
                    }
                    else if (isAllClubs)
                    {
                        BetManager.Instance.AllClubsButtonsClicked();
                    }
                    else if (isAllDiamonds)
                    {
                        BetManager.Instance.AllDiamondsButtonsClicked();
                    }
                    else if (isAllSpades)
                    {
                        BetManager.Instance.AllSpadesButtonsClicked();
                    }
                    else if (isAllJacks)
                    {
                        BetManager.Instance.AllJacksButtonsClicked();
                    }
                    else if (isAllQueens)
                    {
                        BetManager.Instance.AllQueensButtonsClicked();
                    }
                    else if (isAllKings)
                    {
                        BetManager.Instance.AllKingsButtonsClicked();
                    }
                    else if (isAllAce)
                    {
                        BetManager.Instance.AllAcesButtonsClicked();
                    }
                    else
                    {
                        Debug.LogError("Unknown special bet type!");
                        return;
                    }
                    // This sound plays even when the group method returns early because its list
                    // is empty or coins are short.
                    SoundManager.Instance.PlayButtonClickSound();
                }
            }
            else
            {
                SoundManager.Instance.PlayButtonClickSound();
                if (currentBetAmount > 0)
                {
                    // Order: record the bet in playerBets, take the coins, raise the spot's stake,
                    // then refresh the chip label and the table total.
                    BetManager.Instance.AddBets(this, currentBetAmount);
                    PlayerData.Instance.SubtractCoins(currentBetAmount);
                    this.betAmount += currentBetAmount;
                    SetCurrentBetAmountOnChips();
                }
            }
        }

        public void SetCurrentBetAmountOnChips()
        {
            // The chip is created on demand. When betAmount is 0 a new chip is made and then
            // destroyed by the next check.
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
                // Update the bet amount on the chips UI
                currentChips.chipsValueText.text = betAmount.ToString();
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Lowers the stake by the given amount. When addCoins is true, the same signed amount is
        /// credited. A negative amount raises the stake and debits coins; DoubleBet uses this.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;

            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            // An exact zero destroys the chip and returns before the table total is refreshed.
            if (this.betAmount == 0)
            {
                Destroy(currentChips.gameObject);
                return;
            }

            SetCurrentBetAmountOnChips();
        }
    }
}
