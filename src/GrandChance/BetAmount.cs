using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GrandChance
{

    /// <summary>
    /// One bettable digit button; it stacks chips for repeated stakes on that digit.
    /// </summary>
    public class BetAmount : MonoBehaviour, IPointerClickHandler
    {
        public float betAmount;
        public Button BetButton;
        public Transform chipsParrent;
        internal ChipsGrand currentChips;

        private void Start()
        {
            // Add listener to handle button click events
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        // Handle right-click
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right && BetButton.interactable)
            {
                OnRightClickClearBet();
            }
        }

        private void OnRightClickClearBet()
        {
            if (betAmount > 0)
            {
                SoundManager.Instance.PlayButtonClickSound();

                PlayerData.Instance.AddCoins(betAmount);

                BetData matchedBet = BetManager.Instance.playerBets.Find(b => b.bet == this);

                if (matchedBet != null)
                {
                    BetManager.Instance.playerBets.Remove(matchedBet);
                }

                betAmount = 0;
                // With betAmount at zero this destroys the chip and refreshes the total.
                SetCurrentBetAmountOnChips();
                Debug.Log("Bet cleared via right-click");
            }
        }

        private void OnBetButtonClicked()
        {
            // Get the player's total coins and the current bet amount
            float playerCoins = PlayerData.Instance.GetTotalCoins();
            // Chip value currently selected in BetManager; it is added on each click.
            float currentBetAmount = BetManager.Instance.currentBetAmount;

            // Check if the player has enough coins to place the bet
            if (playerCoins < currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();  // Show a fly-away message if not enough coins
                return;
            }


            // Limits the total stake on one digit to 10,000; a click that would go over is dropped
            // without a message.
            if (betAmount + currentBetAmount > 10000)
            {
                Debug.Log("Bet exceeds 10,000 limit!");
                return;
            }

            SoundManager.Instance.PlayButtonClickSound(); //play sound

            // Proceed if the player has enough coins
            if (currentBetAmount > 0)
            {
                // Add the streamed bet to the manager instead of individual instances
                BetManager.Instance.AddBets(this, currentBetAmount);

                // Deduct the cost from player's coins
                PlayerData.Instance.SubtractCoins(currentBetAmount);

                // Add to the stacked total
                betAmount += currentBetAmount;

                // Update displayed chips
                SetCurrentBetAmountOnChips();
            }
        }

        public void SetCurrentBetAmountOnChips()
        {

            // A chip is created even when betAmount is zero and is then destroyed straight after;
            // the method is also used to remove chips.
            if (currentChips == null)
            {
                // Create chips if they don't exist
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);

            }

            if (betAmount <= 0)
            {
                // If bet amount is 0, destroy the chip and reset the reference
                Destroy(currentChips.gameObject);
                currentChips = null;
            }


            if (betAmount > 0)
            {
                // Update the text with the new bet amount
                currentChips.chipsValueText.text = betAmount.ToString();
            }

            //update the total bet
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// A negative amount raises the stake instead, and with addCoins set it takes coins from
        /// the player; DoubleBet relies on this.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins = true)
        {
            this.betAmount -= betAmount;  // Decrease the bet amount

            if (addCoins)
                PlayerData.Instance.AddCoins(betAmount); // Add coins back to the player

            // If the bet amount reaches 0, remove the chips
            if (this.betAmount == 0)
            {
                // Remove the chip from the UI by destroying it
                Destroy(currentChips.gameObject);
            }
            else
            {
                // Update the bet amount on chips
                SetCurrentBetAmountOnChips();
            }
        }

    }
}
