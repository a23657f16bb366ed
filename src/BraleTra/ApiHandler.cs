/*
 * Runs one table of a timed draw game against an HTTP backend: it resolves the base URL once,
 * keeps a per-frame countdown anchored to a time the server reports, and around each round fetches
 * draw times, history, the win result, balances and pending win amounts. StartGame is the entry
 * point, run from Start and again when the app resumes; it fires independent GET coroutines whose
 * callbacks write into the UIManager, BetManager, GameHistoryHandler and PlayerData singletons.
 * Once-per-round flags inside the countdown decide when betting closes, when the win result is
 * requested and when the wheel spins. Bet creation posts JSON and, when printing is enabled,
 * fetches the ticket back into the shared barcodeGenerator before printing it. A background loop
 * polls the device id the server holds for the user and sends the terminal to the login scene when
 * it differs from this device.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

namespace BraleTra
{
    /// <summary>
    /// Scene singleton reached through Instance. Start dereferences m_CurrentDate_Top, m_UserName,
    /// the popups and Loader without null checks, so those inspector references must be assigned
    /// before the scene runs.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake; only its baseUrl is read, to set m_BaseUrl.
        /// </summary>
        ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every request path below. Awake replaces it with ApiConfig.baseUrl when that
        /// asset loads; otherwise the inspector value stays in use.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Seconds left in the current round, recomputed every frame by SyncedCountdown and clamped
        /// so it never goes below 0.
        /// </summary>
        public float currentTime;
        /// <summary>
        /// The game id is appended directly after "gameId=" with no escaping.
        /// </summary>
        string m_Timer = "/api/app/gettimer?gameId=";
        public Image timerFillerImage;
        /// <summary>
        /// Full round length in seconds, taken from totalTimer. It is the value the countdown
        /// restarts from, the threshold for resetting the per-round flags, and the denominator of
        /// the fill ratio.
        /// </summary>
        private float maxTime;
        /// <summary>
        /// Set by the first Awake; any later copy destroys its own GameObject.
        /// </summary>
        public static ApiHandler Instance { get; private set; }
        string m_CreateNormalBet = "/api/app/createbetnew";
        /// <summary>
        /// {0} is the game id and {1} the admin id, matching the argument order in GetTimeId.
        /// </summary>
        string m_CurrentTimeId = "/api/app/nextdrawnew?gameId={0}&adminId={1}";
        string m_CreateAdvanceBet = "/api/app/createbetlottory";
        string m_Balance = "/api/app/getBalance?id=";
        string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit={2}";
        /// <summary>
        /// Unlike the win result and draw time paths, the admin id comes first here ({0}) and the
        /// game id second; the row count is fixed at 50.
        /// </summary>
        string m_LastResultsGrid = "/api/app/gridresults?adminId={0}&gameId={1}&limit=50";
        /// <summary>
        /// Filled as gameId then adminId by FetchWinResult.
        /// </summary>
        string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        string m_ClaimUrl = "/api/app/claim";

        string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        /// <summary>
        /// The user id is appended after "id=" and FetchTempWinAmount adds "&amp;gameId=" itself.
        /// </summary>
        string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        /// <summary>
        /// The user id is appended raw; the response's deviceId is compared with localDeviceId.
        /// </summary>
        string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";



        /// <summary>
        /// Filled as gameId then adminId; the response is read under the "nextdraw" key.
        /// </summary>
        string m_NextDrawTime = "/api/app/gamenextdraw?gameId={0}&adminId={1}";
        /// <summary>
        /// Filled as gameId then adminId; the response is read under the "currentdraw" key.
        /// </summary>
        string m_CurrentTime = "/api/app/gamecurrentdraw?gameId={0}&adminId={1}";
        /// <summary>
        /// Filled as userId then gameId by FetchDrawBalance.
        /// </summary>
        string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";

        public TextMeshProUGUI m_NextDrawTimeText;
        public TextMeshProUGUI m_CurrentDrawTimeText;
        public TextMeshProUGUI m_CurrentDate_Top;
        public TextMeshProUGUI m_GameIdText;
        public TextMeshProUGUI m_GameIdTextTop;
        public TextMeshProUGUI m_UserName;
        public string m_gameId;

        /// <summary>
        /// Handle to the running SyncedCountdown, kept so the old countdown can be stopped before a
        /// new one starts; without it two loops would both drive the timer and the round flags.
        /// </summary>
        Coroutine timerCoroutine;
        /// <summary>
        /// Once-per-round flag: set when the countdown reaches 11 seconds and bets are closed,
        /// cleared when the next round begins.
        /// </summary>
        bool noMoreBetsCalled;
        [HideInInspector] public float playerBalance;

        /// <summary>
        /// Seconds the server reported as remaining, or maxTime after a round restart; the
        /// countdown subtracts elapsed real time from it.
        /// </summary>
        float serverStartTime;
        /// <summary>
        /// Time.realtimeSinceStartup taken when serverStartTime was set. Real time is used, so
        /// Time.timeScale does not slow the countdown.
        /// </summary>
        float localStartTimestamp;
        bool timerRunning;
        /// <summary>
        /// Last winamount and playamount from a successful temp-win response; both stay 0 until the
        /// first success.
        /// </summary>
        float m_winAmount;
        float m_playAmount;
        public TextMeshProUGUI noWinMessageText;
        [Header("No Win Claim Popup")]
        public GameObject noWinPopup;

        public TextMeshProUGUI winClaimMessageText;
        [Header("Claim")]
        public GameObject winClaimPopup;
        /// <summary>
        /// Set once the win result has been requested inside the 3–4 second window, so the request
        /// goes out once per round.
        /// </summary>
        bool hasFetchedWinResult = false;
        /// <summary>
        /// Lets the wheel's starting number be set from history just once per component lifetime,
        /// not on every history refresh.
        /// </summary>
        bool isPrevValuseSet = false;
        /// <summary>
        /// Lets UIManager.CheckPreviousWinnValue run only after the first successful temp-win
        /// response.
        /// </summary>
        bool isPrevChecked = false;

        [Header("Ticket Details")]

        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public TextMeshProUGUI m_TicketDetailResult;

        public GameObject m_PopUp;

        [Header("Repeint View Bet UI")]
        public bool ViewBet;
        public Button m_CloseViewBUtton;
        public GameObject viewBetPanel;
        public Transform viewBetParent;
        public GameObject viewDataPrefab;
        public GameObject Loader;



        /// <summary>
        /// This device's id, cached in Awake and compared with the id the server returns in the
        /// device check loop.
        /// </summary>
        string localDeviceId = "";
        /// <summary>
        /// Set when HandleZeroTime has run for this round, so the wheel spins once per round.
        /// </summary>
        bool zeroTimeCalled = false;
        /// <summary>
        /// Paired flags that show the loading object once between 10 and 4 seconds and hide it once
        /// at 4 seconds or less.
        /// </summary>
        bool printObjectShown = false;
        bool printObjectHidden = false;
        public GameObject UserAlreadyLoginPopup;

        [Header("History Scroll")]
        public ScrollRect historyScrollRect;


        [Header("Printer")]
        public bool isPrinterEnabled;

        /// <summary>
        /// Request body for an advance bet, serialized with JsonConvert, so field names become JSON
        /// keys unchanged and null lists are written as null.
        /// </summary>
        [System.Serializable]
        public class AdvanceBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public List<string> advanceDraws;   // List of advance draw IDs
            public List<AdvanceDrawItemData> draws;
        }

        /// <summary>
        /// One draw line of an advance bet; CreateAdvanceBet copies it field by field from a
        /// SimpleDraw.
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
        /// One previous-bet entry; ProcessPreviousBets builds these only for entries that have a
        /// draw number and a quantity above 0.
        /// </summary>
        [System.Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }

        /// <summary>
        /// Claim POST body; ticketid carries the ticket and id carries the user id from
        /// PlayerPrefs.
        /// </summary>
        [System.Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }


        /// <summary>
        /// Timer response read with JsonUtility. time is expected as "mm:ss" remaining in the round
        /// and totalTimer as the full round length in seconds.
        /// </summary>
        [System.Serializable]
        private class TimeApiResponse
        {
            public string time;
            public float totalTimer;
            public string gameId;
            public string type;
        }

        /// <summary>
        /// One bet line. drawno values "1" to "12" map onto the ticket's twelve bet slots;
        /// drawtotal is truncated to int when it is copied onto the ticket.
        /// </summary>
        [System.Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public float qty;
            public float drawtotal;
            public string label;
        }

        /// <summary>
        /// Normal bet body, serialized with JsonUtility, which writes the public fields of
        /// serializable classes, including the nested SimpleDraw list.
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
            public string timeopen;
            public string timeclose;
        }
        /// <summary>
        /// Read with JsonConvert; data matches a JSON array of arrays of draw rows.
        /// </summary>
        [System.Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public List<List<DrawData>> data; // Nested list!
        }

        /// <summary>
        /// One history row. date is passed to DateTime.Parse for sorting, so every row that has a
        /// draw number also needs a parseable date.
        /// </summary>
        [System.Serializable]
        public class DrawData
        {
            public string timeopen;
            public string timeclose;
            public string date;
            public string drawno;
            public int booster;
            public int randomvalue;
        }

        /// <summary>
        /// Keeps the first instance and configures it; a second ApiHandler in the scene removes its
        /// whole GameObject rather than replacing Instance.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // Looks for an asset named "ApiConfig" in a Resources folder; on failure only an
                // error is logged and the inspector base URL stays in use.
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

                // Cached once so each device check compares against the same value.
                localDeviceId = SystemInfo.deviceUniqueIdentifier;


            }
            else
            {
                // Destroys the duplicate's whole GameObject, including any other components on it.
                Destroy(gameObject);
            }
        }


        private void Start()
        {

            // Shows the local date as day-month-year with two-digit day and month and a four-digit
            // year.
            m_CurrentDate_Top.text = System.DateTime.Now.ToString("dd-MM-yyyy");
            // Read from PlayerPrefs; an unset key gives an empty string, so the label then ends
            // after the dash.
            m_UserName.text = "Terminal ID - " + PlayerPrefs.GetString("username");

            // All popups start hidden; each is shown only by its own handler later in this class.
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);

            m_GameIdText.text = m_gameId;
            m_GameIdTextTop.text = m_gameId;

            if (viewBetPanel != null)
            {
                viewBetPanel.SetActive(false);
            }
            if (m_CloseViewBUtton != null)
            {
                // Closing the view-bet panel only hides it; its rows are destroyed the next time
                // FetchAndPrintTicketDetails fills it.
                m_CloseViewBUtton.onClick.AddListener(() =>
                {
                    viewBetPanel.SetActive(false);
                });
            }

            // Starts the first round sync after the UI has been reset.
            StartGame();
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and false when it
        /// returns.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.LogError("App paused. Disconnecting...");
                // On pause, the current unplaced bets are cleared without refunding their coins.
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            else
            {
                Debug.LogError("App resumed. Re-fetching timer...");

                // Stop any old coroutine and start fresh
                if (timerCoroutine != null)
                {
                    // Stops the old countdown before StartGame asks for a fresh server time;
                    // ProcessTimeResponse stops it again if a new one is already running.
                    StopCoroutine(timerCoroutine);
                }

                // The device check loop is not duplicated here, because StartDeviceCheckLoop
                // starts it only when no loop handle exists.
                StartGame(); // This will re-trigger sync and coroutine
            }
        }

        /// <summary>
        /// Starts the round sync; every call below only launches a coroutine, so their responses
        /// can arrive in any order. Loader is shown here, and in this class it is hidden only by a
        /// successful GetUserPointsBalance.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            // Safe to repeat: StartDeviceCheckLoop starts a loop only when none is running.
            StartDeviceCheckLoop();

            // The pending win amount is requested whichever value isPrinterEnabled holds.
            if (!isPrinterEnabled)
            {
                FetchTempWinAmount();
            }
            else
            {
                FetchTempWinAmount();
            }
        }

        /// <summary>
        /// Requests the remaining time for m_gameId; ProcessTimeResponse starts the countdown from
        /// the reply.
        /// </summary>
        public void GetTimer()
        {

            string url = m_BaseUrl + m_Timer + m_gameId;

            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Takes the remaining time and round length from the server and restarts SyncedCountdown
        /// from them. A reply with an empty time is ignored, and a bad format leaves any running
        /// countdown untouched.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse timeResponse = JsonUtility.FromJson<TimeApiResponse>(json);
                if (timeResponse != null && !string.IsNullOrEmpty(timeResponse.time))
                {
                    maxTime = timeResponse.totalTimer;

                    // Only minutes and seconds are accepted: "01:45" becomes 105 seconds, while a
                    // value with hours or without the colon fails and is logged.
                    if (System.TimeSpan.TryParseExact(timeResponse.time, "mm\\:ss", null, out System.TimeSpan parsedTime))
                    {
                        serverStartTime = (float)parsedTime.TotalSeconds;
                        // The local anchor is taken when the reply is processed, so request
                        // latency is not subtracted from the server time.
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        // Stopping before starting keeps a single countdown, so the once-per-round
                        // flags are not advanced twice per frame.
                        if (timerCoroutine != null)
                        {
                            StopCoroutine(timerCoroutine);
                        }

                        timerCoroutine = StartCoroutine(SyncedCountdown());
                    }
                    else
                    {
                        Debug.LogError("❌ Invalid time format: " + timeResponse.time);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ JSON Parse Error: " + e.Message);
            }
        }

        /// <summary>
        /// Each frame, remaining time is the server value minus real time elapsed since the anchor.
        /// Example: server reports 45 s, 10 s later currentTime is 35. Once it reaches 2 s or less,
        /// the round ends locally and the countdown restarts from maxTime without asking the server
        /// again.
        /// </summary>
        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float realElapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - realElapsed);
                UpdateTimerUI(currentTime);

                // The round ends at 2 s rather than 0. With a 45 s start, HandleZeroTime fires
                // about 43 s after the anchor, and zeroTimeCalled stops it from firing again on
                // the next frames.
                if (currentTime <= 2 && !zeroTimeCalled)
                {
                    HandleZeroTime();
                    zeroTimeCalled = true;


                    // Restarts locally: with maxTime 120 the next frame shows about 120 s, which
                    // also puts time at or above maxTime - 1 in UpdateTimerUI and resets all round
                    // flags, zeroTimeCalled included.
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }
                // The loop runs once per rendered frame until timerRunning is false or the
                // coroutine is stopped.
                yield return null; // update per frame
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Applies the round schedule to the remaining seconds. From 11 s betting closes, from 10 s
        /// to 4 s the loading object is shown, from 4 s it is hidden, between 4 s and 3 s the win
        /// result is requested, and within the first second of a new round every flag is reset.
        /// Each step is guarded by its flag, so it runs once per round even though this runs every
        /// frame.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                System.TimeSpan t = System.TimeSpan.FromSeconds(time);
                // Formats as hours:minutes:seconds, so 90 s shows "00:01:30". The label is written
                // only when the text differs, so in practice only once per second.
                string formatted = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
                if (UIManager.Instance.m_TimerText.text != formatted)
                {
                    UIManager.Instance.m_TimerText.text = formatted;
                }
            }
            // At 11 s or less, bets not yet placed are cleared without a refund, the line totals
            // are blanked and the bet buttons are disabled until UIManager enables them again.
            if (time <= 11 && !noMoreBetsCalled)
            {
                print("No Autoo Called");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                BetManager.Instance.ClearAllLineTotalText();
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;
            }
            // The upper bound 4 keeps this from re-showing the object after it has been hidden;
            // showing it also re-arms the hide step.
            if (time <= 10 && time > 4 && !printObjectShown)
            {
                UIManager.Instance.LoadingObject.SetActive(true);
                printObjectShown = true;
                printObjectHidden = false;
            }

            if (time <= 4 && !printObjectHidden)
            {
                UIManager.Instance.LoadingObject.SetActive(false);
                printObjectHidden = true;
            }

            // A one-second window, hit by any frame rate above one frame per second. The win
            // result therefore arrives shortly before HandleZeroTime spins the wheel at 2 s.
            // Without printing, the pending win amount is refreshed too.
            if (time > 3 && time <= 4 && !hasFetchedWinResult)
            {
                FetchWinResult();

                if (!isPrinterEnabled)
                {
                    FetchTempWinAmount();
                }
                hasFetchedWinResult = true;
            }
            // With maxTime 120, any frame showing 119 s or more counts as a new round. A sync that
            // starts further into a round keeps the flags it already had.
            if (time >= maxTime - 1)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
                zeroTimeCalled = false;
                printObjectShown = false;
                printObjectHidden = false;
            }
            if (timerFillerImage != null)
            {
                // The fill shows the elapsed share of the round: maxTime 120 and 90 s left give
                // (120 - 90) / 120 = 0.25.
                float fillAmount = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fillAmount;
            }
        }

        /// <summary>
        /// Round end: shows the remaining seconds as a whole number, spins the wheel and refreshes
        /// the current and next draw times. Nothing happens when UIManager has no instance.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                // Shows, for example, "2" for one frame; the next UpdateTimerUI call replaces it
                // with the restarted hours:minutes:seconds text.
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");

                UIManager.Instance.RotateWheel();
                FetchNextDrawTime();
            }
        }

        /// <summary>
        /// Shared GET helper; the request is disposed when the using block ends.
        /// </summary>
        IEnumerator GetRequest(string url, System.Action<string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    // The callback runs only on success. On a network or HTTP error it only logs,
                    // so callers that wait on the callback get no result at all.
                    callback?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.Log("Url : " + url);
                    Debug.LogError($"GET Error: {request.error}");
                }
            }
        }

        #region Fetch Latest Results
        /// <summary>
        /// Reloads the draw history grid; nothing is requested when the admin id in PlayerPrefs or
        /// m_gameId is empty.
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

            // Fills the grid path with the admin id first and the game id second.
            string url = m_BaseUrl + string.Format(m_LastResultsGrid, adminId, gameId);
            StartCoroutine(GetRequest(url, ProcessGameHistory));
        }

        /// <summary>
        /// Flattens the nested rows, drops rows without a draw number, sorts them by date and
        /// rebuilds the history list from scratch, then scrolls it to the bottom. An empty or
        /// unsuccessful response leaves the current history as it is.
        /// </summary>
        void ProcessGameHistory(string json)
        {
            try
            {
                var response = JsonConvert.DeserializeObject<DrawResultResponse>(json);

                if (response == null || !response.success || response.data == null || response.data.Count == 0)
                {
                    Debug.LogWarning("⚠ No draw history found.");
                    return;
                }

                // Flatten nested list and filter invalid entries
                List<DrawData> flattened = new List<DrawData>();

                foreach (var sublist in response.data)
                {
                    // Null inner lists are skipped rather than failing the whole response.
                    if (sublist == null) continue;

                    foreach (var drawData in sublist)
                    {
                        // Rows without a drawno are dropped, so only draws with a result reach the
                        // history list.
                        if (drawData != null && !string.IsNullOrEmpty(drawData.drawno))
                        {
                            flattened.Add(drawData);
                        }
                    }
                }

                if (flattened.Count == 0)
                {
                    Debug.LogWarning("⚠ No valid draw data after flattening.");
                    return;
                }

                // Sort by date
                flattened = flattened.OrderBy(d => System.DateTime.Parse(d.date)).ToList();

                // After the ascending date sort the last row is the newest draw. A row whose date
                // is missing or does not parse throws during the sort; the catch logs it and the
                // old history stays on screen, since clearing happens later.
                var latest = flattened[flattened.Count - 1];
                Debug.Log(
                    $"Latest Draw => DrawNo: {latest.drawno}, TimeOpen: {latest.timeopen}, TimeClose: {latest.timeclose}, " +
                    $"Booster: {latest.booster}");

                // The wheel's starting number is set from history once; later refreshes leave it
                // alone, and a draw number that is not an integer leaves the flag unset so a later
                // refresh tries again.
                if (!isPrevValuseSet)
                {
                    if (int.TryParse(latest.drawno, out int result))
                    {
                        UIManager.Instance.m_WinAnimation.SetInitialResult(result);
                        isPrevValuseSet = true;
                    }
                }

                // ✅ Clear all previous history items
                GameHistoryHandler.Instance.ClearAllData();

                // Display each item
                foreach (var drawData in flattened)
                {
                    // The list was cleared just before this loop, so each refresh replaces the
                    // rows instead of adding to them; rows are added oldest first.
                    GameHistoryHandler.Instance.AddHistoryItem(
                        drawData.drawno,
                        drawData.timeopen,
                        drawData.timeclose,
                        drawData.booster
                    );
                }

                // Scrolling waits a frame so the newly added rows have been laid out.
                StartCoroutine(ScrollAfterFrame());

            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing draw result JSON: " + e);
            }
        }

        /// <summary>
        /// Yields one frame so the layout pass can size the new history rows before the scroll
        /// position is set.
        /// </summary>
        IEnumerator ScrollAfterFrame()
        {
            // Wait 1 frame for layout rebuild
            yield return null;

            ScrollToBottom();
        }

        void ScrollToBottom()
        {
            if (historyScrollRect == null)
                return;

            // Forces pending canvas layout so the content height is current before the scroll is
            // set.
            Canvas.ForceUpdateCanvases();

            historyScrollRect.verticalNormalizedPosition = 0f; //Scroll to bottom most
        }

        #endregion

        #region Get-TimeId
        /// <summary>
        /// Asks for the next draw's time id and hands it to onTimeIdReceived, or null when the
        /// reply has none or cannot be parsed. If the GET itself fails, the callback is not called
        /// at all.
        /// </summary>
        public void GetTimeId(System.Action<string> onTimeIdReceived)
        {
            string adminId = PlayerPrefs.GetString("admin_id");

            // With game "5" and admin "A1" the query reads gameId=5&adminId=A1. The base URL is
            // part of the format string here.
            string url = string.Format(m_BaseUrl + m_CurrentTimeId, m_gameId, adminId);


            Debug.LogError("Fetching Time Id from: " + url);

            StartCoroutine(GetRequest(url,
                (json) => ProcessTimeIdResponse(json, onTimeIdReceived)
            ));
        }

        /// <summary>
        /// Reads the "_id" of the first element of the "nextrdraw" array; any parse error or
        /// missing id gives the callback null.
        /// </summary>
        private void ProcessTimeIdResponse(string json, System.Action<string> callback)
        {
            try
            {
                var root = JObject.Parse(json);

                // The key is read exactly as "nextrdraw"; a missing key or an empty array falls
                // through to the null result.
                if (root["nextrdraw"] is JArray tickets && tickets.Count > 0)
                {
                    string id = tickets[0]["_id"]?.ToString();
                    if (!string.IsNullOrEmpty(id))
                    {
                        callback?.Invoke(id);
                        return;
                    }
                }

                Debug.LogError("TimeId not found");
                callback?.Invoke(null);
            }
            catch (System.Exception e)
            {
                Debug.LogError(" GetTimeId Parse Error: " + e.Message);
                callback?.Invoke(null);
            }
        }
        #endregion

        #region Create Normal Bet
        /// <summary>
        /// Posts a normal bet once the next draw's time id is known, so no bet is sent when the
        /// time id request fails. With printing enabled, the response's first ticket id is fetched
        /// back and printed, and the ticket's twelve slots are prefilled from the sent draws.
        /// </summary>
        public void CreateNormalBet(string totalBet, List<SimpleDraw> draws)
        {
            GetTimeId(timeId =>
            {
                // A null or empty time id ends the flow here, so no bet is posted.
                if (string.IsNullOrEmpty(timeId))
                {
                    Debug.LogError("Cannot create bet: TimeId missing");
                    return;
                }

                var body = new CreateBetBody
                {
                    userId = PlayerPrefs.GetString("user_id"),
                    adminId = PlayerPrefs.GetString("admin_id"),
                    gameId = m_gameId,
                    timeid = timeId,
                    draws = draws
                };

                // JsonUtility is used here, unlike CreateAdvanceBet, so this body follows Unity's
                // field serialization rules.
                string json = JsonUtility.ToJson(body);
                string url = m_BaseUrl + m_CreateNormalBet;

                Debug.LogError($"CreateNormalBet POST URL: {url} | BODY: {json}");

                // The callback runs only when the POST succeeds; a failed post only logs.
                StartCoroutine(PostRequest(url, json, (response) =>
                {
                    Debug.Log($"CreateNormalBet Response: {response}");

                    // Without printing, the response is logged and the ticket is neither parsed
                    // nor filled.
                    if (!isPrinterEnabled)
                        return;

                    // Handle ticket ID and print logic
                    try
                    {
                        var root = JObject.Parse(response);
                        // Only the first entry of ticketData is used for a normal bet.
                        if (root["ticketData"] is JArray ticketDataArray && ticketDataArray.Count > 0)
                        {
                            JObject firstTicket = ticketDataArray[0] as JObject;

                            // Get ticket ID
                            string ticketId = firstTicket?["ticketid"]?.ToString();
                            string playPoints = firstTicket?["playpoints"]?.ToString();

                            if (!string.IsNullOrEmpty(ticketId))
                            {
                                Debug.Log($"Ticket ID: {ticketId}");

                                // The barcode text is set right away, before the detailed ticket
                                // arrives.
                                UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
                                string userId = PlayerPrefs.GetString("user_id");
                                // The coroutine runs only up to its web request before returning,
                                // so the prefill below happens first and the server's values
                                // overwrite it later.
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
                    catch (System.Exception e)
                    {
                        Debug.LogError($" Error parsing CreateNormalBet response: {e.Message}");
                    }

                    // The draws are read back from the JSON that was sent. This block runs even
                    // when parsing the response failed above.
                    var sentBet = JsonUtility.FromJson<CreateBetBody>(json);
                    var ticket = UIManager.Instance.barcodeGenerator;

                    foreach (var draw in sentBet.draws)
                    {
                        // The float total is truncated to an int, so 25.9 becomes 25. Draw numbers
                        // outside "1" to "12" match no case and are ignored.
                        float betValue = draw.drawtotal;

                        switch (draw.drawno)
                        {
                            case "1": ticket.m_BetValue1 = (int)betValue; break;
                            case "2": ticket.m_BetValue2 = (int)betValue; break;
                            case "3": ticket.m_BetValue3 = (int)betValue; break;
                            case "4": ticket.m_BetValue4 = (int)betValue; break;
                            case "5": ticket.m_BetValue5 = (int)betValue; break;
                            case "6": ticket.m_BetValue6 = (int)betValue; break;
                            case "7": ticket.m_BetValue7 = (int)betValue; break;
                            case "8": ticket.m_BetValue8 = (int)betValue; break;
                            case "9": ticket.m_BetValue9 = (int)betValue; break;
                            case "10": ticket.m_BetValue10 = (int)betValue; break;
                            case "11": ticket.m_BetValue11 = (int)betValue; break;
                            case "12": ticket.m_BetValue12 = (int)betValue; break;
                        }
                    }

                    // Refreshes the ticket view with the prefilled values.
                    ticket.UpdateTicketItems();

                }));
            });
        }

        #endregion

        #region Create-Advance Bet
        /// <summary>
        /// Posts the same bet lines for every advance draw selected on the advance panel. With
        /// printing enabled, each ticket returned is fetched and printed, and the panel's
        /// selections are cleared.
        /// </summary>
        public void CreateAdvanceBet(string totalBet, List<ApiHandler.SimpleDraw> normalDraws)
        {
            Debug.LogError("Advance Draw API Called");
            // Step 1: Collect all selected advance draw IDs from advance panel
            List<string> advanceDrawIds = UIManager.Instance.advanceDraw.GetSelectedAdvanceDrawIds();

            // Step 2: Convert selected bet data into proper BetItem list
            List<AdvanceDrawItemData> betItems = new List<AdvanceDrawItemData>();

            // Copies each SimpleDraw field by field into the advance item type the request body
            // expects.
            foreach (var draw in normalDraws)
            {
                betItems.Add(new AdvanceDrawItemData
                {
                    label = draw.label,
                    drawno = draw.drawno,
                    qty = draw.qty,
                    drawtotal = draw.drawtotal
                });
            }

            // Step 3: Create the request body
            var body = new AdvanceBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = m_gameId,
                advanceDraws = advanceDrawIds,
                draws = betItems
            };

            // JsonConvert is used here, so the nested lists are written as normal JSON arrays.
            string jsonBody = JsonConvert.SerializeObject(body);
            string url = m_BaseUrl + m_CreateAdvanceBet;

            Debug.LogError($"AdvanceBet URL: {url}");
            Debug.LogError($"AdvanceBet BODY: {jsonBody}");

            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                Debug.Log($"AdvanceBet Response: {response}");

                if (!isPrinterEnabled)
                    return;
                try
                {
                    var root = JObject.Parse(response);

                    if (root["ticketData"] is JArray ticketDataArray && ticketDataArray.Count > 0)
                    {
                        // Each returned ticket gets its own fetch-and-print coroutine, and all of
                        // them write into the one shared barcodeGenerator.
                        foreach (var ticket in ticketDataArray)
                        {
                            string ticketId = ticket["ticketid"]?.ToString();

                            if (!string.IsNullOrEmpty(ticketId))
                            {
                                Debug.Log($"Advance Ticket Generated: {ticketId}");
                                UIManager.Instance.barcodeGenerator.barcodeText = ticketId;

                                string userId = PlayerPrefs.GetString("user_id");

                                StartCoroutine(FetchAndPrintTicketDetails(ticketId, userId));
                                // The advance selections are cleared after each ticket id that is
                                // found, so a reply without valid ticket ids leaves them selected.
                                UIManager.Instance.advanceDraw.ClearAllAdvanceDrawSelections();
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("No ticket data found");
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"AdvanceBet Parse Error: {e.Message}");
                }

            }));
        }



        /// <summary>
        /// Loads one ticket from the server and rebuilds the shared barcodeGenerator from it: slots
        /// are reset, header fields and the twelve slot totals are filled, and the ticket is
        /// printed when printing is enabled. When ViewBet is on, the view panel's rows are rebuilt
        /// as well. On a failed request or a false success flag nothing changes.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetails(string ticketId, string userId)
        {
            // Ticket and user ids are appended without escaping.
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;

            UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                var root = JObject.Parse(request.downloadHandler.text);
                Debug.LogError("Ticket Details Raw Response: " + request.downloadHandler.text);

                // A missing "success" counts as failure.
                bool success = root["success"]?.ToObject<bool>() ?? false;
                if (!success)
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                    yield break;
                }

                // Start clean ticket
                var ticket = UIManager.Instance.barcodeGenerator;
                // Slots are cleared first, so draws missing from the response print as empty
                // rather than keeping values from an earlier ticket.
                ticket.ResetBetValues();

                // Set ticketData info
                var ticketData = root["ticketData"]?[0];
                // Only the first ticketData entry is read; an empty array throws, and the catch
                // below logs it.
                if (ticketData != null)
                {
                    ticket.barcodeText = ticketData["ticketid"]?.ToString();
                    ticket.totalPoint = ticketData["playpoints"]?.ToString();
                    ticket.ticketTime = ticketData["ticketTime"]?.ToString();
                    ticket.drawTime = ticketData["drawtime"]?.ToString();

                }

                // Extract and apply bet values from drawData
                var drawDataArray = root["drawData"];
                if (drawDataArray != null && drawDataArray.HasValues)
                {
                    foreach (var item in drawDataArray)
                    {
                        string drawno = item["drawno"]?.ToString();
                        int drawTotal = item["drawtotal"]?.ToObject<int>() ?? 0;

                        // Totals of 0 or less, and draw numbers outside "1" to "12", leave their
                        // slot at the reset value.
                        if (!string.IsNullOrEmpty(drawno) && drawTotal > 0)
                        {
                            switch (drawno)
                            {
                                case "1": ticket.m_BetValue1 = drawTotal; break;
                                case "2": ticket.m_BetValue2 = drawTotal; break;
                                case "3": ticket.m_BetValue3 = drawTotal; break;
                                case "4": ticket.m_BetValue4 = drawTotal; break;
                                case "5": ticket.m_BetValue5 = drawTotal; break;
                                case "6": ticket.m_BetValue6 = drawTotal; break;
                                case "7": ticket.m_BetValue7 = drawTotal; break;
                                case "8": ticket.m_BetValue8 = drawTotal; break;
                                case "9": ticket.m_BetValue9 = drawTotal; break;
                                case "10": ticket.m_BetValue10 = drawTotal; break;
                                case "11": ticket.m_BetValue11 = drawTotal; break;
                                case "12": ticket.m_BetValue12 = drawTotal; break;
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ drawData empty — nothing to print");
                }

                // Update UI and print
                ticket.UpdateTicketItems();

                // Both flags are cleared so the print is a plain bet ticket.
                if (isPrinterEnabled)
                {
                    ticket.isCounterSale = false;
                    ticket.isNetToPay = false;
                    ticket.PrintTicket();
                }
                // The old rows are destroyed and one row is made per drawData entry that has a
                // draw number.
                if (ViewBet && viewBetPanel != null)
                {
                    viewBetPanel.SetActive(true);
                    foreach (Transform child in viewBetParent)
                    {
                        Destroy(child.gameObject);
                    }

                    // Unlike the ticket slots, rows are made for zero totals too.
                    foreach (var item in drawDataArray)
                    {
                        string drawno = item["drawno"]?.ToString();
                        int drawTotal = item["drawtotal"]?.ToObject<int>() ?? 0;

                        if (!string.IsNullOrEmpty(drawno))
                        {
                            GameObject go = Instantiate(viewDataPrefab, viewBetParent);
                            ViewBetRow vdta = go.GetComponent<ViewBetRow>();

                            vdta.drawNoText.text = drawno ?? "";
                            vdta.betValueText.text = drawTotal.ToString();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
            }
        }

        /// <summary>
        /// Reprints by loading the ticket again through FetchAndPrintTicketDetails, so the view
        /// panel is rebuilt as well when ViewBet is on.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(FetchAndPrintTicketDetails(ticketId, userId));
        }
        /// <summary>
        /// Reprint variant that fills the shared barcodeGenerator without resetting its slots
        /// first, and warns about unknown draw numbers.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;
            Debug.LogError(url);

            // The barcode is set before the request, so it changes even when the fetch fails.
            UIManager.Instance.barcodeGenerator.barcodeText = ticketId;

            UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                var root = JObject.Parse(request.downloadHandler.text);
                bool success = root["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    // Set ticketData info
                    var ticketData = root["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playPoints = ticketData["playpoints"]?.ToString();

                        UIManager.Instance.barcodeGenerator.totalPoint = playPoints;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                    }

                    // Extract and apply bet values from drawData
                    var drawDataArray = root["drawData"];
                    if (drawDataArray != null && drawDataArray.HasValues)
                    {
                        foreach (var item in drawDataArray)
                        {
                            string drawno = item["drawno"]?.ToString();
                            int drawTotal = item["drawtotal"]?.ToObject<int>() ?? 0;

                            // Zero or negative totals are skipped, so their slots keep whatever
                            // they held.
                            if (!string.IsNullOrEmpty(drawno) && drawTotal > 0)
                            {
                                Debug.Log($"Draw Item: {drawno} = {drawTotal}");

                                switch (drawno)
                                {
                                    case "1":
                                        UIManager.Instance.barcodeGenerator.m_BetValue1 = drawTotal;
                                        break;
                                    case "2":
                                        UIManager.Instance.barcodeGenerator.m_BetValue2 = drawTotal;
                                        break;
                                    case "3":
                                        UIManager.Instance.barcodeGenerator.m_BetValue3 = drawTotal;
                                        break;
                                    case "4":
                                        UIManager.Instance.barcodeGenerator.m_BetValue4 = drawTotal;
                                        break;
                                    case "5":
                                        UIManager.Instance.barcodeGenerator.m_BetValue5 = drawTotal;
                                        break;
                                    case "6":
                                        UIManager.Instance.barcodeGenerator.m_BetValue6 = drawTotal;
                                        break;
                                    case "7":
                                        UIManager.Instance.barcodeGenerator.m_BetValue7 = drawTotal;
                                        break;
                                    case "8":
                                        UIManager.Instance.barcodeGenerator.m_BetValue8 = drawTotal;
                                        break;
                                    case "9":
                                        UIManager.Instance.barcodeGenerator.m_BetValue9 = drawTotal;
                                        break;
                                    case "10":
                                        UIManager.Instance.barcodeGenerator.m_BetValue10 = drawTotal;
                                        break;
                                    case "11":
                                        UIManager.Instance.barcodeGenerator.m_BetValue11 = drawTotal;
                                        break;
                                    case "12":
                                        UIManager.Instance.barcodeGenerator.m_BetValue12 = drawTotal;
                                        break;
                                    // Draw numbers outside "1" to "12" are only logged.
                                    default:
                                        Debug.LogWarning("⚠️ Unknown drawno received: " + drawno);
                                        break;
                                }
                            }
                        }

                        // Update UI
                        UIManager.Instance.barcodeGenerator.UpdateTicketItems();
                    }

                    // Prints only when printing is enabled, even after a successful fetch.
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
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
            }
        }
        #endregion

        #region Fetch Win Result For Status
        /// <summary>
        /// Requests this round's result so the wheel knows where to land; nothing is requested when
        /// the admin id or game id is empty.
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
            // Fills the path with the game id first and the admin id second.
            string url = m_BaseUrl + string.Format(m_WinResult, gameId, adminId);
            StartCoroutine(GetRequest(url, ProcessWinResult));
        }

        /// <summary>
        /// Takes the first result row, passes its booster to the win animation and sets the wheel's
        /// target from its draw number.
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                var root = JObject.Parse(json);
                JArray data = root["data"] as JArray;

                Debug.LogError("Win Result JSON: " + json);

                if (data != null && data.Count > 0)
                {

                    // Only the first entry of data is read.
                    string winNumber = data[0]["drawno"]?.ToString();
                    string boosterNumber = data[0]["booster"]?.ToString();

                    Debug.LogError($"Resultt : {winNumber}");
                    Debug.LogError($"Bosster : {boosterNumber}");

                    // A booster that does not parse leaves the animation's previous booster value
                    // and is logged; the target number is still set.
                    if (float.TryParse(boosterNumber, out float boosterValue))
                    {
                        UIManager.Instance.m_WinAnimation.m_BossterValue = boosterValue;
                    }
                    else
                    {
                        Debug.LogError("Invalid booster value: " + boosterNumber);
                    }

                    // Draw numbers start at 1 while the target index starts at 0, so "7" sets
                    // target 6. A missing or non-numeric draw number throws and is logged by the
                    // catch.
                    UIManager.Instance.m_WinAnimation.SetTargetNumber(int.Parse(winNumber) - 1);
                }
                else
                {
                    Debug.LogWarning("⚠️ No data found in win result.");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing win result JSON: " + e.Message);
            }
        }
        #endregion

        #region Fetch NextDraw Result
        /// <summary>
        /// Kept as a separate entry point; it only forwards to FetchGameTimes.
        /// </summary>
        public void FetchNextDrawTime()
        {
            FetchGameTimes();
        }

        /// <summary>
        /// Starts the current-draw and next-draw requests together; each response fills its own
        /// label, in whatever order they arrive.
        /// </summary>
        public void FetchGameTimes()
        {
            string adminId = PlayerPrefs.GetString("admin_id");

            string currentUrl = m_BaseUrl + string.Format(m_CurrentTime, m_gameId, adminId);
            string nextUrl = m_BaseUrl + string.Format(m_NextDrawTime, m_gameId, adminId);

            StartCoroutine(GetRequest(currentUrl, ProcessCurrentGameTime));
            StartCoroutine(GetRequest(nextUrl, ProcessNextGameTime));
        }

        /// <summary>
        /// Writes the current draw's open and close times, joined by a space, into
        /// m_CurrentDrawTimeText when the response has a "currentdraw" object.
        /// </summary>
        void ProcessCurrentGameTime(string json)
        {
            JObject root = JObject.Parse(json);
            JObject currentDraw = root["currentdraw"] as JObject;

            if (currentDraw != null)
            {
                string open = currentDraw["timeopen"]?.ToString();
                string close = currentDraw["timeclose"]?.ToString();

                m_CurrentDrawTimeText.text = open + " " + close;
            }
        }

        /// <summary>
        /// Same as the current draw, but reads "nextdraw" into m_NextDrawTimeText.
        /// </summary>
        void ProcessNextGameTime(string json)
        {
            JObject root = JObject.Parse(json);
            JObject nextDraw = root["nextdraw"] as JObject;

            if (nextDraw != null)
            {
                string open = nextDraw["timeopen"]?.ToString();
                string close = nextDraw["timeclose"]?.ToString();

                m_NextDrawTimeText.text = open + " " + close;
            }
        }
        #endregion


        #region Get User Balance
        /// <summary>
        /// Reads the user id from PlayerPrefs and starts the balance request; onBalanceReceived
        /// gets the parsed balance.
        /// </summary>
        public void GetUserBalance(System.Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// Fetches the balance and hands it to the callback as a float, hiding the loader on
        /// success.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var root = JObject.Parse(request.downloadHandler.text);
                // A missing "balance" becomes "0".
                string rawBalance = root["balance"]?.ToString() ?? "0";

                // ✅ Parse the formatted string to float
                float balance = float.TryParse(rawBalance, out float parsed) ? parsed : 0f;

                // float.TryParse uses the current culture; a string that does not parse gives 0,
                // so the callback cannot tell a bad value from a real zero.
                onBalanceReceived?.Invoke(balance);
                // The loader shown by StartGame or FetchPreviousBets is hidden only on this
                // success path.
                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                // On failure the callback also gets 0, so it cannot tell a failed request from an
                // empty balance.
                onBalanceReceived?.Invoke(0); // fallback
            }
        }
        #endregion

        #region Get-Claim
        /// <summary>
        /// Claims a ticket by id: an empty id or a missing login shows the no-win popup at once.
        /// Otherwise the claim is posted and the server's message is shown in the win or no-win
        /// popup, depending on its success flag.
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

            var body = new ClaimBody
            {
                ticketid = ticketId,
                id = userId
            };

            // JsonConvert writes the body as {"ticketid":...,"id":...}.
            string jsonBody = JsonConvert.SerializeObject(body);

            Debug.Log("📝 Claim JSON Body: " + jsonBody);

            string url = m_BaseUrl + m_ClaimUrl;
            // A failed POST only logs, so no popup appears for a network error.
            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                try
                {
                    var resp = JObject.Parse(response);
                    string message = resp["message"]?.ToString() ?? "Unknown response.";
                    bool success = resp["success"]?.ToObject<bool>() ?? false;

                    Debug.Log("Claim Response: " + response);

                    if (success)
                    {
                        ShowWinClaimPopup(message);
                    }
                    else
                    {
                        ShowNoWinPopup(message);
                    }

                    // The balance is refreshed right after the reply; the popup's hide refreshes
                    // it again two seconds later.
                    PlayerData.Instance.SetPlayerBalance(false);

                    // The bet and win total labels are reset to "0" whether the claim succeeded or
                    // not.
                    UIManager.Instance.m_TotalBetPlaced.text = "0";
                    UIManager.Instance.m_TotalWinAmount.text = "0";

                }
                catch (System.Exception e)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + e.Message);
                    ShowNoWinPopup("Failed to process response.");

                }
            }));
        }
        /// <summary>
        /// Shows the message, schedules HideWinPopup after 2 seconds and refreshes the info panel's
        /// game history.
        /// </summary>
        void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke(nameof(HideWinPopup), 2f);

            UIManager.Instance.infoPanel.GameHistoryRefresh(); 

        }
        /// <summary>
        /// Shows the message and schedules HideNoWinPopup after 2 seconds.
        /// </summary>
        void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);
            Invoke(nameof(HideNoWinPopup), 2f);
        }
        /// <summary>
        /// Called by Invoke from the show methods; it hides the popup and refreshes the balance.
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

        #region Fetch Draw Balance
        /// <summary>
        /// Requests the draw balance for the user and m_gameId; the user id is not checked for
        /// empty here.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;
            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);

            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        /// <summary>
        /// On a successful reply, writes the draw number and its open and close times into the win
        /// labels.
        /// </summary>
        void ProcessDrawBalance(string json)
        {
            try
            {
                var root = JObject.Parse(json);
                bool success = root["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var dataObj = root["data"] as JObject;

                    string openTime = dataObj["timeopen"]?.ToString();
                    string closeTime = dataObj["timeclose"]?.ToString();
                    string drawNo = dataObj["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {openTime}, TimeClose: {closeTime}, DrawNo: {drawNo}");

                    if (UIManager.Instance.m_WinNumber != null)
                        UIManager.Instance.m_WinNumber.text = drawNo;

                    UIManager.Instance.m_WinNumber.text = drawNo;

                    // Open and close times are joined by a space.
                    if (UIManager.Instance.m_WinDrawTime != null)
                        UIManager.Instance.m_WinDrawTime.text = openTime + " " + closeTime;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
        }
        #endregion

        #region Fetch Temporary Win Amount


        /// <summary>
        /// Requests the user's pending win and play amounts for this game; nothing is sent without
        /// a user id.
        /// </summary>
        public void FetchTempWinAmount()
        {
            string userId = PlayerPrefs.GetString("user_id");
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            // With user "u1" and game "5" the query becomes "?id=u1&gameId=5".
            string url = m_BaseUrl + m_TempWinAmountUrl + userId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }

        /// <summary>
        /// Stores the amounts on a successful reply; the first success per component lifetime also
        /// asks UIManager to check the previous win value.
        /// </summary>
        void ProcessTempWinAmount(string json)
        {
            try
            {
                var root = JObject.Parse(json);

                // Try to safely extract the value
                bool success = root["success"]?.ToObject<bool>() ?? false;
                // A missing field counts as 0, but the stored values change only when success is
                // true.
                float winAmount = root["winamount"]?.ToObject<float>() ?? 0;
                float playAmount = root["playamount"]?.ToObject<float>() ?? 0;

                if (success)
                {
                    Debug.LogError($"Win Amount: {winAmount}, Play Amount: {playAmount}");
                    m_winAmount = winAmount;
                    m_playAmount = playAmount;

                    // The flag is set before the call, so the check runs once even if the call
                    // throws.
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
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing temp win amount response: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the last successful play amount, or 0 before any success.
        /// </summary>
        public float GetPlayAmountValue()
        {
            return m_playAmount;
        }

        /// <summary>
        /// Returns the last successful win amount, or 0 before any success.
        /// </summary>
        public float GetWinAmountValue()
        {
            return m_winAmount;
        }

        #endregion

        #region Claim Temp Win Amount
        /// <summary>
        /// Asks the server to claim the pending win for this user and game, then refreshes the
        /// balance on success; nothing is sent without a user id.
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
        /// Reads the success flag and message; only a success triggers a balance refresh, and a
        /// failure only logs the server's message.
        /// </summary>
        void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                var root = JObject.Parse(json);
                bool success = root["success"]?.ToObject<bool>() ?? false;
                string message = root["message"]?.ToString() ?? "No message provided.";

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
        /// Refreshes the player balance; the popup hide methods call it.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
        }

        #endregion

        #region Get Ticket Details 
        /// <summary>
        /// Opens the detail popup at once and fills it when the reply arrives.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            // The popup is shown before the request, so on failure it stays open with its previous
            // contents.
            m_PopUp.SetActive(true);

            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }
        /// <summary>
        /// Fills each assigned detail label from "data" and hides the popup after 2 seconds; labels
        /// that are not assigned are skipped.
        /// </summary>
        void ProcessTicketDetails(string json)
        {
            try
            {
                var root = JObject.Parse(json);
                bool success = root["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);
                    var data = root["data"];

                    string ticketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawno = data["drawno"]?.ToString();
                    string booster = data["booster"]?.ToString();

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
                        m_TicketDetailResult.text = drawno;
                    }

                    // Auto-hide is scheduled only on success.
                    Invoke(nameof(DisableDetailPop), 2f);
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + (root["message"]?.ToString() ?? "Unknown error"));
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing ticket details: " + e.Message);
            }
        }

        /// <summary>
        /// Hides the ticket detail popup; Invoke calls it after a successful detail fetch.
        /// </summary>
        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        #endregion

        #region Device ID Checker
        /// <summary>
        /// Handle for the single device check loop; it is never cleared here, so the loop starts
        /// once per component lifetime.
        /// </summary>
        private Coroutine checkDeviceCoroutine;
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
        }

        /// <summary>
        /// Polls the device id the server holds for the user; when a non-empty id differs from this
        /// device's, it shows the popup and loads the login scene.
        /// </summary>
        IEnumerator DeviceIdCheckerLoop()
        {
            while (true)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string url = m_BaseUrl + m_CheckDeviceIdUrl + userId;

                // Waiting on the request coroutine means each check finishes before the pause
                // starts, so checks never overlap.
                yield return StartCoroutine(GetRequest(url, (response) =>
                {
                    try
                    {
                        var resp = JObject.Parse(response);
                        bool status = resp["status"]?.ToObject<bool>() ?? false;
                        string receivedDeviceId = resp["deviceId"]?.ToString() ?? "";

                        // An empty or missing deviceId is treated as a match.
                        if (!string.IsNullOrEmpty(receivedDeviceId) && receivedDeviceId != localDeviceId)
                        {
                            StartCoroutine(ShowPopupAndRedirect());
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("❌ Error parsing CheckDeviceId response: " + e.Message);
                    }
                }));

                // Checks run about every two seconds plus the request time.
                yield return new WaitForSeconds(2f);
            }
        }


        /// <summary>
        /// Shows the already-logged-in popup when it is assigned, waits two seconds, then loads the
        /// login scene named by UIManager.
        /// </summary>
        IEnumerator ShowPopupAndRedirect()
        {
            if (UserAlreadyLoginPopup != null)
            {
                UserAlreadyLoginPopup.SetActive(true);
            }

            yield return new WaitForSeconds(2);
            SceneManager.LoadScene(UIManager.Instance.loginScene);
        }

        #endregion

        #region Fetch Previous Bets
        /// <summary>
        /// Loads this user's earlier bets for the game so BetManager can rebuild them; nothing is
        /// requested when the user id or game id is empty.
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
        /// An empty data array re-enables betting. Otherwise betting is disabled, the entries with
        /// a draw number and a quantity above 0 are collected, and BetManager rebuilds those bets.
        /// </summary>
        void ProcessPreviousBets(string json)
        {
            try
            {
                var root = JObject.Parse(json);
                bool success = root["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var dataArray = root["data"] as JArray;

                    if (dataArray != null)
                    {
                        Debug.LogError("Previous bets data received: " + json);

                        // With no earlier bets the buttons are enabled again and nothing is
                        // rebuilt.
                        if (dataArray.Count == 0)
                        {
                            Debug.LogError("NO DATA ❕ The data array is empty.");
                            UIManager.Instance.SetButtonInteractable(true);
                            return;
                        }

                        // Buttons are disabled as soon as any earlier bet exists, even if every
                        // entry is later filtered out.
                        UIManager.Instance.SetButtonInteractable(false);

                        List<PreviousBetData> previousBets = new List<PreviousBetData>();

                        foreach (var item in dataArray)
                        {
                            string drawno = item["drawno"]?.ToString();
                            int qty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                            // Entries without a draw number or with a quantity of 0 or less are
                            // dropped.
                            if (!string.IsNullOrEmpty(drawno) && qty > 0)
                            {
                                previousBets.Add(new PreviousBetData
                                {
                                    drawno = drawno,
                                    sumDrawQty = qty
                                });
                                Debug.LogError($"DrawNo: {drawno} | Qty: {qty}");
                            }
                        }

                        // 🔄 Now rebuild the bets based on API data
                        BetManager.Instance.AddPlayerPrevBet();
                        // AddPlayerPrevBet is called before RebuildPreviousBets receives the
                        // filtered list.
                        BetManager.Instance.RebuildPreviousBets(previousBets);

                        return;
                    }
                }

                // Reached when success is false or data is not an array.
                Debug.LogWarning("⚠️ Previous bets data not found or failed.");
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing previous bets: " + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Shared POST helper that sends jsonBody as UTF-8 JSON. The callback runs only on success
        /// and gets the response text; errors are only logged.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, System.Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                // The body is encoded as UTF-8 bytes to match the JSON content type.
                byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonBody);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                // A buffer download handler is needed so downloadHandler.text can be read in the
                // callback.
                request.downloadHandler = new DownloadHandlerBuffer();
                // The backend gets the body as JSON through this header.
                request.SetRequestHeader("Content-Type", "application/json");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    callback?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError($"POST Error: {request.error}");
                }
            }
        }
    }
}
