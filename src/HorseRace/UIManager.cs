/*
 * Drives the horse race betting screen: it wires buttons to BetManager, shows and clears the
 * player's win amount, gates the race animation on whether that win was taken, and posts a
 * claim-all request to the server. Its behaviour forks on ApiHandler.Instance.isPrinterEnabled:
 * with printing, claim and reprint controls are shown and the Take popup stays hidden; without it,
 * a positive win locks the betting buttons until OnTakeButtonClicked claims it. isWinValueClaimed
 * is the flag shared by SetTotalWinAmountValue, CheckPreviousWinnValue, OnTakeButtonClicked and
 * RotateWheel. Displayed amounts animate through a decaying integer sequence, and timed popups run
 * as coroutines that restart when shown again.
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

namespace HorseRace
{

    public class UIManager : MonoBehaviour
    {
        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public HistoryBase_Special m_SpecialHistoryPrefab;
        public InfoPanel infoPanel;
        public BarcodeGenerator_HorseRace barcodeGenerator;
        public ClaimInputManager claimInputManager;
        /// <summary>
        /// True means no win is waiting to be taken; in non-printer mode RotateWheel only starts
        /// the race while it is true, and it is cleared whenever a positive win is loaded.
        /// </summary>
        public bool isWinValueClaimed = true;
        public TextMeshProUGUI m_TotalBetPlaced;

        [SerializeField] private TextMeshProUGUI dateInputField;

        /// <summary>
        /// Last win value read from ApiHandler in SetTotalWinAmountValue; ShowBoosterPopUp reads
        /// its own local copy instead.
        /// </summary>
        private float winAmount;

        public HorseRaceSpineAnimController m_horseRaceSpineAnimController;
        public GameObject m_HorseAnimGameObject;
        public TextMeshProUGUI m_TimerText;
        [SerializeField] Button m_BetButton;
        [SerializeField] Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] Button m_ClearButton;
        [SerializeField] Button m_CloseButton;
        [SerializeField] Button m_CloseButton2;
        [SerializeField] Button m_InfoButton;
        [SerializeField] Button m_InfoCloseButton;
        /// <summary>
        /// Every button here is enabled or disabled together with the main bet controls by
        /// SetButtonInteractable.
        /// </summary>
        public Button[] m_BetableButtons;
        public Button[] m_BetAmount;
        public Button m_2BetButton;
        public Button m_4BetButton;
        public Button m_8BetButton;
        public Button m_10BetButton;

        [SerializeField] private GameObject m_NotEnoughCoins;
        [SerializeField] GameObject m_InfoPanel;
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

        [Header("Booster PopUp")]
        public GameObject m_BoosterPopUp;
        public float m_BoosterPopUpDuration = 3f;
        public TextMeshProUGUI m_BoosterPopUpText;
        /// <summary>
        /// Handle of the running booster popup coroutine, null when none is showing, kept so a new
        /// popup can cancel the old timer.
        /// </summary>
        private Coroutine boosterPopUpCoroutine;







        private Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();

        public static UIManager Instance { get; private set; }
        /// <summary>
        /// Unlike SoundManager this singleton is not kept across scene loads; once its scene
        /// unloads, Unity's null check treats the destroyed Instance as null, so the next scene's
        /// UIManager can take its place.
        /// </summary>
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
        }
        void Start()
        {
            Application.targetFrameRate = 60;

            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }

            // Local date as yyyy-MM-dd with zero-padded month and day, written into the date field
            // only when one is assigned.
            string today = DateTime.Now.ToString("yyyy-MM-dd");

            if (dateInputField)
            {
                dateInputField.text = today;
            }


            m_NotEnoughCoins.SetActive(false);
            m_InfoPanel.SetActive(false);
            m_HorseAnimGameObject.SetActive(false);

            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            m_CloseButton2.onClick.AddListener(OnCloseButtonClicked);

            m_InfoButton.onClick.AddListener(InfoButton);

            // Each quick-bet button passes its fixed count to BetManager.PlaceRandomBets; the
            // lambdas read BetManager.Instance at click time, not during Start.
            m_2BetButton.onClick.AddListener(() => BetManager.Instance.PlaceRandomBets(2));
            m_4BetButton.onClick.AddListener(() => BetManager.Instance.PlaceRandomBets(4));
            m_8BetButton.onClick.AddListener(() => BetManager.Instance.PlaceRandomBets(8));
            m_10BetButton.onClick.AddListener(() => BetManager.Instance.PlaceRandomBets(10));

            // Closing the info panel also hides every picker in datePicker, so no calendar stays
            // open once the panel is gone.
            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);

                foreach (DatePicker picker in datePicker)
                {
                    picker.Hide();
                }

            });

            // Printer mode shows the claim input and the info panel's claim and reprint buttons
            // and hides Take; the else branch does the reverse and labels the bet button
            // differently.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                claimInputManager.claimButton.gameObject.SetActive(true);
                claimInputManager.claimInputField.gameObject.SetActive(true);
                infoPanel.CalimTicketButton.gameObject.SetActive(true);
                infoPanel.ReprintButton.gameObject.SetActive(true);
                m_TakeButton.gameObject.SetActive(false);

                m_BetButton.GetComponentInChildren<TextMeshProUGUI>().text = "BET";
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



            // Runs after the printer branch, so MobileBuild or DesktopBuild has the last word on
            // the claim field and claim button: desktop shows them even with printing off, mobile
            // hides them even with it on.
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
            // Clearing the blink flag first lets HomeClaimBlinkCoroutine end at its next check
            // while the claim request is sent.
            StopGlowHomeClaim();
            OnAllClaimButtonClicked();
        }

        public void CheckPreviousWinnValue()
        {
            // Printer mode defers to SetTotalWinAmountValue, which in that mode only updates the
            // displayed amounts.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
            }
            else
            {
                // A positive stored win fills both amount labels, opens the Take popup and locks
                // betting until OnTakeButtonClicked claims it.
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
            // In printer mode the race always plays; otherwise only when no win is waiting, and
            // the else branch leaves m_HorseAnimGameObject as it was.
            if (isWinValueClaimed || ApiHandler.Instance.isPrinterEnabled)
            {
                Debug.LogError("ROTATION FOR THIS TIME!");

                m_HorseAnimGameObject.SetActive(true);
                m_horseRaceSpineAnimController.PlayTargetAnimation();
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
            // Each call starts its own two-second show-and-hide without cancelling earlier ones,
            // so the first to finish hides the message.
            StartCoroutine(ShowAndHideNotEnoughCoins());
        }

        public void ShowBoosterPopUp(int booster)
        {
            // Multipliers below 2 and a missing popup are ignored, as is a zero or negative win
            // below.
            if(booster < 2 || m_BoosterPopUp == null)
            {
                return;
            }

            var winAmount = ApiHandler.Instance.GetWinAmountValue();

            if(winAmount <= 0)
            {
                return;
            }

            if(m_BoosterPopUpText != null)
            {
                // With booster 3 and a win of 150 the text shows BONUS, 3X and Amount - 150 on
                // three lines.
                m_BoosterPopUpText.text = $"BONUS\n{booster}X\nAmount - {winAmount}";
            }

            // Stopping the previous coroutine restarts the full duration instead of letting the
            // old timer hide the new popup early.
            if (boosterPopUpCoroutine != null)
                StopCoroutine(boosterPopUpCoroutine);

            boosterPopUpCoroutine = StartCoroutine(BoosterPopUpCoroutine());
        }

        private IEnumerator BoosterPopUpCoroutine()
        {
            m_BoosterPopUp.SetActive(true);

            // Guarded because SoundManager.Instance stays null until a SoundManager has run Awake.
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlayBoosterWinSound();
            }

            yield return new WaitForSeconds(m_BoosterPopUpDuration);

            m_BoosterPopUp.SetActive(false);
            boosterPopUpCoroutine = null;
        }

        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.SetActive(false);
        }
        /// <summary>
        /// Refreshes the win display from ApiHandler after a result; in non-printer mode the value
        /// also decides whether betting unlocks or the Take path begins.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();

            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalWinAmount_Popup.text = winAmount.ToString();

                // Printer mode puts the server's play amount in the total-bet label rather than
                // BetManager's total.
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
            }
            else
            {
                // Only an exact zero clears bets here; a negative value skips this step but still
                // falls into the else branch that re-enables betting.
                if (winAmount == 0)
                {
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                }

                if (winAmount > 0)
                {
                    // A positive win starts the claim glow, enables Take and marks the win
                    // unclaimed, which keeps RotateWheel from starting the race.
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
        /// Toggles bet, double, rebet, clear and every betable button together; Take is managed
        /// separately by each caller.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;

            foreach (Button b in m_BetableButtons)
            {
                b.interactable = value;
            }
        }


        private void OnBetButtonClicked()
        {
            // The shown win resets to 0 before the empty-bet check, so it clears even when nothing
            // is submitted.
            if(m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }

            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                return;
            }

            // Rebet becomes available only after a non-empty bet has been submitted.
            m_RebetButton.interactable = true;
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.CheckPlayerPlacedBets();

            if (!ApiHandler.Instance.isPrinterEnabled)
            {
                // Without a printer, betting stays locked after submitting until
                // SetTotalWinAmountValue or OnTakeButtonClicked calls SetButtonInteractable(true).
                SetButtonInteractable(false);
            }
        }

        /// <summary>
        /// JsonUtility writes public fields, so these field names become the JSON keys posted to
        /// allclaimbet.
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
        /// JsonUtility matches reply keys to these field names; unmatched keys are ignored and
        /// absent ones keep default values.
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

        public void OnTakeButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();

            // Bets are cleared without refunding coins before the win is claimed and betting is
            // unlocked.
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // A numeric label counts down to 0; text that does not parse is simply set to 0.
            if (float.TryParse(m_TotalWinAmount.text, out float value))
            {
                AnimateWinAmount(value,true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }

            ApiHandler.Instance.ClaimTempWinAmount();

            SetButtonInteractable(true);

            m_TakeButton.interactable = false;
            m_TakeWinPopUp.SetActive(false);
            isWinValueClaimed = true;
        }

        private void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            SceneManager.LoadScene("MainMenu");
        }

        private void OnDoubleButtonClicked()
        {

            // Doubling is refused while coins are below the current total bet, showing the
            // not-enough-coins message instead.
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
            // Returns null for a key with no stored sprite instead of throwing.
            return cardTypeSprites.TryGetValue(key, out var value) ? value : null;
        }

        public Sprite GetCardNameSprite(string key)
        {
            return cardNameSprites.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// Set by GlowHomeClaim and cleared by StopGlowHomeClaim; GlowHomeClaim only starts a new
        /// coroutine while it is false.
        /// </summary>
        private bool homeClaimGlowBlink = false;
        private float blinkInterval = 0.3f; // Time between blinks

        public void GlowHomeClaim()
        {
            if(!homeClaimGlowBlink)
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
            // Wakes every blinkInterval seconds and ends at the first check after
            // homeClaimGlowBlink turns false.
            while (homeClaimGlowBlink)
            {

                yield return new WaitForSeconds(blinkInterval);
            }
        }

        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        private IEnumerator AllClaimCoroutine()
        {
            // The body is a JSON object with userId from the user_id preference and gameId from
            // the info panel.
            string userId = PlayerPrefs.GetString("user_id");

            string url = ApiHandler.Instance.m_BaseUrl + "/api/app/allclaimbet";

            AllClaimRequest requestData = new AllClaimRequest(userId, infoPanel.gameId);
            string jsonData = JsonUtility.ToJson(requestData);

            // The using block disposes the request when the coroutine leaves it, on success and
            // error alike.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);
                    AllClaimResponse claimResponse = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    if (claimResponse.success)
                    {
                        Debug.Log("🎉 " + claimResponse.message);
                        Debug.Log($"Total Win Amount: {claimResponse.totalWinAmount}");

                        // A reply without claimDetails falls back to an empty array so the loop
                        // can still run.
                        foreach (var claim in claimResponse.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ " + claimResponse.message);
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);
                }
            }

            // These resets and the balance refresh run after every request, whether it succeeded,
            // was refused or failed.
            m_TotalWinAmount.text = "0";
            PlayerData.Instance.SetPlayerBalance();
            m_TotalWinAmount_Popup.text = "0";
        }

        private Coroutine winAmountCoroutine;
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // Cancelling a running count keeps two animations from writing m_TotalWinAmount at
            // once.
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// Shows each value of the decay sequence 0.08 seconds apart, high to low when countDown is
        /// set and reversed to climb from 0 otherwise; a target of 100 gives 13 steps, about 1.04
        /// seconds.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> decaySequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
            {
                decaySequence.Reverse();
            }

            foreach (int value in decaySequence)
            {
                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f); // Adjust speed as needed
            }

            // For a target of 0 or less the sequence is only 0, so an upward count still ends on
            // the rounded target through this line.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString(); // Ensures final value is correct
        }

        /// <summary>
        /// Multiplies by two thirds until the value drops below minValue, rounding each step and
        /// appending 0: from 100 it yields 100, 67, 44, 30, 20, 13, 9, 6, 4, 3, 2, 1, 0, and a
        /// start below minValue yields only 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            for (float amount = startAmount; amount >= minValue; amount *= decayFactor)
            {
                int roundedAmount = Mathf.RoundToInt(amount);

                // Skips a rounded value equal to the last one, which can occur when decayFactor is
                // close to 1.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != roundedAmount)
                    sequence.Add(roundedAmount);
            }

            sequence.Add(0);

            return sequence;
        }
    }
}
