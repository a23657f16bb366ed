/*
 * Drives the betting screen's UI. Awake keeps a single static Instance, and Start hides the popups
 * and wires each button to handlers that mostly forward to the BetManager, SoundManager and
 * ApiHandler singletons. It also shows or hides the claim, reprint and take controls depending on
 * whether ApiHandler reports a printer. Win state is shared through isWinValueClaimed and the win
 * amount labels: SetTotalWinAmountValue and CheckPreviousWinnValue read the server win value and,
 * without a printer, hold the win until the take button or a successful all-claim request releases
 * it. WinAnimation spins only through RotateWheel and calls SetTotalWinAmountValue when its round
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZXing;

namespace PingPong1
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Sprite lookups keyed by card name and by card type, read only through GetCardNameSprite
        /// and GetCardTypeSprite.
        /// </summary>
        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();
        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator_PingPong1 barcodeGenerator;
        public ClaimInputManager claimInputManager;

        public TextMeshProUGUI m_TotalBetPlaced;
        [SerializeField]
        private TextMeshProUGUI dateInputField;
        /// <summary>
        /// Last win value read from ApiHandler in SetTotalWinAmountValue; there it is compared with
        /// zero to choose the lost, pending-win or printer path.
        /// </summary>
        private float winAmount;
        public WinAnimation winAnimation;

        public TextMeshProUGUI m_TimerText;
        [SerializeField]
        private Button m_BetButton;
        [SerializeField]
        private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField]
        private Button m_ClearButton;
        [SerializeField]
        private Button m_CloseButton;
        [SerializeField]
        private Button m_CloseButton2;
        [SerializeField]
        private Button m_InfoButton;
        [SerializeField]
        private Button m_InfoCloseButton;
        /// <summary>
        /// Slot buttons. SetButtonInteractable toggles every one of them, and PlaceBetOnButtons
        /// reads a number from each button's name.
        /// </summary>
        public Button[] m_BetableButtons;
        //Line BUtton
        [SerializeField]
        private Button m_UpperLineButton;
        [SerializeField]
        private Button m_LowerLineButton;
        [SerializeField]
        private Button m_OddButton;
        [SerializeField]
        private Button m_EvenButton;
         [SerializeField]
        private Button m_PreviousCancelButton;

        [SerializeField]
        private GameObject m_NotEnoughCoins;
        [SerializeField]
        private GameObject m_InfoPanel;
        public DatePicker[] datePicker;

        [Header("Print Settings")]
        public Button m_PrintButton;
        public TextMeshProUGUI m_PrintButtonText;


        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;
        public TextMeshProUGUI m_TotalWinAmount_Popup;

        /// <summary>
        /// False while a win without a printer waits to be taken, and RotateWheel skips the
        /// animation then. The take button, a successful all-claim and a zero win set it back to
        /// true.
        /// </summary>
        public bool isWinValueClaimed = true;



        /// <summary>
        /// Set by the first UIManager to wake; the other scripts reach this screen through it.
        /// </summary>
        public static UIManager Instance { get; private set; }
        public bool isPrintON = true;
        /// <summary>
        /// Seconds each pass of HomeClaimBlinkCoroutine waits.
        /// </summary>
        private float blinkInterval = 0.3f;
        /// <summary>
        /// Keeps the blink loop running. GlowHomeClaim starts a coroutine only while this is false,
        /// and StopGlowHomeClaim clears it so the loop ends after its current wait.
        /// </summary>
        private bool homeClaimGlowBlink = false;

        private void Awake()
        {
            // A later UIManager destroys its whole GameObject, so Instance keeps pointing at the
            // first one.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void Start()
        {
            Application.targetFrameRate = 60; //set 60 fps

            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }

            // Today's local date, formatted year-month-day, fills the optional date label.
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            if (dateInputField)
            {
                dateInputField.text = today;
            }
            // Unlike m_TakeWinPopUp and dateInputField, these objects and every button wired below
            // are used without null checks, so Start needs all of them assigned.
            m_NotEnoughCoins.SetActive(false);
            m_InfoPanel.SetActive(false);

            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            m_CloseButton2.onClick.AddListener(OnCloseButtonClicked);
            m_InfoButton.onClick.AddListener(InfoButton);
            //Line Button
            m_UpperLineButton.onClick.AddListener(OnUpperLineClicked);
            m_LowerLineButton.onClick.AddListener(OnLowerLineClicked);
            m_OddButton.onClick.AddListener(OnOddClicked);
            m_EvenButton.onClick.AddListener(OnEvenClicked);
            m_PreviousCancelButton.onClick.AddListener(OnPreviousCancelClicked);

            // The label is set before the toggle is hooked so it shows the starting isPrintON
            // state, which is true, so it reads Print ON.
            UpdatePrintButtonUI();
            m_PrintButton.onClick.AddListener(TogglePrintState);

             // Closing the info panel also hides each date picker in the datePicker array.
             m_InfoCloseButton.onClick.AddListener(
                () =>
                {
                    m_InfoPanel.SetActive(false);
                    foreach (DatePicker datePicker in datePicker)
                    {
                        datePicker.Hide();
                    }
                }
            );
              // In printer mode the claim field, the claim button and the ticket claim and reprint
              // buttons are shown, Take is hidden and the bet button is labelled Print. Without a
              // printer this is reversed.
              if(ApiHandler.Instance.isPrinterEnabled)
            {
                claimInputManager.claimButton.gameObject.SetActive(true);
                claimInputManager.claimInputField.gameObject.SetActive(true);
                infoPanel.CalimTicketButton.gameObject.SetActive(true);
                infoPanel.ReprintButton.gameObject.SetActive(true);
                m_TakeButton.gameObject.SetActive(false);
                m_BetButton.GetComponentInChildren<TextMeshProUGUI>().text = "Print";
            }
            else
            {
                m_TakeButton.gameObject.SetActive(true);
                infoPanel.CalimTicketButton.gameObject.SetActive(false);
                infoPanel.ReprintButton.gameObject.SetActive(false);
                m_BetButton.GetComponentInChildren<TextMeshProUGUI>().text = "Bet";
                claimInputManager.claimButton.gameObject.SetActive(false);
                claimInputManager.claimInputField.gameObject.SetActive(false);
            }

            //allclaim
            if(DeviceCheck.Instance.GetIsMobile())
            {
                MobileBuild();
            }
            else
            {
                DesktopBuild();
            }
        }

        public void MobileBuild()
        {
            claimInputManager.claimInputField.interactable = false;
            claimInputManager.claimInputField.gameObject.SetActive(false);
            claimInputManager.claimButton.gameObject.SetActive(false);
        }

        public void DesktopBuild()
        {
            claimInputManager.claimInputField.interactable = true;
            claimInputManager.claimInputField.gameObject.SetActive(true);
            claimInputManager.claimButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// The glow flag is cleared before the all-claim request starts.
        /// </summary>
        public void OnAllClaimHomeButtonClciked()
        {
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }
        /// <summary>
        /// Only the button label reflects the toggled value here.
        /// </summary>
        void TogglePrintState()
        {
            isPrintON = !isPrintON;
            UpdatePrintButtonUI();
        }

        void UpdatePrintButtonUI()
        {
            m_PrintButtonText.text = isPrintON ? "Print ON" : "Print OFF";
        }

        /// <summary>
        /// In printer mode this defers to SetTotalWinAmountValue. Otherwise a positive server win
        /// shows the amount, enables Take, locks betting, marks the win unclaimed, refreshes the
        /// draw balance and opens the take popup. A win of zero or less marks it claimed and hides
        /// the popup.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if(ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
            }
            else
            {
                if (ApiHandler.Instance.GetWinAmountValue() > 0)
                {
                    print("Previous Win Value");
                    m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                    m_TotalWinAmount_Popup.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                    m_TakeButton.interactable = true;
                    SetButtonInteractable(false);
                    isWinValueClaimed = false;
                    ApiHandler.Instance.FetchDrawBalance();
                    m_TakeWinPopUp.SetActive(true);
                }
                else
                {
                    Debug.LogError("No Previous Win Value Claimed");
                    m_TakeButton.interactable = false;
                    isWinValueClaimed = true;
                    m_TakeWinPopUp.SetActive(false);
                }
            }

        }
        void OnPreviousCancelClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CancelLastBet();
        }

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// The spin only starts when no win is waiting to be taken.
        /// </summary>
        public void RotateWheel()
        {
            if (isWinValueClaimed)
            {
                winAnimation.StartScaleAnimation();
            }
            else
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
            }
        }


        public void InfoButton()
        {
            m_InfoPanel.SetActive(true);
        }

        /// <summary>
        /// Each call starts its own two-second coroutine. A second call within two seconds still
        /// gets hidden when the first coroutine's wait ends.
        /// </summary>
        public void ShowNotEnoughCoins()
        {
            StartCoroutine(ShowAndHideNotEnoughCoins());
        }

        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.SetActive(false);
        }
        /// <summary>
        /// In printer mode this only copies the win and play amounts into the labels. Without a
        /// printer, a zero win clears placed bets without refunding them. A positive win starts the
        /// claim glow, enables Take and marks the win unclaimed, leaving betting as it is. A zero
        /// or negative win re-enables betting and disables Take.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalWinAmount_Popup.text = winAmount.ToString();
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
            }
            else
            {
                if (winAmount == 0)
                {
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                }

                if (winAmount > 0)
                {
                    GlowHomeClaim();
                    m_TakeButton.interactable = true;
                    isWinValueClaimed = false;
                }
                else
                {
                    SetButtonInteractable(true);
                    isWinValueClaimed = true;
                    m_TakeButton.interactable = false;
                }

                m_TotalWinAmount_Popup.text = winAmount.ToString();
                m_TotalWinAmount.text = winAmount.ToString();
            }

        }

        /// <summary>
        /// Toggles bet, double, rebet, clear, undo, the line, odd and even buttons and every slot
        /// button together. The take button and the print toggle are left as they are.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            m_PreviousCancelButton.interactable = value;
            m_UpperLineButton.interactable = value;
            m_LowerLineButton.interactable = value;
            m_OddButton.interactable = value;
            m_EvenButton.interactable = value;
            foreach (Button button in m_BetableButtons)
            {
                button.interactable = value;
            }
        }

        /// <summary>
        /// A non-zero shown win is reset to 0 before the bet check, so the labels clear even when
        /// the click is ignored for lack of a bet.
        /// </summary>
        private void OnBetButtonClicked()
        {
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
            }
            // With no bet placed, nothing below runs: no sound, no rebet and no lock.
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
                return;
            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            // BetManager takes over the placed bets from here. Without a printer, betting stays
            // locked until the round ends and WinAnimation or the win handling unlocks it.
            BetManager.Instance.CheckPlayerPlacedBets();
            

            if(!ApiHandler.Instance.isPrinterEnabled)
                SetButtonInteractable(false);

        }

        /// <summary>
        /// Bets are cleared without refund, then the shown win counts down to 0. If the label does
        /// not parse as a number it is set to 0 directly. Only after that is the temporary win
        /// claimed on ApiHandler and betting re-enabled.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            if (float.TryParse(m_TotalWinAmount.text, out float total))
            {
                AnimateWinAmount(total, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }

            ApiHandler.Instance.ClaimTempWinAmount();
            SetButtonInteractable(true);
            m_TakeWinPopUp.SetActive(false);
            m_TakeButton.interactable = false;

            isWinValueClaimed = true;

        }

        private void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            // Both close buttons load the scene named MainMenu.
            SceneManager.LoadScene("MainMenu");

        }

        private void OnDoubleButtonClicked()
        {
            // Doubling needs coins at least equal to the current total bet. For example, 50 coins
            // against an 80 bet shows the not-enough popup and returns before any sound.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.DoubleBet();
        }

        private void OnRebetButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.Rebet();
        }

        private void OnClearButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }


        /// <summary>
        /// Both lookups return null when the key is not in their dictionary.
        /// </summary>
        public Sprite GetCardTypeSprite(string key)
        {
            if (!cardTypeSprites.TryGetValue(key, out Sprite cardSprite))
            {
                return null;
            }
            return cardSprite;
        }

        public Sprite GetCardNameSprite(string key)
        {
            if (!cardNameSprites.TryGetValue(key, out Sprite cardSprite))
            {
                return null;
            }
            return cardSprite;
        }

        // Line Button Functions - 1 to 12

        private void OnUpperLineClicked()
        {
            // Slots 1 to 6; the lower line takes 7 to 12.
            PlaceBetOnButtons(num => num >= 1 && num <= 6);
        }

        private void OnLowerLineClicked()
        {
            PlaceBetOnButtons(num => num >= 7 && num <= 12);
        }

       private void OnOddClicked()
        {
            PlaceBetOnButtons(num => num % 2 == 1);
        }

        private void OnEvenClicked()
        {
            PlaceBetOnButtons(num => num % 2 == 0);
        }

        /// <summary>
        /// Takes the part after the single underscore in each slot button's name, so a name like
        /// Slot_7 gives 7. A name with no underscore or several of them, or a part that is not an
        /// integer, is skipped. Each matching button's GameObject gets an OnBetButtonClicked
        /// message, which behaves as one press, and DontRequireReceiver means no error is raised
        /// when nothing handles it.
        /// </summary>
        private void PlaceBetOnButtons(System.Func<int, bool> filter)
        {
            foreach (Button button in m_BetableButtons)
            {
                if (button == null) continue;

                string[] parts = button.name.Split('_');
                if (parts.Length == 2 && int.TryParse(parts[1], out int number))
                {
                    if (filter(number))
                    {
                        // Get BetAmount component and send it the click
                        BetAmount betAmount = button.GetComponent<BetAmount>();
                        if (betAmount != null)
                        {
                            betAmount.SendMessage("OnBetButtonClicked", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }

        public void GlowHomeClaim()
        {
            if (!homeClaimGlowBlink)
            {
                homeClaimGlowBlink = true;
                StartCoroutine(HomeClaimBlinkCoroutine());
            }
        }

        public void StopGlowHomeClaim()
        {
            homeClaimGlowBlink = false;
        }

        /// <summary>
        /// Each pass only waits blinkInterval; the loop ends on the first check after
        /// homeClaimGlowBlink is cleared.
        /// </summary>
        private IEnumerator HomeClaimBlinkCoroutine()
        {
            while (homeClaimGlowBlink)
            {
                yield return new WaitForSeconds(blinkInterval);
            }
        }


        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        /// <summary>
        /// JsonUtility writes these two public fields as the JSON keys userId and gameId.
        /// </summary>
        [System.Serializable]
        public class AllClaimRequest
        {
            public string userId;
            public string gameId;

            public AllClaimRequest(string userId, string gameId)
            {
                this.userId = userId;
                this.gameId = gameId;
            }
        }

        /// <summary>
        /// Field names must match the response's JSON keys. Keys that are missing leave defaults:
        /// false, null or 0.
        /// </summary>
        [System.Serializable]
        public class AllClaimResponse
        {
            public bool success;
            public string message;
            public int totalWinAmount;
            public ClaimDetail[] claimDetails;
        }

        [System.Serializable]
        public class ClaimDetail
        {
            public string ticketid;
            public string luckynumber;
            public int wonpoints;
            public string drawtime;
        }

        /// <summary>
        /// Posts the user_id saved in PlayerPrefs and infoPanel.gameId as a JSON body to the
        /// allclaimbet route under the ApiHandler base URL.
        /// </summary>
        private IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";

            string json = JsonUtility.ToJson(new AllClaimRequest(userId, infoPanel.gameId));
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] postData = System.Text.Encoding.UTF8.GetBytes(json);
                www.uploadHandler = new UploadHandlerRaw(postData);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                // The coroutine resumes when the request finishes; the using block disposes the
                // request afterward.
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);
                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);
                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");
                        // Without a printer, a pending win claimed here is released as the take
                        // button does.
                        if (!ApiHandler.Instance.isPrinterEnabled && !isWinValueClaimed)
                        {
                            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                            SetButtonInteractable(true);
                            m_TakeWinPopUp.SetActive(false);
                            m_TakeButton.interactable = false;
                            isWinValueClaimed = true;
                        }
                        // A null claimDetails array is swapped for an empty one, so the loop just
                        // does nothing.
                        foreach (var detail in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {detail.ticketid}, Win: {detail.wonpoints}, Draw: {detail.drawtime}");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("⚠\uFE0F " + response.message);
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);

                }
                // Runs after every outcome: success, a refusal from the server or a network error.
                // The win label goes to 0 and the player balance is refreshed.
                m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance();
            }
        }

        /// <summary>
        /// The running count animation. AnimateWinAmount stops it before starting a new one, so two
        /// counts never write the label at once.
        /// </summary>
        private Coroutine winAmountCoroutine;

        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// The target is rounded and turned into a decay sequence, which is shown at 0.08 seconds
        /// per step and reversed when counting up. For example, 10 counts down as 10, 7, 4, 3, 2,
        /// 1, 0 over about 0.56 seconds; counting up runs 0, 1, 2, 3, 4, 7, 10.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            int startAmount = Mathf.RoundToInt(targetAmount);
            List<int> decaySequence = GenerateDecaySequence(startAmount);
            if (!countDown)
            {
                decaySequence.Reverse();
            }

            foreach (int value in decaySequence)
            {
                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // Final set to 0 for exact countdown
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
        /// Multiplies by two thirds on each pass and adds the rounded value unless it equals the
        /// one just added. It stops once the value falls below minValue, then appends 0. For
        /// example, 5 gives 5, 3, 2, 1, 0. A start below 1, such as 0 or a negative number, gives
        /// just 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int next = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != next)
                {
                    sequence.Add(next);
                }
                current *= decayFactor;
            }

            sequence.Add(0); // Final zero
            return sequence;
        }

    }
}
