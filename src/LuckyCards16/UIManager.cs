/*
 * Runs the betting screen as a singleton: Start wires the buttons and chooses printer or
 * take-button mode, then the device check overrides the claim input. Win amounts read from
 * ApiHandler either unlock the bet controls or hold them until the player takes the win. The
 * isWinValueClaimed flag carries that pending state between CheckPreviousWinnValue,
 * SetTotalWinAmountValue, RotateWheel, OnTakeButtonClicked and the all-claim request. A win is
 * cleared either by the take button or by a successful all-claim POST. The class also maps card
 * letters to sprites and animates the win counter with a decaying number sequence.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SocketIOClient;
using Newtonsoft.Json;
using System;

namespace LuckyCards16
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; any later UIManager destroys its GameObject and leaves Instance
        /// pointing at the first one.
        /// </summary>
        public static UIManager Instance { get; private set; }

        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public HistoryBase_Special m_SpecialHistoryPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator barcodeGenerator;
        public ClaimInputManager claimInputManager;
        public TextMeshProUGUI m_TotalBetPlaced;

        [SerializeField] private TextMeshProUGUI dateInputField;
        /// <summary>
        /// Cached only by SetTotalWinAmountValue from ApiHandler and read nowhere else.
        /// </summary>
        private float winAmount;
        public Roulette roulette;
        public TextMeshProUGUI m_TimerText;

        [SerializeField] private Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] private Button m_InfoButton;
        [SerializeField] private Button m_InfoCloseButton;
        /// <summary>
        /// Locked and unlocked together with the bet, double, rebet and clear buttons by
        /// SetButtonInteractable.
        /// </summary>
        public Button[] m_BetableButtons;
        [SerializeField] private GameObject m_NotEnoughCoins;
        [SerializeField] private GameObject m_InfoPanel;

        [Header("Card Type Sprites")]
        public Sprite type_S;
        public Sprite type_H;
        public Sprite type_D;
        public Sprite type_C;

        [Header("Card Name Sprites")]
        public Sprite name_A;
        public Sprite name_J;
        public Sprite name_Q;
        public Sprite name_K;
        public DatePicker[] datePicker;

        public DatePicker m_FromHistoryDatePicker;
        public DatePicker m_ToHistoryDatePicker;
        public DatePicker m_FromReportDatePicker;
        public DatePicker m_ToReportDatePicker;

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;
        public TextMeshProUGUI m_TotalWinAmount_Popup;

        /// <summary>
        /// Starts true and turns false while a non-printer win is waiting to be taken; RotateWheel
        /// refuses to spin in that state.
        /// </summary>
        public bool isWinValueClaimed = true;

        /// <summary>
        /// Keys are single letters filled in Awake; any other key, such as a number card, makes the
        /// getters return null.
        /// </summary>
        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Destroy only takes effect after the current frame, so a duplicate still fills
                // its own dictionaries below.
                Destroy(gameObject);
            }
            cardTypeSprites["S"] = type_S;
            cardTypeSprites["H"] = type_H;
            cardTypeSprites["D"] = type_D;
            cardTypeSprites["C"] = type_C;


            cardNameSprites["A"] = name_A;
            cardNameSprites["J"] = name_J;
            cardNameSprites["Q"] = name_Q;
            cardNameSprites["K"] = name_K;
        }

        private void Start()
        {
            Application.targetFrameRate = 60;
            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }
            // Local date as year-month-day digits, written only when the optional field is
            // assigned.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (dateInputField)
            {
                dateInputField.text = today;
            }
            // Start relies on these and the button fields being assigned; only m_TakeWinPopUp and
            // dateInputField are checked for null.
            m_NotEnoughCoins.SetActive(false);
            m_InfoPanel.SetActive(false);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            m_InfoButton.onClick.AddListener(InfoButton);
            // Closing the info panel also hides every picker in datePicker, so none stays open
            // over the game.
            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);
                foreach (DatePicker datePickerSet in datePicker)
                {
                    datePickerSet.Hide();
                }
            });

            // Printer mode shows claim and reprint controls, hides the take button and relabels
            // bet as Print. MobileBuild or DesktopBuild then runs afterwards and sets the claim
            // input and button again, so the device type decides their final visibility.
            if (ApiHandler.Instance.isPrinterEnabled)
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

            if (DeviceCheck.Instance.GetIsMobile())
            {
                MobileBuild();
            }
            else
            {
                DesktopBuild();
            }
        }

        /// <summary>
        /// Hides and locks the claim input and button whatever the printer setting.
        /// </summary>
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
        /// Clears the blink flag first so the blink coroutine ends while the claim request is in
        /// flight.
        /// </summary>
        public void OnAllClaimHomeButtonClciked()
        {
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }

        /// <summary>
        /// In printer mode, SetTotalWinAmountValue handles the display instead. Otherwise, a
        /// positive stored win opens the popup, locks betting and marks the win unclaimed; zero or
        /// below hides the popup.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if(ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
                return;
            }

            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                print("Previous Win Value");
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_TotalWinAmount_Popup.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_TakeButton.interactable = true;
                // Betting stays locked until OnTakeButtonClicked or a successful all-claim unlocks
                // it.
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
                return;
            }

        }

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }
        /// <summary>
        /// Without a printer, an untaken win blocks the spin; in printer mode the wheel always
        /// turns.
        /// </summary>
        public void RotateWheel()
        {
            if(!isWinValueClaimed && !ApiHandler.Instance.isPrinterEnabled)
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                return;
            }
            Debug.LogError("ROTATION FOR THIS TIME!");
            roulette.Rotate();

        }
        public void InfoButton()
        {
            m_InfoPanel.SetActive(true);
        }

        /// <summary>
        /// Each call starts its own coroutine, so calls at 0 s and 1 s let the first one hide the
        /// banner at 2 s, only 1 s after the second call.
        /// </summary>
        public void ShowNotEnoughCoins()
        {
            StartCoroutine(ShowAndHideNotEnoughCoins());
        }

        IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2);
            m_NotEnoughCoins.SetActive(false);
        }

        /// <summary>
        /// Printer mode only shows the win and play amounts. Otherwise a zero win discards the
        /// placed bets without refunding coins. A positive win (for example 150) starts the claim
        /// glow, enables take and leaves the bet controls as they are. Zero or a negative value
        /// re-enables betting.
        /// </summary>
        public void SetTotalWinAmountValue()
        {

            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString();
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
        /// The take button is not part of this set and is handled separately by each caller.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            foreach (var item in m_BetableButtons)
            {
                item.interactable = value;
            }
        }

        /// <summary>
        /// The displayed win is reset to 0 before the empty-bet check, so pressing with no bets
        /// still clears it.
        /// </summary>
        private void OnBetButtonClicked()
        {
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
            }

            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                return;
            }
            // In non-printer mode, SetButtonInteractable(false) below switches rebet off again, so
            // it stays enabled only in printer mode.
            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CheckPlayerPlacedBets();
            if (!ApiHandler.Instance.isPrinterEnabled)
            {
                SetButtonInteractable(false);
            }

        }

        /// <summary>
        /// The amount to animate is read back from the displayed text, not from ApiHandler. A
        /// non-numeric text just shows 0 with no animation. The API claim and unlocking then run in
        /// either case.
        /// </summary>
        public void OnTakeButtonClicked()
        {

            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            if (float.TryParse(m_TotalWinAmount.text, out float TotalWinAmountValue))
            {
                // With countDown true, the counter runs from the amount down to 0; for 10 it shows
                // 10, 7, 4, 3, 2, 1, 0.
                AnimateWinAmount(TotalWinAmountValue, true);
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
            SceneManager.LoadScene("MainMenu");

        }

        private void OnDoubleButtonClicked()
        {
            // Compares coins with the current total bet; for example, 40 coins against a 50 bet
            // shows the banner and skips DoubleBet.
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

        public Sprite GetCardTypeSprite(string key)
        {
            // Returns null for any key not set in Awake.
            return cardTypeSprites.TryGetValue(key, out var sprite) ? sprite : null;
        }

        public Sprite GetCardNameSprite(string key)
        {
            return cardNameSprites.TryGetValue(key, out var sprite) ? sprite : null;
        }

        #region ALL CLAIM METHODS
        /// <summary>
        /// Shared by GlowHomeClaim, StopGlowHomeClaim and the blink coroutine; while true,
        /// GlowHomeClaim starts no second coroutine.
        /// </summary>
        bool homeClaimGlowBlink = false;
        float blinkInterval = 0.3f;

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
        /// Checks the flag every blinkInterval (0.3 s), so it ends within that time after
        /// StopGlowHomeClaim.
        /// </summary>
        IEnumerator HomeClaimBlinkCoroutine()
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
        /// Posts the stored user id and the info panel's game id as JSON; the field names give the
        /// keys userId and gameId. UnityWebRequest.Result.Success only means the HTTP call
        /// completed, and the body's success flag decides separately whether the claim was
        /// accepted.
        /// </summary>
        IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");

            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";
            string jsonBody = JsonUtility.ToJson(new AllClaimRequest(userId, infoPanel.gameId));

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonBody);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);
                    // JsonUtility leaves claimDetails null when the response has no such array, in
                    // which case the foreach below walks an empty array instead.
                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);
                    if (response.success)
                    {
                        Debug.Log($"🎉 {response.message}");
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");
                        // Without a printer, a successful claim of a pending win releases the bet
                        // controls and the wheel just as the take button does.
                        if (!ApiHandler.Instance.isPrinterEnabled && !isWinValueClaimed)
                        {
                            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                            m_TotalWinAmount_Popup.text = "0";
                            SetButtonInteractable(true);
                            m_TakeWinPopUp.SetActive(false);
                            m_TakeButton.interactable = false;
                            isWinValueClaimed = true;
                        }

                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }
                    }
                    else
                    {
                        Debug.LogWarning($"⚠️ {response.message}");
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);
                }
                // Runs after accepted, refused and failed requests alike, so the win text is
                // zeroed and the balance refreshed every time.
                m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }

        }

        /// <summary>
        /// JsonUtility serializes public fields only, so renaming these changes the request keys.
        /// </summary>
        [System.Serializable]
        public class AllClaimRequest
        {
            public string userId;
            public string gameId;

            public AllClaimRequest(string userId , string gameId)
            {
                this.userId = userId;
                this.gameId = gameId;
            }
        }

        /// <summary>
        /// Field names must match the response keys exactly; unmatched keys are left at their
        /// default values.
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
        #endregion

        /// <summary>
        /// Holds the running count, so a new animation stops the old one before two loops can write
        /// the same text.
        /// </summary>
        Coroutine winAmountCoroutine;

        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// Shows the target with its decaying steps at 0.08 s each; count-down keeps the generated
        /// order, count-up reverses it to run from 0.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // Rounds to whole coins first, so 149.6 becomes 150 for every step.
            int target = Mathf.RoundToInt(targetAmount);


            // Generate sequence with decay
            List<int> sequence = GenerateDecaySequence(target);

            if (!countDown)
            {
                sequence.Reverse(); // Count up if not counting down
            }

            foreach (int value in sequence)
            {
                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // Ensure final value is exact
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
    /// Generates a decay sequence where each step reduces by multiplying with a factor (default 2/3).
    /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666666666666666666666666666666666666f, int minValue = 1)
        {
            // Worked example for 10: 10, 6.67→7, 4.44→4, 2.96→3, 1.98→2, 1.32→1, then 0.88 ends
            // the loop and 0 is appended, giving 10, 7, 4, 3, 2, 1, 0.
            List<int> sequence = new List<int>();
            float value = startAmount;

            // The unrounded value is tested, so 0.7 stops the loop even though it would round to
            // 1.
            while (value >= minValue)
            {
                int roundedValue = Mathf.RoundToInt(value);
                // Skips a step that rounds to the same number as the one before, so no value is
                // shown twice in a row.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != roundedValue)
                {
                    sequence.Add(roundedValue);
                }
                value *= decayFactor;
            }

            // Ensure 0 is included at the end
            sequence.Add(0);

            return sequence;
        }

    }

}
