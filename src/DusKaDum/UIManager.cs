/*
 * Drives the betting screen's controls and win display. Start hides every panel and wires each
 * open and close button. It then shows either the claim controls or the take-win button, depending
 * on whether a printer is enabled, and lets the device type override the claim controls. Bet,
 * double, rebet and clear clicks go to BetManager, while win values come from ApiHandler and are
 * written to two texts, the main total and its popup copy. Without a printer, a pending win keeps
 * the bet controls locked and the take button live; taking it or an all-claim request clears bets,
 * zeroes the display and unlocks betting.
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

namespace DusKaDum
{
    /// <summary>
    /// Only one instance is kept: Awake stores the first in Instance and destroys any later copy,
    /// so other scripts such as WinAnimation read this component's public fields through Instance.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Chooses where the close button leads: true loads m_MainMenuSceneName, false maps the
        /// current scene name to a partner scene.
        /// </summary>
        public bool isExe;
        public TextMeshProUGUI m_TotalBetPlaced;

        public WinAnimation winAnimation;
        public PrintTicket_DusKaDum printTicket;
        public AdvanceDraw advanceDraw;

        // Cancel Ticket, Reprint Ticket, Account, Result Panel, Claim
        public CancelTicket cancelTicket;

        public ClaimInputManager claimInputManager;

        /// <summary>
        /// Last win value read in SetTotalWinAmountValue; its sign decides whether the take button
        /// is enabled and whether bets are cleared.
        /// </summary>
        private float winAmount;
        public TextMeshProUGUI m_TimerText;
        public Button m_BetButton;
        public Button m_DoubleButton;
        public Button m_RebetButton;
        public Button m_ClearButton;
        public Button m_CloseButton;
        public Button m_InfoButton;
        public Button m_InfoCloseButton;
        /// <summary>
        /// Bet buttons toggled together with the bet, double, rebet and clear buttons by
        /// SetButtonInteractable.
        /// </summary>
        public Button[] m_BetableButtons;
        /// <summary>
        /// Shown only in printer mode, along with the claim field and button and the reprint
        /// button.
        /// </summary>
        public GameObject m_BarCodeText;

        [Header("Take Win PopUp")]
        public Button m_TakeButton;
        public GameObject m_TakeWinPopUp;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;
        /// <summary>
        /// Popup copy of m_TotalWinAmount; the writers below set both together, except the take
        /// button's fallback when the main text does not parse.
        /// </summary>
        public TextMeshProUGUI m_TotalWinAmount_Popup;

        public GameObject m_NotEnoughCoins;
        public string m_LoginPage = "Login_E";
        public GameObject m_InfoPanel;
        public string m_MainMenuSceneName = "MainMenu";

        [Header("Advance Draw")]
        public Button m_AdvanceDrawButton;
        public Button m_AdvanceDrawCloseButton;
        public GameObject m_AdvanceDrawPanel;
        [HideInInspector]
        public int advanceDrawTotal;

        [Header("Cancel Ticket")]
        public Button m_CancelTicketButton;
        public Button m_CancelTicketCloseButton;
        public GameObject m_CancelTicketPanel;

        [Header("Reprint Ticket")]
        public Button m_ReprintTicketButton;
        public Button m_ReprintTicketCloseButton;
        public GameObject m_ReprintTicketPanel;

        [Header("Account Panel")]
        public Button m_AccountButton;
        public Button m_AccountCloseButton;
        public GameObject m_AccountPanel;

        [Header("Result Panel")]
        public Button m_ResultButton;
        public Button m_ResultCloseButton;
        public GameObject m_ResultPanel;

        [Header("Info Panel")]
        public InfoPanel infoPanel;

        public Button m_InfoPanelButton;
        public Button m_InfoPanelCloseButton;

        [Header("Date Pickers")]
        public DatePicker[] datePicker;
        public DatePicker m_FromHistoryDatePicker;
        public DatePicker m_ToHistoryDatePicker;
        public DatePicker m_FromReportDatePicker;
        public DatePicker m_ToReportDatePicker;
        /// <summary>
        /// True while the home-claim blink loop should keep running; it also keeps GlowHomeClaim
        /// from starting a second loop.
        /// </summary>
        private bool homeClaimGlowBlink = false;
        /// <summary>
        /// Seconds the blink loop waits between checks of homeClaimGlowBlink.
        /// </summary>
        private float blinkInterval = 0.3f;

        #endregion

        // Singleton instance
        public static UIManager Instance { get; private set; }

        // Awake is called when the script instance is being loaded
        void Awake()
        {
            // Check if an instance already exists
            if (Instance == null)
            {
                // Set this instance as the singleton instance
                Instance = this;
            }
            else
            {
                // If an instance already exists, destroy this one
                Destroy(gameObject);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            Application.targetFrameRate = 60;
            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(value: false);
            }
            infoPanel.gameObject.SetActive(false);
            // --- Listener for button press ---
            m_InfoPanelButton.onClick.AddListener(
                () =>
                {
                    infoPanel.gameObject.SetActive(true);
                });
            // --- Listener for button press ---
            m_InfoPanelCloseButton.onClick.AddListener(
                () =>
                {
                    infoPanel.gameObject.SetActive(false);
                });
            // Every panel starts hidden, so only the button listeners below open them.
            m_NotEnoughCoins.SetActive(value: false);
            m_InfoPanel.SetActive(value: false);
            m_AdvanceDrawPanel.SetActive(value: false);
            m_CancelTicketPanel.SetActive(value: false);
            m_ReprintTicketPanel.SetActive(value: false);
            m_AccountPanel.SetActive(value: false);
            m_ResultPanel.SetActive(value: false);

            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);

            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            m_InfoButton.onClick.AddListener(InfoButton);

            // Closing shrinks the info panel with an ease-in-back over 0.5 s and deactivates it
            // only when the tween completes, so it stays visible while shrinking.
            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoPanel.transform
                    .DOScale(Vector3.zero, 0.5f)
                    .SetEase(Ease.InBack)
                    .OnComplete(() =>
                    {
                        m_InfoPanel.SetActive(false);
                    });
            });



            // Each open and close pair below only toggles the panel's active state, with no
            // animation.
            m_AdvanceDrawButton.onClick.AddListener(() =>
            {
                m_AdvanceDrawPanel.SetActive(true);
            });
            m_AdvanceDrawCloseButton.onClick.AddListener(() =>
            {
                m_AdvanceDrawPanel.SetActive(false);
            });

            m_CancelTicketButton.onClick.AddListener(() =>
            {
                m_CancelTicketPanel.SetActive(true);
            });
            m_CancelTicketCloseButton.onClick.AddListener(() =>
            {
                m_CancelTicketPanel.SetActive(false);
            });

            m_ReprintTicketButton.onClick.AddListener(() =>
            {
                m_ReprintTicketPanel.SetActive(true);
            });
            m_ReprintTicketCloseButton.onClick.AddListener(() =>
            {
                m_ReprintTicketPanel.SetActive(false);
            });


            m_AccountButton.onClick.AddListener(() =>
            {
                m_AccountPanel.SetActive(true);
            });
            m_AccountCloseButton.onClick.AddListener(() =>
            {
                m_AccountPanel.SetActive(false);
            });

            m_ResultButton.onClick.AddListener(() =>
            {
                m_ResultPanel.SetActive(true);
            });

            m_ResultCloseButton.onClick.AddListener(() =>
            {
                m_ResultPanel.SetActive(false);
            });

            // Printer mode shows the claim field and button, the barcode text and the reprint
            // button and hides the take button; without a printer it is the other way round.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                claimInputManager.claimButton.gameObject.SetActive(true);
                claimInputManager.claimInputField.gameObject.SetActive(true);
                m_BarCodeText.SetActive(true);
                m_ReprintTicketButton.gameObject.SetActive(true);
                m_TakeButton.gameObject.SetActive(false);
            }
            else
            {
                m_TakeButton.gameObject.SetActive(true);
                m_ReprintTicketButton.gameObject.SetActive(false);
                m_BarCodeText.SetActive(false);
                claimInputManager.claimButton.gameObject.SetActive(false);
                claimInputManager.claimInputField.gameObject.SetActive(false);
            }

            // Runs after the printer choice, so the device type decides the claim field and
            // button: mobile hides them even with a printer, and desktop shows them even without
            // one.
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
        /// Clears the blink flag first; the blink loop then exits after its current wait.
        /// </summary>
        public void OnAllClaimHomeButtonClciked()
        {
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }

        /// <summary>
        /// Printer mode only refreshes the displayed amounts; otherwise a positive win locks
        /// betting, enables the take button, refreshes the draw balance and opens the take-win
        /// popup.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
                return;
            }
            if (ApiHandler.Instance.GetWinAmountValue() > 0f)
            {
                print("Previous Win Value");
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_TotalWinAmount_Popup.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_TakeButton.interactable = true;
                // Betting stays locked until the win is taken or claimed, both of which call
                // SetButtonInteractable(true).
                SetButtonInteractable(false);
                ApiHandler.Instance.FetchDrawBalance();
                m_TakeWinPopUp.SetActive(true);
            }
            else
            {
                Debug.LogError("No Previous Win Value Claimed");
                // A zero or negative win leaves nothing to take, so the take button is disabled
                // and the popup hidden, while the bet controls keep their state.
                m_TakeButton.interactable = false;
                m_TakeWinPopUp.SetActive(false);
            }
        }

        public void SetTotalBetPlacedValue()
        {
            // The display multiplies by the draw count: a total of 50 with advanceDrawTotal 3
            // shows 150, and with 0 it shows 50.
            if (advanceDrawTotal >= 1)
            {
                m_TotalBetPlaced.text = (BetManager.Instance.GetTotalBetAmount() * advanceDrawTotal).ToString();
            }
            else
            {
                m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
            }
        }

        public void RotateWheel()
        {
            winAnimation.BraleTraAnimation();
        }

        /// <summary>
        /// Scale is reset to zero before activation, so the 0.5 s ease-out-back tween grows the
        /// panel from nothing on every open.
        /// </summary>
        public void InfoButton()
        {
            // Prepare for grow animation
            m_InfoPanel.transform.localScale = Vector3.zero;
            m_InfoPanel.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_InfoPanel.SetActive(true);
        }

        public void ShowNotEnoughCoins()
        {
            StartCoroutine(ShowAndHideNotEnoughCoins());
        }

        /// <summary>
        /// Shows the popup for 2 s in total, including the 0.5 s grow, then shrinks it over 0.5 s
        /// and deactivates it when the shrink completes.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            // Prepare for grow animation
            m_NotEnoughCoins.transform.localScale = Vector3.zero;
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(value: true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.transform
                .DOScale(Vector3.zero, 0.5f)
                .SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    m_NotEnoughCoins.SetActive(false);
                });
        }

        /// <summary>
        /// Reads the current win from ApiHandler and writes it to both win texts; printer mode also
        /// shows the played amount as the bet total, otherwise the take button and bet controls
        /// follow the win's sign.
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
                // With no win, the placed bets are dropped without refunding coins.
                if (winAmount == 0)
                {
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                }
                // A positive win only enables the take button, so the bet controls stay locked if
                // CheckPreviousWinnValue locked them; a zero or negative win reopens betting.
                if (winAmount > 0)
                {
                    m_TakeButton.interactable = true;
                }
                else
                {
                    SetButtonInteractable(true);
                    m_TakeButton.interactable = false;
                }
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalWinAmount_Popup.text = winAmount.ToString();
            }
        }

        /// <summary>
        /// Collects a displayed win without a printer: it drops bets, counts the display down to 0,
        /// asks ApiHandler to claim the temporary win, then unlocks betting and closes the popup.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            // Smooth transition from current amount to 0
            if (float.TryParse(m_TotalWinAmount.text, out float currentAmount))
            {
                AnimateWinAmount(currentAmount, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }
            // The claim is requested without waiting for the animation, which keeps running in its
            // own coroutine.
            ApiHandler.Instance.ClaimTempWinAmount();
            SetButtonInteractable(true);
            m_TakeWinPopUp.SetActive(value: false);
            m_TakeButton.interactable = false;
        }

        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            Button[] betableButtons = m_BetableButtons;
            foreach (Button obj in betableButtons)
            {
                obj.interactable = value;
            }
        }

        /// <summary>
        /// Clears any leftover win display, enables rebet, then hands the bets to BetManager,
        /// telling it whether an advance draw is selected; a missing advanceDraw counts as a normal
        /// draw.
        /// </summary>
        private void OnBetButtonClicked()
        {
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }
            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            print("Bet Button Clicked Print the Ticket");
            if (advanceDraw != null && advanceDraw.IsAnyAdvanceDrawSelected())
            {
                Debug.LogError("Advance Draw");
                BetManager.Instance.CheckPlayerPlacedBets(true);
            }
            else
            {
                Debug.LogError("Normal Draw");
                BetManager.Instance.CheckPlayerPlacedBets(false);
            }
        }

        /// <summary>
        /// With isExe false only two scene names are mapped; from any other scene the button plays
        /// its sound and loads nothing.
        /// </summary>
        private void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            if (isExe)
            {
                SceneManager.LoadScene(m_MainMenuSceneName);
            }
            else
            {
                string currentScene = SceneManager.GetActiveScene().name;
                Debug.Log("Current Scene: " + currentScene);
                if (currentScene == "DusKaDam_T")
                {
                    SceneManager.LoadScene("BraleTra_T");
                }
                if (currentScene == "DusKaDam_M")
                {
                    SceneManager.LoadScene("BraleTra_M");
                }
            }
        }

        private void OnDoubleButtonClicked()
        {
            // Proceeds only when the balance is at least the current total bet: 40 coins with 50
            // bet shows the not-enough-coins popup and leaves the bets unchanged.
            if (PlayerData.Instance.GetTotalCoins() >= BetManager.Instance.GetTotalBetAmount())
            {
                SoundManager.Instance.PlayButtonClickSound();
                BetManager.Instance.DoubleBet();
            }
            else
            {
                Debug.Log("Not enough coins Double Wala!");
                UIManager.Instance.ShowNotEnoughCoins();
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

        /// <summary>
        /// Starts the blink loop at most once while the flag stays true; repeated calls are
        /// ignored.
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

        /// <summary>
        /// Loops every blinkInterval seconds until StopGlowHomeClaim clears the flag, which is read
        /// only after each wait.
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
        /// Posts the user id from PlayerPrefs and the game id as JSON to the all-claim endpoint;
        /// whatever the outcome, both win texts are then zeroed and the player balance refreshed.
        /// </summary>
        private IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";

            AllClaimRequest requestData = new AllClaimRequest(userId, ApiHandler.Instance.m_gameId);

            string jsonData = JsonUtility.ToJson(requestData);

            // The using block disposes the request and its handlers once the coroutine leaves it,
            // after the final balance refresh.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                // Yielding lets frames keep running until the request completes or fails.
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);

                    // Parse Response
                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");

                        // Without a printer, a claim while a win waits for Take releases the bet
                        // controls just as the take button does.
                        if (!ApiHandler.Instance.isPrinterEnabled && m_TakeButton.interactable)
                        {
                            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                            SetButtonInteractable(true);
                            m_TakeWinPopUp.SetActive(false);
                            m_TakeButton.interactable = false;
                        }

                        // A null claimDetails is replaced with an empty array, so the logging loop
                        // is simply skipped.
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
                // Reached after success, a server refusal or a network error alike, so the display
                // shows 0 even when nothing was claimed.
                m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        #region StoreWinValueAndAnimateText
        /// <summary>
        /// Handle of the running counter, kept so that a new animation stops the old one before
        /// both write the same texts.
        /// </summary>
        private Coroutine winAmountCoroutine;
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null) StopCoroutine(winAmountCoroutine);
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // For a target of 10 the sequence is 10, 7, 4, 3, 2, 1, 0; counting down plays it as
            // is, counting up reverses it to start at 0, and at 0.08 s per step it takes about
            // 0.56 s.
            List<int> decayingValues = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), 0.66666666666667f, 1);
            if (!countDown) decayingValues.Reverse();

            foreach (int value in decayingValues)
            {
                m_TotalWinAmount.text = value.ToString();
                m_TotalWinAmount_Popup.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // Sets the end value explicitly: 0 when counting down, otherwise the rounded target.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
            m_TotalWinAmount_Popup.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        // Method to generate decaying number series
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.666666666666667f, int minValue = 1)
        {
            // Multiplies by decayFactor until the value falls below minValue, rounding each step;
            // a start below minValue, such as 0, yields just [0].
            List<int> sequence = new List<int>();
            float currentValue = startAmount;

            while (currentValue >= minValue)
            {
                int intValue = Mathf.RoundToInt(currentValue);
                // Skips consecutive repeats, so the display never shows the same number twice in a
                // row.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != intValue)
                {
                    sequence.Add(intValue);
                }
                currentValue *= decayFactor; // Apply decay logic
            }

            // Zero is appended after the loop because values below minValue never enter it.
            sequence.Add(0); // Ensure the sequence ends at zero
            return sequence;
        }

        #endregion

        /// <summary>
        /// JsonUtility maps public fields by name, so userId and gameId become the JSON keys the
        /// endpoint receives.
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
        /// Filled by JsonUtility.FromJson; a field whose name matches no key in the response keeps
        /// its default, so a missing success stays false.
        /// </summary>
        [Serializable]
        public class AllClaimResponse
        {
            public bool success;
            public string message;
            public int totalWinAmount;
            public ClaimDetail[] claimDetails;
        }

        /// <summary>
        /// One claimed ticket in the response; the coroutine logs only ticketid, wonpoints and
        /// drawtime.
        /// </summary>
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
