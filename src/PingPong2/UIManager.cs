/*
 * Drives the betting screen's buttons, win display and ticket actions from one scene-level
 * component. Start wires every button listener and picks the printer or non-printer layout from
 * ApiHandler, then the mobile or desktop claim controls from DeviceCheck. A win reaches the screen
 * through SetTotalWinAmountValue or CheckPreviousWinnValue. Without a printer, a positive win sets
 * isWinValueClaimed to false, which blocks RotateWheel until the take button or a successful
 * all-claim request releases it. Betting actions go to BetManager. Cancelling fetches today's game
 * history and posts a cancel request for the first ticket returned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UI.Dates; // New namespace for UI.Dates.DatePicker
using System.Linq;
using UnityEngine.Networking;
using System.Text;
using System;
using DG.Tweening;

namespace PingPong2
{
    /// <summary>
    /// Lives in the scene and is reached by other code through Instance, so only one copy should
    /// run at a time.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first copy to run Awake; any later copy destroys its own GameObject and
        /// leaves this reference unchanged.
        /// </summary>
        public static UIManager Instance { get; private set; }

        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public InfoPanel infoPanel;

        /// <summary>
        /// True means no win is waiting to be taken. RotateWheel plays its animation only while
        /// this is true. The non-printer paths set it to false for a positive win and back to true
        /// on take, on a zero win or on a successful all-claim.
        /// </summary>
        public bool isWinValueClaimed = true; // Track if win value has been claimed
        public BarcodeGenerator barcodeGenerator;
        public ClaimInputManager claimInputManager;

        public TextMeshProUGUI m_TotalBetPlaced;

        /// <summary>
        /// Backs GetCardNameSprite, which returns null for any key it doesn't hold.
        /// </summary>
        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();

        [SerializeField]
        private TextMeshProUGUI dateInputField; // e.g. "2025-08-08"

        /// <summary>
        /// Holds the last value read from ApiHandler in SetTotalWinAmountValue.
        /// </summary>
        private float winAmount = 0;
        public WinAnimation winAnimation;
        public TextMeshProUGUI m_TimerText;

        [SerializeField] private Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] private Button m_CloseButton2;
        [SerializeField] private Button m_InfoButton;
        [SerializeField] private Button m_InfoCloseButton;
        /// <summary>
        /// PlaceBetOnButtons reads each button's number from its GameObject name, and
        /// SetButtonInteractable enables or disables all of them together.
        /// </summary>
        public Button[] m_BetableButtons; // for 1 to 12 buttons all together
        [SerializeField] private Button m_UpperLineButton;
        [SerializeField] private Button m_LowerLineButton;
        [SerializeField] private Button m_OddButton;
        [SerializeField] private Button m_EvenButton;
        [SerializeField] private Button m_PreviousCancelButton;

        [SerializeField] private GameObject m_NotEnoughCoins;
        [SerializeField] private GameObject m_InfoPanel;

        public UI.Dates.DatePicker[] datePicker;
        public bool isPrintON = true; // toggle this to enable/disable print
        [Header("Print Settings")]
        public Button m_PrintButton;
        /// <summary>
        /// Guards GlowHomeClaim so a second call doesn't start another loop while one runs.
        /// Clearing it lets HomeClaimBlinkCoroutine leave its loop at its next check.
        /// </summary>
        private bool homeClaimGlowBlink = false;
        public Image m_PrintButtonImage;
        public Sprite m_PrintOnSprite;
        public Sprite m_PrintOffSprite;
        public Button m_CancelPreviousTicket;
        public Button m_PrintPreviousTicket;

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;
        public TextMeshProUGUI m_TotalWinAmount_Popup;

        //Preview Cancel Popup
        public GameObject m_CancelPopup;
        public TextMeshProUGUI m_CancelPopupText;

        /// <summary>
        /// Handle to the running count animation, so AnimateWinAmount can stop it before starting a
        /// new one that would write the same text.
        /// </summary>
        private Coroutine winAmountCoroutine;

        private void Awake()
        {
            // The first instance keeps the singleton slot.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Destroying the whole GameObject also removes any other components it carries.
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // Caps rendering at 60 frames per second for the whole application, not just this
            // screen.
            Application.targetFrameRate = 60;

            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }

            // Set "now" (local time) into the input if we have one.
            string defaultStr = DateTime.Now.ToString("yyyy-MM-dd");
            if (dateInputField)
                dateInputField.text = defaultStr;

            // Initial Not Enough Coins State
            m_NotEnoughCoins.SetActive(false);
            // Panels start hidden, and each one is shown only by its own action.
            m_InfoPanel.SetActive(false);
            m_CancelPopup.SetActive(false);

            // Assign button actions
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            m_CloseButton2.onClick.AddListener(OnCloseButtonClicked);
            m_InfoButton.onClick.AddListener(InfoButton);


            // For button_1 to button_12 all together
            m_UpperLineButton.onClick.AddListener(OnUpperLineClicked);
            m_LowerLineButton.onClick.AddListener(OnLowerLineClicked);
            m_OddButton.onClick.AddListener(OnOddClicked);
            m_EvenButton.onClick.AddListener(OnEvenClicked);
            m_PreviousCancelButton.onClick.AddListener(OnPreviousCancelClicked);
            // This button cancels the newest ticket of today, not the bet undone by the
            // previous-cancel button above.
            m_CancelPreviousTicket.onClick.AddListener(FetchLastTicket);

            // For print button
            UpdatePrintButtonUI();
            m_PrintButton.onClick.AddListener(TogglePrintState);
            // Closing the info panel also hides every date picker, so no calendar stays open over
            // the game screen.
            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);

                foreach (var calendar in datePicker)
                {
                    calendar.Hide();
                }
            });

            // With a printer, the claim and reprint controls are shown and the take button is
            // hidden; without one, the reverse.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                ApiHandler.Instance.claimButton.gameObject.SetActive(true);
                ApiHandler.Instance.claimInputField.gameObject.SetActive(true);
                infoPanel.CalimTicketButton.gameObject.SetActive(true);
                infoPanel.ReprintButton.gameObject.SetActive(true);
                m_TakeButton.gameObject.SetActive(false);
            }
            else
            {
                m_TakeButton.gameObject.SetActive(true);
                infoPanel.CalimTicketButton.gameObject.SetActive(false);

                infoPanel.ReprintButton.gameObject.SetActive(false);
                ApiHandler.Instance.claimButton.gameObject.SetActive(false);
                ApiHandler.Instance.claimInputField.gameObject.SetActive(false);
            }

            // Runs after the printer branch, so its settings for claimInputManager's controls are
            // applied on top of whatever that branch set.
            if (DeviceCheck.Instance.GetIsMobile())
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
            // On mobile the claim field is both hidden and made non-interactable.
            claimInputManager.claimInputField.interactable = false;
            claimInputManager.claimInputField.gameObject.SetActive(false);
            claimInputManager.claimButton.gameObject.SetActive(false);
        }

        public void DesktopBuild()
        {
            // On desktop the claim field is made interactable and shown together with its button.
            claimInputManager.claimInputField.interactable = true;
            claimInputManager.claimInputField.gameObject.SetActive(true);
            claimInputManager.claimButton.gameObject.SetActive(true);
        }

        public void OnAllClaimHomeButtonClciked()
        {
            // Ends the blink loop before the claim request starts.
            StopGlowHomeClaim(); // Stop the glowing effect on the home claim button 
            OnAllClaimButtonClicked();
        }

        void TogglePrintState()
        {
            // Flips the stored flag, and the next line swaps the button sprite to match it.
            isPrintON = !isPrintON;
            UpdatePrintButtonUI();
        }

        void UpdatePrintButtonUI()
        {
            // The on sprite is used while isPrintON is true, the off sprite otherwise.
            m_PrintButtonImage.sprite = isPrintON ? m_PrintOnSprite : m_PrintOffSprite;
        }

        public void CheckPreviousWinnValue()
        {
            // With a printer, this just shows the amounts and never locks betting or opens the
            // take popup.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
            }
            else
            {
                // A positive pending win locks the betting buttons, enables take, opens the popup
                // and asks ApiHandler to fetch the draw balance.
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
                    // Zero or negative means nothing is pending, so take is disabled and the popup
                    // is hidden.
                    Debug.LogError("No Previous Win Value Claimed");
                    m_TakeButton.interactable = false;
                    isWinValueClaimed = true;
                    m_TakeWinPopUp.SetActive(false);
                }
            }
        }

        private void OnPreviousCancelClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            // Undoing the last bet is left to BetManager.
            BetManager.Instance.CancelLastBet();
        }

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        public void RotateWheel()
        {
            // While a win is pending, the wheel animation is skipped and only an error is logged.
            if (isWinValueClaimed == true)
            {
                winAnimation.StartWinAnim();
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

        public void ShowNotEnoughCoins()
        {
            // Each call starts its own coroutine, and each one hides the popup two seconds after
            // it began.
            StartCoroutine(ShowAndHideNotEnoughCoins());
        }

        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.SetActive(false);
        }

        public void SetTotalWinAmountValue()
        {
            // Cached before branching, so both paths show the same value read once from
            // ApiHandler.
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalWinAmount_Popup.text = winAmount.ToString();
                // With a printer, the bet field shows the server's play amount instead of
                // BetManager's total.
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
            }
            else
            {
                // A zero result clears the round's bets through BetManager's no-return path before
                // the buttons are unlocked.
                if (winAmount == 0)
                {
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                }

                // For Local API.
                if (winAmount > 0)
                {
                    // Win Value Is Available
                    GlowHomeClaim();
                    // The betting buttons aren't touched here, so they keep whatever state the bet
                    // button left them in until take runs.
                    m_TakeButton.interactable = true;
                    isWinValueClaimed = false;
                }
                else
                {
                    // A zero win reopens betting straight away.
                    SetButtonInteractable(true);
                    isWinValueClaimed = true;
                    m_TakeButton.interactable = false;
                }

                m_TotalWinAmount_Popup.text = winAmount.ToString();
                m_TotalWinAmount.text = winAmount.ToString();
            }
        }

        /// <summary>
        /// Covers only bet, double, rebet, clear, undo, the line, odd and even buttons and the
        /// numbered buttons. Take is left as it is.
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

            // Entries are used directly, so each one must be assigned.
            foreach (Button item in m_BetableButtons)
            {
                item.interactable = value;
            }
        }

        // ----------------------------- UI Button Actions -----------------------------
        private void OnBetButtonClicked()
        {
            // Clears a previous win from both displays when a new bet is placed; the check
            // compares text, so only the exact string "0" is skipped.
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
            }

            // With nothing staked, the click does nothing more, not even the sound, but the win
            // display above has already been reset.
            if (BetManager.Instance.GetTotalBetAmount() <= 0) return;

            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CheckPlayerPlacedBets();

            // Without a printer, betting stays locked until SetTotalWinAmountValue or take unlocks
            // it; with a printer it stays open.
            if (!ApiHandler.Instance.isPrinterEnabled) // For print
            {
                SetButtonInteractable(false);
            }
        }


        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            // Clears bets before the display starts counting down from the shown win.
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // The count starts from the shown text. For 10 the sequence is 10, 7, 4, 3, 2, 1, 0,
            // with 0.08 s per step.
            if (float.TryParse(m_TotalWinAmount.text, out float targetAmount))
            {
                AnimateWinAmount(targetAmount, true);
            }
            else
            {
                // If the text isn't a number, it is set to 0 at once with no animation, and the
                // claim below still goes ahead.
                m_TotalWinAmount.text = "0"; // fallback if parsing fails
            }

            ApiHandler.Instance.ClaimTempWinAmount();

            // Reopens betting and marks the win as taken, so RotateWheel can play again.
            SetButtonInteractable(true);
            m_TakeWinPopUp.SetActive(false);
            m_TakeButton.interactable = false;
            isWinValueClaimed = true;
        }

        private void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            // Loads MainMenu in single mode, which replaces the current scene.
            SceneManager.LoadScene("MainMenu");
        }

        private void OnDoubleButtonClicked()
        {
            // Doubling needs coins at least equal to the current total. For example, 50 coins
            // against a 60 total shows the not-enough popup and changes nothing.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                Instance.ShowNotEnoughCoins();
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
            // A missing key gives null; a null key makes the dictionary throw.
            return cardTypeSprites.TryGetValue(key, out var sprite) ? sprite : null;
        }

        public Sprite GetCardNameSprite(string key)
        {
            return cardNameSprites.TryGetValue(key, out var sprite) ? sprite : null;
        }

        // ------------ for BUTTON_1 to BUTTON_12 ALL TOGETHER BUTTONS --------------

        private void OnUpperLineClicked()
        {
            PlaceBetOnButtons(num => num >= 1 && num <= 6);
        }

        private void OnLowerLineClicked()
        {
            PlaceBetOnButtons(num => num >= 7 && num <= 12);
        }

        private void OnOddClicked()
        {
            // Picks numbers whose remainder by two is one, that is 1, 3, 5, 7, 9 and 11 among the
            // named buttons.
            PlaceBetOnButtons(num => num % 2 == 1);
        }

        private void OnEvenClicked()
        {
            PlaceBetOnButtons(num => num % 2 == 0);
        }

        /// <summary>
        /// Places one bet on each button whose number passes the filter, in array order, by
        /// messaging it as if clicked.
        /// </summary>
        private void PlaceBetOnButtons(System.Func<int, bool> filter)
        {
            foreach (Button btn in m_BetableButtons)
            {
                // Empty slots in the array are passed over.
                if (btn == null) continue;

                // Clean and parse name to get number
                string[] parts = btn.name.Split('_');
                // The name must split on underscores into exactly two parts with a number second.
                // For example, "Button_7" gives 7, while "Bet_Button_7" has three parts and is
                // skipped.
                if (parts.Length == 2 && int.TryParse(parts[1], out int num) && filter(num))
                {
                    BetAmount betAmount = btn.GetComponent<BetAmount>();
                    if (betAmount != null)
                    {
                        // SendMessage calls OnBetButtonClicked on every script of that GameObject
                        // that has it, and logs nothing if none does.
                        betAmount.SendMessage("OnBetButtonClicked", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        // ------------ for BUTTON_1 to BUTTON_12 ALL TOGETHER BUTTONS --------------


        public void GlowHomeClaim()
        {
            // Starts the loop only when none is running.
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

        private IEnumerator HomeClaimBlinkCoroutine()
        {
            // Checks the flag every blinkInterval seconds, so the loop ends at most one interval
            // after StopGlowHomeClaim.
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
        /// 0.3 seconds between checks of the blink flag.
        /// </summary>
        private float blinkInterval = 0.3f;

        private IEnumerator AllClaimCoroutine()
        {
            // Read from PlayerPrefs under "user_id", the same key the history and cancel requests
            // use.
            string userId = PlayerPrefs.GetString("user_id"); // assuming stored earlier
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";

            // JsonUtility writes the request's public fields, giving a body with userId and
            // gameId.
            var requestData = new AllClaimRequest(userId, infoPanel.gameId);
            string json = JsonUtility.ToJson(requestData);

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(json);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                // A transport or HTTP failure goes to the error log and skips all claim handling
                // below.
                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);
                    var response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    // The server's success flag decides the outcome even when the request itself
                    // succeeded.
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
                        // A missing details array is treated as empty, so the loop simply doesn't
                        // run.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ " + response.message);
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);
                }

                // Runs after success, refusal and error alike, so the win display always ends at 0
                // and SetPlayerBalance(false) always runs.
                m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        // ---------------------------------------------------
        // Animating Win Amout From Last Balance
        // ---------------------------------------------------
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // Stopping the old count first keeps two counts from writing the same text.
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // The amount is rounded to a whole number first, so a win of 10.4 counts from 10.
            List<int> displayList = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
            {
                // Reversed, the sequence counts up, e.g. 0, 1, 2, 3, 4, 7, 10 for a target of 10.
                displayList.Reverse();
            }

            foreach (int value in displayList)
            {
                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // Ends on exactly 0 when counting down, or on the rounded target when counting up.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
        /// Multiplies by two thirds each step and keeps the rounded values, skipping any that
        /// repeat the last one. For 1000 that is about 19 entries, roughly 1.5 seconds at 0.08 s
        /// each. A start below minValue gives just [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 1f / 1.5f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            float current = startAmount;

            // The loop ends once the value drops below minValue, and the 0 is added after it.
            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);

                // Only add if it's different from the last added value to avoid duplicates
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }

                current *= decayFactor;
            }

            sequence.Add(0); // End with exact 0
            return sequence;
        }

        //Cancel Button

        public void FetchLastTicket()
        {
            // Start and end are both today in local time, so only today's tickets are searched.
            string startDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            string endDate = System.DateTime.Now.ToString("yyyy-MM-dd");

            StartCoroutine(FetchLatestGameHistory(startDate, endDate));
        }

        /// <summary>
        /// Holds the server's response under data, which matches the text built in
        /// FetchLatestGameHistory before parsing.
        /// </summary>
        [System.Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// Matches one history entry. Only ticketId is read in this class.
        /// </summary>
        [System.Serializable]
        public class GameHistoryItem
        {
            public string ticketId;
            public string gameId;
            public int played;
            public int won;
            public int end;
            public int status;
            public string statusName;
            public string result;
            public string drawtime;
            public string tickettime;
        }

        [System.Serializable]
        public class GameHistoryResponse
        {
            /// <summary>
            /// The request counts as successful only when this is true and data holds at least one
            /// entry.
            /// </summary>
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }



        /// <summary>
        /// Asks for up to ten of today's tickets for a fixed game id and cancels the first one
        /// returned, treating it as the latest.
        /// </summary>
        IEnumerator FetchLatestGameHistory(string startDate, string endDate)
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = "ccqOpdpE"; // your static or dynamic game ID
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/gamehistory?id=" + userId +
                        "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId + "&limit=10";
            Debug.LogError("Game History URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                // The request result isn't checked here, so the body is parsed whatever the
                // outcome.
                yield return request.SendWebRequest();

                Debug.LogError("GameHistory Response: " + request.downloadHandler.text);

                // Wrap the raw array JSON in an object field for Unity's JsonUtility
                string jsonFixed = "{\"data\":" + request.downloadHandler.text + "}";

                // Parse JSON using the wrapper
                var wrapper = JsonUtility.FromJson<GameHistoryResponseWrapper>(jsonFixed);

                GameHistoryResponse response = wrapper.data;

                // A missing wrapper field, a false success or an empty list all lead to the
                // no-history popup.
                if (response != null && response.success && response.data != null && response.data.Count > 0)
                {
                    string latestTicketId = response.data[0].ticketId;
                    OnCancelTicketClicked(latestTicketId);
                    Debug.LogError("Latest Ticket ID: " + latestTicketId);
                }
                else
                {
                    Debug.LogError("No game history found.");
                    m_CancelPopup.SetActive(true);
                    m_CancelPopupText.text = "No Game History Found!";
                    // Invoked by name after two seconds; each Invoke closes the popup once,
                    // whichever message it is showing.
                    Invoke(nameof(CloseCancelPopup), 2f);
                }
            }
        }



        public void OnCancelTicketClicked(string latestTicketId)
        {
            print("Cancel Ticket Button Clicked");
            // Without a stored user id, nothing is sent and no popup is shown.
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogError("User ID not found in PlayerPrefs.");
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");
            string ticketId = latestTicketId;

            StartCoroutine(CancelTicketAPI(ticketId,  userId));
        }

        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/cancelticket";

            // Sent as form fields "ticketid" and "id", not as JSON like the all-claim request.
            WWWForm form = new WWWForm();
            form.AddField("ticketid", ticketId); // This is your content
            form.AddField("id", userId);         // The user ID (if needed)

            print("Cancel Ticket API URL: " + url);

            Debug.Log("CancelTicket API URL: " + url + " with Ticket ID: " + ticketId + " and User ID: " + userId);
            Debug.Log("Sending CancelTicket request for Ticket ID: " + ticketId + ", User ID: " + userId);
            using (UnityWebRequest request = UnityWebRequest.Post(url, form))
            {
                yield return request.SendWebRequest();

                // Any failed request shows the expired-ticket message, whatever the real cause.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("Cancel Ticket Request Failed: " + request.error);
                    m_CancelPopup.SetActive(true);
                    m_CancelPopupText.text = "Failed to Cancel Ticket. Ticket Already Expired!.";
                    Invoke(nameof(CloseCancelPopup), 2f);
                }
                else
                {
                    Debug.Log("Cancel Ticket Response: " + request.downloadHandler.text);
                    var cancelResponse = JsonUtility.FromJson<CancelTicketResponse>(request.downloadHandler.text);
                    m_CancelPopup.SetActive(true);
                    // The success message needs a parsed response with success true; anything else
                    // shows the expired message.
                    m_CancelPopupText.text = (cancelResponse != null && cancelResponse.success)
                        ? "Ticket Cancelled Successfully!"
                        : "Failed to Cancel Ticket. Ticket Already Expired!.";
                    Invoke(nameof(CloseCancelPopup), 2f);
                    // Runs after any completed request, even when the server refused the cancel.
                    PlayerData.Instance.SetPlayerBalance();
                }
            }
        }

        /// <summary>
        /// Only success is used to choose the popup text.
        /// </summary>
        [System.Serializable]
        private class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        public void CloseCancelPopup()
        {
            m_CancelPopup.SetActive(false);
            // Clears the text as well, so an old message never shows when the popup opens again.
            m_CancelPopupText.text = string.Empty;
        }

        /// <summary>
        /// Its public fields become the JSON body of the all-claim POST.
        /// </summary>
        [System.Serializable]
        public class AllClaimRequest
        {
            public string userId;
            public string gameId; // optional

            public AllClaimRequest(string userId, string gameId)
            {
                this.userId = userId;
                this.gameId = gameId;
            }
        }

        /// <summary>
        /// Only success and message affect the result; totalWinAmount and the details are just
        /// logged.
        /// </summary>
        [System.Serializable]
        public class AllClaimResponse
        {
            public bool success;
            public string message;
            public int totalWinAmount;
            public ClaimDetail[] claimDetails;
        }

        /// <summary>
        /// One claimed ticket in the all-claim reply. Its ticket, win and draw time fields are
        /// logged, and luckynumber is not read.
        /// </summary>
        [System.Serializable]
        public class ClaimDetail
        {
            public string ticketid;
            public string luckynumber;
            public int wonpoints;
            public string drawtime;
        }
    }
}
