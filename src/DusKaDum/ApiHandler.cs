/*
 * Runs the network side of one game screen as a singleton MonoBehaviour. It builds REST URLs from
 * a base URL loaded from an ApiConfig resource and talks to the server through two coroutine
 * helpers, GetRequest and PostRequest, which pass the response text to a callback only when the
 * request succeeds. StartGame sends parallel requests for draw times, recent results, the round
 * timer and temporary win amounts, plus previous bets on builds without a printer, and starts a
 * device-id polling loop. A local countdown anchored to server time drives the betting cutoff, the
 * wheel spin and the win-result fetch. Bet placement posts the bet and, when a printer is enabled,
 * fetches ticket details and prints them through UIManager's printTicket; ids come from the
 * PlayerPrefs keys user_id and admin_id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace DusKaDum
{
    /// <summary>
    /// Only the first instance is kept: Awake stores it in Instance and destroys the GameObject of
    /// any later copy, so other classes reach these calls through ApiHandler.Instance.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake; only its baseUrl is read, and it is copied into
        /// m_BaseUrl.
        /// </summary>
        private ApiConfig apiConfig;

        // URL Endpoints
        private String m_Timer = "/api/app/gettimer?gameId=";
        /// <summary>
        /// These path templates are appended to m_BaseUrl. Those ending in '=' get an id
        /// concatenated after them; those with {0}/{1} go through string.Format, and the
        /// placeholder order differs per template, e.g. m_CurrentTimeId takes gameId then adminId
        /// while m_LastResultsWithGameId takes adminId then gameId.
        /// </summary>
        private String m_CreateNormalBet = "/api/app/createbetnew";
        private String m_CurrentTimeId = "/api/app/nextdrawnew?gameId={0}&adminId={1}";
        private String m_CreateAdvanceBet = "/api/app/createbetlottory";
        private String m_Balance = "/api/app/getBalance?id=";
        /// <summary>
        /// Asks the server for at most 17 results; ProcessGameHistory replaces the shown history
        /// with whatever comes back.
        /// </summary>
        private String m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=17";
        private String m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        private String m_DrawTime = "/api/app/nextdraw?gameId=";
        private String m_ClaimUrl = "/api/app/claim";
        private String m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        private String m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        private String m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        private String m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";
        private String m_NextDrawTime = "/api/app/gamenextdraw?gameId={0}&adminId={1}";
        private String m_CurrentTime = "/api/app/gamecurrentdraw?gameId={0}&adminId={1}";
        private String m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";


        /// <summary>
        /// Set in Awake by the first instance to wake and null until then, so code that runs before
        /// that Awake finds no instance.
        /// </summary>
        public static ApiHandler Instance { get; private set; }

        /// <summary>
        /// Overwritten in Awake with ApiConfig.baseUrl when the resource loads; otherwise the
        /// inspector value stays. Every URL in this class starts with it.
        /// </summary>
        public string m_BaseUrl;
        
        /// <summary>
        /// Seconds left in the round, recomputed every frame by SyncedCountdown and clamped so it
        /// never drops below 0.
        /// </summary>
        public float currentTime;

        public TextMeshProUGUI m_CurrentDrawTimeText;
        public TextMeshProUGUI m_GameIdText;
        /// <summary>
        /// Game id sent with every game-scoped request and shown in m_GameIdText at Start; when it
        /// is empty, FetchLastDrawResults, FetchWinResult and FetchPreviousBets return without
        /// sending anything.
        /// </summary>
        public string m_gameId;

        [Header("Claim")]
        public GameObject winClaimPopup;
        public TextMeshProUGUI m_TicketId, m_LuckyNumber, m_CDrawTime, m_WonPoins;
        
        [Header("No Win Claim Popup")]
        public GameObject noWinPopup;
        public TextMeshProUGUI noWinMessageText; 
        public GameObject Loader;

        /// <summary>
        /// Round length taken from the timer response's totalTimer; each time the countdown reaches
        /// zero it restarts from this value.
        /// </summary>
        float maxTime;
        /// <summary>
        /// isPrinterEnabled is set in Awake: false when DeviceCheck reports a mobile device, true
        /// otherwise. When true, bet responses lead to ticket printing; when false, StartGame also
        /// restores previous bets and reprint requests are ignored.
        /// </summary>
        [Header("Printer")]
        public bool isPrinterEnabled = false;
       
        /// <summary>
        /// Handle of the running SyncedCountdown. A new timer response or an app resume uses it to
        /// stop the old countdown before starting another.
        /// </summary>
        private Coroutine timerCoroutine;
        /// <summary>
        /// Per-round latch that makes the 11-second betting cutoff in UpdateTimerUI run only once
        /// per round instead of on every frame.
        /// </summary>
        private bool noMoreBetsCalled = false;
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// The countdown is anchored to a pair of values: the seconds remaining that the server
        /// reported and the realtimeSinceStartup moment they were received. Remaining time is
        /// derived from this pair rather than decremented frame by frame.
        /// </summary>
        private float serverStartTime; // Server-provided time (initial)
        private float localStartTimestamp; // Local Unity time when the timer started
        /// <summary>
        /// Loop condition for SyncedCountdown. It is set true when a time is parsed and this class
        /// never clears it, so the countdown ends only through StopCoroutine.
        /// </summary>
        private bool timerRunning;

        /// <summary>
        /// Latch that makes the win-result and temp-win fetches fire only once, inside the 3–4
        /// second window of a round. It is cleared together with noMoreBetsCalled when the time
        /// reads 120 or more.
        /// </summary>
        private bool hasFetchedWinResult = false;

        /// <summary>
        /// Last values from a successful temp-win response, read through GetWinAmountValue and
        /// GetPlayAmountValue. They stay 0 until such a response arrives and keep their old values
        /// when a response reports failure.
        /// </summary>
        private float m_winAmount = 0f;
        private float m_playAmount = 0f;

        /// <summary>
        /// SystemInfo.deviceUniqueIdentifier, captured in Awake and compared with the server's
        /// deviceId in DeviceIdCheckerLoop.
        /// </summary>
        string localDeviceId;
        [Header("Ticket Details")]
        public GameObject m_PopUp;
        public TextMeshProUGUI m_ticketIdText, m_GameId, m_PlayedAmount, m_WonAmount, m_TicketDetailResult;

        /// <summary>
        /// Makes UIManager.CheckPreviousWinnValue run only after the first successful temp-win
        /// response in this object's lifetime.
        /// </summary>
        bool isPrevChecked = false;
        /// <summary>
        /// Handle of the device-check loop. It is non-null after the first StartDeviceCheckLoop
        /// call, which stops repeated StartGame calls from starting a second loop.
        /// </summary>
        Coroutine checkDeviceCoroutine;
        public GameObject UserAlreadyLoginPopup;
        
        // Main Timer 
        private void Awake()
        {
            // Singleton guard: the first instance registers itself and loads the config. Any later
            // instance destroys its own GameObject and returns before the printer setup below.
            if (Instance == null)
            {
                Instance = this;
                // Resources.Load returns null when no ApiConfig asset is at this path. In that
                // case m_BaseUrl keeps its serialized value and only an error is logged.
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                }
                else
                {
                    // Assign base URL from config to your runtime variable
                    m_BaseUrl = apiConfig.baseUrl;
                    Debug.Log("Base URL set to: " + m_BaseUrl);
                }
                
                localDeviceId = SystemInfo.deviceUniqueIdentifier;
                Debug.LogError("Local Device ID: " + localDeviceId);
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // Runs only for the surviving instance. DeviceCheck.Instance must already exist at
            // this point, because it is used without a null check.
            if(DeviceCheck.Instance.GetIsMobile())
            {
                this.isPrinterEnabled = false;
            }
            else
            {
                this.isPrinterEnabled  = true;
            }

            
        }

        void Start()
        {
            // All three popups start hidden. Claim results and a device-id mismatch show them
            // later.
            winClaimPopup.SetActive(false); // Ensure popup is hidden initially
            noWinPopup.SetActive(false); // Ensure no-win popup is hidden initially
            UserAlreadyLoginPopup.SetActive(false); // Ensure user already login popup is hidden initially
            
            m_GameIdText.text = m_gameId;

            // StartGame already requests the temp win amount in both of its branches, so on builds
            // without a printer the call below sends a second request. isPrevChecked limits the
            // follow-up UIManager check to a single run.
            StartGame();
            
            if(!isPrinterEnabled)
                FetchTempWinAmount();
        }

        /// <summary>
        /// On resume the countdown is stopped and StartGame runs again, which refetches the timer
        /// so the clock resyncs to server time after time spent in the background. The per-round
        /// latches are not reset here.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // App paused (user left)
                Debug.Log("App paused. Disconnecting...");
            }
            else
            {
                // App resumed (user came back)
                Debug.Log("App resumed. Re-fetching timer...");
                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);

                StartGame(); // Fetch time & reconnect again
            }
        }

        //Function to Start Game When Home Page is opened
        public void StartGame()
        {
            
            // The requests below are independent coroutines started in the same frame, so their
            // responses can arrive in any order; none of them waits for another.
            PlayerData.Instance.SetPlayerBalance(false);
            // Loader is shown here. Within this class it is hidden only when GetUserPointsBalance
            // gets a successful response.
            Loader.SetActive(true);
            // Fetch the next draw time
            FetchNextDrawTime();
            FetchLastDrawResults();
            // Fetch the next game time
            GetTimer();

            // Starts the device-id poll on the first call only; later StartGame calls find
            // checkDeviceCoroutine already set and skip it.
            StartDeviceCheckLoop();
            
            // Previous bets are restored only on builds without a printer; both branches fetch the
            // temp win amount.
            if(!isPrinterEnabled)
            {
                 FetchPreviousBets();
                 FetchTempWinAmount();
            }
            else
            {
                FetchTempWinAmount();
            }

        }

        #region Timer Functionalities

        public void GetTimer()
        {
            // The game id is appended raw after 'gettimer?gameId=', without encoding.
            string url = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Turns the timer JSON into a running countdown. With format 'minutes' (any letter case)
        /// the time is read as mm:ss, e.g. '02:30' gives 2*60+30 = 150 seconds. Otherwise, or when
        /// that split fails, the whole string is parsed as an invariant-culture float, e.g.
        /// '150.5'. A 'minutes' time such as '2:3:0' fails both parses, and only an error is
        /// logged.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                // Parse JSON response
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);
                Debug.LogError("Timer Response: " + json);
                // Check if the response contains a valid time string
                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    // maxTime is assigned before the time string is validated. If parsing then
                    // fails, the countdown already running restarts at zero with this new value.
                    maxTime = response.totalTimer;

                    Debug.LogError("Total Timer " + response.totalTimer + " MaxTime : " + maxTime);

                    // Check the format type (e.g., "min:sec" or "Hmm")
                    if (response.format != null && response.format.ToLower() == "minutes")
                    {
                        string[] timeParts = response.time.Split(':');
                        if (timeParts.Length == 2 &&
                            int.TryParse(timeParts[0], out int minutes) &&
                            int.TryParse(timeParts[1], out int seconds))
                        {
                            float totalSeconds = (minutes * 60) + seconds;
                            serverStartTime = totalSeconds;
                            // realtimeSinceStartup keeps counting regardless of Time.timeScale, so
                            // pausing game time does not stretch the countdown.
                            localStartTimestamp = Time.realtimeSinceStartup;
                            timerRunning = true;

                            // Stopping the previous coroutine keeps only one countdown running;
                            // two would each call HandleZeroTime and spin the wheel twice.
                            if (timerCoroutine != null)
                                StopCoroutine(timerCoroutine);

                            timerCoroutine = StartCoroutine(SyncedCountdown());
                            return; // Early exit after successful parsing
                        }
                    }

                    // Fallback: Try parsing directly as float
                    if (float.TryParse(response.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float directFloatTime))
                    {
                        serverStartTime = directFloatTime;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        if (timerCoroutine != null)
                            StopCoroutine(timerCoroutine);

                        timerCoroutine = StartCoroutine(SyncedCountdown());
                    }
                    else
                    {
                        Debug.LogError("❌ Could not parse time: " + response.time);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ JSON Parse Error: " + e.Message);
            }
        }
 
        /// <summary>
        /// Each frame computes remaining = serverStartTime - (now - localStartTimestamp), clamped
        /// at 0. Example: the server says 150 and 40 real seconds pass, so the display shows 110.
        /// At 0 the end-of-round work runs and the anchor resets to maxTime from the current
        /// moment, so the next round counts down locally without a new server call.
        /// </summary>
        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - elapsed);


                UpdateTimerUI(currentTime);

                // Because currentTime is clamped, this branch fires on the first frame at or past
                // the deadline. Resetting the anchor in the same frame stops it from firing again
                // on the next frame.
                if (currentTime <= 0)
                {
                    HandleZeroTime(); // Custom method for end-of-timer logic
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Formats the time as mm:ss and runs the threshold actions. Example: 125.7 gives minutes =
        /// 2 and seconds = floor(125.7 % 60) = 5, shown as '02:05'.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                int minutes = Mathf.FloorToInt(time / 60);
                int seconds = Mathf.FloorToInt(time % 60);
                string formattedSeconds = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                UIManager.Instance.m_TimerText.text = formattedSeconds;
            }

            
            // Betting closes once per round at 11 seconds or less:
            // BetManager.ClearPlayerBetsAndNoReturnCoins runs, the cancel and bet buttons are
            // disabled and the claim glow stops. The latch keeps this from repeating on every
            // later frame.
            if (time <= 11 && !noMoreBetsCalled)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.cancelTicket.cancelTicketButton.interactable = false;
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
            }

            // The win result and temp win amount are fetched once per round, on the first frame
            // whose time falls above 3 and at most 4 seconds.
            if ((time > 3 && time <= 4) && !hasFetchedWinResult)
            {
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // Optional: Reset flag when timer goes back up (i.e., new round started)
            if (time >= 120)
            {
                // The latches rearm only when the countdown reads 120 seconds or more, so a round
                // must start at or above 120 seconds for the cutoff and the result fetch to run
                // again that round.
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
            }

        }

        /// <summary>
        /// End-of-round step, called from SyncedCountdown at zero. It shows '0', starts the wheel
        /// spin through UIManager and refreshes the next-draw label; it does nothing when UIManager
        /// has no instance.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
                FetchNextDrawTime();

            }
        }

        #endregion

        #region Generic GET request handler

        /// <summary>
        /// Shared GET helper. The callback gets the body text only when UnityWebRequest reports
        /// Success. Network and HTTP errors are logged and the callback is never called, so a
        /// caller waiting on it, such as the time-id step of CreateNormalBet, simply stops there.
        /// The using block disposes the request after the callback returns.
        /// </summary>
        private IEnumerator GetRequest(string url, System.Action<string> callback)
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

        #region  MARK - API Calls

        /// <summary>
        /// The URL becomes base + '/api/app/tempwinamount?id=' + userId + '&amp;gameId=' + gameId.
        /// With no user_id in PlayerPrefs, nothing is sent.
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

            Debug.Log("📥 Fetching temp win amount from: " + url);

            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }

        /// <summary>
        /// Missing keys default to false and 0, so a body without 'success' counts as a failure and
        /// leaves the stored amounts unchanged.
        /// </summary>
        private void ProcessTempWinAmount(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;

                float winAmount = jsonObj["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = jsonObj["playamount"]?.ToObject<float>() ?? 0f;

                if (success)
                {
                    Debug.LogError($"Win Amount: {winAmount}, Play Amount: {playAmount}");

                    // Store win/play amount if needed
                     m_winAmount = winAmount;
                     m_playAmount = playAmount;
                     // The amounts are stored before the one-time UIManager check runs, so
                     // anything it reads through GetWinAmountValue or GetPlayAmountValue already
                     // sees the new values.
                     if(!isPrevChecked)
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
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing temp win amount response: " + e.Message);
            }
        }

        public float GetWinAmountValue()
        {
            return m_winAmount;
        }

        public float GetPlayAmountValue()
        {
            return m_playAmount;
        }

        /// <summary>
        /// Sent as a GET with id and gameId in the query. On a success response the player balance
        /// is refreshed through PlayerData.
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

            Debug.Log("Claiming temp win amount from: " + url);

            StartCoroutine(GetRequest(url, ProcessClaimTempWinAmount));
        }

        /// <summary>
        /// Only a true 'success' refreshes the balance; the message is logged in either case.
        /// </summary>
        private void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                 bool success = jsonObj["success"]?.ToObject<bool>() ?? false;
                 string message = jsonObj["message"]?.ToString() ?? "No message provided.";

                if (success)
                {
                    Debug.Log("Claim Message: " + message);
                    PlayerData.Instance.SetPlayerBalance(false);
                }
                else
                {
                    Debug.LogWarning("Claim failed. Message: " + message);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing claim temp win amount: " + e.Message);
            }
        }

        /// <summary>
        /// Both ids are required. When either is empty, no request is made and the shown history
        /// stays as it was.
        /// </summary>
        public void FetchLastDrawResults()
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = m_gameId;

            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            string url = m_BaseUrl + string.Format(m_LastResultsWithGameId, adminId, gameId);
            StartCoroutine(GetRequest(url, ProcessGameHistory));
        }

        /// <summary>
        /// Parsed with JsonUtility into DrawResultResponse, so key names must match its fields
        /// exactly. The history is cleared only after a successful parse with data present. Each
        /// item with both timeopen and drawno non-empty is then added in server order; items
        /// missing either are dropped without a log.
        /// </summary>
        void ProcessGameHistory(string json)
        {
            try
            {
                var response = JsonUtility.FromJson<DrawResultResponse>(json);
                if (response != null && response.success && response.data != null)
                {
                    GameHistoryHandler.Instance.ClearAllData();
                    foreach (DrawItem item in response.data)
                    {
                        if (!string.IsNullOrEmpty(item.timeopen) &&
                            !string.IsNullOrEmpty(item.drawno))
                        {
                            GameHistoryHandler.Instance.AddHistoryItem(item.timeopen, item.drawno,item.booster);
                        }
                    }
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

        /// <summary>
        /// The template is formatted after it is joined to m_BaseUrl, so the base URL must not
        /// contain '{' or '}', which would make string.Format throw. The arguments fill gameId,
        /// then adminId.
        /// </summary>
        public void GetTimeId(Action<string> onTimeIdReceived)
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string url = string.Format(m_BaseUrl + m_CurrentTimeId, m_gameId, adminId);
            Debug.LogError("Fetching Time Id from: " + url);

            StartCoroutine(GetRequest(url, (json) => ProcessTimeIdResponse(json, onTimeIdReceived)));
        }

        /// <summary>
        /// Takes the '_id' of the first element of the 'nextrdraw' array. The callback runs exactly
        /// once per response: with the id, or with null when the array is missing or empty, the id
        /// is empty, or parsing throws.
        /// </summary>
        private void ProcessTimeIdResponse(string json, Action<string> callback)
        {
            try
            {
                Debug.LogError("GetTimeId RAW Response: " + json);

                var jsonObj = JObject.Parse(json);
                JArray nextRDraw = jsonObj["nextrdraw"] as JArray;

                if (nextRDraw != null && nextRDraw.Count > 0)
                {
                    string timeId = nextRDraw[0]["_id"]?.ToString();

                    if (!string.IsNullOrEmpty(timeId))
                    {
                        Debug.LogError("Time ID (_id): " + timeId);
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

        #region Create Normal Bet Call

        /// <summary>
        /// Two-step chain: GetTimeId supplies the draw's time id, then the bet body is POSTed. A
        /// null or empty time id ends the chain before anything is posted.
        /// </summary>
        public void CreateNormalBet(string totalBet,List<SimpleDraw> draws)
        {
            // 1. Fetch TimeId
            GetTimeId(timeId =>
            {
                if (string.IsNullOrEmpty(timeId))
                {
                    Debug.LogError("Cannot create bet: TimeId missing");
                    return;
                }

                // 2. Build request body
                var body = new CreateBetBody
                {
                    userId = PlayerPrefs.GetString("user_id"),
                    adminId = PlayerPrefs.GetString("admin_id"),
                    gameId = m_gameId,
                    timeid = timeId,
                    draws = draws,
                };

                // JsonUtility can write the List<SimpleDraw> because SimpleDraw is [Serializable].
                // The same string is parsed back below to fill the printer.
                string json = JsonUtility.ToJson(body);
                string url = m_BaseUrl + m_CreateNormalBet;
                Debug.LogError("CreateNormalBet POST URL: " + url + " | BODY: " + json);

                StartCoroutine(PostRequest(url, json, (response) =>
                {
                    Debug.Log("CreateNormalBet Response: " + response);

                    // Builds without a printer stop here, after the bet is placed; ticket parsing
                    // and printer updates happen only when a printer is enabled.
                    if (!isPrinterEnabled)
                        return;

                    try
                    {
                        JObject responseObj = JObject.Parse(response);
                        JArray ticketDataArray = responseObj["ticketData"] as JArray;

                        // Only the first ticket in ticketData is used for printing.
                        if (ticketDataArray != null && ticketDataArray.Count > 0)
                        {
                            JObject firstTicket = ticketDataArray[0] as JObject;
                            string ticketId = firstTicket?["ticketid"]?.ToString();
                            string playedAmount = firstTicket?["playpoints"]?.ToString();

                            if (!string.IsNullOrEmpty(ticketId))
                            {
                                Debug.Log("Ticket ID: " + ticketId);
                                UIManager.Instance.printTicket.barcodeText = ticketId;

                                // Fetch details for printing
                                string userId = PlayerPrefs.GetString("user_id");
                                // StartCoroutine runs only up to the first yield, the web request.
                                // The rest of this callback, which fills bet values from the
                                // request body, therefore runs before the ticket details arrive.
                                // When they do arrive, FetchAndPrintTicketDetails resets those
                                // values and replaces them with the server's.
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
                        Debug.LogError(" Error parsing CreateNormalBet response: " + e.Message);
                    }

                    // After API response, update the bet values based on what was placed
                    var bodyResponse = JsonUtility.FromJson<CreateBetBody>(json); // json used in request

                    // This runs after the try/catch, so the printer's bet values are filled from
                    // the request body even when the server reply could not be parsed. The source
                    // is the request JSON, not the reply.
                    var printer = UIManager.Instance.printTicket;

                    foreach (var draw in bodyResponse.draws)
                    {
                        float total = draw.drawtotal;

                        // Draw numbers 1 to 12 map to the printer's twelve fields; any other
                        // number is ignored. The int cast truncates the float total, e.g. 12.9
                        // becomes 12. A repeated draw number overwrites the earlier one.
                        switch (draw.drawno)
                        {
                            case 1: printer.m_BetValue1 = (int)total; break;
                            case 2: printer.m_BetValue2 = (int)total; break;
                            case 3: printer.m_BetValue3 = (int)total; break;
                            case 4: printer.m_BetValue4 = (int)total; break;
                            case 5: printer.m_BetValue5 = (int)total; break;
                            case 6: printer.m_BetValue6 = (int)total; break;
                            case 7: printer.m_BetValue7 = (int)total; break;
                            case 8: printer.m_BetValue8 = (int)total; break;
                            case 9: printer.m_BetValue9 = (int)total; break;
                            case 10: printer.m_BetValue10 = (int)total; break;
                            case 11: printer.m_BetValue11 = (int)total; break;
                            case 12: printer.m_BetValue12 = (int)total; break;
                            default: break;
                        }
                    }
                    
                    printer.UpdateTicketItems();

                }));
            });
        }
        #endregion

        #region 

        /// <summary>
        /// Posts one bet for the draws selected in UIManager's advance-draw panel. Unlike
        /// CreateNormalBet, no time id is fetched first; the selected advance draw ids go in the
        /// body instead. The draws are copied into AdvanceDrawItemData, where drawno becomes a
        /// string, e.g. 7 becomes "7".
        /// </summary>
        public void CreateAdvanceBet(string totalBet, List<SimpleDraw> normalDraws)
        {
           Debug.LogError("Advance Draw API Called");

            // Step 1: Get selected advance draw IDs
            List<string> selectedAdvanceDrawIds = UIManager.Instance.advanceDraw.GetSelectedAdvanceDrawIds();

            // Step 2: Convert normal draws to AdvanceDrawItemData
            List<AdvanceDrawItemData> dataList = new List<AdvanceDrawItemData>();

            foreach (var draw in normalDraws)
            {
                dataList.Add(new AdvanceDrawItemData
                {
                    label = draw.label,
                    drawno = draw.drawno.ToString(),
                    qty = draw.qty,
                    drawtotal = draw.drawtotal
                });
            }

            // Step 3: Prepare the request body
            AdvanceBetBody body = new AdvanceBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = m_gameId,
                advanceDraws = selectedAdvanceDrawIds,
                draws = dataList
            };

            // Newtonsoft serializes the body, so the JSON keys are the field names exactly as
            // written, including 'advanceDraws'.
            string jsonBody = JsonConvert.SerializeObject(body);
            string url = m_BaseUrl + m_CreateAdvanceBet;

            Debug.LogError("AdvanceBet URL: " + url);
            Debug.LogError("AdvanceBet BODY: " + jsonBody);

            // Step 4: Make the POST request
            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                Debug.Log("AdvanceBet Response: " + response);
                if(!isPrinterEnabled)
                    return;
                try
                {
                    JObject jsonObj = JObject.Parse(response);
                    JArray ticketDataArray = jsonObj["ticketData"] as JArray;

                    // Each ticket in the reply that has an id gets its own
                    // FetchAndPrintTicketDetails coroutine, and barcodeText ends at the last
                    // ticket's id until the detail responses overwrite it. Advance-draw selections
                    // are cleared once per such ticket, so an empty or missing ticketData leaves
                    // the selections in place.
                    if (ticketDataArray != null && ticketDataArray.Count > 0)
                    {
                        // Loop through all tickets
                        foreach (var ticket in ticketDataArray)
                        {
                            string ticketId = ticket["ticketid"]?.ToString();
                            if (!string.IsNullOrEmpty(ticketId))
                            {
                                Debug.Log("Advance Ticket Generated: " + ticketId);
                                UIManager.Instance.printTicket.barcodeText = ticketId;
                                string userId = PlayerPrefs.GetString("user_id");
                                StartCoroutine(FetchAndPrintTicketDetails(ticketId, userId));
                                UIManager.Instance.advanceDraw.ClearAllAdvanceDrawSelections();
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("No ticket data found");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("AdvanceBet Parse Error: " + e.Message);
                }
            }));
        }

        /// <summary>
        /// Callers pass the user id as adminId, and it goes into the 'id' query parameter. Flow:
        /// GET the print-ticket data, require success true, reset the printer's bet values, copy
        /// the ticket header fields and per-draw totals, refresh the items, then print when a
        /// printer is enabled. A failed request, or success not true, exits before the reset, so
        /// the printer keeps its previous values.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + adminId;
            Debug.Log("📥 Fetching ticket details from: " + url);

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                JObject jsonObj = JObject.Parse(request.downloadHandler.text);

                Debug.LogError("Ticket Details Raw Response: " + request.downloadHandler.text);
                if (jsonObj["success"]?.ToObject<bool>() != true)
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                    yield break;
                }

                // ✅ Fetch reference to printer
                var printer = UIManager.Instance.printTicket;
                printer.ResetBetValues();

                // ✅ Extract ticketData
                JToken ticket = jsonObj["ticketData"]?[0]; // first object
                // '?[0]' throws on an empty ticketData array; the catch logs it and nothing
                // prints. A missing 'ticketData' key gives null, and the header fields are simply
                // not assigned.
                if (ticket != null)
                {
                    printer.barcodeText = ticket["ticketid"]?.ToString();
                    printer.totalPoint = ticket["playpoints"]?.ToString();
                    printer.ticketTime = ticket["ticketTime"]?.ToString();
                    printer.drawTime = ticket["drawtime"]?.ToString();
                }

                // ✅ Extract drawData
                JToken drawData = jsonObj["drawData"];
                if (drawData != null && drawData.HasValues)
                {

                    foreach (var draw in drawData)
                    {
                        string drawNo = draw["drawno"]?.ToString();
                        int total = draw["drawtotal"]?.ToObject<int>() ?? 0;

                        // Draws with a missing or non-positive total are skipped, so those slots
                        // keep whatever ResetBetValues left.
                        if (!string.IsNullOrEmpty(drawNo) && total > 0)
                        {
                            // drawno is matched as text here, "1" to "12"; other values such as
                            // "13" or "01" are ignored.
                            switch (drawNo)
                            {
                                case "1": printer.m_BetValue1 = total; break;
                                case "2": printer.m_BetValue2 = total; break;
                                case "3": printer.m_BetValue3 = total; break;
                                case "4": printer.m_BetValue4 = total; break;
                                case "5": printer.m_BetValue5 = total; break;
                                case "6": printer.m_BetValue6 = total; break;
                                case "7": printer.m_BetValue7 = total; break;
                                case "8": printer.m_BetValue8 = total; break;
                                case "9": printer.m_BetValue9 = total; break;
                                case "10": printer.m_BetValue10 = total; break;
                                case "11": printer.m_BetValue11 = total; break;
                                case "12": printer.m_BetValue12 = total; break;
                            }
                        }
                    }

                }
                else
                {
                    Debug.LogWarning("⚠️ drawData empty — nothing to print");
                }

                printer.UpdateTicketItems(); // Update UI with new values

                // ✅ Print ticket
                if(isPrinterEnabled)
                {
                    // Both print flags are forced off before every print from this path.
                    printer.isCounterSale = false; // Toggle based on your UI state
                    printer.isNetToPay = false; // Toggle based on your UI state
                    printer.PrintTicket();
                }


            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
            }
        }


        /// <summary>
        /// Does nothing when no printer is enabled. Otherwise it needs both a ticket id and a
        /// logged-in user_id.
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

            Debug.Log("🔄 Reprinting ticket: " + ticketId + " for user: " + userId);
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, userId));
        }

        /// <summary>
        /// Reprint path. It differs from FetchAndPrintTicketDetails in four ways: barcodeText is
        /// set before the request, bet values go through SetBetValuesFromDraws as a SimpleDraw list
        /// instead of direct field writes, ResetBetValues is not called here, and printing is not
        /// gated on isPrinterEnabled because the caller already checked it.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;
            
            Debug.LogError(url);
            Debug.Log("📥 Fetching ticket details from: " + url);

            UIManager.Instance.printTicket.barcodeText = ticketId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                JObject jsonObj = JObject.Parse(request.downloadHandler.text);

                if (jsonObj["success"]?.ToObject<bool>() == true)
                {
                    // Extract playedPoints and timestamps
                    JToken ticket = jsonObj["ticketData"]?[0]; // first object
                    if (ticket != null)
                    {
                        string drawTime = ticket["drawtime"]?.ToString();
                        string ticketTime = ticket["ticketTime"]?.ToString();
                        string playPoints = ticket["playpoints"]?.ToString();
                        Debug.Log($"🎫 Ticket Details:\nPlay Points: {playPoints}\nDraw Time: {drawTime}\nTicket Time: {ticketTime}");

                        UIManager.Instance.printTicket.totalPoint = playPoints;
                        UIManager.Instance.printTicket.ticketTime = ticketTime;
                        UIManager.Instance.printTicket.drawTime = drawTime;
                    }

                    // Extract draw data
                    JArray drawData = (JArray)jsonObj["drawData"];
                    if (drawData != null)
                    {
                        Debug.Log("🔢 Draw Data:");
                        List<SimpleDraw> draws = new();

                        foreach (var draw in drawData)
                        {
                            string drawNo = draw["drawno"]?.ToString();
                            string drawAmount = draw["drawtotal"]?.ToString();

                            Debug.Log($"➡️ Draw No: {drawNo}, Total: {drawAmount}");

                            // Both values must parse as whole numbers, so a total such as "12.5"
                            // fails int.TryParse and that draw is left out. Unlike the print path,
                            // zero totals are kept.
                            if (int.TryParse(drawNo, out int no) && int.TryParse(drawAmount, out int amount))
                            {
                                draws.Add(new SimpleDraw { drawno = no, drawtotal = amount });
                            }
                        }

                        UIManager.Instance.printTicket.SetBetValuesFromDraws(draws);


                    }


                    // Trigger print
                    UIManager.Instance.printTicket.isCounterSale = false;
                    UIManager.Instance.printTicket.isNetToPay = false;
                    UIManager.Instance.printTicket.PrintTicket();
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
        /// Called from UpdateTimerUI near the end of each round. The format fills gameId, then
        /// adminId.
        /// </summary>
        public void FetchWinResult()
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = m_gameId;

            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            // Build full URL
            string url = m_BaseUrl + string.Format(m_WinResult, gameId, adminId);

            // Send request
            StartCoroutine(GetRequest(url, ProcessWinResult));
        }

        /// <summary>
        /// Reads only the first element's drawno and logs it; this response changes no state in the
        /// class.
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                JArray data = jsonObj["data"] as JArray;

                if (data != null && data.Count > 0)
                {
                    print("Win Result Data: " + data.ToString());
                    string drawnoString = data[0]["drawno"]?.ToString();

                    if (!string.IsNullOrEmpty(drawnoString))
                    {
                        print("Winning Draw No: " + drawnoString);
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ Invalid drawno format: " + drawnoString);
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
        /// Delegates straight to FetchGameTimes; StartGame and HandleZeroTime call it under this
        /// name.
        /// </summary>
        public void FetchNextDrawTime()
        {
            FetchGameTimes();
        }
        

        /// <summary>
        /// Requests the next draw from gamenextdraw with gameId and adminId; the response fills
        /// m_CurrentDrawTimeText.
        /// </summary>
        public void FetchGameTimes()
        {
            string adminId = PlayerPrefs.GetString("admin_id");

            string currentDrawUrl = m_BaseUrl + string.Format(m_CurrentTime, m_gameId, adminId);
            string nextDrawUrl = m_BaseUrl + string.Format(m_NextDrawTime, m_gameId, adminId);    // for next time

            StartCoroutine(GetRequest(nextDrawUrl, ProcessNextGameTime));
        }
        
        /// <summary>
        /// Shows timeopen and timeclose joined by a single space. A reply without a 'nextdraw'
        /// object leaves the label unchanged.
        /// </summary>
        void ProcessNextGameTime(string json)
        {
            var jsonObj = JObject.Parse(json);
            JObject nextDraw = jsonObj["nextdraw"] as JObject;

            if (nextDraw != null)
            {
                string timeOpen = nextDraw["timeopen"]?.ToString();
                string timeClose = nextDraw["timeclose"]?.ToString();

                m_CurrentDrawTimeText.text = timeOpen + " " + timeClose;
            }
        }

        /// <summary>
        /// Reads user_id from PlayerPrefs and hands off to GetUserPointsBalance, whose callback
        /// always gets a value once the request finishes.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }
        
        /// <summary>
        /// The callback gets the parsed 'balance': 0 when the value is missing or not parsable as a
        /// float, and 0 on a failed request. Loader is hidden only on success.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var jsonObj = JObject.Parse(request.downloadHandler.text);
                string balanceStr = jsonObj["balance"]?.ToString();

                float parsedBalance = float.TryParse(balanceStr, out float result) ? result : 0f;

                onBalanceReceived?.Invoke(parsedBalance); // ✅ Return to caller

                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f); // ✅ Default return on failure
            }
        }

        /// <summary>
        /// Validates locally first: an empty ticket id or a missing user_id shows the no-win popup
        /// with a prompt and sends nothing. Otherwise it POSTs {"ticketid":..., "id":...} to the
        /// claim endpoint.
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

            // ✅ Prepare and serialize the request body
            var requestBody = new ClaimBody
            {
                ticketid = ticketId,
                id = userId
            };

            string jsonBody = JsonConvert.SerializeObject(requestBody);
            Debug.Log("📝 Claim JSON Body: " + jsonBody);

            string url = m_BaseUrl + m_ClaimUrl;
            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                try
                {
                    var jsonObj = JObject.Parse(response);
                    string message = jsonObj["message"]?.ToString() ?? "Unknown response.";
                    
                    // success true shows the win popup, filled from 'updated' when that is
                    // present. Anything else shows the server's message, or 'Unknown response.'
                    // when there is none. The balance refresh below runs for both outcomes but not
                    // when parsing throws. A failed POST shows no popup, because PostRequest skips
                    // the callback.
                    if (jsonObj["success"]?.ToObject<bool>() == true)
                    {
                        var updatedClaim = jsonObj["updated"] as JObject;
                        if (updatedClaim != null)
                        {
                            var claimData = updatedClaim.ToObject<UpdatedClaimResponse>();
                            ShowWinClaimPopup(claimData);
                        }
                        else
                        {
                            ShowWinClaimPopup(null);
                        }
                    }
                    else
                    {
                        ShowNoWinPopup(message);
                    }
                    PlayerData.Instance.SetPlayerBalance(false);
                }
                catch (Exception e)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + e.Message);
                    ShowNoWinPopup("Failed to process response.");
                }
                
            }));
        }

        /// <summary>
        /// With null data the text fields keep whatever the last claim wrote, and only the popup is
        /// shown. wonpoints is a float, so 150 shows as "150" and 12.5 as "12.5". The popup hides
        /// itself after 3 seconds, and the info panel's game history is refreshed.
        /// </summary>
        private void ShowWinClaimPopup(UpdatedClaimResponse data)
        {

            if (data != null)
            {
                m_TicketId.text = data.ticketid ?? "";
                m_LuckyNumber.text = data.luckynumber ?? "";
                m_CDrawTime.text = data.drawtime ?? "";
                m_WonPoins.text = $"{data.wonpoints}";
            }
            winClaimPopup.SetActive(true);
            Invoke(nameof(HideWinPopup), 3);

            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// Shows the given message and hides the popup 2 seconds later through Invoke.
        /// </summary>
        private void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);
            Invoke(nameof(HideNoWinPopup), 2);
        }

        public void HideWinPopup()
        {
            winClaimPopup.SetActive(false);
        }

        public void HideNoWinPopup()
        {
            noWinPopup.SetActive(false);
        }

        /// <summary>
        /// The format fills userId, then gameId. The reply sets UIManager's win number and win draw
        /// time labels.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);

            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        /// <summary>
        /// A success reply without a 'data' object leaves data null, and the indexer below throws;
        /// the catch logs it and the labels stay unchanged. Each label is updated only when
        /// UIManager has it assigned.
        /// </summary>
        void ProcessDrawBalance(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    JObject data = jsonObj["data"] as JObject;
                    string timeOpen = data["timeopen"]?.ToString();
                    string timeClose = data["timeclose"]?.ToString();
                    string drawno = data["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawno}");

                    // Update UI
                    if (UIManager.Instance.m_WinNumber != null)
                    {
                        UIManager.Instance.m_WinNumber.text = drawno;
                    }

                    if (UIManager.Instance.m_WinDrawTime != null)
                    {
                        UIManager.Instance.m_WinDrawTime.text = timeOpen + " " + timeClose;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
        }

        /// <summary>
        /// Only the first call creates the loop coroutine, so calling this again is harmless.
        /// </summary>
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
        }

        /// <summary>
        /// Polls for as long as this component runs coroutines. Each pass sends one GET to
        /// checkdeviceid, waits for it to finish, then pauses 2 seconds, so checks are spaced by
        /// the request time plus 2 seconds. user_id is reread on every pass, so a login change is
        /// picked up on the next check.
        /// </summary>
        private IEnumerator DeviceIdCheckerLoop()
        {
            while (true)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string url = m_BaseUrl + m_CheckDeviceIdUrl + userId;

                yield return StartCoroutine(GetRequest(url, (response) =>
                {
                    try
                    {
                        var jsonObj = JObject.Parse(response);
                        bool status = jsonObj["status"]?.ToObject<bool>() ?? false;
                        string serverDeviceId = jsonObj["deviceId"]?.ToString() ?? "";

                        // An empty or missing server deviceId counts as a match; only a different,
                        // non-empty id starts the popup and redirect. The loop keeps polling
                        // afterwards, so each mismatch seen before the scene changes starts
                        // another redirect coroutine.
                        if (!string.IsNullOrEmpty(serverDeviceId) && serverDeviceId != localDeviceId)
                        {
                            // Device ID is different — show popup
                            StartCoroutine(ShowPopupAndRedirect());
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("❌ Error parsing CheckDeviceId response: " + e.Message);
                    }
                }));

                // Wait 2 seconds before next check
                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// Shows the already-logged-in popup if it is assigned, waits 2 seconds, then loads
        /// UIManager's login scene.
        /// </summary>
        private IEnumerator ShowPopupAndRedirect()
        {
            // Show popup
            if (UserAlreadyLoginPopup != null)
            {
                UserAlreadyLoginPopup.SetActive(true);
            }

            // Wait 2 seconds
            yield return new WaitForSeconds(2f);
            SceneManager.LoadScene(UIManager.Instance.m_LoginPage);
        }

        /// <summary>
        /// Called from StartGame only on builds without a printer. The format fills userId, then
        /// gameId.
        /// </summary>
        public void FetchPreviousBets()
        {
            Loader.SetActive(true);
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing user_id or gameId.");
                return;
            }

            string url = m_BaseUrl + string.Format(m_PreviousBetsUrl, userId, gameId);
            Debug.Log("📥 Fetching previous bets from: " + url);

            StartCoroutine(GetRequest(url, ProcessPreviousBets));
        }

        /// <summary>
        /// An empty 'data' array re-enables the bet buttons and returns. A non-empty array disables
        /// them and rebuilds the bets from entries that have a drawno and a positive sumDrawQty.
        /// Example: [{"drawno":"3","sumDrawQty":2},{"drawno":"5","sumDrawQty":0}] yields one entry,
        /// draw 3 with quantity 2. The buttons are disabled even when every entry is filtered out.
        /// </summary>
        private void ProcessPreviousBets(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    JArray dataArray = jsonObj["data"] as JArray;
                    if (dataArray != null)
                    {
                        Debug.Log("Previous bets data received: " + json);
                        if (dataArray.Count == 0)
                        {
                            Debug.LogError("NO DATA ❕ The data array is empty.");
                            UIManager.Instance.SetButtonInteractable(true);
                            return;
                        }
                        var previousBets = new List<PreviousBetData>();

                        foreach (var item in dataArray)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            int sumDrawQty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && sumDrawQty > 0)
                            {
                                previousBets.Add(new PreviousBetData
                                {
                                    drawno = drawNo,
                                    sumDrawQty = sumDrawQty
                                });
                            }
                        }

                        UIManager.Instance.SetButtonInteractable(false);
                        BetManager.Instance.AddPlayerPrevBet(); // Add the previous bet to the player's bet list
                        BetManager.Instance.RebuildPreviousBets(previousBets);
                        return;
                    }
                }

                Debug.LogWarning("⚠️ Previous bets data not found or failed.");
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing previous bets: " + e.Message);
            }
        }

        /// <summary>
        /// The popup opens before the request is sent. ProcessTicketDetails fills it and closes it
        /// 2 seconds after a success reply. The ticket id is appended without URL encoding.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        /// <summary>
        /// This reply uses camelCase keys (ticketId, playPoints, winPoints), unlike the
        /// print-ticket reply, and 'drawno' is shown as the result. A success reply with no 'data'
        /// throws on the indexer and is caught. Each text field is written only when it is
        /// assigned.
        /// </summary>
        private void ProcessTicketDetails(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);
                    var data = jsonObj["data"];
                    string ticketId = data["ticketId"]?.ToString();
                    string playedAmount = data["playPoints"]?.ToString();
                    string wonAmount = data["winPoints"]?.ToString();
                    string result = data["drawno"]?.ToString();
                    string currentdraw = data["booster"]?.ToString();


                    // Enable and update POPUP UI
                    if (m_PopUp != null)
                    {
                        m_PopUp.SetActive(true);
                    }

                    if (m_ticketIdText != null)
                    {
                        m_ticketIdText.text = ticketId;
                    }

                    if (m_GameId != null)
                    {
                        m_GameId.text = m_gameId;
                    }

                    if (m_PlayedAmount != null)
                    {
                        m_PlayedAmount.text = playedAmount;
                    }

                    if (m_WonAmount != null)
                    {
                        m_WonAmount.text = wonAmount;
                    }
                    if (m_TicketDetailResult != null)
                    {
                        m_TicketDetailResult.text = result;
                    }
                    

                    Invoke(nameof(DisableDetailPop),2);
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
        #endregion
        #endregion

        #region PostRequest
        /// <summary>
        /// Shared POST helper: the body is UTF-8 encoded and sent as application/json, and the
        /// reply is buffered so its text can be passed on. As with GetRequest, the callback runs
        /// only on Success, and the using block disposes the request afterwards.
        /// </summary>
        private IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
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
        #endregion

        #region Model Classes

        /// <summary>
        /// Body for CreateAdvanceBet, serialized by Newtonsoft, so each field name is its JSON key.
        /// </summary>
        [System.Serializable]
        public class AdvanceBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public List<string> advanceDraws;
            public List<AdvanceDrawItemData> draws;
        }
        /// <summary>
        /// Draw entry of an advance bet; drawno holds the text form of SimpleDraw.drawno.
        /// </summary>
        [System.Serializable]
        public class AdvanceDrawItemData
        {
            public string label;
            public string drawno;
            public float qty;
            public float drawtotal;
        }

        /// <summary>
        /// One restored bet from the previous-bets reply: the draw number as text and its summed
        /// quantity, which ProcessPreviousBets only builds when it is positive.
        /// </summary>
        [System.Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }

        /// <summary>
        /// Filled by JToken.ToObject from the claim reply's 'updated' object; a value lands only
        /// when its key matches one of these names.
        /// </summary>
        [System.Serializable]
        public class UpdatedClaimResponse
        {
            public string ticketid;
            public string luckynumber;
            public float wonpoints;
            public string drawtime;
            public float newBalance;
        }

        /// <summary>
        /// POST body for OnClaimButtonClicked; id carries the user id.
        /// </summary>
        [System.Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        /// <summary>
        /// Parsed with JsonUtility in ProcessTimeResponse, so missing keys leave default values. A
        /// reply with no 'time' is ignored, and one with no 'totalTimer' sets maxTime to 0.
        /// </summary>
        [System.Serializable]
        private class TimeApiResponse
        {
            public string time;
            public float totalTimer;
            public string gameId;
            public string type;
            /// <summary>
            /// Only 'minutes', compared case-insensitively, selects mm:ss parsing; any other value
            /// uses the float parse.
            /// </summary>
            public string format; // Optional if you plan to send min:sec
        }


        #region CreateNormalBetCall
        /// <summary>
        /// Shared draw entry. CreateNormalBet serializes it with JsonUtility, CreateAdvanceBet
        /// copies it into AdvanceDrawItemData, and the reprint path builds it with only drawno and
        /// drawtotal.
        /// </summary>
        [System.Serializable]
        public class SimpleDraw
        {
            public int drawno;
            public float qty;        // Optional, used for AdvanceBet
            public float drawtotal;  // Total amount
            public string label;     // For AdvanceBet, e.g., "1","2","3","4"
        }

        /// <summary>
        /// Normal-bet POST body, written by JsonUtility and read back from the same JSON to fill
        /// the printer's bet values.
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

        [System.Serializable]
        public class DrawResult
        {
            public string drawno;
            public string color;
            public string joker;
            public string type;
            public int booster;
            public int randomvalue;
        }
        #endregion

        #region Draw Results

        /// <summary>
        /// JsonUtility target for the last-results reply; the draws must arrive as a top-level
        /// array field named 'data'.
        /// </summary>
        [System.Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        /// <summary>
        /// One history entry; ProcessGameHistory passes its booster to GameHistoryHandler together
        /// with timeopen and drawno.
        /// </summary>
        [System.Serializable]
        public class DrawItem
        {
            public string timeopen;
            public string drawno;
            public int booster;
            
        }

        #endregion

        #endregion
    }
}
