/*
 * Drives the betting scene's UI. It wires the buttons in Start, opens and closes panels, shows bet
 * and win totals taken from BetManager and ApiHandler, counts win amounts up or down, and scrolls
 * a marquee message. ApiHandler.isPrinterEnabled chooses between a printer workflow that uses a
 * claim field and a workflow that uses a Take button. In the Take workflow, a positive win sets
 * isWinValueClaimed to false and locks the bet buttons until OnTakeButtonClicked claims it, and
 * RotateWheel refuses to run while that flag is false.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UI.Dates;

namespace BraleTra
{
    public class UIManager : MonoBehaviour
    {
        // Singleton instance
        public static UIManager Instance { get; private set; }

        /// <summary>
        /// Scene loaded by both close buttons.
        /// </summary>
        public string menuScene = "Menu_M";
        public string loginScene = "Menu_E";

        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public AdvanceDraw advanceDraw; // Reference to the AdvanceDraw script
        public GameObject LoadingObject;
        public InfoPanel infoPanel;
        public BarcodeGenerator_12Fruit barcodeGenerator;
        public ClaimInputManager claimInputManager;


        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalBetPlaced_2;
        public TextMeshProUGUI m_CurrentDate;
        [SerializeField] private TextMeshProUGUI dateInputField;
        public float m_ScrollSpeed = 100f;
        /// <summary>
        /// With the defaults the marquee travels 600 units, from 300 to -300. At m_ScrollSpeed 100,
        /// one pass takes 6 seconds.
        /// </summary>
        public float m_StartOffset = 300f;  // Starting position off-screen to the right
        public float m_EndOffset = -300f;   // Ending position off-screen to the left

        /// <summary>
        /// Starts true so the wheel can turn before any win has been recorded.
        /// </summary>
        [HideInInspector] public bool isWinValueClaimed = true;

        private float winAmount;
        public WinAnimation m_WinAnimation;
        public TextMeshProUGUI m_TimerText;

        Dictionary<string, Sprite> cardNameSprites = new Dictionary<string, Sprite>();
        Dictionary<string, Sprite> cardTypeSprites = new Dictionary<string, Sprite>();

        public Button m_RebetButton;
        [SerializeField] private Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] private Button m_CloseButton2;
        [SerializeField] private Button m_InfoButton;
        [SerializeField] private Button m_InfoCloseButton;
        public Button[] m_BetableButtons;

        [Header("Not Enough Coins & Info Panel")]
        [SerializeField] private GameObject m_NotEnoughCoins;
        [SerializeField] private GameObject m_InfoPanel;
        [SerializeField] private Button m_RemoveButton;
        [HideInInspector] public bool isRemoveMode = false;  // Track remove mode

        /// <summary>
        /// Multiplier for the displayed bet total; a value of 0 or 1 shows the plain total.
        /// </summary>
        [HideInInspector] public int advanceDrawTotal = 0; // Track total advance draw selections
        public Button m_AllCalimHomeTicketsButton;
        public GameObject m_AllCalimHomeTicketGlow;

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount;

        [Header("Marquee Text Message Box")]
        public RectTransform m_MarqueeTextmessageBox;

        [Header("Date Pickers")]
        public DatePicker[] datePicker; // Reference to the date picker script
        public DatePicker m_FromHistoryDatePicker;
        public DatePicker m_ToHistoryDatePicker;
        public DatePicker m_FromReportDatePicker;
        public DatePicker m_ToReportDatePicker;

        [Header("CancelReprint")]
        public Button m_CancelReprintSectionButton;
        public Button m_CancelReprintSectionCloseButton;
        public Button m_CancelReprintSectionCloseButton2;
        public GameObject m_CancelReprintParent;
        public GameObject m_CancelReprintSection;
        public Button m_CancelButton;
        public Button m_CancelPanelClose;
        public Button m_CancelPanelClose2;
        public GameObject m_CancelPanel;
        public Button m_ReprintButton;
        public Button m_ReprintPanelClose;
        public Button m_ReprintPanelClose2;
        public GameObject m_ReprintPanel;

        [Header("Results Panel")]
        public Button m_ResultsPanelButton;
        public Button m_ResultsPanelCloseButton;
        public Button m_ResultsPanelClose2Button;
        public GameObject m_ResultsPanel;

        [Header("Account Panel")]
        public Button m_AccountButton;
        public Button m_AccountCloseButton;
        public Button m_AccountCloseButton2;
        public GameObject m_AccountPanel;

        [Header("Info Panel REPRINT")]
        public Button m_InfoReprintButton;
        public Button m_InfoReprintButtonClose;
        public Button m_InfoReprintButtonClose2;
        public GameObject ReprintMainParent;
        public GameObject ReprintPanel;

        void Awake()
        {
            // There is no DontDestroyOnLoad here, so the instance goes with its scene. Under
            // Unity's equality operator a destroyed instance compares equal to null, which lets
            // the next scene's copy take over.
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
            // Puts the marquee at its starting x before the first Update moves it.
            ResetPosition();
            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }

            // Display current date in dd-MM-yyyy format only
            m_CurrentDate.text = DateTime.Now.ToString("dd-MM-yyyy");

            Application.targetFrameRate = 60;

            // The input field gets the year-first yyyy-MM-dd form, unlike the day-first date in
            // the header above.
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            if (dateInputField)
            {
                dateInputField.text = today;
            }

            // Both notices start hidden; the not-enough-coins notice is shown only through
            // ShowNotEnoughCoins.
            m_NotEnoughCoins.SetActive(false);
            m_InfoPanel.SetActive(false);

            // Start runs once per component, so each listener here is added only once.
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            if (m_RemoveButton != null)
            {
                m_RemoveButton.onClick.AddListener(ToggleRemoveMode);
            }
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            m_CloseButton2.onClick.AddListener(OnCloseButtonClicked);
            m_InfoButton.onClick.AddListener(InfoButton);
            m_AllCalimHomeTicketGlow.SetActive(false);

            LoadingObject.SetActive(false);

            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);
                foreach (DatePicker datePicker2 in datePicker)
                {
                    datePicker2.Hide();
                }
            });

            // The two reprint close buttons are wired only when the open button is assigned.
            if (m_InfoReprintButton != null)
            {
                m_InfoReprintButton.onClick.AddListener(() =>
                {
                    ReprintMainParent.SetActive(true);
                    ReprintPanel.SetActive(true);
                });

                m_InfoReprintButtonClose.onClick.AddListener(() =>
                {
                    // In printer mode these close buttons do nothing, and the reprint panel stays
                    // open.
                    if (ApiHandler.Instance.isPrinterEnabled == true)
                    {
                        return;
                    }
                    ReprintMainParent.SetActive(false);
                    ReprintPanel.SetActive(false);
                });
                m_InfoReprintButtonClose2.onClick.AddListener(() =>
                {
                    if (ApiHandler.Instance.isPrinterEnabled == true)
                    {
                        return;
                    }
                    ReprintMainParent.SetActive(false);
                    ReprintPanel.SetActive(false);
                });
            }

            // Printer mode shows the claim field and claim button, hides Take, and relabels Bet
            // "Buy(F6)". Otherwise the reverse applies.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                claimInputManager.claimButton.gameObject.SetActive(true);
                claimInputManager.claimInputField.gameObject.SetActive(true);
                m_TakeButton.gameObject.SetActive(false);
                m_BetButton.GetComponentInChildren<TextMeshProUGUI>().text = "Buy(F6)";
            }
            else
            {
                m_TakeButton.gameObject.SetActive(true);
                m_BetButton.GetComponentInChildren<TextMeshProUGUI>().text = "Bet";
                claimInputManager.claimButton.gameObject.SetActive(false);
                claimInputManager.claimInputField.gameObject.SetActive(false);
            }

            m_AccountPanel.SetActive(false);

            m_CancelReprintSectionButton.onClick.AddListener(() =>
            {
                m_CancelReprintSection.SetActive(true);
                m_CancelReprintParent.SetActive(true);
            });
            m_CancelReprintSectionCloseButton.onClick.AddListener(() =>
            {
                m_CancelReprintParent.SetActive(false);
                m_CancelReprintSection.SetActive(false);

            });
            m_CancelReprintSectionCloseButton2.onClick.AddListener(() =>
            {
                m_CancelReprintParent.SetActive(false);
                m_CancelReprintSection.SetActive(false);

            });
            m_CancelButton.onClick.AddListener(() =>
            {
                m_CancelPanel.SetActive(true);
            });
            m_CancelPanelClose.onClick.AddListener(() =>
            {
                m_CancelPanel.SetActive(false);
            });
            m_CancelPanelClose2.onClick.AddListener(() =>
            {
                m_CancelPanel.SetActive(false);
            });
            m_ReprintButton.onClick.AddListener(() =>
            {
                m_ReprintPanel.SetActive(true);
            });
            m_ReprintPanelClose.onClick.AddListener(() =>
            {
                m_ReprintPanel.SetActive(false);
            });
            m_ReprintPanelClose2.onClick.AddListener(() =>
            {
                m_ReprintPanel.SetActive(false);
            });
            m_ResultsPanelButton.onClick.AddListener(() =>
            {
                m_ResultsPanel.SetActive(true);
            });
            m_ResultsPanelCloseButton.onClick.AddListener(() =>
            {
                m_ResultsPanel.SetActive(false);
            });
            m_ResultsPanelClose2Button.onClick.AddListener(() =>
            {
                m_ResultsPanel.SetActive(false);
            });
            m_AccountButton.onClick.AddListener(() =>
            {
                m_AccountPanel.SetActive(true);
            });
            m_AccountCloseButton.onClick.AddListener(() =>
            {
                m_AccountPanel.SetActive(false);
            });
            m_AccountCloseButton2.onClick.AddListener(() =>
            {
                m_AccountPanel.SetActive(false);
            });

        }

        /// <summary>
        /// Overrides the claim controls set in Start: it hides and disables the claim field, hides
        /// the claim button, and shows m_AllCalimHomeTicketsButton. DesktopBuild reverses each of
        /// these.
        /// </summary>
        public void MobileBuild()
        {
            m_AllCalimHomeTicketsButton.gameObject.SetActive(true);
            claimInputManager.claimInputField.interactable = false;
            claimInputManager.claimInputField.gameObject.SetActive(false);
            claimInputManager.claimButton.gameObject.SetActive(false);
        }

        public void DesktopBuild()
        {
            m_AllCalimHomeTicketsButton.gameObject.SetActive(false);
            claimInputManager.claimInputField.interactable = true;
            claimInputManager.claimInputField.gameObject.SetActive(true);
            claimInputManager.claimButton.gameObject.SetActive(true);
        }

        public void CheckPreviousWinnValue()
        {
            // Printer mode only refreshes the displayed amounts: no popup, and no buttons are
            // locked.
            if (ApiHandler.Instance.isPrinterEnabled == true)
            {
                SetTotalWinAmountValue();
                return;
            }
            // A positive stored win from an earlier round locks the bet buttons and opens the Take
            // popup until the player takes it.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                print("Previous Win Value");
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_TakeButton.interactable = true;
                SetButtonInteractable(false);
                isWinValueClaimed = false;

                ApiHandler.Instance.FetchDrawBalance();


                m_TakeWinPopUp.SetActive(true);
            }
            else
            {
                Debug.LogError("No Previous Win Value Claimed");
                // With no win pending, Take is disabled and rotation is allowed again.
                m_TakeButton.interactable = false;
                isWinValueClaimed = true;
                m_TakeWinPopUp.SetActive(false);
            }
        }


        public void ToggleRemoveMode()
        {
            isRemoveMode = !isRemoveMode;
        }

        public void SetTotalBetPlacedValue()
        {
            // Example: a total bet of 50 with advanceDrawTotal 3 shows 150 in both labels.
            if (advanceDrawTotal >= 1)
            {
                float total = BetManager.Instance.GetTotalBetAmount() * advanceDrawTotal;
                m_TotalBetPlaced.text = total.ToString();
                m_TotalBetPlaced_2.text = total.ToString();
            }
            else
            {
                m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
                m_TotalBetPlaced_2.text = BetManager.Instance.GetTotalBetAmount().ToString();
            }
        }

        public void RotateWheel()
        {
            // Rotation is blocked only when a win is still unclaimed outside printer mode.
            if (isWinValueClaimed == false && ApiHandler.Instance.isPrinterEnabled == false)
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                return;
            }
            Debug.LogError("ROTATION FOR THIS TIME!");

            m_WinAnimation.StartWinAnimation();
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
        /// Shows the notice for two seconds of scaled time, then hides it.
        /// </summary>
        IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.SetActive(false);
        }

        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();

            // In printer mode the bet label shows ApiHandler's play amount instead of BetManager's
            // total, and the lock state is left as it is.
            if (ApiHandler.Instance.isPrinterEnabled == true)
            {
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
                return;
            }

            // A zero win ends the round: bets are cleared without returning coins.
            if (winAmount == 0)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }

            // A positive win enables Take but leaves the bet buttons in their current state.
            // OnTakeButtonClicked re-enables them.
            if (winAmount > 0)
            {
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
        }

        /// <summary>
        /// The Take button is not in this set, so callers set it separately.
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

        void OnBetButtonClicked()
        {
            // Any win still shown from the last round is reset to "0" when a new bet is placed.
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount.text = "0";
            }

            // With no chips placed the click does nothing, not even the click sound.
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                m_RebetButton.interactable = true;
                SoundManager.Instance.PlayButtonClickSound();

                // The flag passed to CheckPlayerPlacedBets tells BetManager whether any advance
                // draw is selected.
                if (advanceDraw != null && advanceDraw.IsAnyAdvanceDrawSelected())
                {
                    BetManager.Instance.CheckPlayerPlacedBets(true);
                }
                else
                {
                    BetManager.Instance.CheckPlayerPlacedBets(false);
                }

                BetManager.Instance.ClearAllLineTotalText();
            }
        }

        public void OnTakeButtonClicked()
        {
            print("Take button clicked...");
            SoundManager.Instance.PlayButtonClickSound();
            // Bets are cleared without a refund before the win is counted down.
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // Parse winAmount from TextMeshPro (m_TotalWinAmount.text)
            if (float.TryParse(m_TotalWinAmount.text, out float parsedWinAmount))
            {
                // Counts the displayed amount down to 0. The amount itself is claimed through
                // ApiHandler below.
                AnimateWinAmount(parsedWinAmount, true);
            }
            else
            {
                m_TotalWinAmount.text = "0"; // fallback if parse fails
            }

            ApiHandler.Instance.ClaimTempWinAmount();
            SetButtonInteractable(true);
            m_TakeWinPopUp.SetActive(false);

            m_TakeButton.interactable = false;
            // From here on RotateWheel is allowed again.
            isWinValueClaimed = true;
        }

        void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            SceneManager.LoadScene(menuScene); // Your back scene
        }

        void OnDoubleButtonClicked()
        {
            // Example: with 30 coins and a total bet of 40, the notice shows and nothing is
            // doubled. Equal amounts are allowed through.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                Instance.ShowNotEnoughCoins();
                return;
            }
            else
            {
                SoundManager.Instance.PlayButtonClickSound();
                BetManager.Instance.DoubleBet();
            }
        }

        void OnRebetButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.Rebet();
        }

        void OnClearButtonClicked()
        {
                // Line totals are cleared first, then the bets are removed and their coins
                // returned.
                BetManager.Instance.ClearAllLineTotalText();
            SoundManager.Instance.PlayButtonClickSound();
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }



        /// <summary>
        /// Holds the running counter so that a new animation can stop the old one, leaving only one
        /// coroutine writing m_TotalWinAmount at a time.
        /// </summary>
        Coroutine winAmountCoroutine;

        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // The target is rounded to a whole number first; a target of 10 gives 10, 7, 4, 3, 2,
            // 1, 0.
            List<int> countSequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
                countSequence.Reverse();  // Reverse if counting up

            foreach (int value in countSequence)
            {
                m_TotalWinAmount.text = value.ToString();
                // At 0.08 seconds per step, the seven values for a target of 10 take 0.56 seconds.
                yield return new WaitForSeconds(0.08f);
            }

            // Final value assignment
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
        /// Each step multiplies by about two thirds and keeps the rounded value unless it equals
        /// the previous one. It stops once the amount drops below minValue, then appends 0. For a
        /// start of 10 that gives 10, 6.67→7, 4.44→4, 2.96→3, 1.98→2, 1.32→1, and 0.88 stops the
        /// loop, so the result is [10, 7, 4, 3, 2, 1, 0]. A start of 0 or less skips the loop and
        /// returns just [0].
        /// </summary>
        List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float currentAmount = startAmount;

            while (currentAmount >= minValue)
            {
                int rounded = Mathf.RoundToInt(currentAmount);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }
                currentAmount *= decayFactor;
            }

            sequence.Add(0); // Ensure we end at zero
            return sequence;
        }



        /// <summary>
        /// Multiplying by Time.deltaTime keeps the speed in units per second, whatever the frame
        /// rate.
        /// </summary>
        void Update()
        {
            // Move the text continuously from right to left
            m_MarqueeTextmessageBox.anchoredPosition += Vector2.left * m_ScrollSpeed * Time.deltaTime;

            // Reset the position when the text moves completely off the left side
            if (m_MarqueeTextmessageBox.anchoredPosition.x < m_EndOffset)
            {
                ResetPosition();
            }
        }

        /// <summary>
        /// Only x changes; the current y is kept.
        /// </summary>
        private void ResetPosition()
        {
            // Reset the position to the starting off-screen position on the right
            m_MarqueeTextmessageBox.anchoredPosition = new Vector2(m_StartOffset, m_MarqueeTextmessageBox.anchoredPosition.y);
        }
        public void SetMessage(string message)
        {
            // Writes to a legacy UI Text on the marquee object, not to a TextMeshPro label.
            m_MarqueeTextmessageBox.GetComponent<Text>().text = message;
        }
    }
}
