/*
 * Singleton screen controller that wires the betting buttons, shows or hides the claim and print
 * controls, and tracks whether a won amount is still waiting to be taken. Start registers button
 * listeners and then picks a layout, first by ApiHandler.Instance.isPrinterEnabled and then by
 * device type. Without a printer, a positive win from ApiHandler sets isWinValueClaimed to false;
 * that locks the bet controls and makes RotateWheel refuse to spin until the Take button or a
 * successful all-claim request releases them. Win amounts shown on the label are animated by
 * stepping through a shrinking integer sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

namespace LuckyCards12
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the first instance to wake; any later instance destroys its own
        /// GameObject.
        /// </summary>
        public static UIManager Instance { get; private set; }

        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public HistoryBase_Special m_SpecialHistoryPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator_Lucky12 barcodeGenerator_lucky12;
        public ClaimInputManager claimInputManager;
        public TextMeshProUGUI m_TotalBetPlaced;
        [SerializeField]TextMeshProUGUI dateInputField;

        /// <summary>
        /// Last value read from ApiHandler in SetTotalWinAmountValue. OnTakeButtonClicked parses a
        /// local of the same name from the label instead of reading this field.
        /// </summary>
        float winAmount;
        
        [SerializeField] public Roulette roulette;
        [SerializeField] public TextMeshProUGUI m_TimerText;

        [SerializeField] Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        [SerializeField] public Button m_RebetButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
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

        // Dictionaries to quickly link cardType and cardName with their sprites
        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;
        public TextMeshProUGUI m_TotalWinAmount_Popup;
        /// <summary>
        /// False means a win is pending. While it is false and no printer is enabled, RotateWheel
        /// returns without spinning. It becomes true again on Take, after a successful all-claim,
        /// or when the win read is zero or less.
        /// </summary>
        public bool isWinValueClaimed = true;

        /// <summary>
        /// Guards HomeClaimBlinkCoroutine so repeated GlowHomeClaim calls run only one loop.
        /// StopGlowHomeClaim clears it, and the loop ends at its next check.
        /// </summary>
        private bool homeClaimGlowBlink = false;
        /// <summary>
        /// Handle of the running count animation, kept so a new AnimateWinAmount call can stop the
        /// old one before starting.
        /// </summary>
        private Coroutine winAmountCoroutine;
        private float blinkInterval = 0.3f;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this.gameObject);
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
            // Local date, zero-padded as four-digit year, month, day, joined by dashes.
            var a = DateTime.Now.ToString("yyyy-MM-dd");
            if (dateInputField)
            {
                dateInputField.text = a;
            }
            m_NotEnoughCoins.SetActive(false);
            m_InfoPanel.SetActive(false);

            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }

            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            m_InfoButton.onClick.AddListener(InfoButton);
            // Closing the info panel also hides every picker in datePicker, so no calendar stays
            // open behind the closed panel.
            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);
                foreach (var data in datePicker)
                {
                    data.Hide();
                }
            });

            // Printer mode shows claim and reprint controls, hides Take and relabels the bet
            // button "Print". Otherwise Take is shown and the claim controls are hidden.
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

            // This runs after the printer block, so it decides the final state of the claim input
            // and button. On mobile they are hidden even in printer mode; on desktop they are
            // shown even without a printer.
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
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }

        /// <summary>
        /// In printer mode this only refreshes the labels through SetTotalWinAmountValue. Otherwise
        /// a positive stored win opens the take popup, enables Take, locks the bet controls and
        /// refreshes the draw balance. A zero or negative win closes the popup and marks the win as
        /// claimed.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if (ApiHandler.Instance.isPrinterEnabled)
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

        public void RotateWheel()
        {
            // Only a pending win without a printer blocks the spin; in printer mode the wheel
            // always rotates.
            if (isWinValueClaimed == false && !ApiHandler.Instance.isPrinterEnabled)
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
        /// Each call starts its own coroutine, so with overlapping calls the earliest one to finish
        /// hides the message after two seconds.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2);
            m_NotEnoughCoins.SetActive(false);
        }

        /// <summary>
        /// Printer mode just shows the win and play amounts. Without a printer, a zero win drops
        /// the placed bets without refunding coins. A positive win starts the claim glow, enables
        /// Take and leaves the bet controls as they were. A zero or negative win reopens them.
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
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalWinAmount_Popup.text = winAmount.ToString();
            }
        }

        /// <summary>
        /// Toggles the four bet-area buttons and every entry in m_BetableButtons. The Take button
        /// is left alone.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            for (int i = 0; i < m_BetableButtons.Length; i++)
            {
                m_BetableButtons[i].interactable = value;
            }
        }

        /// <summary>
        /// The win labels are reset to "0" before the bet check, so pressing with no chips placed
        /// still clears them.
        /// </summary>
        private void OnBetButtonClicked()
        {
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }

            // Nothing is submitted when the total bet is zero or less.
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                return;
            }

            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CheckPlayerPlacedBets();
            // Without a printer the controls stay locked until a result arrives. In printer mode
            // they stay usable for the next ticket.
            if (!ApiHandler.Instance.isPrinterEnabled)
            {
                SetButtonInteractable(false);
            }
        }

        /// <summary>
        /// Drops the placed bets without refunding coins, counts the label down from the shown
        /// amount to 0, asks ApiHandler to claim the win, then unlocks the controls and the wheel.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // A label that does not parse as a number, such as an empty one, is simply set to "0"
            // with no animation.
            if (float.TryParse(m_TotalWinAmount.text, out float winAmount))
            {
                AnimateWinAmount(winAmount, true);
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
            // Refuses when coins are below the current total bet, showing the not-enough message
            // for two seconds instead.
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
        /// Returns null for any key not set in Awake, for example "s" in lower case or "10".
        /// </summary>
        public Sprite GetCardTypeSprite(string key)
        {
            if (cardTypeSprites.TryGetValue(key, out var sprite))
                return sprite;
            return null;
        }

        public Sprite GetCardNameSprite(string key)
        {
            if (cardNameSprites.TryGetValue(key, out var sprite))
                return sprite;
            return null;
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
        /// Polls the flag every blinkInterval seconds (0.3) and ends once StopGlowHomeClaim clears
        /// it. GlowHomeClaim can then start a new loop.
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
        /// Posts the stored user id and infoPanel.gameId as JSON to the all-claim endpoint.
        /// PlayerPrefs.GetString returns an empty string when "user_id" was never saved.
        /// </summary>
        IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");

            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";

            AllClaimRequest requestData = new AllClaimRequest(userId,infoPanel.gameId);
            string jsonData = JsonUtility.ToJson(requestData);

            // The using block disposes the request once the coroutine leaves it, whatever the
            // outcome.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);

                    var response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    // A transport success can still carry success false, which only logs the
                    // server message.
                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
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

                        // Falls back to an empty array when claimDetails is null, so the log loop
                        // never throws.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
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

                // Runs on success, server refusal and network error alike, so the win label always
                // ends at "0" and the balance is refreshed.
                m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        [System.Serializable]
        public class AllClaimRequest
        {
            /// <summary>
            /// JsonUtility writes public fields under their own names, so the body keys are exactly
            /// userId and gameId.
            /// </summary>
            public string userId;
            public string gameId;

            public AllClaimRequest(string userId,string gameId)
            {
                this.userId = userId;
                this.gameId = gameId;
            }
        }

        // Response Classes
        [System.Serializable]
        public class AllClaimResponse
        {
            /// <summary>
            /// JsonUtility matches JSON keys to these field names exactly. A key that is missing
            /// leaves the default value: false, null or 0.
            /// </summary>
            public bool success;
            public string message;
            public int totalWinAmount;
            public ClaimDetail[] claimDetails;
        }

        [System.Serializable]
        public class ClaimDetail
        {
            public string ticketid;
            /// <summary>
            /// Parsed but not read anywhere in this class.
            /// </summary>
            public string luckynumber;
            public int wonpoints;
            public string drawtime;
        }

        /// <summary>
        /// Stopping the old coroutine first keeps two animations from writing the label in turns.
        /// </summary>
        public void AnimateWinAmount(float targetAmount,bool countDown = false)
        {
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount,countDown));
        }

        /// <summary>
        /// Builds a descending sequence from the rounded target and reverses it when counting up.
        /// Each step shows for 0.08 seconds. For a target of 10 the steps are 10, 7, 4, 3, 2, 1, 0,
        /// so the animation takes about 0.56 seconds. A count-up shows them in reverse and then
        /// sets the exact rounded target.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount,bool countDown)
        {
            // A target of zero or below gives just [0], because the loop in GenerateDecaySequence
            // never runs.
            List<int> decaySequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));
            if (!countDown)
            {
                decaySequence.Reverse();
            }
            foreach (var amount in decaySequence)
            {
                m_TotalWinAmount.text = amount.ToString();
                yield return new WaitForSeconds(0.08f);
            }
            
            // Ensure the final value is accurate
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }
        
        /// <summary>
        /// Multiplies by about two thirds each step until the value drops below minValue, then
        /// appends 0. The default 1 stops the loop after the value reaches about 1.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float currentValue = startAmount;

            while (currentValue >= minValue)
            {
                int intValue = Mathf.RoundToInt(currentValue);
                // Skips a value equal to the one just added. For example, 2.4 and 1.6 both round
                // to 2, so the label never shows the same number twice in a row.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != intValue)
                {
                    sequence.Add(intValue);
                }
                currentValue *= decayFactor;
            }
            sequence.Add(0);
            return sequence;
        }
    }
}
