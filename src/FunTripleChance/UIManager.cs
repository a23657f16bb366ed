/*
 * Runs the game screen's interface as a single shared instance. Start wires every button to
 * handlers that call into BetManager, ApiHandler and the animation controllers, and it shows or
 * hides controls for printer or non-printer mode and for mobile or desktop. Update adds Enter,
 * Space and Escape shortcuts for the same handlers. isWinValueClaimed decides whether RotateWheel
 * may spin, and isWinSpriteChanged keeps the winning-cell blink loops running until
 * StopSpriteChange clears it. Looped glow coroutines are tracked per Image in activeGlows, and a
 * win is counted up or down on screen with a shrinking number sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;

namespace FunTripleChance
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it is available to other scripts by the time any Start runs; this
        /// class also reaches itself through it in OnDoubleButtonClicked.
        /// </summary>
        public static UIManager Instance { get; private set; }

        public FunTripleChanceAnim funTripleChanceAnim;
        public TriplesTableController triplesTableController;
        public ClaimInputManager claimInputManager;
        public InfoPanel infoPanel;
        public HistoryBase historyPrefab;

        public TextMeshProUGUI m_TotalBetPlaced;
        /// <summary>
        /// Written by SetTotalWinAmountValue from ApiHandler and only read there, to fill both win
        /// texts.
        /// </summary>
        private float winAmount; // Store previous win amount

        public SpineTripleFunController spineTripleFunController;

        public BarcodeGenerator_TripleChance barcodeGenerator;

        public Sprite centerBallTitle;

        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_TimerText_Right;
        public TextMeshProUGUI m_TimerText_Left;
        public TextMeshProUGUI m_BottomMessageBox;
        [SerializeField] public Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] public Button m_CloseButton;
        /// <summary>
        /// The array index of each entry becomes its BetAmount serial number in
        /// AssignBetButtonSerialNumbers, so reordering the array renumbers the bets.
        /// </summary>
        [SerializeField] private Button[] m_BetableButtons;
        public Button[] m_CoinsButtons;
        /// <summary>
        /// Searched by GameObject name in StartSpriteChangeByName, for example "Bet_792", and every
        /// Image here is hidden again in StopSpriteChange.
        /// </summary>
        public Button[] m_AllGlowBetableButtons;
        public Button[] m_TableControllerButtons;
        [SerializeField] private GameObject m_NotEnoughCoins;
        //Bet Controller
        public bool isZoomedOn = true;
        public Button m_ClearButton1;
        public Button CancelSpecificBet1;
        public GameObject m_TimerText_LeftObject;

        public Button m_ClearButton2;
        public Button CancelSpecificBet2;
        public GameObject m_TimerText_RightObject;


        public Button m_ClearButton3;
        public Button CancelSpecificBet3;


        public Button ZoomOn;
        public Button ZoomOff;

        private int currentIndex;
        public float changeInterval = 1f;

        public Image Timer;
        public Sprite TimerDefault;
        public Sprite TimerPink;
        /// <summary>
        /// Null whenever the timer is not blinking; StartTimerEffect checks it so two blink loops
        /// never run at once.
        /// </summary>
        private Coroutine timerCoroutine;



        /// <summary>
        /// False while a non-printer win waits for Take, and RotateWheel returns early in that
        /// state.
        /// </summary>
        private bool isWinValueClaimed = true;
        /// <summary>
        /// Handles of the ChangeSprite loops, kept so StopSpriteChange can stop them all and clear
        /// the list.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();


        public GameObject BetOkGlow;
        public GameObject PrevGlow;
        public GameObject TakeGlow;


        /// <summary>
        /// One running LoopGlow per Image; HandleGlow checks the key so repeated GlowX(true) calls
        /// do not stack loops.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();

        [SerializeField] private GameObject m_InfoPanel;
        [SerializeField] private Button m_InfoButton;
        [SerializeField] private Button m_InfoButtonClose;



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

        public bool isNoRotation;
        /// <summary>
        /// Loop condition of ChangeSprite, so clearing it ends each blink loop after its current
        /// fade cycle.
        /// </summary>
        public bool isWinSpriteChanged;
        [HideInInspector]
        public bool isBetAccepted;

        /// <summary>
        /// Set false when RotateWheel starts a spin.
        /// </summary>
        public bool isWinAnimCompleted = true;

        public string mainMenuScence;
        public GameObject TitleStart;
        public GameObject CenterRedStar;

        /// <summary>
        /// The first instance keeps Instance, and any later copy destroys its whole GameObject, not
        /// just this component.
        /// </summary>
        private void Awake()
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
            // CheckForInternet runs early in Start; when offline it loads the main menu scene
            // before the rest of the setup matters.
            m_InfoPanel.SetActive(false);
            CheckForInternet();
            m_NotEnoughCoins.SetActive(false);

            if (m_TakeWinPopUp != null)
            {
                m_TakeWinPopUp.SetActive(false);
            }

            // Add click listeners to buttons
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
            // Closing the info panel also hides every picker in datePicker, so no calendar stays
            // open once the panel is gone.
            m_InfoButtonClose.onClick.AddListener(() => {
                m_InfoPanel.SetActive(false);
                foreach (var item in datePicker)
                {
                    item.Hide();
                }

            });

            // All three clear and cancel-specific button pairs start hidden, though their
            // listeners are already attached.
            m_ClearButton1.gameObject.SetActive(false);
            CancelSpecificBet1.gameObject.SetActive(false);


            m_ClearButton2.gameObject.SetActive(false);
            CancelSpecificBet2.gameObject.SetActive(false);

            m_ClearButton3.gameObject.SetActive(false);
            CancelSpecificBet3.gameObject.SetActive(false);


            ZoomOn.onClick.AddListener(() =>
            {
                ZoomOnClicked();
            });
            ZoomOff.onClick.AddListener(() =>
            {
                ZoomOffClicked();
            });

            if (isZoomedOn)
            {
                ZoomOn.interactable = false;
            }
            else
            {
                ZoomOff.interactable = true;
            }


            // Serial numbers are set once, here, before any bet can be placed.
            AssignBetButtonSerialNumbers();

            // The three action glows start inactive and fully transparent until HandleGlow turns
            // one on.
            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);

            // Set all glows to 0 alpha on start
            if (BetOkGlow)
            {
                var img = BetOkGlow.GetComponent<Image>();
                img.color = SetAlpha(img.color, 0f);
            }
            if (PrevGlow)
            {
                var img = PrevGlow.GetComponent<Image>();
                img.color = SetAlpha(img.color, 0f);
            }
            if (TakeGlow)
            {
                var img = TakeGlow.GetComponent<Image>();
                img.color = SetAlpha(img.color, 0f);
            }

            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";



            m_TakeButton.interactable = false;

            // Shows Bet, hides Rebet and stops the previous-bet glow, so the round starts on the
            // Bet button.
            DeActiveReBet();

            GlowTitleStark(true);
            GlowCenterStar(true);

            // Printer mode shows claim input, claim ticket and reprint, hides Take, and labels the
            // bet button "Print"; without a printer, the reverse holds and the label is "Bet".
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


            // Runs after the printer branch and sets the claim input and button again, so the
            // device type decides their final visibility: hidden on mobile even with a printer,
            // shown on desktop even without one.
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
        /// Enter triggers Bet if that button is usable, otherwise Rebet; because ActiveReBet and
        /// DeActiveReBet show only one of them, Enter acts on whichever is visible. Space takes a
        /// win, and Escape closes only while the close button is interactable.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                print("eEnterClickedd");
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

            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (m_TakeButton != null && m_TakeButton.interactable && m_TakeButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Take Button Clicked KeyBoarddd");
                    OnTakeButtonClicked();
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (m_CloseButton.interactable)
                {
                    // Handle back button behavior
                    Debug.Log("Back button pressed");
                    OnCloseButtonClicked();
                }
                else
                {
                    Debug.LogError("Clsoe nhi ho rha haii.............");
                }
            }
        }
        /// <summary>
        /// Acts only when NetworkConnectivity exists and reports no connection; it requests the
        /// main menu scene and records "NoInternet" = 1 in PlayerPrefs, which still runs because
        /// SceneManager.LoadScene finishes on a later frame.
        /// </summary>
        public void CheckForInternet()
        {
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
            }
        }
        public void InfoButton()
        {
            m_InfoPanel.SetActive(true);
        }
        /// <summary>
        /// Printer mode only refreshes the displayed amounts through SetTotalWinAmountValue.
        /// Otherwise a positive pending win is shown in both texts, Take is enabled, betting
        /// controls are locked, the win is marked unclaimed so RotateWheel will not spin, the draw
        /// balance is fetched and the popup opens. A win of zero or less disables Take and hides
        /// the popup.
        /// </summary>
        public void CheckPreviousWinnValue(){
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                SetTotalWinAmountValue();
            }
            else
            {
                if(ApiHandler.Instance.GetWinAmountValue() > 0)
                {
                    print("Previous Win Value");
                    m_TotalWinAmount.text =ApiHandler.Instance.GetWinAmountValue().ToString();
                    m_TotalWinAmount_Popup.text=ApiHandler.Instance.GetWinAmountValue().ToString();
                    m_TakeButton.interactable=true;
                    SetButtonInteractable(false);
                    isWinValueClaimed=false;
                    
                    ApiHandler.Instance.FetchDrawBalance();
                    
                    m_TakeWinPopUp.SetActive(true);    

                }
                else {
                    m_TakeButton.interactable=false;
                    isWinValueClaimed=true;
                    m_TakeWinPopUp.SetActive(false);    
                }
            }
           

        }

        /// <summary>
        /// Bets are cleared without refunding coins, then the shown win is parsed and counted down
        /// to zero; for example, "150" shows 150, 100, 67, 44, 30, 20, 13, 9, 6, 4, 3, 2, 1, 0.
        /// Text that does not parse is reset to "0". The win is then claimed through ApiHandler,
        /// betting is unlocked, and isWinValueClaimed lets the next RotateWheel spin.
        /// </summary>
        public void OnTakeButtonClicked()
        {   
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            float totalWinAmount;
            if (float.TryParse(m_TotalWinAmount.text, out totalWinAmount))
            {
                AnimateWinAmount(totalWinAmount,true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
                m_TotalWinAmount_Popup.text = "0";
            }
            ApiHandler.Instance.ClaimTempWinAmount();
            SetButtonInteractable(true);
            m_TakeWinPopUp.SetActive(false);
            m_TakeButton.interactable=false;
            isWinValueClaimed=true;
        }

        public void StartTimerEffect()
        {

            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(TimerEffect());
            }
        }

        public void ClearRoulleteValue(){
            funTripleChanceAnim.CenterBall.sprite = centerBallTitle;
        }

        /// <summary>
        /// The sprite is reset to TimerDefault only when a blink loop was actually running.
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
        /// Swaps between the two sprites every 0.2 seconds until stopped; any sprite other than
        /// TimerDefault is replaced by TimerDefault on the next step.
        /// </summary>
        private IEnumerator TimerEffect()
        {

            while (true)
            {
                if (Timer.sprite == TimerDefault)
                {
                    Timer.sprite = TimerPink;
                }
                else
                {
                    Timer.sprite = TimerDefault;
                }
                yield return new WaitForSeconds(0.2f);
            }
        }


        //Bet Controller
        private void ZoomOnClicked()
        {
            // Each zoom button disables itself and enables the other, so both scale images are
            // toggled exactly once per change of state.
            isZoomedOn = true;
            ZoomOn.interactable = false;
            ZoomOff.interactable = true;
            funTripleChanceAnim.TogglelLeftScaleImage();
            funTripleChanceAnim.TogglelRightScaleImage();
        }
        private void ZoomOffClicked()
        {
            isZoomedOn = false;
            ZoomOn.interactable = true;
            ZoomOff.interactable = false;
            funTripleChanceAnim.TogglelLeftScaleImage();
            funTripleChanceAnim.TogglelRightScaleImage();
        }
        /// <summary>
        /// The serial number is the array position; a button without BetAmount is skipped but still
        /// uses up its index.
        /// </summary>
        private void AssignBetButtonSerialNumbers()
        {
            for (int i = 0; i < m_BetableButtons.Length; i++)
            {
                BetAmount betAmount = m_BetableButtons[i].GetComponent<BetAmount>();
                if (betAmount != null)
                {
                    betAmount.SetSerialNumber(i);
                }
            }
        }

        /// <summary>
        /// After cancelling, a total of zero or less restores the start prompt and stops the Bet OK
        /// glow.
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

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// In non-printer mode with an unclaimed win it returns before anything changes, so no
        /// spine animation plays and isNoRotation keeps its value. Otherwise the roulette scale
        /// animation plays only when zoomed in, and the spine target animation always plays.
        /// </summary>
        public void RotateWheel()
        {
            if (isWinValueClaimed == false && ApiHandler.Instance.isPrinterEnabled==false)
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                return;
            }
            else
            {
                Debug.LogError("ROTATION FOR THIS TIME!");
                if (isZoomedOn == true)
                {
                    funTripleChanceAnim.SetAnimButtonInteractable(true);
                    funTripleChanceAnim.RouletteScaleAnimation();
                }
            }
            isWinAnimCompleted = false;
            spineTripleFunController.PlayTargetAnimation();
            isNoRotation = false;
        }

        /// <summary>
        /// Opens the table for the first digit, then blinks three cells built from the digits; for
        /// 7, 9, 2 these are "Bet_792", "Bet_92" and "Bet_2". The names hold three, two and one
        /// characters only when each argument is a single digit, so 0, 5, 3 gives "Bet_053".
        /// </summary>
        public void SetPrevWinValueGlow(int num1, int num2, int num3) //wining number 792
        {
            int firstIndex = num1;
            int secondIndex = num2;
            int thirdIndex = num3;

            triplesTableController.OpenBetTable(firstIndex);

            string exactMatch = $"{firstIndex}{secondIndex}{thirdIndex}";
            string firstTwoMatch = $"{secondIndex}{thirdIndex}";
            string firstMatch = $"{thirdIndex}";
            //sprite change by name
            StartSpriteChangeByName("Bet_" + exactMatch);
            StartSpriteChangeByName("Bet_" + firstTwoMatch);
            StartSpriteChangeByName("Bet_" + firstMatch);
        }

        /// <summary>
        /// Takes the same steps as SetPrevWinValueGlow: open the first digit's table, then blink
        /// the full, last-two and last-digit cells.
        /// </summary>
        public void SetWinValueGlow(int num1, int num2, int num3) //wining number 792
        {
           
            int firstIndex = num1;
            int secondIndex = num2;
            int thirdIndex = num3;
            
             triplesTableController.OpenBetTable(firstIndex);

            string exactMatch = $"{firstIndex}{secondIndex}{thirdIndex}";
            string firstTwoMatch = $"{secondIndex}{thirdIndex}";
            string firstMatch = $"{thirdIndex}";
            //sprite change by name
            StartSpriteChangeByName("Bet_" + exactMatch);
            StartSpriteChangeByName("Bet_" + firstTwoMatch);
            StartSpriteChangeByName("Bet_" + firstMatch);

        }

        /// <summary>
        /// The match ignores case and takes the first button with that name. Each match starts a
        /// new ChangeSprite loop and records it, while a missing name only logs a warning and
        /// leaves isWinSpriteChanged unchanged.
        /// </summary>
        public void StartSpriteChangeByName(string buttonName)
        {
            // Find the button manually by name
            Button matchingButton = m_AllGlowBetableButtons.FirstOrDefault(btn => btn.gameObject.name.Equals(buttonName, System.StringComparison.OrdinalIgnoreCase));

            if (matchingButton != null)
            {
                Coroutine coroutineInstance = StartCoroutine(ChangeSprite(matchingButton.GetComponent<Image>()));
                activeSpriteCoroutines.Add(coroutineInstance);
                isWinSpriteChanged = true;
            }
            else
            {
                Debug.LogWarning($"Button with name {buttonName} not found in m_AllGlowBetableButtons.");
            }
        }

        /// <summary>
        /// Each cycle fades the light green in over 0.25 seconds and out over 0.25 seconds, so one
        /// blink lasts about half a second. The flag is read only between cycles.
        /// </summary>
        private IEnumerator ChangeSprite(Image buttonImage)
        {
            isWinSpriteChanged = true;

            Color ligthGreen = new Color(0.196f, 1f, 0f);

            while (isWinSpriteChanged)
            {
                // Fade In (Alpha 0 → 1)
                yield return StartCoroutine(FadeColor(buttonImage, ligthGreen, 0.25f, fadeIn: true));

                // Fade Out (Alpha 1 → 0)
                yield return StartCoroutine(FadeColor(buttonImage, ligthGreen, 0.25f, fadeIn: false));
            }
        }
        /// <summary>
        /// Enables the image first so the fade is visible. Mathf.Lerp clamps its factor, so the
        /// last frame, where time passes duration, lands exactly on endAlpha.
        /// </summary>
        private IEnumerator FadeColor(Image image, Color targetColor, float duration, bool fadeIn)
        {
            image.enabled = true;

            float time = 0f;
            float startAlpha = fadeIn ? 0f : 1f;
            float endAlpha = fadeIn ? 1f : 0f;

            while (time < duration)
            {
                time += Time.deltaTime;
                float alpha = Mathf.Lerp(startAlpha, endAlpha, time / duration);
                image.color = new Color(targetColor.r, targetColor.g, targetColor.b, alpha);
                yield return null;
            }
        }
        
        /// <summary>
        /// Stops the blinking cells only if StartSpriteChangeByName or ChangeSprite has set the
        /// flag.
        /// </summary>
        public void StopBetWinGlow(){
            if(isWinSpriteChanged){
              StopSpriteChange();
            }
        }

        /// <summary>
        /// Also swaps back to the Bet button through DeActiveReBet. After the recorded loops are
        /// stopped, every glow cell is disabled and set to transparent white, whatever state its
        /// fade was in.
        /// </summary>
        public void StopSpriteChange()
        {            
            Debug.LogError("Stop Sprite Changeeeeeeeeeeeeeeeeeeeeeeeeeeeee");
            DeActiveReBet();
            isWinSpriteChanged = false;

            foreach (var coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
            activeSpriteCoroutines.Clear();

            // Reset all buttons' color alpha to 0
            foreach (var btn in m_AllGlowBetableButtons)
            {
                Image img = btn.GetComponent<Image>();
                if (img != null)
                {
                    img.enabled = false;
                    Color white = Color.white;
                    white.a = 0f;
                    img.color = white;   
                }
            }
        }

        /// <summary>
        /// Only changes the bottom message; the m_NotEnoughCoins popup is driven by
        /// ShowAndHideNotEnoughCoins.
        /// </summary>
        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = $"Score Insufficient.";
        }
        /// <summary>
        /// Scales the popup up from zero with an overshoot over 0.5 seconds, holds it for 2
        /// seconds, then shrinks it and deactivates it when that tween completes.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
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
        /// <summary>
        /// Printer mode shows the win and play amounts and returns without changing any button
        /// state. Otherwise a win of exactly 0 clears bets without refund, a positive win enables
        /// Take and marks it unclaimed while leaving betting controls as they are, and zero or a
        /// negative value unlocks betting and disables Take.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if(ApiHandler.Instance.isPrinterEnabled){
                m_TotalWinAmount.text = winAmount.ToString();
                m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
                return;
            }
            if(winAmount == 0){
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

        /// <summary>
        /// Toggles every betting control together; Take, Close, the zoom buttons and info are left
        /// untouched.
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

            foreach (var btn in m_TableControllerButtons)
            {
                btn.interactable = value;
            }

            foreach (var btn in m_BetableButtons)
            {
                btn.interactable = value;
            }

            foreach (var btn in m_CoinsButtons)
            {
                btn.interactable = value;
            }
        }

        /// <summary>
        /// Any displayed win is zeroed first. The bet is accepted only when the total is above
        /// zero; otherwise nothing more happens. After acceptance, non-printer mode locks all
        /// betting controls, while printer mode leaves them enabled for the next ticket.
        /// </summary>
        public void OnBetButtonClicked()
        {
            if (m_TotalWinAmount.text != "0")
            {
                    m_TotalWinAmount_Popup.text = "0";
                m_TotalWinAmount.text = "0";
            }
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                GlowBetOk(false);
                m_RebetButton.interactable = true;
                BetManager.Instance.CheckPlayerPlacedBets();
                StopBetWinGlow();
                if(!ApiHandler.Instance.isPrinterEnabled){
                    SetButtonInteractable(false);
                }
            }
        }
        /// <summary>
        /// Loads the scene whose name is set in mainMenuScence.
        /// </summary>
        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }

        /// <summary>
        /// Doubling requires coins at least equal to the current total; for example, a total of 200
        /// with 150 coins only shows the insufficient message.
        /// </summary>
        private void OnDoubleButtonClicked()
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            BetManager.Instance.DoubleBet();
        }

        /// <summary>
        /// Swaps back to Bet and stops any win blink before repeating the last bet on table 0, then
        /// glows Bet OK. The blink stop is repeated after Rebet, so it also ends any blink started
        /// during the rebet.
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
        /// Unlike the Take path, this clears bets with their coins returned.
        /// </summary>
        private void OnClearButtonClicked()
        {
            GlowBetOk(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }

        public void GlowTitleStark(bool value)
        {
            Image img = TitleStart.GetComponent<Image>();
            HandleGlow(TitleStart, img, value);
        }
        
        public void GlowCenterStar(bool value)
        {
            Image img = CenterRedStar.GetComponent<Image>();
            HandleGlow(CenterRedStar, img, value);
        }

        public void GlowBetOk(bool value)
        {
            Image img = BetOkGlow.GetComponent<Image>();
            HandleGlow(BetOkGlow, img, value);
        }

        public void GlowPrev(bool value)
        {
            Image img = PrevGlow.GetComponent<Image>();
            HandleGlow(PrevGlow, img, value);
        }

        public void GlowTake(bool value)
        {
            Image img = TakeGlow.GetComponent<Image>();
            HandleGlow(TakeGlow, img, value);
        }

        /// <summary>
        /// Turning a glow on activates the object and starts a loop only if none is recorded for
        /// that Image. Turning it off deactivates the object, stops and forgets any recorded loop,
        /// and resets alpha to 0; with no loop recorded, it only hides and resets the glow.
        /// </summary>
        private void HandleGlow(GameObject obj, Image img, bool value)
        {
            if (value)
            {
                obj.SetActive(true);
                if (!activeGlows.ContainsKey(img))
                {
                    Coroutine c = StartCoroutine(LoopGlow(img));
                    activeGlows[img] = c;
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
                img.color = SetAlpha(img.color, 0f); // Reset alpha
            }
        }

        /// <summary>
        /// An object named "Strar2" pulses over 1 second and all others over 0.5 seconds, half
        /// fading in and half fading out. The fades are yielded as nested enumerators, so stopping
        /// this coroutine stops the current fade as well.
        /// </summary>
        private IEnumerator LoopGlow(Image image)
        {
            float duration=0f;
            if (image.gameObject.name == "Strar2")
            {
                duration = 1f;
            }
            else
            {
                duration = 0.5f;
            }

            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2f);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2f);
            }
        }


        /// <summary>
        /// Keeps the RGB values the image had when the fade began and sets the exact target alpha
        /// after the loop, so frame timing cannot leave a partial value.
        /// </summary>
        private IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
        {
            float elapsed = 0f;
            Color originalColor = image.color;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float alpha = Mathf.Lerp(from, to, elapsed / duration);
                image.color = SetAlpha(originalColor, alpha);
                yield return null;
            }

            image.color = SetAlpha(originalColor, to);
        }

        /// <summary>
        /// Color is a struct, so this changes a copy; callers must assign the returned value back
        /// to the image.
        /// </summary>
        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        //SET Button Active or DisActive
        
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
        /// ResetMessage is found by name string after 2 seconds, so renaming that method silently
        /// stops the reset.
        /// </summary>
        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            Invoke("ResetMessage", 2f);
        }
        
        private void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -1";
        }
        
        /// <summary>
        /// Holds the running count so AnimateWinAmount can stop it before starting a new one.
        /// </summary>
        private Coroutine winAmountCoroutine;
        /// <summary>
        /// Shared across counts, so tick sounds are at least 0.07 seconds apart even when one count
        /// replaces another.
        /// </summary>
        private float lastTickSoundTime = 0f;

        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// The decaying sequence runs from the rounded target down to 0, and counting up reverses
        /// it so the count starts at 0. playedTick is reset on every step, so a tick is due
        /// whenever the value moved in the counting direction; the first step matches
        /// previousAmount and stays silent. The final line pins the text to 0 or to the rounded
        /// target.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> decaySequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), 0.6666667F, 1);
            if (!countDown)
                decaySequence.Reverse();
            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;

            foreach (int amount in decaySequence)
            {
                bool playedTick = false;

                if (countDown)
                {
                    if (amount < previousAmount && !playedTick)
                    {
                        playedTick = true;
                    }
                }
                else
                {
                    if (amount > previousAmount && !playedTick)
                    {
                        playedTick = true;
                    }
                }

                if (playedTick && (Time.time - lastTickSoundTime >= 0.07f))
                {
                    SoundManager.Instance.PlayTickSound();
                    lastTickSoundTime = Time.time;
                }

                previousAmount = amount;
                m_TotalWinAmount.text = amount.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // Final value
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }





        /// <summary>
        /// Multiplies by about two thirds while the value is at least minValue, skipping a rounded
        /// value equal to the previous one, as when 2.4 and 1.6 both round to 2. For example, 5
        /// gives 5, 3, 2, 1, 0. A start below minValue skips the loop and returns only [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667F, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                    sequence.Add(rounded);

                current *= decayFactor;
            }
            sequence.Add(0);
            return sequence;
        }
    }
}
