/*
 * Handles one bet cell on the board. A left click adds BetManager's current chip value to this
 * cell, or for special cells triggers a group bet through BetManager, and a right click refunds
 * and clears the cell. betAmount is the cell's running total, shown on a chips object created on
 * demand under chipsParrent. PlayerData coins, BetManager.playerBets and the UI total are updated
 * alongside it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Lucky12Fruit
{
    public class BetAmount : MonoBehaviour, IPointerClickHandler
    {
        public float betAmount;
        public Button BetButton;
        public Transform chipsParrent;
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

        /// <summary>
        /// Null while no chip is shown. SetCurrentBetAmountOnChips creates it and destroys it.
        /// </summary>
        internal ChipsGrand currentChips;

        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Right-clicks do nothing while the Button is not interactable, so clearing is blocked
            // whenever normal betting is.
            if (eventData.button == PointerEventData.InputButton.Right && BetButton.interactable)
            {
                OnRightClickClearBet();
            }
        }

        /// <summary>
        /// Coins are refunded only for non-special cells. The first playerBets entry pointing at
        /// this cell is removed, then the zero total makes SetCurrentBetAmountOnChips destroy the
        /// chip.
        /// </summary>
        private void OnRightClickClearBet()
        {
            if (betAmount > 0)
            {
                SoundManager.Instance.PlayButtonClickSound();

                if (!isSpecialBet)
                {
                    PlayerData.Instance.AddCoins(betAmount);
                    
                }

                BetData matchedBet = BetManager.Instance.playerBets.Find(b => b.bet == this);

                if (matchedBet != null)
                {
                    BetManager.Instance.playerBets.Remove(matchedBet);
                }

                betAmount = 0;
                SetCurrentBetAmountOnChips();
                UIManager.Instance.SetTotalBetPlacedValue();
                Debug.Log("Bet cleared via right-click");
            }
        }

        private void OnBetButtonClicked()
        {
            // Both normal and special cells must pass this coin check against the current chip
            // value.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Caps this cell's total at 10000: 9800 + 200 is allowed, but 9900 + 200 is rejected.
            if (betAmount + BetManager.Instance.currentBetAmount > 10000)
            {
                Debug.Log("Bet exceeds 10,000 limit!");
                return;
            }

            if (isSpecialBet)
            {
                // Only the first set flag counts, checked in the order bottom, left, top. This
                // cell's own betAmount is not changed here. The sound plays only for a recognised
                // type.
                if (BetManager.Instance.currentBetAmount > 0)
                {
                    if (isBottom1)
                        BetManager.Instance.AllHeartButtonsClicked();
                    else if (isBottom2)
                        BetManager.Instance.AllClubsButtonsClicked();
                    else if (isBottom3)
                        BetManager.Instance.AllDiamondsButtonsClicked();
                    else if (isBottom4)
                        BetManager.Instance.AllSpadesButtonsClicked();
                    else if (isLeft1)
                        BetManager.Instance.AllJacksButtonsClicked();
                    else if (isLeft2)
                        BetManager.Instance.AllQueensButtonsClicked();
                    else if (isLeft3)
                        BetManager.Instance.AllKingsButtonsClicked();
                    else if (isLeft4)
                        BetManager.Instance.AllAcesButtonsClicked();
                    else if (isTop_Red)
                        BetManager.Instance.AllRedButtonsClicked();
                    else if (isTop_Black)
                        BetManager.Instance.AllBlackButtonClicked();
                    else if (isTop_Odd)
                        BetManager.Instance.AllOddButtonClicked();
                    else if (isTop_Even)
                        BetManager.Instance.AllEvenButtonClicked();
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

                // The order is: record the bet in BetManager, take the coins, grow the total, then
                // refresh the chip. A zero chip value plays the click sound but changes nothing.
                if (BetManager.Instance.currentBetAmount > 0)
                {
                    BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                    PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                    betAmount += BetManager.Instance.currentBetAmount;
                    SetCurrentBetAmountOnChips();
                }
            }
        }

        /// <summary>
        /// A chip is created first whenever none exists. A total of zero or less then destroys it
        /// in the same call, and a positive total shows the number. The UI total bet is refreshed
        /// in every case.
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
        /// The parameter shadows the field; this.betAmount is the cell total. At exactly zero the
        /// chip object is destroyed but the reference is kept. Unity's == treats a destroyed object
        /// as null, so the next SetCurrentBetAmountOnChips creates a fresh chip. Any other result
        /// goes through SetCurrentBetAmountOnChips, which destroys the chip if the total went
        /// negative.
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
            }
            else
            {
                SetCurrentBetAmountOnChips();
            }
        }
    }
}
