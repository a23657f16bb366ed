/*
 * Holds the running bet on one board position and the chip that displays it. A click checks the
 * player's coins and the 5000 per-position cap, registers the chip with BetManager, takes the
 * coins, and refreshes the chip label and the total. BackBetAmount reduces a bet, or grows it when
 * given a negative amount.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace PingPong1
{
    //Using this class we will store bet of player on particular number
    public class BetAmount : MonoBehaviour
    {
        public float betAmount = 0;
        public Button BetButton;
        public Transform chipsParrent;
        public bool isSpecialBet = false;
        internal ChipsGrand currentChips;
        void Start()
        {
            //Every betAmount have there own method to invoke 
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        void OnBetButtonClicked()
        {

            float currentCoins = PlayerData.Instance.GetTotalCoins();
            float chipsClicked = BetManager.Instance.currentBetAmount;
            
            if(currentCoins < chipsClicked)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return; 
            }

            // Check if the bet exceeds the maximum allowed for this position
            float MaximumBet = 5000f;

            // The cap applies to the position's total: 4980 + 20 = 5000 is allowed, while 4990 +
            // 20 = 5010 is refused.
            if (betAmount + chipsClicked > MaximumBet)
            {
                Debug.Log("Bet exceeds 5000 limit!");
                return;
            }

            SoundManager.Instance.PlayButtonClickSound();

            if (chipsClicked > 0)
            {
                BetManager.Instance.AddBets(this, chipsClicked);

                PlayerData.Instance.SubtractCoins(chipsClicked);
                betAmount += chipsClicked;
                SetCurrentBetAmountOnChips();
            }
        }

        /// <summary>
        /// A missing chip is created first, so when betAmount is zero or below, a chip is created
        /// and removed in the same call.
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
        /// The refund uses the parameter, not the field of the same name. A negative value adds to
        /// the bet, which DoubleBet relies on. At exactly zero the chip is destroyed and the total
        /// is not refreshed here.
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
                Destroy(this.currentChips.gameObject);
                return;
            }
            SetCurrentBetAmountOnChips();
        }
    }
}
