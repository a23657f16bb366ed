/*
 * Runs the roulette screen's interface. Start wires the bet, double, rebet, clear, take, close,
 * info and cancel controls, Update maps the Enter, Space and Escape keys onto them, and the
 * handlers pass bet actions to BetManager and win and claim data to ApiHandler. The flag
 * isWinValueClaimed controls each round: while a positive win is unclaimed, Take is enabled and
 * RotateWheel skips the spin, until the win is taken or a zero win arrives. The Bet and Rebet
 * buttons swap visibility through ActiveReBet and DeActiveReBet, and ResetAllWinGlows always swaps
 * back to Bet. Glows, blinks, sprite loops and the win counter run as coroutines or tweens, and
 * most are kept in fields or dictionaries so they can be stopped without starting duplicates.
 */
using DG.Tweening;
using FunRoulette;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FunRoulette
{
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; later copies destroy themselves, so other scripts can reach
    /// this screen through UIManager.Instance.
    /// </summary>
    public static UIManager Instance { get; private set; } // Singleton instance


    public bool isZoomedOn = true;
    public RouletteAnimations rouletteAnimations;
    public ChipsGrand chipsPrefab;
    public HistoryBase historyPrefab;


    public TextMeshProUGUI m_TotalBetPlaced;  // Text to display total bet amount
    private float winAmount;  // Store the win amount for reference

    public TextMeshProUGUI m_BottomMessageBox;
    public TextMeshProUGUI m_TimerText;  // Reference to Timer Text UI
    public TextMeshProUGUI m_DemoGameMessage;
    public Button m_RebetButton;  // Separate Rebet Button
    [SerializeField]
    public Button m_BetButton;   // Bet Button Reference
    [SerializeField]
    private Button m_DoubleButton; // Double Button Reference
    [SerializeField]
    private Button m_ClearButton;  // Clear Button (puraane bets delete)
    [SerializeField]
    public Button m_CloseButton;

    public Button[] m_BetableButtons;
    public Button[] m_CoinsButtons;

    public InfoPanel infoPanel;


    public BarcodeGenerator_FunRoullete barcodeGenerator;
    [SerializeField]
    private GameObject m_InfoPanel;
    [SerializeField]
    private Button m_InfoButton;
    [SerializeField]
    private Button m_InfoButtonClose;
    [SerializeField]
    private Button[] m_TableBetableButtons;
    [SerializeField]
    private Button[] m_TableGlowButtons;
    [SerializeField]
    private GameObject m_NotEnoughCoins;

    [SerializeField]
    private Button CancelSpecificBet;


    public Image Title;
    // Array to hold your sprites
    public Sprite TitleSpritesShine;
    public Sprite TitleSpritesDefalut;
    public Sprite[] TitleSprites;
    public Image Diamond;   // Assign the UI Image component in the inspector
    public Sprite DefaultDiamond;
    public Sprite[] DiamondSprites;  // Sprites for animation

    public bool isTableScaled = false;
    public bool hasScaledTable = false;
    private float m_TitleChangeInterval = 0.2f;
    /// <summary>
    /// False while a positive win is waiting to be taken; RotateWheel reads it to decide whether
    /// the wheel spins this round.
    /// </summary>
    private bool isWinValueClaimed = true;

    /// <summary>
    /// Cleared when RotateWheel starts the wheel animation.
    /// </summary>
    public bool isWinAnimCompleted = true;

    public GameObject TimerGlow;
    public GameObject BetOkGlow;
    public GameObject PrevGlow;

    private Coroutine timerBlinkCoroutine;
    private float blinkInterval = 0.3f;


    /// <summary>
    /// One running fade coroutine per glow image, so switching a glow on twice does not start a
    /// second loop and switching it off can stop the right one.
    /// </summary>
    private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();
    private Coroutine animationCoroutine;
    public float animationSpeed = 0.2f; // Time between frames

    /// <summary>
    /// Shared by every loop of the title tween callback, so the sprite cycle keeps its place
    /// between callbacks instead of restarting at zero.
    /// </summary>
    private int currentIndex = 0;  // Track the current sprite index



    public GameObject Table;
    public bool isDeviceFold = false;

    public DatePicker[] datePicker;
    public DatePicker m_FromHistoryDatePicker;
    public DatePicker m_ToHistoryDatePicker;
    public DatePicker m_FromReportDatePicker;
    public DatePicker m_ToReportDatePicker;

    [Header("Take Win PopUp")]
    public GameObject m_TakeWinPopUp;               // Win Pop up on scene begin
    public Button m_TakeButton;                     // Take Win
    public TextMeshProUGUI m_WinNumber;             // Win Number Text
    public TextMeshProUGUI m_WinDrawTime;                // Win Draw Number Text
    public TextMeshProUGUI m_TotalWinAmount;        // Win Amount Text
    public TextMeshProUGUI m_TotalWinAmount_Popup;  // Win Amount Text for Pop up

    public SpineRoulleteController spineRoulleteController;

    /// <summary>
    /// Set by RotateWheel when a spin is skipped because a win is unclaimed; OnTakeButtonClicked
    /// then does not offer Rebet.
    /// </summary>
    public bool isNoRotation = false;

    /// <summary>
    /// Pulse coroutines keyed by full button name such as "MBet_17", so a later glow or reset for
    /// the same cell can find and stop them.
    /// </summary>
    private Dictionary<string, Coroutine> glowCoroutines = new Dictionary<string, Coroutine>();
    /// <summary>
    /// Tried in this order by SetWinGlow and ResetGlow; the first prefix whose button exists for a
    /// number is the only one used.
    /// </summary>
    private readonly string[] buttonPrefixes = { "MBet_", "LBet_" };

    public string mainMenuScence;


    /// <summary>
    /// The first instance keeps itself; any later one destroys its whole GameObject, not just this
    /// component.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);  // Prevent multiple instances
        }
    }

    /// <summary>
    /// Checks the connection before wiring anything, because a lost connection leaves the scene at
    /// once.
    /// </summary>
    void Start()
    {
        CheckForInternet();

        m_DemoGameMessage.text = "";

        // Screens from 900 to 950 pixels tall are treated as a folded device, and the table is
        // stretched 1.2 times horizontally; SetBackTableScale applies the same stretch again
        // later.
        if (Screen.height >= 900 && Screen.height <= 950)
        {
            isDeviceFold = true;
            Table.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1, 1);

        }
        else
        {
            isDeviceFold = false;
        }


        // The title cycle indexes TitleSprites with a modulo, so it is started only when the array
        // has at least one sprite.
        if (TitleSprites.Length > 0)
        {
            LoopTilteSpriteChange();
        }


        if (m_TakeWinPopUp != null)
        {
            m_TakeWinPopUp.SetActive(false);
        }
        m_NotEnoughCoins.SetActive(false);

        m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
        m_BetButton.onClick.AddListener(OnBetButtonClicked);
        m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
        m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
        m_ClearButton.onClick.AddListener(OnClearButtonClicked);
        m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
        m_InfoButton.onClick.AddListener(InfoButton);
        m_InfoButtonClose.onClick.AddListener(() =>
        {
            m_InfoPanel.SetActive(false);
            foreach (var item in datePicker)
            {
                item.Hide();
            }
        });
        CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);
        m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";

        BetOkGlow.SetActive(false);
        PrevGlow.SetActive(false);

        // Alpha starts at zero so the first fade-in of each glow rises from invisible.
        if (BetOkGlow)
            BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0);
        if (PrevGlow)
            PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0);
        // Starts with Bet visible and Rebet hidden; Take stays disabled until a win is reported.
        DeActiveReBet();

        m_TakeButton.interactable = false;
        SoundManager.Instance.PlayWelcomeSound();
    }

    public void InfoButton()
    {
        m_InfoPanel.SetActive(true);
    }

    /// <summary>
    /// Enter presses Bet when it is usable and otherwise Rebet, Space presses Take, and Escape
    /// leaves the scene only while the close button is interactable.
    /// </summary>
    void Update()
    {
        // Enter Key for Bet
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
        // Space Key for Win
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (m_TakeButton != null && m_TakeButton.interactable && m_TakeButton.gameObject.activeInHierarchy)
            {
                Debug.LogError("Take Button Clicked KeyBoarddd");
                OnTakeButtonClicked();
            }
        }
        // Esc Key for close
        if (Input.GetKeyDown(KeyCode.Escape))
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

    /// <summary>
    /// SceneManager.LoadScene finishes on a later frame, so the PlayerPrefs write after
    /// OnCloseButtonClicked still runs in this call.
    /// </summary>
    public void CheckForInternet()
    {
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable() == false)
        {
            OnCloseButtonClicked();
            PlayerPrefs.SetInt("NoInternet", 1);
        }
    }

    /// <summary>
    /// With printing enabled, the win is shown through SetTotalWinAmountValue. Otherwise a positive
    /// win enables Take, locks all betting controls, blocks the next spin and opens the popup. A
    /// zero win hides the popup and allows spinning.
    /// </summary>
    public void CheckPreviousWinnValue() //Which can be claimed
    {
        if (ApiHandler.Instance.isPrinterEnabled)
        {
            SetTotalWinAmountValue();
            return;
        }

        if (ApiHandler.Instance.GetWinAmountValue() > 0)
        {

            print("Previous Win Value");
            m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
            m_TotalWinAmount_Popup.text = ApiHandler.Instance.GetWinAmountValue().ToString();

            // Active take win btn and open pop up if there is win value
            m_TakeButton.interactable = true;


            SetButtonInteractable(false);

            // Not Able to Bet 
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

    /// <summary>
    /// The null check keeps a second blink coroutine from starting while one is already running.
    /// </summary>
    public void StartTimerBlink()
    {
        if (timerBlinkCoroutine == null)
            timerBlinkCoroutine = StartCoroutine(TimerBlink());
    }

    public void StopTimerBlink()
    {
        if (timerBlinkCoroutine != null)
        {
            StopCoroutine(timerBlinkCoroutine);
            timerBlinkCoroutine = null;
            TimerGlow.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the glow every 0.3 seconds, so one full on-off blink takes 0.6 seconds; it runs until
    /// StopTimerBlink stops it.
    /// </summary>
    IEnumerator TimerBlink()
    {
        while (true)
        {
            TimerGlow.SetActive(!TimerGlow.activeSelf);
            yield return new WaitForSeconds(blinkInterval);
        }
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

    /// <summary>
    /// Switching on shows the object and starts one fade loop per image. Switching off hides it,
    /// stops and forgets the loop, and sets alpha to zero so the next start fades in from nothing.
    /// </summary>
    void HandleGlow(GameObject obj, Image img, bool value)
    {
        if (value)
        {
            obj.SetActive(true);
            if (!activeGlows.ContainsKey(img))
            {
                Coroutine coroutine = StartCoroutine(LoopGlow(img));
                activeGlows[img] = coroutine;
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
            img.color = SetAlpha(img.color, 0); // reset alpha
        }
    }

    /// <summary>
    /// The 0.5-second cycle is split evenly: 0.25 seconds fading in and 0.25 seconds fading out,
    /// repeated until the coroutine is stopped.
    /// </summary>
    IEnumerator LoopGlow(Image image)
    {
        float duration = 0.5f; // Half-second fade in and out

        while (true)
        {
            yield return FadeImageAlpha(image, 0f, 1f, duration / 2);
            yield return FadeImageAlpha(image, 1f, 0f, duration / 2);
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps its factor, so a frame that pushes elapsed past duration cannot overshoot.
    /// The last line sets the exact target even when the loop ends between frames.
    /// </summary>
    IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
    {
        float elapsed = 0f;
        Color color = image.color;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float alpha = Mathf.Lerp(from, to, elapsed / duration);
            image.color = SetAlpha(color, alpha);
            yield return null;
        }

        image.color = SetAlpha(color, to); // Ensure final alpha is set
    }

    /// <summary>
    /// Color is a struct, so changing the copy's alpha and returning it is how the alpha reaches
    /// the caller.
    /// </summary>
    Color SetAlpha(Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    //TakeButton Logic
    public void OnTakeButtonClicked()
    {
        // Clears the round's bets without refunding coins, then counts the displayed win down to
        // zero; text that does not parse as a number is simply reset to zero.
        BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

        //Animmation for Take Win Coins
        if (float.TryParse(m_TotalWinAmount.text, out float targetAmount))
        {
            AnimateWinAmount(targetAmount, true);   // true = count down

        }
        else
        {
            m_TotalWinAmount.text = "0";
            m_TotalWinAmount_Popup.text = "0";
        }
        spineRoulleteController.CancelTakeWinPopUp();
        m_TakeWinPopUp.SetActive(false);
        m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";

        ApiHandler.Instance.ClaimTempWinAmount();

        // ResetAllWinGlows shows Bet again, so ActiveReBet has to come after it for Rebet to end
        // up visible.
        ResetAllWinGlows();
        if (!isNoRotation)
        {
            ActiveReBet();
        }
        SetButtonInteractable(true);
        m_TakeButton.interactable = false;
        isWinValueClaimed = true;


    }

    public void SetBackTableScale()
    {
        if (Screen.height >= 900 && Screen.height <= 950)
        {
            Table.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1, 1);
        }
    }

    /// <summary>
    /// The sequence waits 0.2 seconds, shows the next sprite and repeats forever. With four sprites
    /// the title shows 0, 1, 2, 3, 0 and so on. The tween is not stored, so this class never stops
    /// it.
    /// </summary>
    void LoopTilteSpriteChange()
    {
        // Create a sequence for cycling through the sprites
        Sequence sequence = DOTween.Sequence();

        // Loop through each sprite, setting it after the delay
        sequence.AppendInterval(m_TitleChangeInterval)
                .AppendCallback(() =>
                {
                    Title.sprite = TitleSprites[currentIndex]; // Change to the current sprite
                    currentIndex = (currentIndex + 1) % TitleSprites.Length; // Increment or loop back to 0
                })
                .SetLoops(-1); // Loop indefinitely (-1)
    }



    // Call this when you want to start the animation
    public void StartDiamondAnimation()
    {
        if (animationCoroutine != null)
            return; // Already running

        // The stored handle makes a second start call do nothing while the animation runs.
        animationCoroutine = StartCoroutine(AnimateDiamond());
    }

    // Call this when you want to stop the animation
    public void StopDiamondAnimation()
    {
        // The sprite is reset to the default even when no animation was running.
        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
            animationCoroutine = null;
        }

        Diamond.sprite = DefaultDiamond;
    }

    /// <summary>
    /// The index is local, so every restart begins at the first sprite; each frame is held for
    /// animationSpeed seconds.
    /// </summary>
    IEnumerator AnimateDiamond()
    {
        int index = 0;

        while (true)
        {
            Diamond.sprite = DiamondSprites[index];
            index = (index + 1) % DiamondSprites.Length;
            yield return new WaitForSeconds(animationSpeed);
        }
    }

    /// <summary>
    /// When no bet remains after the cancel, the start prompt returns and the Bet OK glow is
    /// switched off.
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
    /// A spin happens only after any win has been claimed. If the table is zoomed and scaled up, it
    /// is restored first, and then the roulette scale animation runs before the wheel plays.
    /// Otherwise Rebet is hidden and isNoRotation is set so the later Take does not bring Rebet
    /// back.
    /// </summary>
    public void RotateWheel()
    {
        if (isWinValueClaimed == true)
        {
            if (isZoomedOn && isTableScaled)
            {
                rouletteAnimations.RestoreTableScaleAnimation();
            }

            if (isZoomedOn)
            {
                rouletteAnimations.RouletteScaleAnimation();
            }
            isWinAnimCompleted = false;
            spineRoulleteController.PlayTargetAnimation();
            isNoRotation = false;
        }
        else
        {
            Debug.LogError("NO ROTATION FOR THIS TIME!");
            DeActiveReBet();
            isNoRotation = true;
        }
    }

    //Show and Hid (Not Enough Coins in User Wallet)

    public void ShowNotEnoughCoins()
    {
        m_BottomMessageBox.text = "Score Insufficient."; // Display "Not Enough Coins" message
    }

    /// <summary>
    /// The panel pops in over 0.5 seconds and starts shrinking 2 seconds after the pop-in begins.
    /// It is deactivated only when the shrink tween completes.
    /// </summary>
    IEnumerator ShowAndHideNotEnoughCoins()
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

    // Functions for logic

    public void SetTotalWinAmountValue()
    {
        winAmount = ApiHandler.Instance.GetWinAmountValue();
        if (ApiHandler.Instance.isPrinterEnabled)
        {
            m_TotalWinAmount.text = winAmount.ToString();
            m_TotalWinAmount_Popup.text = winAmount.ToString();

            m_TotalBetPlaced.text = ApiHandler.Instance.GetPlayAmountValue().ToString();
            return;
        }

        if (winAmount == 0)
        {
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
        }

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
        m_TotalWinAmount_Popup.text = winAmount.ToString();
    }

    // Function to set button interactivity for Bet Placement
    public void SetButtonInteractable(bool value)
    {
        m_BetButton.interactable = value;
        m_DoubleButton.interactable = value;
        m_RebetButton.interactable = value;
        m_ClearButton.interactable = value;
        CancelSpecificBet.interactable = value;
        rouletteAnimations.ScaleTable.interactable = value;

        foreach (var item in m_BetableButtons)
        {
            item.interactable = value;
        }
        foreach (var item in m_CoinsButtons)
        {
            item.interactable = value;
        }
    }


    // Bet Button Logic (Confirm Bet)
    public void OnBetButtonClicked()
    {

        // A new confirmed bet clears the win display left from the last round.
        if (m_TotalWinAmount.text != "0")
        {
            m_TotalWinAmount.text = "0";
            m_TotalWinAmount_Popup.text = "0";
        }

        // Nothing happens without a placed bet. If the connection is lost, the player leaves the
        // scene before the bet is confirmed. Otherwise the table zoom is undone, betting is
        // locked, the glows are cleared, and BetManager takes over from CheckPlayerPlacedBets.
        if (BetManager.Instance.GetTotalBetAmount() > 0)
        {
            if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable() == false)
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
                return;
            }
            Debug.LogError("BetAccepted....");
            m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
            print(("Bet Button Clicked Print the Ticket"));
            if (isZoomedOn)
            {
                rouletteAnimations.RestoreTableScaleAnimation();
            }
            m_RebetButton.interactable = true;
            SetButtonInteractable(false);
            GlowBetOk(false);
            ResetAllWinGlows();

            BetManager.Instance.CheckPlayerPlacedBets();
        }
    }


    public void OnCloseButtonClicked()
    {
        SceneManager.LoadScene(mainMenuScence);
    }
    /// <summary>
    /// Doubling needs at least the current total bet in coins, since doubling adds that much again.
    /// With 40 coins and a 50 bet it stops with the insufficient-score message.
    /// </summary>
    private void OnDoubleButtonClicked()
    {
        float TotalCoinsHave = PlayerData.Instance.GetTotalCoins();
        float TotalBetAmount = BetManager.Instance.GetTotalBetAmount();

        if (TotalCoinsHave < TotalBetAmount)
        {
            Debug.Log("Not enough coins Double Wala!");
            Instance.ShowNotEnoughCoins(); // Show "Not Enough Coins" message
            return;
        }
        BetManager.Instance.DoubleBet();
    }

    /// <summary>
    /// Rebet is hidden first, then the previous bets are placed again. Bet OK glows only when the
    /// restored total is at least 5.
    /// </summary>
    private void OnRebetButtonClicked()
    {
        DeActiveReBet();
        BetManager.Instance.Rebet();
        ResetAllWinGlows();

        if (BetManager.Instance.GetTotalBetAmount() >= 5f)
        {
            GlowBetOk(true);
        }

    }

    private void OnClearButtonClicked()
    {
        BetOkGlow.SetActive(false);
        BetManager.Instance.ClearAllBetAndReturnCoins();
    }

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
    /// Stops any earlier pulse for the same cell before starting a new one, so a cell never has two
    /// pulses. The first button matching a prefix ends the search, so "MBet_" wins over "LBet_"
    /// when both exist.
    /// </summary>
    public void SetWinGlow(string number)
    {
        Debug.LogError("SetWinGlow called with number: " + number);

        foreach (string prefix in buttonPrefixes)
        {
            string targetName = prefix + number;

            foreach (var button in m_TableGlowButtons)
            {
                if (button != null && button.name.Equals(targetName))
                {
                    var betAmount = button.GetComponent<BetAmount>();
                    if (betAmount != null)
                    {
                        if (glowCoroutines.ContainsKey(targetName))
                        {
                            StopCoroutine(glowCoroutines[targetName]);
                            glowCoroutines.Remove(targetName);
                        }

                        Coroutine glowCoroutine = StartCoroutine(PulseGlow(betAmount));
                        glowCoroutines[targetName] = glowCoroutine;
                    }
                    else
                    {
                        Debug.LogWarning($"Button '{targetName}' does not have a BetAmount component.");
                    }

                    return;
                }
            }
        }

        Debug.LogWarning("No button found for number " + number + " in available prefixes.");
    }

    /// <summary>
    /// Each fade takes 0.2 seconds, so a full pulse lasts 0.4 seconds. t is reset to zero instead
    /// of carrying its overshoot, so each fade may run one frame longer.
    /// </summary>
    private IEnumerator PulseGlow(BetAmount betAmount)
    {
        float duration = 0.2f;
        float t = 0f;
        bool fadingIn = true;


        while (true)
        {
            t += Time.deltaTime / duration;

            float alpha = fadingIn ? Mathf.Lerp(0f, 1f, t) : Mathf.Lerp(1f, 0f, t);


            foreach (var renderer in betAmount.BetHighligts)
            {
                Color color = renderer.color;
                color.a = alpha;
                renderer.color = color;
            }

            if (t >= 1f)
            {
                fadingIn = !fadingIn;
                t = 0f;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Keys are copied with ToList because ResetGlow removes entries from glowCoroutines during the
    /// loop. Each key such as "LBet_7" is split at the underscore to give "7".
    /// </summary>
    public void ResetAllWinGlows()
    {
        DeActiveReBet();
        foreach (var number in glowCoroutines.Keys.ToList())
        {
            string n = number.Split('_')[1];
            ResetGlow(n);
        }


        glowCoroutines.Clear();
    }

    /// <summary>
    /// Stops the pulse for the first matching prefix button and sets all of its highlight alphas to
    /// zero, so the cell is left fully hidden rather than mid-fade.
    /// </summary>
    public void ResetGlow(string number)
    {

        foreach (string prefix in buttonPrefixes)
        {
            string targetName = prefix + number;

            foreach (var button in m_TableGlowButtons)
            {
                if (button != null && button.name.Equals(targetName))
                {
                    var betAmount = button.GetComponent<BetAmount>();
                    if (betAmount != null)
                    {
                        if (glowCoroutines.ContainsKey(targetName))
                        {
                            StopCoroutine(glowCoroutines[targetName]);
                            glowCoroutines.Remove(targetName);
                        }


                        foreach (var renderer in betAmount.BetHighligts)
                        {
                            Color color = renderer.color;
                            color.a = 0;
                            renderer.color = color;
                        }
                    }

                    return;
                }
            }
        }
    }

    public void ShowMaxBetReached()
    {
        m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
        // Invoke finds the method by its name, so this string must match ResetMessage exactly; the
        // prompt comes back after 2 seconds.
        Invoke("ResetMessage", 2f);
    }

    void ResetMessage()
    {
        m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -1";
    }


    #region Animate Win Amount

    private Coroutine winAmountCoroutine;
    /// <summary>
    /// Shared across runs of the counter so ticks stay at least 0.07 seconds apart, even when a new
    /// count starts right after another.
    /// </summary>
    private float lastTickSoundTime = 0f;
    /// <summary>
    /// Any counter already running is stopped first, so two coroutines never write the win text at
    /// the same time.
    /// </summary>
    public void AnimateWinAmount(float targetAmount, bool countDown = false)
    {
        if (winAmountCoroutine != null)
            StopCoroutine(winAmountCoroutine);

        winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
    }

    /// <summary>
    /// Count-up uses the sequence reversed and starts comparing from 0; count-down starts from the
    /// target. Either way the first step repeats the start value and gives no tick. Each step waits
    /// 0.08 seconds, so a win of 100 takes thirteen steps, about 1.04 seconds.
    /// </summary>
    private IEnumerator CountWinAmount(float targetAmount, bool countDown)
    {
        List<int> sequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), decayFactor: 0.6666666666666666666666666666666f);

        if (!countDown)
            sequence.Reverse();

        int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;

        foreach (int amount in sequence)
        {
            bool shouldPlayTick = false;

            if (countDown && amount < previousAmount)
                shouldPlayTick = true;
            else if (!countDown && amount > previousAmount)
                shouldPlayTick = true;
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                if (shouldPlayTick && Time.time - lastTickSoundTime >= 0.07f)
                {
                    SoundManager.Instance.PlayTickSound();
                    lastTickSoundTime = Time.time;
                }
            }
            else
            {
                if (shouldPlayTick && Time.time - lastTickSoundTime >= 0.07f)
                {
                    SoundManager.Instance.PlayTickSound();
                    lastTickSoundTime = Time.time;
                }
            }

            previousAmount = amount;

            m_TotalWinAmount.text = amount.ToString();
            yield return new WaitForSeconds(0.08f);
        }

        // The final value is written again so the display ends exactly at 0 or at the rounded
        // target.
        m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();

        if (ApiHandler.Instance.isPrinterEnabled)
        {
            SoundManager.Instance.PlayTakeButtonSound();
        }
    }


    /// <summary>
    /// Multiplies by two thirds until the value drops below minValue, skipping any value that
    /// rounds to the previous one, then appends 0. For 100 this gives 100, 67, 44, 30, 20, 13, 9,
    /// 6, 4, 3, 2, 1, 0. A start below minValue, such as 0 or a negative amount, yields just 0.
    /// </summary>
    private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666666666666666666666666666666f, int minValue = 1)
    {
        List<int> sequence = new List<int>();

        for (float val = startAmount; val >= minValue; val *= decayFactor)
        {
            int rounded = Mathf.RoundToInt(val);

            if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
            {
                sequence.Add(rounded);
            }
        }

        sequence.Add(0);

        return sequence;
    }

    #endregion
}
}
