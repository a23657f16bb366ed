using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace FunTarget
{
    /// <summary>
    /// One numbered betting slot: adds the selected chip value to its stake, shows a chip stack
    /// with the total, and switches its button sprite between red (no bet) and green (has a bet).
    /// </summary>
    public class BetAmount : MonoBehaviour, IPointerClickHandler
    {
        public float betAmount = 0;
        public Button BetButton;

        public Transform chipsParrent;
        internal ChipsGrand currentChips;

        private Image buttonImage;

        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
            buttonImage = BetButton.GetComponent<Image>();
            
            // Set initial sprite to red if m_RedSprite is assigned
            if (BetManager.Instance.m_RedSprite != null)
            {
                buttonImage.sprite = BetManager.Instance.m_RedSprite;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Drops the whole stake and removes this slot's entry from BetManager without giving the
        /// coins back.
        /// </summary>
        void OnRightClickClearBet()
        {
            if (betAmount > 0)
            {
                SoundManager.Instance.PlayButtonClickSound();
                
                // Remove bet from BetManager if it was placed there
                var betData = BetManager.Instance.playerBets.Find(b => b.bet == this);
                if (betData != null)
                {
                    BetManager.Instance.playerBets.Remove(betData);
                }
                
                // Do NOT return coins - just clear the bet amount
                betAmount = 0;
                SetCurrentBetAmountOnChips();
                UIManager.Instance.SetTotalBetPlacedValue();
                UpdateButtonSprite();
                
                Debug.Log("Bet cleared via right-click");
            }
        }

        void OnBetButtonClicked()
        {
            UIManager.Instance.StopBetWinGlow();
            float playerCoins = PlayerData.Instance.GetTotalCoins();
            float currentBetAmount = BetManager.Instance.currentBetAmount;



            // Checks coins against the chip value alone, not against the slot's running stake.
            if (playerCoins < currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Check if bet exceeds 10,000 limit
            if (betAmount + currentBetAmount > 10000)
            {
                Debug.Log("Bet exceeds 10,000 limit!");
                return;
            }

            SoundManager.Instance.PlayButtonClickSound();
            // A zero chip value passes the checks but changes nothing beyond the click sound.
            if (currentBetAmount > 0)
            {
                BetManager.Instance.AddBets(this, currentBetAmount);

                PlayerData.Instance.SubtractCoins(currentBetAmount);

                // BetManager is told first, then coins are taken, then the local stake grows; each
                // step runs once per accepted click.
                this.betAmount += currentBetAmount;

                SetCurrentBetAmountOnChips();
                UIManager.Instance.StartBetGlow(0.2f);
                
                // Update button sprite to green after successful bet
                UpdateButtonSprite();
            }
        }

        /// <summary>
        /// Creates the chip stack if none exists, then destroys it again when the stake is zero, so
        /// the display always follows betAmount.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            // Always update UI to reflect current bet amounts
            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }

            // If bet amount is 0, destroy the chips prefab
            if (betAmount <= 0 && currentChips != null)
            {
                Destroy(currentChips.gameObject);
                currentChips = null;
            }

            // Update chips value only if chips exist
            if (betAmount > 0 && currentChips != null)
            {
                currentChips.chipsValueText.text = betAmount.ToString();
            }

            // Update the total bet display to reflect the sum of all bets
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Lowers the stake by the given amount and refunds it unless addCoins is false; at zero or
        /// below the chip stack is removed instead of updated.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins = true)
        {
            this.betAmount -= betAmount;
            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            if (this.betAmount <= 0)
            {
                // If bet amount is 0, destroy chips
                if (currentChips != null)
                {
                    Destroy(currentChips.gameObject);
                    currentChips = null;
                }
            }
            else
            {
                // Update chips display if there's still a bet
                SetCurrentBetAmountOnChips();
            }

            // Update button sprite based on new bet amount
            UpdateButtonSprite();
        }

        public void UpdateButtonSprite()
        {
            // Returns quietly if called before Start has cached the button image or while no
            // BetManager exists.
            if (buttonImage == null || BetManager.Instance == null) return;

            if (betAmount > 0)
            {
                // Has bet - show green sprite
                if (BetManager.Instance.m_GreenSprite != null)
                {
                    buttonImage.sprite = BetManager.Instance.m_GreenSprite;
                }
            }
            else
            {
                // No bet - show red sprite
                if (BetManager.Instance.m_RedSprite != null)
                {
                    buttonImage.sprite = BetManager.Instance.m_RedSprite;
                }
            }
        }

        // Public method to allow programmatic bet placement (for testing or UI buttons)
        public void PlaceBetProgrammatically()
        {
            // Follows the same rules as a real click but refuses while the button is disabled or
            // inactive in the hierarchy.
            if (!BetButton.interactable)
            {
                Debug.Log($"🚫 Button {gameObject.name} is not interactable!");
                return;
            }
            
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log($"🚫 Button {gameObject.name} is not active!");
                return;
            }
            
            // Call the same method as when button is clicked
            OnBetButtonClicked();
        }
    }
}
