/*
 * Runs a timed draw game against an HTTP backend, building every request URL from a base URL read
 * from a resource asset plus the game id or PlayerPrefs ids. Requests run as coroutines on this
 * single component, and each response body goes to a parser that updates labels, the bet manager,
 * the barcode printer or the wheel animation. StartGame runs from Start and again on resume. It
 * fires the next-draw, history, timer, device-check and win-amount requests all at once, so their
 * callbacks can arrive in any order. The timer response seeds a local countdown that runs every
 * frame. As it nears zero it locks betting, prefetches the win result and finally spins the wheel,
 * then restarts. Ticket creation, reprint and claim responses fill the barcode generator or
 * popups, and printing happens only when the printer flag is on.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lucky12Fruit
{
    /// <summary>
    /// Exactly one instance is kept through Instance. Every request helper starts its coroutine on
    /// this component, so deactivating or destroying its GameObject stops any request, countdown or
    /// polling loop still running.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Relative endpoint paths, each appended to m_BaseUrl. Paths ending in '=' get an id
        /// concatenated straight after them. Paths with {0} and {1} placeholders go through
        /// string.Format, with arguments in the order each caller passes them.
        /// </summary>
        private string m_Timer = "/api/app/gettimer?gameId=";
        private string m_CreateBet = "/api/app/createbet";
        private string m_Balance = "/api/app/getBalance?id=";
        /// <summary>
        /// The placeholder order differs between these two paths. Here {0} is the admin id and {1}
        /// the game id, while m_WinResult takes the game id first. FetchLastDrawResults and
        /// FetchWinResult pass their arguments to match each path.
        /// </summary>
        private string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=10";
        private string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        private string m_DrawTime = "/api/app/nextdraw?gameId=";
        private string m_ClaimUrl = "/api/app/claim";
        private string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        /// <summary>
        /// Both temp-win paths end in 'id=' for the user id. Their callers append '&amp;gameId='
        /// and the game id after it.
        /// </summary>
        private string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        private string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        private string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";
        /// <summary>
        /// Formatted with the user id first and the game id second.
        /// </summary>
        private string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";


        /// <summary>
        /// Loaded once in Awake from a Resources asset named ApiConfig. Only its baseUrl field is
        /// read.
        /// </summary>
        private ApiConfig apiConfig;

        /// <summary>
        /// Prefix of every request URL. If the config asset is missing, Awake leaves this at
        /// whatever value the Inspector serialized, and all requests use that.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Set by the first Awake to run. Later copies destroy themselves before touching anything.
        /// </summary>
        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// Seconds left in the current round, recomputed every frame by SyncedCountdown and floored
        /// at zero.
        /// </summary>
        public float currentTime;

        public Image timerFillerImage; // Assign this in Inspector

        /// <summary>
        /// Round length in seconds, taken from the timer API's totalTimer. It sets the restart
        /// value at zero, the point where the per-round flags reset, and the divisor of the fill
        /// bar.
        /// </summary>
        private float maxTime;
        public TextMeshProUGUI m_NextDrawTimeText;

        public TextMeshProUGUI m_NextDrawTimeText_Top;

        public TextMeshProUGUI m_CurrentDate_Top;

        public TextMeshProUGUI m_GameIdText,m_GameIdTextTop;

        public TextMeshProUGUI m_UserName;
        /// <summary>
        /// Game id put into nearly every URL and shown in both header labels. Several fetches
        /// return before sending anything when it is empty.
        /// </summary>
        public string m_gameId;

        [Header("Claim")]
        public GameObject winClaimPopup;
        public TextMeshProUGUI winClaimMessageText;
        [Header("No Win Claim Popup")]
        public GameObject noWinPopup;
        public TextMeshProUGUI noWinMessageText;
        [Header("Ticket Details")]
        public GameObject m_PopUp;
        /// <summary>
        /// Labels of the ticket detail popup, filled by ProcessTicketDetails. Each one is written
        /// only when assigned.
        /// </summary>
        public TextMeshProUGUI m_ticketIdText, m_GameId, m_PlayedAmount, m_WonAmount, m_TicketDetailResult;

        public GameObject Loader;

        /// <summary>
        /// isPrinterEnabled is overwritten in Awake from the device check: off on mobile, on
        /// otherwise, so the Inspector value does not survive. It chooses between the previous-bets
        /// flow and the ticket-printing flow.
        /// </summary>
        [Header("Printer")]
        public bool isPrinterEnabled;

        /// <summary>
        /// Handle of the running SyncedCountdown. A new timer response or a resume stops the old
        /// loop through it before starting another, so two loops never drive the label at once.
        /// </summary>
        private Coroutine timerCoroutine;
        /// <summary>
        /// Set on the first frame at or under 11 seconds so the bet lock runs once per round.
        /// Cleared when the time is back within one second of maxTime.
        /// </summary>
        private bool noMoreBetsCalled;
        [HideInInspector]
        public float playerBalance;
        /// <summary>
        /// serverStartTime is the remaining seconds at the moment of sync, and localStartTimestamp
        /// is realtimeSinceStartup at that same moment. The countdown subtracts real seconds
        /// elapsed since then, so neither frame rate nor timeScale changes it.
        /// </summary>
        private float serverStartTime;
        private float localStartTimestamp;
        /// <summary>
        /// Last amounts from the temp-win endpoint, read through GetWinAmountValue and
        /// GetPlayAmountValue. A response reporting failure leaves them at their previous values.
        /// </summary>
        private float m_winAmount;
        private float m_playAmount;
        /// <summary>
        /// Guards the win-result and temp-win fetch so it happens once per round, inside the 3 to 4
        /// second window.
        /// </summary>
        private bool hasFetchedWinResult;
        /// <summary>
        /// This device's identifier, compared each polling pass with the device id the server
        /// returns for the user.
        /// </summary>
        private string localDeviceId;
        /// <summary>
        /// Stays null until the device-check loop first starts. StartDeviceCheckLoop uses it so
        /// repeated StartGame calls do not start extra loops.
        /// </summary>
        private Coroutine checkDeviceCoroutine;

        /// <summary>
        /// Runs before Start, so m_BaseUrl and localDeviceId are set before StartGame builds its
        /// first URL. The printer choice at the end dereferences DeviceCheck.Instance, so that
        /// object must already exist when this Awake runs.
        /// </summary>
        private void Awake()
        {
            // --- Singleton Guard ---
            if (Instance == null)
            {
                Instance = this; // If this is the first instance, set it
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
                // Read once and cached. Every device-check pass compares the server's value
                // against this copy.
                localDeviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                // If an instance already exists, destroy this duplicate immediately and stop
                // subsequent code from running on a partially initialized object.
                Destroy(this.gameObject);
                return; // Stop execution of this instance's Awake
            }
            // --- End Singleton Guard ---

            if (DeviceCheck.Instance.GetIsMobile())
            {
                // With the printer off, StartGame also restores the player's previous bets, and
                // CreateBet skips ticket parsing.
                isPrinterEnabled = false;
            }
            else
            {
                isPrinterEnabled = true;
            }
        }

        /// <summary>
        /// Fills the header labels, hides all popups and starts the first round. The date uses the
        /// device's local clock in day-month-year form, and the user name comes from the
        /// PlayerPrefs key 'username'.
        /// </summary>
        private void Start()
        {
            m_CurrentDate_Top.text = DateTime.Now.ToString("dd-MM-yyyy");
            m_UserName.text = PlayerPrefs.GetString("username");
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);
            // Both game id labels show the serialized m_gameId; no request changes it.
            m_GameIdText.text = m_gameId;
            m_GameIdTextTop.text = m_gameId;


            StartGame();
        }

        /// <summary>
        /// On pause, the current bets are cleared without returning coins. On resume, the old
        /// countdown is stopped and StartGame asks the server for fresh time instead of relying on
        /// the local clock. StartDeviceCheckLoop sees its stored handle and leaves the existing
        /// polling loop running.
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
                    StopCoroutine(timerCoroutine);

                StartGame();
            }
        }
        /// <summary>
        /// Sends several independent requests without waiting on any of them, so their callbacks
        /// run in whatever order responses arrive. The loader shown here is hidden in this class
        /// only by a successful balance response in GetUserPointsBalance. Both branches fetch the
        /// temp win amount; only the printer-off branch also restores previous bets.
        /// </summary>
        public void StartGame()
        {
            // Asks PlayerData to reload the balance before the game requests go out.
            PlayerData.Instance.SetPlayerBalance(false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            StartDeviceCheckLoop();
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

        public void GetTimer()
        {
            // The game id is appended directly after 'gameId='.
            string url = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }
        /// <summary>
        /// Parsed with JsonUtility into TimeApiResponse, so 'time' arrives as a string and
        /// totalTimer as a number. Example: time "240.59" with totalTimer 60 gives serverStartTime
        /// 240.59 and maxTime 60, so the first round counts down from 240.59 and each later round
        /// from 60. The invariant culture lets a '.' decimal parse on every device locale. A
        /// non-empty but unparsable time still updates maxTime but leaves the countdown untouched.
        /// An empty time changes nothing.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                var timeData = JsonUtility.FromJson<TimeApiResponse>(json);
                Debug.LogError("Timer API Raw Response: " + json);
                
                if (timeData != null && !string.IsNullOrEmpty(timeData.time))
                {
                    maxTime = timeData.totalTimer;
                    
                    Debug.LogError("Total Timer "+timeData.totalTimer+" MaxTime : "+ maxTime);
                    // Parse time as float
                    if (float.TryParse(timeData.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsedTime))
                    {
                        serverStartTime = parsedTime;
                        // Pairs the server value with the local clock reading taken right when it
                        // was applied.
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        // Only one countdown may run, so any earlier loop is stopped before the
                        // new one starts.
                        if (timerCoroutine != null)
                            StopCoroutine(timerCoroutine);

                        timerCoroutine = StartCoroutine(SyncedCountdown());
                    }
                    else
                    {
                        Debug.LogError("❌ Could not parse time as float: " + timeData.time);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ JSON Parse Error: " + e.Message);
            }
        }
        /// <summary>
        /// Loops once per frame while timerRunning, computing remaining = serverStartTime - (now -
        /// localStartTimestamp), floored at zero. Example: serverStartTime 30 with 12.4 seconds
        /// elapsed gives 17.6, shown as "18". At zero it runs HandleZeroTime and restarts at
        /// maxTime from the current instant, so later rounds run on the local clock until the next
        /// timer response. Nothing in this class sets timerRunning to false, so the loop ends only
        /// through StopCoroutine or the component going away.
        /// </summary>
        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                // Max keeps the value at zero on the frame the round ends, even if a long frame
                // overshoots.
                currentTime = Mathf.Max(0f, serverStartTime - elapsed);

                UpdateTimerUI(currentTime);

                if (currentTime <= 0f)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");
                    HandleZeroTime();
                    // Restarts the round locally, maxTime seconds from this frame.
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Becomes true once a timer response parses, and the countdown loop runs while it stays
        /// true.
        /// </summary>
        private bool timerRunning = false;


        /// <summary>
        /// Called every frame with the remaining seconds. Besides drawing the label and fill bar,
        /// it fires the round's timed actions, each guarded by a flag so it runs once per round.
        /// Betting locks at 11 seconds or less. The win result and temp win amount are fetched once
        /// between 3 and 4 seconds. Both flags clear when time is within one second of maxTime,
        /// which happens in the first frames after the restart at zero.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // Whole-second string. The label is written only when this string changes, not on
                // every frame.
                string timeString = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != timeString)
                {
                    UIManager.Instance.m_TimerText.text = timeString;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "60";
                }
            }

            // On the first frame at or under 11 seconds, this clears the player's bets without
            // refunding coins, disables the bet buttons and the ticket cancel button, and stops
            // the claim glow. The flag clears only near maxTime, so the lock holds for the rest of
            // the round.
            if (time <= 11 && !noMoreBetsCalled)
            {
                print("No Autoo Called");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
            }

            // The window includes 4 but excludes 3. A frame lands in it unless a single frame or a
            // resync jumps over that whole second. Fetching here lets ProcessWinResult store the
            // draw and booster on the wheel animation before RotateWheel runs at zero, provided
            // the response returns within about three seconds.
            if (time>3&&time <= 4 && !hasFetchedWinResult)
            {
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }
           
            
            // With maxTime 60, any time of 59 or more clears both flags, readying the next round's
            // lock and fetch.
            if (time >= maxTime - 1)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
            }

            // --- Timer Filler Logic ---
            if (timerFillerImage != null)
            {
                // The fill grows from 0 to 1 as the round runs: with maxTime 60 and 15 seconds
                // left it is (60-15)/60 = 0.75. When time exceeds maxTime, as with a first sync of
                // 240.59 against 60, the ratio is negative and Clamp01 returns 0.
                float fillValue = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fillValue;
            }

        }

        /// <summary>
        /// Runs on the frame the countdown reaches zero, before the restart. It shows "0", starts
        /// the wheel spin and requests the next draw window. When UIManager.Instance is null, none
        /// of this happens, including the next-draw fetch.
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
        /// <summary>
        /// Shared GET helper. The callback receives the body only when the result is Success, and
        /// HTTP error statuses count as ProtocolError rather than Success. On any failure it logs
        /// and never calls the callback, so callers get no failure signal. The using block disposes
        /// the request once the response is handled.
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
                    Debug.Log("Url : " + url);
                    Debug.LogError("GET Error: " + request.error);
                }
            }
        }

        /// <summary>
        /// Makes the first history response seed the wheel animation only once per component. Later
        /// refreshes, including those from resume, only rebuild the history list.
        /// </summary>
        private bool hasProcessedFirstDraw = false;
       
        /// <summary>
        /// Requests the ten most recent draws, the limit being fixed in the path. Returns before
        /// any request when admin_id in PlayerPrefs or m_gameId is empty.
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
            
            

            // Admin id fills {0} and game id fills {1}, matching the path's placeholder order.
            string url = m_BaseUrl+ string.Format(m_LastResultsWithGameId, adminId, gameId);

            StartCoroutine(GetRequest(url, ProcessGameHistory));
        }

        /// <summary>
        /// Parsed with JsonUtility, so JSON keys must match the DrawResult field names and booster
        /// must be a number. Item 0 becomes the special header bar and, on the first response only,
        /// seeds the wheel animation. Items 1 onward go to the history list. When success is false
        /// or the list is empty or missing, the existing history stays, because ClearAllData runs
        /// only after those checks pass.
        /// </summary>
        private void ProcessGameHistory(string json)
        {
            try
            {
                var drawResults = JsonUtility.FromJson<DrawResultResponse>(json);
                Debug.LogError("History Draw Results JSON: " + json);
                if (drawResults != null && drawResults.success && drawResults.data != null && drawResults.data.Count > 0)
                {
                    // Clear existing data before populating
                    GameHistoryHandler.Instance.ClearAllData();
                    
                    // Create special bar for the first item (most recent)
                    var firstDraw = drawResults.data[0];
                    // An empty drawno on the newest item skips the header bar. The wheel setup
                    // below then finds nothing to parse.
                    if (!string.IsNullOrEmpty(firstDraw.drawno))
                    {
                        string open = firstDraw.timeopen;
                        string close = firstDraw.timeclose;
                        int boosterValue = firstDraw.booster;
                        // Open and close times joined by one space for the header bar.
                        string timeRange = open + " " + close;
                        
                        // Get booster sprite
                        Sprite boosterSprite = null;
                        // Booster sprites begin at booster value 2: value 2 uses index 0 and value
                        // 3 uses index 1. A value of 1 or less, or one past the end of the list,
                        // passes a null sprite.
                        if (boosterValue > 1 && boosterValue - 2 < GameHistoryHandler.Instance.boosterSprites.Count)
                        {
                            boosterSprite = GameHistoryHandler.Instance.boosterSprites[boosterValue - 2];
                        }
                        
                        // Create special bar for first item
                        if (UIManager.Instance != null && UIManager.Instance.m_SpecialHistoryPrefab != null)
                        {
                            // Created only when UIManager and its special prefab exist; the rest
                            // of the method runs either way.
                            var specialBar = Instantiate(UIManager.Instance.m_SpecialHistoryPrefab, GameHistoryHandler.Instance.m_HistoryBaseParent);
                            specialBar.SetSpecialCard(firstDraw.drawno, timeRange, boosterValue, boosterSprite);
                        }
                    }
                    
                    // Initialize LuckyFruit with first draw results (only once)
                    if (!hasProcessedFirstDraw)
                    {
                        string drawString = firstDraw.drawno;
                        int boosterValue = firstDraw.booster;
                        string boosterString = boosterValue.ToString();
                        
                        int firstDrawResult;
                        // A non-numeric drawno skips all wheel setup. Example: drawno "12" gives
                        // draw index 11.
                        if (int.TryParse(drawString, out firstDrawResult))
                        {
                            // Convert draw value to index (14 becomes 13, 12 becomes 11, etc.)
                            // Formula: index = value - 1
                            int drawIndex = firstDrawResult - 1;
                            
                            // Initialize LuckyFruit with the converted values for spinning animation
                            UIManager.Instance.m_LuckyFruitAnim.m_NumberSpriteValue = drawIndex;
                            UIManager.Instance.m_LuckyFruitAnim.m_NumberValue = drawIndex;
                            Debug.LogError($"🎯 First draw processed - DrawNo: {drawString}, DrawIndex: {drawIndex}");
                            

                            
                            // boosterIndex starts at 0. A booster of 1 maps to 1, and any other
                            // value is used as is, so 3 gives 3. The booster comes from an int
                            // turned into a string, so this parse succeeds for every value.
                            int boosterIndex = 0;
                            int boosterFirstValue;
                            if (int.TryParse(boosterString, out boosterFirstValue))
                            {
                                if (boosterFirstValue == 1)
                                {
                                    boosterIndex = 1;
                                }
                                else
                                {
                                    boosterIndex = boosterFirstValue;
                                }
                                
                                UIManager.Instance.m_LuckyFruitAnim.m_BoosterStopValue = boosterIndex;
                                Debug.Log($"🎯 First booster processed - Booster: {boosterString}, BoosterIndex: {boosterIndex}");
                            }
                            
                            // Now initialize LuckyFruit with converted index values for proper animation
                            UIManager.Instance.m_LuckyFruitAnim.InitializeWithDrawResults(drawIndex, boosterIndex);
                            
                            
                        }
                        
                        // Set even when drawno did not parse, so an unusable first response means
                        // history never seeds the wheel.
                        hasProcessedFirstDraw = true;
                    }

                   
                    // Skip first item since it's already used in header, process rest for history
                    for (int i = 1; i < drawResults.data.Count; i++)
                    {
                        // Starts at index 1 because item 0 already went to the header bar. Items
                        // with an empty drawno are skipped, and each added item passes the raw
                        // times and the integer booster.
                        var item = drawResults.data[i];
                        if (!string.IsNullOrEmpty(item.drawno))
                        {
                            // Extract open, close, and booster for each draw result
                            string open = item.timeopen;
                            string close = item.timeclose;
                            int boosterValue = item.booster;
                            
                            // Add to history with booster as integer
                            GameHistoryHandler.Instance.AddHistoryItem(item.drawno, open, close, boosterValue);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning($"⚠️ Failed to parse draw results: {json}");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing draw result JSON: {e.Message}");
            }
        }

        /// <summary>
        /// Posts a bet with user and admin ids from PlayerPrefs. JsonUtility serializes it, so the
        /// field names of CreateBetBody and SimpleDraw are the JSON keys. With the printer on, the
        /// response's ticket id starts a fetch that prints the ticket, and the per-number totals
        /// from the sent body are copied into the barcode generator. A failed POST runs no
        /// callback, so nothing prints.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            var body = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = m_gameId,
                totalBet = totalBet,
                draws = draws
            };

            // This JSON string is also captured by the callback below, which reads the draws back
            // from it.
            string json = JsonUtility.ToJson(body);
            string url = m_BaseUrl + m_CreateBet;

            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + json);

            StartCoroutine(PostRequest(url, json, (string response) =>
            {
                Debug.Log("CreateBet Response: " + response);
                
                // Only parse ticket details if printer is enabled
                if (!isPrinterEnabled)
                {
                    // Printer-off builds stop here, so neither the ticket fields nor the barcode
                    // bet values change.
                    return;
                }
                
                try
                {
                    JObject responseObj = JObject.Parse(response);
                    
                    // Extract ticketid from ticketData
                    string ticketId = responseObj["ticketData"]?["ticketid"]?.ToString();
                    string playpoints = responseObj["ticketData"]?["playpoints"]?.ToString();
                    
                    if (!string.IsNullOrEmpty(ticketId))
                    {
                        Debug.Log($"🎟️ Ticket ID: {ticketId}");
                        // The barcode encodes the ticket id returned by the server.
                        UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
                        string adminId = PlayerPrefs.GetString("user_id");
                        // That coroutine yields on its web request before printing, so the bet
                        // values assigned further down are already in the generator when
                        // PrintTicket runs.
                        StartCoroutine(FetchAndPrintTicketDetails(ticketId, adminId)); // 👈 print ticket points
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ Ticket ID not found in response.");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("❌ Error parsing CreateBet response: " + ex.Message);
                }
                // Reads the draws back from the sent JSON. This also runs when the ticket parsing
                // above threw or found no ticket id.
                var sentBody = JsonUtility.FromJson<CreateBetBody>(json);
                var barcode = UIManager.Instance.barcodeGenerator;
                foreach (var draw in sentBody.draws)
                {
                    // drawtotal is truncated to int, so 25.9 becomes 25. Numbers outside "1" to
                    // "12" are ignored, and numbers missing from this bet keep whatever value the
                    // generator already held.
                    float value = draw.drawtotal;
                    switch (draw.drawno)
                    {
                        case "1": barcode.m_BetValue1 = (int)value; break;
                        case "2": barcode.m_BetValue2 = (int)value; break;
                        case "3": barcode.m_BetValue3 = (int)value; break;
                        case "4": barcode.m_BetValue4 = (int)value; break;
                        case "5": barcode.m_BetValue5 = (int)value; break;
                        case "6": barcode.m_BetValue6 = (int)value; break;
                        case "7": barcode.m_BetValue7 = (int)value; break;
                        case "8": barcode.m_BetValue8 = (int)value; break;
                        case "9": barcode.m_BetValue9 = (int)value; break;
                        case "10": barcode.m_BetValue10 = (int)value; break;
                        case "11": barcode.m_BetValue11 = (int)value; break;
                        case "12": barcode.m_BetValue12 = (int)value; break;
                    }
                }

                // Rebuilds the printable ticket lines from the bet values just assigned.
                barcode.UpdateTicketItems();
            }));

        }

        /// <summary>
        /// Fetches the printticket record for a new ticket. When success is true and ticketData
        /// holds an item, it copies play points and both times into the generator and prints. A
        /// network error, success false, a missing item or any parse exception logs and skips
        /// printing.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            // The query string is built by plain concatenation from the ticket id and the user_id
            // value passed as adminId.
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
                JObject ticketResponse = JObject.Parse(request.downloadHandler.text);

                if (ticketResponse["success"]?.ToObject<bool>() == true)
                {
                    JToken ticketData = ticketResponse["ticketData"]?[0];

                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playpoints = ticketData["playpoints"]?.ToString();

                        Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {playpoints}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");

                        // 🖨️ Print the ticket only if printer is enabled
                        if (isPrinterEnabled)
                        {
                            // Fields are set before PrintTicket so the printout uses this ticket's
                            // points and times.
                            UIManager.Instance.barcodeGenerator.totalPoint = playpoints;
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + ex.Message);
            }
        }

        /// <summary>
        /// Reprints a ticket by calling the printticket API and printing only drawData results
        /// </summary>
        /// <param name="ticketId">The ticket ID to reprint</param>
        public void OnReprintButtonClicked(string ticketId)
        {
            // Only proceed if printer is enabled
            if (!isPrinterEnabled)
            {
                return;
            }

            // The user_id key supplies the id query parameter. An empty ticket id or user id logs
            // and stops before any request.
            string userId = PlayerPrefs.GetString("user_id");
            
            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }

            Debug.Log($"🔄 Reprinting ticket: {ticketId} for user: {userId}");
            
            // Call the API to get ticket details
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, userId));
        }

        /// <summary>
        /// Fetches ticket details and prints only the drawData results for reprint
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            // Uses the same printticket endpoint as a new ticket, but the bet values come from the
            // response's drawData rather than from a sent body.
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;
            Debug.LogError(url);
            // Assigned before the request, so the barcode text changes even when the fetch then
            // fails.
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
                JObject ticketResponse = JObject.Parse(request.downloadHandler.text);

                if (ticketResponse["success"]?.ToObject<bool>() == true)
                {
                    // First get ticket data for context (optional)
                    JToken ticketData = ticketResponse["ticketData"]?[0];
                    // When ticketData is absent, the previous ticket's points and times stay in
                    // the generator for this print.
                    if (ticketData != null)
                    {
                        string drawTime1 = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playpoints = ticketData["playpoints"]?.ToString();
                        
                        // Store basic ticket info for reprint if needed
                        UIManager.Instance.barcodeGenerator.totalPoint = playpoints;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawTime1;
                    }

                    // Get draw data - this is the main part for reprint
                    JToken drawData = ticketResponse["drawData"];
                    // HasValues is false for an empty array. That skips the loop and the layout
                    // refresh, but the ticket below still prints.
                    if (drawData != null && drawData.HasValues)
                    {
                        foreach (JToken item in drawData)
                        {
                            string drawNo = item["drawno"]?.ToString();       // "3", "4", etc.
                            // A missing drawtotal counts as 0, which the check below then skips.
                            int value = item["drawtotal"]?.ToObject<int>() ?? 0;

                            // Blank numbers and totals of zero or less are skipped, so those slots
                            // keep their earlier values. Numbers outside "1" to "12" log a
                            // warning.
                            if (!string.IsNullOrEmpty(drawNo) && value > 0)
                            {
                                Debug.Log($"Draw Item: {drawNo} = {value}");

                                switch (drawNo)
                                {
                                    case "1": UIManager.Instance.barcodeGenerator.m_BetValue1 = value; break;
                                    case "2": UIManager.Instance.barcodeGenerator.m_BetValue2 = value; break;
                                    case "3": UIManager.Instance.barcodeGenerator.m_BetValue3 = value; break;
                                    case "4": UIManager.Instance.barcodeGenerator.m_BetValue4 = value; break;
                                    case "5": UIManager.Instance.barcodeGenerator.m_BetValue5 = value; break;
                                    case "6": UIManager.Instance.barcodeGenerator.m_BetValue6 = value; break;
                                    case "7": UIManager.Instance.barcodeGenerator.m_BetValue7 = value; break;
                                    case "8": UIManager.Instance.barcodeGenerator.m_BetValue8 = value; break;
                                    case "9": UIManager.Instance.barcodeGenerator.m_BetValue9 = value; break;
                                    case "10": UIManager.Instance.barcodeGenerator.m_BetValue10 = value; break;
                                    case "11": UIManager.Instance.barcodeGenerator.m_BetValue11 = value; break;
                                    case "12": UIManager.Instance.barcodeGenerator.m_BetValue12 = value; break;
                                    default:
                                        Debug.LogWarning($"⚠️ Unknown drawno received: {drawNo}");
                                        break;
                                }
                            }
                        }

                        // Refreshes the layout only after every drawData item has been applied.
                        UIManager.Instance.barcodeGenerator.UpdateTicketItems(); // Refresh printed layout
                    }
                    
                    // Print the ticket only if printer is enabled
                    if (isPrinterEnabled)
                    {
                        // The only caller returns early when the printer is off, so this check
                        // passes on every call from it.
                        UIManager.Instance.barcodeGenerator.PrintTicket();
                    }
                    
                    
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + ex.Message);
            }
        }

        /// <summary>
        /// Requests the latest winning draw. UpdateTimerUI calls it once per round; it returns
        /// early when admin_id or m_gameId is empty.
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

            // Replace {0} and {1} with actual values in the URL
            string url = m_BaseUrl + string.Format(m_WinResult, gameId, adminId);

            StartCoroutine(GetRequest(url, ProcessWinResult));
        }

        /// <summary>
        /// Reads data[0] and stores it on the wheel animation: the draw index is drawno minus 1, so
        /// "7" gives 6, and the booster is stored as is. The two parses are independent, so a bad
        /// booster still stores the draw index, and a bad drawno still stores the booster. An empty
        /// or missing data array changes nothing.
        /// </summary>
        private void ProcessWinResult(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                JArray results = response["data"] as JArray;
                Debug.LogError("Win Result JSON: " + json);
                if (results != null && results.Count > 0)
                {
                    // 🎯 Get latest draw result
                    string drawno = results[0]["drawno"]?.ToString();
                    string booster = results[0]["booster"]?.ToString();
                    Debug.LogError("Resultt : "+ drawno);
                    Debug.LogError("Bosster : "+booster);

                    // 🎯 Parse or fallback
                    if (int.TryParse(drawno, out int parsedDraw))
                    {
                        // Convert draw value to index (14 becomes 13, 12 becomes 11, etc.)
                        // Formula: index = value - 1
                        int drawIndex = parsedDraw - 1;
                        UIManager.Instance.m_LuckyFruitAnim.m_NumberSpriteValue = drawIndex;
                        UIManager.Instance.m_LuckyFruitAnim.m_NumberValue = drawIndex;
                    }
                    else
                    {
                        Debug.LogError("❌ Failed to parse drawno: " + drawno);
                    }

                    // Parse booster directly without conversion
                    if (int.TryParse(booster, out int parsedBooster))
                    {
                        int boosterIndex = parsedBooster; // Direct usage without conversion
                        UIManager.Instance.m_LuckyFruitAnim.m_BoosterStopValue = boosterIndex;
                    }
                    else
                    {
                        Debug.LogError("❌ Failed to parse booster: " + booster);
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ No data found in win result.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing win result JSON: {e.Message}");
            }
        }

        /// <summary>
        /// Called at startup and at every zero crossing so the next-draw labels move on to the new
        /// window.
        /// </summary>
        public void FetchNextDrawTime()
        {
            string url = m_BaseUrl + m_DrawTime + m_gameId;
            StartCoroutine(GetRequest(url, ProcessNextDrawTime));
        }

        /// <summary>
        /// Joins data[0]'s open and close times with a space, turning missing fields into empty
        /// strings. Only m_NextDrawTimeText is null-checked, so writing the top label relies on it
        /// being assigned whenever the first one is.
        /// </summary>
        private void ProcessNextDrawTime(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                JArray draws = response["data"] as JArray;
                if (draws != null && draws.Count > 0)
                {
                    string open = draws[0]["timeopen"]?.ToString()??"";
                    string close = draws[0]["timeclose"]?.ToString() ?? "";
                    string combinedTime = open + " " + close;
                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = combinedTime;
                        m_NextDrawTimeText_Top.text = combinedTime;
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ No data found in next draw response.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing next draw JSON: {e.Message}");
            }
        }
        /// <summary>
        /// Reads user_id from PlayerPrefs and reports the balance through the callback, which also
        /// runs when the request fails.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The balance token is read as a string and parsed with the device's current culture; a
        /// missing or unparsable value gives 0. The loader hides only on success. A failed request
        /// reports 0 as well, which callers cannot tell apart from a real zero balance.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string json = request.downloadHandler.text;
                JObject jsonObject = JObject.Parse(json);

                // A missing balance key falls back to the string "0" before parsing.
                string balanceStr = jsonObject["balance"]?.ToString() ?? "0";
                float balance = float.TryParse(balanceStr, out float result) ? result : 0f;

                onBalanceReceived?.Invoke(balance);
                this.Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f); // Fallback
            }
        }

        /// <summary>
        /// Claims a ticket by posting ClaimBody serialized with Newtonsoft, so the keys are
        /// ticketid and id, the id taken from user_id. Empty input shows the no-win popup with a
        /// prompt and sends nothing. A parsed response shows the win popup when success is true and
        /// the no-win popup otherwise. Either way it reloads the balance and resets both totals to
        /// "0". A failed POST runs no callback, so no popup appears.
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

            string jsonBody = JsonConvert.SerializeObject(new ClaimBody
            {
                ticketid = ticketId,
                id = adminId
            });

            Debug.Log($"📝 Claim JSON Body: {jsonBody}");

            string url = m_BaseUrl + m_ClaimUrl;

            StartCoroutine(PostRequest(url, jsonBody, response =>
            {
                try
                {
                    JObject responseObj = JObject.Parse(response);
                    // The server's message is shown in whichever popup opens, with a fixed text
                    // when the key is missing.
                    string message = responseObj["message"]?.ToString() ?? "Unknown response.";

                    Debug.Log("Claim Response: " + response);

                    if (responseObj["success"]?.ToObject<bool>() == true)
                    {
                        ShowWinClaimPopup(message);

                    }
                    else
                    {
                        ShowNoWinPopup(message);
                    }
                    // Runs for won and lost claims alike, so the shown balance and totals are
                    // reset after any answered claim.
                    PlayerData.Instance.SetPlayerBalance(false);
                    UIManager.Instance.m_TotalBetPlaced.text = "0";
                    UIManager.Instance.m_TotalWinAmount.text = "0";

                }
                catch (Exception ex)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + ex.Message);
                    ShowNoWinPopup("Failed to process response.");
                }
            }));
        }


        /// <summary>
        /// Each call queues its own hide by method name. Two claims within 2 seconds therefore hide
        /// the popup 2 seconds after the first one.
        /// </summary>
        void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke("HideWinPopup", 2f); // Auto-hide after 2 seconds
        }

        void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);
            Invoke("HideNoWinPopup", 2f); // Auto-hide after 2 seconds
        }

        /// <summary>
        /// Reached through the delayed Invoke. Hiding calls RefreshInfo, so balance and history
        /// reload after the claim.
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

        /// <summary>
        /// Formats user id then game id into the draw-balance path. This fetch sends even when
        /// either id is empty.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        /// <summary>
        /// Uses only drawno, timeopen and timeclose from data. The draw number goes to the win
        /// number label, and the two times joined by a space go to the win draw time label. A data
        /// token that is not a JSON object becomes null, and the first field read then throws into
        /// the catch.
        /// </summary>
        private void ProcessDrawBalance(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);

                if (response["success"]?.ToObject<bool>() == true)
                {
                    JObject dataObj = response["data"] as JObject;

                    string timeOpen = dataObj["timeopen"]?.ToString();
                    string timeClose = dataObj["timeclose"]?.ToString();
                    string drawno = dataObj["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawno}");
                    
                    if (UIManager.Instance.m_WinNumber != null)
                    {
                        UIManager.Instance.m_WinNumber.text = drawno;
                    }

                    UIManager.Instance.m_WinNumber.text = drawno;
                    if (UIManager.Instance.m_WinDrawTime != null)
                    {
                        UIManager.Instance.m_WinDrawTime.text = timeOpen+" "+timeClose;
                    }
                    
                    


                }
            }
            catch (Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
        }

        /// <summary>
        /// Builds tempwinamount?id=&lt;user&gt;&amp;gameId=&lt;game&gt;. StartGame calls it, and so
        /// does the once-per-round fetch at 3 to 4 seconds. An empty user_id stops before the
        /// request.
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

            // The gameId parameter is appended by hand because the stored path ends at the user
            // id.
            string url = m_BaseUrl + m_TempWinAmountUrl + userId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }

        /// <summary>
        /// Missing fields default to false or 0. Both amounts are parsed before success is checked,
        /// so a non-numeric amount throws into the catch even on a failure response. On success the
        /// amounts are stored for the getters. The first successful response for this component
        /// also runs UIManager's previous-win check; isPrevChecked then blocks it, and later rounds
        /// only update the stored amounts.
        /// </summary>
        private void ProcessTempWinAmount(string json)
        {
            try
            {
                var responseObj = JObject.Parse(json);
                bool success = responseObj["success"]?.ToObject<bool>() ?? false;
                float winAmount = responseObj["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = responseObj["playamount"]?.ToObject<float>() ?? 0f;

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
                Debug.LogError($"❌ Error parsing temp win amount response: {e.Message}");
            }
        }
        
        /// <summary>
        /// Returns the last stored play amount, which is 0 until a successful temp-win response.
        /// </summary>
        public float GetPlayAmountValue()
        {
            return m_playAmount;
        }

        /// <summary>
        /// Returns the last stored win amount, which is 0 until a successful temp-win response.
        /// </summary>
        public float GetWinAmountValue()
        {
            return m_winAmount;
        }
        
        /// <summary>
        /// Claims the temporary win with a GET using the same id and gameId query as the fetch. An
        /// empty user_id stops before any request.
        /// </summary>
        public void ClaimTempWinAmount()
        {
            

            string userId = PlayerPrefs.GetString("user_id");
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            // Same query layout as FetchTempWinAmount, against the claim path.
            string url = m_BaseUrl + m_ClaimTempAmountUrl + userId + "&gameId=" + m_gameId;
            Debug.LogError("Claiming temp win amount from: " + url);

            StartCoroutine(GetRequest(url, ProcessClaimTempWinAmount));
        }

        /// <summary>
        /// Reloads the balance only when the response reports success; otherwise it logs the
        /// server's message.
        /// </summary>
        private void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                var claimObj = JObject.Parse(json);
                bool success = claimObj["success"]?.ToObject<bool>() ?? false;
                string message = claimObj["message"]?.ToString() ?? "No message provided.";

                if (success)
                {
                    Debug.Log($"Claim Message: {message}");
                    PlayerData.Instance.SetPlayerBalance(false);
                }
                else
                {
                    Debug.LogWarning($"Claim failed. Message: {message}");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing claim temp win amount: {e.Message}");
            }
        }
        
        /// <summary>
        /// Reloads the balance and asks the info panel to refresh game history. Both claim popups
        /// call this when they hide.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }


        /// <summary>
        /// Opens the detail popup before the request, so earlier values show while loading. The
        /// timed close is scheduled only on a successful response, so the popup stays open when the
        /// request fails or reports failure.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            // Ticket id and game id are concatenated into the query directly.
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTicketDetails));

        }
        
       /// <summary>
       /// Fills each detail label only when it is assigned. The game id label shows this
       /// component's m_gameId rather than a value from the response, and the result label shows
       /// drawno.
       /// </summary>
       private void ProcessTicketDetails(string json)
{
    try
    {
        JObject response = JObject.Parse(json);

        if (response["success"]?.ToObject<bool>() == true)
        {
            print("Ticket details fetched successfully: " + json);
            JToken data = response["data"];

            string ticketID = data["ticketId"]?.ToString();
            string playedPoints = data["playPoints"]?.ToString();
            string wonPoints = data["winPoints"]?.ToString();
            string result = data["drawno"]?.ToString();
            string result1 = data["booster"]?.ToString();

           
            
             if (m_PopUp != null)
                {
                    m_PopUp.SetActive(true);
                }
                if (m_ticketIdText != null)
                {
                    m_ticketIdText.text = ticketID;
                }
                if (m_GameId != null)
                {
                    m_GameId.text = m_gameId;
                }
                if (m_PlayedAmount != null)
                {
                    m_PlayedAmount.text = playedPoints;
                }
                if (m_WonAmount != null)
                {
                    m_WonAmount.text = wonPoints;
                }
                if (m_TicketDetailResult != null)
                {
                    m_TicketDetailResult.text = result;
                }
                // The popup closes by itself 2 seconds after details load.
                Invoke("DisableDetailPop",2);
        }
        else
        {
            Debug.LogWarning("⚠️ Ticket details fetch failed: " + (response["message"]?.ToString() ?? "Unknown error"));
        }
    }
    catch (Exception e)
    {
        Debug.LogError("❌ Error parsing ticket details: " + e.Message);
    }
}
// Public method to manually disable the detail pop-up
    public void DisableDetailPop()
{
    // Also the target of the delayed Invoke scheduled by ProcessTicketDetails.
    m_PopUp.SetActive(false);
}


        #region PostRequest
        /// <summary>
        /// Read with JsonUtility, so only public fields whose names match the JSON keys are filled.
        /// time stays a string until ProcessTimeResponse parses it.
        /// </summary>
        [System.Serializable]
        private class TimeApiResponse
        {
            public string time;         // e.g. "240.59"
            public float totalTimer;    // e.g. 60

            public string gameId;
            public string type;
            
        }
        
        /// <summary>
        /// One number's stake in a bet. The barcode mapping recognizes drawno only as "1" through
        /// "12", and drawtotal is truncated to int when copied for printing.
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
        /// JSON body of the createbet POST, written by JsonUtility. The CreateBet callback reads
        /// the same type back from the sent string. totalBet travels as a string.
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

        

        /// <summary>
        /// Serialized with Newtonsoft into keys ticketid and id; id carries the user_id value.
        /// </summary>
        [Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }
        #endregion

        #region DrawResult
        /// <summary>
        /// One draw record as parsed by JsonUtility. booster must be a JSON number to fill the int
        /// field, and drawno is a string that is parsed to int where the wheel needs it.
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

        /// <summary>
        /// ProcessGameHistory changes the history only when success is true and data has at least
        /// one item.
        /// </summary>
        [Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public List<DrawResult> data;
        }
        #endregion

        #region Device Log
        /// <summary>
        /// Hidden in Start and shown by ShowPopupAndRedirect before the Login scene loads.
        /// </summary>
        public GameObject UserAlreadyLoginPopup;
        /// <summary>
        /// Polls the device-id endpoint without end. Each pass waits for the GET and its callback
        /// to finish, then 2 more seconds, so checks are at least 2 seconds apart. When the server
        /// returns a non-empty device id that differs from this device's, the popup-and-redirect
        /// coroutine starts. An empty id, an unreachable server or unparsable JSON changes nothing.
        /// </summary>
        private IEnumerator DeviceIdCheckerLoop()
        {
            while (true)
            {
                // Re-read on every pass, so a changed user_id takes effect on the next check.
                string userId = PlayerPrefs.GetString("user_id");

                string url = m_BaseUrl + m_CheckDeviceIdUrl + userId;

                // Yielding on the nested coroutine pauses this loop until the request and its
                // callback finish.
                yield return StartCoroutine(GetRequest(url, response =>
                {
                    try
                    {
                        JObject responseObj = JObject.Parse(response);
                        bool status = responseObj["status"]?.ToObject<bool>() ?? false;
                        string receivedDeviceId = responseObj["deviceId"]?.ToString() ?? "";

                        if (!string.IsNullOrEmpty(receivedDeviceId) && receivedDeviceId != localDeviceId)
                        {
                            StartCoroutine(ShowPopupAndRedirect());
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("❌ Error parsing CheckDeviceId response: " + e.Message);
                    }
                }));

                yield return new WaitForSeconds(2f); // Wait 2 seconds before next check
            }
        }

        /// <summary>
        /// Shows the popup when it is assigned, waits 2 seconds, then loads the scene named Login.
        /// </summary>
        private IEnumerator ShowPopupAndRedirect()
        {
            // Show the pop-up (you need to assign this in the Inspector)
            if (UserAlreadyLoginPopup != null)
            {
                UserAlreadyLoginPopup.SetActive(true);
            }

            // Wait for 2 seconds
            yield return new WaitForSeconds(2f);

            // Redirect to login scene
            UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
        }

        /// <summary>
        /// Turns true on the first successful temp-win response, and nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool isPrevChecked;

        /// <summary>
        /// Starts the polling loop at most once. The handle is never cleared, so StartGame calls
        /// after a resume leave the running loop alone.
        /// </summary>
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
            {
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
            }
        }
        #endregion

        #region PreviousBets
        /// <summary>
        /// Shows the loader, then requests the user's saved bets for this game. With a missing user
        /// or game id it returns after the loader is already shown. In this class only StartGame's
        /// printer-off branch calls it.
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

            // User id fills {0} and game id {1}, matching the path.
            string url = m_BaseUrl + string.Format(m_PreviousBetsUrl, userId, gameId);
            StartCoroutine(GetRequest(url, ProcessPreviousBets));
        }
        /// <summary>
        /// An empty data array re-enables the bet buttons and returns. A non-empty one disables
        /// them and collects items with a non-blank drawno and positive sumDrawQty. BetManager then
        /// adds the previous bet and rebuilds from the list, in that order. The rebuild runs even
        /// if every item was filtered out, and the buttons stay disabled. success false or a
        /// missing array only logs a warning and leaves the buttons as they were.
        /// </summary>
        private void ProcessPreviousBets(string json)
        {
            try

            {
                JObject response = JObject.Parse(json);

                if (response["success"]?.ToObject<bool>() == true)
                {
                    JArray dataArray = response["data"] as JArray;

                    if (dataArray != null)
                    {
                        // ✅ Add this log to show the raw data
                        Debug.LogError("Previous bets data received: " + json);

                        // ✅ Check if the array is empty
                        if (dataArray.Count == 0)
                        {
                            // No saved bets, so betting opens for this round.
                            UIManager.Instance.SetButtonInteractable(true);
                            return;
                        }

                        UIManager.Instance.SetButtonInteractable(false);

                        List<PreviousBetData> previousBets = new List<PreviousBetData>();

                        foreach (JToken item in dataArray)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            // Read as int; a missing quantity becomes 0 and the check below skips
                            // that item.
                            int qty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && qty > 0)
                            {
                                previousBets.Add(new PreviousBetData
                                {
                                    drawno = drawNo,
                                    sumDrawQty = qty
                                });

                                Debug.LogError($"DrawNo: {drawNo} | Qty: {qty}");
                            }
                        }

                        // Called before the rebuild, and only when the server returned at least
                        // one item.
                        BetManager.Instance.AddPlayerPrevBet();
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
        /// Carries one restored number and its summed quantity to BetManager.RebuildPreviousBets.
        /// </summary>
        [System.Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }
        #endregion

        /// <summary>
        /// Shared POST helper. It sends the JSON string as a raw UTF-8 body with Content-Type
        /// application/json and buffers the reply. As with GetRequest, the callback runs only on
        /// Success, and failures are logged and dropped. The request is disposed when the using
        /// block exits.
        /// </summary>
        private IEnumerator PostRequest(string url, string jsonBody, System.Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                // The body is encoded to UTF-8 bytes for the raw upload handler.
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
    }
}
