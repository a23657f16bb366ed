/*
 * Tracks the stake on one bet button. A click adds BetManager's selected chip value after checking
 * the player's coins and a per-button cap of 5000. The stake is recorded both in the button's own
 * betAmount and in the manager's lists via BetManager.AddBets, and the coins are deducted through
 * PlayerData. A chip instantiated from UIManager's prefab under chipsParrent shows the running
 * total and is destroyed when the total falls to zero.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

namespace PingPong2
{
    public class BetAmount : MonoBehaviour
    {
        /// <summary>
        /// Total staked on this button this round. BetManager also changes it directly during
        /// rebets, doubling, cancelling and clearing.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public Transform chipsParrent;
        /// <summary>
        /// BetManager uses this flag to skip refunds and rebet charges for this button and to leave
        /// it out of GetTotalBetAmount.
        /// </summary>
        public bool isSpecialBet;

        internal ChipsGrand currentChips;



        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        void OnBetButtonClicked()
        {
            float playerCoins = PlayerData.Instance.GetTotalCoins();
            float currentBet = BetManager.Instance.currentBetAmount;

            if (playerCoins < currentBet)
            {
                Debug.Log("Not enough coins!");

                UIManager.Instance.ShowNotEnoughCoins();

                return;
            }

            // Checked only after the coin check. For example, 4990 already staked plus a 20 chip
            // gives 5010, so the click is dropped with only a log message.
            if (betAmount + currentBet > 5000)
            {
                Debug.Log("Bet exceeds 5000 limit!");
                return;
            }

            SoundManager.Instance.PlayButtonClickSound();

            // A chip value of zero passes both checks but places nothing.
            if (currentBet > 0)
            {
                BetManager.Instance.AddBets(this, currentBet);
                PlayerData.Instance.SubtractCoins(currentBet);
                betAmount += currentBet;
                SetCurrentBetAmountOnChips();
            }
        }





        public void SetCurrentBetAmountOnChips()
        {
            // The chip is created first, so a zero total instantiates one only to destroy it just
            // below.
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
        /// Lowers the stake by the given amount and refunds it when addCoins is set; a negative
        /// amount raises the stake instead, which DoubleBet relies on. At exactly zero the chip
        /// object is destroyed. Any other result goes through SetCurrentBetAmountOnChips: for
        /// example, 30 minus 10 relabels the chip to 20.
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
