/*
 * Turns pointer input on one betting spot into bets recorded with BetManager and shown as a chip.
 * A click adds the manager's current chip value once, and a press held past 0.25 seconds keeps
 * adding it every 0.15 seconds while the button stays interactable. Each add checks the player's
 * coins and a 5000 cap for this spot, subtracts the coins, updates the chip and marks this spot as
 * last selected. A right click refunds the whole amount and removes this spot's entries from
 * BetManager.playerBets, while BackBetAmount lets other code take back part of it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FunRoulette
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public List<Image> BetHighligts = new List<Image>();
        /// <summary>
        /// Total staked on this spot; each add subtracts the same amount from PlayerData, and each
        /// clear or take-back with addCoins returns it.
        /// </summary>
        public float betAmount;
        /// <summary>
        /// AddBet forwards each add to BetManager.UpdateBetAmount only while this list has entries;
        /// nothing in this class fills it.
        /// </summary>
        public List<float> BetValues = new List<float>();

        public Button BetButton;
        public Transform chipsParrent;
        /// <summary>
        /// Created on the first add and destroyed when the spot's amount drops to zero.
        /// </summary>
        internal ChipsGrand currentChips;

        /// <summary>
        /// Set on press and cleared on release; the hold coroutine checks it before each repeated
        /// bet.
        /// </summary>
        private bool isHolding = false;
        private Coroutine holdCoroutine;

        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        private void OnBetButtonClicked()
        {
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                UIManager.Instance.m_DemoGameMessage.text = "";
            }

            UIManager.Instance.ResetAllWinGlows();


            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }

            if (BetManager.Instance.currentBetAmount > 0)
            {
                StartCoroutine(TemporaryHighlight());
            }

            UIManager.Instance.DeActiveReBet();
            // The button's own click path; after a long press, the held-bet repeats have already
            // run and this adds one more bet on release.
            AddBet();
        }

        IEnumerator TemporaryHighlight()
        {
            SetHighlightsAlpha(1);
            yield return new WaitForSeconds(0.2f);
            SetHighlightsAlpha(0);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                isHolding = true;
                SetHighlightsAlpha(1);
                // Starts repeated betting alongside the normal click, so a press shorter than 0.25
                // seconds adds exactly one bet through onClick.
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            SetHighlightsAlpha(0);
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }
        }

        private IEnumerator HoldBetCoroutine()
        {
            yield return new WaitForSeconds(0.25f); // wait before adding fast bets

            while (isHolding)
            {
                // Ends the repeats as soon as betting is disabled, even while the pointer is still
                // held down.
                if (!BetButton.interactable)
                {
                    yield break;
                }

                AddBet();
                yield return new WaitForSeconds(0.15f);
            }
        }

        void SetHighlightsAlpha(float alpha)
        {
            // With no chip value selected, highlights are left as they are, so hovering or
            // pressing shows nothing.
            if (BetManager.Instance.currentBetAmount > 0)
            {
                foreach (Image img in BetHighligts)
                {
                    Color color = img.color;
                    color.a = alpha;
                    img.color = color;
                }
            }
        }

        internal void AddBet()
        {
            // The check uses the chip value, not this spot's total; with 40 coins and a chip of
            // 50, the bet is refused.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // The cap applies per spot: 4950 plus a chip of 100 gives 5050 and is refused, while
            // 4950 plus 50 reaches exactly 5000 and is accepted.
            if (betAmount + BetManager.Instance.currentBetAmount > 5000)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            // A chip value of zero passes both checks but changes nothing.
            if (BetManager.Instance.currentBetAmount > 0)
            {
                SoundManager.Instance.PlayBetSound();
                GetBetValue();
                if (BetValues.Count > 0)
                {
                    BetManager.Instance.UpdateBetAmount(this, BetManager.Instance.currentBetAmount);
                }
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount += BetManager.Instance.currentBetAmount;
                SetCurrentBetAmountOnChips();
                BetManager.Instance.SetLastSelectedBet(this);
            }
        }

        float GetBetValue()
        {
            if (betAmount > 0)
            {
                return betAmount;
            }
            return 0;
        }

        public void SetCurrentBetAmountOnChips()
        {
            if (currentChips == null)
            {
                // The chip is spawned from UIManager's prefab under chipsParrent and reused for
                // later adds.
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }
            currentChips.chipsValueText.text = betAmount.ToString();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// The parameter shadows the field: with 100 staked, BackBetAmount(30, true) leaves 70 on
        /// the spot and returns 30 coins. Only an exact zero removes the chip.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;
            if (addCoins) PlayerData.Instance.AddCoins(betAmount);
            if (this.betAmount == 0)
            {
                Destroy(currentChips.gameObject);
            }
            else
            {
                SetCurrentBetAmountOnChips();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                SetHighlightsAlpha(1);
                if (ApiHandler.Instance.isPrinterEnabled)
                {
                    BetManager.Instance.HoverMessageBox(this.gameObject);
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isHolding)
            {
                SetHighlightsAlpha(0);
            }

            if (ApiHandler.Instance.isPrinterEnabled)
            {
                UIManager.Instance.m_BottomMessageBox.text = "";
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                // Right click → remove this specific bet
                ClearBetAmount();
            }
            else if (eventData.button == PointerEventData.InputButton.Left)
            {
                // Left click → no action here
            }
        }

        private void ClearBetAmount()
        {
            // Refunds happen only while betting is enabled, so a placed bet cannot be taken back
            // once the button is locked.
            if (betAmount > 0 && BetButton.interactable)
            {
                PlayerData.Instance.AddCoins(betAmount);

                // Removes every entry in BetManager.playerBets that points at this spot, not just
                // the latest one.
                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);

                betAmount = 0;

                if (currentChips != null)
                {
                    Destroy(currentChips.gameObject);
                    currentChips = null;
                }

                UIManager.Instance.SetTotalBetPlacedValue();
                SoundManager.Instance.PlayButtonClickSound();

                if (BetManager.Instance.GetTotalBetAmount() <= 0)
                {
                    UIManager.Instance.GlowBetOk(false);
                }

                Debug.Log($"Cleared bet for {gameObject.name}. Total remaining bets: {BetManager.Instance.GetTotalBetAmount()}");
            }
        }
    }
}
