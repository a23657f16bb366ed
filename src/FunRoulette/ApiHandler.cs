/*
 * Drives one roulette table's round against an HTTP game server: it fetches the countdown, recent
 * results, the coming win number, draw times, balances and the player's earlier bets, and it posts
 * new bets and claims. Awake sets up the single instance and base URL, and Start calls StartGame,
 * which fires several independent requests whose responses may arrive in any order. The timer
 * response seeds SyncedCountdown, which calls UpdateTimerUI every frame. From there the betting
 * lock, the win-result fetch and, at zero, the wheel spin are triggered. Per-round flags are
 * shared between these steps, and GetRequest and PostRequest run their callbacks only when a
 * request succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Firebase.Database;
using FunRoulette;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace FunRoulette
{
    /// <summary>
    /// Lives on a scene object and is reached from other classes through Instance. Every request
    /// runs as a coroutine on this MonoBehaviour, so requests in flight are tied to this object's
    /// lifetime.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake; only its baseUrl is read.
        /// </summary>
        ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every request URL. When ApiConfig is found, Awake overwrites any value set in
        /// the inspector; when it is not found, the inspector value stays in use.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Paths that end in "=" get an id concatenated straight on, for example gameId "G1" gives
        /// "/api/app/gettimer?gameId=G1". Paths with {0} and {1} placeholders go through
        /// string.Format instead.
        /// </summary>
        string m_Timer = "/api/app/gettimer?gameId=";
        string m_Balance = "/api/app/getBalance?id=";
        /// <summary>
        /// Placeholders here are adminId first, then gameId, and FetchLastDrawResults passes them
        /// in that order.
        /// </summary>
        string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=5";
        /// <summary>
        /// This path takes gameId first and adminId second, the reverse of m_LastResultsWithGameId,
        /// so FetchWinResult formats it with (gameId, adminId).
        /// </summary>
        string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        string m_DrawTime = "/api/app/nextdraw?gameId=";
        string m_ClaimUrl = "/api/app/claim";
        string m_PreviousBetsUrl = "/api/app/getBetDataNew?userId={0}&gameId={1}";
        /// <summary>
        /// The temp-win and claim-temp paths get "&amp;gameId=" plus m_gameId appended by their
        /// callers after the user id.
        /// </summary>
        string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";

        /// <summary>
        /// Formatted with user id then game id in FetchDrawBalance.
        /// </summary>
        string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";

        /// <summary>
        /// JsonUtility maps JSON keys to these public fields by exact name, so _id must keep its
        /// underscore to receive the "_id" key.
        /// </summary>
        [Serializable]
        public class BetInfod
        {
            public string _id;
            public int sumDrawQty;
        }

        /// <summary>
        /// Request body shape with an id and a game id, for JsonUtility or JsonConvert
        /// serialization.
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
        /// JsonUtility shape for a load-data reply: a success flag, a win balance, a winning number
        /// as text and a list of per-number draws.
        /// </summary>
        [Serializable]
        public class GetLoadDataResponse
        {
            public bool success;
            public int winBalance;
            public string winnerno;
            public List<LoadDataDraw> draws;
        }

        /// <summary>
        /// One draw entry: the number as text, its quantity, its total and a display label.
        /// </summary>
        [Serializable]
        public class LoadDataDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
            public string label;
        }

        /// <summary>
        /// Parsed with JsonUtility in ProcessTimeResponse. time is a string because it may arrive
        /// as "mm:ss", "hh:mm:ss" or plain seconds, and totalTimer becomes maxTime, the length of a
        /// full round.
        /// </summary>
        [Serializable]
        private class TimeApiResponse
        {
            public string time;
            public float totalTimer;
            public string gameId;
            public string type;
            public string format;
        }

        /// <summary>
        /// Seconds left in the current round, recomputed every frame by SyncedCountdown.
        /// ProcessPreviousBetData also reads it to decide whether betting can be re-enabled.
        /// </summary>
        public float currentTime;
        public Image timerFillerImage;
        /// <summary>
        /// Round length from the server. It is the value the countdown restarts from at zero and
        /// the denominator of the timer fill, and it stays 0 until the first timer response is
        /// parsed.
        /// </summary>
        float maxTime;

        public TextMeshProUGUI m_NextDrawTimeText;
        public TextMeshProUGUI m_GameIdText;
        /// <summary>
        /// Set in the inspector and appended to nearly every request URL. FetchLastDrawResults,
        /// FetchWinResult and FetchPreviousBets return without sending anything when it is empty.
        /// </summary>
        public string m_gameId;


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
        public GameObject Loader;
        [Header("Printer")] public bool isPrinterEnabled;

        /// <summary>
        /// Handle to the running countdown, kept so that a new timer response or an app resume can
        /// stop the old countdown before starting another. Two countdowns at once would each call
        /// HandleZeroTime at zero.
        /// </summary>
        Coroutine timerCoroutine;
        /// <summary>
        /// Makes the betting-lock block in UpdateTimerUI run once per round rather than on every
        /// frame under 10 seconds.
        /// </summary>
        bool noMoreBetsCalled = false;
        [HideInInspector] public float playerBalance;

        /// <summary>
        /// Server-reported seconds remaining at the moment the timer response was handled. It is
        /// paired with localStartTimestamp so the countdown is derived from real elapsed time
        /// instead of summed frame deltas.
        /// </summary>
        float serverStartTime;
        /// <summary>
        /// Value of Time.realtimeSinceStartup when serverStartTime was taken, and again at each
        /// restart from zero.
        /// </summary>
        float localStartTimestamp;
        /// <summary>
        /// Loop condition of SyncedCountdown. ProcessTimeResponse sets it true once a time has been
        /// parsed.
        /// </summary>
        bool timerRunning = false;
        /// <summary>
        /// Assigned in Awake by the first instance; later instances destroy themselves instead of
        /// replacing it.
        /// </summary>
        public static ApiHandler Instance { get; private set; }

        /// <summary>
        /// Cached by ProcessTempWinAmount on a successful reply and read through GetWinAmountValue
        /// and GetPlayAmountValue. Until the first success both stay 0.
        /// </summary>
        float m_winAmount;
        float m_playAmount;

        /// <summary>
        /// The first ApiHandler to wake becomes Instance and loads its configuration. Any later one
        /// destroys its whole GameObject, so only one handler sends requests and runs the
        /// countdown.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");

                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                }
                else
                {
                    m_BaseUrl = apiConfig.baseUrl;
                    Debug.Log("Base URL set to: " + m_BaseUrl);
                }

                // Captured once here and compared in DeviceIdCheckerLoop against the device id the
                // server has on record for this user.
                localDeviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Hides all popups before any request is sent, so a reply that opens one is not then
        /// hidden by this setup. It then shows the game id and starts the round.
        /// </summary>
        void Start()
        {
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);
            m_GameIdText.text = m_gameId;
            StartGame();
        }

        /// <summary>
        /// On pause the current bets are cleared without returning coins. On resume the old
        /// countdown is stopped and StartGame asks the server for the time again, so the round is
        /// resynced from the server rather than from the local clock.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.LogError("App paused. Disconnecting...");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            else
            {
                Debug.LogError("App resumed. Re-fetching timer...");
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                }

                StartGame();
            }
        }

        /// <summary>
        /// Sends the opening requests without waiting for any of them, so their handlers must not
        /// rely on each other's results. In this class the loader shown here is hidden only by
        /// GetUserPointsBalance on success.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();

            // Safe to call again on every resume, because StartDeviceCheckLoop starts a poller
            // only when none is stored.
            StartDeviceCheckLoop();

            // Temp win amounts are fetched in both modes, but earlier bets are restored onto the
            // table only when the printer is off.
            if (!isPrinterEnabled)
            {
                FetchPreviousBets();
                FetchTempWinAmount();
            }
            else
            {
                FetchTempWinAmount();
            }
        }

        /// <summary>
        /// Starts the timer request, and ProcessTimeResponse handles the reply.
        /// </summary>
        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Parses the timer reply and restarts the countdown from it. When time is missing or
        /// empty, nothing changes and any countdown already running carries on. Parse errors are
        /// caught and logged, so a bad reply never stops the frame loop.
        /// </summary>
        void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);
                print("Timer API Response JSON: " + json);

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    // Access extra data
                    maxTime = response.totalTimer;
                    Debug.LogError("Total Timer " + response.totalTimer + " MaxTime : " + maxTime);

                    // maxTime is already updated here even when the time string then fails to
                    // parse, so a later restart from zero uses the new round length.
                    if (TryParseServerTime(response, out float serverSeconds))
                    {
                        serverStartTime = serverSeconds;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        // The previous countdown is stopped before the new one starts, so only one
                        // coroutine updates currentTime.
                        if (timerCoroutine != null) StopCoroutine(timerCoroutine);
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
        /// Turns the server time string into seconds. "01:30" gives 90, "1:02:03" gives 3723 and
        /// "30.5" gives 30.5. Any other number of colon-separated parts, or a part that is not an
        /// integer such as "1:30.5", returns false. The caller has already checked that
        /// response.time is not empty.
        /// </summary>
        private bool TryParseServerTime(TimeApiResponse response, out float totalSeconds)
        {
            totalSeconds = 0;
            string timeStr = response.time.Trim();

            if (timeStr.Contains(":"))
            {
                // "mm:ss" or "hh:mm:ss"
                string[] parts = timeStr.Split(':');
                if (parts.Length == 2 && int.TryParse(parts[0], out int minutes) &&
                    int.TryParse(parts[1], out int seconds))
                {
                    totalSeconds = (minutes * 60) + seconds;
                    return true;
                }
                else if (parts.Length == 3 && int.TryParse(parts[0], out int hours) &&
                         int.TryParse(parts[1], out int mins) && int.TryParse(parts[2], out int secs))
                {
                    totalSeconds = (hours * 3600) + (mins * 60) + secs;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Just seconds like "45" or "30.5"
                return float.TryParse(timeStr, NumberStyles.Float, CultureInfo.InvariantCulture, out totalSeconds);
            }
        }

        /// <summary>
        /// Runs once per frame. It computes currentTime as serverStartTime minus the real seconds
        /// since localStartTimestamp, clamped at 0. For example, if the server said 45 and 10.2 s
        /// have passed, the result is 34.8 and the display shows "00:35". On reaching 0 it calls
        /// HandleZeroTime, then restarts from maxTime with a fresh timestamp, so the next frame
        /// counts down a full round.
        /// </summary>
        IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float timePassedSinceStart = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - timePassedSinceStart);

                UpdateTimerUI(currentTime);

                if (currentTime <= 0)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");
                    HandleZeroTime();
                    // Resetting both values together makes the next frame compute maxTime minus
                    // almost nothing, which begins the new round.
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Rounds up so that 0.2 s left still shows "00:01" and "00:00" appears only at zero. For
        /// example, 75.3 rounds up to 76 and shows "01:16", and a negative value is clamped to
        /// "00:00".
        /// </summary>
        static string FormatTime(float time)
        {
            int totalSeconds = Mathf.Max(0, Mathf.CeilToInt(time));
            int minutes = totalSeconds / 60;
            int seconds = totalSeconds % 60;

            return $"{minutes:00}:{seconds:00}";
        }

        /// <summary>
        /// Per-round flags that UpdateTimerUI sets as the countdown passes its thresholds and
        /// clears once the time is back at 59 or above.
        /// </summary>
        bool isBlinked;
        bool hasFetchedWinResult = false;

        /// <summary>
        /// Called every frame with the remaining seconds. It updates the clock text and fill, and
        /// fires the round's one-time actions by threshold: the betting lock at 10 s or less, and
        /// the win-result fetch between 3 and 4 s.
        /// </summary>
        void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                string formatted = FormatTime(time);

                // Writes the text only when the formatted value changes, so the text is not
                // rebuilt on every frame.
                if (UIManager.Instance.m_TimerText.text != formatted)
                {
                    UIManager.Instance.m_TimerText.text = formatted;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = FormatTime(maxTime);
                }
            }

            if (time == 15 && !isBlinked)
            {
                UIManager.Instance.StartTimerBlink();
                isBlinked = true;
            }

            if (time == 10 && isBlinked)
            {
                UIManager.Instance.StopTimerBlink();
                isBlinked = false;
            }

            // The lock runs once per round, when 10 s or less remain and the take button is
            // already non-interactable. It clears placed bets without refunding coins, resets the
            // table zoom and disables the bet buttons.
            if (time <= 10 && !noMoreBetsCalled && UIManager.Instance.m_TakeButton.interactable == false)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

                if (isPrinterEnabled)
                {
                    UIManager.Instance.m_DemoGameMessage.text = "";
                }

                if (UIManager.Instance.isZoomedOn)
                {
                    UIManager.Instance.rouletteAnimations.RestoreTableScaleAnimation();
                }

                UIManager.Instance.SetButtonInteractable(false);

                noMoreBetsCalled = true;

                // "Bet Time Over." is shown only when less than 1 unit has been bet.
                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }

                // When the rebet button is showing while its glow is active, it is swapped back
                // for the normal bet button before the round closes.
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf == true)
                {
                    if (UIManager.Instance.PrevGlow.activeSelf == true)
                    {
                        print("Rebet Button is UNSABLE manking it UNActive");
                        UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                        UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                    }
                }
            }

            // The window (3, 4] spans many frames, so hasFetchedWinResult limits it to one fetch
            // per round. The win number then has over 3 s to arrive before the spin at zero.
            if (time > 3 && time <= 4)
            {
                if (!hasFetchedWinResult)
                {
                    FetchWinResult();
                    FetchTempWinAmount(); // Ensure this is also called when fetching win result
                    hasFetchedWinResult = true;
                }
            }

            // Reset the flag when the timer resets or goes to a new draw
            if (time >= 59)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
                isBlinked = false;
            }

            // The fill grows as the round runs out: with maxTime 60 and 45 s left, (60 - 45) / 60
            // = 0.25. Clamp01 keeps it within 0 to 1 if the time ever goes above maxTime.
            if (timerFillerImage != null)
            {
                float newFillAmount = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = newFillAmount;
            }
        }

        /// <summary>
        /// Runs at each zero crossing. It shows the zero time, spins the wheel to the target that
        /// FetchWinResult set, and refreshes the next draw label. Nothing happens here when no
        /// UIManager exists.
        /// </summary>
        void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = FormatTime(currentTime);
                UIManager.Instance.RotateWheel();

                FetchNextDrawTime();
            }
        }

        /// <summary>
        /// Shared GET helper. The callback gets the response body only on success, and on failure
        /// the URL and error are logged and the callback is skipped, so the caller's state stays as
        /// it was. The using block disposes the request after the callback returns.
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
                    Debug.Log("Url : " + url);
                    Debug.LogError("GET Error: " + request.error);
                }
            }
        }

        /// <summary>
        /// Requests the latest five results for this admin and game. PlayerPrefs.GetString returns
        /// an empty string for a missing key, which this guard catches before any request is sent.
        /// </summary>
        public void FetchLastDrawResults()
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = m_gameId; // Make sure gameId is set

            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            string url = m_BaseUrl + string.Format(m_LastResultsWithGameId, adminId, gameId);
            StartCoroutine(GetRequest(url, ProcessGameHistory));
        }

        /// <summary>
        /// Serialized with JsonConvert in OnClaimButtonClicked, so the field names become the JSON
        /// keys ticketid and id.
        /// </summary>
        [Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        /// <summary>
        /// One past draw as JsonUtility reads it. Field names must match the server's keys exactly.
        /// </summary>
        [Serializable]
        public class DrawResult
        {
            public string drawno;
            public string color;
            public string joker;
            public string type;
            public int booster;
            public int randomvalue;
            public string timeopen;
            public string timeclose;
        }

        [Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public List<DrawResult> data;
        }

        /// <summary>
        /// Set after the wheel's resting pose has been taken from history, so later history
        /// refreshes never move the wheel.
        /// </summary>
        private bool isInitallyPreviewSet = false;

        /// <summary>
        /// Rebuilds the history strip from the reply. It clears first so that repeated calls do not
        /// duplicate entries, then adds items in reply order. Only a reply with success and at
        /// least one entry changes anything, and entries with an empty drawno are skipped.
        /// </summary>
        void ProcessGameHistory(string json)
        {
            try
            {
                var parsedResponse = JsonUtility.FromJson<DrawResultResponse>(json);

                Debug.LogError("History Draw Results JSON: " + json);

                if (parsedResponse != null && parsedResponse.success && parsedResponse.data != null &&
                    parsedResponse.data.Count > 0)
                {
                    GameHistoryHandler.Instance.ClearAllData();

                    for (int i = 0; i < parsedResponse.data.Count; i++)
                    {
                        var drawResult = parsedResponse.data[i];
                        if (!string.IsNullOrEmpty(drawResult.drawno))
                        {
                            string drawNo = drawResult.drawno;
                            string timeopen = drawResult.timeopen;
                            string timeclose = drawResult.timeclose;
                            int booster = drawResult.booster; // New field parsed

                            string numberColor = GameHistoryHandler.GetNumberColor(drawNo);

                            GameHistoryHandler.Instance.AddHistoryItem(drawNo, numberColor);

                            print($"History Draw -> DrawNo: {drawNo}");

                            // The first parseable number sets the wheel's resting pose. "00" maps
                            // to index 37 because int.TryParse would read it as 0, the single
                            // zero. A non-numeric value becomes -1 and is skipped, so the next
                            // entry gets a turn.
                            if (!isInitallyPreviewSet)
                            {
                                int numIndex;

                                if (drawNo == "00")
                                {
                                    numIndex = 37;
                                }
                                else if (!int.TryParse(drawNo, out numIndex))
                                {
                                    Debug.LogWarning($"⚠️ Could not parse history drawno: {drawNo}");
                                    numIndex = -1; // or any fallback value
                                }

                                if (numIndex >= 0) // Ensure valid number before setting
                                {
                                    UIManager.Instance.spineRoulleteController.SetInitialAnim(numIndex);
                                    MonoBehaviour.print($"Wheel Set No: {numIndex}");
                                    isInitallyPreviewSet = true;
                                }
                            }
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
        /// Floats here carry fractional bet quantities and totals. JsonUtility writes these field
        /// names as keys in the createbet body.
        /// </summary>
        [Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public float drawqty;
            public float drawtotal;
            public string label;
        }

        /// <summary>
        /// totalBet is sent as text. The draws list is serialized with the body as a nested array.
        /// </summary>
        [Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        // --- CreateBet API ---
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            // Ids come from PlayerPrefs and are empty strings when unset, and no check stops the
            // POST in that case.
            CreateBetBody body = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = m_gameId, // Ensure gameId is set
                totalBet = totalBet,
                draws = draws
            };

            string json = JsonUtility.ToJson(body);

            string url = m_BaseUrl + "/api/app/createbet";
            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + json);
            // The reply is read only in printer mode. The ticket id is taken from
            // ticketData.ticketid through null-conditional access, so a missing key gives null and
            // the warning below rather than an exception.
            StartCoroutine(PostRequest(url, json, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);

                if (isPrinterEnabled)
                {
                    try
                    {
                        var responseJson = Newtonsoft.Json.Linq.JObject.Parse(response);
                        string ticketId = responseJson["ticketData"]?["ticketid"]?.ToString();

                        if (!string.IsNullOrEmpty(ticketId))
                        {
                            Debug.Log($"🎟️ Ticket ID: {ticketId}");

                            // Bet values come from the draws just sent, so the later print step
                            // only has to add the header fields the server returns.
                            UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
                            UIManager.Instance.barcodeGenerator.SetBetValuesFromDraws(draws);


                            // Fetch ticket details
                            string adminId = PlayerPrefs.GetString("user_id");
                            // The id passed on is the stored user_id, despite the local name. It
                            // becomes the id query parameter of the print request.
                            StartCoroutine(FetchAndPrintTicketDetails(ticketId, adminId));
                        }
                        else
                        {
                            Debug.LogWarning("⚠️ Ticket ID not found in response.");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"❌ Error parsing CreateBet response: {e.Message}");
                    }
                }
            }));
        }

        /// <summary>
        /// Fetches print data for a newly created ticket and prints it. Only the first element of
        /// ticketData is read. Draw time, ticket time and play points go into the barcode generator
        /// next to the bet values CreateBet set, and nothing is printed on a network failure or a
        /// false success.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + adminId;
            UnityWebRequest request = UnityWebRequest.Get(url);

            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"❌ Failed to fetch ticket details: {request.error}");
                yield break;
            }

            try
            {
                var json = Newtonsoft.Json.Linq.JObject.Parse(request.downloadHandler.text);
                // A missing or null success key counts as false.
                bool isSuccess = json["success"]?.ToObject<bool>() ?? false;

                if (isSuccess)
                {
                    var ticketData = json["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playPoints = ticketData["playpoints"]?.ToString();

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
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing ticket detail response: {e.Message}");
            }
        }


        /// <summary>
        /// Does nothing when printing is off. It checks both ids before sending, and the stored
        /// user_id is passed as the request id.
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
        /// Reprints a past ticket. Because the original draws list no longer exists, the bet values
        /// are rebuilt from the reply's drawData. The barcode text is set before the request, so it
        /// changes even when the fetch then fails.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;
            BarcodeGenerator_FunRoullete generator = UIManager.Instance.barcodeGenerator;
            generator.barcodeText = ticketId;
            UnityWebRequest request = UnityWebRequest.Get(url);

            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"❌ Failed to fetch ticket details: {request.error}");
                yield break;
            }

            try
            {
                var json = Newtonsoft.Json.Linq.JObject.Parse(request.downloadHandler.text);
                bool isSuccess = json["success"]?.ToObject<bool>() ?? false;

                if (isSuccess)
                {
                    var ticketData = json["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        generator.totalPoint = ticketData["playpoints"]?.ToString();
                        generator.ticketTime = ticketData["ticketTime"]?.ToString();
                        generator.drawTime = ticketData["drawtime"]?.ToString();
                    }

                    // Old values are cleared before the new ones are added, so a previous ticket's
                    // numbers never appear on this print. The clear runs even when ticketData is
                    // absent.
                    generator.ClearBetValues();

                    var drawData = json["drawData"];
                    if (drawData != null && drawData.HasValues)
                    {
                        foreach (var draw in drawData)
                        {
                            string drawNo = draw["drawno"]?.ToString();
                            // A missing drawtotal counts as 0 for that number.
                            float qty = draw["drawtotal"]?.ToObject<float>() ?? 0;
                            Debug.Log($"Draw Item: {drawNo} = {qty}");

                            // Store in dictionary for rendering
                            generator.AddBetValue(drawNo, qty);
                        }
                    }

                    if (isPrinterEnabled)
                    {
                        generator.PrintTicket();
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing ticket detail response: {e.Message}");
            }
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
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data; // ✅ MUST be array, not object or list inside object
        }

        /// <summary>
        /// Shape of the win-result reply for JsonUtility. ProcessWinResult reads it through JObject
        /// instead.
        /// </summary>
        [Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data; // ✅ array again
        }

        /// <summary>
        /// Shape with a success flag and an integer win amount.
        /// </summary>
        [Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }

        /// <summary>
        /// Requests the number the coming spin will land on. It is called from UpdateTimerUI in the
        /// final seconds so that the result is in place before HandleZeroTime spins the wheel.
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

            string url = m_BaseUrl + string.Format(m_WinResult, gameId, adminId);
            StartCoroutine(GetRequest(url, ProcessWinResult));
        }

        /// <summary>
        /// Only the first entry of data is used. When drawno is not numeric, targetAnimation is
        /// left as it was, so the wheel would show the previously set target.
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                var dataArray = response["data"] as JArray;

                Debug.LogError("Win Result JSON: " + json);

                if (dataArray != null && dataArray.Count > 0)
                {
                    string resultDrawNo = dataArray[0]["drawno"]?.ToString();

                    if (int.TryParse(resultDrawNo, out int resultNumber))
                    {
                        // Sets the number the wheel lands on when RotateWheel runs at zero, so
                        // this has to arrive before the countdown ends. "00" parses as 0 but is
                        // its own number.
                        UIManager.Instance.spineRoulleteController.targetAnimation = resultDrawNo == "00" ? resultDrawNo : resultNumber.ToString();

                        Debug.LogError("WIN NUMBER: " + resultNumber);
                    }
                    else
                    {
                        Debug.LogError($"❌ Failed to parse drawno to int. Value: {resultDrawNo}");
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
        /// Requests the open and close times of the next draw. It is called at start and again at
        /// every zero crossing.
        /// </summary>
        public void FetchNextDrawTime()
        {
            string url = m_BaseUrl + m_DrawTime + m_gameId;
            StartCoroutine(GetRequest(url, ProcessNextDrawTime));
        }

        /// <summary>
        /// Shows the first entry's open and close times separated by a space. A missing field
        /// becomes an empty string, so a reply with only an open time still shows it.
        /// </summary>
        void ProcessNextDrawTime(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                var dataArray = response["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    string openTime = dataArray[0]["timeopen"]?.ToString() ?? "";
                    string closeTime = dataArray[0]["timeclose"]?.ToString() ?? "";
                    string resultLine = $"{openTime} {closeTime}";

                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = resultLine;
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ No data found in next draw response.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing next draw JSON: " + e.Message);
            }
        }

        #region CommentCode4Testing

        /// <summary>
        /// Reads the stored user id and hands the balance to the caller through onBalanceReceived.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// A balance that cannot be parsed, or a failed request, gives 0 to the callback, so
        /// callers see an error as a zero balance. The loader is hidden only on success.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var response = JObject.Parse(request.downloadHandler.text);
                // The balance may arrive as a JSON number or a string, and reading it as text
                // handles both before the float parse.
                string balanceStr = response["balance"]?.ToString() ?? "0";
                float balance = float.TryParse(balanceStr, out var bal) ? bal : 0;
                onBalanceReceived?.Invoke(balance);
                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0);
            }
        }

        #endregion

        /// <summary>
        /// Hidden in Start and shown by ShowPopupAndRedirect when the server reports another device
        /// for this user.
        /// </summary>
        public GameObject UserAlreadyLoginPopup;

        #region ClaimCommentFOrTesting

        /// <summary>
        /// Validates input and shows the no-win popup when either id is empty. It then posts the
        /// claim, and a reply with success shows the win popup and refreshes the balance. Any other
        /// reply, including a parse failure, shows its message or a fallback in the no-win popup.
        /// </summary>
        public void OnClaimButtonClicked(string ticketID)
        {
            string ticketid = ticketID;
            string id = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketid) || string.IsNullOrEmpty(id))
            {
                ShowNoWinPopup("Please enter a valid ticket ID and make sure you're logged in.");
                return;
            }

            // Create and send the request
            ClaimBody body = new ClaimBody { ticketid = ticketid, id = id };
            string json = JsonConvert.SerializeObject(body);
            Debug.Log($"📝 Claim JSON Body: {json}");

            string url = m_BaseUrl + m_ClaimUrl;
            StartCoroutine(PostRequest(url, json, (response) =>
            {
                try
                {
                    var responseJson = JObject.Parse(response);

                    const string fallbackMessage = "NO RESPONSE FROM THE SERVER";

                    var messageToken = responseJson["message"];
                    var successToken = responseJson["success"];

                    // A key that is missing or explicitly null falls back to fixed text, so the
                    // popup never shows an empty or "null" message.
                    string message = (messageToken != null && messageToken.Type != JTokenType.Null)
                        ? messageToken.ToString()
                        : fallbackMessage;

                    // A missing or null success key counts as a failed claim.
                    bool success = (successToken != null && successToken.Type != JTokenType.Null)
                        ? successToken.ToObject<bool>()
                        : false;


                    Debug.LogError("Claim Response: " + response);

                    if (success)
                    {
                        ShowWinClaimPopup(message);
                        PlayerData.Instance.SetPlayerBalance(false);
                    }
                    else if (!success && message.Contains("Victor Price Is Not Settled  Please Try After Some Time"))
                    {
                        ShowNoWinPopup(message);
                    }
                    else
                    {
                        ShowNoWinPopup(message); // Use noWinPopup for non-win messages
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + e.Message);
                    ShowNoWinPopup("Failed to process response."); // Use noWinPopup for errors
                }
            }));
        }

        #endregion


        #region MessageDisplay

        /// <summary>
        /// Invoke looks the method up by name after 2 s, so renaming HideWinPopup without changing
        /// this string would leave the popup open.
        /// </summary>
        void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke("HideWinPopup", 2f);
        }

        /// <summary>
        /// Same timed close as the win popup, through HideNoWinPopup by name.
        /// </summary>
        void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);
            Invoke("HideNoWinPopup", 2f);
        }

        /// <summary>
        /// Called through Invoke. Closing also refreshes the balance and history, so a settled
        /// claim appears straight away.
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

        #endregion

        /// <summary>
        /// Requests the draw time and number for this user and game. Unlike the other fetches, it
        /// sends the request even when the ids are empty.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        /// <summary>
        /// Shows the drawn number and the draw's open and close times. When data is not a JSON
        /// object, the cast gives null and the field reads throw, which the catch logs, leaving the
        /// UI as it was.
        /// </summary>
        void ProcessDrawBalance(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var data = response["data"] as JObject;
                    string timeopen = data["timeopen"]?.ToString();
                    string timeclose = data["timeclose"]?.ToString();
                    string drawno = data["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeopen}, TimeClose: {timeclose}, DrawNo: {drawno}");

                    if (UIManager.Instance.m_WinNumber != null)
                    {
                        UIManager.Instance.m_WinNumber.text = drawno;
                    }

                    UIManager.Instance.m_WinNumber.text = drawno;

                    if (UIManager.Instance.m_WinDrawTime != null)
                    {
                        UIManager.Instance.m_WinDrawTime.text = $"{timeopen} {timeclose}";
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
        }

        /// <summary>
        /// Makes CheckPreviousWinnValue run only on the first successful temp-win reply in the
        /// app's lifetime, not on each fetch.
        /// </summary>
        private bool isPrevChecked = false;

        #region Temporary win

        /// <summary>
        /// With user "U1" and game "G1", the URL ends in "tempwinamount?id=U1&amp;gameId=G1". An
        /// empty stored user id stops the request.
        /// </summary>
        public void FetchTempWinAmount()
        {
            Debug.LogError("❌ AMT.");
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
        /// The amounts are stored only when success is true, so a failed reply keeps the previous
        /// round's values. Missing amount keys read as 0.
        /// </summary>
        void ProcessTempWinAmount(string json)
        {
            try
            {
                var response = JObject.Parse(json);

                bool success = response["success"]?.ToObject<bool>() ?? false;
                float winamount = response["winamount"]?.ToObject<float>() ?? 0;
                float playamount = response["playamount"]?.ToObject<float>() ?? 0;

                if (success)
                {
                    Debug.LogError($"Win Amount: {winamount}, Play Amount: {playamount}");
                    m_winAmount = winamount;
                    m_playAmount = playamount;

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
        /// Returns the amount cached by the last successful temp-win reply, or 0 before one
        /// arrives.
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
        /// The claim is sent as a GET with the user and game in the query. On success,
        /// ProcessClaimTempWinAmount refreshes the balance.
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

            Debug.LogError("Claiming temp win amount from: " + url);
            StartCoroutine(GetRequest(url, ProcessClaimTempWinAmount));
        }

        /// <summary>
        /// Only a success triggers the balance refresh. Failures are logged with the server's
        /// message or a default.
        /// </summary>
        void ProcessClaimTempWinAmount(string json)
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

        #endregion

        /// <summary>
        /// Refreshes the balance and the history panel, for example after a claim popup closes.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// The popup opens before the request, and its 2 s auto-close is scheduled only after a
        /// successful reply.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;

            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        /// <summary>
        /// Fills the ticket popup from data, skipping any UI field that is unassigned. The game
        /// shown is this handler's m_gameId, not a value from the reply.
        /// </summary>
        void ProcessTicketDetails(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);
                    var data = response["data"];
                    string ticketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();
                    string boosterLabel = data["booster"]?.ToString();

                    // Set values to UI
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
                        m_PlayedAmount.text = playPoints;
                    }

                    if (m_WonAmount != null)
                    {
                        m_WonAmount.text = winPoints;
                    }

                    if (m_TicketDetailResult != null)
                    {
                        m_TicketDetailResult.text = drawNo;
                    }

                    // Close popup after 2 seconds
                    Invoke("DisableDetailPop", 2f);
                }
                else
                {
                    string message = response["message"]?.ToString() ?? "Unknown error";
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + message);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing ticket details: " + e.Message);
            }
        }

        /// <summary>
        /// Called by name through Invoke two seconds after the details are shown.
        /// </summary>
        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        private string localDeviceId;
        private Coroutine checkDeviceCoroutine;

        /// <summary>
        /// The stored handle makes this idempotent, so at most one poller runs even though
        /// StartGame calls it on every resume.
        /// </summary>
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
            {
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
            }
        }

        /// <summary>
        /// Polls the device id on record for the user. The yield on the nested coroutine waits for
        /// each request to finish, so the period is the request time plus 2 s. An empty server id
        /// is ignored, and only a non-empty id that differs from this device starts the redirect.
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
                        var json = JObject.Parse(response);
                        bool status = json["status"]?.ToObject<bool>() ?? false;
                        string deviceIdFromApi = json["deviceId"]?.ToString() ?? "";

                        if (!string.IsNullOrEmpty(deviceIdFromApi) && deviceIdFromApi != localDeviceId)
                        {
                            StartCoroutine(ShowPopupAndRedirect());
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("❌ Error parsing CheckDeviceId response: " + e.Message);
                    }
                }));

                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// Shows the popup for 2 seconds so the user can read it, then loads the Login scene.
        /// </summary>
        private IEnumerator ShowPopupAndRedirect()
        {
            // Show the popup
            if (UserAlreadyLoginPopup != null)
            {
                UserAlreadyLoginPopup.SetActive(true);
            }

            // Wait 2 seconds, showing the popup
            yield return new WaitForSeconds(2f);

            // Then redirect to login scene
            SceneManager.LoadScene("Login");
        }

        #region PreviousBetAPI

        /// <summary>
        /// Shared POST helper. It sends the body as raw UTF-8 JSON with a matching content type.
        /// The callback runs only on success, and failures are logged without calling it.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (var www = new UnityWebRequest(url, "POST"))
            {
                byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(jsonBody);

                www.uploadHandler = new UploadHandlerRaw(jsonToSend);
                www.downloadHandler = new DownloadHandlerBuffer();

                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    callback?.Invoke(www.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("POST Error: " + www.error);
                }
            }
        }

        /// <summary>
        /// Shows the loader and clears placed bets before asking for the saved ones, so restored
        /// bets do not stack on top of bets already on the table.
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
            Debug.Log($"📥 Fetching previous bets from: {url}");
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }

        /// <summary>
        /// Restores saved bets onto the table. data is an object keyed by bet label, for example
        /// "7-18-21", and each key maps to an array of entries. Quantities are summed per label,
        /// rounded and matched to a button. Empty or null data re-enables betting only when more
        /// than 10 s remain, the same line at which UpdateTimerUI locks bets.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                Debug.LogError(".......Previous Bet Data: " + json);

                var response = JObject.Parse(json);
                // The nullable negation returns early both when success is false and when the key
                // is missing.
                if (!response["success"]?.Value<bool>() ?? true)
                {
                    Debug.LogWarning("⚠️ No previous bet data found.");
                    return;
                }

                var dataToken = response["data"];
                if (dataToken == null || dataToken.Type == JTokenType.Null)
                {
                    Debug.LogError("NO DATA ❕ The data is null.");
                    if (currentTime > 10)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }

                    return;
                }

                var dataObject = dataToken as JObject;
                if (dataObject == null || dataObject.Count == 0)
                {
                    Debug.LogError("NO DATA ❕ The data array is empty.");
                    if (currentTime > 10)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }

                    return;
                }

                // Any saved bet locks the bet buttons for the rest of this round.
                UIManager.Instance.SetButtonInteractable(false);

                bool hasCheckedWinningNumber = false;

                foreach (var group in dataObject)
                {
                    string labelKey = group.Key; // e.g., "7-18-21"
                    float totalQty = 0f;

                    var betArray = group.Value as JArray;
                    if (betArray != null)
                    {
                        foreach (var bet in betArray)
                        {
                            float qty = bet["sumDrawQty"]?.Value<float>() ?? 0f;
                            totalQty += qty;
                            // Only the very first entry across all labels is checked for
                            // resultDrawno, so at most one win glow is set per load.
                            if (!hasCheckedWinningNumber)
                            {
                                string checkWinImage = bet["resultDrawno"]?.ToString();
                                Debug.LogError($"Prev Checkl: {checkWinImage}");
                                if (!string.IsNullOrEmpty(checkWinImage))
                                {
                                    UIManager.Instance.SetWinGlow(checkWinImage);
                                }

                                hasCheckedWinningNumber = true;
                            }
                        }

                        // Rounds the sum to cents: 0.1 + 0.2 gives 0.30000001 in float, which
                        // becomes 0.3 here.
                        totalQty = Mathf.Round(totalQty * 100f) / 100f;

                        if (totalQty > 0)
                        {
                            Debug.LogError($"Label: {labelKey} | Qty: {totalQty}");
                            // testBetKey carries the label into TestAddBetFromKey, so it has to be
                            // set before that call.
                            testBetKey = labelKey;
                            TestAddBetFromKey(totalQty);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing previous bet data: {e.Message}");
            }
        }

        #endregion

        /// <summary>
        /// Holds the current label between ProcessPreviousBetData and TestAddBetFromKey.
        /// </summary>
        [Header("Test Matching Bet")] private string testBetKey = "";

        /// <summary>
        /// Finds the bet button whose numbers equal the label's numbers and gives it the amount.
        /// Labels are split on '-', and "00" becomes "37", matching how buttons store double zero.
        /// Both lists are sorted as strings and compared item by item, so order does not matter but
        /// duplicates do. For example, "18-7-21" matches a button holding 7, 18 and 21. Only the
        /// first match is updated.
        /// </summary>
        public void TestAddBetFromKey(float amount)
        {
            if (string.IsNullOrEmpty(testBetKey))
            {
                Debug.LogWarning("⚠️ testBetKey is empty or null.");
                return;
            }

            string[] parts = testBetKey.Split('-');
            List<string> keyList = new List<string>();

            foreach (var part in parts)
            {
                string clean = part.Trim();
                if (string.IsNullOrEmpty(clean)) continue;

                if (clean == "00")
                    clean = "37";

                keyList.Add(clean);
            }

            bool matched = false;
            foreach (Button btn in UIManager.Instance.m_BetableButtons)
            {
                var betAmt = btn.GetComponent<BetAmount>();
                if (betAmt == null || betAmt.BetValues.Count == 0) continue;

                // Convert BetAmount to sorted list of values for comparison
                List<string> buttonKeys = new List<string>();
                foreach (float val in betAmt.BetValues)
                {
                    // Values close to 37 map to "37" and the rest are truncated to integers, which
                    // gives the same text form the label uses.
                    string key = Mathf.Approximately(val, 37f) ? "37" : ((int)val).ToString();
                    buttonKeys.Add(key);
                }

                var sorted1 = new List<string>(keyList);
                var sorted2 = new List<string>(buttonKeys);
                sorted1.Sort();
                sorted2.Sort();

                // Lists of different lengths cannot match, so the item-by-item comparison runs
                // only when the counts agree.
                if (sorted1.Count == sorted2.Count)
                {
                    bool allMatch = true;
                    for (int i = 0; i < sorted1.Count; i++)
                    {
                        if (sorted1[i] != sorted2[i])
                        {
                            allMatch = false;
                            break;
                        }
                    }

                    if (allMatch)
                    {
                        BetManager.Instance.SetPreviousBetData(betAmt, amount);
                        matched = true;
                        break;
                    }
                }
            }

            if (!matched)
            {
                Debug.LogWarning("❌ No matching button found for key (including duplicates): " + string.Join("-", keyList));
            }
        }
    }
}
