/*
 * Runs the client side of a timed betting round against a REST backend. Awake keeps a single
 * instance and takes the base URL from a Resources config asset. StartGame then sends a batch of
 * requests, each through the GetRequest or PostRequest coroutine, which calls back only on
 * success. The Process methods parse the replies with JsonUtility or Newtonsoft JObject and push
 * the values into UIManager, BetManager, GameHistoryHandler and the barcode generator. A per-frame
 * countdown, anchored to the server's remaining time, fires no-more-bets, the win-result fetch and
 * the wheel spin at fixed thresholds, using per-round latch flags. A device-id poll every two
 * seconds sends the player to the Login scene when the server reports a different device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FenroNo
{
    /// <summary>
    /// Only one instance survives: Awake keeps the first and destroys later copies, and other
    /// scripts reach it through Instance. Every request and loop is started with StartCoroutine on
    /// this component, so destroying or disabling its GameObject also ends pending requests, the
    /// countdown and the device poll.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded once in Awake from a Resources asset; only its baseUrl is read, and that value is
        /// copied into m_BaseUrl.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Prefix of every URL built below. If the config asset is missing, it keeps whatever value
        /// the Inspector holds, and every request uses that value.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Paths ending in "=" get an id appended by plain concatenation. Paths with {0}/{1}
        /// placeholders are filled by string.Format before the base URL is put in front.
        /// </summary>
        string m_Timer = "/api/app/gettimer?gameId=";
        string m_CreateBet = "/api/app/createbet";
        string m_Balance = "/api/app/getBalance?id=";
        /// <summary>
        /// After both placeholders are filled, Last10DataCount is appended as the limit value. For
        /// example, adminId 7 and gameId 3 with the default count give
        /// "/api/app/lastresults?adminId=7&amp;gameId=3&amp;limit=5".
        /// </summary>
        string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=";
        public int Last10DataCount = 5;
        /// <summary>
        /// FetchWinResult passes gameId as {0} and adminId as {1}, matching the order of the query
        /// keys here.
        /// </summary>
        string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        string m_DrawTime = "/api/app/nextdraw?gameId=";
        string m_ClaimUrl = "/api/app/claim";
        string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        /// <summary>
        /// Both temp-amount paths get the user id appended, followed by "&amp;gameId=" and
        /// m_gameId.
        /// </summary>
        private string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        private string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";
        string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";

        /// <summary>
        /// Seconds left in the current round. SyncedCountdown recomputes it every frame and never
        /// lets it go below zero.
        /// </summary>
        public float currentTime;
        public Image timerFillerImage;          // use Image (filled type)
        /// <summary>
        /// Round length taken from the server's totalTimer. It is the value the countdown restarts
        /// from at zero and the denominator of the fill progress.
        /// </summary>
        private float maxTime;

        public TextMeshProUGUI m_NextDrawTimeText;
        public TextMeshProUGUI m_GameIdText;
        /// <summary>
        /// Set in the Inspector. It is sent with most requests, shown in m_GameIdText on Start and
        /// shown again in the ticket-detail popup.
        /// </summary>
        public string m_gameId;

        public GameObject winClaimPopup;
        public TextMeshProUGUI winClaimMessageText;

        [Header("No Win Claim Popup")]
        public GameObject noWinPopup;
        public TextMeshProUGUI noWinMessageText;

        [Header("Ticket Details")]
        public GameObject m_PopUp;
        public Button m_TicketDetailClose;
        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public TextMeshProUGUI m_Result;

        public GameObject Loader;

        [Header("Printer")]
        public bool isPrinterEnabled;

        /// <summary>
        /// Handle of the running SyncedCountdown. A new timer reply or an app resume stops the old
        /// loop through it before starting another, so two loops never drive the UI and the round
        /// events at once.
        /// </summary>
        private Coroutine timerCoroutine;
        /// <summary>
        /// Per-round latch so the no-more-bets actions run only on the first frame at 11 seconds or
        /// less. UpdateTimerUI clears it once the time reads 59 or more.
        /// </summary>
        private bool noMoreBetsCalled = false;
        [HideInInspector]
        public float playerBalance = 0f;

        /// <summary>
        /// Remaining seconds reported by the server at the last sync. Together with
        /// localStartTimestamp (realtimeSinceStartup at that moment), it lets the countdown
        /// subtract locally elapsed real time instead of summing frame deltas.
        /// </summary>
        private float serverStartTime = 0f;
        private float localStartTimestamp = 0f;
        /// <summary>
        /// Loop condition of SyncedCountdown; each successful timer sync sets it true.
        /// </summary>
        private bool timerRunning = false;
        private float m_winAmount;
        private float m_playAmount;
        /// <summary>
        /// Per-round latch for the win-result and temp-win fetch in the 3-to-2 second window. It is
        /// cleared together with noMoreBetsCalled.
        /// </summary>
        private bool hasFetchedWinResult = false;
        /// <summary>
        /// Read once in Awake. The device poll compares it with the deviceId the server returns,
        /// and any different non-empty value ends the session.
        /// </summary>
        private string localDeviceId;
        /// <summary>
        /// Makes UIManager.CheckPreviousWinnValue run after the first successful temp-win reply
        /// only, not after each later reply.
        /// </summary>
        private bool isPrevChecked = false;
        /// <summary>
        /// Non-null once the device poll starts, so StartGame called again on resume does not start
        /// a second poll.
        /// </summary>
        private Coroutine checkDeviceCoroutine;
        public GameObject UserAlreadyLoginPopup;

        public static ApiHandler Instance { get; private set; }

        /// <summary>
        /// The duplicate branch returns early, so only the surviving instance sets the printer
        /// flag. That flag step requires DeviceCheck.Instance to exist already when this Awake
        /// runs.
        /// </summary>
        void Awake()
        {
            // The first instance claims the singleton, loads the config and reads the device id.
            // Any later instance destroys its own GameObject instead.
            if (Instance == null)
            {
                Instance = this;

                // ✅ Load config from Resources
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

                // Unity's per-device identifier, used later by DeviceIdCheckerLoop to detect a
                // login on another device.
                localDeviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            if (DeviceCheck.Instance.GetIsMobile())
            {
                isPrinterEnabled = false; // disable printer on mobile
            }
            else
            {
                isPrinterEnabled = true;  // enable printer on desktop
            }
        }

        /// <summary>
        /// Hides every popup so the scene starts with none shown, hooks up the ticket-detail close
        /// button and then starts the network startup. Awake has already run, so m_BaseUrl is set
        /// before StartGame builds any URL.
        /// </summary>
        void Start()
        {
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);

            m_TicketDetailClose.onClick.AddListener(DisableDetailPop);

            m_GameIdText.text = m_gameId;

            // Start connection to server
            StartGame();
        }

        /// <summary>
        /// On pause, BetManager's ClearPlayerBetsAndNoReturnCoins is called. On resume, the old
        /// countdown is stopped and StartGame runs the whole startup again, which re-anchors the
        /// timer to a fresh server time.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // Game going to background
                Debug.LogError("App paused. Disconnecting...");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            else
            {
                // Game resumed from background
                Debug.LogError("App resumed. Re-fetching timer...");
                // ProcessTimeResponse would also stop the old loop, but only once the new reply
                // arrives; stopping it here ends the stale countdown at once.
                if (timerCoroutine != null) StopCoroutine(timerCoroutine);
                StartGame();
            }
        }

        /// <summary>
        /// Shows the loader and sends several independent requests whose callbacks may finish in
        /// any order. The only shown place that hides the loader is the success path of
        /// GetUserPointsBalance. StartDeviceCheckLoop is idempotent, so calling this again on
        /// resume is harmless for the poll.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            StartDeviceCheckLoop();

            // Both branches fetch the temp win amount. Only when printing is off (mobile) are
            // previous bets also fetched and rebuilt on the board.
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

        /// <summary>
        /// Requests the remaining round time; ProcessTimeResponse then anchors and restarts the
        /// countdown.
        /// </summary>
        public void GetTimer()
        {
            string URL = m_BaseUrl + m_Timer + m_gameId;

            StartCoroutine(GetRequest(URL, (response) =>
            {
                ProcessTimeResponse(response);
            }));
        }

        /// <summary>
        /// JsonUtility fills TimeApiResponse. The time string is parsed with the invariant culture,
        /// so "45.5" gives 45.5 on any device locale. A reply with an empty time, or a time that
        /// fails to parse, leaves any running countdown untouched.
        /// </summary>
        void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse data = JsonUtility.FromJson<TimeApiResponse>(json);
                Debug.LogError("Timer API Raw Response: " + json);

                if (data != null && !string.IsNullOrEmpty(data.time))
                {
                    // Taken before the time is parsed, so maxTime updates even when the parse
                    // below fails.
                    maxTime = data.totalTimer;
                    Debug.LogError("Total Timer " + data.totalTimer + " MaxTime : " + maxTime);
                    if (float.TryParse(data.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsedTime))
                    {
                        serverStartTime = parsedTime;
                        // Anchor pair: if the server says 40 at local realtime 100, the countdown
                        // shows 25 at realtime 115.
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        if (timerCoroutine != null)
                            StopCoroutine(timerCoroutine);

                        timerCoroutine = StartCoroutine(SyncedCountdown());
                    }
                    else
                    {
                        Debug.LogError("❌ Could not parse time as float: " + data.time);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ JSON Parse Error: " + e.Message);
            }
        }


        /// <summary>
        /// Runs once per frame while timerRunning is true. When the remaining time reaches zero, it
        /// calls HandleZeroTime and then re-anchors to maxTime at the current moment. With maxTime
        /// 60, the next frame shows about 60 and a new round begins without another server sync.
        /// </summary>
        IEnumerator SyncedCountdown()
        {
            while (timerRunning) // ✅ Controlled loop
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                // Clamped so a late frame never shows a negative value: server 5 with 5.3 s
                // elapsed gives 0.
                currentTime = Mathf.Max(0f, serverStartTime - elapsed);

                UpdateTimerUI(currentTime);

                // Checked after the UI update, so the same frame that shows 0 also triggers the
                // zero actions.
                if (currentTime <= 0f)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");
                    HandleZeroTime();
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Drives the per-frame round events from the remaining time, in order: text, no-more-bets
        /// at 11 s, result fetch between 3 s and 2 s, latch reset at 59 s and above, then the fill
        /// image.
        /// </summary>
        void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // Rounded up, so 10.2 shows "11", 0.01 shows "1" and only an exact 0 shows "0".
                int timeInt = Mathf.CeilToInt(time);  // ✅ Round up
                string timeString = timeInt.ToString();
                UIManager.Instance.m_TimerText.text = timeString;
            }

            // Runs once per round, on the first frame at or below 11 s. It clears bets through
            // BetManager, disables the bet buttons and the cancel-ticket button, stops the
            // home-claim glow and plays the no-more sound.
            if (time <= 11f && !noMoreBetsCalled)
            {
                print("No Autoo Called");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
                SoundManager.Instance.PlayNoMoreSound();
            }

            // The window is the half-open range (2, 3]. If one frame jumps across the whole
            // second, neither fetch runs for that round.
            if (time <= 3f && time > 2f && !hasFetchedWinResult)
            {
                // The win result sets the wheel's StopIndex about two seconds before
                // HandleZeroTime spins it, provided the reply arrives in time.
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // After a re-anchor to maxTime, the first frames read at or near maxTime. With maxTime
            // 60, values from 60 down to 59 clear both latches for the new round.
            if (time >= 59f)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
            }

            if (timerFillerImage != null)
            {
                // Fills from 0 at round start to 1 at zero. With maxTime 60 and time 45: (60 - 45)
                // / 60 = 0.25.
                float progress = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = progress;
            }
        }


        /// <summary>
        /// Called by SyncedCountdown once the time hits zero. It shows "0", starts the wheel (its
        /// StopIndex comes from ProcessWinResult) and refreshes the next draw time. It does nothing
        /// if UIManager is absent.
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
        /// Shared GET helper. The callback runs only when the request result is Success. Any
        /// failure is logged and the callback is skipped, so the Process methods never see failures
        /// and the UI keeps its earlier values. The using block disposes the request after the
        /// callback returns, so callbacks must read the text synchronously, as all of them here do.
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

        /// <summary>
        /// JsonUtility maps keys to these field names exactly. Only time and totalTimer are read by
        /// ProcessTimeResponse.
        /// </summary>
        [Serializable]
        private class TimeApiResponse
        {
            public string time;
            public float totalTimer;
            public string gameId;
            public string type;
        }

        /// <summary>
        /// Returns early when admin_id is missing from PlayerPrefs or m_gameId is empty. m_gameId
        /// comes from the Inspector field, not from PlayerPrefs.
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

            string formattedUrl = string.Format(m_LastResultsWithGameId, adminId, gameId);
            string url = $"{m_BaseUrl}{formattedUrl}{Last10DataCount}";

            Debug.Log("Fetching last draw results from: " + url);
            StartCoroutine(GetRequest(url, (response) =>
            {
                ProcessGameHistory(response);
            }));
        }

        /// <summary>
        /// The history is cleared only when the reply has success set and at least one item. An
        /// empty or failed reply therefore keeps the previous list. Items are added in the order
        /// the server sends them.
        /// </summary>
        void ProcessGameHistory(string json)
        {
            try
            {
                var response = JsonUtility.FromJson<DrawResultResponse>(json);
                Debug.LogError("Draw Result JSON: " + json);
                if (response != null && response.success && response.data != null && response.data.Count > 0)
                {
                    GameHistoryHandler.Instance.ClearAllData();

                    foreach (var item in response.data)
                    {
                        string drawno = item.drawno;
                        int booster = item.booster;

                        GameHistoryHandler.Instance.AddHistoryItem(drawno, booster);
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
        /// Only drawno and booster are passed on to GameHistoryHandler. The other fields are parsed
        /// but not read here.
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
        /// One line of a bet. In CreateBet, drawno is matched against "1" to "12" to fill the
        /// barcode slots, and drawtotal is truncated to an int there.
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
        /// Serialized with JsonUtility, so each public field becomes a key with exactly this name,
        /// and draws becomes a JSON array of SimpleDraw objects.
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
        /// The user and admin ids are read from PlayerPrefs with no empty check and sent as found.
        /// After the POST succeeds, the callback fills the barcode generator and starts printing,
        /// but only when printing is enabled.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            string userID = PlayerPrefs.GetString("user_id");
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameID = m_gameId;

            CreateBetBody body = new()
            {
                userId = userID,
                adminId = adminId,
                gameId = gameID,
                totalBet = totalBet,
                draws = draws
            };


            string bodyJson = JsonUtility.ToJson(body);
            string url = m_BaseUrl + m_CreateBet;

            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + bodyJson);

            StartCoroutine(PostRequest(url, bodyJson, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);
                // Without a printer, the callback ends after logging. No barcode or print state is
                // touched.
                if(!isPrinterEnabled)
                    return;
                
                try
                {
                    var jObject = JObject.Parse(response);
                    // The null-conditional chain yields null when ticketData or ticketid is
                    // absent. That leads to the warning branch instead of an exception.
                    string ticketId = jObject["ticketData"]?["ticketid"]?.ToString();

                    if (!string.IsNullOrEmpty(ticketId))
                    {
                        Debug.Log("🎟️ Ticket ID: " + ticketId);
                        UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
                        string printUserId = PlayerPrefs.GetString("user_id");
                        // The coroutine runs only up to its first yield (SendWebRequest) before
                        // returning here. The bet values and UpdateTicketItems below are therefore
                        // applied before PrintTicket runs in that coroutine.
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

                // Runs even if the response parsing above failed. The barcode slots are still
                // filled from the locally sent draws.
                var barcode = UIManager.Instance.barcodeGenerator;


                foreach (var draw in draws)
                {
                    // The cast truncates toward zero, so 25.9 becomes 25. Draw numbers outside "1"
                    // to "12" are ignored. Slots not present in draws keep whatever value they
                    // held before.
                    int value = (int)draw.drawtotal;

                    switch (draw.drawno)
                    {
                        case "1":
                            barcode.m_BetValue1 = value;
                            break;
                        case "2":
                            barcode.m_BetValue2 = value;
                            break;
                        case "3":
                            barcode.m_BetValue3 = value;
                            break;
                        case "4":
                            barcode.m_BetValue4 = value;
                            break;
                        case "5":
                            barcode.m_BetValue5 = value;
                            break;
                        case "6":
                            barcode.m_BetValue6 = value;
                            break;
                        case "7":
                            barcode.m_BetValue7 = value;
                            break;
                        case "8":
                            barcode.m_BetValue8 = value;
                            break;
                        case "9":
                            barcode.m_BetValue9 = value;
                            break;
                        case "10":
                            barcode.m_BetValue10 = value;
                            break;
                        case "11":
                            barcode.m_BetValue11 = value;
                            break;
                        case "12":
                            barcode.m_BetValue12 = value;
                            break;
                    }
                }
                barcode.UpdateTicketItems();
            }));
        }
 
        /// <summary>
        /// CreateBet passes the stored user_id as the second argument, and it becomes the id query
        /// value. Only the first ticketData element is read. Printing is gated again by
        /// isPrinterEnabled.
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
                var jObject = JObject.Parse(request.downloadHandler.text);
                // A missing success key yields null, which falls back to false and goes to the
                // warning branch.
                bool success = jObject["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var ticketData = jObject["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawtime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string totalPoint = ticketData["playpoints"]?.ToString();

                        Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {totalPoint}\n🕒 Draw Time: {drawtime}\n🕘 Ticket Time: {ticketTime}");

                        if (isPrinterEnabled)
                        {
                            UIManager.Instance.barcodeGenerator.totalPoint = totalPoint;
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
        /// Does nothing when printing is off. It also returns early unless both the ticket id and
        /// the stored user_id are non-empty.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if(!isPrinterEnabled)
                return;

            string userID = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(userID))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }

            Debug.Log("🔄 Reprinting ticket: " + ticketId + " for user: " + userID);
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, userID));
        }

        /// <summary>
        /// Unlike the CreateBet path, the slot values come from the server's drawData. barcodeText
        /// is set before the request, so it changes even if the request then fails.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;
            Debug.LogError(url);

            // Update barcode value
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
                var jObject = JObject.Parse(request.downloadHandler.text);
                bool success = jObject["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var ticketData = jObject["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawtime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string totalPoint = ticketData["playpoints"]?.ToString();

                        var barcode = UIManager.Instance.barcodeGenerator;
                        barcode.totalPoint = totalPoint;
                        barcode.ticketTime = ticketTime;
                        barcode.drawTime = drawtime;
                    }

                    // Handle drawData and update values
                    var drawData = jObject["drawData"];
                    // Entries with no drawno, or with a drawtotal of 0 or less, are skipped, and
                    // their slots keep older values. Unknown draw numbers only log a warning.
                    if (drawData != null && drawData.HasValues)
                    {
                        foreach (var draw in drawData)
                        {
                            string drawno = draw["drawno"]?.ToString();
                            // A missing drawtotal becomes 0, so that entry is then skipped.
                            int drawtotal = draw["drawtotal"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawno) && drawtotal > 0)
                            {
                                Debug.Log($"Draw Item: {drawno} = {drawtotal}");

                                switch (drawno)
                                {
                                    case "1":
                                        UIManager.Instance.barcodeGenerator.m_BetValue1 = drawtotal;
                                        break;
                                    case "2":
                                        UIManager.Instance.barcodeGenerator.m_BetValue2 = drawtotal;
                                        break;
                                    case "3":
                                        UIManager.Instance.barcodeGenerator.m_BetValue3 = drawtotal;
                                        break;
                                    case "4":
                                        UIManager.Instance.barcodeGenerator.m_BetValue4 = drawtotal;
                                        break;
                                    case "5":
                                        UIManager.Instance.barcodeGenerator.m_BetValue5 = drawtotal;
                                        break;
                                    case "6":
                                        UIManager.Instance.barcodeGenerator.m_BetValue6 = drawtotal;
                                        break;
                                    case "7":
                                        UIManager.Instance.barcodeGenerator.m_BetValue7 = drawtotal;
                                        break;
                                    case "8":
                                        UIManager.Instance.barcodeGenerator.m_BetValue8 = drawtotal;
                                        break;
                                    case "9":
                                        UIManager.Instance.barcodeGenerator.m_BetValue9 = drawtotal;
                                        break;
                                    case "10":
                                        UIManager.Instance.barcodeGenerator.m_BetValue10 = drawtotal;
                                        break;
                                    case "11":
                                        UIManager.Instance.barcodeGenerator.m_BetValue11 = drawtotal;
                                        break;
                                    case "12":
                                        UIManager.Instance.barcodeGenerator.m_BetValue12 = drawtotal;
                                        break;
                                    default:
                                        Debug.LogWarning("⚠️ Unknown drawno received: " + drawno);
                                        break;
                                }
                            }
                        }

                        // Update ticket summary UI
                        UIManager.Instance.barcodeGenerator.UpdateTicketItems();
                    }

                    // Print ticket if enabled
                    if (isPrinterEnabled)
                    {
                        // Runs whenever success is true, including when ticketData is absent. In
                        // that case the total, ticket time and draw time keep their previous
                        // values.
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
        /// Built by ProcessPreviousBets from entries that have a drawno and a positive quantity,
        /// then handed to BetManager.RebuildPreviousBets.
        /// </summary>
        [Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }

        /// <summary>
        /// Called from UpdateTimerUI in the 3-to-2 second window. It returns early if admin_id or
        /// m_gameId is empty.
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

            StartCoroutine(GetRequest(url, (response) =>
            {
                ProcessWinResult(response);
            }));
        }

        /// <summary>
        /// Reads only the first element of "data". drawno is parsed with int.TryParse, so "7" sets
        /// StopIndex to 7. A non-integer value, an empty array or a non-object entry leaves
        /// StopIndex unchanged.
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                var jsonObject = JObject.Parse(json);
                Debug.LogError("Win Result JSON: " + jsonObject.ToString());

                if (jsonObject["data"] is JArray dataArray && dataArray.Count > 0)
                {
                    var item = dataArray[0] as JObject;
                    if (item != null)
                    {
                        string drawno = item["drawno"]?.ToString();
                        Debug.Log("✅ Draw Number (string): " + drawno);

                        if (int.TryParse(drawno, out int parsedDrawNo))
                        {
                            UIManager.Instance.winAnimation.StopIndex = parsedDrawNo;
                            Debug.Log("🎯 Assigned Draw Number to objectIndex: " + parsedDrawNo);
                        }
                        else
                        {
                            Debug.LogError("❌ Failed to parse draw number: " + drawno);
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
                Debug.LogError("❌ Error parsing win result JSON: " + e.Message);
            }
        }


        /// <summary>
        /// Called at startup and again by HandleZeroTime at every round end, so the label always
        /// shows the upcoming draw.
        /// </summary>
        public void FetchNextDrawTime()
        {
            string URL = m_BaseUrl + m_DrawTime + m_gameId;

            StartCoroutine(GetRequest(URL, (response) =>
            {
                ProcessNextDrawTime(response);
            }));
        }

        /// <summary>
        /// For timeopen "10:16:00", the regex extracts "10:16:00", TimeSpan parses it and the label
        /// shows "10:16". "09:05:00" becomes "9:05" because hours are not padded. A value with no
        /// time, such as "SUNDAY", fails to parse and is shown as received.
        /// </summary>
        void ProcessNextDrawTime(string json)
        {
            try
            {
                var jsonObject = JObject.Parse(json);
                var dataArray = jsonObject["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    var firstItem = dataArray[0];
                    string timeOpen = firstItem["timeopen"]?.ToString() ?? "";
                    string nextDrawTime = "";

                    // Check if the timeopen string contains a valid timestamp
                    var regex = new Regex(@"\d{2}:\d{2}:\d{2}"); // Matches "10:16:00"
                    // Takes the first hh:mm:ss run found anywhere in the string, so any text
                    // around it is dropped before parsing.
                    Match match = regex.Match(timeOpen);

                    if (match.Success)
                    {
                        nextDrawTime = match.Value; // Valid timestamp found
                    }
                    else
                    {
                        nextDrawTime = timeOpen; // Show original timeopen string (e.g., "SUNDAY")
                    }

                    string formattedTime = "";

                    // Try to parse and format time
                    if (TimeSpan.TryParse(nextDrawTime, out TimeSpan time))
                    {
                        formattedTime = $"{time.Hours}:{time.Minutes:D2}";
                    }
                    else
                    {
                        formattedTime = timeOpen; // Fallback to original if parsing fails
                    }

                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = formattedTime;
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


        /// <summary>
        /// Reads user_id from PlayerPrefs and hands the callback to GetUserPointsBalance.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// On success, it parses "balance" (a missing key becomes "0", and unparsable text becomes
        /// 0), invokes the callback and hides the loader. On a failed request, the callback
        /// receives 0 and the loader is left as it was.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var json = JObject.Parse(request.downloadHandler.text);
                float balance = float.TryParse(json["balance"]?.ToString() ?? "0", out var parsedBalance) ? parsedBalance : 0f;

                onBalanceReceived?.Invoke(balance);
                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }


        /// <summary>
        /// Serialized with JsonConvert, so the keys are ticketid and id.
        /// </summary>
        [Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        /// <summary>
        /// Empty input, or no stored user_id, shows the no-win popup without any request. Any
        /// parsed reply refreshes the balance and zeroes the bet and win totals, whether or not the
        /// claim succeeded. A failed POST only logs, so no popup appears.
        /// </summary>
        public void OnClaimButtonClicked(string ticketID)
        {
            string inputTicketId = ticketID;
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(inputTicketId) || string.IsNullOrEmpty(userId))
            {
                ShowNoWinPopup("Please enter a valid ticket ID and make sure you're logged in.");
                return;
            }

            var body = new ClaimBody
            {
                ticketid = inputTicketId,
                id = userId
            };

            string jsonBody = JsonConvert.SerializeObject(body);
            Debug.Log("📝 Claim JSON Body: " + jsonBody);

            string url = m_BaseUrl + m_ClaimUrl;

            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                try
                {
                    var jObject = JObject.Parse(response);
                    string message = jObject["message"]?.ToString() ?? "Unknown response.";
                    bool success = jObject["success"]?.ToObject<bool>() ?? false;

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
        /// Hides itself after 2 seconds through Invoke by method name. The hide then calls
        /// RefreshInfo, so the balance is requested once in the claim callback and again here.
        /// </summary>
        private void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke(nameof(HideWinPopup), 2f);
        }

        /// <summary>
        /// Same 2-second auto-hide as the win popup, ending in RefreshInfo.
        /// </summary>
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

        /// <summary>
        /// Builds the URL from the stored user_id and m_gameId; ProcessDrawBalance shows the draw
        /// number and its open and close times.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;
            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);

            StartCoroutine(GetRequest(url, (response) =>
            {
                ProcessDrawBalance(response);
            }));
        }

        /// <summary>
        /// Acts only when success is true. The draw number goes into m_WinNumber, and the open and
        /// close times are joined with a single space into m_WinDrawTime.
        /// </summary>
        void ProcessDrawBalance(string json)
        {
            try
            {
                var jObject = JObject.Parse(json);
                bool success = jObject["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var dataObj = jObject["data"] as JObject;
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
        /// Called from StartGame and once per round in the result window. It returns early when no
        /// user_id is stored.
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
            StartCoroutine(GetRequest(url, (response) =>
            {
                ProcessTempWinAmount(response);
            }));
        }

        /// <summary>
        /// The cached amounts change only on a successful reply. A missing winamount or playamount
        /// becomes 0, so a success without those keys resets the cache to 0.
        /// </summary>
        void ProcessTempWinAmount(string json)
        {
            try
            {
                var jsonObject = JObject.Parse(json);
                bool success = jsonObject["success"]?.ToObject<bool>() ?? false;
                float winamount = jsonObject["winamount"]?.ToObject<float>() ?? 0f;
                float playamount = jsonObject["playamount"]?.ToObject<float>() ?? 0f;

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
        /// Returns the play amount from the last successful temp-win reply, or 0 before any such
        /// reply.
        /// </summary>
        public float GetPlayAmountValue()
        {
            return m_playAmount;
        }

        /// <summary>
        /// Returns the win amount from the last successful temp-win reply, or 0 before any such
        /// reply.
        /// </summary>
        public float GetWinAmountValue()
        {
            return m_winAmount;
        }

        /// <summary>
        /// Sent as a GET request. On success, only the balance is refreshed; m_winAmount and
        /// m_playAmount stay as they were until the next temp-win reply.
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

            StartCoroutine(GetRequest(url, (response) =>
            {
                ProcessClaimTempWinAmount(response);
            }));
        }

        void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                var jsonObject = JObject.Parse(json);
                bool success = jsonObject["success"]?.ToObject<bool>() ?? false;
                string message = jsonObject["message"]?.ToString() ?? "No message provided.";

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

        /// <summary>
        /// Requests a fresh balance through PlayerData and refreshes the info panel's game history.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// The popup opens before the request. If the request fails, it stays open with whatever
        /// contents it showed before.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, (response) =>
            {
                ProcessTicketDetails(response);
            }));
        }


        /// <summary>
        /// Acts only on a success reply, filling each text field only if it is assigned. The game
        /// id field shows the local m_gameId, not a value from the response.
        /// </summary>
        void ProcessTicketDetails(string json)
        {
            try
            {
                var jsonObject = JObject.Parse(json);
                bool success = jsonObject["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);
                    var data = jsonObject["data"];
                    string ticketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();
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
                        m_Result.text = drawNo;
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + (jsonObject["message"]?.ToString() ?? "Unknown error"));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing ticket details: " + e.Message);
            }
        }

        /// <summary>
        /// Hooked to the close button in Start.
        /// </summary>
        public void DisableDetailPop() => m_PopUp.SetActive(false);

        /// <summary>
        /// The stored handle keeps repeated calls from StartGame from starting extra poll loops.
        /// </summary>
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
            {
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
            }
        }

        /// <summary>
        /// Each pass waits for its GET to finish and then waits 2 seconds, so the period is the
        /// request time plus 2 s. An empty deviceId from the server never triggers the redirect,
        /// and neither does a failed request.
        /// </summary>
        IEnumerator DeviceIdCheckerLoop()
        {
            while (true)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string url = m_BaseUrl + m_CheckDeviceIdUrl + userId;

                yield return StartCoroutine(GetRequest(url, (response) =>
                {
                    try
                    {
                        var jsonObject = JObject.Parse(response);
                        bool status = jsonObject["status"]?.ToObject<bool>() ?? false;
                        string serverDeviceId = jsonObject["deviceId"]?.ToString() ?? "";

                        if (!string.IsNullOrEmpty(serverDeviceId) && serverDeviceId != localDeviceId)
                        {
                            StartCoroutine(ShowPopupAndRedirect());
                            // This return only leaves the callback; the loop itself keeps running.
                            return;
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
        /// Shows the already-logged-in popup if it is assigned, waits 2 seconds, then loads the
        /// scene named "Login". That scene must be in the build settings for LoadScene by name to
        /// work.
        /// </summary>
        IEnumerator ShowPopupAndRedirect()
        {
            // Show popup
            if (UserAlreadyLoginPopup != null)
            {
                UserAlreadyLoginPopup.SetActive(true);
            }

            // Wait 2 seconds
            yield return new WaitForSeconds(2f);

            // Load Login scene
            SceneManager.LoadScene("Login");
        }


        /// <summary>
        /// Shows the loader and returns early if user_id or m_gameId is empty.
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

            StartCoroutine(GetRequest(url, (response) =>
            {
                ProcessPreviousBets(response);
            }));
        }

        /// <summary>
        /// An empty data array re-enables the bet buttons and stops there. A non-empty array
        /// disables them, collects the entries that have a drawno and a positive quantity, then
        /// calls AddPlayerPrevBet before RebuildPreviousBets. For example,
        /// [{"drawno":"4","sumDrawQty":20},{"drawno":"6","sumDrawQty":0}] passes a single entry,
        /// for draw 4 with 20.
        /// </summary>
        void ProcessPreviousBets(string json)
        {
            try
            {
                var jsonObject = JObject.Parse(json);
                bool success = jsonObject["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    var dataArray = jsonObject["data"] as JArray;
                    if (dataArray != null)
                    {
                        Debug.LogError("Previous bets data received: " + json);

                        if (dataArray.Count == 0)
                        {
                            Debug.LogError("NO DATA ❕ The data array is empty.");
                            UIManager.Instance.SetButtonInteractable(true);
                            return;
                        }
                        else
                        {
                            UIManager.Instance.SetButtonInteractable(false);
                        }
                        List<PreviousBetData> betsList = new List<PreviousBetData>();

                        foreach (var item in dataArray)
                        {
                            string drawno = item["drawno"]?.ToString();
                            int sumDrawQty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawno) && sumDrawQty > 0)
                            {
                                betsList.Add(new PreviousBetData
                                {
                                    drawno = drawno,
                                    sumDrawQty = sumDrawQty
                                });

                                Debug.LogError($"DrawNo: {drawno} | Qty: {sumDrawQty}");

                            }
                        }

                        BetManager.Instance.AddPlayerPrevBet();
                        BetManager.Instance.RebuildPreviousBets(betsList);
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

        /// <summary>
        /// POST counterpart of GetRequest: the body is UTF-8 encoded and sent as application/json.
        /// The callback gets the response text only on success; failures are only logged.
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
    }

}
