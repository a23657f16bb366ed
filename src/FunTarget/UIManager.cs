/*
 * Runs the game screen's UI as a scene singleton that Roulette calls into. Start wires the buttons
 * and picks the layout from printer mode and device type. SetButtonInteractable is the shared
 * lock: a spin sets it, and SetTotalWinAmountValue or the Take button lifts it. isWinValueClaimed
 * links the win display to RotateWheel, which refuses to spin while a win waits outside printer
 * mode. Coroutines drive the blinking bet button and winning number, the win count-down and the
 * claim-all POST request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UI.Dates;
using UnityEngine.Networking;
using System.Text;

namespace FunTarget
{
    public class UIManager : MonoBehaviour
    {
        public static UIManager Instance { get; private set; }

        private Dictionary<string, Sprite> cardNameSprites = new();
        private Dictionary<string, Sprite> cardTypeSprites = new();

        /// <summary>
        /// Handles of the running winning-number blink routines; StopSpriteChange stops every one
        /// and empties the list.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        private Dictionary<Image, Coroutine> activeGlows = new();
        private float blinkInterval = 0.3f;

        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public HistoryBase_Special m_SpecialHistoryPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator_FunTarget barcodeGenerator;
        public ClaimInputManager claimInputManager;
        public FunTargetAnim FunTargetAnim;

        [Header("Pin Objects")]
        public GameObject DefaultPin;
        public GameObject RedPin;

        public DatePicker[] datePicker;
        public DatePicker m_FromHistoryDatePicker;
        public DatePicker m_ToHistoryDatePicker;
        public DatePicker m_FromReportDatePicker;
        public DatePicker m_ToReportDatePicker;

        [SerializeField] private TextMeshProUGUI dateInputField;

        public GameObject m_BetOkGlow;
        /// <summary>
        /// Only one bet-button blink runs at a time; StartBetGlow stops the stored routine before
        /// replacing it.
        /// </summary>
        private Coroutine betGlowRoutine;
        /// <summary>
        /// Set once a winning-number blink starts, so StopBetWinGlow knows the pins and sprites
        /// need a reset.
        /// </summary>
        public bool isWinSpriteChanged = false;

        private float winAmount = 0;

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;
        public TextMeshProUGUI m_TotalWinAmount_Popup;
        public TextMeshProUGUI m_TotalBetPlaced;

        /// <summary>
        /// False while a positive win waits to be taken outside printer mode, which makes
        /// RotateWheel refuse to spin; it starts true so the first spin is allowed.
        /// </summary>
        public bool isWinValueClaimed = true;

        public Roulette roulette;

        public TextMeshProUGUI m_TimerText;
        [SerializeField] private Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] Button m_InfoButton;
        [SerializeField] Button m_InfoButtonClose;
        /// <summary>
        /// SetWinValueGlow indexes this array with numbers 1 to 9 at indexes 0 to 8 and number 0 at
        /// index 9.
        /// </summary>
        public Button[] m_BetableButtons;
        public Button cancelLastBetButton;
        [SerializeField] GameObject m_NotEnoughCoins;
        [SerializeField] GameObject m_InfoPanel;

        /// <summary>
        /// The first instance to wake becomes Instance, and later copies destroy their own
        /// GameObject; unlike SoundManager, it is not kept across scene loads.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
                Destroy(gameObject);
        }

        /// <summary>
        /// Wires every button once and sets the layout for the mode: printer mode shows the claim,
        /// claim-ticket and reprint controls and hides Take, while non-printer mode shows Take and
        /// hides the claim controls.
        /// </summary>
        void Start()
        {
            if (m_TakeWinPopUp != null)
            {

                m_TakeWinPopUp.SetActive(false);
            }
            Application.targetFrameRate = 60;
            // Local date in year-month-day form, shown in the date field when one is assigned.
            string currentDate = DateTime.Now.ToString("yyyy-MM-dd");

            if (dateInputField)
            {
                dateInputField.text = currentDate;
            }

            m_NotEnoughCoins.SetActive(false);
            m_InfoPanel.SetActive(false);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);

            m_InfoButton.onClick.AddListener(InfoButton);

            // Setup listeners
            m_InfoButtonClose.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);
                foreach (var item in datePicker)
                {
                    item.Hide();
                }
            });

            if (ApiHandler.Instance.isPrinterEnabled)
            {
                claimInputManager.claimButton.gameObject.SetActive(true);
                claimInputManager.claimInputField.gameObject.SetActive(true);
                infoPanel.CalimTicketButton.gameObject.SetActive(true);
                infoPanel.ReprintButton.gameObject.SetActive(true);
                m_TakeButton.gameObject.SetActive(false);
            }
            else
            {
                m_TakeButton.gameObject.SetActive(true);
                infoPanel.CalimTicketButton.gameObject.SetActive(false);
                infoPanel.ReprintButton.gameObject.SetActive(false);
                m_BetButton.GetComponentInChildren<TextMeshProUGUI>().text = "Bet";

                // Disable the ClaimInputField and ClaimButton in non-printer mode
                claimInputManager.claimButton.gameObject.SetActive(false);
                claimInputManager.claimInputField.gameObject.SetActive(false);
            }
            if (cancelLastBetButton != null)
            {
                cancelLastBetButton.onClick.AddListener(OnCancelLastBetClicked);
            }

            // Runs after the printer branch, so the device type has the last word on the claim
            // input field and button: mobile hides them even in printer mode, and desktop shows
            // them even outside it.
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
        /// Stops the home claim blink before posting the claim-all request.
        /// </summary>
        public void OnAllClaimHomeButtonClciked()
        {
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }

        /// <summary>
        /// Enter or keypad Enter acts as the bet button, but only while that button is
        /// interactable, so any lock on the buttons also blocks the key.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if (m_BetButton.interactable)
                {
                    OnBetButtonClicked();
                }
            }
        }

        /// <summary>
        /// Restores a win left from an earlier draw. Outside printer mode a positive amount locks
        /// betting, enables Take, marks the win unclaimed and opens the popup, so no spin runs
        /// until it is taken; zero or less clears that state. Printer mode only refreshes the
        /// amounts.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
                return;
            }
            // Check if win value is greater than 0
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
                // Win value is 0 or less
                Debug.LogError("No Previous Win Value Claimed");
                m_TakeButton.interactable = false;
                isWinValueClaimed = true;
                m_TakeWinPopUp.SetActive(false);
            }
        }

        public void OnCancelLastBetClicked()
        {
            // Call CancelLastBet from BetManager to handle the removal of the last placed bet
            BetManager.Instance.CancelLastBet();
        }

        public void StartBetGlow(float interval = 0.2f)
        {
            if (betGlowRoutine != null)
                StopCoroutine(betGlowRoutine);

            betGlowRoutine = StartCoroutine(GlowEffect(m_BetOkGlow, interval));
        }

        public void StopBetGlow()
        {
            if (betGlowRoutine != null)
            {
                StopCoroutine(betGlowRoutine);
                betGlowRoutine = null;
            }
            if (m_BetOkGlow != null) m_BetOkGlow.SetActive(false);
        }


        /// <summary>
        /// Toggles the target on and off every interval seconds with no end; only StopCoroutine
        /// ends it, and StopBetGlow then hides the target whatever phase it was in. At 0.2 a full
        /// on-off cycle takes 0.4 seconds.
        /// </summary>
        IEnumerator GlowEffect(GameObject target, float interval)
        {
            while (true)
            {
                if (target != null)
                    target.SetActive(!target.activeSelf);

                yield return new WaitForSeconds(interval);
            }
        }
        #region Normal UI Stuffs

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }
        /// <summary>
        /// Spin gate: outside printer mode an untaken win blocks the spin, while in printer mode
        /// the wheel always turns; Roulette.Rotate itself ignores calls made during a spin.
        /// </summary>
        public void RotateWheel()
        {
            if (!isWinValueClaimed && !ApiHandler.Instance.isPrinterEnabled)
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                return;
            }
            else
            {
                Debug.LogError("ROTATION FOR THIS TIME!");
                roulette.Rotate();
            }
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
        /// Each call starts its own two-second routine and none are stopped, so the first to finish
        /// hides the message: calls at 0 s and 1 s hide it at 2 s.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2);
            m_NotEnoughCoins.SetActive(false);
        }

        /// <summary>
        /// Reads the win amount from ApiHandler after each draw. Printer mode only writes the win
        /// and play amounts and returns, leaving the buttons alone. Otherwise a positive win starts
        /// the home claim blink, enables Take and marks the win unclaimed while betting stays
        /// locked; zero or less re-enables betting and disables Take.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalWinAmount_Popup.text = winAmount.ToString();
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
                return;
            }
            // Only an exact zero win drops the placed bets without refunding coins; a negative
            // value skips this step but still reaches the else branch below.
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
                // If winAmount is 0, re-enable interactivity and update UI
                SetButtonInteractable(true);
                isWinValueClaimed = true;
                m_TakeButton.interactable = false;
            }
            m_TotalWinAmount.text = winAmount.ToString();
            m_TotalWinAmount_Popup.text = winAmount.ToString();
        }
        #endregion
     
        /// <summary>
        /// Stops any earlier blink, then maps the winning number to a button index: 1 to 9 go to 0
        /// to 8 and 0 goes to 9, so a winning 7 blinks m_BetableButtons[6]. Any other value, such
        /// as -1, blinks nothing.
        /// </summary>
        public void SetWinValueGlow()
        {
            StopBetWinGlow();
            int winningNumber = roulette.GetWinNumber();
            print("Winning Number For Glowww: " + winningNumber);
            switch (winningNumber)
            {
                case 0:
                    StartSpriteChange(9);
                    break;
                case 1:
                    StartSpriteChange(0);
                    break;
                case 2:
                    StartSpriteChange(1);
                    break;
                case 3:
                    StartSpriteChange(2);
                    break;
                case 4:
                    StartSpriteChange(3);
                    break;
                case 5:
                    StartSpriteChange(4);
                    break;
                case 6:
                    StartSpriteChange(5);
                    break;
                case 7:
                    StartSpriteChange(6);
                    break;
                case 8:
                    StartSpriteChange(7);
                    break;
                case 9:
                    StartSpriteChange(8);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Every call adds a routine, so calling twice for one index runs two blinks over the same
        /// button until StopSpriteChange stops both.
        /// </summary>
        public void StartSpriteChange(int index)
        {
            Coroutine spriteCoroutine = StartCoroutine(ChangeSprite(index));
            activeSpriteCoroutines.Add(spriteCoroutine);
            isWinSpriteChanged = true;
        }

        /// <summary>
        /// Alternates the red pin plus the red sprite on the button with the default pin plus the
        /// green sprite, 0.2 seconds each, with no end of its own.
        /// </summary>
        IEnumerator ChangeSprite(int index)
        {
            while (true)
            {
                DefaultPin.SetActive(false);
                RedPin.SetActive(true);
                m_BetableButtons[index].GetComponent<Image>().sprite = BetManager.Instance.m_RedSprite;
                yield return new WaitForSeconds(0.2f);

                DefaultPin.SetActive(true);
                RedPin.SetActive(false);
                m_BetableButtons[index].GetComponent<Image>().sprite = BetManager.Instance.m_GreenSprite;
                yield return new WaitForSeconds(0.2f);
            }
        }

        public void StopBetWinGlow()
        {
            if (isWinSpriteChanged)
            {
                StopSpriteChange();
            }
        }

        /// <summary>
        /// Stops every blink routine, shows the default pin again and puts every number button back
        /// on the red sprite, not only the one that blinked, before clearing the flag.
        /// </summary>
        public void StopSpriteChange()
        {
            DefaultPin.SetActive(true);
            RedPin.SetActive(false);
            foreach (var coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null) StopCoroutine(coroutine);
            }

            // Clear the list
            activeSpriteCoroutines.Clear();

            // Reset all images to base sprite
            foreach (var betButton in m_BetableButtons)
            {
                betButton.GetComponent<Image>().sprite = BetManager.Instance.m_RedSprite;
            }
            isWinSpriteChanged = false;
        }

        /// <summary>
        /// Covers the bet, double, rebet and clear buttons and every number button; Take,
        /// cancel-last-bet and close are left to their own callers.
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


        /// <summary>
        /// Resets the shown win to 0 first, even when nothing is bet. With a positive total it
        /// enables Rebet, submits the bets through BetManager and stops the bet blink; outside
        /// printer mode it also locks betting until SetTotalWinAmountValue or Take re-enables it.
        /// </summary>
        private void OnBetButtonClicked()
        {
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                return;
            }
            
            m_RebetButton.interactable = true;
            BetManager.Instance.CheckPlayerPlacedBets();
            StopBetGlow();
            if (!ApiHandler.Instance.isPrinterEnabled)
            {
                SetButtonInteractable(false);
            }
        }

        /// <summary>
        /// Finishes a pending win. Bets are dropped without refund, and the shown amount counts
        /// down to 0; text that does not parse is set to 0 at once. ApiHandler then claims the
        /// amount, betting is re-enabled and the win is marked claimed, so RotateWheel spins again.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            if (float.TryParse(m_TotalWinAmount.text, out float win))
            {
                
                AnimateWinAmount(win, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }
            ApiHandler.Instance.ClaimTempWinAmount();
            SetButtonInteractable(true);
            m_TakeWinPopUp.SetActive(false);
            m_TakeButton.interactable = false;
            isWinValueClaimed = true;
        }

        /// <summary>
        /// Loads the scene by name, so a scene called MainMenu must be included in the build.
        /// </summary>
        private void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();

            // Load the Main Menu Scene
            SceneManager.LoadScene("MainMenu");
        }

        /// <summary>
        /// Doubling needs the player's coins to be at least the current total bet; with 50 coins
        /// and 80 bet, the not-enough message shows and nothing changes.
        /// </summary>
        private void OnDoubleButtonClicked()
        {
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
            BetManager.Instance.Rebet();
        }

        /// <summary>
        /// Stops the bet blink and clears every bet with coins returned to the player.
        /// </summary>
        private void OnClearButtonClicked()
        {
            StopBetGlow();
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }

        public Sprite GetCardTypeSprite(string key)
        {
            return cardTypeSprites.TryGetValue(key, out var sprite) ? sprite : null;
        }

        public Sprite GetCardNameSprite(string key)
        {
            return cardNameSprites.TryGetValue(key, out var sprite) ? sprite : null;
        }

        #region Claim All
        bool homeClaimGlowBlink = false;

        /// <summary>
        /// The flag keeps a second loop from starting while one runs; StopGlowHomeClaim clears it,
        /// and the running loop exits at its next check, up to blinkInterval later.
        /// </summary>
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
        /// Posts the saved user id and the info panel's game id as JSON to the claim-all endpoint.
        /// Success and failure are only logged; either way, once the request ends the win displays
        /// reset to 0 and the player balance is refreshed.
        /// </summary>
        private IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";

            AllClaimRequest requestData = new AllClaimRequest(userId, infoPanel.gameId);
            string jsonData = JsonUtility.ToJson(requestData);

            // The using block disposes the request and its handlers when it ends, on the success
            // path and the error path alike.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(jsonToSend);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);

                    // JsonUtility fills only public fields whose names match the JSON keys, so the
                    // field names in AllClaimResponse and ClaimDetail must match the server's
                    // keys.
                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");

                        // A response without claimDetails leaves the array null, so the loop falls
                        // back to an empty array instead.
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

                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        /// <summary>
        /// JsonUtility.ToJson writes this object by its public fields, giving the keys userId and
        /// gameId.
        /// </summary>
        [Serializable]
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

        [Serializable]
        public class AllClaimResponse
        {
            public bool success;
            public string message;
            public int totalWinAmount;
            public ClaimDetail[] claimDetails;
        }

        [Serializable]
        public class ClaimDetail
        {
            public string ticketid;
            public string luckynumber;
            public int wonpoints;
            public string drawtime;
        }
        #endregion
        #region coin_counting_animation
        Coroutine winAmountCoroutine;

        /// <summary>
        /// A count already running is stopped first, so two counts never write the text at once.
        /// </summary>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }


        /// <summary>
        /// Counting down shows the decay sequence as built (100, 67, 44 down to 1, then 0);
        /// counting up shows it reversed. Each value stays 0.08 s, so 100 takes 13 steps, about
        /// 1.04 s, before the text lands on 0 or the rounded target. Only m_TotalWinAmount
        /// animates; the popup text is left alone.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> sequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
                sequence.Reverse(); // Reverse if counting UP

            foreach (int val in sequence)
            {
                m_TotalWinAmount.text = val.ToString();
                yield return new WaitForSeconds(0.08f); // Adjust delay for snappier/slower feel
            }

            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
        /// Generates a decaying sequence of values from startAmount towards 0 using multiplicative decay.
        /// Automatically stops or adjusts when values get too close to 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            // For 100 with the default 2/3 factor, the values 100, 66.7, 44.4, 29.6, 19.8, 13.2,
            // 8.8, 5.9, 3.9, 2.6, 1.7 and 1.2 round to 100, 67, 44, 30, 20, 13, 9, 6, 4, 3, 2 and
            // 1. The next value, 0.77, is below minValue, so the loop stops and 0 is appended. A
            // start of 0 or less skips the loop and yields only 0.
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);

                // Avoid duplicate consecutive values
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                    sequence.Add(rounded);

                // With the default factor below 1, current shrinks on each pass, so for any
                // positive start the loop ends once current drops under minValue.
                current *= decayFactor;
            }

            sequence.Add(0); // Always end on 0 for punch
            return sequence;
        }
        #endregion
    }
}
