/*
 * Runs the GrandChance betting screen as a scene singleton. Start wires the on-screen buttons to
 * BetManager, SoundManager and ApiHandler, and switches controls between printer mode and
 * non-printer mode. SetTotalWinAmountValue and CheckPreviousWinnValue display the pending win and
 * set isWinValueClaimed. That flag, in non-printer mode, blocks RotateWheel and the bet controls
 * until the Take button claims the win. AllClaimCoroutine posts a claim-all request and then
 * resets the displayed win. CountWinAmount steps the win label through a shrinking number
 * sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI.Dates;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;



namespace GrandChance
{
    /// <summary>
    /// Other classes reach this object through Instance, so exactly one should exist in the scene.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the first instance to wake; it is never cleared here.
        /// </summary>
        public static UIManager Instance { get; private set; }
        public ChipsGrand chipsPrefab;

        public HistoryBase historyPrefab;
        public HistoryBase_Special m_SpecialHistoryPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator_GrandChance barcodeGenerator;
        public ClaimInputManager claimInputManager;
        public TextMeshProUGUI m_TotalBetPlaced;
        [SerializeField] TextMeshProUGUI dateInputField;
        /// <summary>
        /// Caches the last value read from ApiHandler in SetTotalWinAmountValue; it is read only
        /// inside that method.
        /// </summary>
        float winAmount = 0;
        public Roulette roulette;
        /// <summary>
        /// Starts true so the first spin is allowed. In non-printer mode, false means a win is
        /// waiting for Take and RotateWheel refuses to spin.
        /// </summary>
        public bool isWinValueClaimed = true;
        public TextMeshProUGUI m_TimerText;
        [SerializeField] private Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] private Button m_InfoButton;
        [SerializeField] private Button m_InfoCloseButton;
        /// <summary>
        /// Enabled and disabled together with the Bet, Double, Rebet and Clear buttons in
        /// SetButtonInteractable.
        /// </summary>
        public Button[] m_BetableButtons;
        [SerializeField] GameObject m_NotEnoughCoins;
        [SerializeField] GameObject m_InfoPanel;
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
        /// Filled in Awake from the inspector sprites, keyed by a single letter. The lookups below
        /// return null for any key not added there.
        /// </summary>
        private Dictionary<string, Sprite> cardNameSprites = new();
        private Dictionary<string, Sprite> cardTypeSprites = new();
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

        /// <summary>
        /// A later instance destroys its own GameObject instead of replacing Instance, leaving the
        /// first one in place.
        /// </summary>
        void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            // Plain assignment overwrites any existing entry, so running this more than once
            // cannot throw on duplicate keys.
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
            {
                m_TakeWinPopUp.SetActive(false);
            }
            // Local date as four-digit year, month and day joined by hyphens.
            string currentDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            if(dateInputField)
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
            // Closing the info panel also hides every picker in datePicker, so none stays open
            // over the game.
            m_InfoCloseButton.onClick.AddListener(() => { m_InfoPanel.SetActive(false); foreach (var item in datePicker) { item.Hide(); } });
            // Printer mode labels the bet button Print, hides Take, and shows the claim and
            // reprint controls; otherwise the reverse.
            if (ApiHandler.Instance.isPrinterEnabled == true)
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
            // Runs after the printer branch and overrides it for the claim field and button. On
            // desktop they are shown even when the printer is off, and on mobile they are hidden
            // even when it is on.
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
        /// Clears the blink flag so HomeClaimBlinkCoroutine ends, then sends the claim-all request.
        /// </summary>
        public void OnAllClaimHomeButtonClciked()
        {
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }
        /// <summary>
        /// In printer mode this just refreshes the labels. Otherwise a positive outstanding win
        /// opens the popup, enables only Take and locks the bet controls. Zero or less closes the
        /// popup and marks the win as claimed.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if(ApiHandler.Instance.isPrinterEnabled == true)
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
        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }
        /// <summary>
        /// Printer mode always spins. Non-printer mode skips the spin while a win is unclaimed.
        /// </summary>
        public void RotateWheel()
        {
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
        /// Each call starts its own coroutine, so rapid calls overlap, and the earliest one to
        /// finish hides the message.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2);
            m_NotEnoughCoins.SetActive(false);
        }
        /// <summary>
        /// Printer mode only shows the win and play amounts. Non-printer mode clears bets without
        /// refund when the win is exactly 0. A positive win starts the glow, enables Take and
        /// blocks spinning. Anything not positive re-enables betting.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (ApiHandler.Instance.isPrinterEnabled == true)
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
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalWinAmount_Popup.text = winAmount.ToString();
            }
        }
        /// <summary>
        /// Affects the four action buttons plus every entry in m_BetableButtons; a null array would
        /// throw in the loop.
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
        private void OnBetButtonClicked()
        {
            // The displayed win is reset even when the click is then rejected for having no bet.
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
            }
            // With a total bet of 0 or less, nothing is sent and no sound plays.
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                return;
            }
            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CheckPlayerPlacedBets();
            // Non-printer mode locks the controls until a result arrives; printer mode leaves them
            // usable for the next ticket.
            if (!ApiHandler.Instance.isPrinterEnabled)
            {
                SetButtonInteractable(false);
            }
        }
        /// <summary>
        /// Reads the win from the label text rather than from ApiHandler. For example, "120" counts
        /// down to 0, while text that does not parse is set straight to "0". The countdown runs
        /// over later frames, so the label keeps changing after this method returns and the claim
        /// call has been made.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            // Retrieve win amount and animate countdown
            if (float.TryParse(m_TotalWinAmount.text, out float currentWin))
            {

                AnimateWinAmount(currentWin,true);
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
            // Compares the player's coins with the current total bet. For example, 50 coins
            // against an 80 bet shows the warning and leaves the bets unchanged.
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
        /// <summary>
        /// An unknown key returns null; a null key makes Dictionary.TryGetValue throw.
        /// </summary>
        public Sprite GetCardTypeSprite(string key)
        {
            if (!cardTypeSprites.TryGetValue(key, out var sprite))
            {
                return null;
            }

            return sprite;
        }
        /// <summary>
        /// Same lookup as GetCardTypeSprite, but against the name table filled in Awake.
        /// </summary>
        public Sprite GetCardNameSprite(string key)
        {
            if (!cardNameSprites.TryGetValue(key, out var sprite))
            {
                return null;
            }

            return sprite;
        }
        /// <summary>
        /// Set while the home-claim blink coroutine should keep running. GlowHomeClaim checks it so
        /// only one coroutine starts per glow.
        /// </summary>
        private bool homeClaimGlowBlink = false;
        private float blinkInterval = 0.3f;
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
        /// Only waits in blinkInterval steps until StopGlowHomeClaim clears the flag; the loop
        /// itself changes nothing on screen.
        /// </summary>
        private IEnumerator HomeClaimBlinkCoroutine()
        {
            while (homeClaimGlowBlink == true)
            {
                yield return new WaitForSeconds(blinkInterval);
            }
        }
        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }
        /// <summary>
        /// Posts the user id saved in PlayerPrefs and the info panel's game id as a JSON body.
        /// Success, a rejected claim and a network error are all only logged.
        /// </summary>
        private IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";
            string json = JsonUtility.ToJson(new AllClaimRequest(userId, infoPanel.gameId));
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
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
                        // A response without claimDetails is treated as an empty list instead of
                        // throwing.
                        foreach (var detail in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {detail.ticketid}, Win: {detail.wonpoints}, Draw: {detail.drawtime}");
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
                // Runs after every outcome, including errors, so the displayed win is zeroed even
                // when the claim failed.
                m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }
        private Coroutine winAmountCoroutine;

        /// <summary>
        /// Stops any running animation first so two coroutines never write m_TotalWinAmount at the
        /// same time.
        /// </summary>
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
            // The decay sequence starts at the rounded target and shrinks by two thirds each step.
            // For a target of 10 it is 10, 7, 4, 3, 2, 1, 0, which at 0.08 seconds per value takes
            // about 0.56 seconds.
            List<int> decaySequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), 2f / 3f, 1);

            // Counting up plays the same values in reverse, from 0 to the target.
            if (!countDown) // If we're counting up, reverse the sequence
            {
                decaySequence.Reverse();
            }

            foreach (int value in decaySequence)
            {
                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // Ensure final amount
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }


        /// <summary>
        /// Multiplies by decayFactor until the value falls below minValue, and skips a rounded
        /// value equal to the previous one. A start of 0 or less never enters the loop, so the
        /// result is just [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            for (float currentValue = startAmount; currentValue >= minValue; currentValue *= decayFactor)
            {
                int roundedValue = Mathf.RoundToInt(currentValue);
                if (sequence.Count == 0 || sequence[^1] != roundedValue)
                {
                    sequence.Add(roundedValue);
                }
            }

            // The loop stops at minValue or above, so 0 is appended to make the countdown end at
            // zero.
            sequence.Add(0); // Ensure it reaches zero
            return sequence;
        }
    }
}
