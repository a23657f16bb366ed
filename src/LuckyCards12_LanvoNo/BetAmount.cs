/*
 * One clickable stake spot on the board. A left click either places BetManager.currentBetAmount
 * here, after a coin check and a 10,000 per-spot cap, or, on a special spot, hands off to the
 * BetManager group method picked by its flags. A right click clears the spot. Each change keeps
 * three things in step: betAmount, the spot's entry in BetManager.playerBets and the chip shown
 * under chipsParrent. Stakes on non-special spots also move coins in PlayerData.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LuckyCards12_LanvoNo
{
    public class BetAmount : MonoBehaviour,IPointerClickHandler
    {
        /// <summary>
        /// Stake now on this spot. BetManager's rebet, rebuild and group methods add to it directly
        /// and then call SetCurrentBetAmountOnChips.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public Transform chipsParrent;
        internal ChipsGrand currentChips;
        public bool isSpecialBet;
        /// <summary>
        /// OnBetButtonClicked checks these in the order hearts, clubs, diamonds, spades, jacks,
        /// queens, kings, aces, and the first true one wins.
        /// </summary>
        public bool isAllHearts;
        public bool isAllClubs;
        public bool isAllDiamonds;
        public bool isAllSpades;
        public bool isAllAce;
        public bool isAllJacks;
        public bool isAllQueens;
        public bool isAllKings;
        void Start()
        {
            // Button.onClick fires only for the left mouse button, so right clicks are handled in
            // OnPointerClick instead.
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right && BetButton.interactable)
            {
                OnRightClickClearBet();
            }
        }

        private void OnRightClickClearBet()
        {
            // Only allow clearing if there is a bet
            if (betAmount > 0)
            {
                SoundManager.Instance.PlayButtonClickSound(); // Optional sound
                if (!isSpecialBet)
                {
                    // The whole stake is refunded, not just the last click. Only the first
                    // playerBets entry that Find returns for this spot is removed.
                    PlayerData.Instance.AddCoins(betAmount);
                }
                BetData betToRemove = BetManager.Instance.playerBets.Find(b => b.bet == this);

                if (betToRemove != null)
                {
                    // Remove the bet and refund full amount
                    BetManager.Instance.playerBets.Remove(betToRemove);
                }
                betAmount = 0f;
                SetCurrentBetAmountOnChips(); // Refresh chips
                UIManager.Instance.SetTotalBetPlacedValue(); // Refresh UI
                Debug.Log("Bet cleared via right-click");
            }
        }

        private void OnBetButtonClicked()
        {
            float coins = PlayerData.Instance.GetTotalCoins();
            float value = BetManager.Instance.currentBetAmount;
            if (coins < value)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Check upper limit
            if (betAmount + value > 10000)
            {
                // The cap is inclusive: 9,980 + 20 = 10,000 passes, while 9,990 + 20 = 10,010 ends
                // here with nothing changed.
                Debug.Log("Bet exceeds 10,000 limit!");
                return; // Prevent placing more than 10,000
            }
            if (isSpecialBet)
            {
                if (value > 0)
                {
                    // Handle special bet cases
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
                    else if(isAllJacks)
                    {
                        BetManager.Instance.AllJacksButtonsClicked();
                    }
                    else if(isAllQueens)
                    {
                        BetManager.Instance.AllQueensButtonsClicked();
                    }
                    else if(isAllKings)
                    {
                        BetManager.Instance.AllKingsButtonsClicked();
                    }
                    else if(isAllAce)
                    {
                        BetManager.Instance.AllAcesButtonsClicked();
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
                if (value > 0)
                {
                    BetManager.Instance.AddBets(this, value);
                    PlayerData.Instance.SubtractCoins(value);
                    betAmount += value;
                    SetCurrentBetAmountOnChips();
                }
            }
        }
        public void SetCurrentBetAmountOnChips()
        {
            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }

            // A zero or negative stake removes the chip, including one the step above has just
            // created. The reference is cleared so the next stake makes a new chip.
            if (betAmount <= 0f)
            {
                Destroy(currentChips.gameObject);
                currentChips = null;
            }

            if (betAmount > 0)
            {
                currentChips.chipsValueText.text = betAmount.ToString();
            }
            UIManager.Instance.SetTotalBetPlacedValue(); // Optional: Update UI as well
        }
        /// <summary>
        /// The parameter shadows the field, so this.betAmount is the stake and betAmount is the
        /// amount taken off. DoubleBet passes a negative amount, which raises the stake: 20 - (-20)
        /// = 40.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;

            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            // Only a stake that lands exactly on zero takes this branch, and it returns before the
            // total is refreshed. currentChips keeps the destroyed object, but Unity's overloaded
            // == reports it as null, so a later SetCurrentBetAmountOnChips makes a fresh chip.
            if (this.betAmount == 0)
            {
                Destroy(currentChips.gameObject);
                return;
            }
            SetCurrentBetAmountOnChips();
        }
    }
}
