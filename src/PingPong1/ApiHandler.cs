/*
 * Drives one game screen against a REST backend. It reads the base URL from an ApiConfig resource
 * and keeps a single instance. On start it sends parallel GET requests for the next draw time,
 * recent results, the round timer and pending win amounts, plus the player's open bets when no
 * printer is used. A per-frame countdown, anchored to the server's remaining seconds, locks
 * betting at 11 seconds, requests the winning number between 3 and 2 seconds, and at zero turns
 * the wheel and restarts from the server's round length. Bets, claims and reprints go through GET
 * and POST helpers whose callbacks run only on success, while a separate loop polls the device id
 * and returns to the Login scene on a mismatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PingPong1
{
    /// <summary>
    /// All network work runs as coroutines on this component, so deactivating or destroying its
    /// GameObject stops the countdown, the device polling and any pending replies together.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        #region Api Routes

        /// <summary>
        /// Routes ending in '=' are completed by appending an id, and the temp-win routes also get
        /// more query text appended. Routes with {0} and {1} are filled with string.Format, so the
        /// argument order must follow the placeholders; m_WinResult, for example, takes the game id
        /// first and the admin id second.
        /// </summary>
        private string m_Timer = "/api/app/gettimer?gameId=";
        private string m_CreateBet = "/api/app/createbet";
        private string m_Balance = "/api/app/getBalance?id=";
        /// <summary>
        /// The query asks the server for ten results, and ProcessGameHistory adds them to the
        /// history in the order they arrive.
        /// </summary>
        private string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=10";
        private string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        private string m_DrawTime = "/api/app/nextdraw?gameId=";
        private string m_ClaimUrl = "/api/app/claim";
        private string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        private string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        private string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        /// <summary>
        /// Called on every pass of DeviceIdCheckerLoop, with the stored user_id appended.
        /// </summary>
        private string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";
        private string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";

        /// <summary>
        /// Row model built from the previousbets reply and handed to
        /// BetManager.RebuildPreviousBets. A row is created only when it has a drawno and a
        /// positive quantity.
        /// </summary>
        [Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }
        
        /// <summary>
        ///  Claim Bet
        /// </summary>
        [Serializable]
        public class ClaimBody
        {
            /// <summary>
            /// JsonConvert writes these exact field names as the JSON keys, so renaming either one
            /// changes what the claim endpoint receives. id is filled with the stored user_id.
            /// </summary>
            public string ticketid;
            public string id;
        }

        #endregion

        #region Timer

        /// <summary>
        /// Loaded once in Awake from a Resources asset named ApiConfig. When the asset is missing,
        /// m_BaseUrl keeps its inspector value and every URL is built from that value.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Set by the first instance to run Awake. Any later instance destroys its own GameObject,
        /// so other classes reach this handler only through this property.
        /// </summary>
        public static ApiHandler Instance { get; private set; }

        public string m_BaseUrl;
        /// <summary>
        /// Seconds left in the current round, as last computed by SyncedCountdown. Mathf.Max keeps
        /// it from going below 0.
        /// </summary>
        public float currentTime;
        /// <summary>
        /// Optional. UpdateTimerUI skips the fill bar when this is not assigned.
        /// </summary>
        public Image timerFillerImage;

        /// <summary>
        /// Full round length, taken from the timer reply's totalTimer. It restarts the countdown at
        /// zero and is the denominator of the fill bar.
        /// </summary>
        private float maxTime;

        public TextMeshProUGUI m_NextDrawTimeText;
        public TextMeshProUGUI m_GameIdText;
        /// <summary>
        /// Inspector value appended to most requests and shown in m_GameIdText at Start.
        /// </summary>
        public string m_gameId;

        // Claim Popup 
        public GameObject winClaimPopup;
        public TextMeshProUGUI winClaimMessageText;

        /// <summary>
        /// Used for claims the server rejects and also for the local validation message in
        /// OnClaimButtonClicked.
        /// </summary>
        [Header("No Win Claim Popup")] public GameObject noWinPopup;
        public TextMeshProUGUI noWinMessageText;

        /// <summary>
        /// Detail popup filled by ProcessTicketDetails. Its m_GameId label shows m_gameId and not a
        /// field from the reply.
        /// </summary>
        [Header("Ticket Details")] public GameObject m_PopUp;
        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public TextMeshProUGUI m_Result;

        public GameObject Loader;

        /// <summary>
        /// Awake overwrites this from DeviceCheck, so the inspector value is replaced at run time:
        /// mobile devices get false and all others get true.
        /// </summary>
        [Header("Printer")] public bool isPrinterEnabled = false;


        /// <summary>
        /// Handle of the running SyncedCountdown. It is kept so that a new timer reply or an app
        /// resume can stop the old countdown before another starts.
        /// </summary>
        private Coroutine timerCoroutine;
        /// <summary>
        /// Round latch that makes the 11-second lockout run once per round; hasFetchedWinResult
        /// does the same for the win-result fetch. UpdateTimerUI clears both while the remaining
        /// time is 59 or more.
        /// </summary>
        private bool noMoreBetsCalled;
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// serverStartTime holds the remaining seconds reported by the server, and
        /// localStartTimestamp holds the realtimeSinceStartup reading taken when that reply
        /// arrived. Together they let the countdown subtract elapsed real time without further
        /// requests.
        /// </summary>
        private float serverStartTime;
        private float localStartTimestamp;
        /// <summary>
        /// Set true by the first parsed timer reply. Nothing in this class sets it back to false,
        /// so SyncedCountdown ends only when StopCoroutine is called on it.
        /// </summary>
        private bool timerRunning = false;

        /// <summary>
        /// Last win and play amounts from a successful tempwinamount reply. Both stay 0 until such
        /// a reply arrives.
        /// </summary>
        private float m_winAmount;
        private float m_playAmount;

        private bool hasFetchedWinResult = false;

        /// <summary>
        /// Captured once in Awake and compared against the server's deviceId in
        /// DeviceIdCheckerLoop.
        /// </summary>
        private string localDeviceId;

        /// <summary>
        /// Keeps the first instance and returns early from duplicates after destroying them.
        /// Because of that, only the surviving instance reads ApiConfig, captures the device id and
        /// sets the printer flag.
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
                }
                else
                {
                    m_BaseUrl = apiConfig.baseUrl;
                    Debug.Log("Base URL set to: " + m_BaseUrl);
                }


                // Store the device ID once when the app starts
                localDeviceId = SystemInfo.deviceUniqueIdentifier;
            }

            else
            {
                Destroy(gameObject);
                return;
            }

            // DeviceCheck.Instance is dereferenced without a null check, so it must already exist
            // when this Awake runs.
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
        /// Hides every popup before any reply can open one, then starts the request sequence. Each
        /// referenced popup and the game id text must be assigned, or these calls throw before
        /// StartGame runs.
        /// </summary>
        private void Start()
        {
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);


            m_GameIdText.text = m_gameId;
            StartGame();
        }

        /// <summary>
        /// Pausing clears the player's current bets through BetManager. Resuming stops the running
        /// countdown and reruns StartGame, so the timer is re-anchored to a fresh server reading.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // App is going to background
                Debug.LogError("App paused. Disconnecting...");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            else
            {
                // App is back to foreground
                Debug.LogError("App resumed. Re-fetching timer...");
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                }

                StartGame();
            }
        }

        /// <summary>
        /// Starts every request at once as an independent coroutine, so the replies can arrive in
        /// any order. The device-check loop starts at most once per instance. With a printer,
        /// previous bets are not fetched, and both branches request the pending win amount. Within
        /// this class, the Loader shown here is hidden only after a successful reply in
        /// GetUserPointsBalance.
        /// </summary>
        public void StartGame()
        {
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

        /// <summary>
        /// With m_gameId "g1" the request goes to base + /api/app/gettimer?gameId=g1, and the reply
        /// goes to ProcessTimeResponse.
        /// </summary>
        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Parsed by JsonUtility, which matches JSON keys to these field names exactly. time
        /// arrives as a string and is parsed separately, while totalTimer is read directly as a
        /// number.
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
        /// Anchors the countdown to the server. For example, a reply with time "37.5" that arrives
        /// when realtimeSinceStartup is 100 sets serverStartTime to 37.5 and localStartTimestamp to
        /// 100; one second later the countdown shows 36.5. An empty or non-numeric time leaves any
        /// running countdown as it was.
        /// </summary>
        void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);

                Debug.LogError($"Timer API Raw Response: {json}");

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    // maxTime is assigned before the time is parsed. A reply with an unparseable
                    // time therefore still changes the round length used at the next zero.
                    maxTime = response.totalTimer;
                    Debug.LogError("Total Timer " + response.totalTimer + " MaxTime : " + maxTime);
                    // Invariant culture keeps a dot as the decimal separator, even on devices
                    // whose locale uses a comma.
                    if (float.TryParse(response.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float totalSeconds))
                    {
                        serverStartTime = totalSeconds;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        // Every start of SyncedCountdown happens here and stops the previous one
                        // first, so two countdowns never write the same fields.
                        if (timerCoroutine != null)
                        {
                            StopCoroutine(timerCoroutine);
                        }

                        timerCoroutine = StartCoroutine(SyncedCountdown());
                    }
                    else
                    {
                        Debug.LogError($"❌ Could not parse time as float: {response.time}");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ JSON Parse Error: {e.Message}");
            }
        }


        /// <summary>
        /// Recomputes the remaining time from real time on each frame instead of decrementing it,
        /// so slow frames do not make it drift. At zero it calls HandleZeroTime and re-anchors to
        /// maxTime. With totalTimer 60, the next frame shows 60 again, and this local cycle repeats
        /// until a new timer reply re-anchors it.
        /// </summary>
        IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - elapsed);

                UpdateTimerUI(currentTime);

                // Because currentTime is clamped to 0, this branch fires on the first frame at or
                // past the deadline. The re-anchor below stops it from firing again in the same
                // round.
                if (currentTime <= 0)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");

                    HandleZeroTime();
                    // The restart uses maxTime from the server, so local rounds keep the length
                    // the server reported even between timer requests.
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }


        /// <summary>
        /// Formats the remaining time and reacts to it. For example, 125.7 seconds gives minutes 2
        /// and seconds 5, shown as "02:05". The thresholds below are checked on every frame but
        /// latched, so each action happens once per round.
        /// </summary>
        void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                int minutes = Mathf.FloorToInt(time / 60);
                int secs = Mathf.FloorToInt(time % 60);
                string formatted = string.Format("{0:00}:{1:00}", minutes, secs);
                if (UIManager.Instance != null)
                {
                    UIManager.Instance.m_TimerText.text = formatted;
                }
            }

            // In the last 11 seconds, once per round, the current bets are cleared, the bet and
            // cancel buttons are disabled and the home-claim glow stops.
            if (time <= 11 && !noMoreBetsCalled)
            {
                print("No Autoo Called");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
            }

            // Only frames whose remaining time falls in the window (2, 3] trigger this. The latch
            // limits the win result and the pending win amount to one request each per round.
            if (time <= 3 && time > 2 && !hasFetchedWinResult)
            {
                FetchWinResult();
                hasFetchedWinResult = true;

                FetchTempWinAmount();
            }

            // Resets both latches near the start of a round. With a 60-second round this holds
            // only during the first second after the restart.
            if (time >= 59)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
            }

            if (timerFillerImage != null)
            {
                // The fill grows from 0 to 1 as the round runs; with maxTime 60 and 15 seconds
                // left it is (60 - 15) / 60 = 0.75. Clamp01 keeps it in range when the server's
                // remaining time is larger than maxTime.
                float fillValue = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fillValue;
            }
        }

        /// <summary>
        /// Called once per round from SyncedCountdown when the time reaches zero, so currentTime is
        /// 0 here and the label reads "0". When no UIManager exists, the wheel rotation and the
        /// next-draw refresh are both skipped.
        /// </summary>
        void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
                FetchNextDrawTime();
            }
        }


        /// <summary>
        /// Shared GET helper. The callback receives the body only when the result is Success; on
        /// any network, HTTP or protocol error the helper only logs. Callers are therefore never
        /// told of a failure and keep their previous state. The using block disposes the request
        /// after the callback has run.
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



        #region Draw Results and Winning Results

        /// <summary>
        /// Needs a stored admin_id and a game id. If either is empty, no request is made and the
        /// history on screen stays as it was.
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
        /// JsonUtility target for lastresults. ProcessGameHistory uses only drawno and booster from
        /// each DrawResult.
        /// </summary>
        [Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public List<DrawResult> data;
        }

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
        /// Clears the existing history only when the reply has success true and at least one row.
        /// An empty or failed reply therefore keeps the old entries, and new rows are added in the
        /// order received.
        /// </summary>
        void ProcessGameHistory(string json)
        {
            try
            {
                var response = JsonUtility.FromJson<DrawResultResponse>(json);

                if (response != null && response.success && response.data != null && response.data.Count > 0)
                {
                    GameHistoryHandler.Instance.ClearAllData();
                    foreach (var draw in response.data)
                    {
                        string drawNo = draw.drawno;
                        int booster = draw.booster;
                        GameHistoryHandler.Instance.AddHistoryItem(drawNo, booster);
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

        #endregion


        #region Creating A Bet

        /// <summary>
        /// One bet line sent to createbet. For the printed ticket, drawtotal is cast to int, which
        /// truncates toward zero, so 12.9 prints as 12.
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
        /// Serialized with JsonUtility, so the field names become the JSON keys. userId and adminId
        /// are read from PlayerPrefs at the moment CreateBet runs.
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
        /// Posts the bet, and only when a printer is enabled, prepares and prints the ticket from
        /// the reply. Without a printer the reply is only logged. If the POST fails, the callback
        /// never runs, so nothing is printed and no error reaches the caller.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            // 2. Serialize
            string jsonBody = JsonUtility.ToJson(new CreateBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = m_gameId,
                totalBet = totalBet,
                draws = draws
            });

            // 3. POST
            string url = m_BaseUrl + m_CreateBet;
            Debug.LogError($"CreateBet POST URL: {url} | BODY: {jsonBody}");

            StartCoroutine(PostRequest(url, jsonBody, response =>
            {
                Debug.Log($"CreateBet Response: {response}");

                // Everything after this point runs only with a printer: extracting the ticket id,
                // setting the barcode text, filling the bet values and rebuilding the ticket rows.
                if (!isPrinterEnabled) return;
                // --- Extract ticketid from response ---
               
                try
                {
                    var jObj = JObject.Parse(response);
                    // The null-conditional indexers return null when ticketData or ticketid is
                    // missing. Such a reply reaches the warning branch instead of throwing.
                    string ticketId = jObj["ticketData"]?["ticketid"]?.ToString();
                    if (!string.IsNullOrEmpty(ticketId))
                    {
                        Debug.Log($"🎟️ Ticket ID: {ticketId}");
                        UIManager.Instance.barcodeGenerator.barcodeText = ticketId;  
                        // The printticket id parameter receives the stored user_id, the same as in
                        // the reprint path.
                        string adminId = PlayerPrefs.GetString("user_id");
                         // StartCoroutine runs FetchAndPrintTicketDetails only up to its first
                         // yield on the web request. The bet values below are therefore written,
                         // and UpdateTicketItems runs, before the fetched details reach
                         // PrintTicket.
                         StartCoroutine(FetchAndPrintTicketDetails(ticketId,adminId));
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
                var barcode = UIManager.Instance.barcodeGenerator;
                // Maps draw numbers "1" to "12" onto the generator's twelve fields, and ignores
                // any other drawno. Fields for draws that are not in this bet keep their earlier
                // values.
                foreach (var draw in draws)
                {
                    int value = (int)draw.drawtotal;

                    switch (draw.drawno)
                    {
                        case "1": barcode.m_BetValue1 = value; break;
                        case "2": barcode.m_BetValue2 = value; break;
                        case "3": barcode.m_BetValue3 = value; break;
                        case "4": barcode.m_BetValue4 = value; break;
                        case "5": barcode.m_BetValue5 = value; break;
                        case "6": barcode.m_BetValue6 = value; break;
                        case "7": barcode.m_BetValue7 = value; break;
                        case "8": barcode.m_BetValue8 = value; break;
                        case "9": barcode.m_BetValue9 = value; break;
                        case "10": barcode.m_BetValue10 = value; break;
                        case "11": barcode.m_BetValue11 = value; break;
                        case "12": barcode.m_BetValue12 = value; break;
                    }
                }
                // Runs even when the ticket id was missing or the reply failed to parse, because
                // the try block does not return.
                barcode.UpdateTicketItems();
            }));
        }

        /// <summary>
        /// Fetches the printable fields for a newly created ticket. success must be the boolean
        /// true, and ticketData is read as an array of which only the first element is used. Draw
        /// time, ticket time and play points are copied onto the barcode generator before
        /// PrintTicket, so the print includes them.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            string url = $"{m_BaseUrl}/api/app/printticket?ticketid={ticketId}&id={adminId}";
            var request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"❌ Failed to fetch ticket details: {request.error}");
                yield break;
            }

            try
            {
                JObject response = JObject.Parse(request.downloadHandler.text);

                if (response["success"]?.ToObject<bool>() == true)
                {
                    var ticketData = response["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string totalPoint = ticketData["playpoints"]?.ToString();

                        Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {totalPoint}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");
                    
                        // isPrinterEnabled is read again here, after the request completes,
                        // instead of relying on the check made in CreateBet.
                        if (isPrinterEnabled)
                        {
                            UIManager.Instance.barcodeGenerator.totalPoint = totalPoint;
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
        /// Does nothing without a printer. It needs a ticket id and a stored user_id; if either is
        /// missing it logs and returns without sending a request.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if (isPrinterEnabled == false) return;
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
        /// Unlike the new-ticket path, the bet values come from the server's drawData and not from
        /// a local bet list. barcodeText is set before the request, so it changes even if the fetch
        /// fails. PrintTicket depends only on success being true, so it still runs when ticketData
        /// or drawData is absent and prints whatever the generator already holds.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = $"{m_BaseUrl}/api/app/printticket?ticketid={ticketId}&id={userId}";
            Debug.LogError($"{url}");
            UIManager.Instance.barcodeGenerator.barcodeText = ticketId;  
            var request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"❌ Failed to fetch ticket details: {request.error}");
                yield break;
            }

            try
            {
                JObject response = JObject.Parse(request.downloadHandler.text);

                if (response["success"]?.ToObject<bool>() == true)
                {
                    var ticketData = response["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string totalPoint = ticketData["playpoints"]?.ToString();

                        BarcodeGenerator_PingPong1 barcodeGen = UIManager.Instance.barcodeGenerator;
                        barcodeGen.totalPoint = totalPoint;
                        barcodeGen.ticketTime = ticketTime;
                        barcodeGen.drawTime = drawTime;
                    }

                    // Parse bet data (drawData) and assign values to serial numbers
                    var drawData = response["drawData"];
                    if (drawData != null && drawData.HasValues)
                    {
                        foreach (JToken draw in drawData)
                        {
                            string drawNo = draw["drawno"]?.ToString();
                            // A missing drawtotal becomes 0, and the check below then skips that
                            // row.
                            int total = draw["drawtotal"]?.ToObject<int>() ?? 0;

                            // Rows with no drawno, or with a total of 0 or less, leave the
                            // matching field unchanged.
                            if (!string.IsNullOrEmpty(drawNo) && total > 0)
                            {
                                Debug.Log($"Draw Item: {drawNo} = {total}");

                                switch (drawNo)
                                {
                                    case "1": UIManager.Instance.barcodeGenerator.m_BetValue1 = total; break;
                                    case "2": UIManager.Instance.barcodeGenerator.m_BetValue2 = total; break;
                                    case "3": UIManager.Instance.barcodeGenerator.m_BetValue3 = total; break;
                                    case "4": UIManager.Instance.barcodeGenerator.m_BetValue4 = total; break;
                                    case "5": UIManager.Instance.barcodeGenerator.m_BetValue5 = total; break;
                                    case "6": UIManager.Instance.barcodeGenerator.m_BetValue6 = total; break;
                                    case "7": UIManager.Instance.barcodeGenerator.m_BetValue7 = total; break;
                                    case "8": UIManager.Instance.barcodeGenerator.m_BetValue8 = total; break;
                                    case "9": UIManager.Instance.barcodeGenerator.m_BetValue9 = total; break;
                                    case "10": UIManager.Instance.barcodeGenerator.m_BetValue10 = total; break;
                                    case "11": UIManager.Instance.barcodeGenerator.m_BetValue11 = total; break;
                                    case "12": UIManager.Instance.barcodeGenerator.m_BetValue12 = total; break;
                                    default:
                                        Debug.LogWarning($"⚠️ Unknown drawno received: {drawNo}");
                                        break;
                                }
                            }
                        }

                        // Update table text and layout after parsing draw data
                        UIManager.Instance.barcodeGenerator.UpdateTicketItems();
                    }

                    // Final print after data is fully loaded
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
                Debug.LogError($"❌ Error parsing ticket detail response: {e.Message}");
            }
        }


        #endregion

        #region Winning Result

        /// <summary>
        /// Called from UpdateTimerUI shortly before zero, and needs both admin_id and a game id.
        /// The arguments go in gameId, adminId order to match the m_WinResult placeholders.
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
            Debug.LogError("Fetching win result from: " + url);
            StartCoroutine(GetRequest(url, ProcessWinResult));
        }

        /// <summary>
        /// Reads the first entry of data and passes its drawno to the win animation as objectIndex.
        /// For example, "7" sets objectIndex to 7, and "07" also parses to 7. The value is not
        /// range-checked. A missing or empty data array, a non-object entry or a non-integer drawno
        /// each log and leave objectIndex as it was.
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                Debug.LogError("Win Result JSON: " + jsonObj);

                if (jsonObj["data"] is JArray dataArray && dataArray.Count > 0)
                {
                    var dataObj = dataArray[0] as JObject;
                    if (dataObj != null)
                    {
                        string drawNoStr = dataObj["drawno"]?.ToString(); // Get raw string
                        Debug.Log("✅ Draw Number (string): " + drawNoStr);

                        // Ensure it's a valid integer and assign it
                        if (int.TryParse(drawNoStr, out int drawNoInt))
                        {
                            UIManager.Instance.winAnimation.objectIndex = drawNoInt;
                            Debug.Log("🎯 Assigned Draw Number to objectIndex: " + drawNoInt);
                        }
                        else
                        {
                            Debug.LogError("❌ Failed to parse draw number: " + drawNoStr);
                        }
                    }
                    else
                    {
                        Debug.LogError("⚠️ Data array entry is not valid.");
                    }
                }
                else
                {
                    Debug.LogError("⚠️ No data array found in JSON.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing win result JSON: {e.Message}");
            }
        }






        #endregion

        #region NEXT COLOR DRAW TIME RECEIVE

        /// <summary>
        /// Called at startup and again at each round's zero from HandleZeroTime.
        /// </summary>
        public void FetchNextDrawTime()
        {
            string url = m_BaseUrl + m_DrawTime + m_gameId;
            StartCoroutine(GetRequest(url, ProcessNextDrawTime));
        }

        /// <summary>
        /// Shows the first entry's open and close times joined by a space. A missing value becomes
        /// an empty string, so "10:00" with no close time is shown as "10:00 " with a trailing
        /// space.
        /// </summary>
        void ProcessNextDrawTime(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);
                JArray dataArray = jsonObj["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    string openTim = dataArray[0]["timeopen"]?.ToString() ?? "";
                    string closeTime = dataArray[0]["timeclose"]?.ToString() ?? "";
                    string combined = $"{openTim} {closeTime}";

                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = combined;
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

        #endregion



        #region User Balance

        /// <summary>
        /// Reads user_id from PlayerPrefs at call time and passes it on without a check, so an
        /// empty id still produces a request.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }


        /// <summary>
        /// When the request completes, the callback receives the parsed balance on success, or 0 if
        /// the request failed. A missing balance reads as "0", and an unparseable value falls back
        /// to 0. float.TryParse is called without a culture, so the device's current culture
        /// decides the decimal separator. Loader is hidden only on success.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string raw = request.downloadHandler.text;
                JObject jsonObj = JObject.Parse(raw);

                string pointsString = jsonObj["balance"]?.ToString() ?? "0";
                float playerBalance = float.TryParse(pointsString, out float parsed) ? parsed : 0f;

                onBalanceReceived?.Invoke(playerBalance);
                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f); // fallback
            }
        }

        #endregion


        #region Claim

        /// <summary>
        /// Posts a ticket claim for the stored user. An empty ticket id or a missing user_id shows
        /// the no-win popup with a prompt and sends nothing. Any parsed reply shows its message,
        /// refreshes the balance and zeroes the total bet and win labels. An unparseable reply
        /// shows a generic failure message instead.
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

            // Create JSON body
            string json = JsonConvert.SerializeObject(new ClaimBody
            {
                ticketid = ticketId,
                id = adminId
            });

            Debug.Log("📝 Claim JSON Body: " + json);

            // Build full URL
            string fullUrl = m_BaseUrl + m_ClaimUrl;

            // Start POST request
            StartCoroutine(PostRequest(fullUrl, json, response =>
            {
                try
                {
                    JObject responseObj = JObject.Parse(response);
                    string message = responseObj["message"]?.ToString() ?? "Unknown response.";

                    bool success = responseObj["success"]?.ToObject<bool>() ?? false;

                    if (success)
                        ShowWinClaimPopup(message);
                    else
                        ShowNoWinPopup(message);
                    // Runs for both accepted and rejected claims, while the popup is still
                    // showing.
                    PlayerData.Instance.SetPlayerBalance(false);
                    // Update UI for bets and wins
                    UIManager.Instance.m_TotalBetPlaced.text = "0";
                    UIManager.Instance.m_TotalWinAmount.text = "0";
                }
                catch (Exception e)
                {
                    Debug.LogError($"❌ Claim response parsing failed: {e.Message}");
                    ShowNoWinPopup("Failed to process response.");
                }
            }));
        }


        /// <summary>
        /// Each popup closes itself after two seconds through Invoke by method name, and closing
        /// runs RefreshInfo. The nameof references keep these Invoke calls in step if HideWinPopup
        /// or HideNoWinPopup is renamed.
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

        /// <summary>
        /// Runs two seconds after ShowWinClaimPopup, then reloads the balance and history.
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



        #region Processing For Winning

        /// <summary>
        /// Requests the win and play amounts held for this user and game. The user id is appended
        /// to the ?id= route and then &amp;gameId is added, giving for example
        /// tempwinamount?id=u1&amp;gameId=g1. Called from StartGame and once per round from
        /// UpdateTimerUI.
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
            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }


        /// <summary>
        /// Stores both amounts only when success is true, and missing values read as 0. The first
        /// successful reply in this instance's lifetime also calls
        /// UIManager.CheckPreviousWinnValue; isPrevChecked stops later replies from calling it
        /// again.
        /// </summary>
        void ProcessTempWinAmount(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);

                bool success = jsonObj["success"]?.ToObject<bool>() ?? false;
                float winAmount = jsonObj["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = jsonObj["playamount"]?.ToObject<float>() ?? 0f;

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
        /// These getters return the last stored amounts without sending a request, and both give 0
        /// until ProcessTempWinAmount has succeeded.
        /// </summary>
        public float GetPlayAmountValue()
        {
            return m_playAmount;
        }

        public float GetWinAmountValue()
        {
            return m_winAmount;
        }

/// <summary>
    /// get timming  and drawno 
    /// </summary>
        public void FetchDrawBalance()
        {
            // user_id is not checked here, so an empty id still sends the request, whose reply
            // goes to ProcessDrawBalance.
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            // Build request URL
            string url = $"{m_BaseUrl + string.Format(m_DrawBalance, userId, gameId)}";
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        /// <summary>
        /// Reads data as a single object, unlike the array replies elsewhere. If data is missing or
        /// is not an object, the first index access throws, and the catch block logs the error
        /// without touching the UI.
        /// </summary>
        private void ProcessDrawBalance(string json)
        {
            try
            {
                var response = JObject.Parse(json);

                if (response["success"]?.ToObject<bool>() == true)
                {
                    var data = response["data"] as JObject;

                    string timeOpen = data["timeopen"]?.ToString();
                    string timeClose = data["timeclose"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawNo}");

                    // Update UI texts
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
                Debug.LogError($"DrawBalance Parse Error: {e.Message}");
            }
        }





        /// <summary>
        /// Asks the server to claim the held amount with a GET request, then refreshes the player
        /// balance on success. A failure message is only logged.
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
            // As with every GET here, a failed request only logs, so no balance refresh follows.
            StartCoroutine(GetRequest(url, ProcessClaimTempWinAmount));
        }

        void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);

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
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing claim temp win amount: {e.Message}");
            }
        }


        #endregion



        #region Refresh Data

        /// <summary>
        /// Runs after a claim popup closes, reloading the balance through PlayerData and the
        /// history through the info panel.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        #endregion

        #region Get Ticket Detail

        /// <summary>
        /// Opens the detail popup before the request is sent. On a successful reply,
        /// ProcessTicketDetails fills it and schedules DisableDetailPop two seconds later.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = $"{m_BaseUrl}/api/app/ticketdetails?ticketId={ticketId}&gameId={m_gameId}";
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        /// <summary>
        /// Each text is filled only if it is assigned. The Result label shows drawno from the
        /// reply.
        /// </summary>
        void ProcessTicketDetails(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);
                if (jsonObj["success"]?.ToObject<bool>() == true)
                {
                    print($"Ticket details fetched successfully: {json}");
                    JToken data = jsonObj["data"];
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

                    if (m_Result != null)
                    {
                        m_Result.text = drawno;
                    }

                    // Called by name through Invoke, so DisableDetailPop must keep its name. Each
                    // successful fetch schedules its own hide.
                    Invoke(nameof(DisableDetailPop), 2);
                }
                else
                {
                    Debug.LogWarning($"⚠️ Ticket details fetch failed: {jsonObj["message"]?.ToString() ?? "Unknown error"}");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ Error parsing ticket details: {e.Message}");
            }
        }

        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        #endregion

        #region Device Id

        /// <summary>
        /// Hidden in Start and shown by ShowPopupAndRedirect, so it must be assigned before Start
        /// runs.
        /// </summary>
        public GameObject UserAlreadyLoginPopup;

        /// <summary>
        /// Set true by the first successful temp-win reply and never reset in this class, so
        /// CheckPreviousWinnValue runs once per instance.
        /// </summary>
        private bool isPrevChecked = false;

        /// <summary>
        /// Guard for StartDeviceCheckLoop. Once it is set, later calls from StartGame do not start
        /// a second polling loop.
        /// </summary>
        private Coroutine checkDeviceCoroutine;

        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
            {
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
            }
        }

        /// <summary>
        /// Polls until the coroutine is stopped or its object is destroyed. It waits for the
        /// request coroutine to finish and then waits two seconds more, so the period is the
        /// request time plus two seconds and requests never overlap. user_id is read again on each
        /// pass, so a change in PlayerPrefs takes effect on the next poll.
        /// </summary>
        private IEnumerator DeviceIdCheckerLoop()
        {
            while (true)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string url = m_BaseUrl + m_CheckDeviceIdUrl + userId;

                // Wait for request to finish first
                yield return StartCoroutine(GetRequest(url, response =>
                {
                    try
                    {
                        JObject json = JObject.Parse(response);
                        bool status = json["status"]?.ToObject<bool>() ?? false;
                        string deviceIdFromServer = json["deviceId"]?.ToString() ?? "";

                        // An empty deviceId from the server is ignored. Any other value that
                        // differs from the id captured in Awake starts the redirect.
                        if (!string.IsNullOrEmpty(deviceIdFromServer) && deviceIdFromServer != localDeviceId)
                        {
                            StartCoroutine(ShowPopupAndRedirect());
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"❌ Error parsing CheckDeviceId response: {e.Message}");
                    }
                }));

                // Wait *after* request finishes before next call
                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// Shows the popup for two seconds if it is assigned, then loads the scene named Login.
        /// That scene must be in the build settings for LoadScene to succeed.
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

        #region Get Previous Bets

        /// <summary>
        /// Called from StartGame when no printer is enabled. It needs a stored user_id and a game
        /// id before it sends the request.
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
        /// An empty data array means there are no open bets and re-enables the bet buttons; a
        /// non-empty one disables them and rebuilds the bets through BetManager. Rows with no
        /// drawno, or with a quantity of 0 or less, are dropped. The rebuild can therefore receive
        /// an empty list even when the array had rows.
        /// </summary>
        void ProcessPreviousBets(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);

                if (jsonObj["success"]?.ToObject<bool>() == true)
                {
                    JArray dataArray = jsonObj["data"] as JArray;

                    if (dataArray != null)
                    {
                        Debug.LogError("Previous bets data received: " + json);
                        if (dataArray.Count == 0)
                        {
                            Debug.LogError("NO DATA ❕ The data array is empty.");
                            UIManager.Instance.SetButtonInteractable(true);
                            return;
                        }
                        UIManager.Instance.SetButtonInteractable(false);

                        List<PreviousBetData> bets = new List<PreviousBetData>();

                        foreach (JToken bet in dataArray)
                        {
                            string drawNo = bet["drawno"]?.ToString();
                            int total = bet["sumDrawQty"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && total > 0)
                            {
                                bets.Add(new PreviousBetData()
                                {
                                    drawno = drawNo,
                                    sumDrawQty = total
                                });
                                Debug.LogError($"DrawNo: {drawNo} | Qty: {total}");
                            }
                        }

                        BetManager.Instance.AddPlayerPrevBet(); 
                        BetManager.Instance.RebuildPreviousBets(bets);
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
                Debug.LogError($"❌ Error parsing previous bets: {e.Message}");
            }
        }
        #endregion

        #region POST HELPER

        /// <summary>
        /// Sends the body as UTF-8 JSON with an explicit DownloadHandlerBuffer. A UnityWebRequest
        /// built with this constructor has no download handler by default, and the callback needs
        /// one to read the reply text. As with GetRequest, the callback runs only on Success.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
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
    }
}
