/*
 * Runs the client side of a timed draw game by calling a REST server and pushing each reply into
 * the scene's UI and game managers. StartGame requests the next draw time, recent results, the
 * round timer, previous bets and pending winnings, and starts a device-ID poll that sends the user
 * back to Login when another device holds the session. The server's remaining seconds drive a
 * local countdown coroutine; near its end it locks betting, requests the winning number and
 * pending winnings, and at zero it spins the wheel and restarts from the round length. Bets,
 * claims and ticket reprints go through POST/GET coroutines whose callbacks run only on a
 * successful response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Firebase;
using Firebase.Database;
using UnityEngine.SceneManagement;

namespace AlreRo
{
    /// <summary>
    /// Scene singleton that every other manager reaches through Instance; it owns all server URLs,
    /// the countdown state and the popups for claims, ticket details and duplicate logins.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake; its baseUrl overwrites whatever m_BaseUrl was set to in
        /// the Inspector, unless the asset is missing.
        /// </summary>
        private ApiConfig apiConfig;
        public string m_BaseUrl;

        /// <summary>
        /// Seconds left in the current round, recomputed every frame by SyncedCountdown and never
        /// below 0.
        /// </summary>
        public float currentTime;
        public Image timerFillerImage;

        /// <summary>
        /// Round length in seconds, taken from the server's totalTimer; used to restart the
        /// countdown at zero, to reset the per-round flags and as the divisor for the fill image.
        /// </summary>
        private float maxTime;

        public TextMeshProUGUI m_NextDrawTimeText;
        public TextMeshProUGUI m_GameIdText;
        public string m_gameId;
        /// <summary>
        /// Paths without placeholders end in "=" and have an id appended directly; paths with
        /// {0}/{1} are filled with string.Format. Both kinds are appended to m_BaseUrl.
        /// </summary>
        private string m_Timer = "/api/app/gettimer?gameId=";
        private string m_CreateBet = "/api/app/createbet";
        private string m_Balance = "/api/app/getBalance?id=";
        private string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=10";
        private string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        private string m_DrawTime = "/api/app/nextdraw?gameId=";
        private string m_ClaimUrl = "/api/app/claim";
        private string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        private string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        private string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        private string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";
        private string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";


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
        public GameObject Loader;


        [Header("Printer")]
        public bool isPrinterEnabled;
        /// <summary>
        /// Handle to the running SyncedCountdown, kept so a new timer sync or an app resume can
        /// stop the old loop before another one starts.
        /// </summary>
        Coroutine timerCoroutine;
        /// <summary>
        /// Set once the countdown drops to 11 seconds so betting is locked only once per round;
        /// cleared when a new round starts near maxTime.
        /// </summary>
        private bool noMoreBetsCalled = false;

        [HideInInspector]
        public float playerBalance = 0f; // fallback value

        /// <summary>
        /// Remaining seconds reported by the server at the last sync, or maxTime after each local
        /// restart at zero.
        /// </summary>
        private float serverStartTime;
        /// <summary>
        /// Time.realtimeSinceStartup at the moment serverStartTime was set; elapsed time is
        /// measured from it, so it is not affected by Time.timeScale.
        /// </summary>
        private float localStartTimestamp;
        private bool timerRunning = false;

        private float m_winAmount;
        private float m_playAmount;

        /// <summary>
        /// Guards the single win-result request made in the 3–4 second window of each round.
        /// </summary>
        private bool hasFetchedWinResult = false;
        public static ApiHandler Instance { get; private set; }


        /// <summary>
        /// This device's SystemInfo.deviceUniqueIdentifier, compared against the deviceId the
        /// server reports for the logged-in user.
        /// </summary>
        private string localDeviceId;
        private Coroutine checkDeviceCoroutine;


        // Popup
        public GameObject UserAlreadyLoginPopup;


        /// <summary>
        /// Ensures the wheel's initial animation is set from the history only the first time
        /// history loads.
        /// </summary>
        public bool isPrevSet = false;
        /// <summary>
        /// Last winning number parsed from the win-result response, or -1 when the drawno field
        /// does not parse as an int.
        /// </summary>
        int winNUmber;
        /// <summary>
        /// Makes UIManager.CheckPreviousWinnValue run only after the first successful temp-win
        /// response; it is never reset, so later resumes do not repeat it.
        /// </summary>
        bool isPrevChecked = false;

        void Awake()
        {
            // The first instance becomes the singleton; any later copy destroys its GameObject and
            // returns before touching the printer flag.
            if (Instance == null)
            {
                Instance = this;
                // Load ApiConfig from Resources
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

            // Printing is switched off on mobile and on elsewhere, overriding any Inspector value;
            // CreateBet, reprint and print paths all test this flag.
            if (DeviceCheck.Instance.GetIsMobile())
            {
                isPrinterEnabled = false;
            }
            else
            {
                isPrinterEnabled = true;
            }
        }

        /// <summary>
        /// Fires several independent requests at once, so their callbacks can arrive in any order.
        /// The Loader shown here is hidden later by a successful balance response.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            StartDeviceCheckLoop();

            // Without printing, previous bets for this game are also restored so the player sees
            // their open stakes; both branches fetch the pending win amount.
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

        /// <summary>
        /// Hides every popup before the first StartGame so only server replies can open them.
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
        /// On pause the current bets are cleared without refunding coins. On resume the old
        /// countdown is stopped and StartGame resyncs everything; the device-check loop is not
        /// restarted because StartDeviceCheckLoop keeps only one instance.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // App has been minimized
                Debug.LogError("App paused. Disconnecting...");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            }
            else
            {
                // App is back in focus
                Debug.LogError("App resumed. Re-fetching timer...");
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                }

                StartGame();
            }
        }

        #region Get Timer


        /// <summary>
        /// Requests the server's view of the current round for m_gameId; ProcessTimeResponse
        /// restarts the countdown from the reply.
        /// </summary>
        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Shape read by JsonUtility, so field names must match the JSON keys exactly. The time
        /// field arrives as a string and is parsed as a float.
        /// </summary>
        [Serializable]
        private class TimeApiResponse
        {
            public string time;
            public float totalTimer;
            public string gameId;
            public string type; // "running" or "notrunning"
        }


        /// <summary>
        /// The countdown restarts only when time is present and parses with the invariant culture,
        /// so "45.5" is read as 45.5 regardless of device locale. maxTime is assigned before that
        /// parse, so a reply whose time does not parse still changes the round length.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    maxTime = response.totalTimer;
                    Debug.LogError("Total Timer " + response.totalTimer.ToString() + " MaxTime : " + maxTime.ToString());
                    if (float.TryParse(response.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float serverTime))
                    {
                        serverStartTime = serverTime;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;


                        // Stopping the previous coroutine keeps two loops from driving currentTime
                        // and the UI at the same time.
                        if (timerCoroutine != null)
                        {
                            StopCoroutine(timerCoroutine);
                        }

                        timerCoroutine = StartCoroutine(SyncedCountdown());
                    }
                    else
                    {
                        Debug.LogError("❌ Could not parse time as float: " + response.time);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ JSON Parse Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs once per frame while timerRunning is true. Example: server says 45.5 and 10 s have
        /// passed since the sync, so currentTime is 35.5. At zero the round ends, and the loop
        /// re-bases on maxTime instead of exiting, so the next round starts locally without another
        /// server call.
        /// </summary>
        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - elapsed);


                UpdateTimerUI(currentTime);

                if (currentTime <= 0)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");
                    HandleZeroTime();
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;

                    // DO NOT STOP HERE — just keep looping from 60
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Runs every frame and also triggers the round's timed actions by threshold, so each
        /// threshold has a flag that keeps it from firing repeatedly.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // "0" rounds to the nearest whole second, e.g. 10.6 shows as "11"; the text is
                // only assigned when the displayed value changes.
                string timerText = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != timerText)
                {
                    UIManager.Instance.m_TimerText.text = timerText;
                }
                else if (time == 0)
                {
                    // Edge case: restart animation by forcing text refresh
                    UIManager.Instance.m_TimerText.text = "60";
                }
            }

            // At 11 seconds or less bets are cleared without refund, the bet buttons and the
            // cancel-ticket button are disabled, and the home-claim glow stops.
            if (time <= 11f && !noMoreBetsCalled)
            {
                print("No Autoo Called");

                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;

                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
            }

            // The window (3, 4] is hit on some frame as the countdown passes through it, so the
            // winning number and pending winnings are requested roughly 3–4 seconds before
            // HandleZeroTime calls RotateWheel.
            if (time > 3f && time <= 4f && !hasFetchedWinResult)
            {
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true; // prevent repeat calls
            }

            // Reset flag when new timer starts
            if (time >= maxTime - 1f)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
            }



            if (timerFillerImage != null)
            {
                // Inverse fill based on time
                float fill = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fill;
            }
        }

        /// <summary>
        /// Called once each time the countdown reaches zero, before the loop re-bases on maxTime;
        /// it shows the final value, spins the wheel and requests the next draw time.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();

                // Additional manager actions
                FetchNextDrawTime();
            }
        }

        #endregion

        /// <summary>
        /// Shared GET helper: the callback receives the body only on success. On failure it logs
        /// and returns without calling back, so callers just see no update.
        /// </summary>
        private IEnumerator GetRequest(string url, Action<string> callback)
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

        #region Read Draw Number


        /// <summary>
        /// Needs admin_id from PlayerPrefs and a game id; if either is empty nothing is requested.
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
            Debug.LogError("Fetching last draw results from: " + url);
            StartCoroutine(GetRequest(url, ProcessGameHistory));
        }



        #endregion

        /// <summary>
        /// JsonUtility fills DrawResultResponse, so keys must match its field names. The first
        /// entry becomes the highlighted "special" card and the remaining entries go through
        /// AddHistoryItem; entries with an empty drawno are skipped.
        /// </summary>
        void ProcessGameHistory(string json)
        {
            try
            {
                DrawResultResponse response = JsonUtility.FromJson<DrawResultResponse>(json);
                Debug.Log("History Draw Results JSON: " + json);
                if (response != null && response.success && response.data != null && response.data.Count > 0)
                {
                    // History is cleared only once a usable reply has arrived, so a failed or
                    // empty reply leaves the old list on screen.
                    GameHistoryHandler.Instance.ClearAllData();

                    // Use the first data item as home result
                    DrawResult homeResult = response.data[0];

                    if (!string.IsNullOrEmpty(homeResult.drawno))
                    {
                        string drawno = homeResult.drawno;
                        string openTime = homeResult.timeopen;
                        string closeTime = homeResult.timeclose;
                        int boosterValue = homeResult.booster;

                        // Open and close times are joined with no separator, unlike
                        // ProcessNextDrawTime, which inserts a space.
                        string drawTimeText = openTime + closeTime;

                        Sprite boosterSpriteToUse = null;

                        // Booster values map to sprites starting at 2: booster 2 uses index 0 and
                        // booster 4 uses index 2, provided the list is long enough. Values of 1 or
                        // less, or past the list, get no sprite.
                        if (boosterValue > 1 && (boosterValue - 2) < GameHistoryHandler.Instance.boosterSprites.Count)
                        {
                            boosterSpriteToUse = GameHistoryHandler.Instance.boosterSprites[boosterValue - 2];
                        }

                        if (UIManager.Instance != null && UIManager.Instance.m_SpecialHistoryPrefab != null)
                        {
                            Transform previousParent = GameHistoryHandler.Instance.m_HistoryBaseParent;

                            HistoryBase_Special specialCard = Instantiate(
                                 UIManager.Instance.m_SpecialHistoryPrefab,
                                 previousParent
                             );

                            specialCard.SetSpecialCard(drawno, drawTimeText, boosterValue, boosterSpriteToUse);
                        }


                        // The wheel's starting pose is taken from the latest result only once per
                        // component lifetime, guarded by isPrevSet.
                        if (UIManager.Instance?.m_SpineWheelController != null && isPrevSet == false)
                        {
                            UIManager.Instance.m_SpineWheelController.SetInitialAnim(drawno);
                            Debug.Log("Initial history draw: " + drawno);
                            isPrevSet = true;
                        }


                    }


                    // Process the rest of the data using PrefabHistory
                    for (int i = 1; i < response.data.Count; i++)
                    {
                        DrawResult result = response.data[i];
                        if (!string.IsNullOrEmpty(result.drawno))
                        {
                            GameHistoryHandler.Instance.AddHistoryItem(result.drawno, result.timeopen, result.timeclose, result.booster);
                        }
                    }

                



                }
                else
                {
                    Debug.LogWarning("⚠️ Failed to parse draw results");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing draw result JSON: " + ex.Message);
            }
        }



        /// <summary>
        /// Posts the bet for the stored user and admin with the given draws. After a reply, if
        /// printing is enabled, it starts the print fetch and copies each draw's total onto the
        /// barcode ticket.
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

            string json = JsonUtility.ToJson(body);
            string url = m_BaseUrl + m_CreateBet;
            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + json);

            // The callback runs only on a successful POST; with printing disabled nothing further
            // happens.
            StartCoroutine(PostRequest(url, json, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);

                if(isPrinterEnabled == false)
                {
                    return;
                }

                try
                {
                    JObject jsonResponse = JObject.Parse(response);

                    string ticketId = jsonResponse["ticketData"]?["ticketid"]?.ToString();
                    string playPoints = jsonResponse["ticketData"]?["playpoints"]?.ToString();

                    if (!string.IsNullOrEmpty(ticketId))
                    {
                        Debug.Log($"🎟️ Ticket ID: {ticketId}");
                        UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
                        // The value passed on as adminId is read from the user_id key.
                        string adminId = PlayerPrefs.GetString("user_id");

                        // StartCoroutine runs this only up to its web request yield, so the bet
                        // values assigned below are set before PrintTicket runs after the reply.
                        StartCoroutine(FetchAndPrintTicketDetails(ticketId, adminId));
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



                // Re-reads the request body that was sent, not the server response, to get each
                // draw's total. Casting to int truncates, e.g. 12.9 becomes 12; drawno values
                // other than "0"–"9" are ignored.
                var data = JsonUtility.FromJson<CreateBetBody>(json);
                BarcodeGenerator_AlreRo ticket = UIManager.Instance.barcodeGenerator;

                foreach (var draw in data.draws)
                {
                    float value = draw.drawtotal;

                    switch (draw.drawno)
                    {
                        case "0": ticket.m_BetValue0 = (int)value; break;
                        case "1": ticket.m_BetValue1 = (int)value; break;
                        case "2": ticket.m_BetValue2 = (int)value; break;
                        case "3": ticket.m_BetValue3 = (int)value; break;
                        case "4": ticket.m_BetValue4 = (int)value; break;
                        case "5": ticket.m_BetValue5 = (int)value; break;
                        case "6": ticket.m_BetValue6 = (int)value; break;
                        case "7": ticket.m_BetValue7 = (int)value; break;
                        case "8": ticket.m_BetValue8 = (int)value; break;
                        case "9": ticket.m_BetValue9 = (int)value; break;
                    }
                }

                ticket.UpdateTicketItems();
            }));
        }

        //PRINT

        IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            // Looks up a freshly created ticket and prints it. Only the first element of
            // ticketData is read, and printing happens only when success is true and the printer
            // flag is still set.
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
                JObject jsonResponse = JObject.Parse(request.downloadHandler.text);
                if (jsonResponse["success"]?.ToObject<bool>() == true)
                {
                    JToken ticket = jsonResponse["ticketData"]?[0];
                    if (ticket != null)
                    {
                        string drawTime = ticket["drawtime"]?.ToString();
                        string ticketTime = ticket["ticketTime"]?.ToString();
                        string playPoints = ticket["playpoints"]?.ToString();

                        Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {playPoints}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");

                        if (isPrinterEnabled == true)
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + ex.Message);
            }
        }


        /// <summary>
        /// Reprints an existing ticket for the logged-in user; it does nothing when printing is
        /// disabled or either id is empty.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if (isPrinterEnabled == false)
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
        /// Unlike the fresh-ticket path, the per-number amounts come from the server's drawData
        /// here. Entries with a missing number or a zero total are skipped, so those ticket fields
        /// keep whatever value they already had. The barcode is set before the request so it
        /// matches the requested ticket.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;
            Debug.LogError(url);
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
                JObject jsonResponse = JObject.Parse(request.downloadHandler.text);
                if (jsonResponse["success"]?.ToObject<bool>() == true)
                {
                    JToken ticket = jsonResponse["ticketData"]?[0];
                    if (ticket != null)
                    {
                        string drawTime = ticket["drawtime"]?.ToString();
                        string ticketTime = ticket["ticketTime"]?.ToString();
                        string playPoints = ticket["playpoints"]?.ToString();
                        UIManager.Instance.barcodeGenerator.totalPoint = playPoints;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                    }

                    JToken drawItems = jsonResponse["drawData"];
                    if (drawItems != null && drawItems.HasValues)
                    {
                        foreach (JToken item in drawItems)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            int drawTotal = item["drawtotal"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && drawTotal > 0)
                            {
                                Debug.Log($"Draw Item: {drawNo} = {drawTotal}");

                                switch (drawNo)
                                {
                                    case "0": UIManager.Instance.barcodeGenerator.m_BetValue0 = drawTotal; break;
                                    case "1": UIManager.Instance.barcodeGenerator.m_BetValue1 = drawTotal; break;
                                    case "2": UIManager.Instance.barcodeGenerator.m_BetValue2 = drawTotal; break;
                                    case "3": UIManager.Instance.barcodeGenerator.m_BetValue3 = drawTotal; break;
                                    case "4": UIManager.Instance.barcodeGenerator.m_BetValue4 = drawTotal; break;
                                    case "5": UIManager.Instance.barcodeGenerator.m_BetValue5 = drawTotal; break;
                                    case "6": UIManager.Instance.barcodeGenerator.m_BetValue6 = drawTotal; break;
                                    case "7": UIManager.Instance.barcodeGenerator.m_BetValue7 = drawTotal; break;
                                    case "8": UIManager.Instance.barcodeGenerator.m_BetValue8 = drawTotal; break;
                                    case "9": UIManager.Instance.barcodeGenerator.m_BetValue9 = drawTotal; break;
                                    default: Debug.LogWarning("⚠️ Unknown drawno received: " + drawNo); break;
                                }
                            }
                        }

                        // after loop finishes:
                        UIManager.Instance.barcodeGenerator.UpdateTicketItems();
                    }


                    // Printing happens whenever success is true, even if ticketData or drawData
                    // were missing.
                    if(isPrinterEnabled == true)
                    {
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

        #region Win Result

        /// <summary>
        /// Requested once per round from UpdateTimerUI; needs admin_id and a game id, and the
        /// format puts gameId first and adminId second.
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
        /// Only the first data entry is used. Booster 2 or 4 adds a prefix to the animation name,
        /// e.g. drawno "7" with booster 4 becomes "A4X_7"; any other booster keeps "7".
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                JArray dataArray = root["data"] as JArray;
                Debug.LogError("Win Result JSON: " + json);
                if (dataArray != null && dataArray.Count > 0)
                {
                    string drawNoStr = dataArray[0]["drawno"]?.ToString();
                    winNUmber = int.TryParse(drawNoStr, out var dw) ? dw : -1;

                    string finalDrawNo = drawNoStr;
                    int booster = int.TryParse(dataArray[0]["booster"]?.ToString(), out var b) ? b : 0;

                    if (booster == 2)
                        finalDrawNo = "A2X_" + drawNoStr;
                    else if (booster == 4)
                        finalDrawNo = "A4X_" + drawNoStr;

                    Debug.LogError("🎯 Winning Number: " + winNUmber);
                    Debug.LogError("🎯 Bosster: " + booster);

                    UIManager.Instance.m_SpineWheelController.targetAnimation = finalDrawNo;

                }
                else
                {
                    Debug.LogWarning("⚠️ No data found in win result.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing win result JSON: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the last parsed winning number, -1 if it could not be parsed, or 0 before any
        /// result arrived.
        /// </summary>
        public int GetWinningNumberValue()
        {
            return winNUmber;
        }
        #endregion



        #region Next DrawTime
        public void FetchNextDrawTime()
        {
            string url = m_BaseUrl + m_DrawTime + m_gameId;
            StartCoroutine(GetRequest(url, ProcessNextDrawTime));
        }


        /// <summary>
        /// Shows the first entry's open and close times separated by a space; missing fields become
        /// empty strings.
        /// </summary>
        void ProcessNextDrawTime(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                JArray dataArray = root["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    string timeStart = dataArray[0]["timeopen"]?.ToString() ?? "";
                    string timeEnd = dataArray[0]["timeclose"]?.ToString() ?? "";

                    string finalDisplay = timeStart + " " + timeEnd;

                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = finalDisplay;
                    }

                }
                else
                {
                    Debug.LogWarning("⚠️ No data found in next draw response.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing next draw JSON: " + ex.Message);
            }
        }



        #endregion

        #region Get Balance




        /// <summary>
        /// Reads user_id from PlayerPrefs and hands the parsed balance to the caller's callback.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// A successful reply parses "balance" with float.TryParse using the current culture and
        /// falls back to 0 when it is missing or unreadable, then hides the Loader. A failed
        /// request reports 0 to the callback and leaves the Loader as it was.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject json = JObject.Parse(request.downloadHandler.text);

                float balance = float.TryParse(json["balance"]?.ToString() ?? "0", out float b) ? b : 0f;
                onBalanceReceived?.Invoke(balance);

                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }


        #endregion

        #region Claim

        /// <summary>
        /// Sends ticketid and the user id as JSON. Whether the server accepts or rejects the claim,
        /// the reply's message is shown, the balance is refreshed and both total labels are reset
        /// to "0".
        /// </summary>
        public void OnClaimButtonClicked(string ticketID)
        {
            string ticketid = ticketID;
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketid) || string.IsNullOrEmpty(userId))
            {
                ShowNoWinPopup("Please enter a valid ticket ID and make sure you're logged in.");
                return;
            }

            var body = new ClaimBody
            {
                ticketid = ticketid,
                id = userId
            };

            string jsonBody = Newtonsoft.Json.JsonConvert.SerializeObject(body);
            Debug.Log("📝 Claim JSON Body: " + jsonBody);

            string url = m_BaseUrl + m_ClaimUrl;
            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                try
                {
                    JObject json = JObject.Parse(response);
                    string message = json["message"]?.ToString() ?? "Unknown response.";

                    bool success = json["success"]?.ToObject<bool>() == true;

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
                catch (Exception ex)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + ex.Message);
                    ShowNoWinPopup("Failed to process response.");
                }
            }));

        }

        /// <summary>
        /// Both popups close themselves after 2 seconds through Invoke, and closing either one
        /// refreshes the balance and game history.
        /// </summary>
        void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke(nameof(HideWinPopup), 2f);
        }

        void ShowNoWinPopup(string message)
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



        /// <summary>
        /// The data field here is a single object, not an array as in the other draw endpoints; its
        /// drawno and times are written into the win-number labels.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        void ProcessDrawBalance(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                if (root["success"]?.ToObject<bool>() == true)
                {
                    JObject data = root["data"] as JObject;

                    string timeOpen = data["timeopen"]?.ToString();
                    string timeClose = data["timeclose"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();

                    Debug.Log("Draw Balance -> TimeOpen: " + timeOpen + ", TimeClose: " + timeClose + ", DrawNo: " + drawNo);

                    if (UIManager.Instance.m_WinNumber != null)
                    {
                        UIManager.Instance.m_WinNumber.text = drawNo;
                    }
                    UIManager.Instance.m_WinNumber.text = drawNo;

                    if (UIManager.Instance.m_WinDrawTime != null)
                    {
                        UIManager.Instance.m_WinDrawTime.text = timeOpen + " " + timeClose;
                    }

                }
            }
            catch (Exception ex)
            {
                Debug.LogError("DrawBalance Parse Error: " + ex.Message);
            }
        }


        /// <summary>
        /// The configured path already ends in "id=", so the user id follows it directly and gameId
        /// is added as a second query parameter.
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

            string url = m_BaseUrl + m_TempWinAmountUrl + userId + "&gameId=" +m_gameId;
            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }

        /// <summary>
        /// Stores the pending win and play amounts only when success is true; missing amounts are
        /// stored as 0. The getters below return these cached values until the next successful
        /// reply.
        /// </summary>
        void ProcessTempWinAmount(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                bool success = root["success"]?.ToObject<bool>() == true;
                float winAmount = root["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = root["playamount"]?.ToObject<float>() ?? 0f;

                if (success)
                {
                    Debug.LogError($"Win Amount: {winAmount}, Play Amount: {playAmount}");
                    this.m_winAmount = winAmount;
                    this.m_playAmount = playAmount;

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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing temp win amount response: " + ex.Message);
            }
        }

        public float GetWinAmountValue()
        {
            return this.m_winAmount;
        }

        public float GetPlayAmountValue()
        {
            return this.m_playAmount;
        }

        /// <summary>
        /// Asks the server to move the pending win into the balance; a successful reply triggers a
        /// balance refresh.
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

        void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                bool success = root["success"]?.ToObject<bool>() == true;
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing claim temp win amount: " + ex.Message);
            }
        }



        /// <summary>
        /// Reloads the balance from the server and rebuilds the info panel's game history.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }


        #endregion

        #region Ticket Details

        /// <summary>
        /// The popup opens before the request is sent; on a successful reply it is filled and then
        /// closed after 2 seconds through DisableDetailPop.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" +m_gameId;
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        /// <summary>
        /// The Game ID label shows this client's m_gameId, not a value from the reply, and booster
        /// is read but not displayed.
        /// </summary>
        void ProcessTicketDetails(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                bool success = root["success"]?.ToObject<bool>() == true;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);
                    JToken ticket = root["data"];
                    string ticketId = ticket["ticketId"]?.ToString();
                    string playPoints = ticket["playPoints"]?.ToString();
                    string winPoints = ticket["winPoints"]?.ToString();
                    string drawNo = ticket["drawno"]?.ToString();
                    string booster = ticket["booster"]?.ToString();

                    if (m_PopUp != null)
                    {
                        m_PopUp.SetActive(true);
                    }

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

                    Invoke(nameof(DisableDetailPop), 2f);
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + (root["message"]?.ToString() ?? "Unknown error"));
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

        #endregion

        #region Check DeviceID

        /// <summary>
        /// The null check keeps exactly one poll running even though StartGame calls this on every
        /// start and resume.
        /// </summary>
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
            {
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
            }
        }

        /// <summary>
        /// Polls about every 2 seconds plus request time. yield return on the inner coroutine waits
        /// for each request to finish before the pause, so requests never overlap. A reply with a
        /// deviceId different from this device's triggers the popup and redirect; an empty deviceId
        /// is ignored.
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
                        JObject json = JObject.Parse(response);
                        bool status = json["status"]?.ToObject<bool>() ?? false;
                        string serverDeviceId = json["deviceId"]?.ToString() ?? "";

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

                yield return new WaitForSeconds(2f); // wait before checking again
            }
        }

        /// <summary>
        /// Shows the already-logged-in popup for 2 seconds before loading the Login scene, which
        /// replaces this scene and ends its coroutines.
        /// </summary>
        private IEnumerator ShowPopupAndRedirect()
        {
            // Show popup
            if (UserAlreadyLoginPopup != null)
            {
                UserAlreadyLoginPopup.SetActive(true);
            }

            yield return new WaitForSeconds(2f); // allow popup to display before switching scene
            SceneManager.LoadScene("Login"); // redirect to Login scene
        }



        #endregion

        #region Prev Bets

        /// <summary>
        /// The Loader is shown before the id check, so an early return leaves it visible until
        /// another call hides it.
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
        /// An empty list re-enables betting. Otherwise betting is locked and the entries with a
        /// drawno and a positive quantity are handed to BetManager, which first records the
        /// previous bet and then rebuilds it from the list.
        /// </summary>
        void ProcessPreviousBets(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                bool success = root["success"]?.ToObject<bool>() == true;
                if (success)
                {


                    JArray dataArray = root["data"] as JArray;
                    if (dataArray != null)
                    {

                        Debug.LogError("Previous bets data received: " + json);
                        if (dataArray.Count == 0)
                        {
                            UIManager.Instance.SetButtonInteractable(true);
                            return;
                        }

                        UIManager.Instance.SetButtonInteractable(false);
                        List<PreviousBetData> previousBetList = new();

                        foreach (JToken item in dataArray)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            int sumQty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && sumQty > 0)
                            {
                                previousBetList.Add(new PreviousBetData
                                {
                                    drawno = drawNo,
                                    sumDrawQty = sumQty
                                });

                                Debug.LogError($"DrawNo: {drawNo} | Qty: {sumQty}");
                            }
                        }

                        BetManager.Instance.AddPlayerPrevBet();
                        BetManager.Instance.RebuildPreviousBets(previousBetList);
                        return;
                    }
                }

                Debug.LogWarning("⚠️ Previous bets data not found or failed.");
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bets: " + ex.Message);
            }
        }


        /// <summary>
        /// One restored stake: a number and the summed quantity played on it.
        /// </summary>
        [Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }

        #endregion

        /// <summary>
        /// Shared POST helper sending the body as UTF-8 JSON; the callback gets the response text
        /// only on success, and errors are only logged.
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

        // --- Models ---
        [Serializable] public class ClaimBody { public string ticketid; public string id; }

        /// <summary>
        /// Serialized by JsonUtility inside CreateBetBody, so these field names become the JSON
        /// keys the server receives; CreateBet reads drawno and drawtotal back from it.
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


        /// <summary>
        /// Filled by JsonUtility from the history endpoint, so each field must match a key in that
        /// reply; absent keys stay at their defaults.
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
    }


}
