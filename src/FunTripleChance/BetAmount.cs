/*
 * Acts as one bet cell on the board. A click, or a press held down, stakes BetManager's current
 * chip value here: it takes coins through PlayerData, registers the bet with BetManager, and adds
 * to this cell's running total. While the total is nonzero, a highlight shows and the number label
 * is raised by a short tween. Hovering previews the total after one more chip, and leaving
 * restores the real state. A right-click refunds this cell's whole stake and removes its entries
 * from BetManager.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FunTripleChance
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        /// <summary>
        /// The total staked on this cell. AddBet refuses any chip that would take it past 5000.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public TextMeshProUGUI totalBetPlaced;

        private bool isHolding = false;
        private Coroutine holdCoroutine;

        public GameObject BetHighLight;
        public RectTransform BetNumber;
        float moveDistance = 10f;
        float moveDuration = 0.1f;
        private Vector2 originalAnchoredPos;
        private Tween currentTween;


        /// <summary>
        /// The number's resting position is stored before any tween moves it. Raise and reset are
        /// both computed from it, so they cannot drift.
        /// </summary>
        private void Awake()
        {
            BetHighLight.SetActive(false);
            BetButton.onClick.AddListener(() => OnBetButtonClicked());

            originalAnchoredPos = BetNumber.anchoredPosition;

        }

        /// <summary>
        /// Sets only the highlight from betAmount. The label text and the number's position are
        /// left as they were.
        /// </summary>
        private void OnEnable()
        {
            BetHighLight.SetActive(false);
            if (betAmount > 0)
            {
                BetHighLight.SetActive(true);
                return;
            }
            BetHighLight.SetActive(false);
        }

        /// <summary>
        /// Clears the previous round's UI state before staking. isAll only turns off the bet sound.
        /// </summary>
        public void OnBetButtonClicked(bool isAll = false)
        {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            UIManager.Instance.spineTripleFunController.DisableCenterAnim();
            UIManager.Instance.ClearRoulleteValue();
            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet(isAll);
        }

        /// <summary>
        /// The hold coroutine runs alongside the button's own onClick. That click still fires on
        /// release if the pointer is over the button, so a long hold stakes its repeats plus one
        /// more chip.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                isHolding = true;
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }

        /// <summary>
        /// Only pointer-up stops the repeats. Moving the pointer off the cell while holding does
        /// not.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }
        }

        /// <summary>
        /// The first repeat comes after 0.15 s and the rest every 0.2 s, so a 1 s hold stakes at
        /// 0.15, 0.35, 0.55, 0.75 and 0.95, five chips. Repeats call AddBet directly and skip the
        /// UI resets in OnBetButtonClicked. They stop as soon as the button is disabled.
        /// </summary>
        private System.Collections.IEnumerator HoldBetCoroutine()
        {
            yield return new WaitForSeconds(0.15f);

            while (isHolding)
            {
                if (!BetButton.interactable)
                {
                    yield break;
                }

                AddBet();

                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// The coin check comes first, then the per-cell cap. The cap check uses strictly-greater,
        /// so at betAmount 4900 a chip of 100 reaches 5000 and is accepted, while a chip of 200
        /// would make 5100 and is rejected. A chip value of 0 passes both checks but stakes
        /// nothing.
        /// </summary>
        private void AddBet(bool isAll = false)
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            if (this.betAmount + BetManager.Instance.currentBetAmount > 5000f)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            if (BetManager.Instance.currentBetAmount > 0)
            {
                if (!isAll)
                {
                    SoundManager.Instance.PlayBetSound();
                }


                // The bet is registered, then the coins are taken, then the local total grows, all
                // by the same chip value, so BetManager, PlayerData and this cell stay in step.
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount += BetManager.Instance.currentBetAmount;

                SetCurrentBetAmountOnChips();
                BetManager.Instance.SetLastSelectedBet(this);
            }
        }
        public void SetCurrentBetAmountOnChips()
        {
            RefreshVisualState();
            UIManager.Instance.SetTotalBetPlacedValue();

        }

        /// <summary>
        /// An empty label at zero means cells with no stake show no number.
        /// </summary>
        public void RefreshVisualState()
        {
            if (betAmount == 0)
            {
                totalBetPlaced.text = "";
                BetHighLight.SetActive(false);
                ResetBetNumberPosition();
            }
            else
            {
                totalBetPlaced.text = betAmount.ToString();
                BetHighLight.SetActive(true);
                MoveBetNumber();
            }

        }

        /// <summary>
        /// The parameter shadows the field, so this.betAmount is the cell's total. There is no
        /// floor at zero, and addCoins false removes the stake without a refund.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;
            if (addCoins)
                PlayerData.Instance.AddCoins(betAmount);

            SetCurrentBetAmountOnChips();
        }

        /// <summary>
        /// Any running tween is killed first so a raise and a reset never fight. The target is
        /// absolute, so repeated calls do not stack the offset.
        /// </summary>
        public void MoveBetNumber()
        {
            if (currentTween != null && currentTween.IsActive())
                currentTween.Kill();

            Vector2 targetPos = originalAnchoredPos + new Vector2(0f, moveDistance);
            currentTween = BetNumber.DOAnchorPos(targetPos, moveDuration).SetEase(Ease.OutQuad);
        }
        public void ResetBetNumberPosition()
        {
            if (currentTween != null && currentTween.IsActive())
                currentTween.Kill();

            currentTween = BetNumber.DOAnchorPos(originalAnchoredPos, moveDuration).SetEase(Ease.InOutQuad);
        }

        /// <summary>
        /// Indexes 0–99 become two digits, and 100 and above drop 100 and become three digits: 7
        /// gives "07", and 105 gives "005". The GameObject is renamed to match.
        /// </summary>
        public void SetSerialNumber(int index)
        {
            TextMeshProUGUI numberText = BetNumber.GetComponent<TextMeshProUGUI>();

            string formattedIndex;
            if (index <= 99)
            {
                formattedIndex = index.ToString("D2");
            }
            else
            {
                formattedIndex = (index - 100).ToString("D3");
            }

            if (numberText != null)
            {
                numberText.text = formattedIndex;
            }

            gameObject.name = "Bet_" + formattedIndex;
        }

        /// <summary>
        /// Shows the total after one more chip, for example 40 + 10 shows "50", but it does not
        /// apply the 5000 cap. Nothing is previewed when coins are short.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins22");
                return;
            }

            if (BetButton.interactable)
            {

                // Preview what would happen if clicked
                float pendingBet = BetManager.Instance.currentBetAmount;
                if (pendingBet > 0)
                {
                    float potentialTotal = betAmount + pendingBet;
                    totalBetPlaced.text = potentialTotal.ToString();
                }
                else
                {
                    totalBetPlaced.text = betAmount.ToString();
                }
                BetHighLight.SetActive(true);
                MoveBetNumber();
            }
        }

        /// <summary>
        /// Skipped while holding so the hold's displayed total is not reset mid-press.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            // Reset to actual bet amount when not hovering
            if (!isHolding)
            {
                RefreshVisualState();
            }

        }


        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                ClearBetAmount();
            }
        }
        /// <summary>
        /// Refunds the full stake and removes every BetManager entry for this cell, not just the
        /// last chip. The bet-OK glow goes off once the remaining total is 1 or less.
        /// </summary>
        private void ClearBetAmount()
        {
            if (betAmount > 0 && BetButton.interactable)
            {
                PlayerData.Instance.AddCoins(betAmount);
                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);
                betAmount = 0;
                SetCurrentBetAmountOnChips();
                ArrowBets.RefreshAllHighlights();

                if (BetManager.Instance.GetTotalBetAmount() <= 1)
                {
                    UIManager.Instance.GlowBetOk(false);
                }
                SoundManager.Instance.PlayButtonClickSound();


                Debug.Log($"Cleared bet for {gameObject.name}. Total remaining bets: {BetManager.Instance.GetTotalBetAmount()}");
            }


        }

    }

}
