/*
 * Runs the betting screen. It wires the bet, double, rebet, clear, cancel, close, info, print and
 * take buttons to BetManager, SoundManager and ApiHandler, and shows the total bet and the win. A
 * round starts in OnBetButtonClicked, which hands the bets to BetManager and, without a printer,
 * locks the bet controls. It ends when WinAnimation stops the wheel and calls back into
 * SetTotalWinAmountValue. The shared state is isWinValueClaimed together with whether the bet
 * controls can be pressed: a win that is waiting keeps the controls locked and RotateWheel idle
 * until the win is taken or claimed. ApiHandler.isPrinterEnabled splits most paths into a printer
 * mode, which claims through the info panel, and a take-button mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FenroNo
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Holds the first UIManager to run Awake; WinAnimation reaches the screen through it.
        /// </summary>
        public static UIManager Instance { get; private set; }
        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator_Sorat barcodeGenerator;
        public ClaimInputManager claimInputManager;

        public TextMeshProUGUI m_TotalBetPlaced;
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
        private Button m_InfoButton;

        [SerializeField]
        private Button m_InfoCloseButton;

        public Button[] m_BetableButtons;

        [SerializeField]
        private Button m_PreviousCancelButton;

        [SerializeField]
        private GameObject m_NotEnoughCoins;

        [SerializeField]
        private GameObject m_InfoPanel;
        /// <summary>
        /// False while a win that has been shown waits for Take or an all-claim; RotateWheel does
        /// not start the wheel while it is false.
        /// </summary>
        public bool isWinValueClaimed = true;
        [SerializeField]
        private TextMeshProUGUI dateInputField;

        public DatePicker[] datePicker;

        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Copy of ApiHandler's win amount, refreshed on each SetTotalWinAmountValue call.
        /// </summary>
        private float winAmount;
        public WinAnimation winAnimation;

        public TextMeshProUGUI m_TimerText;

        [Header("Print Settings")]
        public Button m_PrintButton;
        public TextMeshProUGUI m_PrintButtonText;
        /// <summary>
        /// Flipped by the print button; UpdatePrintButtonUI keeps the button label in step with it.
        /// </summary>
        public bool isPrintON = true;

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;
        public TextMeshProUGUI m_TotalWinAmount_Popup;

        private void Awake()
        {
            // A second UIManager destroys its own GameObject, so Instance keeps pointing at the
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

        private void Start()
        {
            Application.targetFrameRate = 60;
            // The take-win popup starts hidden until a positive win is known.
            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }
            // Seeds the date field with the device's local date in year-month-day form.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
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
            m_InfoButton.onClick.AddListener(InfoButton);
            // Runs before the print listener is added, so the label matches the inspector value of
            // isPrintON from the start.
            UpdatePrintButtonUI();
            m_PrintButton.onClick.AddListener(TogglePrintState);
            m_PreviousCancelButton.onClick.AddListener(OnPreviousCancelClicked);
            m_InfoCloseButton.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayButtonClickSound();
                m_InfoPanel.SetActive(false);
                foreach (DatePicker item in datePicker)
                {
                    item.Hide();
                }
            });
            // Printer mode claims and reprints tickets from the info panel and hides the take
            // button; otherwise the take button collects a win.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                infoPanel.CalimTicketButton.gameObject.SetActive(true);
                infoPanel.ReprintButton.gameObject.SetActive(true);
                m_TakeButton.gameObject.SetActive(false);
            }
            else
            {
                m_TakeButton.gameObject.SetActive(true);
                infoPanel.CalimTicketButton.gameObject.SetActive(false);
                infoPanel.ReprintButton.gameObject.SetActive(false);
            }
            // Desktop builds show the manual claim input and its button; mobile builds hide and
            // disable them.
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

        public void OnAllClaimHomeButtonClciked()
        {
            // Ends the glow loop before the claim request goes out.
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }


        private void TogglePrintState()
        {
            isPrintON = !isPrintON;
            UpdatePrintButtonUI();
        }

        private void UpdatePrintButtonUI()
        {
            m_PrintButtonText.text = isPrintON ? "Print ON" : "Print OFF";
        }

        public void CheckPreviousWinnValue()
        {
            // In printer mode no popup is raised; the win and play amounts are just written to the
            // labels.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
                return;
            }

            // A positive amount means a win is still waiting. The popup opens, the bet controls
            // lock, and isWinValueClaimed goes false until Take is pressed.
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
                // With nothing to take, the take button stays disabled and the wheel may turn
                // again.
                Debug.LogError("No Previous Win Value Claimed");
                m_TakeButton.interactable = false;
                isWinValueClaimed = true;
                m_TakeWinPopUp.SetActive(false);
            }           
        }
        private void OnPreviousCancelClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CancelLastBet();
        }
        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }
        public void RotateWheel()
        {
            // A win that has not been taken blocks the next wheel animation; the call is only
            // logged.
            if (isWinValueClaimed)
            {
                winAnimation.StartBetAnimation();
            }
            else
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
            }
        }
        public void InfoButton()
        {
            SoundManager.Instance.PlayButtonClickSound();
            m_InfoPanel.SetActive(true);
        }
        public void ShowNotEnoughCoins()
        {
            StartCoroutine(ShowAndHideNotEnoughCoins());
        }

        /// <summary>
        /// Each call hides the panel after its own two seconds. Calls at 0 s and 1.5 s therefore
        /// leave it visible only until 2 s.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f); // Wait for 2 seconds
            m_NotEnoughCoins.SetActive(false);
        }
        public void SetTotalWinAmountValue()
        {
            // Called by WinAnimation.Win after the wheel stops, and by CheckPreviousWinnValue in
            // printer mode.
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
                return;
            }

            // A zero win drops the round's bets without returning their coins.
            if (winAmount == 0)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }

            // A positive win leaves the bet controls as they are and enables Take instead, leaving
            // Take or the all-claim response to release them.
            if (winAmount > 0)
            {
                GlowHomeClaim();
                m_TakeButton.interactable = true;
                isWinValueClaimed = false;
            }
            else
            {
                // No win to take, so betting reopens for the next round.
                SetButtonInteractable(true);
                isWinValueClaimed = true;
                m_TakeButton.interactable = false;
            }
            m_TotalWinAmount.text = winAmount.ToString();
            m_TotalWinAmount_Popup.text = winAmount.ToString();
        }

        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            // Every entry in m_BetableButtons follows the same state as the four main controls.
            foreach (var button in m_BetableButtons)
            {
                button.interactable = value;
            }
        }


        private void OnBetButtonClicked()
        {
            // Clears the last win from both labels on every press, even when nothing is staked and
            // the method returns below.
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }

            // With no stake there is no sound and nothing is submitted.
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                return;
            }
            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CheckPlayerPlacedBets();
            // Without a printer the controls stay locked until the round's result reopens them.
            if (!ApiHandler.Instance.isPrinterEnabled)
            {
                SetButtonInteractable(false);
            }
        }
        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            // Clears the table without returning the staked coins before the win is collected.
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // A readable label counts down from the win amount to 0 on m_TotalWinAmount; a label
            // that cannot be read is simply reset to 0.
            if (float.TryParse(m_TotalWinAmount.text, out float amount))
            {
                AnimateWinAmount(amount, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }
            // After collecting, Take closes the popup, reopens the controls and marks the win as
            // claimed, so RotateWheel works again.
            ApiHandler.Instance.ClaimTempWinAmount();
            SetButtonInteractable(true);
            m_TakeWinPopUp.SetActive(false);
            m_TakeButton.interactable = false;
            isWinValueClaimed = true;
        }
        private void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            print("Close Button Clicked");
            // Loading the MainMenu scene replaces this screen.
            SceneManager.LoadScene("MainMenu");
        }
        private void OnDoubleButtonClicked()
        {
            // Doubling needs at least as many coins as the current total bet. For example, 50
            // coins against a 60 bet shows the warning, while 60 against 60 goes ahead.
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

        // BETABLE BUTTONS
        public Sprite GetCardTypeSprite(string key)
        {
            // Both sprite lookups return null for an unknown key instead of throwing.
            if (cardTypeSprites.TryGetValue(key, out Sprite sprite))
                return sprite;
            return null;
        }

        public Sprite GetCardNameSprite(string key)
        {
            if (cardNameSprites.TryGetValue(key, out Sprite sprite))
                return sprite;
            return null;
        }

        /// <summary>
        /// These filters pick bet buttons by the number in their name: 1 to 6, 7 to 12, odd, or
        /// even, where 0 counts as even.
        /// </summary>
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
            PlaceBetOnButtons(num => num % 2 == 1);
        }

        private void OnEvenClicked()
        {
            PlaceBetOnButtons(num => num % 2 == 0);
        }

        private void PlaceBetOnButtons(Func<int, bool> filter)
        {
            foreach (Button button in m_BetableButtons)
            {
                if (button == null) continue;

                // A name must split on underscores into exactly two parts with an integer second
                // part. "Bet_7" gives 7, while "Bet_Red_7" and "Bet_X" are skipped.
                string[] parts = button.name.Split('_');
                if (parts.Length == 2 && int.TryParse(parts[1], out int num) && filter(num))
                {
                    BetAmount betAmount = button.GetComponent<BetAmount>();
                    if (betAmount != null)
                    {
                        // SendMessage calls OnBetButtonClicked on any script on that button's
                        // GameObject, so each matching button acts as if pressed; having no
                        // receiver is not an error.
                        betAmount.SendMessage("OnBetButtonClicked", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        public void GlowHomeClaim()
        {
            // The flag keeps a second blink coroutine from starting while one is running.
            if (!homeClaimGlowBlink)
            {
                homeClaimGlowBlink = true;
                StartCoroutine(HomeClaimBlinkCoroutine());
            }
        }

        public void StopGlowHomeClaim()
        {
            // The running loop notices the cleared flag after its current wait, up to
            // blinkInterval seconds later.
            homeClaimGlowBlink = false;
        }

        private bool homeClaimGlowBlink = false;
        private float blinkInterval = 0.3f;
        private IEnumerator HomeClaimBlinkCoroutine()
        {
            // Loops in steps of blinkInterval for as long as the flag stays set.
            while (homeClaimGlowBlink)
            {
                yield return new WaitForSeconds(blinkInterval);
            }
        }


        /// <summary>
        /// JsonUtility writes the public fields, so the body is an object with userId and gameId
        /// keys.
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

        /// <summary>
        /// JsonUtility fills these fields by matching JSON keys to field names; keys missing from
        /// the reply keep their default values.
        /// </summary>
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
        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        private IEnumerator AllClaimCoroutine()
        {
            // The user id comes from PlayerPrefs under user_id, and the game id comes from the
            // info panel.
            string userId = PlayerPrefs.GetString("user_id");
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";

            string jsonData = JsonUtility.ToJson(new AllClaimRequest(userId, infoPanel.gameId));

            // The using block disposes the request when the coroutine leaves it.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                // The coroutine pauses here until the request finishes or fails.
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);

                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    // A reply with success false is only logged.
                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");

                        // Without a printer, a claim while a win waits for Take releases the bet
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

                        // A missing claimDetails array is treated as empty.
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
                // Runs after success, failure and network error alike: the win label goes to 0 and
                // PlayerData.SetPlayerBalance(false) is called.
                m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        /// <summary>
        /// Handle of the running count animation, kept so a new animation can stop the old one and
        /// only one writes the label.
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

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // Decay sequence from high to low: more frames early, fewer near the end
            var seq = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), decayFactor: 2f / 3);
            // The sequence runs high to low, and counting up reverses it, so a win of 10 shows 0,
            // 1, 2, 3, 4, 7, 10.
            if (!countDown) seq.Reverse();

            // Count down (or up) through that sequence
            foreach (var displayVal in seq)
            {
                m_TotalWinAmount.text = displayVal.ToString();
                // At 0.08 s per value, a win of 10 takes seven steps, about 0.56 s, before the
                // final value is set.
                yield return new WaitForSeconds(0.08f);
            }

            // Land exactly at the final value
            m_TotalWinAmount.text = (countDown ? 0 : Mathf.RoundToInt(targetAmount)).ToString();
        }

        /// <summary>
        /// Builds a sequence starting at `startAmount` and multiplying by `decayFactor` each step.
        /// Ensures integer unique steps, ending on 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3, int minValue = 1)
        {
            // Traced for startAmount 10 and factor 2/3: cur goes 10, 6.67, 4.44, 2.96, 1.98, 1.32,
            // then 0.88 falls below minValue. That gives 10, 7, 4, 3, 2, 1 and the closing 0.
            var seq = new List<int>();
            float cur = startAmount;
            // include each integer value once as we go down
            while (cur >= minValue)
            {
                int v = Mathf.RoundToInt(cur);
                // Only a repeat of the value just added is dropped, for example when 2.4 and then
                // 1.6 both round to 2.
                if (seq.Count == 0 || seq[seq.Count - 1] != v)
                    seq.Add(v);
                cur *= decayFactor;
            }
            // A start amount of zero or below skips the loop and yields just [0].
            seq.Add(0);
            return seq;
        }


    }
}
