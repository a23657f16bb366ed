using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace DusKaDum
{
    /// <summary>
    /// One numbered box on the board. It holds this box's stake, adds a chip on left click and
    /// refunds the whole box on right click.
    /// </summary>
    public class BetAmount : MonoBehaviour, IPointerClickHandler
    {
        public float betAmount;
        public Button BetButton;
        public TextMeshProUGUI totalBetPlaced;
        private bool isHolding = false;
        private Coroutine holdCoroutine;

        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            // Only respond to right-click
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnRightClickClearBet();
            }
        }
        // Handle right-click to clear this bet
        private void OnRightClickClearBet()
        {
            if (betAmount > 0)
            {
                SoundManager.Instance.PlayButtonClickSound();

                // Calculate refund: AdvanceDrawTotal from API response * BetAmount
                int advanceDrawMultiplier = Mathf.Max(1, UIManager.Instance.advanceDrawTotal);
                // Refund is the box stake times the advance draw count, at least 1. For example, a
                // 50 stake over 3 advance draws gives back 150 coins.
                float refundAmount = betAmount * advanceDrawMultiplier;

                // Refund coins
                PlayerData.Instance.AddCoins(refundAmount);

                // Remove from BetManager
                BetData existingBet = BetManager.Instance.playerBets.Find(b => b.bet == this);
                // The right-click path removes this box's entries from BetManager itself. ClearThisBet does
                // not, so its caller has to keep playerBets in step.
                if (existingBet != null)
                {
                    BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);
                }

                // Reset bet amount
                betAmount = 0;
                SetCurrentBetAmountOnChips();


                Debug.Log($"Bet cleared via right-click");
            }
        }
        private void OnBetButtonClicked()
        {
            // A new bet resets the last win display, both the main label and the popup.
            if (UIManager.Instance.m_TotalWinAmount.text != "0")
            {
                UIManager.Instance.m_TotalWinAmount.text = "0";
                UIManager.Instance.m_TotalWinAmount_Popup.text = "0";
            }
            AddBet();

        }

        void AddBet()
        {
            var playerCoins = PlayerData.Instance.GetTotalCoins();
            var currentBetChipValue = BetManager.Instance.currentBetAmount;
            // Coins are checked against the chip value, once for each advance draw, before the box
            // limit. A player with too few coins sees the warning even when the limit would also
            // have refused the bet.
            if (playerCoins < currentBetChipValue * Mathf.Max(1, UIManager.Instance.advanceDrawTotal))
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // The cap of 10000 is per box and counts the chip about to be added. For example, 9990
            // plus a 10 chip is allowed, but plus a 50 chip it is refused with no notice to the
            // player.
            if (betAmount + currentBetChipValue <= 10000)  // Max bet allowed
            {
                // A zero chip adds nothing, so no empty BetData entry is created.
                if (currentBetChipValue > 0)
                {
                    // Order matters here: the manager entry, the coin debit and the box total must
                    // all move by the same amount.
                    BetManager.Instance.AddBets(this, currentBetChipValue);
                    PlayerData.Instance.SubtractCoins(currentBetChipValue);
                    betAmount += currentBetChipValue;
                    SetCurrentBetAmountOnChips();
                    SoundManager.Instance.PlayButtonClickSound();
                }
            }
            else
            {
                Debug.Log("Bet exceeds 10,000 limit per box!");
            }
        }
        public void SetCurrentBetAmountOnChips()
        {
            // A zero stake shows a blank label instead of "0".
            if (betAmount == 0)
            {
                totalBetPlaced.text = "";
            }
            else
            {
                totalBetPlaced.text = betAmount.ToString();
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        // UNDO BET
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            // Only the box total changes here; the BetManager list is left alone. A negative
            // amount raises the stake, and with addCoins it also takes coins away, which is how
            // DoubleBet uses it.
            this.betAmount -= betAmount;
            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }
            SetCurrentBetAmountOnChips();
        }
        public void ClearThisBet()
        {
            if (betAmount > 0)
            {
                PlayerData.Instance.AddCoins(betAmount);
                betAmount = 0;
                SetCurrentBetAmountOnChips();
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }
    }
}
