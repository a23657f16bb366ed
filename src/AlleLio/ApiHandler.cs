/*
 * Connects the game scene to a REST backend by sending GET and POST requests from Unity coroutines
 * and passing the parsed JSON to the UIManager, BetManager, PlayerData and GameHistoryHandler
 * singletons. Start, and a resume or focus event, call StartGame, which refreshes the balance,
 * loads draw history, syncs a countdown to the server timer and pulls previous bets and pending
 * win amounts. Each frame the countdown works out the remaining seconds from a server offset plus
 * realtimeSinceStartup. Thresholds in UpdateTimerUI close betting, fetch the draw result just
 * before zero and rearm the per-round flags once the next round begins. A bet is created by first
 * fetching the current time id and then posting the bet; in printer mode, ticket details are then
 * fetched and printed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace AlleLio
{
    /// <summary>
    /// Singleton MonoBehaviour. Awake keeps the first instance in Instance, and any later copy
    /// destroys its own GameObject.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the surviving instance; other components reach the handler through it.
        /// </summary>
        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// Loaded from a Resources asset named ApiConfig; its baseUrl replaces m_BaseUrl.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every request URL; each endpoint below is a relative path appended to it.
        /// </summary>
        public string m_BaseUrl;
        private string m_Take = "/take";
        /// <summary>
        /// Ends with "id=", so callers append the user id directly.
        /// </summary>
        private string m_Balance = "/api/app/getBalance?id=";
        private string m_CreateBet = "/api/app/createbetnew";
        /// <summary>
        /// Format slots: {0} is the game id and {1} the admin id, filled in GetTimeId.
        /// </summary>
        private string m_CurrentTimeId = "/api/app/nextdrawnew?gameId={0}&adminId={1}";
        /// <summary>
        /// The user id is appended after "id=", and "&amp;gameId=" plus m_gameId follows it.
        /// </summary>
        private string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        /// <summary>
        /// Format slots: {0} is the admin id and {1} the game id; the server is asked for five
        /// entries.
        /// </summary>
        private string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=5";
        private string m_ClaimUrl = "/api/app/claim";
        /// <summary>
        /// Format slots: {0} is the game id and {1} the admin id, filled in FetchWinResult.
        /// </summary>
        private string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        /// <summary>
        /// Format slots: {0} is the user id and {1} the game id, filled in FetchDrawBalance.
        /// </summary>
        private string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";
        /// <summary>
        /// The user id and then "&amp;gameId=" are appended in ClaimTempWinAmount.
        /// </summary>
        private string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        /// <summary>
        /// Game id used by the timer, history, take, bet creation and previous-bet requests; Start
        /// copies it into m_gameId.
        /// </summary>
        public string gameId;
        
        [Header("Printer")] 
        public bool isPrinterEnabled;

        /// <summary>
        /// Balance taken from the updatedBalance field of a successful take response.
        /// </summary>
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// Remaining seconds at the moment of the last sync; reset to maxTime whenever the
        /// countdown reaches zero.
        /// </summary>
        private float serverStartTime;
        /// <summary>
        /// Value of realtimeSinceStartup when serverStartTime was set; the countdown measures
        /// elapsed time from it.
        /// </summary>
        private float localStartTimestamp;
        /// <summary>
        /// Loop condition of SyncedCountdown. It is private and only ever set to true, so the loop
        /// runs until the coroutine is stopped with StopCoroutine.
        /// </summary>
        private bool timerRunning;
        /// <summary>
        /// Round length in seconds from the timer response's totalTimer; used to restart the
        /// countdown and to detect the start of a round.
        /// </summary>
        private float maxTime;
        /// <summary>
        /// The three digits of the most recent draw, -1 until history or previous-bet data sets
        /// them.
        /// </summary>
        public int latestHistoryReward1 = -1;
        public int latestHistoryReward2 = -1;
        public int latestHistoryReward3 = -1;
        /// <summary>
        /// One-shot guard so UIManager.CheckPreviousWinnValue runs for the first successful
        /// temp-win response only.
        /// </summary>
        private bool isPrevChecked;
        private int winningNumber;
        private float m_playAmount;
        private float m_winAmount;
        public string m_gameId;
        /// <summary>
        /// One-shot guard so the history response seeds the initial reel animation at most once.
        /// </summary>
        private bool hasSetLatestHistoryReward = false;
        /// <summary>
        /// Digits of the current round's draw, filled by the win-result parsers and read through
        /// the GetWinningNumberValue getters.
        /// </summary>
        private int winNumber1;
        private int winNumber2;
        private int winNumber3;
        /// <summary>
        /// Set true when the server reported bets for this round. It stops the history response
        /// from overriding the initial animation, but only if the previous-bet response arrives
        /// first.
        /// </summary>
        private bool isPrevBetDataValue;

        /// <summary>
        /// Overlay that Awake switches on before anything else.
        /// </summary>
        [Header("No Touch Object")] public GameObject m_NoTouchObject;
        private bool hasNoTouchBeenDisabled = false;
        private float socketUpdateTimeout = 2f;
        /// <summary>
        /// The game id is appended to this path in GetTimer.
        /// </summary>
        private string m_Timer = "/api/app/gettimer?gameId=";

        
        [Space(10)]
        [Header("Exe Type")]
        public bool isExeBuild;

        [Header("Claim")]
        public GameObject winClaimPopup;
        public TextMeshProUGUI winClaimMessageText;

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

        private int _currentTime;
        private Coroutine countdownCoroutine;
        private bool noMoreBetsCalled;
        private bool isDataFetched;
        private bool isUsingLocalTimer;
        private Coroutine localTimerCoroutine;
        private float localTimer;
        private float lastSocketTimerUpdateTime;
        private Coroutine internetMonitorCoroutine;
        /// <summary>
        /// Cleared by a successful take response.
        /// </summary>
        public bool isTimerFrozen;
        private Coroutine timerCoroutine;
        /// <summary>
        /// Remaining seconds last computed by SyncedCountdown. The pause and focus handlers and
        /// ProcessPreviousBetData read it, and it stays 0 until the first timer sync.
        /// </summary>
        public float currentTime;
        /// <summary>
        /// Raw drawno of the newest history entry; also written to PlayerPrefs under
        /// LATEST_HISTORY_KEY.
        /// </summary>
        public string latestHistoryData;
        /// <summary>
        /// PlayerPrefs key holding the last draw; ProcessPreviousBetData falls back to it when no
        /// bet carries a parseable result.
        /// </summary>
        private const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoTripleChance";

        private void Awake()
        {
            // The first instance claims the singleton slot; a duplicate skips all setup and
            // destroys itself.
            if (Instance == null)
            {
                Instance = this;
                // The overlay is activated before the config is loaded, so it is on even when the
                // early return below is taken.
                m_NoTouchObject.SetActive(true);
                // Load base URL from Resources
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                // Without the asset, the method returns and m_BaseUrl keeps its serialized
                // inspector value.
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

        private void Start()
        {
            PlayerPrefs.GetString("admin_id");
            // m_gameId must be copied before StartGame, because the win-result, temp-win,
            // draw-balance, time-id and ticket-detail URLs are built from it.
            m_gameId = gameId;
            StartGame();
        }
        
        /// <summary>
        /// While paused, the countdown coroutine does not run. On resume, the stale countdown is
        /// stopped and the handler either leaves the game or resyncs everything through StartGame.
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
                
                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);
                // currentTime still holds the last value computed before the pause. A remaining
                // time of 4.2 therefore closes the game, while 0 or 30 restarts via StartGame.
                if (currentTime > 0f && currentTime < 6f)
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
        /// Applies the same near-end exit rule as OnApplicationPause whenever focus returns; on
        /// losing focus it only logs.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");

                // Stopping the old coroutine first means a resync never leaves two countdowns
                // writing currentTime.
                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);

                if (currentTime > 0f && currentTime < 6f)
                {
                    Debug.LogError(".......Time less than 5 seconds - returning to main menu.");
                    UIManager.Instance.OnCloseButtonClicked();
                    return;
                }
                
                StartGame();
            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
            }
        }
        
        /// <summary>
        /// Each call only starts coroutines, so the responses can arrive in any order.
        /// ProcessGameHistoryResponse and ProcessPreviousBetData coordinate through
        /// isPrevBetDataValue, and ProcessPreviousBetData reads currentTime, which may not yet be
        /// synced.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            GetHistory(gameId);
            GetTimer();
            // Printer mode skips restoring the previous bets; both branches fetch the pending win
            // amount.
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
        
        public void GetTimer()
        {
            // Example: with gameId "7", the URL is m_BaseUrl + "/api/app/gettimer?gameId=7".
            string url = m_BaseUrl + m_Timer + gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Converts the server's "mm:ss" into seconds, pins it to the current local clock and
        /// restarts SyncedCountdown. Example: time "01:30" with totalTimer 120 gives
        /// serverStartTime 90 and maxTime 120.
        /// </summary>
        void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);
                // A response with an empty time leaves any running countdown untouched.
                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    maxTime = response.totalTimer;
                    float serverTimeInSeconds = ConvertTimeToSeconds(response.time);
                    serverStartTime = serverTimeInSeconds;
                    localStartTimestamp = Time.realtimeSinceStartup;
                    timerRunning = true;

                    // The previous countdown is stopped before the new one starts, so only one
                    // loop updates currentTime and the UI.
                    if (timerCoroutine != null)
                        StopCoroutine(timerCoroutine);

                    timerCoroutine = StartCoroutine(SyncedCountdown());
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ JSON Parse Error: " + e.Message);
            }
        }

        /// <summary>
        /// Accepts exactly two colon-separated parts. "02:05" gives 125, and "1:02:03" logs and
        /// gives 0. A non-numeric part makes int.Parse throw, which ProcessTimeResponse catches.
        /// </summary>
        float ConvertTimeToSeconds(string time)
        {
            string[] parts = time.Split(':');
            if (parts.Length != 2)
            {
                Debug.LogError($"❌ Invalid time format: {time}");
                return 0f;
            }

            int minutes = int.Parse(parts[0]);
            int seconds = int.Parse(parts[1]);
            return minutes * 60 + seconds;
        }

        /// <summary>
        /// Runs once per frame. The remaining time is serverStartTime minus the time since
        /// localStartTimestamp, clamped at zero: 90 at sync with 30.5 s elapsed gives 59.5. At zero
        /// the base is moved to maxTime, so the next round counts down without another server
        /// request.
        /// </summary>
        IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0f, serverStartTime - elapsed);
                UpdateTimerUI(currentTime);

                // Because of the clamp, currentTime is exactly 0 on the frame the round ends.
                // UpdateTimerUI has already run for that frame before HandleZeroTime runs.
                if (currentTime <= 0)
                {
                    HandleZeroTime();

                    // Rebasing to maxTime from the current moment starts the next round locally; a
                    // drift from the server is corrected only by the next GetTimer.
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }
        
        /// <summary>
        /// Runs every frame with the remaining seconds and drives all time-based round rules: the
        /// timer effect, closing bets at 12 s, locking the close button under 5 s, fetching the
        /// result at 2–3 s, and rearming the flags at the start of a round.
        /// </summary>
        void UpdateTimerUI(float time)
        {


            if (UIManager.Instance != null)
            {
                // Only the minutes and seconds components are shown. Example: 59.5 s becomes
                // "00:59", and 125 s becomes "02:05".
                TimeSpan ts = TimeSpan.FromSeconds(time);
                string formattedTime = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
                // The three labels are rewritten only when the formatted text changes, not on
                // every frame.
                if (UIManager.Instance.m_TimerText.text != formattedTime)
                {
                    UIManager.Instance.m_TimerText.text = formattedTime;
                    UIManager.Instance.m_TimerText_Left.text = formattedTime;
                    UIManager.Instance.m_TimerText_Right.text = formattedTime;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "5.00";
                    UIManager.Instance.m_TimerText_Left.text = "5.00";
                    UIManager.Instance.m_TimerText_Right.text = "5.00";
                }
            }
            
            
            
            // Exact float equality: the effect starts only on a frame whose computed remaining
            // time is exactly 15, and stops only on one that is exactly 10.
            if (currentTime== 15)
            {
                UIManager.Instance.StartTimerEffect();
            }
            if (time == 10)
            {
                UIManager.Instance.StopTimerEffect();
            }
            // Betting closes once per round when 12 s or less remain. noMoreBetsCalled stops the
            // block from repeating on every later frame until the flag is rearmed near the start
            // of the next round.
            if (time <= 12 && !noMoreBetsCalled)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.BetOkGlow.SetActive(false);
                UIManager.Instance.PrevGlow.SetActive(false);
                UIManager.Instance.TakeGlow.SetActive(false);
                // A bet that was not yet accepted is submitted automatically.
                // ProcessPreviousBetData sets isBetAccepted, which prevents a restored bet from
                // being sent again.
                if (!UIManager.Instance.isBetAccepted)
                {
                    Debug.LogError("Auto Bet Placed " + time);
                    UIManager.Instance.OnBetButtonClicked();
                }
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.StopTimerEffect();
                UIManager.Instance.funTripleChanceAnim.SetAnimButtonInteractable(false);
                
                // In zoomed view, all three reels are reset as betting closes.
                if (UIManager.Instance.isZoomedOn)
                {
                    UIManager.Instance.funTripleChanceAnim.ResetLeft();
                    UIManager.Instance.funTripleChanceAnim.ResetRight();
                    UIManager.Instance.funTripleChanceAnim.ResetMiddle();
                }
                
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;
                // The "Bet Time Over." message is shown only when less than 1 unit in total is on
                // the table.
                if (BetManager.Instance.GetTotalBetAmount() < 1.0f)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }
                
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf &&
                    UIManager.Instance.PrevGlow.activeSelf)
                {
                    print("Rebet Button is UNSABLE manking it UNActive");
                    UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                    UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                }

            }

            // The close button is locked while 0 < time < 5. At exactly 0 it becomes usable again,
            // which matches the pause and focus exit window of under 6 s.
            if (time > 0 && time < 5)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }
           

            // Between 2 s and 3 s, the drawn result and the win amount are fetched before the zero
            // frame triggers RotateWheel. isDataFetched limits this to one request pair, although
            // many frames fall inside that window.
            if (time >= 2f && time <= 3f && !isDataFetched)
            {
                FetchWinResult();
                FetchTempWinAmount();
                isDataFetched = true;
            }

            // Rearms the per-round flags during the first 5 s of a round. With maxTime 120, any
            // time of 115 or more qualifies, which includes the rebased value right after
            // rollover.
            if (time >= (maxTime - 5f))
            {
                noMoreBetsCalled = false;
                isDataFetched = false;
            }
        }

        /// <summary>
        /// Called from SyncedCountdown on the frame the countdown hits zero; it writes the zero
        /// label and starts the wheel spin.
        /// </summary>
        void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = "0:00";
                UIManager.Instance.m_TimerText_Left.text = "0:00";
                UIManager.Instance.m_TimerText_Right.text = "0:00";
                UIManager.Instance.RotateWheel();
            }
        }
        
        public void GetHistory(string gameId)
        {
            // The parameter hides the gameId field. The admin id fills {0} and the game id fills
            // {1} in the history path.
            string adminId = PlayerPrefs.GetString("admin_id");
            string url = m_BaseUrl + string.Format(m_LastResultsWithGameId, adminId, gameId);
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }
        
        public void FetchWinResult()
        {
            // Unlike GetHistory, this builds the path with the game id in {0} and the admin id in
            // {1}, taking the game id from m_gameId.
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = m_gameId;
            string url = m_BaseUrl + string.Format(m_WinResult, gameId, adminId);
            StartCoroutine(GetRequest(url, ProcessWinResult));
        }
        
        
        /// <summary>
        /// Shared GET helper. On success it passes the response body to the callback. On any
        /// failure it only logs, and the callback never runs, so callers get no error signal. The
        /// using block disposes the request after the callback returns.
        /// </summary>
        IEnumerator GetRequest(string url, System.Action<string> callback)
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
                    Debug.LogError("GET Error: " + request.error + "URL: " + url);
                }
            }
        }
        
        
        /// <summary>
        /// JsonUtility mapping for one draw entry; drawno is split on '-' by the parsers in this
        /// class.
        /// </summary>
        [System.Serializable]
        public class DrawItem
        {
            public string _id;
            public string drawno;
            public int booster;
        }
        /// <summary>
        /// JsonUtility mapping for the history endpoint, with success and a draws array that is
        /// newest first.
        /// </summary>
        [System.Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }
        /// <summary>
        /// Replaces the history panel with the returned draws, splitting each drawno into a triple
        /// part and a single part. The newest draw then seeds the reel animation at most once, and
        /// the newest draw is always persisted for later fallback use.
        /// </summary>
        private void ProcessGameHistoryResponse(string json)
        {
            DrawHistoryResponse response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            Debug.LogError("Historyy : " + json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                GameHistoryHandler.Instance.ClearAllData();
                foreach (var item in response.data)
                {
                    // Example: "472-5" gives the triple "472" and the single "5". A drawno without
                    // '-' gives an empty single.
                    string[] parts = item.drawno.Split('-');
        
                    string fullNumber = parts.Length > 0 ? parts[0] : "";
                    string singleNumber = parts.Length > 1 ? parts[1] : "";
        
                    string lastTwo = fullNumber.Length >= 2 ? fullNumber.Substring(fullNumber.Length - 2) : "";
        
                    GameHistoryHandler.Instance.AddTripleDigitHistory(fullNumber);
                    GameHistoryHandler.Instance.AddSingleDigitHistory(singleNumber);
        
                    Debug.LogError($"Drawno: {item.drawno} → Triple: {fullNumber}, Single: {singleNumber}");
                }
                
                // The initial reels come from history only on the first response, and only if
                // previous-bet data has not already set them from the round's own result.
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true;
                    string combined = response.data[0].drawno;
                    string[] parts = combined.Split('-');
                    if (parts.Length >= 1)
                    {
                        string triple = parts[0];
                        if (triple.Length == 3)
                        {
                            // Example: the triple "472" sets the rewards to 4, 7 and 2 and starts
                            // the initial animation "472".
                            latestHistoryReward1 = int.Parse(triple[0].ToString());
                            latestHistoryReward2 = int.Parse(triple[1].ToString());
                            latestHistoryReward3 = int.Parse(triple[2].ToString());
                            string combinedString = triple;
                            UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedString);
                        }
                        else
                        {
                            Debug.LogError("Unexpected triple format: " + triple);
                        }
                    }
                    else
                    {
                        Debug.LogError("Unexpected drawno format: " + combined);
                    }
                }

                // response.data[0] is taken as the newest draw. Save flushes it to PlayerPrefs, so
                // ProcessPreviousBetData can still use it after a restart.
                latestHistoryData = response.data[0].drawno;
                PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);
                PlayerPrefs.Save();
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }

        [System.Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [System.Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }

        /// <summary>
        /// Shape of the timer response: time is "mm:ss" remaining and totalTimer is the round
        /// length in seconds.
        /// </summary>
        private class TimeApiResponse
        {
            public string time;
            public float totalTimer;
            public string gameId;
            public string type;
        }

        /// <summary>
        /// Parses the round result with JObject and requires a drawno with at least two dash parts.
        /// The triple digits go into winNumber1 to winNumber3, and the triple and single strings
        /// become the animation targets on spineTripleFunController.
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                var dataArray = jsonObj["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    string combined = dataArray[0]["drawno"]?.ToString();
                    if (!string.IsNullOrEmpty(combined))
                    {
                        string[] parts = combined.Split('-');
                        if (parts.Length >= 2)
                        {
                            string triple = parts[0];

                            string single = parts[1];

                            if (triple.Length == 3)
                            {
                                // Subtracting '0' turns a digit character into its value ('7'
                                // becomes 7) without parsing. A non-digit character gives a value
                                // outside 0–9 instead of an error.
                                winNumber1 = triple[0] - '0';
                                winNumber2 = triple[1] - '0';
                                winNumber3 = triple[2] - '0';

                                string combinedString = triple;
                                UIManager.Instance.spineTripleFunController.targetAnimation = combinedString;
                                UIManager.Instance.spineTripleFunController.targetAnimation_SingleNum = single;

                                Debug.LogError("COMBINED NUMBER = " + combinedString);
                                Debug.LogError("DRAWN SINGLE NUMBER = " + single);

                            }
                            else
                            {
                                Debug.LogError("Unexpected triple format: " + triple);
                            }
                        }
                        else
                        {
                            Debug.LogError("Unexpected drawno format: " + combined);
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
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing win result JSON: " + e.Message);
            }
        }


        /// <summary>
        /// JsonUtility-based variant of ProcessWinResult. It accepts a drawno without a single part
        /// and sets only the triple animation target.
        /// </summary>
        void ProcessWinResultResponse(string json)
        {
            var response = JsonUtility.FromJson<WinResultResponse>(json);
            Debug.LogError("....Raw Win Result API Response: " + json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                string combined = response.data[0].drawno;
                Debug.LogError(".....Win Number Response: " + json);

                string[] parts = combined.Split('-');
                if (parts.Length >= 1)
                {
                    string triple = parts[0];
                    if (triple.Length == 3)
                    {
                        winNumber1 = triple[0] - '0';
                        winNumber2 = triple[1] - '0';
                        winNumber3 = triple[2] - '0';

                        Debug.LogError($"WIN-NUMBERS = {winNumber1}, {winNumber2}, {winNumber3}");
                        
                        string combinedString = triple;
                        UIManager.Instance.spineTripleFunController.targetAnimation = combinedString;
                        Debug.LogError("COMBINED NUMBER = " + combinedString);
                    }
                    else
                    {
                        Debug.LogError("Unexpected triple format: " + triple);
                    }
                }
                else
                {
                    Debug.LogError("Unexpected drawno format: " + combined);
                }
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }

        /// <summary>
        /// Returns the digit stored by the last processed result; it is 0 until a result arrives.
        /// </summary>
        public int GetWinningNumberValue1()
        {
            return winNumber1;
        }

        public int GetWinningNumberValue2()
        {
            return winNumber2;
        }

        public int GetWinningNumberValue3()
        {
            return winNumber3;
        }
        
        /// <summary>
        /// Needs a user id in PlayerPrefs, otherwise no request is sent. Called from StartGame and
        /// again at 2–3 s before each round ends.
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
        /// Missing fields default to false or 0. On success both amounts are stored for the
        /// getters, and the first success in this component's lifetime also triggers
        /// CheckPreviousWinnValue.
        /// </summary>
        void ProcessTempWinAmount(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;
                float winAmount = jsonObj["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = jsonObj["playamount"]?.ToObject<float>() ?? 0f;

                Debug.LogError("Temp Win Amount Response: " + json);

                if (success)
                {
                    Debug.LogError($"Win Amount: {winAmount}, Play Amount: {playAmount}");
                    m_winAmount = winAmount;
                    m_playAmount = playAmount;
                    if (!isPrevChecked)
                    {
                        isPrevChecked = true;
                        UIManager.Instance.CheckPreviousWinnValue();
                    }
                }
                else
                {
                    Debug.LogWarning("⚠API call succeeded but returned failure status.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing temp win amount response: " + e.Message);
            }
        }
        /// <summary>
        /// Last win amount from the temp-win response; a successful take resets it to 0.
        /// </summary>
        public float GetWinAmountValue()
        {
            return m_winAmount;
        }

        public float GetPlayAmountValue()
        {
            return m_playAmount;
        }

        /// <summary>
        /// Claims the pending win through a GET request with the user and game ids; it sends
        /// nothing if there is no user id.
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
        /// On success it refreshes the balance and clears isBetAccepted, so a new bet can be
        /// placed, and reactivates the rebet option.
        /// </summary>
        void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;
                string message = jsonObj["message"]?.ToString() ?? "No message provided.";

                if (success)
                {
                    PlayerData.Instance.SetPlayerBalance(false);
                    UIManager.Instance.ActiveReBet();
                    UIManager.Instance.isBetAccepted = false;
                }
                else
                {
                    Debug.LogWarning($"Claim failed. Message: {message}");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing claim temp win amount: " + e.Message);
            }
        }
        
        /// <summary>
        /// Posts the user id and game id as JSON to the take endpoint; TakeRequestBody's field
        /// names become the JSON keys.
        /// </summary>
        public void SetTake()
        {
            string id = PlayerPrefs.GetString("user_id");
            string gameId = this.gameId;
            string url = m_BaseUrl+ m_Take;

            TakeRequestBody body = new TakeRequestBody
            {
                id = id,
                gameId = gameId
            };

            string jsonBody = JsonUtility.ToJson(body);

            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }
        
        /// <summary>
        /// Shared POST helper that sends the body as UTF-8 JSON and buffers the reply. As with
        /// GetRequest, a failure only logs and the callback is skipped.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, System.Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = new UTF8Encoding().GetBytes(jsonBody);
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
        [System.Serializable]
        class TakeRequestBody
        {
            public string id;
            public string gameId;
        }
        /// <summary>
        /// On success it stores the new balance (0 if the field is missing), pushes it to
        /// PlayerData with true, clears the pending win and frozen state, and resets the
        /// FirstRoundCompletedTripleFun pref to 0.
        /// </summary>
        void ProcessSetTakeResponse(string json)
        {
            try
            {
                var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(json);
                bool success = jsonObj["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    float updatedBalance = jsonObj["updatedBalance"]?.Value<float>() ?? 0f;
                    playerBalance = updatedBalance;
                    PlayerData.Instance.SetPlayerBalance(true);
                    m_winAmount = 0;
                    isTimerFrozen = false;
                    UIManager.Instance.isBetAccepted = false;
                    PlayerPrefs.SetInt("FirstRoundCompletedTripleFun", 0);
                    PlayerPrefs.Save();
                    Debug.Log("🔄 FirstRoundCompletedTripleFun reset after Take.");
                }
                else
                {
                    Debug.LogError("❌ SetTake response indicates failure.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing SetTake response: " + e.Message);
            }
        }
        
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }
        
        /// <summary>
        /// On success the balance is read as text and parsed with float.TryParse under the current
        /// culture, so a missing or unparseable value gives 0. A transport failure also reports 0,
        /// so the callback still runs.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl+ m_Balance + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var jsonObj = JObject.Parse(request.downloadHandler.text);
                float balanceValue = float.TryParse(jsonObj["balance"]?.ToString() ?? "0", out float parsedBalance) ? parsedBalance : 0f;
                
                onBalanceReceived?.Invoke(balanceValue);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }
        
        [System.Serializable]
        private class UserIdBody
        {
            public string id;
        }

        /// <summary>
        /// Rejects an empty ticket or user id with a popup before anything is sent. The body is
        /// serialized with Newtonsoft using the ClaimBody field names as keys.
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

            string json = JsonConvert.SerializeObject(new ClaimBody { ticketid = ticketId, id = userId });
            Debug.Log($"📝 Claim JSON Body: {json}");

            string fullUrl = m_BaseUrl + m_ClaimUrl;
            Debug.Log($"📤 Sending claim request to: {fullUrl}");

            StartCoroutine(PostRequest(fullUrl, json, response =>
            {
                try
                {
                    var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(response);
                    var message = jsonObj["message"]?.ToString() ?? "Unknown response.";
                    bool success = jsonObj["success"]?.ToObject<bool>() ?? false;
                    Debug.LogError("Claim Response: " + response);
                    // Both outcomes show the server's message, refresh the balance and reset the
                    // bet and win totals text to "0".
                    if (success)
                    {
                        ShowWinClaimPopup(message);
                    }
                    else
                    {
                        ShowNoWinPopup(message);
                    }
                    PlayerData.Instance.SetPlayerBalance(false);
                    UIManager.Instance.m_TotalBetPlaced.text = "0";
                    UIManager.Instance.m_TotalWinAmount.text = "0";
                }
                catch (Exception e)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + e.Message);
                    ShowNoWinPopup("Failed to process response.");
                }
            }));
        }

        /// <summary>
        /// Invoke looks up HideWinPopup by name, so renaming that method would stop the popup from
        /// hiding without any compile error.
        /// </summary>
        void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke("HideWinPopup", 2f);
        }

        /// <summary>
        /// Invoke finds HideNoWinPopup by its name string; the same renaming caveat applies.
        /// </summary>
        void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);
            Invoke("HideNoWinPopup", 2f);
        }

        /// <summary>
        /// Hiding the popup also triggers a balance refresh, so a claim's effect reaches
        /// PlayerData.
        /// </summary>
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

        [System.Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        
        /// <summary>
        /// JsonUtility can fill the List because BetInfo is marked Serializable.
        /// </summary>
        [System.Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public List<BetInfo> data;
        }


        /// <summary>
        /// Requests the draw info for this user and game; the user id fills {0} and m_gameId fills
        /// {1}.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;
            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        /// <summary>
        /// On success it copies drawno and the open and close times into the UIManager labels. A
        /// missing data object makes the indexer throw, and the catch logs it.
        /// </summary>
        void ProcessDrawBalance(string json)
        {
            try
            {
                var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(json);
                Debug.LogError("Draw Balance Response: " + json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;
                if (success)
                {
                    var data = jsonObj["data"] as Newtonsoft.Json.Linq.JObject;
                    string timeOpen = data["timeopen"]?.ToString();
                    string timeClose = data["timeclose"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawNo}");
                    if (UIManager.Instance.m_WinNumber != null)
                    {
                        UIManager.Instance.m_WinNumber.text = drawNo;
                        
                    }
                    
                    UIManager.Instance.m_WinNumber.text = drawNo;
                    if (UIManager.Instance.m_WinDrawTime != null)
                    {
                        // The open and close times are joined by a single space in one label.
                        UIManager.Instance.m_WinDrawTime.text = $"{timeOpen} {timeClose}";
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
        }
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
        }
        /// <summary>
        /// Resolves the id of the current draw slot and hands it, or null, to the callback. The
        /// game id fills {0} and the admin id {1}.
        /// </summary>
        public void GetTimeId(System.Action<string> onTimeIdReceived)
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string url = string.Format(m_BaseUrl + m_CurrentTimeId, m_gameId, adminId);
            Debug.LogError("Fetching Time Id from: " + url);
            StartCoroutine(GetRequest(url, (json) => { ProcessTimeIdResponse(json, onTimeIdReceived); }));
        }

        /// <summary>
        /// Reads the "nextrdraw" array and takes the first entry's _id. A missing array, an empty
        /// id or a parse error each invoke the callback with null, so the callback runs once for
        /// every HTTP success.
        /// </summary>
        void ProcessTimeIdResponse(string json, System.Action<string> callback)
        {
            try
            {
                var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(json);
                var nextDrawArray = jsonObj["nextrdraw"] as Newtonsoft.Json.Linq.JArray;

                if (nextDrawArray != null && nextDrawArray.Count > 0)
                {
                    string timeId = nextDrawArray[0]["_id"]?.ToString();

                    if (!string.IsNullOrEmpty(timeId))
                    {
                        callback?.Invoke(timeId);
                        return;
                    }
                }

                Debug.LogError("TimeId not found");
                callback?.Invoke(null);
            }
            catch (Exception e)
            {
                Debug.LogError(" GetTimeId Parse Error: " + e.Message);
                callback?.Invoke(null);
            }
        }

        /// <summary>
        /// One bet line as sent to and rebuilt from the server; the reprint path fills only drawno
        /// and drawtotal.
        /// </summary>
        [System.Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public int qty;
            public int drawtotal;
        }


        /// <summary>
        /// JsonUtility body for bet creation; totalBet travels as a string.
        /// </summary>
        [System.Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public string timeid;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        /// <summary>
        /// Two chained requests: the time id first, then the bet POST. Without a time id the bet is
        /// not sent, and only a log records it. The response is used only in printer mode.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            GetTimeId(timeId =>
            {
                if (string.IsNullOrEmpty(timeId))
                {
                    Debug.LogError("Cannot create bet: TimeId missing");
                    return;
                }

                string json = JsonUtility.ToJson(new CreateBetBody
                {
                    userId = PlayerPrefs.GetString("user_id"),
                    adminId = PlayerPrefs.GetString("admin_id"),
                    gameId = gameId,
                    timeid = timeId,
                    totalBet = totalBet,
                    draws = draws
                });

                string url = m_BaseUrl + m_CreateBet;
                Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + json);

                StartCoroutine(PostRequest(url, json, response =>
                {
                    Debug.Log("CreateBet Response: " + response);
                    
                    // Outside printer mode, the response is only logged, and SetBetValuesFromDraws
                    // at the end is skipped as well.
                    if (!isPrinterEnabled)
                    {
                        return;
                    }

                    try
                    {
                        var responseObj = Newtonsoft.Json.Linq.JObject.Parse(response);
                        var ticketDataArray = responseObj["ticketData"] as Newtonsoft.Json.Linq.JArray;

                        if (ticketDataArray != null && ticketDataArray.Count > 0)
                        {
                            // Only the first ticket in ticketData is printed.
                            var firstTicket = ticketDataArray[0] as Newtonsoft.Json.Linq.JObject;
                            string ticketId = firstTicket?["ticketid"]?.ToString();
                            string playPoints = firstTicket?["playpoints"]?.ToString();

                            if (!string.IsNullOrEmpty(ticketId))
                            {
                                Debug.Log("🎟️ Ticket ID: " + ticketId);

                                UIManager.Instance.barcodeGenerator.barcodeText = ticketId;

                                string userId = PlayerPrefs.GetString("user_id");
                                // The user id is passed as the id query value of the print-ticket
                                // request.
                                StartCoroutine(FetchAndPrintTicketDetails(ticketId, userId));
                            }
                            else
                            {
                                Debug.LogWarning("⚠️ Ticket ID not found in ticketData");
                            }
                        }
                        else
                        {
                            Debug.LogWarning("⚠️ ticketData array empty or missing");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("❌ Error parsing CreateBet response: " + e.Message);
                    }
                    
                    // This runs even if parsing failed. The print coroutine started above yields
                    // on its request first, so the draw values are set before its PrintTicket
                    // call.
                    UIManager.Instance.barcodeGenerator.SetBetValuesFromDraws(draws);
                }));
            });
        }

        /// <summary>
        /// Fetches the ticket, and in printer mode fills the barcode generator's point total and
        /// times before printing. An empty ticketData array makes the [0] access throw, which the
        /// catch logs.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            string url = m_BaseUrl + $"/api/app/printticket?ticketid={ticketId}&id={adminId}";
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                var response = Newtonsoft.Json.Linq.JObject.Parse(request.downloadHandler.text);
                if (response["success"]?.ToObject<bool>() ?? false)
                {
                    var ticketData = response["ticketData"]?[0];

                    if (ticketData != null)
                    {
                        string drawtime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playPoints = ticketData["playpoints"]?.ToString();
                        
                        Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {playPoints}\n🕒 Draw Time: {drawtime}\n🕘 Ticket Time: {ticketTime}");
                        if (isPrinterEnabled)
                        {
                            UIManager.Instance.barcodeGenerator.totalPoint = playPoints;
                            UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                            UIManager.Instance.barcodeGenerator.drawTime = drawtime;
                            UIManager.Instance.barcodeGenerator.PrintTicket();
                            
                        }
                        
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
            }
        }
        
        /// <summary>
        /// Does nothing unless the printer is enabled and both the ticket id and the user id are
        /// present.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if (!isPrinterEnabled)
            {
                return;
            }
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
        /// Rebuilds a printable ticket from the server alone: the barcode is set up front, the
        /// point and time fields come from ticketData[0], and the bet lines are rebuilt from
        /// drawData before printing.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = m_BaseUrl + $"/api/app/printticket?ticketid={ticketId}&id={userId}";
            Debug.LogError(url);
            Debug.Log("📥 Fetching ticket details from: " + url);
            
            
            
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
                var response = Newtonsoft.Json.Linq.JObject.Parse(request.downloadHandler.text);
                if (response["success"]?.ToObject<bool>() ?? false)
                {
                    var ticketData = response["ticketData"]?[0];

                    if (ticketData != null)
                    {
                        string drawtime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playPoints = ticketData["playpoints"]?.ToString();
                        UIManager.Instance.barcodeGenerator.totalPoint = playPoints;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawtime;
                        
                        
                    }
                    var dataArray = response["drawData"];
                    List<SimpleDraw> draws = new List<SimpleDraw>();

                    if (dataArray != null && dataArray.HasValues)
                    {
                        
                        foreach (var item in dataArray)
                        {
                            string drawno = item["drawno"]?.ToString();
                            int drawtotal = item["drawtotal"]?.ToObject<int>() ?? 0;
                            
                            // Only lines with a drawno and a positive total are kept; for example,
                            // an entry with drawtotal 0 is dropped.
                            if (!string.IsNullOrEmpty(drawno) && drawtotal > 0)
                            {
                                draws.Add(new SimpleDraw() { drawno = drawno,drawtotal = drawtotal });
                            }
                        }
                        
                    }
                    
                    UIManager.Instance.barcodeGenerator.SetBetValuesFromDraws(draws);
                    
                    // 🔁 Now trigger the printing
                    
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
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
            }
        }
        
        /// <summary>
        /// The popup opens before the request is sent. If the request fails, no callback runs, and
        /// this class does not hide the popup.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        /// <summary>
        /// Copies the ticket fields into the popup labels, using m_gameId for the game label, and
        /// hides the popup 2 s later through DisableDetailPop by name.
        /// </summary>
        void ProcessTicketDetails(string json)
        {
            try
            {
                var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;
                if (success)
                {
                    print("Ticket details fetched successfully: " + json);
                    var data = jsonObj["data"];
                    string ticketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();
                    string booster = data["booster"]?.ToString();

                    // Show Pop UP
                    if (m_PopUp != null)
                        m_PopUp.SetActive(true);

                    // Update UI fields
                    if (m_ticketIdText != null)
                        m_ticketIdText.text = ticketId;

                    if (m_GameId != null)
                        m_GameId.text = m_gameId;

                    if (m_PlayedAmount != null)
                        m_PlayedAmount.text = playPoints;

                    if (m_WonAmount != null)
                        m_WonAmount.text = winPoints;

                    if (m_TicketDetailResult != null)
                        m_TicketDetailResult.text = drawNo;
                    Invoke("DisableDetailPop", 2f);
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + (jsonObj["message"]?.ToString() ?? "Unknown error"));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing ticket details: " + e.Message);
            }
        }

        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        /// <summary>
        /// Asks the server for the bets this user already placed in the current round, so they can
        /// be restored onto the table.
        /// </summary>
        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = this.gameId;
            string url = m_BaseUrl + $"/api/app/getBetData?userId={userId}&gameId={gameId}";
            Debug.LogError("📡 Requesting Bet Data from: " + url);
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }

        /// <summary>
        /// Restores the round's placed bets. It clears the table, sets the reels from the bet
        /// result or the saved history, marks the bet as accepted, maps each bet id to its button
        /// by name, and finally stores the set as the previous and rebet bets.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                var response = JsonUtility.FromJson<PreviousBetDataResponse>(json);

                if (response == null || !response.success)
                {
                    Debug.LogError("⚠️ No valid data found in previous bet response.");
                    return;
                }
                // No bets this round: buttons are re-enabled only if more than 10 s remain. While
                // the timer is unsynced, currentTime is 0, and the buttons are left as they are.
                if (response.data == null || response.data.Count == 0)
                {
                    Debug.LogError("NO DATA ❕ The data array is empty.");
                    if (currentTime > 10)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }

                    isPrevBetDataValue = false;
                    return;
                }

                Debug.LogError("....Prev Bet Ok ..... Raw Previous Bet Data: " + json);
                // Set before the history response is processed, if it has not been already, so
                // history will not overwrite the reels seeded here.
                isPrevBetDataValue = true;

                var firstWithResult = response.data[0];
                Debug.Log($"✅ First resultDrawno: {firstWithResult.resultDrawno}, resultBooster: {firstWithResult.resultBooster}");

                Debug.LogError($"✅ latestHistoryData number {latestHistoryData}");
                
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                
                // Find the one bet that actually has resultDrawno (or null if none)
                var betWithResult = response.data.Find(b => !string.IsNullOrEmpty(b.resultDrawno));
                bool parsed = false;
                if (betWithResult != null)
                {
                    // Example: "4-7-2" or "472-5" both give 4, 7 and 2, which light the
                    // previous-win glow and set the initial animation "472".
                    if (TryParseDrawno(betWithResult.resultDrawno, out int a, out int b, out int c))
                    {
                        Debug.LogError($"✅ Parsed resultDrawno: {a}, {b}, {c}");

                        // Set PrevWinValueGlow properly with parsed numbers
                        UIManager.Instance.SetPrevWinValueGlow(a, b, c);

                        // Also save as latest history reward
                        latestHistoryReward1 = a;
                        latestHistoryReward2 = b;
                        latestHistoryReward3 = c;

                        string combinedString = $"{a}{b}{c}";
                        UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedString);
                        UIManager.Instance.funTripleChanceAnim.SetStopSprite();
                        parsed = true;
                    }
                    else
                    {
                        Debug.LogError($"❌ Failed to parse resultDrawno: '{betWithResult.resultDrawno}'");
                    }
                }

                if (!parsed)
                {
                    Debug.LogWarning($"⚠️ No resultDrawno parsed. betWithResult null? {betWithResult == null}. Using saved history.");

                    // Without a stored value the default "0-0-0" parses to "000"; an unparseable
                    // stored value also gives "000".
                    string drawnoFromHistory = PlayerPrefs.GetString(LATEST_HISTORY_KEY, "0-0-0");
                    Debug.LogError("saved history raw = '" + drawnoFromHistory + "'");
    
                    string combinedString = TryParseDrawno(drawnoFromHistory, out int x, out int y, out int z)
                        ? $"{x}{y}{z}"
                        : "000";
    
                    Debug.LogError("combinedString = " + combinedString);
                    UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedString);
                }
                
                // Marking the bet as accepted stops UpdateTimerUI from auto-submitting it again
                // when betting closes at 12 s.
                UIManager.Instance.isBetAccepted = true;
                UIManager.Instance.SetButtonInteractable(false);

                foreach (var bet in response.data)
                {
                    if (string.IsNullOrEmpty(bet._id))
                    {
                        Debug.LogWarning("⚠️ Skipping bet with null/empty _id.");
                        continue;
                    }

                    // A bet whose id matches no button, or whose button has no BetAmount
                    // component, is logged and skipped.
                    Button matchedButton = Array.Find(
                        UIManager.Instance.m_AllGlowBetableButtons,
                        btn => IsExactBetIdMatch(btn.name, bet._id)
                    );

                    if (matchedButton != null)
                    {
                        BetAmount betAmount = matchedButton.GetComponent<BetAmount>();
                        if (betAmount != null)
                        {
                            BetManager.Instance.SetPreviousBetData(betAmount, bet.sumDrawQty);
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
                // Runs once after the loop has applied every restored amount.
                BetManager.Instance.AddPlayerPrevBet();
                BetManager.Instance.StoreRebet();
                ArrowBets.RefreshAllHighlights();
                
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Outputs are zeroed before parsing. "4-7-2" matches the three-part form, which also
        /// allows multi-digit parts such as "12-3-4". "472-5" fails that form and is read digit by
        /// digit from its first part. Any other input returns false.
        /// </summary>
        private bool TryParseDrawno(string raw, out int n1, out int n2, out int n3)
        {
            n1 = n2 = n3 = 0;
            if (string.IsNullOrEmpty(raw)) return false;

            // FORMAT A: "1-2-3"
            string[] parts = raw.Split('-');
            if (parts.Length == 3
                && int.TryParse(parts[0], out n1)
                && int.TryParse(parts[1], out n2)
                && int.TryParse(parts[2], out n3))
            {
                return true;
            }

            // FORMAT B: "123" or "123-4"
            string triple = parts[0];
            if (triple.Length == 3)
            {
                if (int.TryParse(triple[0].ToString(), out n1) &&
                    int.TryParse(triple[1].ToString(), out n2) &&
                    int.TryParse(triple[2].ToString(), out n3))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Compare last segment of buttonName after last '-' or '_' to the given betId.
        /// Works for names like:
        ///   Red-<id>
        ///   BetAreaButton_<id>
        ///   BetSpaceToggle_<id>
        ///   ...and also exact "<id>"
        /// </summary>
        bool IsExactBetIdMatch(string buttonName, string betId)
        {
            // Example: betId "12" matches "Red-12" and "BetAreaButton_12" but not "Red-112",
            // because a separator must come right before the id.
            if (string.IsNullOrEmpty(buttonName) || string.IsNullOrEmpty(betId))
                return false;

            if (buttonName == betId)
                return true;

            if (buttonName.EndsWith("_" + betId) || buttonName.EndsWith("-" + betId))
                return true;

            return false;
        }

        
        /// <summary>
        /// JsonUtility mapping for one restored bet: sumDrawQty is the amount applied to the
        /// button, and resultDrawno is empty for bets without a result.
        /// </summary>
        [System.Serializable]
        public class BetInfo
        {
            
            
            public string _id;
            public int sumDrawQty;
            public string resultDrawno;
            public int resultBooster;
        }

    }
}
