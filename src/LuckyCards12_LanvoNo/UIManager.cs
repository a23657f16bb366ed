/*
 * Runs the card-betting screen's controls and the flow for showing and claiming winnings. Awake
 * registers the single instance and fills the letter-keyed sprite lookups, and Start wires every
 * button and lays out the screen for printer or non-printer mode and for mobile or desktop. Win
 * and play amounts are read from ApiHandler and bet totals from BetManager. The shared flag
 * isWinValueClaimed is cleared when a positive win is shown without a printer and set again by the
 * take button or a successful all-claim request; while it is clear, RotateWheel refuses to spin.
 * Win amounts are shown with a short stepped count animation.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using UI.Dates;
using System;
using UnityEngine.Networking;

namespace LuckyCards12_LanvoNo
{
    public class UIManager : MonoBehaviour
    {
        #region GameObjects and Components
        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public HistoryBase_Special m_SpecialHistoryPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator barcodeGenerator;
        public ClaimInputManager claimInputManager;
        public TextMeshProUGUI m_TotalBetPlaced;
        [SerializeField] private TextMeshProUGUI dateInputField;
        #endregion
        /// <summary>
        /// Starts true so the wheel can spin. It is false only while a positive win waits to be
        /// taken in non-printer mode, and RotateWheel checks it.
        /// </summary>
        public bool isWinValueClaimed = true;
        private float winAmount;

        public Roulette roulette;
        public TextMeshProUGUI m_TimerText;
        [SerializeField] private Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] private Button m_CloseButton2;
        [SerializeField] private Button m_InfoButton;
        [SerializeField] private Button m_InfoCloseButton;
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
        /// Lookups keyed by single-letter codes and filled in Awake from the inspector sprites. The
        /// string keys use the default case-sensitive comparison, so "s" does not match "S".
        /// </summary>
        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Set while the home-claim blink loop runs. It stops GlowHomeClaim from starting a second
        /// loop, and clearing it ends the loop.
        /// </summary>
        private bool homeClaimGlowBlink = false;
        /// <summary>
        /// Handle to the running count animation, so a new animation can stop the old one before
        /// both write the same text.
        /// </summary>
        private Coroutine winAmountCoroutine;
        private float blinkInterval = 0.3f;
        public static UIManager Instance { get; private set; }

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

        void Awake()
        {
            // The first instance becomes Instance and later copies destroy their GameObject. The
            // sprite tables are filled here so the Get*Sprite lookups work from Start onward.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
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
        void Start()
        {
            Application.targetFrameRate = 60;
            if (m_TakeWinPopUp != null)
                m_TakeWinPopUp.SetActive(false);
            // Today's local date as year-month-day with hyphens, shown in the optional date field.
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            if (dateInputField)
            {
                dateInputField.text = today;
            }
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
            // Closing info also hides each picker in datePicker, not just the panel.
            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);
                foreach (var date in datePicker)
                {
                    date.Hide();
                }
            });
            // Printer mode relabels the bet button "Print", hides the take button and shows the
            // claim and reprint controls; otherwise the reverse.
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

            // This runs after the printer branch and sets the claim field and claim button again.
            // On mobile they end up hidden even in printer mode, and on desktop they are shown
            // even without a printer.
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
        /// Hides the claim input and claim button and makes the field non-interactable.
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
        /// Stops the blink loop before sending the claim request.
        /// </summary>
        public void OnAllClaimHomeButtonClciked()
        {
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }

        /// <summary>
        /// In printer mode this defers to SetTotalWinAmountValue. Otherwise a positive pending win
        /// locks the bet controls, enables take, refreshes the draw balance and opens the take
        /// popup. Zero or less marks the win as claimed and keeps the popup closed.
        /// </summary>
        public void CheckPreviousWinnValue()
        {

            if (ApiHandler.Instance.isPrinterEnabled)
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
        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }
        public void RotateWheel()
        {
            // The spin is skipped only when a win is still unclaimed and no printer is used.
            if (!isWinValueClaimed && !ApiHandler.Instance.isPrinterEnabled)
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

        public void ShowNotEnoughCoins()
        {
            StartCoroutine(ShowAndHideNotEnoughCoins());
        }
        /// <summary>
        /// The message shows for two seconds. Each call starts its own coroutine, so with
        /// overlapping calls the earliest to finish hides it.
        /// </summary>
        IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.SetActive(false);
        }

        public void SetTotalWinAmountValue()
        {
            // Cached so the display and the checks below use one reading.
            winAmount = ApiHandler.Instance.GetWinAmountValue();

            // Printer mode only shows the win and play amounts and leaves the flags and buttons
            // unchanged.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
                return;
            }

            // Exactly zero clears the placed bets without refunding them. A negative value skips
            // this but still reaches the else branch below.
            if (winAmount == 0)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }

            if (winAmount > 0f)
            {
                // A positive win starts the blink, enables take and blocks the wheel until it is
                // claimed.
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

        /// <summary>
        /// Switches the four action buttons and every bettable button together.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;

            foreach (var button in m_BetableButtons)
            {
                button.interactable = value;
            }
        }
        void OnBetButtonClicked()
        {
            // The shown win is reset to "0" first, even when the check below then returns because
            // nothing is bet.
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
            }
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                return;
            }
            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            // Bets are submitted here. Only without a printer are the controls locked afterwards,
            // and the win flow later unlocks them.
            BetManager.Instance.CheckPlayerPlacedBets();
            if (!ApiHandler.Instance.isPrinterEnabled)
            {
                SetButtonInteractable(false);
            }
        }
        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // The shown win text is parsed back into a number. For example, "10" counts down 10,
            // 7, 4, 3, 2, 1, 0. Text that does not parse is set straight to "0".
            if (float.TryParse(m_TotalWinAmount.text, out float number))
            {
                AnimateWinAmount(number, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }
            // The claim is sent to ApiHandler while the animation plays, and then the bet controls
            // reopen.
            ApiHandler.Instance.ClaimTempWinAmount();
            SetButtonInteractable(true);
            m_TakeWinPopUp.SetActive(false);
            m_TakeButton.interactable = false;
            isWinValueClaimed = true;
        }
        void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            SceneManager.LoadScene("MainMenu");
        }
        void OnDoubleButtonClicked()
        {
            // Doubling needs the player's coins to be at least the current total bet.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.DoubleBet();
        }
        void OnRebetButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.Rebet();
        }
        void OnClearButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }

        public Sprite GetCardTypeSprite(string key)
        {
            // Returns null for any key other than the four registered letters. A null key makes
            // TryGetValue throw.
            return cardTypeSprites.TryGetValue(key, out var sprite) ? sprite : null;
        }

        public Sprite GetCardNameSprite(string key)
        {
            return cardNameSprites.TryGetValue(key, out var sprite) ? sprite : null;
        }

        public void GlowHomeClaim()
        {
            // The flag guard means repeated calls share one loop.
            if (!homeClaimGlowBlink)
            {
                homeClaimGlowBlink = true;
                StartCoroutine(HomeClaimBlinkCoroutine());
            }
        }

        public void StopGlowHomeClaim()
        {
            // The loop sees this at its next wake, within blinkInterval (0.3 s).
            homeClaimGlowBlink = false;
        }

        IEnumerator HomeClaimBlinkCoroutine()
        {
            // Wakes every blinkInterval for as long as the flag stays set.
            while (homeClaimGlowBlink)
            {
                yield return new WaitForSeconds(blinkInterval);
            }
        }

        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        IEnumerator AllClaimCoroutine()
        {
            // The user id comes from PlayerPrefs and the game id from infoPanel. Both are sent as
            // JSON in a raw UTF-8 POST body.
            string userId = PlayerPrefs.GetString("user_id");
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";
            string json = JsonUtility.ToJson(new AllClaimRequest(userId, this.infoPanel.gameId));

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                // Waits for the request to finish. The request object is disposed when the using
                // block ends, after the reset lines below.
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);
                    // A body that is not valid JSON throws here, which ends the coroutine before
                    // the reset at the end of the block.
                    var response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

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

                        // A successful response missing the claimDetails array leaves it null, so an
                        // empty array is walked instead and the reset below still runs.
                        foreach (var t in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {t.ticketid}, Win: {t.wonpoints}, Draw: {t.drawtime}");
                        }
                    }
                    else
                    {
                        Debug.LogWarning($"⚠\uFE0F {response.message}");
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);
                }
                // Runs after a success, a rejected claim and a network error alike. It clears the
                // shown win and asks PlayerData to refresh the balance.
                this.m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        /// <summary>
        /// Animates the win amount display through a decaying sequence of values.
        /// </summary>
        /// <param name="targetAmount">Amount the sequence is built from</param>
        /// <param name="countDown">When true, counts down to zero; otherwise counts up to targetAmount</param>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // Only one count animation writes m_TotalWinAmount at a time.
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // For example, a target of 10 gives 10, 7, 4, 3, 2, 1, 0.
            List<int> numberSequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));
            if (!countDown)
            {
                // Count-up reverses that list, so it goes from 0 up to the target.
                numberSequence.Reverse(); // For count-up effect
            }
            foreach (var number in numberSequence)
            {
                m_TotalWinAmount.text = number.ToString();
                // Each step lasts 0.08 s, so the seven steps for 10 take about 0.56 s.
                yield return new WaitForSeconds(0.08f); // Control speed
            }

            // Ensure final value
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }
        /// <summary>
        /// Multiplies by decayFactor until the value drops below minValue, recording each rounded
        /// value. A repeat of the last rounded value is skipped. A start of zero or less skips the
        /// loop and yields just [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;
            while (current >= minValue)
            {
                int val = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != val)
                {
                    sequence.Add(val);
                }
                current *= decayFactor;
            }
            // Zero is always appended, so a count-down ends at 0 and a count-up starts there.
            sequence.Add(0);
            return sequence;
        }
    }
}
