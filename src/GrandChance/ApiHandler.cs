/*
 * Runs the client side of a timed draw game against a REST backend: it keeps a round countdown in
 * step with the server, loads draw history, the next draw time and the winning number, places
 * bets, claims tickets, prints or reprints tickets, and keeps checking the device id. Awake loads
 * the base URL and picks printer mode, and Start calls StartGame, which starts several GET
 * coroutines at once whose callbacks can finish in any order. The timer response starts
 * SyncedCountdown, which calls UpdateTimerUI every frame; that method fires the no-more-bets
 * lockout and the win-result fetch at set seconds and clears those one-shot flags when a round
 * restarts. Every URL is m_BaseUrl plus a relative path, filled from m_gameId and the "user_id"
 * and "admin_id" PlayerPrefs keys, so Awake must run before any request is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace GrandChance
{
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake; only its baseUrl is read, into m_BaseUrl.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// The first instance to run Awake claims this; any later copy destroys its own GameObject.
        /// </summary>
        public       static ApiHandler Instance { get; private set; }
        /// <summary>
        /// Prefix for every request URL. Awake overwrites any Inspector value when ApiConfig is
        /// found and leaves it as it was when ApiConfig is missing.
        /// </summary>
        public               string    m_BaseUrl;
        /// <summary>
        /// Relative endpoint paths: a path ending in "=" gets an id appended directly, and a path
        /// with {0}/{1} is filled through string.Format in the argument order its caller uses.
        /// </summary>
        private              string    m_Timer                = "/api/app/gettimer?gameId=";
        private              string    m_CreateBet            = "/api/app/createbet";
        private              string    m_Balance              = "/api/app/getBalance?id=";
        /// <summary>
        /// Filled as adminId then gameId; the row limit is fixed in the path.
        /// </summary>
        private              string    m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=10";
        /// <summary>
        /// Filled with gameId first and adminId second, the order FetchWinResult passes them in.
        /// </summary>
        private              string    m_WinResult            = "/api/app/winresult?gameId={0}&adminId={1}";
        private              string    m_DrawTime             = "/api/app/nextdraw?gameId=";
        private              string    m_ClaimUrl             = "/api/app/claim";
        private              string    m_PreviousBetsUrl      = "/api/app/previousbets?userId={0}&gameId={1}";
        /// <summary>
        /// FetchTempWinAmount appends the user id and then "&amp;gameId=" plus m_gameId; the claim
        /// path below is built the same way.
        /// </summary>
        private              string    m_TempWinAmountUrl     = "/api/app/tempwinamount?id=";
        private              string    m_ClaimTempAmountUrl   = "/api/app/claimtempamount?id=";
        private              string    m_CheckDeviceIdUrl     = "/api/app/checkdeviceid?userId=";
        /// <summary>
        /// Filled as userId then gameId by FetchDrawBalance.
        /// </summary>
        private              string    m_DrawBalance          = "/api/app/getdrawbalance?userId={0}&gameId={1}";



        /// <summary>
        /// Seconds left in the round, recalculated every frame by SyncedCountdown and floored at 0
        /// by Mathf.Max.
        /// </summary>
        public float                                     currentTime;
        public Image                                     timerFillerImage;
        /// <summary>
        /// Full round length from the server's totalTimer. It is the countdown's restart value, the
        /// divisor of the fill ratio and the reference for the flag reset in UpdateTimerUI.
        /// </summary>
        private float                                    maxTime;
        public TextMeshProUGUI                           m_NextDrawTimeText;
        public TextMeshProUGUI                           m_GameIdText;
        /// <summary>
        /// Game id set in the Inspector; it goes into most request URLs and is shown in
        /// m_GameIdText by Start.
        /// </summary>
        public string                                    m_gameId;
        [Header("Claim")] public GameObject              winClaimPopup;
        public                   TextMeshProUGUI         winClaimMessageText;
        
        [Header("No Win Claim Popup")] 
        public GameObject              noWinPopup;
        public TextMeshProUGUI         noWinMessageText;

        [Header("Ticket Details")]
        public GameObject              m_PopUp;
        public TextMeshProUGUI         m_ticketIdText;
        public TextMeshProUGUI         m_GameId;
        public TextMeshProUGUI         m_PlayedAmount;
        public TextMeshProUGUI         m_WonAmount;
        public TextMeshProUGUI         m_TicketDetailResult;
        public GameObject              Loader;

        [Header("Printer")]
        public bool isPrinterEnabled = false;
        /// <summary>
        /// Handle of the running countdown, so that a new sync or a resume can stop the old loop
        /// before starting another.
        /// </summary>
        private Coroutine              timerCoroutine;
        /// <summary>
        /// One-shot guard so the no-more-bets lockout runs once per round; it is cleared near the
        /// start of the next round.
        /// </summary>
        private bool                   noMoreBetsCalled       = false;
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// Seconds remaining as reported by the server at the moment localStartTimestamp was taken;
        /// remaining = serverStartTime - (now - localStartTimestamp).
        /// </summary>
        private float                  serverStartTime;
        private float                  localStartTimestamp;
        /// <summary>
        /// Loop condition of SyncedCountdown; ProcessTimeResponse sets it to true on each
        /// successful sync.
        /// </summary>
        private bool                   timerRunning           = false;
        /// <summary>
        /// Cached results of the temp-win-amount request, replaced only when the response reports
        /// success and read through GetWinAmountValue and GetPlayAmountValue.
        /// </summary>
        private float                  m_winAmount            = 0f;
        private float                  m_playAmount           = 0f;
        /// <summary>
        /// One-shot guard for the win-result fetch inside the 3–4 second window.
        /// </summary>
        private bool                   hasFetchedWinResult    = false;

        #region Device Check Variables

        /// <summary>
        /// Captured once in Awake and compared against the deviceId returned by each device check.
        /// </summary>
        private string localDeviceId;
        /// <summary>
        /// Makes sure the wheel angle is set from the draw history only the first time a history
        /// response arrives.
        /// </summary>
        private bool   isInitallyPreviewSet;
        /// <summary>
        /// Makes sure CheckPreviousWinnValue is called only after the first successful
        /// temp-win-amount response.
        /// </summary>
        private bool   isPrevChecked;
        public GameObject UserAlreadyLoginPopup;

        #endregion

        /// <summary>
        /// Non-null once the polling loop has started, so StartDeviceCheckLoop never starts a
        /// second loop.
        /// </summary>
        private Coroutine checkDeviceCoroutine;

        void Awake()
        {
            // Singleton setup: only the first instance loads the config and the device id, and a
            // duplicate returns before the printer check.
            if (Instance == null)
            {
                Instance  = this;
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

                localDeviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // DeviceCheck.Instance is used without a null check, so it must already exist here.
            // Mobile turns printing off, and that flag decides whether CreateBet prints a ticket
            // and whether StartGame restores earlier bets.
            if (DeviceCheck.Instance.GetIsMobile())
            {
                isPrinterEnabled = false;
            }
            else
            {
                isPrinterEnabled = true;
            }
        }

        void Start()
        {
            // Start runs after every Awake, so m_BaseUrl is set by the time StartGame builds URLs;
            // the popups are hidden first so that only responses can show them.
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);
            m_GameIdText.text = m_gameId;
            StartGame();
        }

        void OnApplicationPause(bool pause)
        {
            // On pause the player's current bets are cleared without returning coins. On resume
            // the old countdown is stopped and StartGame syncs time and data again; the
            // device-check loop is not doubled because its handle is already set.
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

        public void StartGame()
        {
            // The requests below run as parallel coroutines, so their callbacks may arrive in any
            // order. The loader shown here is hidden by the success path of GetUserPointsBalance.
            PlayerData.Instance.SetPlayerBalance(false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            StartDeviceCheckLoop();

            // Without a printer (mobile), the bets placed earlier in the round are also restored
            // from the server; both branches fetch the temp win amount.
            if (isPrinterEnabled == false)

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
            // The response goes to ProcessTimeResponse, which starts or restarts the countdown.
            string url = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        private void ProcessTimeResponse(string json)
        {
            try
            {
                // JsonUtility fills TimeApiResponse by field name; "time" arrives as a string and
                // "totalTimer" as a number.
                TimeApiResponse timeData = JsonUtility.FromJson<TimeApiResponse>(json);

                if (timeData != null && !string.IsNullOrEmpty(timeData.time))
                {
                    // maxTime is taken even if the time string then fails to parse, in which case
                    // the countdown that is already running keeps going.
                    maxTime = timeData.totalTimer;
                    Debug.LogError("Total Timer " + timeData.totalTimer + " MaxTime : " + maxTime);

                    // Parsing uses the invariant culture, so "45.5" reads as 45.5 even on a device
                    // whose locale uses a decimal comma.
                    if (float.TryParse(timeData.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float serverTime))
                    {
                        serverStartTime     = serverTime;
                        // realtimeSinceStartup ignores Time.timeScale, so the countdown follows
                        // wall-clock time even if the game is slowed or paused in scale.
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning        = true;

                        // Stopping the previous loop keeps two countdowns from writing the timer
                        // UI and firing the round triggers twice.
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

        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                // Example: the server reports 45 when realtimeSinceStartup is 100.0; at 112.5
                // elapsed is 12.5, so currentTime is 32.5.
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - elapsed);

                // UpdateTimerUI sees the zero frame before HandleZeroTime runs, so the threshold
                // checks also run at 0.
                UpdateTimerUI(currentTime);

                if (currentTime <= 0)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");
                    HandleZeroTime();
                    
                    // 🔁 Re-sync time
                    serverStartTime     = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null; // wait 1 frame
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // The "0" format rounds to the nearest whole number, so 10.6 shows as "11" while
                // the 11-second check below uses the raw float.
                string formattedTime = time.ToString("0");

                // The text is written only when it changes, which avoids rebuilding the
                // TextMeshPro mesh every frame.
                if (UIManager.Instance.m_TimerText.text != formattedTime)
                {
                    UIManager.Instance.m_TimerText.text = formattedTime;
                }
                else if (time == 0)
                {
                    // When the time is exactly 0 and "0" is already shown, the literal "60" is
                    // written whatever maxTime is.
                    UIManager.Instance.m_TimerText.text = "60";
                }
            }

            // Call no-more-bets logic at 11s
            if (time <= 11 && !noMoreBetsCalled)
            {
                print("No Autoo Called"); 
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
                noMoreBetsCalled                                             = true;
                UIManager.Instance.StopGlowHomeClaim();
            }

            // Once per round, in the one-second window (3, 4]: the winning number is fetched so
            // that it is on the roulette before HandleZeroTime spins it at 0, and the temp win
            // amount is refreshed. A frame must land inside the window for this to fire.
            if (time > 3 && time <= 4 && !hasFetchedWinResult)
            {
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // Reset once timer resets
            if (time >= maxTime - 1)
            {
                noMoreBetsCalled    = false;
                hasFetchedWinResult = false;
            }
            // Fill image handling
            if (timerFillerImage != null)
            {
                // Ensure fill is within 0–1
                float fillAmount = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fillAmount;
            }
        }

        void HandleZeroTime()
        {
            // currentTime is 0 at this point, so "0" stays visible. The wheel spins with the stop
            // values ProcessWinResult wrote during the 3–4 second window, and the next draw time
            // is requested for the new round.
            if (UIManager.Instance != null)
            {
                // Keep showing 0 before restarting
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
                FetchNextDrawTime();
            }
        }

        /// <summary>
        /// Shared GET helper. The callback runs only on a successful result and gets the raw body,
        /// and each callback does its own JSON parsing inside try/catch. The using block disposes
        /// the request after the callback returns.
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
                    Debug.Log("Url : "+url);
                    Debug.LogError("GET Error: " + request.error);
                }
            }
        }

           public void FetchLastDrawResults()
            {
                
                // The admin id comes from PlayerPrefs; if it or the game id is missing, no request
                // is sent.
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
                     /// The newest draw (index 0) becomes a special card instantiated under the
                     /// history parent, and the rest go through AddHistoryItem. History is cleared
                     /// only when a non-empty list arrives, so a failed or empty response leaves
                     /// the old entries in place.
                     /// </summary>
                     private void ProcessGameHistory(string json)
            {
                try
                {
                    DrawResultResponse response = JsonUtility.FromJson<DrawResultResponse>(json);
                    Debug.LogError("History Draw Results JSON: " + json);
                    if (response != null && response.success && response.data != null && response.data.Count > 0)
                    {
                        GameHistoryHandler.Instance.ClearAllData();
                        // Parse first object as special card
                        DrawResult firstItem = response.data[0];
                        if (!string.IsNullOrEmpty(firstItem.drawno))
                        {
                            string drawNo = firstItem.drawno;
                            string timeOpen = firstItem.timeopen;
                            string timeClose = firstItem.timeclose;
                            int booster = firstItem.booster;

                            // Opening and closing times are joined with one space into the card's
                            // date label.
                            string formattedDate = timeOpen + " " + timeClose;

                            Sprite boosterSprite = null;
                            // Booster values map to sprites from 2 upward: booster 2 uses sprite 0
                            // and booster 3 uses sprite 1; a booster of 1 or less, or one past the
                            // end of the list, gets no sprite.
                            if (booster > 1 && (booster - 2) < GameHistoryHandler.Instance.boosterSprites.Count)
                            {
                                boosterSprite = GameHistoryHandler.Instance.boosterSprites[booster - 2];
                            }

                            if (UIManager.Instance != null && UIManager.Instance.m_SpecialHistoryPrefab != null)
                            {
                                Transform parent = GameHistoryHandler.Instance.m_HistoryBaseParent;
                                HistoryBase_Special cardInstance = Instantiate(UIManager.Instance.m_SpecialHistoryPrefab, parent);
                                cardInstance.SetSpecialCard(drawNo, formattedDate, booster, boosterSprite);
                            }

                            // The wheel is set to the latest draw number only the first time, so
                            // later history refreshes do not move the wheel.
                            if(!isInitallyPreviewSet)
                            {
                                var roulette = UIManager.Instance?.roulette;
                                if (roulette != null)
                                {
                                    roulette.SetWheelAngle(drawNo);
                                }
                                isInitallyPreviewSet= true;
                            }
                        }

                        // Remaining items
                        for (int i = 1; i < response.data.Count; i++)
                        {
                            DrawResult item = response.data[i];
                            if (!string.IsNullOrEmpty(item.drawno))
                            {
                                string drawNo = item.drawno;
                                string timeOpen = item.timeopen;
                                string timeClose = item.timeclose;
                                int booster = item.booster;

                                GameHistoryHandler.Instance.AddHistoryItem(drawNo, timeOpen, timeClose, booster);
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
        /// Builds the bet body from PlayerPrefs ids and m_gameId and POSTs it. The response handler
        /// does nothing further in non-printer mode; in printer mode it starts the ticket print and
        /// loads the per-number bet values into the barcode generator.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string adminId = PlayerPrefs.GetString("admin_id");
                CreateBetBody body = new CreateBetBody
                {
                    userId   = userId,
                    adminId  = adminId,
                    gameId = m_gameId,
                    totalBet = totalBet,
                    draws    = draws
                };
            
                // JsonUtility serializes the public fields of the [Serializable] CreateBetBody and
                // SimpleDraw classes, and the field names become the JSON keys.
                string jsonBody = JsonUtility.ToJson(body);
                string postUrl = m_BaseUrl + m_CreateBet;
                  Debug.LogError("CreateBet POST URL: " + postUrl + " | BODY: " + jsonBody);
            
         
            
                StartCoroutine(PostRequest(postUrl, jsonBody, (response) =>
                {
                    Debug.Log("CreateBet Response: " + response);
            
                    // Without a printer, the response is only logged.
                    if (!isPrinterEnabled)
                        return;
                    // Try to parse ticketId from response
                    try
                    {
                        JObject parsed = JObject.Parse(response);
                        // Reads ticketData.ticketid and ticketData.playpoints with
                        // null-conditional access, so missing keys give null instead of throwing.
                        string ticketId = parsed["ticketData"]?["ticketid"]?.ToString();
                        string points = parsed["ticketData"]?["playpoints"]?.ToString();
                        
                        if (!string.IsNullOrEmpty(ticketId))
                        {
                            Debug.Log("🎟️ Ticket ID: " + ticketId);
                            UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
                            string printUserId = PlayerPrefs.GetString("user_id");
                            // The print coroutine sends its request and yields at once, so the
                            // bet-value loop below finishes in this same callback before the
                            // ticket details arrive and PrintTicket runs.
                            StartCoroutine(FetchAndPrintTicketDetails(ticketId, printUserId));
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
                    
                      // The posted JSON is read back to get the draws. Each drawno "0" to "9" sets
                      // the matching bet value with its total cut to an int (12.9 becomes 12); any
                      // other drawno is ignored.
                      CreateBetBody postedBody = JsonUtility.FromJson<CreateBetBody>(jsonBody);
                    var barcodeGenerator = UIManager.Instance.barcodeGenerator;

                    foreach (var draw in postedBody.draws)
                    {
                        float value = draw.drawtotal;

                        switch (draw.drawno)
                        {
                            case "0":
                                barcodeGenerator.m_BetValue0 = (int)value;
                                break;
                            case "1":
                                barcodeGenerator.m_BetValue1 = (int)value;
                                break;
                            case "2":
                                barcodeGenerator.m_BetValue2 = (int)value;
                                break;
                            case "3":
                                barcodeGenerator.m_BetValue3 = (int)value;
                                break;
                            case "4":
                                barcodeGenerator.m_BetValue4 = (int)value;
                                break;
                            case "5":
                                barcodeGenerator.m_BetValue5 = (int)value;
                                break;
                            case "6":
                                barcodeGenerator.m_BetValue6 = (int)value;
                                break;
                            case "7":
                                barcodeGenerator.m_BetValue7 = (int)value;
                                break;
                            case "8":
                                barcodeGenerator.m_BetValue8 = (int)value;
                                break;
                            case "9":
                                barcodeGenerator.m_BetValue9 = (int)value;
                                break;
                        }
                    }

                    // Runs once, after all bet values for this ticket are set.
                    barcodeGenerator.UpdateTicketItems();

                }));
            }

// ✅ Separate coroutine to handle second API call
private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
{
    // The second argument goes into the "id" query parameter; CreateBet passes the user id. The
    // request is sent, the body parsed, and on success the first element of ticketData supplies
    // the fields printed on the ticket.
    string ticketDetailUrl = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + adminId;
    UnityWebRequest request = UnityWebRequest.Get(ticketDetailUrl);
    yield return request.SendWebRequest();

    if (request.result != UnityWebRequest.Result.Success)
    {
        Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
        yield break;
    }

    try
    {
        JObject res = JObject.Parse(request.downloadHandler.text);
        // A missing "success" key counts as failure.
        bool success = res["success"]?.ToObject<bool>() ?? false;

        if (success)
        {
            // Extract ticketData fields
            JToken ticketData = res["ticketData"]?[0];

            if (ticketData != null)
            {
                string drawTime = ticketData["drawtime"]?.ToString();
                string ticketTime = ticketData["ticketTime"]?.ToString();
                string playpoints = ticketData["playpoints"]?.ToString();

                Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {playpoints}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");

                // Printer mode is checked again because it can change between the bet and this
                // response.
                if (isPrinterEnabled)
                {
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
    catch (Exception e)
    {
        Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
    }
}
public void OnReprintButtonClicked(string ticketId)
{
    // Reprinting does nothing in non-printer mode and needs both a ticket id and a logged-in user
    // id.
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
/// Unlike the print after a bet, the bet values here come from the server's drawData array and not
/// from a locally built body, so a reprint shows what the backend recorded for the ticket.
/// </summary>
private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
{
    // Construct URL
    string ticketDetailUrl = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;
    Debug.LogError(ticketDetailUrl);
    // The barcode text is set before the request, so it holds this ticket id even if the request
    // then fails.
    UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
    UnityWebRequest request = UnityWebRequest.Get(ticketDetailUrl);
    yield return request.SendWebRequest();

    if (request.result != UnityWebRequest.Result.Success)
    {
        Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
        yield break;
    }

    try
    {
        JObject res = JObject.Parse(request.downloadHandler.text);
        bool success = res["success"]?.ToObject<bool>() ?? false;

        if (success)
        {
            var ticketData = res["ticketData"]?[0];
            if (ticketData != null)
            {
                string drawTime = ticketData["drawtime"]?.ToString();
                string ticketTime = ticketData["ticketTime"]?.ToString();
                string playpoints = ticketData["playpoints"]?.ToString();

                UIManager.Instance.barcodeGenerator.totalPoint = playpoints;
                UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                
            }
            
            
            // This repeats the success check already passed above, so the drawData block runs
            // whenever success is true.
            if (res["success"]?.ToObject<bool>() == true)
{
    var drawData = res["drawData"];
    
    if (drawData != null && drawData.HasValues)
    {
       
        foreach (var item in drawData)
        {
            string drawNo = item["drawno"]?.ToString();
            // A missing drawtotal counts as 0 and is skipped by the check below, as are empty draw
            // numbers.
            int drawTotal = item["drawtotal"]?.ToObject<int>() ?? 0;

            if (!string.IsNullOrEmpty(drawNo) && drawTotal > 0)
            {
                Debug.Log($"Draw Item: {drawNo} = {drawTotal}");

                switch (drawNo)
                {
                    case "0":
                        UIManager.Instance.barcodeGenerator.m_BetValue0 = drawTotal;
                        break;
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
                    default:
                        Debug.LogWarning("⚠️ Unknown drawno received: " + drawNo);
                        break;
                }
            }
        }
        // Ticket items are rebuilt once after the loop, and only when drawData has entries.
        UIManager.Instance.barcodeGenerator.UpdateTicketItems();
    }
    else
    {
        Debug.Log("ℹ️ No drawData entries found.");
    }
}
            // The ticket prints whenever success is true, even when ticketData was missing and the
            // totals were not set.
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
public void FetchWinResult()
{
    // Same id checks as FetchLastDrawResults; nothing is sent when either id is empty.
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
/// Takes drawno and booster from the first element of "data" as strings and stores them on the
/// roulette, which spins at zero in HandleZeroTime. An empty or missing array only logs a warning
/// and leaves the old values.
/// </summary>
private void ProcessWinResult(string json)
{
    try
    {
        JObject jsonObj = JObject.Parse(json);
        JArray dataArray = jsonObj["data"] as JArray;
        Debug.LogError("Win Result JSON: " + json);
        if (dataArray != null && dataArray.Count > 0)
        {
            string drawNo = dataArray[0]["drawno"]?.ToString();
            string boosterNo = dataArray[0]["booster"]?.ToString();
            UIManager.Instance.roulette.InnerStop = drawNo;
            UIManager.Instance.roulette.m_BoosterValue = boosterNo;
            Debug.LogError("WIN NUMBER: " + drawNo);
            Debug.LogError("BOOSTER: " + boosterNo);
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

public void FetchNextDrawTime()
{
    // Called from StartGame and again at each zero in HandleZeroTime, so the label moves on every
    // round.
    string url = m_BaseUrl + m_DrawTime + m_gameId;
    StartCoroutine(GetRequest(url, ProcessNextDrawTime));
}

private void ProcessNextDrawTime(string json)
{
    try
    {
        JObject jsonObj = JObject.Parse(json);
        JArray dataArray = jsonObj["data"] as JArray;

        if (dataArray != null && dataArray.Count > 0)
        {
            // Handle onopen properly
            string rawOpen = dataArray[0]["timeopen"]?.ToString() ?? "";
            string timeopen = rawOpen;

            string timeclose = dataArray[0]["timeclose"]?.ToString() ?? "";

            string dateAndTime = timeopen + " " + timeclose;

            if (m_NextDrawTimeText != null)
            {
                m_NextDrawTimeText.text = dateAndTime;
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

     #region Balance
/// <summary>
/// Uses the logged-in user id from PlayerPrefs; the result comes back through the callback, not as
/// a return value.
/// </summary>
public void GetUserBalance(Action<float> onBalanceReceived)
   {
       string userId = PlayerPrefs.GetString("user_id");
       StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
   }

   /// <summary>
   /// A successful response gives the "balance" field as a float, with 0 when the field is missing
   /// or does not parse. A failed request also reports 0, but only success hides the loader.
   /// </summary>
   public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
   {
       string url = m_BaseUrl + m_Balance + userId;

       UnityWebRequest request = UnityWebRequest.Get(url);
       yield return request.SendWebRequest();

       if (request.result == UnityWebRequest.Result.Success)
       {
           string json = request.downloadHandler.text;
           JObject obj = JObject.Parse(json);

           string balanceStr = obj["balance"]?.ToString() ?? "0";
           float balanceFloat = 0f;
           // float.TryParse without a culture uses the device's current culture for the decimal
           // separator.
           if (float.TryParse(balanceStr, out float parsedBalance))
           {
               balanceFloat = parsedBalance;
           }

           onBalanceReceived?.Invoke(balanceFloat);
           this.Loader.SetActive(false);
       }
       else
       {
           Debug.LogError("Balance request error: " + request.error);
           onBalanceReceived?.Invoke(0f);
       }
   }



#endregion

 


#region  Tiket CLaim

        /// <summary>
        /// Sends a ticket claim for the logged-in user. The server's message is shown in the win
        /// popup when success is true and in the no-win popup otherwise, and an empty ticket id or
        /// user id shows the no-win popup without sending anything.
        /// </summary>
        public void OnClaimButtonClicked(string ticketID)
        {
            // Get inputs
            string ticketId = ticketID;
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(userId))
            {
                ShowNoWinPopup("Please enter a valid ticket ID and make sure you're logged in.");
                return;
            }

            // Create claim body
            ClaimBody claimData = new ClaimBody
            {
                ticketid = ticketId,
                id = userId
            };

             // Serialized with Newtonsoft, so the JSON keys are the field names ticketid and id.
             string jsonClaim = JsonConvert.SerializeObject(claimData);
    Debug.Log("📝 Claim JSON Body: " + jsonClaim);

    // Post the claim
    string claimUrl = m_BaseUrl + m_ClaimUrl;
    StartCoroutine(PostRequest(claimUrl, jsonClaim, (response) =>

            {
                try
                {
                    JObject res = JObject.Parse(response);
                    string message = res["message"]?.ToString() ?? "Unknown response.";
                    // A missing success key counts as a failed claim, and a missing message shows
                    // "Unknown response.".
                    bool success = res["success"]?.ToObject<bool>() ?? false;

                    if (success)
                    {
                        ShowWinClaimPopup(message);
                    }
                    else
                    {
                        ShowNoWinPopup(message);
                    }

                    // Whether the claim succeeded or failed, the balance is reloaded and the bet
                    // and win totals reset to "0".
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

        #endregion

        #region TempClaim

        /// <summary>
        /// Both popups close themselves after 2 seconds through Invoke; nameof keeps the method
        /// name in step with a rename. Closing calls RefreshInfo.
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

        #endregion

        #region Send Winning Result

        /// <summary>
        /// The response fills the win number and draw time labels in UIManager.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;
            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        private void ProcessDrawBalance(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);
                // Only an explicit true passes; "data" is read as an object with timeopen,
                // timeclose and drawno.
                if (jsonObj["success"]?.ToObject<bool>() == true)
                {
                    JObject dataObj = jsonObj["data"] as JObject ;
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
            catch (Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
            
        }
        
        
        public void FetchTempWinAmount()
        {
            // Logs at error level on every call before building the request.
            Debug.LogError($"❌ AMT.");
            
            string userId = PlayerPrefs.GetString("user_id");
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            // Example: user id "U1" with game id "G1" gives base +
            // "/api/app/tempwinamount?id=U1&gameId=G1".
            string url = m_BaseUrl + m_TempWinAmountUrl + userId + "&gameId="+ m_gameId;
            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }
        
        /// <summary>
        /// Parses winamount and playamount, with 0 when a field is missing, but stores them only
        /// when success is true. The first successful response then calls CheckPreviousWinnValue
        /// once, after the values are stored, so the getters already return them.
        /// </summary>
        private void ProcessTempWinAmount(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);

                bool success = response["success"]?.ToObject<bool>() ?? false;
                float winAmount = response["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = response["playamount"]?.ToObject<float>() ?? 0f;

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

        public float GetWinAmountValue()
        {
            return m_winAmount;
        }

        public float GetPlayAmountValue()
        {
            return m_playAmount;
        }
        
        
        /// <summary>
        /// The claim is a GET with the same id and gameId query shape as the temp-win-amount
        /// request; a successful response reloads the player balance.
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
        
        private void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);

                // A missing success key counts as failure, and a missing message shows "No message
                // provided.".
                bool success = response["success"]?.ToObject<bool>() ?? false;
                string message = response["message"]?.ToString() ?? "No message provided.";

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
                Debug.LogError("❌ Error parsing claim temp win amount: " + e.Message);
            }
        }


        #endregion

        #region Refresh API

        /// <summary>
        /// Reloads the balance and the info panel's game history; both claim popups call this when
        /// they close.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        #endregion

        #region Ticket Details

        /// <summary>
        /// The popup opens right away, before the response arrives. On success it is filled and
        /// closes after 2 seconds; on failure it stays open until DisableDetailPop is called.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            // Construct the URL with query parameters
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;

            // Call the API using your GetRequest coroutine
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        private void ProcessTicketDetails(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);
                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    // This response uses camelCase keys (ticketId, playPoints, winPoints), unlike
                    // the lowercase keys of the print endpoint.
                    print("Ticket details fetched successfully: " + json);
                    // Parse the ticket data from the "data" object in the response.
                    JToken data = jsonObj["data"];
                    string ticketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();
                    string boosterNo = data["booster"]?.ToString();

                    // Update your UI on the panel
                    if(m_PopUp != null)
                        m_PopUp.SetActive(true);
                    
                    if (m_ticketIdText != null)
                        m_ticketIdText.text = ticketId;

                    // Shows this handler's m_gameId, not a value from the response.
                    if (m_GameId != null)
                        m_GameId.text = m_gameId;

                    if (m_PlayedAmount != null)
                        m_PlayedAmount.text = playPoints;

                    if (m_WonAmount != null)
                        m_WonAmount.text = winPoints;

                    if (m_TicketDetailResult != null)
                        m_TicketDetailResult.text = drawNo;
                    
                    Invoke(nameof(DisableDetailPop),2f);
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " +
                                     (jsonObj["message"]?.ToString() ?? "Unknown error"));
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
   
   
   
   
   
   
   
   
   
   #region Device Check
   /// <summary>
   /// The handle check allows only one polling loop per component, including after a resume calls
   /// StartGame again.
   /// </summary>
   public void StartDeviceCheckLoop()
   {
       if (checkDeviceCoroutine == null)
       {
           checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
       }
   }

       /// <summary>
       /// Polls forever. Each pass waits for the request to finish and then 2 more seconds, so
       /// requests never overlap and the period is response time plus 2 seconds. The user id is
       /// re-read every pass.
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
                   JObject resJson = JObject.Parse(response);
                   // The status field is parsed, but only the deviceId comparison decides whether
                   // the redirect runs.
                   bool status = resJson["status"]?.ToObject<bool>() ?? false;
                   
                   string serverDeviceId = resJson["deviceId"]?.ToString() ?? "";

                   // An empty or missing server device id is ignored; any other id that differs
                   // from this device's starts the popup and redirect.
                   if (!string.IsNullOrEmpty(serverDeviceId) && serverDeviceId != localDeviceId)
                   {
                       
                      StartCoroutine(ShowPopupAndRedirect());
                   }
               }
               catch (Exception ex)
               {
                   Debug.LogError("❌ Error parsing CheckDeviceId response: " + ex.Message);
               }
           }));

           yield return new WaitForSeconds(2f); // Wait 2 seconds before checking again
       }
   }
   
      /// <summary>
      /// Shows the popup, if one is assigned, for 2 seconds and then loads the "Login" scene, which
      /// replaces the current scene.
      /// </summary>
      private IEnumerator ShowPopupAndRedirect()
    {
        if (UserAlreadyLoginPopup != null)
        {
            UserAlreadyLoginPopup.SetActive(true);
        }

        yield return new WaitForSeconds(2f);

        SceneManager.LoadScene("Login");
    }
      #endregion
   
   
   
    #region Temp Bet
    /// <summary>
    /// The loader is shown before the id check, so the early return leaves it visible.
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
        StartCoroutine(GetRequest(url, ProcessPreviousBets));
    }

    /// <summary>
    /// An empty list turns betting on and stops. A non-empty list turns betting off and collects
    /// the entries with a drawno and a positive sumDrawQty. AddPlayerPrevBet then runs before
    /// RebuildPreviousBets gets the collected bets.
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
                    Debug.LogError("Previous bets data received: " + json);
                    if (dataArray.Count == 0)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                        return;
                    }
                    UIManager.Instance.SetButtonInteractable(false);
                    List<PreviousBetData> prevBets = new List<PreviousBetData>();

                    foreach (var item in dataArray)
                    {
                        string drawNo = item["drawno"]?.ToString();
                        int drawQty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                        if (!string.IsNullOrEmpty(drawNo) && drawQty > 0)
                        {
                            prevBets.Add(new PreviousBetData
                            {
                                drawno = drawNo,
                                sumDrawQty = drawQty
                            });

                            Debug.LogError($"DrawNo: {drawNo} | Qty: {drawQty}");
                        }
                    }
                    BetManager.Instance.AddPlayerPrevBet();
                    BetManager.Instance.RebuildPreviousBets(prevBets);
                }
                else
                {
                    Debug.LogWarning("⚠️ Previous bets data not found or failed.");
                }
            }
            else
            {
                Debug.LogWarning("⚠️ Previous bets data not found or failed.");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("❌ Error parsing previous bets: " + e.Message);
        }
    }
   #endregion
   
   	/// <summary>
   	/// Shared POST helper: sends the string as a UTF-8 body with a JSON content type and calls back
   	/// with the raw body only on success. Failures are logged and the callback does not run.
   	/// </summary>
   	IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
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
      /// One restored bet: a draw number and its summed quantity, built by ProcessPreviousBets.
      /// </summary>
      [System.Serializable]
    public class PreviousBetData
    {
        public string drawno;
        public int sumDrawQty;
    }
      
      /// <summary>
      /// Claim request body; Newtonsoft writes these field names as the JSON keys.
      /// </summary>
      [System.Serializable]
    public class ClaimBody
    {
        public string ticketid;
        public string id;
    }

    /// <summary>
    /// Timer response read with JsonUtility, so field names must match the JSON keys exactly.
    /// </summary>
    [Serializable]
    class TimeApiResponse
    {
        public string time;
        public float totalTimer;
        public string gameId;
        public string type;
    }

    /// <summary>
    /// One draw in a bet; CreateBet reads drawno and drawtotal back when it fills the barcode bet
    /// values.
    /// </summary>
    [Serializable]
    public class SimpleDraw
    {
        public string drawno;
        public float  drawqty;
        public float  drawtotal;
        public string label;
    }

    /// <summary>
    /// Bet request body; JsonUtility writes these field names, including the draws list, as the
    /// JSON keys.
    /// </summary>
    [Serializable]
    public class CreateBetBody
    {
        public string       userId;
        public string       adminId;
        public string       gameId;
        public string       totalBet;
        public List<SimpleDraw> draws;
    }

    /// <summary>
    /// One history entry; booster picks the history sprite, and timeopen and timeclose form the
    /// date label.
    /// </summary>
    [Serializable]
    public class DrawResult
    {
        public string drawno;
        public string  color;
        public string  joker;
        public string  type;
        public int     booster;
        public int     randomvalue;
        public string  timeopen;
        public string  timeclose;
    }

    /// <summary>
    /// JsonUtility needs an object at the top level, so the history list is read through this
    /// wrapper's data field.
    /// </summary>
    [Serializable]
    public class DrawResultResponse
    {
        public bool            success;
        public List<DrawResult> data;
    }
}
}
