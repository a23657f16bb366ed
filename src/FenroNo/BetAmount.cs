/*
 * Runs one betting spot on the table. Clicking its button moves the manager's current bet amount
 * from the player's coins into this spot, and a chip object under chipsParrent shows the spot's
 * running total. BackBetAmount takes an amount back out, refunding coins only when asked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenroNo
{
    public class BetAmount : MonoBehaviour
    {
        /// <summary>
        /// Running total staked on this spot, capped at 5000 by the click handler.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public Transform chipsParrent;
        public bool isSpecialBet;
        internal ChipsGrand currentChips;
        private void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        /// <summary>
        /// Checks run in order: coins first, then the 5000 cap, so a click with 4900 already staked
        /// and a 200 bet is refused before any coins are taken. The local betAmount shadows the
        /// field; this.betAmount is the spot's total.
        /// </summary>
        private void OnBetButtonClicked()
        {
            UIManager.Instance.winAnimation.ClearAllData();
            float playerCoins = PlayerData.Instance.GetTotalCoins();
            float betAmount = BetManager.Instance.currentBetAmount;

            if (playerCoins < betAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            if (this.betAmount + betAmount > 5000)
            {
                Debug.Log("Bet exceeds 5000 limit!");
                return;
            }

            SoundManager.Instance.PlayButtonClickSound();

            if (betAmount > 0)
            {
                BetManager.Instance.AddBets(this, betAmount);
                PlayerData.Instance.SubtractCoins(betAmount);
                this.betAmount += betAmount;
                SetCurrentBetAmountOnChips();
            }
        }


        /// <summary>
        /// Creates the chip on demand, then destroys it again if the total is zero or below, or
        /// else writes the total onto it; the table total is refreshed either way.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }

            if (this.betAmount <= 0)
            {
                Destroy(currentChips.gameObject);
                currentChips = null;
            }
            if (this.betAmount > 0)
            {
                currentChips.chipsValueText.text = this.betAmount.ToString();
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Subtracts an amount from this spot and refunds it when addCoins is true, then destroys
        /// the chip at exactly zero or relabels it otherwise.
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
