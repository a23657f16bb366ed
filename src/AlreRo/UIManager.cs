/*
 * Runs the betting screen of the draw game. It wires buttons and keyboard keys to BetManager,
 * shows bet and win totals from ApiHandler, and flashes the winning bet button after a spin. Start
 * splits the layout by mode: in printer mode tickets are printed and claimed, and in take mode a
 * win popup and a Take button collect the winnings. Claim controls are then adjusted for mobile or
 * desktop. isWinValueClaimed links the parts: it is false while a win waits to be taken, and
 * RotateWheel will not spin until it is true unless printer mode is on. Coroutines drive the
 * blinking, the win count animation and the all-claim web request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.SceneManagement;
using System.Text;
using UnityEngine.Networking;
using UI.Dates;
using DG.Tweening;

namespace AlreRo
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; unlike SoundManager, this object is not kept across
        /// scene loads.
        /// </summary>
        public static UIManager Instance { get; private set; }

        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public HistoryBase_Special m_SpecialHistoryPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator_AlreRo barcodeGenerator;
        public ClaimInputManager claimInputManager;
        public TextMeshProUGUI m_TotalBetPlaced;
        [SerializeField] private TextMeshProUGUI dateInputField;
        private float winAmount;
        public SpineWheelController m_SpineWheelController;
        public TextMeshProUGUI m_TimerText;

        [SerializeField] private Button m_BetButton, m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] private Button m_ClearButton, m_CloseButton, m_InfoButton, m_InfoCloseButton;

        public Button[] m_BetableButtons;
        public BetAmount[] m_BetableAmounts;

        [SerializeField] private GameObject m_NotEnoughCoins;
        [SerializeField] private GameObject m_InfoPanel;

        /// <summary>
        /// Filled in Awake from the Inspector sprites, keyed by suit letter (S, H, D, C) and rank
        /// letter (A, J, Q, K).
        /// </summary>
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// True when no win is waiting to be taken; RotateWheel spins only while this is true or
        /// printer mode is on.
        /// </summary>
        public bool isWinValueClaimed = true;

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

        /// <summary>
        /// Handles of the running win-glow blink coroutines, kept so StopSpriteChange can end every
        /// one of them.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();

        public DatePicker[] datePicker;
        public DatePicker m_FromHistoryDatePicker, m_ToHistoryDatePicker, m_FromReportDatePicker, m_ToReportDatePicker;
        private float blinkInterval = 0.3f;

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber, m_WinDrawTime, m_TotalWinAmount, m_TotalWinAmount_Popup;
        /// <summary>
        /// Set when a win glow starts, so StopBetWinGlow can skip the cleanup when nothing is
        /// flashing.
        /// </summary>
        public bool isWinSpriteChanged = false;
        private bool homeClaimGlowBlink;
        /// <summary>
        /// The running count animation, if any, so a new one can stop it first and the two never
        /// write the same text in turn.
        /// </summary>
        private Coroutine winAmountCoroutine;
        void Awake()
        {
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

            // The date field starts at today's date, formatted year-month-day.
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            if (dateInputField)
            {
                dateInputField.text = date;
            }

            // Both panels start hidden; ShowNotEnoughCoins and InfoButton show them when needed.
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
            // over the game screen.
            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);

                // Hide all date pickers when info panel closes
                foreach (DatePicker picker in datePicker)
                {
                    picker.Hide();
                }
            });


            // Printer mode shows the claim, ticket-claim and reprint controls, hides Take and
            // relabels the bet button "Print". The other branch reverses each of these.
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

            // This runs after the printer branch and sets the claim field and button again, so
            // device type decides them. On desktop they show even outside printer mode; on mobile
            // they hide even in printer mode.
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
        /// Stops the home claim blink before sending the all-claim request.
        /// </summary>
        public void OnAllClaimHomeButtonClciked()
        {
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }

        public void CheckPreviousWinnValue()
        {
            // Printer mode has no take popup, so only the totals are refreshed.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
                return;
            }

            // A win still waiting locks betting, enables Take, marks the win unclaimed and reopens
            // the popup until the player takes it.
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
            // In take mode the spin is skipped while a win waits to be taken; in printer mode the
            // wheel spins whatever the claim state.
            if (isWinValueClaimed || ApiHandler.Instance.isPrinterEnabled == true)
            {
                Debug.LogError("ROTATION FOR THIS TIME!");
                m_SpineWheelController.PlayTargetAnimation();
            }
            else
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
            }
        }

        public void SetWinValueGlow()
        {
            // Any glow from the previous draw is stopped first, so only the new winner flashes.
            StopBetWinGlow();
            // Winning numbers 1 to 9 map to button indexes 0 to 8, and 0 maps to index 9, so
            // winning number 3 flashes m_BetableButtons[2]. Any other value starts no glow.
            int winningNumber = ApiHandler.Instance.GetWinningNumberValue();
            print("Winning Number For Glowww: " + winningNumber);

            switch (winningNumber)
            {
                case 0:
                    //Glow number 0
                    StartSpriteChange(9);
                    break;

                case 1:
                    //Glow number 1
                    StartSpriteChange(0);
                    break;

                case 2:
                    //Glow number 2
                    StartSpriteChange(1);
                    break;

                case 3:
                    //Glow number 3
                    StartSpriteChange(2);
                    break;

                case 4:
                    //Glow number 4
                    StartSpriteChange(3);
                    break;

                case 5:
                    //Glow number 5
                    StartSpriteChange(4);
                    break;

                case 6:
                    //Glow number 6
                    StartSpriteChange(5);
                    break;

                case 7:
                    //Glow number 7
                    StartSpriteChange(6);
                    break;

                case 8:
                    //Glow number 8
                    StartSpriteChange(7);
                    break;

                case 9:
                    //Glow number 9
                    StartSpriteChange(8);
                    break;
            }
        }

        public void StartSpriteChange(int index)
        {
            // Each call adds one more blinker, so two calls for the same index overlap until
            // StopSpriteChange ends both.
            Coroutine drawTimeCoroutine = StartCoroutine(ChangeSprite(index));
            activeSpriteCoroutines.Add(drawTimeCoroutine);
            isWinSpriteChanged = true;
        }

        IEnumerator ChangeSprite(int index)
        {
            // Never ends by itself: the glow switches on and off every 0.2 seconds, a 0.4-second
            // cycle, until the coroutine is stopped.
            while (true)
            {
                m_BetableButtons[index].GetComponent<BetAmount>().BetButtonGlow.SetActive(true);
                yield return new WaitForSeconds(0.2f);
                m_BetableButtons[index].GetComponent<BetAmount>().BetButtonGlow.SetActive(false);

                yield return new WaitForSeconds(0.2f);
            }
        }

        public void StopBetWinGlow()
        {
            if (isWinSpriteChanged) StopSpriteChange();
        }

        public void StopSpriteChange()
        {
            // A blinker stopped mid-cycle can leave its glow lit, so every button's glow is
            // switched off after the coroutines end.
            foreach (Coroutine drawTimeCoroutine in activeSpriteCoroutines)
            {
                if (drawTimeCoroutine != null)
                {
                    StopCoroutine(drawTimeCoroutine);
                }
            }

            // Clear the list to reset tracking
            activeSpriteCoroutines.Clear();

            foreach (Button button in m_BetableButtons)
            {
                button.GetComponent<BetAmount>().BetButtonGlow.SetActive(false);
            }

            isWinSpriteChanged = false;
        }

        public void InfoButton()
        {
            m_InfoPanel.SetActive(true);
        }

        public void ShowNotEnoughCoins()
        {
            // Each call starts its own two-second timer, and the first timer to finish hides the
            // panel.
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
            // Read fresh from ApiHandler on each call and cached in winAmount.
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
            }
            else
            {
                // In take mode a zero win means the bets lost, so they are cleared without refund.
                if (winAmount == 0)
                {
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

                }

                // A positive win leaves betting locked, enables Take and marks the win unclaimed.
                // A zero or negative win reopens betting and disables Take.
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
        /// The Take button is not in this set; the win logic manages it separately.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;

            foreach (Button button in m_BetableButtons)
            {
                button.interactable = value;
            }
        }

        private void OnBetButtonClicked()
        {
            // The win display is zeroed before the bet check, so it clears even when no bet is
            // placed.
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
            }

            // With nothing on the table, no bet is sent and no sound plays.
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
                return;

            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CheckPlayerPlacedBets();
            // In printer mode the buttons stay enabled so another ticket can be printed. In take
            // mode betting stays locked until SetTotalWinAmountValue or Take reopens it.
            if (!ApiHandler.Instance.isPrinterEnabled)
            {
                SetButtonInteractable(false);
            }
        }

        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();

            // This round's bets are dropped without returning coins before the win is counted
            // down.
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // The amount is parsed back from the displayed text; if that is not a number, the
            // field is just set to "0".
            if (float.TryParse(m_TotalWinAmount.text, out float val))
            {
                AnimateWinAmount(val, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }
            // The claim is requested at once; the count animation keeps running over the following
            // frames.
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
            // Doubling costs the current total again, so with 50 on the table the player needs at
            // least 50 coins.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                Instance.ShowNotEnoughCoins();
            }
            else
            {
                SoundManager.Instance.PlayButtonClickSound();
                BetManager.Instance.DoubleBet();
            }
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
            // Unknown keys return null rather than throwing, so callers must handle a missing
            // sprite.
            return cardTypeSprites.TryGetValue(key, out Sprite sprite) ? sprite : null;
        }

        public Sprite GetCardNameSprite(string key)
        {
            return cardNameSprites.TryGetValue(key, out Sprite sprite) ? sprite : null;
        }

        public void GlowHomeClaim()
        {
            // The flag keeps a second call from starting another blink loop while one is running.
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
            // Runs until StopGlowHomeClaim clears the flag, checking it every blinkInterval
            // seconds (0.3 as set).
            while (homeClaimGlowBlink)
            {
                yield return new WaitForSeconds(blinkInterval);
            }
        }

        public void OnAllClaimButtonClicked()
        {
            // Run as a coroutine, so waiting for the server does not stall frames.
            StartCoroutine(AllClaimCoroutine());
        }

        /// <summary>
        /// JsonUtility needs Serializable classes with public fields, and the field names become
        /// the JSON keys, so renaming userId or gameId changes what the server receives.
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
        /// Field names must match the response's JSON keys for JsonUtility to fill them.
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

        private IEnumerator AllClaimCoroutine()
        {
            // Get user data
            string userId = PlayerPrefs.GetString("user_id");
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";

            // Convert to JSON
            string json = JsonUtility.ToJson(new AllClaimRequest(userId, infoPanel.gameId));

            // The using block disposes the request once the response is handled, on the error path
            // too.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(json);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);

                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");

                        // A null claimDetails is replaced by an empty array, so the loop then runs
                        // zero times.
                        foreach (ClaimDetail detail in response.claimDetails ?? new ClaimDetail[0])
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
                // Runs alike after success, a refused claim or a transport error: the win display
                // is zeroed and the balance is refreshed through PlayerData.
                m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        #region Take Win PopUp

        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // The previous count is stopped first, so two coroutines never write m_TotalWinAmount
            // in turn.
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // With countDown the steps run from the amount down to 0. Otherwise they are reversed
            // to count up, and the last line writes the exact rounded target.
            List<int> decaySequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));
            if (!countDown)
            {
                decaySequence.Reverse();
            }
            foreach (int value in decaySequence)
            {
                m_TotalWinAmount.text = value.ToString();
                // 0.08 seconds per step: an amount of 10 gives seven steps, about 0.56 seconds in
                // all.
                yield return new WaitForSeconds(0.08f);
            }
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();

        }

        /// <summary>
        /// Multiplies by decayFactor until the value drops below minValue, then appends 0. For 10
        /// with the defaults, 10, 6.67, 4.44, 2.96, 1.98 and 1.32 round to 10, 7, 4, 3, 2, 1. Then
        /// 0.88 ends the loop, so the result is 10, 7, 4, 3, 2, 1, 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            float current = startAmount;

            // A start below minValue, including 0 or any negative amount, skips the loop and
            // yields just [0].
            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);

                // Two steps can round to the same integer, as 2.4 and 1.6 both give 2; only the
                // first is kept, so no number shows twice in a row.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }

                current *= decayFactor;
            }

            sequence.Add(0);
            return sequence;
        }
        #endregion

        private void Update()
        {
            // Check for number keys (0-9)
            if (Input.inputString.Length > 0)
            {
                // Only the first character typed this frame is read, so two digits entered in one
                // frame place a single bet.
                char inputChar = Input.inputString[0];
                if (char.IsDigit(inputChar))
                {
                    // A digit character parses to its value, so '7' becomes 7, which is used
                    // directly as the index into m_BetableAmounts.
                    int keyNumber = int.Parse(inputChar.ToString());
                    PlaceBetWithKeyboard(keyNumber);
                }
            }



            // Check for Enter key to place bet
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                // Enter obeys the same lock as a click: it does nothing while the bet button is
                // disabled.
                if (m_BetButton.interactable)
                {
                    OnBetButtonClicked();
                }
            }
        }
        private void PlaceBetWithKeyboard(int keyNumber)
        {
            // Map keyboard numbers to bet positions (0 = index 0, 1 = index 1, etc.)
            if (keyNumber < m_BetableAmounts.Length && keyNumber >= 0)
            {
                // The two arrays are bounds-checked separately. A position beyond the end of
                // m_BetableButtons skips the interactable check.
                BetAmount betAmount = m_BetableAmounts[keyNumber];

                // Check if the corresponding button is interactable
                if (keyNumber < m_BetableButtons.Length && !m_BetableButtons[keyNumber].interactable)
                {
                    Debug.Log($"Cannot place bet on position {keyNumber} - button is not interactable!");
                    return;
                }

                float totalCoins = PlayerData.Instance.GetTotalCoins();
                float bet = BetManager.Instance.currentBetAmount;

                // At least one stake of coins is needed: with 20 coins and a stake of 50, the bet
                // is refused and the warning panel shows.
                if (totalCoins < bet)
                {
                    Debug.Log("❌ Not enough coins!");
                    ShowNotEnoughCoins();
                    return;
                }

                // Check bet limit (10000 max per position)
                if (betAmount.betAmount + bet > 10000)
                {
                    // Reached when the position's total plus the stake passes 10,000. A position
                    // holding 9,500 refuses a stake of 600 but accepts 500, which lands exactly on
                    // 10,000.
                    Debug.Log("❌ Bet exceeds 10,000 limit!");
                    return;
                }

                SoundManager.Instance.PlayButtonClickSound();
                StopBetWinGlow();

                // BetManager records the bet and the coins are taken before the position's own
                // total is raised and its chips redrawn.
                BetManager.Instance.AddBets(betAmount, bet);
                PlayerData.Instance.SubtractCoins(bet);

                betAmount.betAmount += bet;
                betAmount.SetCurrentBetAmountOnChips();

                if (betAmount.transform.childCount > 0)
                {
                    betAmount.transform.GetChild(0).gameObject.SetActive(true);
                }

                Debug.Log($"Placed bet of {bet} on position {keyNumber} via keyboard");
            }
            else
            {
                Debug.Log($"Invalid key number: {keyNumber}. Available range: 0-{m_BetableAmounts.Length - 1}");
            }
        }
    }
}
