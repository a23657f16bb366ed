/*
 * Drives the betting screen. It wires the screen's buttons to the bet, sound and API singletons,
 * switches controls between printer and non-printer modes and between mobile and desktop layouts,
 * and tracks whether a won amount is still waiting to be taken. The isWinValueClaimed flag ties
 * these parts together. SetTotalWinAmountValue and CheckPreviousWinnValue clear it when a win is
 * pending. RotateWheel refuses to start the slot animation while it is clear and there is no
 * printer. The take button, or a successful claim-all request, sets it again. The class also
 * animates the win counter and posts the claim-all request to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Lucky12Fruit;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lucky12Fruit
{
    public class UIManager : MonoBehaviour
    {


        // Singleton instance
        public static UIManager Instance { get; private set; }
       
        public ChipsGrand chipsPrefab;
       

        public HistoryBase historyPrefab;
        public HistoryBase_Special m_SpecialHistoryPrefab;

        public InfoPanel infoPanel;
     

        public BarcodeGenerator_12Fruit barcodeGenerator;


        public ClaimInputManager claimInputManager;

        public TextMeshProUGUI m_TotalBetPlaced;
        [SerializeField] private TextMeshProUGUI dateInputField;
        private float winAmount;

        public LuckyFruitAnim m_LuckyFruitAnim;

        // Timer text
        public TextMeshProUGUI m_TimerText;

        // Buttons
        [SerializeField] private Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] private Button m_CloseButton2;
        [SerializeField] private Button m_InfoButton;
        [SerializeField] private Button m_InfoCloseButton;
        public Button[] m_BetableButtons;

        // Popups and panels
        [SerializeField] private GameObject m_NotEnoughCoins;
        
        [SerializeField] private GameObject m_InfoPanel;

        // Sprites for card types and names
        [Header("Card Type Sprites")]
        public Sprite type_S; // Spade
        public Sprite type_H; // Heart
        public Sprite type_D; // Diamond
        public Sprite type_C; // Club

        [Header("Card Name Sprites")]
        public Sprite name_A; // Ace
        public Sprite name_J; // Jack
        public Sprite name_Q; // Queen
        public Sprite name_K; // King

        /// <summary>
        /// Filled in Awake from the inspector sprites and read by GetCardNameSprite and
        /// GetCardTypeSprite.
        /// </summary>
        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();


        public UI.Dates.DatePicker[] datePicker;
        public UI.Dates.DatePicker m_FromHistoryDatePicker;
        public UI.Dates.DatePicker m_ToHistoryDatePicker;
        public UI.Dates.DatePicker m_FromReportDatePicker;
        public UI.Dates.DatePicker m_ToReportDatePicker;

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;
        public TextMeshProUGUI m_TotalWinAmount_Popup;

        private bool homeClaimGlowBlink;
        private float blinkInterval = 0.3f; // Time interval for blinking

        /// <summary>
        /// True means no win is waiting. It starts true so the wheel may spin before any result.
        /// </summary>
        public bool isWinValueClaimed = true;


        /// <summary>
        /// Holds the running counter animation so that a new one can stop it first.
        /// </summary>
        private Coroutine winAmountCoroutine;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Destroy takes effect later, so this duplicate still fills its sprite
                // dictionaries below.
                Destroy(gameObject);
            }

            cardTypeSprites["S"] = type_S; // Spade
            cardTypeSprites["H"] = type_H; // Heart
            cardTypeSprites["D"] = type_D; // Diamond
            cardTypeSprites["C"] = type_C; // Club

            cardNameSprites["A"] = name_A; // Ace
            cardNameSprites["J"] = name_J; // Jack
            cardNameSprites["Q"] = name_Q; // Queen
            cardNameSprites["K"] = name_K;
        }

        void Start()
        {
            Application.targetFrameRate = 60;
            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }

            string currentDate = System.DateTime.Now.ToString("yyyy-MM-dd");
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
            m_CloseButton2.onClick.AddListener(OnCloseButtonClicked);
            m_InfoButton.onClick.AddListener(InfoButton);
            // Closing the info panel also hides every date picker, so none stays open over the
            // screen.
            m_InfoCloseButton.onClick.AddListener(delegate () { m_InfoPanel.SetActive(false);
                foreach (var item in datePicker)
                {
                    item.Hide();
                }
            });

            // Printout'a gore ayarlar
            if (ApiHandler.Instance.isPrinterEnabled == true)
            {
                // Printer mode shows the claim and reprint controls, hides the take button and
                // labels the bet button "Print". The non-printer branch does the reverse.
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

            // Build a tipine gore yapilacaklr

            if(DeviceCheck.Instance.GetIsMobile() == true)
            {
                // Runs after the printer branch, so the device type decides the final visibility
                // of the claim input and claim button.
                MobileBuild();

        }
            else
            {
                DesktopBuild();
            }
    }

        /// <summary>
        /// On mobile, the claim input is hidden and cannot be typed into, and the claim button is
        /// hidden.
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


        public void OnAllClaimHomeButtonClciked()
        {
            // Stops the home claim blinking before the request is sent.
            StopGlowHomeClaim();

            OnAllClaimButtonClicked();
        }

        public void CheckPreviousWinnValue()
        {
            // Printer mode only refreshes the shown amounts, with no popup and no locking.
            if(ApiHandler.Instance.isPrinterEnabled == true)
            {
                SetTotalWinAmountValue();
                return;
            }

            // A win left unclaimed reopens the popup and locks the bet controls until it is taken.
            if(ApiHandler.Instance.GetWinAmountValue() > 0)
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
            // Without a printer, an untaken win blocks the slot animation; with a printer this
            // check is skipped.
            if (!isWinValueClaimed && !ApiHandler.Instance.isPrinterEnabled)
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                return;
            }

            Debug.LogError("ROTATION FOR THIS TIME!");
            m_LuckyFruitAnim.StarSlotAnim();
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
        /// Shows the not-enough-coins notice for two seconds, then hides it.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
           m_NotEnoughCoins.SetActive(true);
           yield return new WaitForSeconds(2f);
           m_NotEnoughCoins.SetActive(false);
        }

        public void SetTotalWinAmountValue()
        {
            // Reads the win from ApiHandler. Printer mode shows it next to the play amount and
            // stops there.
            winAmount = ApiHandler.Instance.GetWinAmountValue();

            m_TotalWinAmount_Popup.text = winAmount.ToString();
           
            if (ApiHandler.Instance.isPrinterEnabled == true)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalBetPlaced.text =  ApiHandler.Instance.GetPlayAmountValue().ToString();

                return;
            }
            // With no win, the bets are cleared without refund and the bet controls reopen. A
            // positive win starts the blink, enables the take button and marks the win as pending.
            // It leaves the bet controls as they are, which OnBetButtonClicked locked when there
            // is no printer.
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
        /// <summary>
        /// Covers the bet, double, rebet and clear buttons and every betable button, but not the
        /// take button.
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
            // A new bet clears any win still shown from the last draw.
            if(m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }

            // Nothing happens without a placed bet. Rebet is enabled only once a bet with an
            // amount gets past this point.
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                return;
            }

            
            m_RebetButton.interactable = true;

            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CheckPlayerPlacedBets();
            
            // if printer disabled
            if(ApiHandler.Instance.isPrinterEnabled == false)
            {
                // Without a printer, the bet controls stay locked until SetTotalWinAmountValue
                // settles a zero result or the take button is pressed.
                SetButtonInteractable(false);
            }
        }

        public void OnTakeButtonClicked() 
        {
            SoundManager.Instance.PlayButtonClickSound();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            if (float.TryParse(m_TotalWinAmount.text, out float totalWinAmount)) // TryParse'y² bir float'a τevirmek iτin kullan²yoruz
            {
                // Counts the display down from the parsed amount to 0.
                AnimateWinAmount(totalWinAmount, true); 
            }
            else
            {
                m_TotalWinAmount.text = "0"; // E─er bozuksa 0 olsun torpilleme vakas²
            }

            // The server is told the pending win is taken; then the controls reopen and the win is
            // marked as claimed.
            ApiHandler.Instance.ClaimTempWinAmount();
            SetButtonInteractable(true);
            m_TakeButton.interactable = false;
            m_TakeWinPopUp.SetActive(false);
            isWinValueClaimed = true;

        }

        private void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            // Loads the main menu scene by name. This screen's objects are unloaded with it, while
            // SoundManager stays.
            SceneManager.LoadScene("MainMenu");
            
        }

        private void OnDoubleButtonClicked()
        {
            // Compares the player's coins with the current total bet. If there are too few, the
            // notice is shown and the bets stay unchanged.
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

        // Helper method to get the appropriate sprite for card type
        public Sprite GetCardTypeSprite(string key)
        {
            // An unknown key returns null.
            cardTypeSprites.TryGetValue(key, out Sprite value);
            return value;
        }

        // Helper method to get the appropriate sprite for card name
        public Sprite GetCardNameSprite(string key)
        {
            cardNameSprites.TryGetValue(key, out Sprite value);
            return value;
        }


        public void GlowHomeClaim()
        {
            // The flag stops a second blink coroutine from starting.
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
            // The loop ends at the first check after StopGlowHomeClaim clears the flag, at most
            // blinkInterval seconds later.
            while (homeClaimGlowBlink)
            {


                yield return new WaitForSeconds(blinkInterval);
            }
        }

        #region Home Claim Logic
        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        private IEnumerator AllClaimCoroutine()
        {
            // The user id comes from PlayerPrefs and the game id from the info panel. Both are
            // sent as the JSON body of a POST.
            string userId = PlayerPrefs.GetString("user_id");
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";
            string jsonData = JsonUtility.ToJson(new AllClaimRequest(userId, infoPanel.gameId));

            // The using block disposes of the request and its handlers when the coroutine leaves
            // it.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] jsonToSend = Encoding.UTF8.GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(jsonToSend);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                // Only a transport-level success is parsed. The body's own success field then
                // decides whether the message is logged as info or as a warning.
                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);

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

                        // A missing claimDetails array is treated as empty.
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

                // Runs whatever the outcome, so the win display is zeroed and the balance
                // refreshed even after an error.
                m_TotalWinAmount.text = "0";
                   PlayerData.Instance.SetPlayerBalance(false);
                
            }
        }
        #endregion




        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // Ensures only one counter writes the text at a time.
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // Counting down walks the sequence as it was built; counting up reverses it so it
            // rises from 0.
            List<int> decayValues = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
            {
                decayValues.Reverse(); // Yukarı doğru counting için ters çeviriyoruz
            }

            foreach (int value in decayValues)
            {
                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // Writes the end value explicitly, which also covers a sequence that holds only 0.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        // Re-utilize the decay sequence logic
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            // Builds the shrinking values shown by CountWinAmount, each for 0.08 seconds.
            List<int> values = new List<int>();
            float current = startAmount;
            // Example: 10 gives 10, 6.67 to 7, 4.44 to 4, 2.96 to 3, 1.98 to 2, 1.32 to 1, then
            // 0.88 ends the loop, so the result is [10, 7, 4, 3, 2, 1, 0]. A start of 0 or below
            // gives just [0].
            while (current >= minValue)
            {
                int roundedValue = Mathf.RoundToInt(current);
                // Skips a rounded value that equals the one just added, so no digit repeats back
                // to back.
                if (values.Count == 0 || values[values.Count - 1] != roundedValue)
                {
                    values.Add(roundedValue);
                }
                current *= decayFactor;
            }
            values.Add(0);
            return values;
        }

        /// <summary>
        /// JsonUtility serializes these public fields by name, so the field names become the JSON
        /// keys of the request body.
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
        /// Filled by JsonUtility.FromJson. Fields missing from the response keep their default
        /// values.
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
    }
}
