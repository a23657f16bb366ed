/*
 * Drives one timed three-digit draw game against a REST backend from a single MonoBehaviour
 * singleton. StartGame starts independent requests for draw history, the server countdown, the
 * player's earlier bets and any pending win amount. Each request runs as a coroutine and hands its
 * response text to a Process method, which updates shared fields and the UIManager, BetManager and
 * GameHistoryHandler singletons. A countdown anchored to the server's remaining time locks
 * betting, fetches the winning number and amount late in the round, and spins the wheel at zero.
 * Other public methods place bets, take or claim winnings, claim tickets, show ticket details and
 * print tickets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace FunTripleChance
{
    /// <summary>
    /// Reached through the static Instance. The first object to wake claims that property, and any
    /// later copy destroys its own GameObject in Awake.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Asset loaded from Resources under the name ApiConfig. Only its baseUrl is read here.
        /// </summary>
        ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every request URL. Awake overwrites it from ApiConfig, so an Inspector value
        /// is kept only when the asset cannot be loaded.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Start copies this into m_gameId. Some requests read gameId and others read m_gameId, so
        /// both must carry the same value if gameId is changed after Start.
        /// </summary>
        public string gameId;
        public string m_gameId;
        #region URL Variables
        /// <summary>
        /// Path fragments appended to m_BaseUrl. Templates ending in '=' get one value concatenated
        /// on. Those with {0} and {1} are filled by string.Format in call order; for example
        /// m_WinResult gets gameId first and adminId second, while m_DrawBalance gets userId first.
        /// </summary>
        string m_Take = "/take";
        string m_Balance = "/api/app/getBalance?id=";
        string m_CreateBet = "/api/app/createbet";
        /// <summary>
        /// GetTimeId formats this after joining it to m_BaseUrl, so the base URL must not contain
        /// braces, or string.Format would read them as placeholders.
        /// </summary>
        private string m_CurrentTimeId = "/api/app/nextdrawnew?gameId={0}&adminId={1}";
        string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=5";
        string m_ClaimUrl = "/api/app/claim";
        string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";
        /// <summary>
        /// The game id is appended directly after '='. The response is parsed by
        /// ProcessTimeResponse.
        /// </summary>
        string m_Timer = "/api/app/gettimer?gameId=";

        /// <summary>
        /// Used by ClaimTempWinAmount, which sends user_id here and adds gameId as a second query
        /// parameter.
        /// </summary>
        string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";

        [Header("Printer")]
        public bool isPrinterEnabled = false;
        #endregion

        /// <summary>
        /// Set from the Take response's updatedBalance right before
        /// PlayerData.SetPlayerBalance(true) is called.
        /// </summary>
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// Seconds left on the server clock at the moment localStartTimestamp was taken. Together
        /// they let SyncedCountdown work out the remaining time each frame without polling the
        /// server.
        /// </summary>
        private float serverStartTime;
        private float localStartTimestamp;
        /// <summary>
        /// Loop guard for SyncedCountdown. Each valid timer response sets it true, and nothing in
        /// this class sets it false.
        /// </summary>
        private bool timerRunning = false;
        /// <summary>
        /// Full round length from totalTimer. The countdown restarts from this value at zero, and
        /// the per-round latches reset once the time is back within 5 seconds of it.
        /// </summary>
        private float maxTime;

        /// <summary>
        /// Makes sure UIManager.CheckPreviousWinnValue runs only on the first successful temp-win
        /// response for the life of this object.
        /// </summary>
        bool isPrevChecked = false;
        private int winningNumber;
        private int winAmount;
        /// <summary>
        /// Set together with m_winAmount by the latest successful tempwinamount response and read
        /// through GetPlayAmountValue and GetWinAmountValue.
        /// </summary>
        private float m_playAmount;
        private float m_winAmount;
        private int[] m_WinNumberTriple;

        /// <summary>
        /// Limits the initial wheel-animation setup in ProcessGameHistoryResponse to the first
        /// history response.
        /// </summary>
        private bool hasSetLatestHistoryReward = false;
        /// <summary>
        /// Digits of the latest winning draw, filled by ProcessWinResult. They stay 0 until the
        /// first valid result arrives.
        /// </summary>
        private int winNumber1 = 0;
        private int winNumber2 = 0;
        private int winNumber3 = 0;

        /// <summary>
        /// -1 means no earlier result is known yet. The history response or the previous-bet
        /// response fills these, whichever applies.
        /// </summary>
        [HideInInspector] public int latestHistoryReward1 = -1;
        [HideInInspector] public int latestHistoryReward2 = -1;
        [HideInInspector] public int latestHistoryReward3 = -1;

        /// <summary>
        /// True once getBetData returned at least one bet. The history handler then leaves the
        /// initial animation alone. Both requests start together in StartGame, so this only blocks
        /// the history path if the bet data arrives first.
        /// </summary>
        bool isPrevBetDataValue;

        /// <summary>
        /// Enabled in Awake by the instance that claims Instance.
        /// </summary>
        [Header("No Touch Object")] public GameObject m_NoTouchObject;
        bool hasNoTouchBeenDisabled = false;

        [Space(10)]
        [Header("Exe Type")]
        public bool isExeBuild;


        /// <summary>
        /// Shown for a successful ticket claim and hidden two seconds later by HideWinPopup.
        /// </summary>
        [Header("Claim")]
        public GameObject winClaimPopup;
        public TextMeshProUGUI winClaimMessageText;

        /// <summary>
        /// Shown for a failed or rejected ticket claim and hidden two seconds later by
        /// HideNoWinPopup.
        /// </summary>
        [Header("No Win Claim Popup")]
        public GameObject noWinPopup;
        public TextMeshProUGUI noWinMessageText;

        [Header("Ticket Details")]
        public GameObject m_PopUp;
        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public TextMeshProUGUI m_TicketDetailResult;

        float socketUpdateTimeout = 2f;

        #region Data Classes
        /// <summary>
        /// Shape of the getBetData response. JsonUtility fills it, so fields must stay public and
        /// named exactly like the JSON keys.
        /// </summary>
        [Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public List<BetInfo> data;
        }

        [Serializable]
        public class BetInfo
        {
            /// <summary>
            /// Compared against bet button names by IsExactBetIdMatch to find the area the bet
            /// belongs to.
            /// </summary>
            public string _id;
            /// <summary>
            /// Passed to BetManager.SetPreviousBetData for the matched bet area.
            /// </summary>
            public int sumDrawQty;
            /// <summary>
            /// The first bet with a non-empty value sets the prior-result glow and the initial
            /// wheel state.
            /// </summary>
            public string resultDrawno; // e.g. "2-8-1"
            public int resultBooster;   // e.g. 22
        }

        /// <summary>
        /// Serialized with JsonUtility as the body of the take POST.
        /// </summary>
        [Serializable]
        private class TakeRequestBody
        {
            public string id;
            public string gameId;
        }

        [Serializable]
        private class UserIdBody
        {
            public string id;
        }

        /// <summary>
        /// Serialized with Newtonsoft, so the field names as written become the JSON keys ticketid
        /// and id.
        /// </summary>
        [Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        /// <summary>
        /// drawno holds dash-separated digits that the history handler strips into triple, double
        /// and single forms.
        /// </summary>
        [Serializable]
        public class DrawItem
        {
            public string _id;
            public string drawno;
            public int booster;
        }

        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }

        /// <summary>
        /// One bet line in a CreateBet body. The reprint path rebuilds these from drawData and
        /// fills only drawno and drawtotal, leaving drawqty at 0.
        /// </summary>
        [Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
        }

        /// <summary>
        /// Built by CreateBet from the PlayerPrefs ids, gameId, and the caller's total and draws,
        /// then serialized with JsonUtility.
        /// </summary>
        [Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public string timeid;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        [Serializable]
        public class GetLoadDataResponse
        {
            public bool success;
            public int winBalance;
            public string winnerno;
            public List<LoadDataDraw> draws;
        }

        [Serializable]
        public class LoadDataDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
            public string label;
        }

        /// <summary>
        /// time is the remaining time as 'mm:ss', and totalTimer is the full round length in
        /// seconds.
        /// </summary>
        private class TimeApiResponse
        {
            public string time;
            public float totalTimer;

            public string gameId;
            public string type;
        }

        #endregion
        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// The first instance claims Instance, turns on the no-touch overlay and loads the base
        /// URL. If the config asset is missing, Instance stays set but m_BaseUrl keeps its
        /// Inspector value.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                m_NoTouchObject.SetActive(true);

                // Load ApiConfig from Resources
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    return;
                }

                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);

            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Start runs after every Awake in the scene, so Instance and m_BaseUrl are ready before
        /// StartGame sends its requests.
        /// </summary>
        void Start()
        {
            PlayerPrefs.GetString("admin_id");
            // From here on m_gameId mirrors gameId for the requests that read it.
            m_gameId = gameId;
            StartGame();
        }

        /// <summary>
        /// Remaining seconds in the round, rewritten each frame by SyncedCountdown. The pause and
        /// focus handlers and ProcessPreviousBetData read it too.
        /// </summary>
        public float currentTime;
        private int _currentTime;


        Coroutine countdownCoroutine;

        [HideInInspector] public string latestHistoryData;
        /// <summary>
        /// Latch so the bet-lock block in UpdateTimerUI runs once per round. It is cleared near the
        /// start of the next round.
        /// </summary>
        bool noMoreBetsCalled = false;
        /// <summary>
        /// PlayerPrefs key that holds the newest dash-form draw number. ProcessPreviousBetData
        /// falls back to it, across launches as well.
        /// </summary>
        const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoTripleChance";
        /// <summary>
        /// Latch so the win number and amount are requested once per round during the 2 to 3 second
        /// window.
        /// </summary>
        bool isDataFetched = false;
        bool isUsingLocalTimer = false;
        Coroutine localTimerCoroutine;
        float localTimer = 0f;
        private float lastSocketTimerUpdateTime = 0f;
        #region Internet Connectivity Monitoring
        private Coroutine internetMonitorCoroutine;
        /// <summary>
        /// Cleared after a successful Take and public for other components to read.
        /// </summary>
        public bool isTimerFrozen = false;
        #endregion Internet Connectivity Monitoring

        /// <summary>
        /// On resume, the running countdown is stopped and then either the game closes or StartGame
        /// resynchronises with the server. Within the last six seconds, with currentTime between 0
        /// and 6 exclusive, the close handler runs instead. For example, 4.3 closes and 7 resyncs.
        /// Exactly 0 also resyncs.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.Log("App paused. Disconnecting...");
               
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");
                // Stopping here freezes currentTime at its last value for the check below. A new
                // countdown starts only when ProcessTimeResponse gets a valid reply.
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                }
                if (currentTime > 0 && currentTime < 6)
                {
                    Debug.LogError(".......Time less than 5 seconds - returning to main menu.");
                    UIManager.Instance.OnCloseButtonClicked();
                }
                else
                {
                    StartGame();
                }
            }
        }

        /// <summary>
        /// Mirrors the resume branch of OnApplicationPause, so the two handlers must be changed
        /// together.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                }
                if (currentTime > 0 && currentTime < 6)
                {
                    Debug.LogError(".......Time less than 5 seconds - returning to main menu.");
                    UIManager.Instance.OnCloseButtonClicked();
                }
                else
                {
                    StartGame();
                }
            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
            }
        }

        /// <summary>
        /// Starts independent requests whose responses can arrive in any order. Nothing here waits
        /// for one before sending the next. Balance is refreshed through PlayerData first.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            GetHistory(gameId);
            GetTimer();
            // With printing off, previous bets are restored before the temp win amount is fetched.
            // With printing on, only the temp win amount is fetched.
            if (!isPrinterEnabled)
            {
                GetPreviousBetData();
                FetchTempWinAmount();
            }
            else
            {
                FetchTempWinAmount();
            }
        }

        #region Timer and Sync

        Coroutine timerCoroutine;
        /// <summary>
        /// The response is applied by ProcessTimeResponse. If the request fails, the current
        /// countdown is left as it is.
        /// </summary>
        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Anchors the countdown. The server's remaining 'mm:ss' becomes serverStartTime, the
        /// current real time becomes the reference point, and any earlier SyncedCountdown is
        /// replaced. A response with an empty time is ignored and the old countdown keeps running.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse data = JsonUtility.FromJson<TimeApiResponse>(json);
                if (data != null && !string.IsNullOrEmpty(data.time))
                {
                    maxTime = data.totalTimer;
                    float serverTimeInSeconds = ConvertTimeToSeconds(data.time);
                    serverStartTime = serverTimeInSeconds;
                    // realtimeSinceStartup ignores Time.timeScale, so a slowed or frozen game
                    // clock does not skew the remaining time.
                    localStartTimestamp = Time.realtimeSinceStartup;
                    timerRunning = true;

                    if (timerCoroutine != null) StopCoroutine(timerCoroutine);
                    timerCoroutine = StartCoroutine(SyncedCountdown());
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ JSON Parse Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Turns 'mm:ss' into seconds; for example '01:25' gives 60 + 25 = 85. Any split that is
        /// not exactly two parts returns 0. A non-numeric part makes int.Parse throw, and
        /// ProcessTimeResponse catches that.
        /// </summary>
        private float ConvertTimeToSeconds(string time)
        {
            string[] parts = time.Split(':');
            if (parts.Length != 2)
            {
                Debug.LogError("❌ Invalid time format: " + time);
                return 0;
            }
            int minutes = int.Parse(parts[0]);
            int seconds = int.Parse(parts[1]);
            return (minutes * 60) + seconds;
        }

        /// <summary>
        /// Recomputes the remaining time every frame from elapsed real time. For example,
        /// serverStartTime 45 with 3.2 s elapsed gives 41.8. At zero it calls HandleZeroTime and
        /// re-anchors to maxTime, so the next round counts down without a new request.
        /// </summary>
        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - elapsed);

                UpdateTimerUI(currentTime);

                // The re-anchor happens in the same frame, so HandleZeroTime runs only on the
                // frame that reached zero.
                if (currentTime <= 0)
                {
                    HandleZeroTime();

                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }
                yield return null;
            }
            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Gets the fractional remaining time every frame. It shows whole minutes and seconds and
        /// applies the per-round thresholds: bet lock at 12 s, close button locked below 5 s,
        /// result fetch between 2 and 3 s, and latch reset once time is back within 5 s of maxTime.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // TimeSpan drops the fraction, so 41.8 seconds shows as 00:41 and 0.9 seconds
                // shows as 00:00.
                TimeSpan timeSpan = TimeSpan.FromSeconds(time);
                string formatted = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
                // The three labels are written only when the text changes, which avoids redundant
                // updates each frame.
                if (UIManager.Instance.m_TimerText.text != formatted)
                {
                    UIManager.Instance.m_TimerText.text = formatted;
                    UIManager.Instance.m_TimerText_Left.text = formatted;
                    UIManager.Instance.m_TimerText_Right.text = formatted;
                }
                else
                if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "5.00";
                    UIManager.Instance.m_TimerText_Left.text = "5.00";
                    UIManager.Instance.m_TimerText_Right.text = "5.00";

                }
            }
            #region Bet Lock Logic

            if (currentTime == 15)
            {
                UIManager.Instance.StartTimerEffect();
            }
            if (time == 10)
            {
                UIManager.Instance.StopTimerEffect();
            }

            // Runs once per round under noMoreBetsCalled. It clears player bets through BetManager
            // without returning coins, presses the bet button if no bet is accepted yet, turns off
            // the glows, and disables the betting and animation controls.
            if (time <= 12 && !noMoreBetsCalled)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.BetOkGlow.SetActive(false);
                UIManager.Instance.PrevGlow.SetActive(false);
                UIManager.Instance.TakeGlow.SetActive(false);
                if (!UIManager.Instance.isBetAccepted)
                {
                    Debug.LogError("Auto Bet Placed at" + time);
                    UIManager.Instance.OnBetButtonClicked();
                }
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.StopTimerEffect();
                UIManager.Instance.funTripleChanceAnim.SetAnimButtonInteractable(false);
                // Zoomed views are reset so the locked round is shown at the normal view.
                if (UIManager.Instance.isZoomedOn)
                {
                    UIManager.Instance.funTripleChanceAnim.ResetLeft();
                    UIManager.Instance.funTripleChanceAnim.ResetRight();
                    UIManager.Instance.funTripleChanceAnim.ResetMiddle();
                }
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;

                // A total under 1 means nothing was placed, so the bottom message says betting has
                // closed.
                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }

                // When the rebet button is showing with its glow, it is swapped back for the
                // normal bet button.
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf && UIManager.Instance.PrevGlow.activeSelf)
                {
                    print("Rebet Button is UNSABLE manking it UNActive");
                    UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                    UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                }
            }
            #endregion Bet Lock Logic

            // Close is locked only while time is strictly between 0 and 5 seconds. At exactly 0,
            // and above 5, it is enabled again.
            if (time > 0 && time < 5)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }


            // Per-frame updates hit this one-second window many times, so isDataFetched limits it
            // to one request for each value per round.
            if (time >= 2 && time <= 3 && !isDataFetched)
            {
                Debug.LogError("Fetching Win Number and Amount.......");
                FetchWinResult();// WIN-NUMBER
                FetchTempWinAmount();// AMOUNT
                isDataFetched = true;
            }

            // For example, with maxTime 60 both latches reset at 55 or above, which happens on the
            // first frame after the zero re-anchor.
            if (time >= maxTime - 5) // 55 / 56 /57 /58 /59 when it reaches 0 published so 5 second time for data load
            {
                noMoreBetsCalled = false;
                isDataFetched = false;
            }
        }

        /// <summary>
        /// Shows 0:00 on all three labels and starts the wheel spin. ProcessWinResult writes the
        /// spine target during the 2 to 3 second window, so that value is in place here if its
        /// request finished in time.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = "0:00";
                UIManager.Instance.m_TimerText_Left.text = "0:00";
                UIManager.Instance.m_TimerText_Right.text = "0:00";
                UIManager.Instance.RotateWheel();
            }
        }

        #endregion

        #region Request Helpers
        /// <summary>
        /// Shared GET coroutine. On success it passes the body text to callback; otherwise it only
        /// logs. Callers get no callback on failure, so their state stays as it was. The request is
        /// disposed when the block exits.
        /// </summary>
        IEnumerator GetRequest(string url, Action<string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                {
                    callback?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("GET Error: " + request.error);
                }
            }
        }
        #endregion
        #region Public API
        /// <summary>
        /// adminId is read from PlayerPrefs and is an empty string if it was never stored.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string url = m_BaseUrl + string.Format(m_LastResultsWithGameId, adminId, gameId);
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }
        /// <summary>
        /// Rebuilds the three history rows from the returned draws, treating data[0] as the latest.
        /// For example, '7-3-6' adds triple '736', double '36' and single '6'. It also sets the
        /// initial wheel digits the first time and saves data[0] for later fallback.
        /// </summary>
        private void ProcessGameHistoryResponse(string json)
        {
            DrawHistoryResponse response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            Debug.LogError("Historyy : " + json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                // Clear existing history items (optional if preserving before rebuild)
                GameHistoryHandler.Instance.ClearAllData();

                foreach (DrawItem item in response.data)
                {
                    string fullDigit = item.drawno.Replace("-", "");
                    // Draw numbers shorter than the needed length fall back to the whole string.
                    string last2 = fullDigit.Length >= 2 ? fullDigit.Substring(fullDigit.Length - 2) : fullDigit;
                    string last1 = fullDigit.Length >= 1 ? fullDigit.Substring(fullDigit.Length - 1) : fullDigit;

                    // Add to appropriate visual UI
                    GameHistoryHandler.Instance.AddTripleDigitHistory(fullDigit);
                    GameHistoryHandler.Instance.AddDoubleDigitHistory(last2);
                    GameHistoryHandler.Instance.AddSingleDigitHistory(last1);

                    Debug.LogError($"Drawno: {item.drawno} → Triple: {fullDigit}, Double: {last2}, Single: {last1}");
                }

                #region  for[first round problem]
                // Runs only on the first history response, and only if the previous-bet response
                // has not already claimed the initial animation.
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true;

                    string[] parts = response.data[0].drawno.Split('-');
                    if (parts.Length >= 3)
                    {
                        string combined = parts[0] + parts[1] + parts[2]; // Expected: "736"
                        if (combined.Length == 3)
                        {
                            // Each character goes through int.Parse, so a non-digit character
                            // throws here.
                            latestHistoryReward1 = int.Parse(combined[0].ToString());
                            latestHistoryReward2 = int.Parse(combined[1].ToString());
                            latestHistoryReward3 = int.Parse(combined[2].ToString());

                            string combinedNumber = combined;

                            UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedNumber);
                        }
                        else
                        {
                            Debug.LogError("Unexpected triple format: " + combined);
                        }
                    }
                }
                #endregion for[first round problem]

                // Save latest full digit
                latestHistoryData = response.data[0].drawno;
                // Saved so ProcessPreviousBetData can fall back to it when no bet carries a
                // result, even on a later launch.
                PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);
                PlayerPrefs.Save();
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }

        #region For Win Number LastGame

        public int GetWinningNumberValue1() { return winNumber1; }
        public int GetWinningNumberValue2() { return winNumber2; }
        public int GetWinningNumberValue3() { return winNumber3; }

        /// <summary>
        /// Uses m_gameId, while StartGame passes gameId to GetHistory. The format fills gameId
        /// first, then adminId.
        /// </summary>
        public void FetchWinResult()
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string currGameId = m_gameId;
            string url = m_BaseUrl + string.Format(m_WinResult, currGameId, adminId);
            Debug.LogError("Fetching win result from: " + url);
            StartCoroutine(GetRequest(url, ProcessWinResult));
        }

        /// <summary>
        /// Reads data[0].drawno with JObject. For example, '4-5-7' becomes '457', each digit is
        /// recovered by subtracting the character '0', and '457' becomes the spine controller's
        /// target animation. Any other length logs and leaves the earlier digits and target
        /// unchanged.
        /// </summary>
        private void ProcessWinResult(string json)
        {
            try
            {
                JObject jsonObject = JObject.Parse(json);
                Debug.LogError(".....Win Result JSON: " + json);

                if (jsonObject["data"] is JArray data && data.Count > 0)
                {
                    var latestDraw = data[0]["drawno"]?.ToString();
                    if (!string.IsNullOrEmpty(latestDraw))
                    {
                        // Remove dashes first: "4-5-7" → "457"
                        string numericString = latestDraw.Replace("-", "");

                        if (numericString.Length == 3)
                        {
                            winNumber1 = numericString[0] - '0';
                            winNumber2 = numericString[1] - '0';
                            winNumber3 = numericString[2] - '0';

                            Debug.LogError($"WIN-NUMBERS = {winNumber1}, {winNumber2}, {winNumber3}");

                            string combinedString = $"{numericString}";
                            UIManager.Instance.spineTripleFunController.targetAnimation = combinedString;
                            Debug.LogError("COMBINED NUMBER = " + combinedString);
                        }
                        else
                        {
                            Debug.LogError("Unexpected triple format: " + numericString);
                        }
                    }
                    else
                    {
                        Debug.LogError("drawno not found in JSON");
                    }
                }
                else
                {
                    Debug.LogError("data array empty or null");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing win result JSON: " + ex.Message);
            }
        }


        #endregion For Win Number LastGame

        /// <summary>
        /// Skipped when no user_id is stored. Called from StartGame and again during the 2 to 3
        /// second window of each round.
        /// </summary>
        public void FetchTempWinAmount()
        {
            string userId = PlayerPrefs.GetString("user_id");
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            string url = m_BaseUrl + m_TempWinAmountUrl + userId + "&gameId=" + m_gameId;
            Debug.LogError("Fetching temp win amount from: " + url);
            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }

        /// <summary>
        /// Missing keys default to false or 0, so a body without a success field counts as failure
        /// and leaves the stored amounts unchanged. The first success also triggers UIManager's
        /// previous-win check.
        /// </summary>
        private void ProcessTempWinAmount(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;
                float winAmount = response["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = response["playamount"]?.ToObject<float>() ?? 0f;

                Debug.LogError("Temp Win Amount Response: " + json);

                if (success)
                {
                    Debug.LogError($"Win Amount: {winAmount}, Play Amount: {playAmount}");
                    m_winAmount = winAmount;
                    m_playAmount = playAmount;
                    #region Check Previous Winning
                    if (!isPrevChecked)
                    {
                        isPrevChecked = true;
                        UIManager.Instance.CheckPreviousWinnValue();
                    }
                    #endregion Check Previous Winning
                }
                else
                {
                    Debug.LogWarning("⚠API call succeeded but returned failure status.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing temp win amount response: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the last stored win amount, or 0 before the first successful response.
        /// </summary>
        public float GetWinAmountValue()
        {
            return m_winAmount;
        }

        public float GetPlayAmountValue() { return m_playAmount; }


        /// <summary>
        /// Sends user and game as query parameters in a GET request. Without a stored user_id,
        /// nothing is sent.
        /// </summary>
        public void ClaimTempWinAmount()
        {
            string userId = PlayerPrefs.GetString("user_id");
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            string url = m_BaseUrl + m_ClaimTempAmountUrl + userId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessClaimTempWinAmount));
        }

        /// <summary>
        /// On success it refreshes the balance, re-enables rebet and clears isBetAccepted, which
        /// UpdateTimerUI checks before pressing the bet button automatically. A failure only logs
        /// the server message.
        /// </summary>
        private void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;
                string message = response["message"]?.ToString() ?? "No message provided.";

                if (success)
                {
                    Debug.Log("Claim Message: " + message);
                    PlayerData.Instance.SetPlayerBalance(false);
                    UIManager.Instance.ActiveReBet();
                    UIManager.Instance.isBetAccepted = false;
                }
                else
                {
                    Debug.LogWarning("Claim failed. Message: " + message);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing claim temp win amount: " + ex.Message);
            }
        }


        /// <summary>
        /// The local gameId shadows the field and holds the same value.
        /// </summary>
        public void SetTake()
        {
            string id = PlayerPrefs.GetString("user_id");
            string gameId = this.gameId;
            string url = m_BaseUrl + m_Take;
            string jsonBody = JsonUtility.ToJson(new TakeRequestBody { id = id, gameId = gameId });
            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));

        }

        /// <summary>
        /// Sends jsonBody as UTF-8 with a JSON content type. Like GetRequest, it invokes callback
        /// only on success and disposes the request afterwards.
        /// </summary>
        private IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonBody);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    callback?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("POST Error: " + request.error);
                }
            }
        }

        /// <summary>
        /// success must be exactly true. A missing updatedBalance sets playerBalance to 0 before
        /// PlayerData refreshes. It also resets the FirstRoundCompletedTripleFun PlayerPrefs flag
        /// to 0 and saves it straight away.
        /// </summary>
        private void ProcessSetTakeResponse(string json)
        {
            try
            {
                JObject data = JObject.Parse(json);
                if (data["success"]?.Value<bool>() == true)
                {
                    float newBalance = data["updatedBalance"]?.Value<float>() ?? 0f;
                    playerBalance = newBalance;
                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;

                    isTimerFrozen = false;
                    #region FirstRoundCompletedTripleFun
                    PlayerPrefs.SetInt("FirstRoundCompletedTripleFun", 0);
                    PlayerPrefs.Save();
                    Debug.Log("🔄 FirstRoundCompletedTripleFun reset after Take.");
                    #endregion FirstRoundCompletedTripleFun
                }
                else
                {
                    Debug.LogError("❌ SetTake response indicates failure.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing SetTake response: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads user_id from PlayerPrefs and passes the result to onBalanceReceived once the
        /// request completes.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// Unlike GetRequest, a failed request still invokes the callback, with 0. A missing or
        /// non-numeric balance field also gives 0.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject data = JObject.Parse(request.downloadHandler.text);
                float balance = float.TryParse(data["balance"]?.ToString() ?? "0", out float result) ? result : 0f;
                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0);
            }
        }

        #endregion public API

        #region Claim
        /// <summary>
        /// Checks both ids locally before posting; if either is empty, the no-win popup shows a
        /// prompt. Any response that parses, success or not, refreshes the balance and zeroes the
        /// displayed bet and win totals. A parse failure shows a generic failure message.
        /// </summary>
        public void OnClaimButtonClicked(string ticketID)
        {
            string ticketId = ticketID;
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(userId))
            {
                ShowNoWinPopup("Please enter a valid ticket ID and make sure you're logged in.");
                return;
            }

            ClaimBody claimBody = new ClaimBody
            {
                ticketid = ticketId,
                id = userId
            };

            string jsonBody = JsonConvert.SerializeObject(claimBody);
            Debug.Log("📝 Claim JSON Body: " + jsonBody);

            string url = m_BaseUrl + m_ClaimUrl;
            Debug.Log("📤 Sending claim request to: " + url);

            StartCoroutine(PostRequest(url, jsonBody, response =>
            {
                try
                {
                    JObject json = JObject.Parse(response);
                    string message = json["message"]?.ToString() ?? "Unknown response.";
                    bool success = json["success"]?.ToObject<bool>() ?? false;
                    Debug.LogError("Claim Response: " + response);
                    if (success)
                    {
                        ShowWinClaimPopup(message);
                    }
                    else
                    {
                        ShowNoWinPopup(message);
                    }
                    PlayerData.Instance.SetPlayerBalance(false);
                    #region Clear Data


                    UIManager.Instance.m_TotalBetPlaced.text = "0";
                     
                    UIManager.Instance.m_TotalWinAmount.text = "0";
                    #endregion
                }
                catch (Exception ex)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + ex.Message);
                    ShowNoWinPopup("Failed to process response.");
                }
            }));
        }

        /// <summary>
        /// Invoke hides the popup after 2 seconds. Hiding also refreshes the balance and history
        /// through RefreshInfo.
        /// </summary>
        private void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke(nameof(HideWinPopup), 2f);
        }

        private void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);
            Invoke(nameof(HideNoWinPopup), 2f);
        }

        public void HideWinPopup()
        {
            winClaimPopup.SetActive(false);
            RefreshInfo();
        }

        public void HideNoWinPopup()
        {
            noWinPopup.SetActive(false);
            RefreshInfo();
        }
        #endregion Claim

        #region Api Call
        /// <summary>
        /// Fills userId first and the game id second in the draw-balance template.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;
            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        /// <summary>
        /// Shows drawno and 'timeopen timeclose' from the data object. If data is missing, dataObj
        /// is null, the first lookup throws, and the catch logs the error.
        /// </summary>
        private void ProcessDrawBalance(string json)
        {
            try
            {
                JObject obj = JObject.Parse(json);
                Debug.LogError($"Draw Balance Response: {json}");
                if (obj["success"]?.ToObject<bool>() == true)
                {
                    var dataObj = obj["data"] as JObject;
                    string timeOpen = dataObj["timeopen"]?.ToString();
                    string timeClose = dataObj["timeclose"]?.ToString();
                    string drawNo = dataObj["drawno"]?.ToString();
                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawNo}");
                    if (UIManager.Instance.m_WinNumber != null)
                    {
                        UIManager.Instance.m_WinNumber.text = drawNo;
                    }
                    UIManager.Instance.m_WinNumber.text = drawNo;
                    if (UIManager.Instance.m_WinDrawTime != null)
                    {
                        UIManager.Instance.m_WinDrawTime.text = $"{timeOpen} {timeClose}";
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("DrawBalance Parse Error: " + ex.Message);
            }
        }



        /// <summary>
        /// Called by both popup hide methods so balance and history reflect a claim.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// Gets the id of the next draw and passes it to onTimeIdReceived. A missing id or a parse
        /// error passes null; a failed HTTP request calls nothing.
        /// </summary>
        public void GetTimeId(Action<string> onTimeIdReceived)
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string url = string.Format(m_BaseUrl + m_CurrentTimeId, m_gameId, adminId); Debug.LogError($"Fetching Time Id from: {url}");
            StartCoroutine(GetRequest(url, json =>
            {
                ProcessTimeIdResponse(json, onTimeIdReceived);
            }));
        }

        private void ProcessTimeIdResponse(string json, Action<string> callback)
        {
            try
            {
                // Expects the key 'nextrdraw' to hold an array, and takes _id from its first
                // element.
                JObject obj = JObject.Parse(json); if (obj["nextrdraw"] is JArray arr && arr.Count > 0)
                {
                    string _id = arr[0]["_id"]?.ToString(); if (!string.IsNullOrEmpty(_id))
                    {
                        callback?.Invoke(_id); return;
                    }
                }
                Debug.LogError("TimeId not found"); callback?.Invoke(null);
            }
            catch (Exception ex)
            {
                Debug.LogError(" GetTimeId Parse Error: " + ex.Message); callback?.Invoke(null);
            }
        }

        /// <summary>
        /// Posts the bet. The response is only logged unless printing is enabled. In that case the
        /// ticket id goes to the barcode generator, ticket details are fetched for printing, and
        /// SetBetValuesFromDraws runs whether or not parsing succeeded.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            var betBody = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string bodyJson = JsonUtility.ToJson(betBody);
            string url = m_BaseUrl + m_CreateBet;

            Debug.LogError($"CreateBet POST URL: {url} | BODY: {bodyJson}");

            StartCoroutine(PostRequest(url, bodyJson, (string response) =>
            {
                Debug.Log("CreateBet Response: " + response);
                if (!isPrinterEnabled)
                    return;

                try
                {
                    JObject resObj = JObject.Parse(response);
                    JObject ticketData = resObj["ticketData"] as JObject;

                    if (ticketData != null)
                    {
                        string ticketId = ticketData["ticketid"]?.ToString();
                        string playPoints = ticketData["playpoints"]?.ToString();

                        if (!string.IsNullOrEmpty(ticketId))
                        {
                            Debug.Log($"🎟️ Ticket ID: {ticketId}");

                            // ✅ Set the ticket ID in the barcode generator
                            UIManager.Instance.barcodeGenerator.barcodeText = ticketId;

                            // Holds the user_id value and is sent as the id parameter of the print
                            // request.
                            string adminId = PlayerPrefs.GetString("user_id");

                            // ✅ Now fetch the rest of the ticket details
                            StartCoroutine(FetchAndPrintTicketDetails(ticketId, adminId));
                        }
                        else
                        {
                            Debug.LogError("⚠️ Ticket ID not found in ticketData");
                        }
                    }
                    else
                    {
                        Debug.LogError("⚠️ ticketData missing in response");
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("❌ Error parsing CreateBet response: " + ex.Message);
                }

                UIManager.Instance.barcodeGenerator.SetBetValuesFromDraws(draws);
            }));
        }

        /// <summary>
        /// Reads ticketData[0] and fills the barcode generator. It prints only if isPrinterEnabled
        /// is still true when the response arrives.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + adminId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                JObject json = JObject.Parse(request.downloadHandler.text);
                bool success = json["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    // A missing ticketData key gives null and skips printing. An empty array
                    // throws on index 0, and the catch below logs it.
                    var ticket = json["ticketData"]?[0];
                    if (ticket != null)
                    {
                        string drawTime = ticket["drawtime"]?.ToString();
                        string ticketTime = ticket["ticketTime"]?.ToString();
                        string playPoints = ticket["playpoints"]?.ToString();

                        Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {playPoints}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");

                        if (isPrinterEnabled)
                        {
                            UIManager.Instance.barcodeGenerator.totalPoint = playPoints;
                            UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                            UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                            UIManager.Instance.barcodeGenerator.PrintTicket();
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + ex.Message);
            }
        }

        /// <summary>
        /// Does nothing unless printing is enabled, and logs instead of sending if either id is
        /// empty.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if (!isPrinterEnabled) 
                return;
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }

            Debug.Log($"🔄 Reprinting ticket: {ticketId} for user: {userId}");

            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, userId));
        }
        /// <summary>
        /// Sets the barcode text before sending, then copies the ticket times and points. It
        /// rebuilds bet lines from drawData, keeping only entries with a drawno and a drawtotal
        /// above 0, so an entry with total 0 is skipped. It prints once the bet values are set.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;

            Debug.LogError(url);

            Debug.Log($"📥 Fetching ticket details from: {url}");

            UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                JObject json = JObject.Parse(request.downloadHandler.text);
                bool success = json["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var ticket = json["ticketData"]?[0];
                    if (ticket != null)
                    {
                        string drawTime = ticket["drawtime"]?.ToString();
                        string ticketTime = ticket["ticketTime"]?.ToString();
                        string playPoints = ticket["playpoints"]?.ToString();

                        UIManager.Instance.barcodeGenerator.totalPoint = playPoints;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                    }

                    var drawData = json["drawData"];
                    List<SimpleDraw> draws = new List<SimpleDraw>();

                    if (drawData != null && drawData.HasValues)
                    {
                        foreach (var item in drawData)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            int drawtotal = item["drawtotal"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && drawtotal > 0)
                            {
                                draws.Add(new SimpleDraw
                                {
                                    drawno = drawNo,
                                    drawtotal = drawtotal
                                });
                            }
                        }
                    }

                    UIManager.Instance.barcodeGenerator.SetBetValuesFromDraws(draws);

                    if (isPrinterEnabled)
                    {
                        UIManager.Instance.barcodeGenerator.PrintTicket();
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + ex.Message);
            }
        }


        /// <summary>
        /// The popup opens before the request is sent, so it shows earlier text until the response
        /// fills it. It closes after 2 seconds only on success.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        /// <summary>
        /// Each label is written only if it is assigned. A failure leaves the popup open with its
        /// previous text and logs the server message.
        /// </summary>
        private void ProcessTicketDetails(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print($"Ticket details fetched successfully: {json}");
                    var data = response["data"];

                    string ticketId = data["ticketId"]?.ToString();
                    string playedPoints = data["playPoints"]?.ToString();
                    string wonPoints = data["winPoints"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();
                    string booster = data["booster"]?.ToString();

                    // Make sure popup is active
                    if (m_PopUp != null)
                        m_PopUp.SetActive(true);

                    if (m_ticketIdText != null)
                        m_ticketIdText.text = ticketId;

                    if (m_GameId != null)
                        m_GameId.text = m_gameId;

                    if (m_PlayedAmount != null)
                        m_PlayedAmount.text = playedPoints;

                    if (m_WonAmount != null)
                        m_WonAmount.text = wonPoints;

                    if (m_TicketDetailResult != null)
                        m_TicketDetailResult.text = drawNo;
                    Invoke(nameof(DisableDetailPop), 2);
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + (response["message"]?.ToString() ?? "Unknown error"));
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket details: " + ex.Message);
            }
        }

        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        #endregion Api Call

        /// <summary>
        /// The response is handled by ProcessPreviousBetData. With printing enabled, StartGame does
        /// not call this.
        /// </summary>
        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = this.gameId;
            string url = m_BaseUrl + "/api/app/getBetData?" + "userId=" + userId + "&gameId=" + gameId;

            Debug.LogError($"📡 Requesting Bet Data from: {url}");
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));

        }

        /// <summary>
        /// Restores the player's bets already placed for the current draw. It sets the initial
        /// wheel from the first bet with a result, or from saved history, marks the bet as
        /// accepted, lights each matching bet area, and stores the set for rebet. An empty list
        /// only re-enables betting and clears isPrevBetDataValue.
        /// </summary>
        private void ProcessPreviousBetData(string json)
        {
            try
            {
                var response = JsonUtility.FromJson<PreviousBetDataResponse>(json);

                if (response == null || !response.success)
                {
                    Debug.LogError("⚠️ No valid data found in previous bet response.");
                    return;
                }

                if (response.data == null || response.data.Count == 0)
                {
                    Debug.LogError("NO DATA ❕ The data array is empty.");
                    // Betting is re-enabled only with more than 10 seconds left, so a late
                    // response does not reopen a locked round.
                    if (this.currentTime > 10)
                        UIManager.Instance.SetButtonInteractable(true);
                    isPrevBetDataValue = false;
                    return;
                }
                Debug.LogError("....Prev Bet Ok ..... Raw Previous Bet Data: " + json);
                isPrevBetDataValue = true;

                // ✅ Debug the first bet's resultDrawno and resultBooster
                var firstBet = response.data[0];
                Debug.Log($"✅ First resultDrawno: {firstBet.resultDrawno}, resultBooster: {firstBet.resultBooster}");
                Debug.LogError("✅ latestHistoryData number " + this.latestHistoryData);

                // Existing bets are cleared before the restored ones are applied, so the same bets
                // are not counted twice.
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

                // The first bet with a resultDrawno decides the glow and the initial animation.
                // Without one, saved history is used, and failing that '000'.
                var betWithResult = response.data.Find(b => !string.IsNullOrEmpty(b.resultDrawno));
                bool needsHistoryFallback = true;

                if (betWithResult != null)
                {
                    if (TryParseDrawno(betWithResult.resultDrawno, out int n1, out int n2, out int n3))
                    {
                        Debug.LogError($"✅ Parsed resultDrawno: {n1}, {n2}, {n3}");
                        UIManager.Instance.SetPrevWinValueGlow(n1, n2, n3);
                        latestHistoryReward1 = n1;
                        latestHistoryReward2 = n2;
                        latestHistoryReward3 = n3;

                        string combinedResult = $"{n1}{n2}{n3}";
                        UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedResult);
                        UIManager.Instance.funTripleChanceAnim.SetStopSprite();
                        needsHistoryFallback = false;
                    }
                    else
                    {
                        Debug.LogError("❌ Failed to parse resultDrawno: '" + betWithResult.resultDrawno + "'");
                    }
                }

                if (needsHistoryFallback)
                {
                    Debug.LogWarning($"⚠️ No resultDrawno parsed. betWithResult null? {(betWithResult == null)}. Using saved history.");

                    // Get saved history using the stored key and format
                    string savedHistory = PlayerPrefs.GetString(LATEST_HISTORY_KEY, "0-0-0");
                    Debug.LogError($"saved history raw = '{savedHistory}'");

                    string combinedString;

                    if (TryParseDrawno(savedHistory, out int h1, out int h2, out int h3))
                    {
                        combinedString = $"{h1}{h2}{h3}";
                    }
                    else
                    {
                        combinedString = "000";
                    }

                    Debug.LogError("combinedString = " + combinedString);

                    UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedString);
                }

                // Marks the bet as accepted so the 12-second lock in UpdateTimerUI skips its
                // automatic bet-button press, and disables the betting controls.
                UIManager.Instance.isBetAccepted = true;
                UIManager.Instance.SetButtonInteractable(false);

                foreach (var bet in response.data)
                {
                    if (string.IsNullOrEmpty(bet._id))
                    {
                        Debug.LogWarning("⚠️ Skipping bet with null/empty _id.");
                        continue;
                    }

                    // Finds the first button in m_AllGlowBetableButtons whose name matches the bet
                    // id under IsExactBetIdMatch's rules.
                    var matchedButton = System.Array.Find(UIManager.Instance.m_AllGlowBetableButtons, btn => IsExactBetIdMatch(btn.name, bet._id));

                    if (matchedButton != null)
                    {
                        var betArea = matchedButton.GetComponent<BetAmount>();
                        if (betArea != null)
                        {
                            BetManager.Instance.SetPreviousBetData(betArea, bet.sumDrawQty);
                        }
                        else
                        {
                            Debug.LogWarning($"⚠️ Button '{matchedButton.name}' does not have a BetAmount component.");
                        }
                    }
                    else
                    {
                        Debug.LogWarning($"⚠️ No Button found for ID: {bet._id} in m_AllGlowBetableButtons.");
                    }
                   
                }
                // Once every matched area is set, BetManager commits them as the player's previous
                // bet and stores them for rebet, then arrow highlights refresh.
                BetManager.Instance.AddPlayerPrevBet();
                BetManager.Instance.StoreRebet();
                ArrowBets.RefreshAllHighlights();

            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        // Robust parse helper:
        private bool TryParseDrawno(string raw, out int n1, out int n2, out int n3)
        {
            // Accepts 'a-b-c' with an integer in each part, such as '3-9-7' or '12-0-4', or
            // exactly three characters before the first dash, each a digit. For example '397'
            // gives 3, 9, 7, and so does '397-1'. Anything else returns false.
            n1 = n2 = n3 = 0;

            if (string.IsNullOrEmpty(raw)) return false;

            // 1) "3-9-7"
            var split = raw.Split('-');
            if (split.Length == 3 && int.TryParse(split[0], out n1) && int.TryParse(split[1], out n2) && int.TryParse(split[2], out n3))
            {
                return true;
            }

            // 2) "397" -> exactly three digits
            string digitsOnly = split[0];
            if (digitsOnly.Length == 3)
            {
                if (int.TryParse(digitsOnly[0].ToString(), out n1) &&
                    int.TryParse(digitsOnly[1].ToString(), out n2) &&
                    int.TryParse(digitsOnly[2].ToString(), out n3))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches when the name equals the id, or ends with '_' or '-' followed by the id. For
        /// example, id '7' matches 'Bet_7' and 'Bet-7' but not 'Bet_17'. An empty name or id never
        /// matches.
        /// </summary>
        private bool IsExactBetIdMatch(string buttonName, string betId)
        {
            if (string.IsNullOrEmpty(buttonName) || string.IsNullOrEmpty(betId))
                return false;

            if (buttonName == betId)
                return true;

            if (buttonName.EndsWith("_" + betId) || buttonName.EndsWith("-" + betId))
                return true;

            return false;
        }
    }
}
