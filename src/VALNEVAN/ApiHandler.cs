/*
 * Runs the client side of a round-based betting game as a single Unity component. It calls a
 * backend over HTTP and pushes the results into the UIManager, PlayerData, BetManager and
 * GameHistoryHandler singletons. GET requests retry and POST requests are sent once. StartGame
 * runs on start and again on resume or focus, through ResumeGame's two-second guard; it fetches
 * the server timer, draw history, previous bets and the temporary win amount, and it starts a
 * monitor that swaps to a local per-second timer while offline. The synced countdown sets the
 * round phases through thresholds in UpdateTimerUI. Previous bets, and bets just placed, are put
 * back on board buttons by matching each bet label, passed through the shared testBetKey field, in
 * TestAddBetFromKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using VALNEVAN;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;


namespace VALNEVAN
{
    /// <summary>
    /// Keeps one live instance in Instance. Every request, timer and monitor runs as a coroutine on
    /// this MonoBehaviour, so deactivating or destroying its GameObject stops them all mid-flight,
    /// along with any callbacks still pending.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded once in Awake from a Resources asset named "ApiConfig". Only its baseUrl is read.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Awake overwrites the inspector value when the config asset exists. Every endpoint path
        /// below starts with "/" and is joined to this by plain concatenation, so a trailing slash
        /// here would produce "//" in request URLs.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Written only by ProcessSetTakeResponse, from the integer updatedBalance field.
        /// </summary>
        [HideInInspector] public float playerBalance;
        string m_Take = "/take";
        /// <summary>
        /// This path, m_TempWinAmountUrl and m_ClaimTempAmountUrl end in "id=", so callers append
        /// the user id directly. The temp-amount calls then add "&amp;gameId=".
        /// </summary>
        string m_Balance = "/api/app/getBalance?id=";
        string m_Timer = "/api/app/gettimer?gameId=";

        public string gameId;

        /// <summary>
        /// Filled by string.Format with {0} as the admin id and {1} as the game id. The server is
        /// asked for at most five rows.
        /// </summary>
        string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=5";

        /// <summary>
        /// The placeholder order here is {0} game id, then {1} admin id, the reverse of
        /// m_LastResultsWithGameId. FetchWinResult passes its arguments in this order.
        /// </summary>
        string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";

        string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";

        string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";

        string m_DrawBalance =
            "/api/app/getdrawbalance?userId={0}&gameId={1}";

        string m_ClaimUrl = "/api/app/claim";

        string m_PreviousBetsUrl = "/api/app/getBetDataNew?userId={0}&gameId={1}";

        [Header("Exe Type")] [Space(10)] [HideInInspector]
        public bool isExeBuild;

        /// <summary>
        /// m_MinLoadingTime is the shortest time, in scaled seconds, the overlay stays visible.
        /// loadingShownAt is stamped by StartGame and ShowLoading and read by
        /// HideLoadingWithMinDelay.
        /// </summary>
        [Header("Loading")] [Space(10)] public GameObject m_LoadingObject;
        public float m_MinLoadingTime = 2f;
        private float loadingShownAt;

        /// <summary>
        /// When true, StartGame skips restoring previous bets, HandleZeroTime always plays the win
        /// animation, CreateBet clears the board and prints a ticket, and reprints are allowed.
        /// </summary>
        [Header("Printer")] public bool isPrinterEnabled;

        [Header("Claim")] public GameObject winClaimPopup;
        public TextMeshProUGUI winClaimMessageText;


        [Header("No Win Claim Popup")] public GameObject noWinPopup;
        public TextMeshProUGUI noWinMessageText;

        [Header("Ticket Details")] public GameObject m_PopUp;
        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public TextMeshProUGUI m_TicketDetailResult;

        /// <summary>
        /// winningNumber keeps the raw drawno string, so "00" stays "00". winAmount is set from the
        /// temp-win response and zeroed after a successful take.
        /// </summary>
        private string winningNumber;
        private float winAmount;

        /// <summary>
        /// Set only by ProcessGetLoadDataResponse, which parses winnerno without the "00" to 37
        /// mapping used elsewhere.
        /// </summary>
        int m_WinNumber;

        private int _currentTime;
        Coroutine countdownCoroutine;
        bool isBlinked = false;
        /// <summary>
        /// A latch set when the countdown reaches 10 seconds and cleared when it reads 59 or more.
        /// It is exposed as IsBettingClosed.
        /// </summary>
        private bool noMoreBetsCalled = false;
        /// <summary>
        /// Becomes true once previous-bet data with a nonzero total is applied. While true it stops
        /// ProcessGameHistory from setting latestHistoryReward.
        /// </summary>
        private bool isPrevBetDataValue;
        /// <summary>
        /// Ensures CheckPreviousWinnValue runs only on the first successful temp-win response for
        /// this component's lifetime.
        /// </summary>
        private bool isPrevChecked;

        // Local Timer
        private bool isUsingLocalTimer = false;
        /// <summary>
        /// The coroutine and the value it counts down while offline. localTimer also seeds the
        /// synced countdown when the connection returns.
        /// </summary>
        private Coroutine localTimerCoroutine;
        private float localTimer;
        private float lastSocketTimerUpdateTime;
        private Coroutine internetMonitorCoroutine;
        private float socketUpdateTimeout = 2f;
        /// <summary>
        /// Starts at -10 so that the first ResumeGame call always passes the two-second guard.
        /// </summary>
        private float lastResumeTime = -10f;

        public static ApiHandler Instance { get; private set; }

        /// <summary>
        /// The first instance claims Instance and reads the base URL. Any later duplicate destroys
        /// its own GameObject. If the config asset is missing, Instance is still set and m_BaseUrl
        /// keeps its inspector value.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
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

        public bool IsBettingClosed => noMoreBetsCalled;

        // Start is called before the first frame update
        void Start()
        {
            // Start, OnApplicationPause(false) and OnApplicationFocus(true) all go through
            // ResumeGame, so callbacks that arrive together cause only one StartGame.
            ResumeGame();
        }

        // Extracted logic to reusable function
        void ResumeGame()
        {
            // Uses real time, so timeScale does not matter. Example: a resume at 100.0 starts the
            // game; a focus event at 101.2 is skipped because 1.2 < 2; a later one at 102.5 runs
            // again.
            if (Time.realtimeSinceStartup - lastResumeTime < 2f)
            {
                Debug.Log("ResumeGame skipped — already refreshed for this resume.");
                return;
            }

            lastResumeTime = Time.realtimeSinceStartup;

            // Stops the old countdown so it does not keep ticking alongside the one
            // ProcessTimeResponse starts. The timer text keeps its last value until the new timer
            // reply arrives.
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }

            StartGame();
        }

        // This is called when the app goes to background or comes back
        void OnApplicationPause(bool pause)
        {
            // Pausing only logs. Because SyncedCountdown measures real time, a stale countdown
            // would jump by the paused duration, and the resume path refetches the timer anyway.
            if (pause)
            {
                Debug.Log("App paused. Disconnecting...");
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");
                ResumeGame();
            }
        }

        // This helps when tray/notification panel opens/closes
        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");
                ResumeGame();
            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
                // Wait for the focus to come back to refresh
            }
        }


        /// <summary>
        /// Restarts the connectivity monitor so that only one runs, shows the loading overlay, and
        /// fires several independent requests whose replies can arrive in any order. The overlay is
        /// hidden later through HideLoadingWithMinDelay, which this class calls from
        /// GetUserPointsBalance and ProcessPreviousBetData.
        /// </summary>
        public void StartGame()
        {
            if (internetMonitorCoroutine != null) StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());
            Debug.Log("🎯 Game ID for Sorat Valnevan: " + gameId);
            if (m_LoadingObject != null)
            {
                m_LoadingObject.SetActive(true);
                loadingShownAt = Time.time;
            }

            UIManager.Instance.m_winAnimation.CrossedTicketsHistory(true);
            GetTimer();
            FetchLastDrawResults();

            // In printer mode the board starts empty, because previous bets are not fetched and
            // restored.
            if (!isPrinterEnabled)
            {
                FetchPreviousBets();
            }

            FetchTempWinAmount();
            PlayerData.Instance.SetPlayerBalance(false);
        }


        #region FETCH_ROUNDID & GETLOADDATA

        /// <summary>
        /// Stays -1 until a successful round-id reply arrives, and keeps its last value when a
        /// later reply fails.
        /// </summary>
        public int CurrentRoundId { get; private set; } = -1;

        private Action<int> onRoundIdFetched;

        /// <summary>
        /// Only one pending callback is held. A second call with a callback before the first reply
        /// replaces it, and the first reply then invokes the newer callback. A call without a
        /// callback keeps any earlier one. If every retry fails, the callback is never invoked.
        /// </summary>
        public void GetRoundId(Action<int> onComplete = null)
        {
            if (onComplete != null)
            {
                onRoundIdFetched = onComplete;
            }

            string adminId = PlayerPrefs.GetString("admin_id");
            string url = m_BaseUrl + "/roundid?adminId=" + adminId + "&gameId=" + gameId;
            // This path has no "/api/app" prefix, unlike the other GET endpoints.
            StartCoroutine(GetRequest(url, ProcessRoundIdResponse));
        }

        private void ProcessRoundIdResponse(string json)
        {
            try
            {
                var parsed = JsonUtility.FromJson<RoundIdResponse>(json);
                if (parsed != null && parsed.success)
                {
                    CurrentRoundId = parsed.roundId;
                }
                else
                {
                    Debug.LogError("🎲 [RoundId] Response failed or null.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"🎲 [RoundId] Error parsing response: {e.Message}");
            }

            // 🔥 Call the one-time callback if it exists, then clear it
            var cb = onRoundIdFetched;
            // Clears the field before invoking, so the callback can call GetRoundId with a new
            // callback without losing it. The callback still runs after a failed parse, receiving
            // the previous id or -1.
            onRoundIdFetched = null;
            cb?.Invoke(CurrentRoundId);
        }

        [Serializable]
        public class RoundIdResponse
        {
            public bool success;
            public int roundId;
            public int declaredCount;
        }


        #region GET_LOAD_DATA

        /// <summary>
        /// int.Parse throws on a null or non-numeric winnerno. The catch logs that and leaves
        /// m_WinNumber unchanged, and the draws are then not logged.
        /// </summary>
        private void ProcessGetLoadDataResponse(string json)
        {
            Debug.LogError("📦 GetLoadData Raw Response: " + json);

            try
            {
                GetLoadDataResponse parsed = JsonUtility.FromJson<GetLoadDataResponse>(json);

                if (parsed != null && parsed.success)
                {
                    Debug.Log($"✅ WinBalance: {parsed.winBalance}");
                    Debug.Log($"✅ WinnerNo: {parsed.winnerno}");
                    m_WinNumber = int.Parse(parsed.winnerno);
                    if (parsed.draws != null)
                    {
                        foreach (var draw in parsed.draws)
                        {
                            Debug.Log(
                                $"🎯 Draw -> drawno: {draw.drawno}, drawqty: {draw.drawqty}, drawtotal: {draw.drawtotal}, label: {draw.label}");
                        }
                    }
                }
                else
                {
                    Debug.LogError("❌ GetLoadData response failed or null.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing GetLoadData response: " + e.Message);
            }
        }

        /// <summary>
        /// JsonUtility binds by exact field name, so these fields must match the JSON keys'
        /// spelling and case.
        /// </summary>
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
            public float drawqty;
            public float drawtotal;
            public string label;
        }

        #endregion

        #endregion

        #region GET_TIMER

        /// <summary>
        /// The game id is appended directly after "gameId=". The reply is ignored while the local
        /// timer is running.
        /// </summary>
        public void GetTimer()
        {
            string fullUrl = m_BaseUrl + m_Timer + gameId;
            StartCoroutine(GetRequest(fullUrl, ProcessTimeResponse));
        }

        private void ProcessTimeResponse(string json)
        {
            // Drops a late server reply while offline, so it cannot overwrite the local countdown.
            // The monitor calls StopLocalTimer before GetTimer on reconnect, so that request's
            // reply is accepted.
            if (isUsingLocalTimer) return;
            try
            {
                TimeApiResponse res = JsonUtility.FromJson<TimeApiResponse>(json);
                if (res != null && !string.IsNullOrEmpty(res.time))
                {
                    Debug.Log($"⏱️ Timer API Response: {json}");

                    // A missing or zero totalTimer falls back to UIManager.maxTimerValue. maxTime
                    // is the length every new round restarts from in SyncedCountdown.
                    maxTime = res.totalTimer > 0 ? res.totalTimer : UIManager.Instance.maxTimerValue;
                    Debug.Log($"Total Timer {res.totalTimer} MaxTime : {maxTime}");

                    if (TryParseTimerSeconds(res.time, out float parsedSeconds))
                    {
                        // Anchors the server's remaining seconds to a local real-time stamp.
                        // SyncedCountdown then computes the remaining time from these two values
                        // each frame, so dropped frames cause no drift. Example: "00:45" received
                        // at 200.0 reads 32.7 at 212.3 and displays "33".
                        serverStartTime = parsedSeconds;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        if (timerCoroutine != null)
                            StopCoroutine(timerCoroutine);

                        timerCoroutine = StartCoroutine(SyncedCountdown());
                    }
                    else
                    {
                        Debug.LogError($"❌ Could not parse timer value: {res.time}");
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Timer API response invalid or missing time.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ JSON Parse Error in ProcessTimeResponse: {e.Message}");
            }
        }


        /// <summary>
        /// Handles "ss" or "MM:SS"
        /// </summary>
        private static bool TryParseTimerSeconds(string time, out float seconds)
        {
            seconds = 0f;
            string[] parts = time.Trim().Split(':');

            if (parts.Length == 1) // Just "ss"
                return float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
            else if (parts.Length == 2 && int.TryParse(parts[0], out int mm) && int.TryParse(parts[1], out int ss))
            {
                seconds = mm * 60 + ss;
                return true;
            }

            return false;
        }

        [Serializable]
        class TimeApiResponse
        {
            public string time;
            public float totalTimer;
            public string gameId;
            public string type;
        }

        /// <summary>
        /// currentTime is public and is also read by the connectivity monitor, to seed the local
        /// timer, and by ProcessPreviousBetData. The countdown loop is ended through StopCoroutine
        /// rather than through timerRunning.
        /// </summary>
        Coroutine timerCoroutine;
        public float currentTime;
        private float maxTime;
        private float serverStartTime;
        private float localStartTimestamp;
        private bool timerRunning;

        /// <summary>
        /// Runs every frame. On reaching zero it first shows 0, runs HandleZeroTime once, then
        /// re-anchors to maxTime so the next round begins locally without a server call. With
        /// maxTime 60, the next frame shows 60, which resets the round flags in UpdateTimerUI.
        /// </summary>
        IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0f, serverStartTime - elapsed);

                UpdateTimerUI(currentTime);

                if (currentTime <= 0f)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting round");
                    HandleZeroTime();
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        private bool hasFetchedWinResult = false;
        private bool hasSyncedCrossedTickets = false;

        /// <summary>
        /// The text uses ToString("0"), which rounds, so 10.4 displays "10" while betting is still
        /// open, and 9.6 also displays "10" after it has closed.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                string timeStr = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != timeStr)
                {
                    UIManager.Instance.m_TimerText.text = timeStr;
                }
            }

            if (UIManager.Instance.timerFillImage != null)
            {
                // The fill is time divided by the round length, clamped to 0..1. With a length of
                // 60, 15 seconds left gives 0.25.
                float maxTimeValue = this.maxTime > 0 ? this.maxTime : UIManager.Instance.maxTimerValue;
                UIManager.Instance.timerFillImage.fillAmount = Mathf.Clamp01(time / maxTimeValue);
            }

            // Runs once per round, when 10 seconds or fewer remain. If no bet has been accepted
            // yet, OnBetButtonClicked is invoked first; then the bet buttons are locked.
            if (time <= 10 && !noMoreBetsCalled)
            {
                if (!UIManager.Instance.isBetAccepted)
                {
                    UIManager.Instance.OnBetButtonClicked();
                }

                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;
            }

            // The window is (0, 2]. Exact zero is excluded, so if the countdown jumps straight to
            // 0, for example after suspension, this round's win result and temp win amount are not
            // fetched here.
            if (time <= 2f && time > 0f && !hasFetchedWinResult)
            {
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // Sync crossed tickets history once when about 30 seconds are left
            if (time <= 30f && time > 29f && !hasSyncedCrossedTickets)
            {
                UIManager.Instance.m_winAnimation.CrossedTicketsHistory(true);
                hasSyncedCrossedTickets = true;
            }

            // These resets depend on the countdown reading 59 or more, which happens when a round
            // restarts from a maxTime of at least 59.
            if (time >= 59f)
            {
                isBlinked = false;
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
                hasSyncedCrossedTickets = false;
            }
        }


        #endregion

        #region LOCAL_TIMER

        /// <summary>
        /// Called with the last synced currentTime. StartCoroutine runs the first step at once, so
        /// the rounded-down value shows immediately. isUsingLocalTimer is set afterwards and from
        /// then on blocks ProcessTimeResponse.
        /// </summary>
        private void StartLocalTimer(float startTime)
        {
            // 🚨 Stop socket-based timer immediately
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }

            // Stop previous local timer just in case
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            isUsingLocalTimer = true;
        }

        /// <summary>
        /// timerCoroutine is already null here because StartLocalTimer cleared it. The synced
        /// countdown is therefore restarted from localTimer and keeps the display moving until
        /// GetTimer's reply re-anchors it.
        /// </summary>
        private void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
                localTimerCoroutine = null;
            }

            isUsingLocalTimer = false;

            // ✅ Restart the original countdown from local time
            if (timerCoroutine == null)
            {
                serverStartTime = localTimer;
                localStartTimestamp = Time.realtimeSinceStartup;
                timerRunning = true;
                timerCoroutine = StartCoroutine(SyncedCountdown());
            }
        }

        /// <summary>
        /// Counts in whole steps of one scaled second and shows the value rounded down. Example: a
        /// start of 7.6 shows 7, 6, ... 0 and ends at -0.4.
        /// </summary>
        private IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer);
                yield return new WaitForSeconds(1f);
                localTimer -= 1;
                Debug.Log("Local Timer: " + localTimer);

                // localTimer drops by whole steps of 1 from its start, so a fractional start value
                // steps past zero; the check therefore accepts any value at or below zero.
                if (localTimer <= 0)
                {
                    Debug.Log("🕛 Local timer 0 — back to lobby");
                    // If the connection is back at this moment, nothing happens. The monitor's
                    // next check then calls StopLocalTimer, whose countdown starts at or below
                    // zero and so runs HandleZeroTime on its first frame.
                    if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Polls once per scaled second for as long as this component lives. StartGame restarts it.
        /// A missing NetworkConnectivity instance counts as no internet, so the game then runs on
        /// the local timer.
        /// </summary>
        private IEnumerator CheckInternetAndTimerContinuity()
        {
            while (true)
            {
                bool hasInternet = NetworkConnectivity.Instance != null &&
                                   NetworkConnectivity.Instance.IsInternetAvailable();

                if (!hasInternet)
                {
                    if (!isUsingLocalTimer)
                    {
                        Debug.Log("⚠️ No Internet. Switching to Local Timer!");
                        StartLocalTimer(currentTime);
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        StopLocalTimer();
                        GetTimer(); // Restart from backend
                        lastSocketTimerUpdateTime = Time.time;
                    }
                }

                yield return new WaitForSeconds(1f);
            }
        }

        #endregion

        /// <summary>
        /// Zero only decides whether to play the win animation. The win number itself is fetched
        /// earlier, in the 2-second window of UpdateTimerUI. The animation plays when the previous
        /// win was claimed or in printer mode.
        /// </summary>
        void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                Debug.LogError("Time is 0");
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");

                if (UIManager.Instance.isWinValueClaimed ||
                    isPrinterEnabled)
                {
                    UIManager.Instance.m_winAnimation.BraleTraAnimation();
                }
                else
                {
                    Debug.LogError("NO WIN ANIMATION FOR THIS TIME!");
                    // Refresh timer and history after a short wait.
                    StartCoroutine(RefreshAfterSkippedWinAnimation());
                }
            }
        }

        /// <summary>
        /// Waits 3 scaled seconds, then re-syncs the timer and the history. The timer reply
        /// replaces the round SyncedCountdown restarted locally.
        /// </summary>
        private IEnumerator RefreshAfterSkippedWinAnimation()
        {
            yield return new WaitForSeconds(3f);
            GetTimer();
            FetchLastDrawResults();
        }

        /// <summary>
        /// Always sets the win animation's totalTodayResults from currentCount. With isCross set,
        /// it also passes the returned draw items to the crossed-tickets history. A reply without
        /// success changes nothing.
        /// </summary>
        public void GetResultCount(bool isCross = false)
        {
            string adminId = PlayerPrefs.GetString("admin_id");

            string url =
                $"{m_BaseUrl}/api/app/declareresultcount?adminId={adminId}&gameId={gameId}";

            Debug.Log($"[GetResultCount] URL: {url}");

            StartCoroutine(GetRequest(url, (json) =>
            {
                Debug.Log($"[GetResultCount] Response: {json}");
                ResultCountResponse response = JsonUtility.FromJson<ResultCountResponse>(json);
                if (response != null && response.success)
                {
                    UIManager.Instance.m_winAnimation.totalTodayResults = response.currentCount;
                    Debug.LogError(
                        $"[GetResultCount] Total Today Results: {UIManager.Instance.m_winAnimation.totalTodayResults}");
                    if (isCross)
                    {
                        // Sync the latest won numbers for the crossed-tickets display
                        UIManager.Instance.m_winAnimation.ApplyCrossedTicketsHistory(response.data,
                            response.currentCount);
                    }
                }
            }));
        }

        /// <summary>
        /// Needs both admin_id from PlayerPrefs and gameId. Without either, no request is made and
        /// the history stays as it was.
        /// </summary>
        public void FetchLastDrawResults()
        {
            string adminId = PlayerPrefs.GetString("admin_id");

            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            string url = $"{m_BaseUrl}" + string.Format(m_LastResultsWithGameId, adminId, gameId);

            StartCoroutine(GetRequest(url, ProcessGameHistory));
        }

        /// <summary>
        /// latestHistoryData is the newest draw, with "00" mapped to "37". latestHistoryReward
        /// stays -1 until set, once, by ProcessGameHistory, and can later be overwritten by
        /// ProcessPreviousBetData with the round's resultDrawno.
        /// </summary>
        public string latestHistoryData;
        public int latestHistoryReward = -1;
        private bool hasSetLatestHistoryReward = false;
        private const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoVALNEVAN";

        /// <summary>
        /// Treats index 0 as the newest draw and walks backwards, so items are added oldest first.
        /// Example: ["12","00","5"] adds 5, 37, 12, and the latest is "12". Non-numeric entries are
        /// skipped in the loop.
        /// </summary>
        void ProcessGameHistory(string json)
        {
            try
            {
                DrawHistoryResponse response = JsonUtility.FromJson<DrawHistoryResponse>(json);
                if (response != null && response.success && response.data != null && response.data.Length > 0)
                {
                    // The history is cleared only after a non-empty successful reply, so a failed
                    // fetch keeps the old list on screen.
                    GameHistoryHandler.Instance.ClearAllData();

                    for (int i = response.data.Length - 1; i >= 0; i--)
                    {
                        if (int.TryParse(response.data[i].drawno == "00" ? "37" : response.data[i].drawno, out int drawNumber))
                        {
                            GameHistoryHandler.Instance.AddHistoryItem(drawNumber);
                        }
                    }

                    string latestDraw = response.data[0].drawno;
                    if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                    {
                        hasSetLatestHistoryReward = true;
                        // int.Parse throws on a non-numeric latest draw. The catch then logs it,
                        // with the history already rebuilt and latestHistoryData left unchanged.
                        latestHistoryReward = latestDraw == "00" ? 37 : int.Parse(latestDraw);
                    }

                    latestHistoryData = latestDraw == "00" ? "37" : latestDraw;
                    PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);
                    PlayerPrefs.Save();
                }
                else
                {
                    Debug.LogWarning("⚠️ Failed to parse draw results: " + json);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing draw result JSON: " + e.Message);
            }
        }

        public void FetchWinResult()
        {
            string adminId = PlayerPrefs.GetString("admin_id");

            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            string url = $"{m_BaseUrl}" + string.Format(m_WinResult, gameId, adminId);

            StartCoroutine(GetRequest(url, ProcessWinResult));
        }

        /// <summary>
        /// Uses only data[0].drawno. TargetNumber gets the parsed int, with "00" mapped to 37,
        /// while winningNumber keeps the raw string. Input that is not a JSON object throws, and
        /// the catch logs it.
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                JArray data = JObject.Parse(json)["data"] as JArray;
                Debug.LogError("Win Result JSON: " + json);
                if (data != null && data.Count > 0)
                {
                    string drawNoValue = data[0]["drawno"]?.ToString();

                    if (int.TryParse(drawNoValue == "00" ? "37" : drawNoValue, out int drawNo))
                    {
                        Debug.LogError("WIN NUMBER: " + drawNo);
                        winningNumber = drawNoValue;
                        UIManager.Instance.m_winAnimation.TargetNumber = drawNo;
                    }
                    else
                    {
                        Debug.LogError("❌ Failed to parse drawno to int. Value: " + drawNoValue);
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ No data found in win result.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing win result JSON: " + e.Message);
            }
        }

        /// <summary>
        /// Sends whatever user_id holds, even if empty. A success reply without a data object
        /// throws when read, and the catch logs it.
        /// </summary>
        public void FetchDrawBalance()
        {
            string user_id = PlayerPrefs.GetString("user_id");
            string url = $"{m_BaseUrl}" + string.Format(m_DrawBalance, user_id, gameId);
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        void ProcessDrawBalance(string json)
        {
            try
            {
                JObject parsed = JObject.Parse(json);
                bool success = parsed["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    JObject data = parsed["data"] as JObject;
                    string timeOpen = data["timeopen"]?.ToString();
                    string timeClose = data["timeclose"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();


                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawNo}");


                    if (UIManager.Instance.m_WinNumber != null)
                    {
                        UIManager.Instance.m_WinNumber.text = drawNo;
                    }

                    if (UIManager.Instance.m_WinDrawTime != null)
                    {
                        UIManager.Instance.m_WinDrawTime.text = $"{timeOpen} {timeClose}";
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
        }


        public void FetchTempWinAmount()
        {
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            string url = m_BaseUrl + m_TempWinAmountUrl + userId + "&gameId=" + gameId;
            Debug.LogError("Fetching temp win amount from: " + url);

            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }

        /// <summary>
        /// Missing fields default to false and 0. winAmount is stored only on success, and only the
        /// first successful reply triggers CheckPreviousWinnValue.
        /// </summary>
        private void ProcessTempWinAmount(string json)
        {
            try
            {
                JObject data = JObject.Parse(json);

                bool success = data["success"]?.ToObject<bool>() ?? false;
                float winAmount = data["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = data["playamount"]?.ToObject<float>() ?? 0f;

                if (success)
                {
                    Debug.LogError($"Win Amount: {winAmount}, Play Amount: {playAmount}");
                    this.winAmount = winAmount;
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


        public void ClaimTempWinAmount()
        {
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            string url = m_BaseUrl + m_ClaimTempAmountUrl + userId + "&gameId=" + gameId;
            Debug.LogError("Claiming temp win amount from: " + url);

            StartCoroutine(GetRequest(url, ProcessClaimTempWinAmount));
        }

        /// <summary>
        /// On success the balance is refreshed through PlayerData. A failure reply is only logged
        /// and leaves the balance as it is.
        /// </summary>
        private void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                JObject data = JObject.Parse(json);

                bool success = data["success"]?.ToObject<bool>() ?? false;
                string message = data["message"]?.ToString() ?? "No message provided.";

                if (success)
                {
                    Debug.Log("Claim Message: " + message);

                    PlayerData.Instance.SetPlayerBalance(true);
                }
                else
                {
                    Debug.LogWarning("Claim failed. Message: " + message);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing claim temp win amount: " + e.Message);
            }
        }

        /// <summary>
        /// Makes up to retries+1 attempts, three by default, with 1.5 real seconds between them,
        /// and creates a new request each time. Example: three failures mean three sends and 3 s of
        /// waiting, then it stops without calling callback. The callback runs inside the using
        /// block, before the request is disposed.
        /// </summary>
        IEnumerator GetRequest(string url, Action<string> callback, int retries = 2)
        {
            int attempt = 0;
            while (true)
            {
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    yield return request.SendWebRequest();

                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        callback?.Invoke(request.downloadHandler.text);
                        yield break;
                    }

                    Debug.LogError($"GET Error: {request.error} Url : {url} (attempt {attempt + 1}/{retries + 1})");
                    if (attempt >= retries)
                        yield break;
                }

                yield return new WaitForSecondsRealtime(1.5f);
                attempt++;
            }
        }


        // ------------------- Test Matching Bet ------------------

        [Header("Test Matching Bet")] private string testBetKey;
        /// <summary>
        /// Per-number totals, keyed with "00" stored as "37". ProcessPreviousBetData rebuilds this
        /// each time it applies data, and GetPrevBetNumberTotal reads it.
        /// </summary>
        private Dictionary<string, float> prevBetNumberTotals = new Dictionary<string, float>();

        // ---------------------------------- SETTAKE -------------------------------------------------

        #region SETTAKE

        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gId = gameId;

            string fullUrl = m_BaseUrl + m_Take;

            // JsonUtility serializes the public fields, so the body is {"id":...,"gameId":...}.
            string jsonBody = JsonUtility.ToJson(new TakeRequestBody { id = userId, gameId = gId });
            StartCoroutine(PostRequest(fullUrl, jsonBody, ProcessSetTakeResponse));
        }


        [System.Serializable]
        class TakeRequestBody
        {
            public string id;
            public string gameId;
        }

        [System.Serializable]
        class UserIdBody
        {
            public string id;
        }


        /// <summary>
        /// A single attempt with no retry. The body is sent as UTF-8 JSON. On failure only a log is
        /// written and callback is never called, so callers show no message.
        /// </summary>
        System.Collections.IEnumerator PostRequest(string url, string jsonBody, System.Action<string> callback)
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
        /// updatedBalance is read as an integer, and a missing value gives 0. A successful take
        /// also zeroes the cached winAmount.
        /// </summary>
        void ProcessSetTakeResponse(string json)
        {
            try
            {
                JObject data = JObject.Parse(json);
                bool success = data["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    int newBalance = data["updatedBalance"]?.Value<int>() ?? 0;

                    playerBalance = newBalance;

                    PlayerData.Instance.SetPlayerBalance(true);

                    winAmount = 0f;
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

        #endregion

        #region GET_USER_BALANCE

        public void GetUserBalance(System.Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id"); 
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The balance is read from its string form and parsed with the current culture.
        /// Unparseable text gives 0. Only the success path hides the loading overlay; a failed
        /// request reports 0 and leaves the overlay to other callers.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject data = JObject.Parse(request.downloadHandler.text);
                string balanceStr = data["balance"]?.ToString() ?? "0";

                float balance = float.TryParse(balanceStr, out float parsed) ? parsed : 0f;

                onBalanceReceived?.Invoke(balance);
                HideLoadingWithMinDelay();
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0); // Fallback value
            }
        }

        #endregion

        #region CREATE_BET

        /// <summary>
        /// totalBet is sent as a string. Every draw goes into the body in list order. If the POST
        /// fails, the response handler never runs, so no message is shown and the board is left as
        /// it is.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            CreateBetBody bodyData = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string jsonBody = JsonUtility.ToJson(bodyData);
            string url = m_BaseUrl + "/api/app/createbet";

            // Print full URL and JSON body
            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(url, jsonBody, response =>
            {
                Debug.Log("CreateBet Response: " + response);

                try
                {
                    JObject responseObj = JObject.Parse(response);
                    // When the response's success flag is false or missing, the server message is
                    // shown and the handler returns. When the flag is true, the placed draws are
                    // mirrored onto the win-animation buttons, and in printer mode the board is
                    // cleared and a ticket is printed.
                    bool success = !(responseObj["success"]?.Value<bool>() ?? false);
                    if (success)
                    {
                        string message = responseObj["message"]?.ToString() ?? "Bet failed";
                        UIManager.Instance.SetBetMessage(message);
                    }
                    else
                    {
                        GetBetDataWinAnim(draws);
                        if (isPrinterEnabled)
                        {
                            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                        }
                    }

                    if (success || !isPrinterEnabled)
                        return;

                    string ticketId = responseObj["ticketData"]?["ticketid"]?.ToString();
                    if (!string.IsNullOrEmpty(ticketId))
                    {
                        Debug.Log("🎟️ Ticket ID: " + ticketId);

                        UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
                        UIManager.Instance.barcodeGenerator.SetBetValuesFromDraws(draws);

                        // The user_id value is passed to the ticket print request as its id
                        // parameter.
                        string adminId = PlayerPrefs.GetString("user_id");
                        StartCoroutine(FetchAndPrintTicketDetails(ticketId, adminId));
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ Ticket ID not found in response.");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("❌ Error parsing CreateBet response: " + e.Message);
                }
            }));
        }

        /// <summary>
        /// Reads only the first ticketData entry. It checks printer mode again before filling the
        /// barcode generator and printing, using bet values set earlier by SetBetValuesFromDraws.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            string url = $"{m_BaseUrl}/api/app/printticket?ticketid={ticketId}&id={adminId}";

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                JObject parsed = JObject.Parse(request.downloadHandler.text);
                bool success = parsed["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var ticket = parsed["ticketData"]?[0];
                    if (ticket != null)
                    {
                        string drawTime = ticket["drawtime"]?.ToString();
                        string ticketTime = ticket["ticketTime"]?.ToString();
                        string playPoints = ticket["playpoints"]?.ToString();

                        Debug.Log(
                            $"✅ Ticket Details:\n🎯 Play Points: {playPoints}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");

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
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
            }
        }


        /// <summary>
        /// Works only in printer mode, and needs both a ticket id and a stored user id.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if (!isPrinterEnabled)
                return;


            string adminId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(adminId))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }

            Debug.Log($"🔄 Reprinting ticket: {ticketId} for user: {adminId}");
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, adminId));
        }

        /// <summary>
        /// Sets barcodeText before the request, so a failed fetch still leaves the generator
        /// holding this ticket id. Unlike the first print, the bet values are cleared and rebuilt
        /// from drawData, and this happens even when ticketData is missing.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string adminId)
        {
            string url = $"{m_BaseUrl}/api/app/printticket?ticketid={ticketId}&id={adminId}";
            var generator = UIManager.Instance.barcodeGenerator;

            generator.barcodeText = ticketId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                JObject parsed = JObject.Parse(request.downloadHandler.text);
                bool success = parsed["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var ticket = parsed["ticketData"]?[0];
                    if (ticket != null)
                    {
                        generator.totalPoint = ticket["playpoints"]?.ToString();
                        generator.ticketTime = ticket["ticketTime"]?.ToString();
                        generator.drawTime = ticket["drawtime"]?.ToString();
                    }

                    generator.ClearBetValues(); // Reset previous bet values

                    // Extract draw data and update barcode values
                    var drawData = parsed["drawData"];
                    if (drawData != null && drawData.HasValues)
                    {
                        foreach (var item in drawData)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            float total = item["drawtotal"]?.ToObject<float>() ?? 0;
                            Debug.Log($"Draw Item: {drawNo} = {total}");
                            // Add to barcode generator
                            generator.AddBetValue(drawNo, total);
                        }
                    }

                    if (isPrinterEnabled)
                    {
                        generator.PrintTicket(); // Print the ticket with updated values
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
        /// Both ResultCountResponse and DrawHistoryResponse use DrawItem arrays, because
        /// JsonUtility does not bind a top-level array.
        /// </summary>
        [Serializable]
        public class ResultCountResponse
        {
            public bool success;
            public int currentCount;
            public int totalTodayResults;
            public DrawItem[] data;
        }

        [Serializable]
        public class BetInfo
        {
            public string _id;
            public int sumDrawQty;
        }

        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [Serializable]
        public class DrawItem
        {
            public string _id;
            public string drawno;
            public int booster;
            public string color;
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
        /// drawno stays a string, so "00" and "0" remain distinct. label is the grouping key, such
        /// as "3-7", used when rebuilding bets on the board.
        /// </summary>
        [Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public float drawqty;
            public float drawtotal;
            public string label;
        }

        [Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        #endregion

        #region CLAIM

        /// <summary>
        /// Builds the body with Newtonsoft rather than JsonUtility, giving
        /// {"ticketid":...,"id":...} with the user_id value. After any parsable reply, win or not,
        /// the balance is refreshed and the two totals reset to "0". A parse failure shows the
        /// no-win popup without that reset.
        /// </summary>
        public void OnClaimButtonClicked(string ticketID)
        {
            string ticketId = ticketID;
            string adminId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(adminId))
            {
                ShowNoWinPopup("Please enter a valid ticket ID and make sure you're logged in.");
                return;
            }

            string jsonData = JsonConvert.SerializeObject(new ClaimBody
            {
                ticketid = ticketId,
                id = adminId
            });

            Debug.Log("📝 Claim JSON Body: " + jsonData);

            string url = m_BaseUrl + m_ClaimUrl;

            StartCoroutine(PostRequest(url, jsonData, response =>
            {
                try
                {
                    JObject responseObj = JObject.Parse(response);
                    string message = responseObj["message"]?.ToString() ?? "Unknown response.";
                    bool success = responseObj["success"]?.ToObject<bool>() ?? false;
                    Debug.LogError("Claim Response: " + response);
                    if (success)
                    {
                        ShowWinClaimPopup(message);
                    }
                    else
                        ShowNoWinPopup(message);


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

        void ShowWinClaimPopup(string message)
        {
            Debug.Log("Claim: " + message);
            if (winClaimPopup != null)
            {
                winClaimMessageText.text = message;
                winClaimPopup.SetActive(true);
            }

            // Scheduled even when no popup is assigned, so RefreshInfo still runs after 2 scaled
            // seconds. Invoke looks the method up by name, so renaming HideWinPopup would stop
            // this silently.
            Invoke("HideWinPopup", 2f); // Hide after 2 sec
        }

        void ShowNoWinPopup(string message)
        {
            Debug.Log("Claim: " + message);
            if (noWinPopup != null)
            {
                noWinMessageText.text = message;
                noWinPopup.SetActive(true);
            }

            // Works the same as the win popup: RefreshInfo runs after 2 scaled seconds whether or
            // not a popup is assigned.
            Invoke("HideNoWinPopup", 2f); // Hide after 2 sec
        }

        public void HideWinPopup()
        {
            if (winClaimPopup != null)
            {
                winClaimPopup.SetActive(false);
            }

            RefreshInfo();
        }

        public void HideNoWinPopup()
        {
            if (noWinPopup != null)
            {
                noWinPopup.SetActive(false);
            }

            RefreshInfo();
        }

        /// <summary>
        /// Called by both popup hides, so every claim result ends with a balance refresh and a
        /// history panel refresh.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        [Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        #endregion

        #region TICKET_DETAILS

        /// <summary>
        /// The popup opens before the reply arrives. Only a successful reply schedules
        /// DisableDetailPop, so after a failure the popup stays open.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            if (m_PopUp != null)
            {
                m_PopUp.SetActive(true);
            }

            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        /// <summary>
        /// data must be an object holding ticketId, playPoints, winPoints and drawno. The game id
        /// shown is this component's gameId, not a value from the reply.
        /// </summary>
        void ProcessTicketDetails(string json)
        {
            try
            {
                JObject parsed = JObject.Parse(json);
                bool success = parsed["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);

                    JToken data = parsed["data"];
                    string ticketIdStr = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawno = data["drawno"]?.ToString();

                    // Update UI
                    if (m_PopUp != null)
                    {
                        m_PopUp.SetActive(true);
                    }

                    if (m_ticketIdText != null)
                        m_ticketIdText.text = ticketIdStr;
                    
                    if (m_GameId != null)
                        m_GameId.text = gameId;
                    
                    if (m_PlayedAmount != null)
                        m_PlayedAmount.text = playPoints;
                    
                    if (m_WonAmount != null)
                        m_WonAmount.text = winPoints;
                    if(m_TicketDetailResult != null)
                        m_TicketDetailResult.text= drawno;

                    Invoke("DisableDetailPop", 2f);
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + (parsed["message"]?.ToString() ?? "Unknown error"));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing ticket details: " + e.Message);
            }
        }


        public void DisableDetailPop()
        {
            if (m_PopUp != null)
            {
                m_PopUp.SetActive(false);
            }
        }

        #endregion

        #region WIN_ANIM_RESTORE

        /// <summary>
        /// An empty or null list returns before anything is cleared, so the existing win-animation
        /// values remain.
        /// </summary>
        public void GetBetDataWinAnim(List<SimpleDraw> draws)
        {
            if (draws == null || draws.Count == 0)
            {
                Debug.LogWarning("⚠️ No draws to restore for WinAnim.");
                return;
            }

            ProcessBetDataWinAnim(draws);
        }

        /// <summary>
        /// Works in two passes. First it clears and then sets each draw's per-number quantity. Then
        /// it groups quantities by label and applies each total to the win-animation buttons.
        /// Example: draws "1" and "2", each 5 under label "1-2", give one label total of 10. The
        /// per-label try/catch keeps one failing label from stopping the rest.
        /// </summary>
        private void ProcessBetDataWinAnim(List<SimpleDraw> draws)
        {
            Debug.Log($"[WINANIM] Mirror {draws.Count} draws");
            UIManager.Instance.m_winAnimation.ClearWinAnimBetValues();

            foreach (SimpleDraw draw in draws)
            {
                if (string.IsNullOrEmpty(draw.drawno)) continue;
                UIManager.Instance.m_winAnimation.SetWinAnimBetValue(draw.drawno, draw.drawqty);
            }

            var labelTotals = new Dictionary<string, float>();
            foreach (SimpleDraw draw in draws)
            {
                if (string.IsNullOrEmpty(draw.label)) continue;
                if (labelTotals.ContainsKey(draw.label))
                    labelTotals[draw.label] += draw.drawqty;
                else
                    labelTotals[draw.label] = draw.drawqty;
            }

            foreach (var kvp in labelTotals)
            {
                string label = kvp.Key;
                float qty = kvp.Value;
                try
                {
                    testBetKey = label;
                    TestAddBetFromKey(qty, true);
                }
                catch (Exception e)
                {
                    Debug.LogError($"[WIN ANIM RESTORE] Failed for label '{label}': {e}");
                }
            }
        }


        public string GetWinningNumberValue()
        {
            return winningNumber;
        }

        public float GetWinAmountValue()
        {
            return winAmount;
        }

        // Per-number totals seeded by ProcessPreviousBetData.
        private float GetPrevBetNumberTotal(string drawno, float fallback)
        {
            if (prevBetNumberTotals.TryGetValue(drawno, out float total))
                return total;
            return fallback; // fall back to the given value if nothing was seeded
        }

        #endregion

        #region PREV_BET

        /// <summary>
        /// Needs both user_id and gameId. StartGame calls this only in non-printer mode.
        /// </summary>
        public void FetchPreviousBets()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameID = gameId;

            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(gameID))
            {
                Debug.LogError("❌ Missing user_id or gameId.");
                return;
            }

            string url = $"{m_BaseUrl}" + string.Format(m_PreviousBetsUrl, userId, gameID);

            Debug.Log("📥 Fetching previous bets from: " + url);

            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }

        //TESTING TOTAL BOARD NUMBER
        public void TestAddBetFromKey(float amount, bool useWinAnimButtons = false)
        {
            if (string.IsNullOrEmpty(testBetKey))
            {
                Debug.LogWarning("⚠️ testBetKey is empty or null.");
                return;
            }

            string[] rawParts = testBetKey.Split('-');
            List<string> keyParts = new List<string>();
            foreach (string part in rawParts)
            {
                string trimmedPart = part.Trim();
                if (!string.IsNullOrEmpty(trimmedPart))
                {
                    if (trimmedPart == "00") trimmedPart = "37";
                    keyParts.Add(trimmedPart);
                }
            }

            bool found = false;

            // With useWinAnimButtons the amount only drives the win-animation copies of the
            // buttons. Otherwise it goes through BetManager onto the real board.
            UnityEngine.UI.Button[] targetButtons = useWinAnimButtons ? UIManager.Instance.m_BetDataWinAnimButton : UIManager.Instance.m_BetableButtons;

            foreach (UnityEngine.UI.Button pendingBet in targetButtons)
            {
                BetAmount betAmount = pendingBet.GetComponent<BetAmount>();
                if (betAmount == null || betAmount.BetValues.Count == 0) continue;

                List<string> buttonValues = new List<string>();
                foreach (float v in betAmount.BetValues)
                {
                    string valStr = Mathf.Approximately(v, 37f) ? "37" : ((int)v).ToString();
                    buttonValues.Add(valStr);
                }

                List<string> sortedKey = new List<string>(keyParts);
                List<string> sortedValues = new List<string>(buttonValues);

                sortedKey.Sort();
                sortedValues.Sort();

                if (sortedKey.Count == sortedValues.Count)
                {
                    bool allMatch = true;
                    for (int i = 0; i < sortedKey.Count; i++)
                    {
                        if (sortedKey[i] != sortedValues[i])
                        {
                            allMatch = false;
                            break;
                        }
                    }

                    if (allMatch)
                    {
                        if (useWinAnimButtons)
                        {
                            betAmount.betAmount = amount;
                            betAmount.SetCurrentBetAmountOnChips();
                        }
                        else
                        {
                            BetManager.Instance.SetPreviousBetData(betAmount, amount);
                        }

                        found = true;

                        // A special bet splits the amount evenly over its targets: 12 over 4
                        // targets gives 3 each. Only on the real board do targets accumulate that
                        // share in betAmount and specialBetShare. Each target's label shows its
                        // per-number total where it covers one number, otherwise the share.
                        if (betAmount.isSpecialBet)
                        {
                            // A special bet with no targets still counts as found, and its own
                            // amount has already been set.
                            if (betAmount.specialBetTargets == null || betAmount.specialBetTargets.Length == 0) break;

                            float shareAmount = amount / betAmount.specialBetTargets.Length;

                            foreach (var target in betAmount.specialBetTargets)
                            {
                                if (!useWinAnimButtons)
                                {
                                    target.betAmount += shareAmount;
                                    target.specialBetShare += shareAmount;
                                }

                                if (target.m_GreenGlow != null) target.m_GreenGlow.SetActive(true);
                                if (target.specialBetHighlightObjects != null) target.specialBetHighlightObjects.SetActive(true);
                                if (target.m_BetInfo != null) target.m_BetInfo.SetActive(true);
                                if (target.m_Tick != null) target.m_Tick.SetActive(true);

                                if (target.m_BetInfoValue != null)
                                {
                                    if (useWinAnimButtons && target.BetValues.Count == 1)
                                        target.m_BetInfoValue.text = UIManager.Instance.m_winAnimation.GetWinAnimBetValue(((int)target.BetValues[0]).ToString()).ToString("0.##");
                                    else if (target.BetValues.Count == 1)
                                        target.m_BetInfoValue.text = GetPrevBetNumberTotal(((int)target.BetValues[0]).ToString(), shareAmount).ToString("0.##");
                                    else
                                        target.m_BetInfoValue.text = shareAmount.ToString("0.##");
                                }
                            }

                            break;
                        }
                        else
                        {
                            if (betAmount.m_GreenGlow != null) betAmount.m_GreenGlow.SetActive(true);
                            if (betAmount.m_BetInfo != null) betAmount.m_BetInfo.SetActive(true);
                            if (betAmount.m_Tick != null) betAmount.m_Tick.SetActive(true);

                            // A single-number button shows that number's total, from the win
                            // animation or from prevBetNumberTotals with amount as fallback. A
                            // multi-number button shows amount unformatted.
                            if (betAmount.m_BetInfoValue != null)
                            {
                                if (useWinAnimButtons && betAmount.BetValues.Count == 1)
                                    betAmount.m_BetInfoValue.text = UIManager.Instance.m_winAnimation.GetWinAnimBetValue(((int)betAmount.BetValues[0]).ToString()).ToString("0.##");
                                else if (betAmount.BetValues.Count == 1)
                                    betAmount.m_BetInfoValue.text = GetPrevBetNumberTotal(((int)betAmount.BetValues[0]).ToString(), amount).ToString("0.##");
                                else
                                    betAmount.m_BetInfoValue.text = amount.ToString();
                            }

                            break;
                        }
                    }
                }
            }

            if (!found)
                Debug.LogWarning("❌ No matching button found for key (including duplicates): " + string.Join("-", keyParts));
        }

        /// <summary>
        /// Refreshes the WinAnim buttons with the current per-number bet values.
        /// Skipped while no bets are placed.
        /// </summary>
        public void RefreshWinAnimBetInfo()
        {
            // Does nothing while the board's total bet is zero or less. Buttons whose value works
            // out to zero or less are skipped, and their indicators are not switched off here.
            if (BetManager.Instance.GetTotalBetAmount() <= 0f)
            {
                Debug.Log("[WINANIM] Refresh skipped — no bets.");
                return;
            }

            UnityEngine.UI.Button[] winButtons = UIManager.Instance.m_BetDataWinAnimButton;
            if (winButtons == null) return;

            int applied = 0;
            foreach (UnityEngine.UI.Button btn in winButtons)
            {
                if (btn == null) continue;
                BetAmount ba = btn.GetComponent<BetAmount>();
                if (ba == null) continue;

                float append;
                if (!ba.isSpecialBet && ba.BetValues.Count == 1)
                    append = UIManager.Instance.m_winAnimation.GetWinAnimBetValue(((int)ba.BetValues[0]).ToString());
                else
                    // Special bets keep the value TestAddBetFromKey seeded for them.
                    append = ba.betAmount;

                if (append <= 0f) continue;

                if (ba.m_BetInfo != null) ba.m_BetInfo.SetActive(true);
                if (ba.m_Tick != null) ba.m_Tick.SetActive(true);
                if (ba.m_GreenGlow != null) ba.m_GreenGlow.SetActive(true);
                if (ba.m_BetInfoValue != null) ba.m_BetInfoValue.text = append.ToString("0.##");
                applied++;
            }

            Debug.Log($"[WINANIM] Refresh applied to {applied} buttons.");
        }

        /// <summary>
        /// Clears the board first, even if the reply reports failure. data may be an array of bets
        /// that each carry a label, or an object mapping each label to a bet array. Totals are
        /// summed per label and the first non-null resultDrawno is kept. The finally block runs
        /// even after the early returns.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                Debug.LogError(".......Previous Bet Data: " + json);
                JObject parsedResponse = JObject.Parse(json);
                bool success = parsedResponse["success"]?.Value<bool>() ?? false;

                if (!success)
                {
                    Debug.LogWarning("⚠️ No previous bet data found.");
                    isPrevBetDataValue = false;
                    return;
                }

                Dictionary<string, float> labelTotals = new Dictionary<string, float>();
                string resultDrawno = null;

                // A local function that captures labelTotals and resultDrawno. A missing
                // sumDrawQty adds 0, and a JSON null resultDrawno is treated as absent.
                void AddToLabel(string label, JToken bet)
                {
                    if (string.IsNullOrEmpty(label)) return;

                    labelTotals.TryGetValue(label, out float current);
                    labelTotals[label] = current + (bet["sumDrawQty"]?.Value<float>() ?? 0);

                    bool isNull = bet["resultDrawno"]?.Type == JTokenType.Null;
                    string resultDrawnoTemp = isNull ? null : bet["resultDrawno"]?.ToString();

                    if (string.IsNullOrEmpty(resultDrawno) && !string.IsNullOrEmpty(resultDrawnoTemp))
                        resultDrawno = resultDrawnoTemp;
                }

                JToken dataToken = parsedResponse["data"];

                // Handle both array and object cases
                if (dataToken is JArray array)
                {
                    foreach (var bet in array)
                    {
                        string label = bet["label"]?.ToString();
                        AddToLabel(label, bet);
                    }
                }
                else if (dataToken is JObject obj)
                {
                    foreach (var kvp in obj)
                    {
                        if (kvp.Value is JArray betArray)
                        {
                            foreach (var bet in betArray)
                            {
                                AddToLabel(kvp.Key, bet); // Use the key as label
                            }
                        }
                    }
                }

                // Remove zero-value or tiny labels
                foreach (string key in new List<string>(labelTotals.Keys))
                {
                    // Rounds to cents before filtering. Example: 0.004 rounds to 0 and the label
                    // is dropped; 4.996 becomes 5.
                    float val = Mathf.Round(labelTotals[key] * 100f) / 100f;
                    if (val > 0.00f) labelTotals[key] = val;
                    else labelTotals.Remove(key);
                }

                // With no bets, betting is reopened only when more than 10 seconds are left,
                // matching the closing threshold in UpdateTimerUI.
                if (labelTotals.Count == 0)
                {
                    Debug.LogError("NO DATA ❕ No previous bets for this round.");
                    UIManager.Instance.isBetAccepted = false;
                    isPrevBetDataValue = false;
                    if (currentTime > 10) UIManager.Instance.SetButtonInteractable(true);
                    return;
                }

                isPrevBetDataValue = true;
                UIManager.Instance.isBetAccepted = true;
                UIManager.Instance.SetButtonInteractable(false);

                Debug.LogError("Prev Check: " + resultDrawno);
                Debug.LogError("History Check: " + latestHistoryReward);
                if (!string.IsNullOrEmpty(resultDrawno))
                {
                    // The round's own result overrides the history-based reward, with "00" mapped
                    // to 37.
                    if (int.TryParse(resultDrawno == "00" ? "37" : resultDrawno, out int parsedReward))
                    {
                        latestHistoryReward = parsedReward;
                    }
                }

                List<SimpleDraw> winAnimDraws = new List<SimpleDraw>();

                // 1. Store per-number totals for testing or reference
                prevBetNumberTotals.Clear();

                foreach (var kvp in labelTotals)
                {
                    // Example: label "3-7" totalling 5 splits into 2.5 for "3" and 2.5 for "7".
                    // RemoveEmptyEntries lets "3--7" still give two parts. SimpleDraw keeps the
                    // raw "00", while the totals key uses "37".
                    string[] parts = kvp.Key.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0) continue;

                    float splitAmount = kvp.Value / parts.Length;

                    foreach (var rawPart in parts)
                    {
                        string number = rawPart.Trim();
                        string normalized = number == "00" ? "37" : number;

                        if (!prevBetNumberTotals.ContainsKey(normalized))
                            prevBetNumberTotals.Add(normalized, 0);

                        prevBetNumberTotals[normalized] += splitAmount;

                        winAnimDraws.Add(new SimpleDraw
                        {
                            drawno = number,
                            drawqty = splitAmount,
                            drawtotal = splitAmount,
                            label = kvp.Key
                        });
                    }
                }

                // Log
                foreach (var kvp in labelTotals)
                {
                    Debug.LogError($"Label: {kvp.Key} | Qty: {kvp.Value}");

                    // TestAddBetFromKey reads testBetKey, so the field is set before each call and
                    // ends up holding the last label.
                    testBetKey = kvp.Key;
                    TestAddBetFromKey(kvp.Value);
                }

                // ProcessBetDataWinAnim regroups these per-number draws by label, which restores
                // the same label totals. In the example, 2.5 and 2.5 under "3-7" give 5 again.
                GetBetDataWinAnim(winAnimDraws);
                return;
            }

            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + e.Message);
            }

            finally
            {
                // Always hides the overlay. An exception leaves isPrevBetDataValue at its earlier
                // value, which the check below then reads.
                HideLoadingWithMinDelay();

                if (!isPrevBetDataValue)
                {
                    BetManager.Instance.ClearAllBetsAnimComplete();
                }
                else
                {
                    Debug.LogError("Previous bet data found and processed successfully.");
                }
            }
        }


        #endregion

        #region LOADING

        public void ShowLoading()
        {
            if (m_LoadingObject == null) return;
            m_LoadingObject.SetActive(true);
            loadingShownAt = Time.time;
        }

        /// <summary>
        /// Waits out the rest of the minimum time. Example: with a minimum of 2, an overlay shown
        /// at 10.0 and hidden at 10.5 closes 1.5 scaled seconds later; if hidden at 12.3 it closes
        /// at once.
        /// </summary>
        public void HideLoadingWithMinDelay()
        {
            if (m_LoadingObject == null) return;

            float elapsed = Time.time - loadingShownAt;
            float remaining = m_MinLoadingTime - elapsed;

            if (remaining > 0f)
            {
                StartCoroutine(HideLoadingAfterDelay(remaining));
            }
            else
            {
                m_LoadingObject.SetActive(false);
            }
        }

        private IEnumerator HideLoadingAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            if (m_LoadingObject != null)
                m_LoadingObject.SetActive(false);
        }

        #endregion
    }
}
