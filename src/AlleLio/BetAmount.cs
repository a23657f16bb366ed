/*
 * Represents one betting cell on a table: it holds the amount staked on the cell, takes stakes
 * from clicks and from press-and-hold repeats, and shows that amount with a highlight and a raised
 * label. Every stake goes through AddBet. AddBet checks the player's coins and the 5000 per-cell
 * cap, then records the stake in BetManager, takes the coins and raises this cell's own betAmount,
 * so the cell field and BetManager's entries move together. Hovering only previews the next total,
 * and RefreshVisualState restores the real display. The Set*SerialNumber methods label the cell
 * and rename its GameObject to "Bet_" plus the label, and BetManager later cuts that prefix off to
 * get the identifier sent with the bet.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlleLio {
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
        /// <summary>
        /// Total staked on this cell this round. The BetData entries for this cell in
        /// BetManager.playerBets must add up to the same value, because the clearing methods undo
        /// each entry through BackBetAmount.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public TextMeshProUGUI totalBetPlaced;

        /// <summary>
        /// True between pointer down and pointer up. The hold coroutine loops on it, and
        /// OnPointerExit skips its refresh while it is set.
        /// </summary>
        private bool isHolding = false;
        private Coroutine holdCoroutine;
        public GameObject BetHighLight;
        public RectTransform BetNumber;
        /// <summary>
        /// Captured once in Awake. Both tweens move relative to it, so the raise is always a fixed
        /// 8.1 units above the base and never piles up when MoveBetNumber is called repeatedly.
        /// </summary>
        Vector2 originalAnchoredPos;
        private float moveDistance = 8.1f;
        private float moveDuration = 0.1f;
        /// <summary>
        /// Kept so a new move can kill the running tween first. Without that, a raise and a lower
        /// would drive the same label at once.
        /// </summary>
        private Tween currentTween;
        public bool isLeftTable;
        public bool isRightTable;

        /// <summary>
        /// Looked up by cell position in SetSpecialSerialNumberRight. An index at or past its
        /// length leaves the label unchanged.
        /// </summary>
        readonly int[] rightTableNumbers = {
         100,110,166,112,113,114,115,116,117,118,119,200,
229,220,122,277,133,224,144,226,155,228,300,266,177,330,
188,233,199,244,227,255,337,338,339,448,223,288,225,299,
335,336,355,400,366,466,377,440,388,334,344,499,445,446,
447,556,449,477,559,488,399,660,599,455,500,600,557,558,
577,550,588,688,779,699,799,880,566,800,667,668,669,778,
788,770,889,899,700,990,900,677,777,444,111,888,555,222,
999,666,333,0 };

        readonly int[] leftTableNumbers = {
128,129,120,130,140,123,124,125,126,127,137,138,139,149,
159,150,160,134,135,136,146,147,148,158,168,169,179,170,
180,145,236,156,157,167,230,178,250,189,234,190,245,237,
238,239,249,240,269,260,270,235,290,246,247,248,258,259,
278,279,289,280,380,345,256,257,267,268,340,350,360,370,
470,390,346,347,348,349,359,369,379,389,489,480,490,356,
357,358,368,378,450,460,560,570,580,590,456,367,458,459,
469,479,579,589,670,680,690,457,467,468,478,569,678,679,
689,789,780,790,890,567,568,578
    };

        /// <summary>
        /// The button click stakes with isAll false, so the bet sound plays. The base label
        /// position is read here, before any tween can move it.
        /// </summary>
        private void Awake() {
            BetHighLight.SetActive(false);
            BetButton.onClick.AddListener(() => OnBetButtonClicked(false));
            originalAnchoredPos = BetNumber.anchoredPosition;
        }
        /// <summary>
        /// The highlight shows on re-enable only if this cell still holds a stake.
        /// </summary>
        private void OnEnable() {
            BetHighLight.SetActive(false);
            if (betAmount > 0) {
                BetHighLight.SetActive(true);
            }
            else {
                BetHighLight.SetActive(false);
            }
        }
        /// <summary>
        /// Clears the rebet, win glow, center animation and roulette display left from the previous
        /// round before staking. The OK glow is switched on whenever the total is not negative,
        /// even if AddBet then refuses the stake. Passing isAll as true only suppresses the bet
        /// sound.
        /// </summary>
        public void OnBetButtonClicked(bool isAll = false) {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            UIManager.Instance.spineTripleFunController.DisableCenterAnim();
            UIManager.Instance.ClearRoulleteValue();
            if (BetManager.Instance.GetTotalBetAmount() >= 0) {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet(isAll);
        }
        /// <summary>
        /// The coroutine handle is stored so OnPointerUp can stop it. No hold starts on a
        /// non-interactable button.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData) {
            if (BetButton.interactable) {
                isHolding = true;
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }
        public void OnPointerUp(PointerEventData eventData) {
            isHolding = false;
            if (holdCoroutine != null) StopCoroutine(holdCoroutine);
        }
        /// <summary>
        /// Waits 0.15 s, then stakes once every 0.2 s while the pointer is held. A 0.6 s hold
        /// stakes at 0.15, 0.35 and 0.55 s, which gives three stakes, each one checked again by
        /// AddBet.
        /// </summary>
        private System.Collections.IEnumerator HoldBetCoroutine() {
            yield return new WaitForSeconds(0.15f);
            while (isHolding) {
                if (BetButton.interactable == false) {
                    yield break; // Exit coroutine completely
                }
                AddBet(false);
                yield return new WaitForSeconds(0.2f);
            }
        }
        /// <summary>
        /// Checks run in order: coins, then the cap, then a positive chip value. For example, with
        /// 4950 on the cell, a chip of 100 gives 5050 and is refused, while a chip of 50 gives
        /// exactly 5000 and is allowed. A chip of 0 passes both checks but records nothing.
        /// </summary>
        private void AddBet(bool isAll = false) {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount) {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            if ((this.betAmount + BetManager.Instance.currentBetAmount) > 5000) {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            if (BetManager.Instance.currentBetAmount > 0) {
                if (!isAll)
                    SoundManager.Instance.PlayBetSound();
                // Records the stake in BetManager, takes the coins, raises this cell's total,
                // redraws the cell, then marks the cell as the one CancelSpecificBet will undo.
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                this.betAmount += BetManager.Instance.currentBetAmount;
                SetCurrentBetAmountOnChips();
                BetManager.Instance.SetLastSelectedBet(this);
            }
        }
        public void SetCurrentBetAmountOnChips() {
            RefreshVisualState();
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        /// <summary>
        /// A zero amount shows empty text, hides the highlight and lowers the label. Any other
        /// amount shows the value and raises the label.
        /// </summary>
        public void RefreshVisualState() {
            if (betAmount == 0) {
                totalBetPlaced.text = "";
                BetHighLight.SetActive(false);
                ResetBetNumberPosition();
            }
            else {
                totalBetPlaced.text = betAmount.ToString();
                BetHighLight.SetActive(true);
                MoveBetNumber();
            }
        }
        /// <summary>
        /// Changes only this cell's field and, if asked, the coins. Callers must remove or clear
        /// the matching BetManager entries themselves. DoubleBet passes a negative amount to add
        /// stake.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins) {
            this.betAmount -= betAmount;
            if (addCoins) {
                PlayerData.Instance.AddCoins(betAmount);
            }
            SetCurrentBetAmountOnChips();
        }
        public void MoveBetNumber() {
            if (currentTween != null && currentTween.IsActive())
                currentTween.Kill();

            Vector2 targetPos = originalAnchoredPos + new Vector2(0, moveDistance);
            currentTween = BetNumber.DOAnchorPos(targetPos, moveDuration).SetEase(Ease.OutBack);
        }
        public void ResetBetNumberPosition() {
            if (currentTween != null && currentTween.IsActive())
                currentTween.Kill();

            currentTween = BetNumber.DOAnchorPos(originalAnchoredPos, moveDuration).SetEase(Ease.InBack);
        }
        /// <summary>
        /// Example values: 7 gives "07", 99 gives "99", 100 gives "000", and 123 gives "023". The
        /// GameObject is renamed to match, for example "Bet_023".
        /// </summary>
        public void SetSerialNumber(int index) {
            TextMeshProUGUI textComponent = BetNumber.GetComponent<TextMeshProUGUI>();
            string formattedValue = index <= 99
            ? index.ToString("D2")
            : (index - 100).ToString("D3");

            if (textComponent != null) {
                textComponent.text = formattedValue;
            }
            this.name = "Bet_" + formattedValue;
        }
        public void SetSpecialSerialNumberLeft(int index) {
            TextMeshProUGUI textComponent = BetNumber.GetComponent<TextMeshProUGUI>();

            // Off the left table, the raw index is shown as the label instead of a table value.
            if (isLeftTable) {
                if (index < leftTableNumbers.Length) {
                    int number = leftTableNumbers[index];
                    textComponent.text = number.ToString();
                    this.name = $"Bet_{number}";

                    // Positions count in rows of ten, and the row parity flips the column test to
                    // make a checkerboard. For example, index 23 is row 2, column 3: an even row
                    // with an odd column, so the text is black. Index 13 is row 1, column 3, so
                    // the text is white.
                    int row = index / 10;
                    int col = index % 10;

                    bool isEvenCell;
                    if (row % 2 == 0) {
                        isEvenCell = (col % 2 == 0); // Even row: normal even/odd
                    }
                    else {
                        isEvenCell = (col % 2 != 0); // Odd row: inverted even/odd
                    }

                    textComponent.color = isEvenCell ? Color.white : Color.black;
                }
            }
            else {
                textComponent.text = index.ToString();
                this.name = $"Bet_{index}";
            }
        }
        public void SetSpecialSerialNumberRight(int index) {
            TextMeshProUGUI textComponent = BetNumber.GetComponent<TextMeshProUGUI>();


            if (isRightTable) {
                if (index < rightTableNumbers.Length) {
                    int number = rightTableNumbers[index];
                    // Padded to three digits, so a table value of 0 shows and names as "000".
                    textComponent.text = number.ToString("D3");
                    this.name = $"Bet_{number:D3}";

                    int row = index / 10;
                    int col = index % 10;

                    bool isEvenCell;
                    // The parity test is the reverse of the left table's. Index 23 (row 2, column
                    // 3) is white here.
                    if (row % 2 == 0) {
                        isEvenCell = (col % 2 != 0); // Even row: inverted even/odd
                    }
                    else {
                        isEvenCell = (col % 2 == 0); // Odd row: normal even/odd
                    }

                    textComponent.color = isEvenCell ? Color.white : Color.black;
                }
            }
            else {
                textComponent.text = index.ToString();
                this.name = $"Bet_{index}";
            }
        }
        /// <summary>
        /// Preview only: no coins, lists or fields change. For example, with 40 on the cell and a
        /// chip of 10, the cell shows 50. No preview is shown when the coins can't cover the chip.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData) {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount) {
                Debug.Log("Not enough coins22");
                return;
            }
            if (BetButton.interactable) {
                float betableAmount = BetManager.Instance.currentBetAmount;
                if (betableAmount > 0) {
                    float value = this.betAmount + betableAmount;
                    totalBetPlaced.text = value.ToString();
                }
                else {
                    totalBetPlaced.text = this.betAmount.ToString();
                }

                BetHighLight.SetActive(true);
                MoveBetNumber();
            }
        }
        public void OnPointerExit(PointerEventData eventData) {
            // While holding, the preview is left in place so it doesn't flicker between the
            // repeated stakes.
            if (!isHolding) {
                RefreshVisualState();
            }
        }
        /// <summary>
        /// A right click on an interactable cell removes the whole stake on it.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Right && BetButton.interactable) {
                ClearBetAmount();
            }
        }
        /// <summary>
        /// Refunds the cell's full total and removes every entry for it. More than one entry can
        /// exist, because Rebet appends entries without merging. The OK glow goes off once the
        /// remaining total is 1 or less.
        /// </summary>
        private void ClearBetAmount() {
            if (betAmount > 0) {
                PlayerData.Instance.AddCoins(betAmount);
                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);
                betAmount = 0;
                SetCurrentBetAmountOnChips();
                ArrowBets.RefreshAllHighlights();
                if (BetManager.Instance.GetTotalBetAmount() <= 1f) {
                    UIManager.Instance.GlowBetOk(false);
                }
                SoundManager.Instance.PlayButtonClickSound();
                Debug.Log($"Cleared bet for {gameObject.name}. Total remaining bets: {BetManager.Instance.GetTotalBetAmount()}");
            }
        }
    }
}
