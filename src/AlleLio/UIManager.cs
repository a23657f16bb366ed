/*
 * Runs the betting screen. Its buttons and the Enter and Escape keys are wired to bet, rebet,
 * double, clear, cancel, take and close actions, which hand off to BetManager and ApiHandler and
 * keep the bottom message, total bet and win texts in step. Awake sets a static Instance so other
 * code can reach the one live copy. Win state flows through isWinValueClaimed: outside printer
 * mode, SetTotalWinAmountValue and CheckPreviousWinnValue set it false when a positive win
 * arrives, and RotateWheel then returns early until OnTakeButtonClicked claims the win and unlocks
 * the controls. Visual effects run as coroutines whose handles are kept in fields so each can be
 * stopped and its image reset, and the printer and device checks in Start decide which claim,
 * reprint and take controls appear.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UI.Dates;
namespace AlleLio
{
    /// <summary>
    /// One copy per scene: a second copy destroys its own GameObject in Awake. Start dereferences
    /// most of the public and serialized references without null checks, so they need to be
    /// assigned in the Inspector.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Starts true, so Start makes ZoomOn non-interactable. The zoom handlers flip it, and
        /// RotateWheel reads it to decide whether to enable the anim buttons and run the roulette
        /// scale animation.
        /// </summary>
        public bool isZoomedOn = true;
        public FunTripleChanceAnim funTripleChanceAnim;
        public TriplesTableController triplesTableController;
        public ClaimInputManager claimInputManager;
        public InfoPanel infoPanel;
        public HistoryBase historyPrefab;
        public TextMeshProUGUI m_TotalBetPlaced;
        public static UIManager Instance { get; private set; }
        private float winAmount;
        public float changeInterval = 1f;
        public SpineTripleFunController spineTripleFunController;
        public BarcodeGenerator_Metro barcodeGenerator;
        public Sprite centerBallTitle;

        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_TimerText_Right;
        public TextMeshProUGUI m_TimerText_Left;

        public TextMeshProUGUI m_BottomMessageBox;

        [SerializeField]
        public Button m_BetButton;
        [SerializeField]
        private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField]
        public Button m_CloseButton;
        // Left-side buttons
        [SerializeField]
        private Button[] m_BetableButtons_Left;

        // Right-side buttons
        [SerializeField]
        private Button[] m_BetableButtons_Right;

        /// <summary>
        /// Coin selector buttons, locked and unlocked together with the bet table by
        /// SetButtonInteractable.
        /// </summary>
        public Button[] m_CoinsButtons;

        /// <summary>
        /// StartSpriteChangeByName searches these by GameObject name, ignoring case, and
        /// StopSpriteChange hides and resets each one's Image.
        /// </summary>
        public Button[] m_AllGlowBetableButtons; // Contains buttons from both left and right

        public Button[] m_TableControllerButtons;

        [SerializeField]
        private GameObject m_NotEnoughCoins;

        public Button m_ClearButton1;
        public Button CancelSpecificBet1;

        public GameObject m_TimerText_LeftObject;
        public Button m_ClearButton2;
        public Button CancelSpecificBet2;
        public GameObject m_TimerText_RightObject;
        public Button m_ClearButton3;
        public Button CancelSpecificBet3;
        // Zoom
        public Button ZoomOn;
        public Button ZoomOff;
        private int currentIndex = 0;


        public Image Timer;
        public Sprite TimerDefault;
        public Sprite TimerPink;
        /// <summary>
        /// Handle of the running TimerEffect loop. A non-null value means the flashing is active,
        /// and StartTimerEffect checks it so it never starts a second loop.
        /// </summary>
        private Coroutine timerCoroutine;

        public GameObject BetOkGlow;
        public GameObject PrevGlow;
        public GameObject TakeGlow;


        [SerializeField]
        private GameObject m_InfoPanel;
        [SerializeField]
        private Button m_InfoButton;
        [SerializeField]
        private Button m_InfoButtonClose;

        [Space(10)]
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
        /// <summary>
        /// Starts true. It is false while a positive win awaits Take outside printer mode, and
        /// RotateWheel returns early in that state.
        /// </summary>
        private bool isWinValueClaimed = true;
        public bool isSpecialTripleChance;
        public bool isNoRotation;

        /// <summary>
        /// Shared by every ChangeSprite loop: clearing it ends all of them between blinks.
        /// StopBetWinGlow reads it to skip the reset when no win glow is running.
        /// </summary>
        public bool isWinSpriteChanged;

        /// <summary>
        /// Handles of the ChangeSprite loops started by StartSpriteChangeByName, kept so
        /// StopSpriteChange can stop them and clear the list.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();

        /// <summary>
        /// Maps each Image to its single LoopGlow. HandleGlow checks this key before starting, so
        /// repeated glow-on calls don't stack loops.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();

        public bool isWinAnimCompleted = true;

        [HideInInspector]
        public bool isBetAccepted = false;

        /// <summary>
        /// Name of the scene loaded by OnCloseButtonClicked, which Escape and a failed connection
        /// check also reach.
        /// </summary>
        public string mainMenuScence;

        public GameObject TitleStart;
        public GameObject CenterRedStar;
        /// <summary>
        /// Handle of the current win counter. AnimateWinAmount stops it before starting a new one,
        /// so two counters never write the win text at once.
        /// </summary>
        private Coroutine winAmountCoroutine;
        /// <summary>
        /// Time of the last tick sound. It is shared across counter runs, so ticks stay at least
        /// 0.07 seconds apart even when a new count starts.
        /// </summary>
        private float lastTickSoundTime = 0f;

        /// <summary>
        /// The first instance claims Instance. Any later one destroys its whole GameObject, taking
        /// the other components on that object with it.
        /// </summary>
        private void Awake()
        {
            // Ensure singleton pattern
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

            m_InfoPanel.SetActive(false);

            // If NetworkConnectivity reports no connection, this loads the main menu. Unity
            // performs the scene load on the next frame, so the rest of Start still runs.
            CheckForInternet();

            m_NotEnoughCoins.SetActive(false);
            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }

            // Assign button click handlers
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            m_ClearButton1.onClick.AddListener(OnClearButtonClicked);
            CancelSpecificBet1.onClick.AddListener(CancelSpecificBetClicked);
            m_ClearButton2.onClick.AddListener(OnClearButtonClicked);
            CancelSpecificBet2.onClick.AddListener(CancelSpecificBetClicked);
            m_ClearButton3.onClick.AddListener(OnClearButtonClicked);
            CancelSpecificBet3.onClick.AddListener(CancelSpecificBetClicked);
            m_InfoButton.onClick.AddListener(InfoButton);
            // Closing the info panel also hides each date picker in datePicker.
            m_InfoButtonClose.onClick.AddListener(() =>
            {
                m_InfoPanel.SetActive(false);
                foreach (var item in datePicker)
                {
                    item.Hide();
                }
            });

            m_ClearButton1.gameObject.SetActive(false);
            CancelSpecificBet1.gameObject.SetActive(false);


            m_ClearButton2.gameObject.SetActive(false);
            CancelSpecificBet2.gameObject.SetActive(false);

            m_ClearButton3.gameObject.SetActive(false);
            CancelSpecificBet3.gameObject.SetActive(false);

            // For Zoom On and OFF buttons
            ZoomOn.onClick.AddListener(() =>
            {
                ZoomOnClicked();
            }
            );

            ZoomOff.onClick.AddListener(() =>
            {
                ZoomOffClicked();
            }
            );

            // With the default isZoomedOn of true, ZoomOn is disabled, so the first zoom press can
            // only be ZoomOff.
            if (isZoomedOn)
            {
                ZoomOn.interactable = false;

            }
            else
            {
                ZoomOff.interactable = true;
            }

            // The numbering depends on isSpecialTripleChance, so that flag has to be set before
            // Start runs.
            AssignBetButtonSerialNumbers();
            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);


            // The glow objects are already inactive. Zeroing their alpha makes each glow start
            // transparent when HandleGlow first activates it.
            if (BetOkGlow)
            {
                BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0f);
            }
            if (PrevGlow)
            {
                PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0f);
            }
            if (TakeGlow)
            {
                TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0f);
            }

            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";

            // Shows Bet, hides Rebet and stops the Prev glow; then the title and centre star glows
            // begin looping.
            DeActiveReBet();
            GlowTitleStark(true);
            GlowCenterStar(true);

            // Printer mode relabels Bet as Print, hides Take and exposes the claim and reprint
            // controls; the other mode does the reverse.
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

            // This runs after the printer branch, so the device decides the final visibility of
            // the claim field and claim button: mobile hides them and desktop shows them, whatever
            // the printer setting.
            if (DeviceCheck.Instance.GetIsMobile())
            {
                MobileBuild();
            }

            else
            {
                DesktopBuild();
            }
        }

        /// <summary>
        /// Mobile hides and locks the claim input, hides the claim button and hides ticket
        /// cancelling; DesktopBuild below restores all three.
        /// </summary>
        public void MobileBuild()
        {
            claimInputManager.claimInputField.interactable = false;
            claimInputManager.claimInputField.gameObject.SetActive(false);


            claimInputManager.claimButton.gameObject.SetActive(false);


            infoPanel.CancelTicketButton.gameObject.SetActive(false);
        }

        public void DesktopBuild()
        {
            claimInputManager.claimInputField.interactable = true;
            claimInputManager.claimInputField.gameObject.SetActive(true);

            claimInputManager.claimButton.gameObject.SetActive(true);

            infoPanel.CancelTicketButton.gameObject.SetActive(true);
        }

        public void InfoButton()
        {
            m_InfoPanel.SetActive(true);
        }

        // OnIfAnyButtonClicked , as this function only checks for the keyboard entry of a user.

        private void Update()
        {
            // Enter fires Bet when it is interactable and active, otherwise Rebet. ActiveReBet and
            // DeActiveReBet show one of the two at a time, so Enter follows whichever is on
            // screen.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                // Check which button is clicked and pressed
                {
                    print("eEnterClickedd");
                }

                if (m_BetButton != null && m_BetButton.interactable && m_BetButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Bet Button Clicked KeyBoarddd");
                    OnBetButtonClicked();
                }
                else if (m_RebetButton != null && m_RebetButton.interactable && m_RebetButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Rebet Button Clicked KeyBoarddd");
                    OnRebetButtonClicked();
                }
            }

            // Escape leaves to the main menu only while the close button is interactable.
            if (Input.GetKeyDown(KeyCode.Escape)) // Detect back button for Android
            {
                if (m_CloseButton.interactable)
                {
                    Debug.Log("Back button pressed");
                    OnCloseButtonClicked();
                }
                else
                {
                    Debug.LogError("Clsoe nhi ho rha haii.............");
                }
                
            }
        }

        public void CheckForInternet()
        {
            // The check is skipped when no NetworkConnectivity instance exists. With no
            // connection, it leaves to the main menu and stores NoInternet as 1 in PlayerPrefs.
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
            }
        }

        /// <summary>
        /// This Function Checks the previous win value and only displays the totalWinPopup on start if the player left the game in between without claiming the win.
        /// We are only checking the winAmountValue from APIHandler and bool which is set when player clicks take button.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            // Printer mode hands off to SetTotalWinAmountValue. Otherwise a stored positive win,
            // for example 250, is written to both win texts, the betting controls lock, Take is
            // enabled and the popup is shown; with isWinValueClaimed false, RotateWheel is blocked
            // until Take is pressed.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
            }
            else
            {
                if (ApiHandler.Instance.GetWinAmountValue() > 0)
                {
                    MonoBehaviour.print("Previous Win Value");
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
                    m_TakeButton.interactable = false;
                    isWinValueClaimed = true;
                    m_TakeWinPopUp.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Table bets are cleared without refunding coins, and then the shown win counts down to
        /// zero. If the text does not parse as a number, both win texts are set to 0 instead. The
        /// claim then goes to ApiHandler and the controls unlock; on the countdown path the popup
        /// text is left as it was.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            if (float.TryParse(m_TotalWinAmount.text, out float targetAmount))
            {
                AnimateWinAmount(targetAmount, countDown: true);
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
        /// Starts the blink loop only when none is running, so repeated calls keep a single loop.
        /// </summary>
        public void StartTimerEffect()
        {
            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(TimerEffect());
            }
        }
        /// <summary>
        /// Puts the title sprite back on the centre ball.
        /// </summary>
        public void ClearRoulleteValue()
        {
            funTripleChanceAnim.CenterBall.sprite = centerBallTitle;

        }
        /// <summary>
        /// Stops the blinking and restores the default sprite. When no loop is running it does
        /// nothing, leaving the current sprite.
        /// </summary>
        public void StopTimerEffect()
        {
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
                Timer.sprite = TimerDefault;
            }
        }

        /// <summary>
        /// Swaps between the default and pink sprites every 0.2 seconds, so one full blink takes
        /// 0.4 seconds. It runs until StopTimerEffect stops it.
        /// </summary>
        IEnumerator TimerEffect()
        {
            while (true)
            {
                Timer.sprite = (Timer.sprite == TimerDefault) ? TimerPink : TimerDefault;
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// Because the interactable flags keep On and Off alternating, each accepted press calls
        /// the left and right scale methods once.
        /// </summary>
        void ZoomOnClicked()
        {
            isZoomedOn = true;
            ZoomOn.interactable = false;
            ZoomOff.interactable = true;
            funTripleChanceAnim.TogglelLeftScaleImage();
            funTripleChanceAnim.TogglelRightScaleImage();
        }
        void ZoomOffClicked()
        {
            isZoomedOn = false;
            ZoomOn.interactable = true;
            ZoomOff.interactable = false;
            funTripleChanceAnim.TogglelLeftScaleImage();
            funTripleChanceAnim.TogglelRightScaleImage();
        }

        /// <summary>
        /// Each serial number is the button's index in its own array. A button without BetAmount is
        /// skipped but still uses up its index: if element 2 lacks one, element 3 still gets 3.
        /// Both sides count from 0, so in normal mode left and right share numbers, while special
        /// mode uses separate left and right setters.
        /// </summary>
        public void AssignBetButtonSerialNumbers()
        {
            // Assign serial numbers for the left buttons
            for (int i = 0; i < m_BetableButtons_Left.Length; i++)
            {
                BetAmount leftBetAmount = m_BetableButtons_Left[i].GetComponent<BetAmount>();
                if (leftBetAmount != null)
                {
                    if (isSpecialTripleChance)
                    {
                        leftBetAmount.SetSpecialSerialNumberLeft(i);
                    }
                    else
                    {
                        leftBetAmount.SetSerialNumber(i);
                    }
                }
            }

            // Assign serial numbers for the right buttons
            for (int i = 0; i < m_BetableButtons_Right.Length; i++)
            {
                BetAmount rightBetAmount = m_BetableButtons_Right[i].GetComponent<BetAmount>();
                if (rightBetAmount != null)
                {
                    if (isSpecialTripleChance)
                    {
                        rightBetAmount.SetSpecialSerialNumberRight(i);
                    }
                    else
                    {
                        rightBetAmount.SetSerialNumber(i);
                    }
                }
            }
        }

        /// <summary>
        /// After BetManager cancels, a total of zero or less resets the prompt and turns off the
        /// Bet OK glow.
        /// </summary>
        public void CancelSpecificBetClicked()
        {
            BetManager.Instance.CancelSpecificBet();


            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -1";
                GlowBetOk(false);
            }

        }

        /// <summary>
        /// Copies BetManager's current total into the total bet text.
        /// </summary>
        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }


        /// <summary>
        /// Returns early while an unclaimed win is pending outside printer mode. Otherwise, with
        /// zoom on, the anim buttons are enabled and the roulette scale animation runs; in either
        /// zoom state isWinAnimCompleted becomes false and the spine animation plays.
        /// </summary>
        public void RotateWheel()
        {
            if (isWinValueClaimed == false && !ApiHandler.Instance.isPrinterEnabled)
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                return;
            }
            Debug.LogError("ROTATION FOR THIS TIME!");
            if (isZoomedOn)
                funTripleChanceAnim.SetAnimButtonInteractable(true);

            if (isZoomedOn)
                funTripleChanceAnim.RouletteScaleAnimation();
            isWinAnimCompleted = false;
            spineTripleFunController.PlayTargetAnimation();
            isNoRotation = false;

        }

        /// <summary>
        /// Opens the table page for the first digit and glows three buttons built from the digits.
        /// For example, (4, 7, 2) opens page 4 and glows Bet_472, Bet_72 and Bet_2; a name with no
        /// matching button only logs a warning.
        /// </summary>
        public void SetPrevWinValueGlow(int num1, int num2, int num3)
        {
            int number1 = num1;
            int number2 = num2;
            int number3 = num3;
            triplesTableController.OpenBetTable(number1);

            string buttonName1 = $"{number1}{number2}{number3}";
            string buttonName2 = $"{number2}{number3}";
            string buttonName3 = $"{number3}";

            StartSpriteChangeByName("Bet_" + buttonName1);
            StartSpriteChangeByName("Bet_" + buttonName2);
            StartSpriteChangeByName("Bet_" + buttonName3);

        }

        /// <summary>
        /// Glows the full triple plus a single-number button without switching table pages. For
        /// example, (4, 7, 2, 9) glows Bet_472 and Bet_9.
        /// </summary>
        public void SetWinValueGlow(int num1, int num2, int num3, int numSingle)
        {
            int number1 = num1;
            int number2 = num2;
            int number3 = num3;

            int numberSingle = numSingle;

            string buttonName1 = $"{number1}{number2}{number3}";
            string buttonName3 = $"{numberSingle}";


            StartSpriteChangeByName("Bet_" + buttonName1);
            StartSpriteChangeByName($"Bet_{buttonName3}");

        }






        /// <summary>
        /// Takes the first button whose GameObject name matches, ignoring case. Each found button
        /// gets its own ChangeSprite loop, recorded so StopSpriteChange can end it.
        /// </summary>
        public void StartSpriteChangeByName(string buttonName)
        {
            // Find the button in m_AllGlowBetableButtons with the given name
            var targetButton = m_AllGlowBetableButtons.FirstOrDefault(btn => btn.gameObject.name.Equals(buttonName, System.StringComparison.OrdinalIgnoreCase));

            if (targetButton != null)
            {
                // Start the sprite change coroutine for the found button
                var coroutine = StartCoroutine(ChangeSprite(targetButton.GetComponent<Image>()));
                activeSpriteCoroutines.Add(coroutine);
                isWinSpriteChanged = true;
            }
            else
            {
                Debug.LogWarning($"Button with name {buttonName} not found in m_AllGlowBetableButtons.");
            }
        }

        /// <summary>
        /// Each pass fades the image's green tint in over 0.25 seconds and out over 0.25 seconds, a
        /// 0.5 second blink, and repeats while isWinSpriteChanged stays true. The flag is checked
        /// only between passes, so clearing it alone lets the current blink finish.
        /// </summary>
        IEnumerator ChangeSprite(Image buttonImage)
        {
            isWinSpriteChanged = true;
            while (isWinSpriteChanged)
            {
                yield return StartCoroutine(FadeColor(buttonImage, new UnityEngine.Color(0.196f, 1f, 0f, 0), 0.25f, true));
                yield return StartCoroutine(FadeColor(buttonImage, new UnityEngine.Color(0.196f, 1f, 0f, 1f), 0.25f, false));
            }

        }

        /// <summary>
        /// Only the RGB of targetColor is used; alpha runs from 0 to 1 when fadeIn is true and from
        /// 1 to 0 otherwise. Mathf.Lerp clamps its factor, so the last frame, where time passes
        /// duration, lands exactly on the end alpha. The image is enabled first because
        /// StopSpriteChange disables it.
        /// </summary>
        IEnumerator FadeColor(Image image, UnityEngine.Color targetColor, float duration, bool fadeIn)
        {
            image.enabled = true;
            float time = 0f;
            float startAlpha = fadeIn ? 0f : 1f;
            float endAlpha = fadeIn ? 1f : 0f;

            while (time < duration)
            {
                time += Time.deltaTime;
                float alpha = Mathf.Lerp(startAlpha, endAlpha, time / duration);
                image.color = new UnityEngine.Color(targetColor.r, targetColor.g, targetColor.b, alpha);
                yield return null;
            }

        }


        /// <summary>
        /// When no win glow is running, the reset is skipped, and the Bet and Rebet buttons are
        /// left untouched as well.
        /// </summary>
        public void StopBetWinGlow()
        {
            if (isWinSpriteChanged)
            {
                StopSpriteChange();
            }
        }

        /// <summary>
        /// DeActiveReBet runs first, so stopping the win glow also brings back Bet, hides Rebet and
        /// stops the Prev glow. The flag is cleared before the handles are stopped, then each glow
        /// button's Image is disabled and set to transparent white.
        /// </summary>
        public void StopSpriteChange()
        {
            DeActiveReBet();


            isWinSpriteChanged = false;

            // Stop all active coroutines
            foreach (var coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }

            activeSpriteCoroutines.Clear();

            foreach (var button in m_AllGlowBetableButtons)
            {
                var buttonImage = button.GetComponent<Image>();
                if (buttonImage != null)
                {
                    buttonImage.enabled = false; // Disable the Image component
                                                 // Reset the color to white and alpha to 0
                    UnityEngine.Color resetColor = UnityEngine.Color.white;
                    resetColor.a = 0;
                    buttonImage.color = resetColor;
                }
            }
        }

        /// <summary>
        /// Puts the shortage text in the bottom bar; the m_NotEnoughCoins popup is not touched
        /// here.
        /// </summary>
        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

        /// <summary>
        /// Grows the popup from zero to full size over 0.5 seconds with an overshooting ease and
        /// holds it until 2 seconds after the grow began. It then shrinks it over 0.5 seconds and
        /// deactivates it when the shrink completes.
        /// </summary>
        IEnumerator ShowAndHideNotEnoughCoins()
        // Player don't have enough coins in its wallet, displays tooltip message to player
        {
            m_NotEnoughCoins.transform.localScale = Vector3.zero;
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_NotEnoughCoins.SetActive(false);
            });

        }

        public void SetTotalWinAmountValue()
        {

            // Printer mode only shows the win and play amounts. Otherwise, a zero win clears table
            // bets without refunds. A positive win turns off the Prev glow, enables Take and
            // blocks RotateWheel until it is claimed. Zero or a negative value unlocks the
            // controls; a negative value does so without clearing bets. Both win texts receive the
            // value in every non-printer case.
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                m_TotalWinAmount.text = winAmount.ToString("");
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
            }
            else
            {
                if (winAmount == 0f)
                {
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                }
                if (winAmount > 0)
                {
                    GlowPrev(false);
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
        /// Locks or unlocks Bet, Double, Rebet, the three Clear and Cancel pairs, the table, the
        /// left and right bet buttons and the coin buttons together. Take, Close and the zoom
        /// buttons are left alone, so a win can still be claimed, or the screen left, while betting
        /// is locked.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton1.interactable = value;
            CancelSpecificBet1.interactable = value;


            m_ClearButton2.interactable = value;
            CancelSpecificBet2.interactable = value;
            m_ClearButton3.interactable = value;
            CancelSpecificBet3.interactable = value;

            foreach (var button in m_TableControllerButtons)
            {
                button.interactable = value;
            }

            foreach (var button in m_BetableButtons_Left)
            {
                button.interactable = value;
            }

            foreach (var button in m_BetableButtons_Right)
            {
                button.interactable = value;
            }

            foreach (var button in m_CoinsButtons)
            {
                button.interactable = value;
            }

        }


        public void OnBetButtonClicked()
        {
            // Any shown win is zeroed first. With a zero total nothing else changes.
            if (m_TotalWinAmount.text != "0")
            {
                m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
            }

            // An accepted bet sets the message, stops the Bet OK glow, enables Rebet, lets
            // BetManager check the placed bets and stops any win glow. Outside printer mode the
            // controls then lock.
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                isBetAccepted = true;

                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                GlowBetOk(false);
                m_RebetButton.interactable = true;
                BetManager.Instance.CheckPlayerPlacedBets();
                StopBetWinGlow();

                if (!ApiHandler.Instance.isPrinterEnabled)
                {
                    SetButtonInteractable(false);
                }

            }

        }

        /// <summary>
        /// Loads the scene named in mainMenuScence.
        /// </summary>
        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }

        /// <summary>
        /// Doubles the bets when the coins cover the current total bet, else shows a message.
        /// </summary>
        private void OnDoubleButtonClicked()
        {

            // Doubling needs coins at least equal to the current total. For example, a total of 50
            // with 40 coins shows the shortage message, while 50 coins proceeds.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                Instance.ShowNotEnoughCoins();
                return;
            }
            BetManager.Instance.DoubleBet();
        }

        /// <summary>
        /// Clears acceptance, restores the Bet button and stops old win glows. It then opens table
        /// page 0 and lets BetManager restore the previous bets, after which Bet OK starts glowing.
        /// </summary>
        private void OnRebetButtonClicked()
        {
            isBetAccepted = false;
            DeActiveReBet();
            StopBetWinGlow();
            triplesTableController.OpenBetTable(0);
            BetManager.Instance.Rebet();
            GlowBetOk(true);
            StopBetWinGlow();
            spineTripleFunController.DisableCenterAnim();

        }

        /// <summary>
        /// Stops the Bet OK glow and has BetManager drop all bets with coins returned, unlike Take,
        /// which clears bets without refunds.
        /// </summary>
        private void OnClearButtonClicked()
        {
            GlowBetOk(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();

        }

        /// <summary>
        /// This and the next three wrappers pass their glow object and its Image to HandleGlow.
        /// </summary>
        public void GlowTitleStark(bool value)
        {
            var _strarImage = TitleStart.GetComponent<Image>();
            HandleGlow(TitleStart, _strarImage, value);
        }

        public void GlowCenterStar(bool value)
        {
            var _strarImage = CenterRedStar.GetComponent<Image>();
            HandleGlow(CenterRedStar, _strarImage, value);
        }

        public void GlowBetOk(bool value)
        {
            var _betOkImage = BetOkGlow.GetComponent<Image>();
            HandleGlow(BetOkGlow, _betOkImage, value);
        }

        public void GlowPrev(bool value)
        {
            var _prevImage = PrevGlow.GetComponent<Image>();
            HandleGlow(PrevGlow, _prevImage, value);
        }

        public void GlowTake(bool value)
        {
        }

        /// <summary>
        /// On: activates the object and starts a LoopGlow unless one is already recorded for this
        /// Image. Off: deactivates the object, stops and forgets the loop, and sets alpha to 0 so
        /// the next start fades in from transparent.
        /// </summary>
        private void HandleGlow(GameObject obj, Image img, bool value)
        {
            if (value)
            {
                obj.SetActive(true);
                if (!activeGlows.ContainsKey(img))
                {
                    Coroutine _coroutine = StartCoroutine(LoopGlow(img));
                    activeGlows[img] = _coroutine;
                }
            }
            else
            {
                obj.SetActive(false);
                if (activeGlows.ContainsKey(img))
                {
                    StopCoroutine(activeGlows[img]);
                    activeGlows.Remove(img);
                }
                img.color = SetAlpha(img.color, 0);
            }
        }

        /// <summary>
        /// The object named Strar2 blinks over 1 second, 0.5 in and 0.5 out; any other image blinks
        /// over 0.5 seconds, 0.25 each way. It loops until HandleGlow stops it.
        /// </summary>
        IEnumerator LoopGlow(Image image)
        {
            float duration;
            if (image.gameObject.name == "Strar2")
            {
                duration = 1f;
            }
            else
            {
                duration = 0.5f; // Full cycle duration (both fade-in and fade-out together)
            }


            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2);
            }
        }

        /// <summary>
        /// Keeps the RGB captured at the start and moves only alpha. The final assignment sets the
        /// exact end value; with a duration of zero or less the loop is skipped and alpha jumps
        /// straight to it.
        /// </summary>
        IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
        {

            float elapsed = 0f;
            UnityEngine.Color color = image.color;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float alpha = Mathf.Lerp(from, to, elapsed / duration);
                image.color = SetAlpha(color, alpha);
                yield return null;
            }

            image.color = SetAlpha(color, to);

        }

        /// <summary>
        /// Color is a struct, so this changes a copy and returns it; callers assign the result
        /// back.
        /// </summary>
        UnityEngine.Color SetAlpha(UnityEngine.Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }


        /// <summary>
        /// Changing which of Bet and Rebet is visible also decides which one Enter triggers in
        /// Update.
        /// </summary>
        public void ActiveReBet()
        {
            GlowPrev(true);
            m_BetButton.gameObject.SetActive(false);
            m_RebetButton.gameObject.SetActive(true);
        }

        public void DeActiveReBet()
        {
            GlowPrev(false);
            m_BetButton.gameObject.SetActive(true);
            m_RebetButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Schedules ResetMessage by name after 2 seconds; each call schedules its own reset.
        /// </summary>
        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";


            // Optional: Reset message after a few seconds
            Invoke("ResetMessage", 2f);
        }

        private void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -1";
        }

        /// <summary>
        /// Stops any running count before starting the new one, so the last call owns
        /// m_TotalWinAmount.
        /// </summary>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// Counting down walks the decay sequence from the target to 0, and counting up walks it
        /// reversed from 0 to the target. A tick plays on each step that moves in the counting
        /// direction, at most once per 0.07 seconds, and each step waits 0.08 seconds. The first
        /// step equals previousAmount, so it is silent.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            var decaySequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            // Reversing turns 120 … 0 into 0 … 120 for counting up.
            if (!countDown)
                decaySequence.Reverse();

            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;
            foreach (int amount in decaySequence)
            {
                bool playTick = false;
                if (countDown && amount < previousAmount)
                    playTick = true;
                else if (!countDown && amount > previousAmount)
                    playTick = true;
                if (playTick && Time.time - lastTickSoundTime >= 0.07f)
                {
                    SoundManager.Instance.PlayTickSound();
                    lastTickSoundTime = Time.time;
                }
                previousAmount = amount;
                m_TotalWinAmount.text = amount.ToString();
                yield return new WaitForSeconds(0.08f); // Adjust speed here
            }
            // The final write pins the text to 0, or to the rounded target.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        // Returns a sequence from startAmount down to minValue (default 1), with each number about a fraction (default 2/3) of the previous,
        // and all values are whole numbers (ensured no duplicates by skipping repeats).
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            // For 120 the loop yields 120, 80, 53, 36, 24, 16, 11, 7, 5, 3, 2 and 1, and then 0 is
            // added: thirteen steps, about 1.04 seconds at 0.08 each. A start of 0 or below skips
            // the loop and returns just 0, and a start of 1 gives 1 then 0.
            var sequence = new List<int>();
            for (float current = startAmount; current >= minValue; current *= decayFactor)
            {
                int currentInt = Mathf.RoundToInt(current);
                // At small values rounding can repeat a number, for example 2.4 and 1.6 both round
                // to 2. Because the values only fall, a repeat can only match the last entry, so
                // checking that entry is enough.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != currentInt)
                    sequence.Add(currentInt);
            }
            // Ensure final value is 0 for countdown
            sequence.Add(0);
            return sequence;
        }

    }
}
