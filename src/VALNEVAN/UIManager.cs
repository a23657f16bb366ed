/*
 * Runs the betting table screen. Start binds the buttons, and the class shows timed pop-ups and
 * copies bet and win state from BetManager and ApiHandler into text fields. In the bet flow,
 * OnBetButtonClicked locks the bet buttons and hands the bets to BetManager, and SetBetMessage
 * later refreshes the balance, clears the bets and unlocks. In the win flow,
 * SetTotalWinAmountValue or CheckPreviousWinnValue fill the take-win pop-up and clear
 * isWinValueClaimed until OnTakeButtonClicked claims the win. Losing the internet, leaving the
 * table and pressing Escape all load the main menu scene.
 */
using System.Collections;
using DG.Tweening;
using UI.Dates;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace VALNEVAN
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance in Awake. Unlike PlayerData and SoundManager, it is not kept
        /// across scene loads.
        /// </summary>
        public static UIManager Instance { get; private set; }
        public WinAimation m_winAnimation;
        public BarcodeGenerator_Valnevan barcodeGenerator;
        public TextMeshProUGUI UserName;
        public Button m_BetButton;

        [Header("Chip Sprites")]
        public ChipsGrand chipsPrefab;
        public Sprite chip5Sprite;
        public Sprite chip10Sprite;
        public Sprite chip100Sprite;
        public Sprite chip1KSprite;
        public Sprite chip10KSprite;
        public Sprite chip1LSprite;
        public Sprite chip10LSprite;

        [Header("History")]
        public HistoryBase historyPrefab;

        public TextMeshProUGUI m_CurrentBetAmount, m_TotalBetPlaced, m_TotalWinAmount, m_TotalWinAmount_AnimUI;
        public Image timerFillImage;
        [Header("Timer Fill Image")]
        public float maxTimerValue = 60f; // Max value at the start of the round.
        public TextMeshProUGUI m_TimerText;

        [Header("Buttons")]
        public Button m_CloseButton;
        public Button[] m_BetableButtons;
        public Button[] m_BetDataWinAnimButton;
        public Button[] m_BetDataLocalUI;
        public Button m_PlusCurrentBetButton;
        public Button m_MinusCurrentBetButton;
        public Button m_MenuButton;
        public Button m_LeaveTableButton;
        public Button m_MenuPanelCloseButton;

        [Header("Win Animations Icon")]
        public Sprite m_Icon1;
        public Sprite m_Icon2;
        public Sprite m_Icon3;
        public Sprite m_Icon4;
        public Sprite m_Icon5;
        public Sprite m_Icon6;
        public Sprite m_Icon7;
        public Sprite m_Icon8;
        public Sprite m_Icon9;
        public Sprite m_Icon10;
        public Sprite m_Icon11;
        public Sprite m_Icon12;

        [SerializeField]
        GameObject m_NotEnoughCoins, m_MenuPanel;

        [Space]
        public Button m_InfoPanelButton;
        public Button m_CloseInfoPanel;
        public GameObject m_InfoPanel;

        [Space]
        public Button m_ResultButton;
        public Button m_CloseResultPanel;
        public GameObject m_ResultPanel;

        public InfoPanel infoPanel;
        public DatePicker[] datePicker;
        public DatePicker m_FromHistoryDatePicker, m_ToHistoryDatePicker, m_FromReportDatePicker, m_ToReportDatePicker;

        [Header("Take Win PopUp")]
        public GameObject m_TakeWinPopUp;
        public Button m_TakeButton;
        public TextMeshProUGUI m_WinNumber;
        public TextMeshProUGUI m_WinDrawTime;
        public TextMeshProUGUI m_TotalWinAmount_Popup;
        /// <summary>
        /// Last win amount read from ApiHandler by SetTotalWinAmountValue.
        /// </summary>
        float winAmount = 0;

        public GameObject m_BetMessagePanel;
        public TextMeshProUGUI m_BetMessage;
        private Tween betMessageTween;
        /// <summary>
        /// isBetAccepted turns true when a bet is submitted. isWinValueClaimed stays false while a
        /// positive win waits for the Take button.
        /// </summary>
        public bool isBetAccepted = false, isWinValueClaimed = true;
        /// <summary>
        /// Scene name loaded by OnCloseButtonClicked.
        /// </summary>
        public string mainMenuScence;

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

        private void Start()
        {
            // The take-win pop-up is optional. The win methods check it for null and then skip
            // pop-up handling.
            if (m_TakeWinPopUp != null)
                m_TakeWinPopUp.SetActive(false);
            // GetString returns an empty string when no "username" key is saved.
            UserName.text = PlayerPrefs.GetString("username");
            // When offline, this requests the main menu scene and sets the NoInternet flag; the
            // rest of Start still runs.
            CheckForInternet();
            m_NotEnoughCoins.SetActive(false);
            m_MenuPanel.SetActive(false);

            // Bind buttons
            m_PlusCurrentBetButton.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayCoinSelectSound();
                BetManager.Instance.OnPlusCurrentBetButtonClicked();
            });

            m_MinusCurrentBetButton.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayCoinSelectSound();
                BetManager.Instance.OnMinusCurrentBetButtonClicked();
            });

            m_MenuButton.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayButtonClickSound();
                print("Menu Open");
                m_MenuPanel.SetActive(true);
            });

            m_MenuPanelCloseButton.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayButtonClickSound();
                print("Menu CLose");
                m_MenuPanel.SetActive(false);
            });

            // OnCloseButtonClicked plays the click sound itself, so none is played here.
            m_LeaveTableButton.onClick.AddListener(() =>
            {
                OnCloseButtonClicked();
            });

            m_InfoPanelButton.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayButtonClickSound();
                InfoButton();
            });

            m_CloseInfoPanel.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayButtonClickSound();
                m_InfoPanel.SetActive(false);
                // Closing the info panel also hides every date picker in the array, so none stays
                // open behind it.
                foreach (var dp in datePicker)
                {
                    dp.Hide();
                }
            });

            m_ResultButton.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayButtonClickSound();
                m_ResultPanel.SetActive(true);
            });

            m_CloseResultPanel.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayButtonClickSound();
                m_ResultPanel.SetActive(false);
            });

            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            // Bound only when a Take button exists, matching the optional pop-up.
            if (m_TakeButton != null)
                m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
        }

        public void InfoButton()
        {
            m_InfoPanel.SetActive(true);
        }

        public void CheckPreviousWinnValue()
        {
            // Returns without any change when there is no pop-up or when printer mode is on.
            if (m_TakeWinPopUp == null || ApiHandler.Instance.isPrinterEnabled )
            {
                return; // this button is not used in Printer Mode and always claims btn interactble should be false.
            }
            

            // A positive win still pending from earlier opens the pop-up and locks betting until
            // the Take button claims it.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                 
                print("Previous Win Value");
                m_TotalWinAmount.text = "Win : " + ApiHandler.Instance.GetWinAmountValue().ToString();
                m_TotalWinAmount_Popup.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_TakeButton.interactable = true;
                SetButtonInteractable(false);
                isWinValueClaimed = false;
                ApiHandler.Instance.FetchDrawBalance();
                m_TakeWinPopUp.SetActive(true);
            }
            else
            {
                Debug.Log("No Previous Win Value Claimed");
                m_TakeButton.interactable = false;
                isWinValueClaimed = true;
                m_TakeWinPopUp.SetActive(false);
            }
            
        }

        public void CheckForInternet()
        {
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
            }
        }

        /// <summary>
        /// Picks the largest threshold the amount reaches. For example, 2500 gives chip1KSprite and
        /// 99999 gives chip10KSprite. Anything below 10, including 0 and negative amounts, gives
        /// chip5Sprite.
        /// </summary>
        public Sprite GetChipSprite(float amount)
        {
            if (amount >= 1000000)
                return chip10LSprite;
            else if (amount >= 100000)
                return chip1LSprite;
            else if (amount >= 10000)
                return chip10KSprite;
            else if (amount >= 1000)
                return chip1KSprite;
            else if (amount >= 100)
                return chip100Sprite;
            else if (amount >= 10)
                return chip10Sprite;
            else
                return chip5Sprite;
        }

        /// <summary>
        /// Shows the message and then resets the table: it refetches the balance without animation,
        /// clears the bets and re-enables the bet buttons.
        /// </summary>
        public void SetBetMessage(string message)
        {
            m_BetMessage.text = message;
            PlayerData.Instance.SetPlayerBalance();
            BetManager.Instance.ClearAllBetsAnimComplete();
            SetButtonInteractable(true);
            // Kill(false) stops the running tween without jumping to its end. StopAllCoroutines
            // then ends every coroutine on this behaviour, including a running not-enough-coins
            // pop-up, before the message is shown again.
            if (betMessageTween != null)
                betMessageTween.Kill(false);
            StopAllCoroutines();
            StartCoroutine(ShowAndHideBetMessage());

           
        }

        private IEnumerator ShowAndHideBetMessage()
        {
            // A CanvasGroup is needed to fade alpha, so one is added when the panel lacks it.
            var canvasGroup = m_BetMessagePanel.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = m_BetMessagePanel.AddComponent<CanvasGroup>();
            }

            m_BetMessagePanel.SetActive(true);

            // Set initial scale slightly smaller for pop up effect
            canvasGroup.alpha = 0f;
            m_BetMessagePanel.transform.localScale = Vector3.one * 0.7f;

            // Animate in: fade in + scale up with bounce
            betMessageTween = DOTween.Sequence()
                .Append(canvasGroup.DOFade(1f, 0.25f))
                .Join(m_BetMessagePanel.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack));

            // The message is visible for about 0.25 s fading in, 2 s held and 0.2 s fading out.
            yield return betMessageTween.WaitForCompletion();
            yield return new WaitForSeconds(2f);

            // Animate out: fade out + scale down a bit
            betMessageTween = DOTween.Sequence()
                .Append(canvasGroup.DOFade(0f, 0.2f))
                .Join(m_BetMessagePanel.transform.DOScale(0.8f, 0.2f).SetEase(Ease.InBack));

            yield return betMessageTween.WaitForCompletion();

            m_BetMessagePanel.SetActive(false);
        }

        public void OnBetButtonClicked()
        {
            // A total of zero or less makes the click do nothing.
            if (BetManager.Instance.GetTotalBetAmount() > 0f)
            {
                if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }

                // In printer mode the bet buttons stay enabled after submitting.
                if (!ApiHandler.Instance.isPrinterEnabled)
                {
                    SetButtonInteractable(false);
                }
                isBetAccepted = true;
                BetManager.Instance.CheckPlayerPlacedBets();
            }
        }

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        public void OnTakeButtonClicked()
        {
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
                return;
            }
            // After claiming, the pop-up total resets to "0". The bet buttons come back only while
            // betting is still open.
            ApiHandler.Instance.ClaimTempWinAmount();
            m_TotalWinAmount_Popup.text = "0";
            if (!ApiHandler.Instance.IsBettingClosed)
            {
                SetButtonInteractable(true);
            }
            m_TakeWinPopUp.SetActive(false);
            m_TakeButton.interactable = false;
            isWinValueClaimed = true;
        }

        public void ShowNotEnoughCoins()
        {
            // Each call starts its own coroutine, and earlier calls are not cancelled.
            StartCoroutine(ShowAndHideNotEnoughCoins());
        }

        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            // Scale is set to zero before activating, so the panel grows in without a frame at
            // full size.
            m_NotEnoughCoins.transform.localScale = Vector3.zero;
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2);

            // After 2 s it shrinks for 0.5 s and is deactivated only when that tween completes.
            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    m_NotEnoughCoins.SetActive(false);
                });
        }

        /// <summary>
        /// After a round, the result label is empty when no bet was placed, "Win : x" for a
        /// positive amount, or "Loss" otherwise. The animation label always gets the raw amount.
        /// The pop-up and Take button are updated only outside printer mode.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            // Get win amount from API and check if user won or lost
            winAmount = ApiHandler.Instance.GetWinAmountValue();

            Debug.Log("[SetTotalWinAmountValue] Win Amount from API : " + winAmount);

            // Check if there are any bets placed
            if (BetManager.Instance.GetTotalBetAmount() <= 0f)
            {
                // No bets placed - don't show win message
                Debug.LogError("No bet placed, clearing win amount text");
                m_TotalWinAmount.text = "";
            }
            else
            {
                // Bets were placed - check if user won or lost
                if (winAmount > 0f)
                {
                    Debug.LogError("Bet placed and won, win amount: " + winAmount);
                    m_TotalWinAmount.text = "Win : " + winAmount;
                }
                else
                {
                    Debug.LogError("Bet placed and lost");
                    m_TotalWinAmount.text = "Loss";
                }
            }

            m_TotalWinAmount_AnimUI.text = winAmount.ToString();

            if (m_TakeWinPopUp == null || ApiHandler.Instance.isPrinterEnabled)
            {
                return; // not used in Printer Mode
            }

            m_TotalWinAmount_Popup.text = winAmount.ToString();
            // Only a positive amount enables Take and marks the win as unclaimed; zero marks it
            // claimed.
            if (winAmount > 0f)
            {
                m_TakeButton.interactable = true;
                isWinValueClaimed = false;
            }
            else
            {
                m_TakeButton.interactable = false;
                isWinValueClaimed = true;
            }
        }

        /// <summary>
        /// Toggles only m_BetableButtons and the bet button; the plus, minus and menu buttons stay
        /// as they are.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            Debug.Log("Button interactable to: " + value);

            foreach (var button in m_BetableButtons)
            {
                button.interactable = value;
            }

            m_BetButton.interactable = value;
        }

        /// <summary>
        /// Shared exit used by the leave button, Escape and the no-internet checks.
        /// </summary>
        public void OnCloseButtonClicked()
        {
            SoundManager.Instance.PlayButtonClickSound();
            SceneManager.LoadScene(mainMenuScence);
        }

        private void Update()
        {
            // Escape also fires for the Android back button in Unity, which the log message refers
            // to.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.Log("Back button pressed");
                OnCloseButtonClicked();
            }
        }
    }
}
