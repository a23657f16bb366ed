/*
 * A clickable betting spot. A left click takes BetManager.currentBetAmount and checks it against
 * the player's coins and a 10000 cap per spot. A regular spot then records the bet with
 * BetManager, deducts the coins and grows its chips. A special spot instead hands off to one of
 * BetManager's All...ButtonsClicked methods, chosen by its flags. A right click on an interactable
 * spot removes its ledger entry, refunds regular spots and zeroes betAmount. betAmount drives a
 * chip instance under chipsParrent that is created on demand and destroyed at zero.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LuckyCards12
{
    public class BetAmount : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Running total staked on this spot; kept in step with its entry in BetManager.playerBets
        /// and shown on currentChips.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public Transform chipsParrent;
        /// <summary>
        /// Chip instance that displays betAmount; null while nothing is staked.
        /// </summary>
        internal ChipsGrand currentChips;
        public bool isSpecialBet;
        public bool isAllHearts;
        public bool isAllClubs;
        public bool isAllDiamonds;
        public bool isAllSpades;
        public bool isAllAce;
        public bool isAllJacks;
        public bool isAllQueens;
        public bool isAllKings;


        private void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            // Only right clicks act here, since left clicks arrive through BetButton.onClick; a
            // non-interactable button also blocks clearing.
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

                // Special spots never take coins themselves, so nothing is refunded for them.
                if (!isSpecialBet)
                    PlayerData.Instance.AddCoins(betAmount);
                var betData = BetManager.Instance.playerBets.Find(b => b.bet == this);
                if (betData != null)
                {
                    BetManager.Instance.playerBets.Remove(betData);
                }
                betAmount = 0;
                SetCurrentBetAmountOnChips();

                UIManager.Instance.SetTotalBetPlacedValue();
                Debug.Log("Bet cleared via right-click");
            }
        }
        private void OnBetButtonClicked()
        {
            var playerCoins = PlayerData.Instance.GetTotalCoins();
            var betToBeAdd = BetManager.Instance.currentBetAmount;

            if (playerCoins < betToBeAdd)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // The cap is per spot: with 9995 already staked, a 10-coin chip gives 10005 and is
            // refused without a sound.
            if (betAmount + betToBeAdd > 10000)
            {
                Debug.Log("Bet exceeds 10,000 limit!");
                return;
            }
            if (isSpecialBet)
            {
                if (betToBeAdd > 0)
                {
                    // Only the first true flag in this order is used; a special spot with no flag
                    // set logs an error and does nothing.
                    if (isAllHearts)
                        BetManager.Instance.AllHeartButtonsClicked();
                    else if (isAllClubs)
                        BetManager.Instance.AllClubsButtonsClicked();
                    else if (isAllDiamonds)
                        BetManager.Instance.AllDiamondsButtonsClicked();
                    else if (isAllSpades)
                        BetManager.Instance.AllSpadesButtonsClicked();
                    else if (isAllJacks)
                        BetManager.Instance.AllJacksButtonsClicked();
                    else if (isAllQueens)
                        BetManager.Instance.AllQueensButtonsClicked();
                    else if (isAllKings)
                        BetManager.Instance.AllKingsButtonsClicked();
                    else if (isAllAce)
                        BetManager.Instance.AllAcesButtonsClicked();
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

                // A chip value of 0 still plays the click sound but changes nothing.
                if (betToBeAdd > 0)
                {
                    // The ledger entry is updated before coins are taken and the chip display
                    // refreshed, so the total-bet value shown afterwards includes this stake.
                    BetManager.Instance.AddBets(this, betToBeAdd);
                    PlayerData.Instance.SubtractCoins(betToBeAdd);
                    betAmount += betToBeAdd;
                    SetCurrentBetAmountOnChips();
                }
            }
        }

        public void SetCurrentBetAmountOnChips()
        {
            // The chip is created lazily; if the total is zero or less it is removed again
            // straight away and currentChips goes back to null.
            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }
            if (betAmount <= 0)
            {
                // If betAmount is zero, destroy the chips and set to null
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
        /// Subtracts the given amount from this spot's total and refunds it when addCoins is set. A
        /// negative amount raises the total instead: 20 minus -20 gives 40, which DoubleBet relies
        /// on. At exactly zero the chip is removed directly; otherwise the display is refreshed.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;

            if (addCoins)
                PlayerData.Instance.AddCoins(betAmount);

            if (this.betAmount == 0)
            {
                Destroy(currentChips.gameObject);
                currentChips = null;
                return;
            }
            SetCurrentBetAmountOnChips();
        }
    }
}
