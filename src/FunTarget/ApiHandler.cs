/*
 * Connects one game screen to a REST backend and drives its round cycle from the server's clock.
 * Awake fixes the singleton and reads the base URL from ApiConfig, and Start hides the popups and
 * calls StartGame, which fires concurrent GETs for timer, history, next draw and win totals and
 * starts a device-ID poll. The server-synced countdown in SyncedCountdown and UpdateTimerUI locks
 * betting near the end of a round, fetches the winning number and then spins the wheel at zero.
 * Bets, claims and ticket prints go through the GetRequest and PostRequest coroutines, whose
 * callbacks fire only on success. Requests read user_id and admin_id from PlayerPrefs and share
 * m_gameId.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace FunTarget
{
    public class ApiHandler : MonoBehaviour
    {

        /// <summary>
        /// Relative endpoint paths appended to m_BaseUrl. Paths ending in "=" get an id
        /// concatenated directly, and paths with {0}/{1} are string.Format templates whose argument
        /// order is set by each caller.
        /// </summary>
        private string m_Timer = "/api/app/gettimer?gameId=";
        private string m_CreateBet = "/api/app/createbet";
        private string m_Balance = "/api/app/getBalance?id=";
        /// <summary>
        /// Formatted with adminId first and gameId second, and it always asks for 10 entries.
        /// </summary>
        private string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=10";
        private string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        private string m_DrawTime = "/api/app/nextdraw?gameId=";
        private string m_ClaimUrl = "/api/app/claim";
        private string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        /// <summary>
        /// The temp-win and claim-temp paths both get the user id appended and then "&amp;gameId="
        /// plus m_gameId.
        /// </summary>
        private string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        private string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        private string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";
        private string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";

        /// <summary>
        /// Assigned by the first instance to run Awake; any later instance destroys its own
        /// GameObject.
        /// </summary>
        public static ApiHandler Instance { get; private set; }

        private ApiConfig apiConfig;

        /// <summary>
        /// Prefix of every request URL. Awake overwrites it from ApiConfig, so a value set in the
        /// Inspector is kept only when ApiConfig fails to load.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Seconds left in the current round, recomputed every frame by SyncedCountdown and clamped
        /// so it never drops below 0.
        /// </summary>
        public float currentTime;
        public Image timerFillerImage;

        /// <summary>
        /// Round length taken from the server's totalTimer. It is the value the countdown restarts
        /// from and the denominator of the fill bar.
        /// </summary>
        private float maxTime;

        public TextMeshProUGUI m_NextDrawTimeText;
        public TextMeshProUGUI m_GameIdText;
        /// <summary>
        /// Game identifier put into nearly every request URL and shown in m_GameIdText at Start, so
        /// it must be set before Start runs.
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
        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public TextMeshProUGUI m_TicketDetailResult;
        public GameObject UserAlreadyLoginPopup;
        public GameObject Loader;

        [Header("Printer")]
        public bool isPrinterEnabled;
        /// <summary>
        /// Handle to the running SyncedCountdown, so a new sync or a resume can stop the old loop
        /// before starting another one.
        /// </summary>
        Coroutine timerCoroutine;
        /// <summary>
        /// Latch that makes the no-more-bets lockout run once per round; UpdateTimerUI clears it
        /// once time reaches 59 or more.
        /// </summary>
        bool noMoreBetsCalled;
        [HideInInspector] public float playerBalance;            // UI ko ye value deni hai
        /// <summary>
        /// Seconds remaining as reported at the last sync, or maxTime after a rollover at zero.
        /// </summary>
        private float serverStartTime;                   // Server ka sync time
        private float localStartTimestamp;               // Local device ka time jab sync hua
        private bool timerRunning = false;               // Loop active hai ya nahi
        /// <summary>
        /// Cached from the tempwinamount response and read through GetWinAmountValue and
        /// GetPlayAmountValue; both stay 0 until the first successful response.
        /// </summary>
        private float m_winAmount;
        private float m_playAmount;
        /// <summary>
        /// Latch that makes the win-result fetch happen once per round, inside the 4-to-3 second
        /// window.
        /// </summary>
        bool hasFetchedWinResult;
        /// <summary>
        /// Read once in Awake and compared with the deviceId the server returns on every
        /// device-check poll.
        /// </summary>
        private string localDeviceId;
        /// <summary>
        /// Makes sure the wheel's starting angle is taken from history only once per instance;
        /// NonSerialized keeps Unity from saving it with the scene.
        /// </summary>
        [NonSerialized] private bool isInitallyPreviewSet;
        /// <summary>
        /// Makes sure UIManager.CheckPreviousWinnValue runs only after the first successful
        /// temp-win response.
        /// </summary>
        private bool isPrevChecked;
        /// <summary>
        /// Guard so StartDeviceCheckLoop creates a single polling loop, even though StartGame runs
        /// again after every resume.
        /// </summary>
        private Coroutine checkDeviceCoroutine;

        // --------------------- START ------------------------- \\
        [System.Serializable]
        public class PreviousBetData
        {
            /// <summary>
            /// One aggregated bet for a number in the current round, built by ProcessPreviousBets
            /// from entries that have a non-empty drawno and a quantity above zero.
            /// </summary>
            public string drawno;
            public int sumDrawQty;
        }

        [System.Serializable]
        public class ClaimBody
        {
            /// <summary>
            /// Claim POST body. It is serialized with Newtonsoft, so the field names become the
            /// JSON keys, and id carries the stored user_id.
            /// </summary>
            public string ticketid;
            public string id;
        }


        // =================== ------------------------ ==================== \\

        [System.Serializable]
        private class TimeApiResponse
        {
            /// <summary>
            /// Parsed with JsonUtility, so the keys must match these field names exactly. time is a
            /// string that is later parsed as an invariant-culture float, and totalTimer is the
            /// round length.
            /// </summary>
            public string time;
            public float totalTimer;
            public string gameId;
            public string type;
        }

        [System.Serializable]
        public class SimpleDraw
        {
            /// <summary>
            /// One bet line sent in CreateBetBody.draws. After the POST, only drawtotal is copied
            /// onto the printed ticket.
            /// </summary>
            public string drawno;
            public float drawqty;
            public float drawtotal;
            public string label;
        }

        [System.Serializable]
        public class CreateBetBody
        {
            /// <summary>
            /// Serialized with JsonUtility; totalBet stays a string, exactly as the caller passes
            /// it.
            /// </summary>
            public string userId;
            public string adminId;
            public string gameId;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        // ---------------------- LastResult Data ------------------------ \\

        [System.Serializable]
        public class DrawResult
        {
            /// <summary>
            /// One history entry from lastresults. booster is used as an index into
            /// GameHistoryHandler.boosterSprites, offset by 2.
            /// </summary>
            public string drawno;
            public string color;
            public string joker;
            public string type;
            public int booster;
            public int randomvalue;
            public string timeopen;
            public string timeclose;
        }


        [System.Serializable]
        public class DrawResultResponse
        {
            /// <summary>
            /// Wrapper matching the lastresults response; JsonUtility needs an object at the root
            /// to fill the data list.
            /// </summary>
            public bool success;
            public List<DrawResult> data;
        }

        // ---------------------- LastResult Data ------------------------ \\

        private void Awake()
        {
            // The first instance claims the singleton, and any later one is destroyed and returns
            // before the printer flag is touched.
            if (Instance == null)
            {
                Instance = this;

                // Loads the ApiConfig asset from a Resources folder. If it is missing, an error is
                // logged and m_BaseUrl keeps its serialized value.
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

            // DeviceCheck.Instance must already be assigned when this Awake runs, otherwise this
            // line throws.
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
            // Hides every popup before the first requests go out, then shows the game id and
            // starts the request cycle.
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);
            m_GameIdText.text = m_gameId;
            StartGame();
        }

        /// <summary>
        /// On pause the player's current bets are cleared through BetManager. On resume the stale
        /// countdown is stopped and StartGame re-syncs everything from the server, because a local
        /// clock left running through a long pause would drift from the server's round.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.LogError("App paused. Disconnecting...");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            else
            {
                Debug.LogError("App resumed. Re-fetching timer...");

                // Stops the old loop right away so it doesn't keep ticking on stale values while
                // the new timer request is in flight.
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                }
                StartGame();
            }
        }
        
        // =================== API Managing ======================= \\

        public void StartGame()
        {
            // Shows the Loader; only the success path of GetUserPointsBalance hides it. All the
            // fetches below run concurrently, so their responses can arrive in any order.
            PlayerData.Instance.SetPlayerBalance(false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            StartDeviceCheckLoop();

            // Only non-printer (mobile) builds restore the previous bets of the current round;
            // FetchTempWinAmount runs in both branches.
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

        // --------------------------- GetGameTimer ------------------------
        public void GetTimer()
        {
            // For example, with m_gameId "7" this requests m_BaseUrl +
            // "/api/app/gettimer?gameId=7".
            string finalUrl = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(finalUrl, ProcessTimeResponse));
        }

        private void ProcessTimeResponse(string json)
        {
            try
            {
                // If the response has no time, nothing changes and any running countdown keeps its
                // earlier anchor.
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);
                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    // 🔥 Store max time dynamically
                    maxTime = response.totalTimer;
                    Debug.LogError("Total Timer " + response.totalTimer + " MaxTime : " + maxTime);

                    // Invariant culture lets "42.5" parse the same way on every device locale;
                    // that value becomes serverStartTime 42.5.
                    if (float.TryParse(response.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float serverTime))
                    {
                        serverStartTime = serverTime;
                        // Anchors the local clock. realtimeSinceStartup is not scaled by
                        // Time.timeScale, so pausing gameplay through timeScale doesn't distort
                        // the countdown.
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        // Restarting the coroutine on each sync makes sure only one countdown loop
                        // ever writes currentTime.
                        if (timerCoroutine != null)
                            StopCoroutine(timerCoroutine);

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

        IEnumerator SyncedCountdown()
        {
            // Runs every frame while timerRunning is true, which ProcessTimeResponse sets before
            // starting it.
            while (timerRunning)
            {
                // Example: with serverStartTime 42.5 and 10.2 seconds elapsed since the anchor,
                // currentTime is 32.3.
                float deviceElapsed = Time.realtimeSinceStartup - localStartTimestamp;

                // 🔥 Zero-Drift Timer Calculation
                currentTime = Mathf.Max(0, serverStartTime - deviceElapsed);

                UpdateTimerUI(currentTime);

                // Because of the clamp, currentTime reaches exactly 0. The round is closed out and
                // the anchor moves to this frame with maxTime remaining, so the next round counts
                // down from maxTime.
                if (currentTime <= 0)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");

                    // ⏱️ Call optional handler for cleanup/resets
                    HandleZeroTime();

                    // 🔁 Reset for next cycle
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        void UpdateTimerUI(float time)
        {
            // 🔁 Update timer text every frame, but only update the string when the integer part changes
            if (UIManager.Instance != null)
            {
                // The "0" format rounds, so 32.3 shows "32" and 32.6 shows "33"; the label steps
                // down at each half second.
                string formattedTime = time.ToString("0"); // No decimal part
                // Comparing first avoids reassigning the TextMeshPro text, and the relayout that
                // follows, on every frame.
                if (UIManager.Instance.m_TimerText.text != formattedTime)
                {
                    UIManager.Instance.m_TimerText.text = formattedTime;
                }
                else if (time == 0)
                {
                    // Reached only when time is exactly 0 and the label already reads "0"; the
                    // label is then set to the literal "60".
                    UIManager.Instance.m_TimerText.text = "60"; // Always sync zero
                }
            }

            // ✅ One-time call when timer goes below 11 seconds (and resets after 60 seconds)
            if (time <= 11 && !noMoreBetsCalled)
            {
                // Runs on the first frame with time at or below 11 and not again until the flag
                // resets at 59 or more. It stops the bet glow, clears bets through BetManager and
                // disables the bet and cancel-ticket buttons. A resync that lands below 11 seconds
                // triggers it immediately.
                print("No Autoo Called");
                UIManager.Instance.StopBetGlow();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
                noMoreBetsCalled = true; // Block further calls during the 10-second mark
                UIManager.Instance.StopGlowHomeClaim();
            }

            // ✅ Fetch win result once between 4 to 3 seconds (and reset after 60)
            if (time <= 4 && time > 3 && !hasFetchedWinResult)
            {
                // Fires on the first frame whose time is in (3, 4], giving the win number about
                // three seconds to arrive before the wheel spins at zero. A frame that jumps from
                // above 4 straight to 3 or below skips the window for that round.
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // Reset flags when a new round starts (i.e., time >= 60)
            if (time >= 59)
            {
                // Both latches are cleared on the frames right after a restart. This relies on
                // maxTime being at least 59, so that the countdown actually reaches that range.
                noMoreBetsCalled = false;
                hasFetchedWinResult = false; // Reset fetch flag for new cycle
            }

            // ✅ Correctly calculate timer fill amount based on MaxTime
            if (timerFillerImage != null)
            {
                // Fill grows as time runs down: with maxTime 60 and time 45, (60 - 45) / 60 =
                // 0.25.
                float normalized = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = normalized;
            }
        }


        private void HandleZeroTime()
        {
            // Does nothing without a UIManager. Otherwise it writes the zero, spins the wheel
            // toward the roulette.TargetReward that ProcessWinResult set during the 4-to-3 window,
            // and fetches the next draw's time label.
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
                FetchNextDrawTime();
            }
        }

        /// <summary>
        /// Shared GET helper. The callback runs only when the result is Success, so a connection
        /// failure or an HTTP error status is only logged and the caller never hears back. The
        /// using block disposes the request after the callback returns, so callbacks must read the
        /// text synchronously.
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

        public void FetchLastDrawResults()
        {
            // Needs admin_id from PlayerPrefs and a non-empty m_gameId; if either is missing, no
            // request is sent and the history stays as it is.
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = m_gameId;

            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            // For example, admin "A1" and game "7" give
            // "/api/app/lastresults?adminId=A1&gameId=7&limit=10".
            string url = m_BaseUrl + string.Format(m_LastResultsWithGameId, adminId, gameId);
            StartCoroutine(GetRequest(url, ProcessGameHistory));
        }


        private void ProcessGameHistory(string json)
        {
            try
            {
                // Parsed with JsonUtility into DrawResultResponse, so only success and the data
                // list are read.
                DrawResultResponse drawResponse = JsonUtility.FromJson<DrawResultResponse>(json);
                Debug.LogError("History Draw Results JSON: " + json);

                if (drawResponse != null && drawResponse.success && drawResponse.data != null && drawResponse.data.Count > 0)
                {
                    // History is cleared only when a successful, non-empty response arrives; a
                    // failed or empty response leaves the existing history showing.
                    GameHistoryHandler.Instance.ClearAllData();

                    // The first entry becomes the special card and sets the wheel preview; entries
                    // from index 1 on go into the normal history list below.
                    DrawResult firstData = drawResponse.data[0];

                    if (!string.IsNullOrEmpty(firstData.drawno))
                    {
                        string drawNumber = firstData.drawno;
                        string timeOpen = firstData.timeopen;
                        string timeClose = firstData.timeclose;
                        int boosterId = firstData.booster;

                        // Open and close times are joined with a single space into one label
                        // string.
                        string drawTime = timeOpen + " " + timeClose;

                        // --- 1. Set the Special Card Separately (First item) ---
                        Sprite boosterSprite = null;
                        // Booster id 2 maps to sprite 0, id 3 to sprite 1, and so on. Ids of 1 or
                        // less, or past the end of the list, leave the sprite null.
                        if (boosterId > 1 && (boosterId - 2) < GameHistoryHandler.Instance.boosterSprites.Count)
                        {
                            boosterSprite = GameHistoryHandler.Instance.boosterSprites[boosterId - 2];
                        }

                        // Instantiates a new special card under m_HistoryBaseParent on every
                        // successful response.
                        if (UIManager.Instance != null && UIManager.Instance.m_SpecialHistoryPrefab != null)
                        {
                            Transform historyParent = GameHistoryHandler.Instance.m_HistoryBaseParent;
                            HistoryBase_Special specialCard = Instantiate(UIManager.Instance.m_SpecialHistoryPrefab, historyParent);

                            // Use the new method that handles the drawTime string
                            specialCard.SetSpecialCard(drawNumber, drawTime, boosterId, boosterSprite);
                        }

                        // --- 2. Set the Wheel Angle (Initial Preview Logic) ---
                        if (!isInitallyPreviewSet)
                        {
                            // The flag is set even when the roulette is missing or drawno doesn't
                            // parse, so the preview is attempted only once per instance.
                            Roulette roulette = UIManager.Instance?.roulette;
                            if (roulette != null)
                            {
                                if (int.TryParse(drawNumber, out int result))
                                {
                                    roulette.SetWheelAngle(result);
                                }
                                else
                                {
                                    Debug.LogError($"❌ Failed to parse drawNo into int. Value: {drawNumber}");
                                }
                            }
                            isInitallyPreviewSet = true;
                        }
                    }

                    // --- 3. Process and Store ALL Subsequent History Data ---
                    for (int i = 1; i < drawResponse.data.Count; i++)
                    {
                        // Entries with an empty drawno are skipped, and each remaining one is
                        // handed to GameHistoryHandler in server order.
                        DrawResult item = drawResponse.data[i];

                        if (!string.IsNullOrEmpty(item.drawno))
                        {
                            string drawNumber = item.drawno;
                            string timeOpen = item.timeopen;
                            string timeClose = item.timeclose;
                            int boosterId = item.booster;

                            // Add the remaining items to the GameHistoryHandler's data list
                            GameHistoryHandler.Instance.AddHistoryItem(drawNumber, timeOpen, timeClose, boosterId);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Failed to parse draw results: " + json);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing draw result JSON: " + ex.Message);
            }
        }

        
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {

            // Ids come from PlayerPrefs as stored at login; empty strings are sent as they are if
            // they are missing.
            CreateBetBody bodyObj = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = m_gameId,
                totalBet = totalBet,
                draws = draws
            };

            // JsonUtility serializes the public fields of the Serializable classes, including the
            // nested draws list.
            string jsonBody = JsonUtility.ToJson(bodyObj);
            string fullUrl = m_BaseUrl + m_CreateBet;

            Debug.LogError("CreateBet POST URL: " + fullUrl + " | BODY: " + jsonBody);

            // The callback runs only on POST success. Non-printer builds stop after logging, so
            // they don't update or print a ticket.
            StartCoroutine(PostRequest(fullUrl, jsonBody, response =>
            {
                Debug.Log("CreateBet Response: " + response);

                // 🛑 If printer is disabled, skip all printing logic
                if (!isPrinterEnabled)
                {
                    return;
                }

                // 🎯 Extract ticketid from response and call printticket
                try
                {
                    // Here ticketData is read as an object; the printticket response read in
                    // FetchAndPrintTicketDetails has ticketData as an array instead.
                    JObject responseObj = JObject.Parse(response);
                    string ticketId = responseObj["ticketData"]?["ticketid"]?.ToString();
                    string totalPoint = responseObj["ticketData"]?["playpoints"]?.ToString(); // e.g., "20.0"


                    if (!string.IsNullOrEmpty(ticketId))
                    {
                        Debug.Log("🎟️ Ticket ID: " + ticketId);
                        UIManager.Instance.barcodeGenerator.barcodeText = ticketId;

                        // The printticket request is sent with the stored user_id as its id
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

                // Rebuilds the draws from the JSON that was sent, to fill the ticket slots. The
                // cast truncates, so a drawtotal of 20.7 sets 20. Numbers outside "0".."9" are
                // ignored, and slots not named in draws keep whatever the generator already held.
                CreateBetBody receivedBet = JsonUtility.FromJson<CreateBetBody>(jsonBody);
                BarcodeGenerator_FunTarget ticket = UIManager.Instance.barcodeGenerator;

                foreach (var draw in receivedBet.draws)
                {
                    float qty = draw.drawtotal;

                    switch (draw.drawno)
                    {
                        case "0": ticket.m_BetValue0 = (int)qty; break;
                        case "1": ticket.m_BetValue1 = (int)qty; break;
                        case "2": ticket.m_BetValue2 = (int)qty; break;
                        case "3": ticket.m_BetValue3 = (int)qty; break;
                        case "4": ticket.m_BetValue4 = (int)qty; break;
                        case "5": ticket.m_BetValue5 = (int)qty; break;
                        case "6": ticket.m_BetValue6 = (int)qty; break;
                        case "7": ticket.m_BetValue7 = (int)qty; break;
                        case "8": ticket.m_BetValue8 = (int)qty; break;
                        case "9": ticket.m_BetValue9 = (int)qty; break;
                    }
                }

                // Runs in the same callback, before the print coroutine's request completes, so
                // the ticket items are updated before PrintTicket is called.
                ticket.UpdateTicketItems();


            }));
        }

        IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            // The ticket id and id are concatenated into the query string as given.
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
                JObject response = JObject.Parse(request.downloadHandler.text);
                // A missing success field is treated as false.
                bool success = response["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    // Only the first element of the ticketData array is used; if it is missing,
                    // nothing is printed.
                    JToken ticketData = response["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string totalPoint = ticketData["playpoints"]?.ToString(); // e.g., "20.0"
                        Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {totalPoint}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");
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
                Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
            }
        }

        public void OnReprintButtonClicked(string ticketId)
        {
            // 🛑 If printer is disabled, skip all printing logic
            if (!isPrinterEnabled)
            {
                return;
            }

            // The reprint request is sent with the stored user_id; the method stops if that or the
            // ticket id is empty.
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }

            Debug.Log($"🔄 Reprinting ticket: {ticketId} for user: {userId}");
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, userId));
        }

        IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/printticket?ticketid=" + ticketId + "&id=" + userId;
            Debug.LogError(url);
            // The barcode text is set before the request, so it holds this ticket id even if the
            // fetch fails.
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
                JObject response = JObject.Parse(request.downloadHandler.text);
                bool success = response["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    // Extract ticket info
                    JToken ticketData = response["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string totalPoint = ticketData["playpoints"]?.ToString();

                        UIManager.Instance.barcodeGenerator.totalPoint = totalPoint;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                    }

                    // Extract draw numbers
                    JToken drawData = response["drawData"];
                    // Rebuilds the bet slots from drawData, reading drawtotal as an int. Entries
                    // with a zero or missing total are skipped, and those slots keep their
                    // previous values.
                    if (drawData != null && drawData.HasValues)
                    {
                        foreach (var draw in drawData)
                        {
                            string drawNo = draw["drawno"]?.ToString();
                            int drawTotal = draw["drawtotal"]?.ToObject<int>() ?? 0;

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
                                    default:
                                        Debug.LogWarning($"⚠️ Unknown drawno received: {drawNo}");
                                        break;
                                }
                            }
                        }

                        UIManager.Instance.barcodeGenerator.UpdateTicketItems();
                    }

                    // 🖨️ Print
                    if (isPrinterEnabled)
                    {
                        // Prints whenever success is true, even if ticketData or drawData was
                        // absent, using whatever the generator holds at that moment.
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
            // Needs admin_id and m_gameId; without them no win number is fetched and TargetReward
            // keeps its last value.
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = m_gameId;

            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            // First replace gameId, then adminId in format string
            string url = m_BaseUrl + string.Format(m_WinResult, gameId, adminId);
            StartCoroutine(GetRequest(url, ProcessWinResult));
        }


        private void ProcessWinResult(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                JArray dataArray = response["data"] as JArray;

                Debug.LogError("Win Result JSON: " + json);

                if (dataArray != null && dataArray.Count > 0)
                {
                    // The first entry's drawno becomes the wheel's target; for example, "7" sets
                    // TargetReward 7. If parsing fails, the target stays unchanged.
                    string drawNo = dataArray[0]["drawno"]?.ToString();

                    if (int.TryParse(drawNo, out int result))
                    {
                        UIManager.Instance.roulette.TargetReward = result;
                        Debug.LogError("WIN NUMBER: " + result);
                    }
                    else
                    {
                        Debug.LogError($"❌ Failed to parse drawno to int. Value: {drawNo}");
                    }

                    var first = dataArray?.Count > 0 && dataArray.Type == JTokenType.Array && dataArray.HasValues ? dataArray[0] : null;
                    // A missing booster reads as -1. Only booster 1 picks a random value from 5,
                    // 10 or 15; every other value, including -1, becomes 0.
                    int booster = first?["booster"] != null ? first["booster"]!.Value<int>() : -1;
                    if(booster == 1)
                    {
                        int[] values = { 5, 10, 15 };
                        // A new System.Random is created on each call, seeded from the clock.
                        System.Random rnd = new System.Random();
                        booster = values[rnd.Next(values.Length)];
                    }
                    else
                    {
                        booster = 0;
                    }

                    Debug.Log($"randomValues = {booster}");


                    // Passes the chosen value as the only allowed stop index.
                    UIManager.Instance.FunTargetAnim.SetValidStopIndices(new int[] { booster });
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
            string url = m_BaseUrl + m_DrawTime + m_gameId;
            StartCoroutine(GetRequest(url, ProcessNextDrawTime));
        }

        private void ProcessNextDrawTime(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                JArray dataArray = response["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    // A missing timeopen or timeclose becomes an empty string, so the label can be
                    // just one time with a trailing or leading space.
                    string timeOpen = dataArray[0]["timeopen"]?.ToString() ?? "";
                    string timeClose = dataArray[0]["timeclose"]?.ToString() ?? "";

                    string timeRange = timeOpen + " " + timeClose;

                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = timeRange;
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

        // ------------------------------ User Balance ------------------------------- \\

        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id"); // stored during login
            // Runs GetUserPointsBalance as a coroutine; the callback receives the parsed balance.
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var json = request.downloadHandler.text;
                // The parse sits outside any try, so malformed JSON throws inside the coroutine
                // and ends it without invoking the callback.
                var response = JObject.Parse(json);
                // A missing balance becomes "0". float.TryParse here uses the device's current
                // culture, unlike the invariant parse of the timer, and a failed parse gives 0.
                string balanceStr = response["balance"]?.ToString() ?? "0";
                float balance = float.TryParse(balanceStr, out var result) ? result : 0f;
                onBalanceReceived?.Invoke(balance);
                // The Loader shown by StartGame is hidden only here. On a request error the
                // callback still receives 0, but the Loader stays visible.
                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }

        // ----------------------------------------------------------------------------- \\

        public void OnClaimButtonClicked(string ticketID)
        {
            string ticketId = ticketID;
            string adminId = PlayerPrefs.GetString("user_id");

            // Shows the no-win popup and sends nothing if the ticket id or stored user_id is
            // empty.
            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(adminId))
            {
                ShowNoWinPopup("Please enter a valid ticket ID and make sure you're logged in.");
                return;
            }

            ClaimBody claimBody = new ClaimBody
            {
                ticketid = ticketId,
                id = adminId
            };

            // Serializes with Newtonsoft; for example, ticket "T1" and user "U1" give
            // {"ticketid":"T1","id":"U1"}.
            string debugBody = JsonConvert.SerializeObject(claimBody);
            Debug.Log("📝 Claim JSON Body: " + debugBody); // ✅ This will print the actual request body

            string url = m_BaseUrl + m_ClaimUrl;
            // The callback runs only on POST success; a failed request is only logged, so no popup
            // appears.
            StartCoroutine(PostRequest(url, debugBody, response =>
            {
                try
                {
                    JObject json = JObject.Parse(response);
                    string message = json["message"]?.ToString() ?? "Unknown response.";
                    bool success = json["success"]?.ToObject<bool>() ?? false;

                    Debug.LogError("Claim Response: " + response);

                    // The server's message is shown in either popup. The balance refresh and the
                    // reset of the bet and win totals happen whether or not the claim succeeded.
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


        private void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            // Invoke by method name, so renaming HideWinPopup without updating this breaks the
            // auto-hide after 2 seconds.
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
            // Closing either popup refreshes the balance and game history, which is a second
            // balance refresh after the claim callback's own refresh.
            RefreshInfo();
        }

        public void HideNoWinPopup()
        {
            noWinPopup.SetActive(false);
            RefreshInfo();
        }

        public void FetchDrawBalance()
        {
            // Unlike the other fetches there is no empty check; empty ids go into the URL as empty
            // strings.
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        private void ProcessDrawBalance(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    // data must be a JSON object; otherwise dataObj is null, the next line throws,
                    // and the catch below logs it.
                    JObject dataObj = response["data"] as JObject;
                    string timeOpen = dataObj["timeopen"]?.ToString();
                    string timeClose = dataObj["timeclose"]?.ToString();
                    string drawNo = dataObj["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawNo}");

                    if (UIManager.Instance.m_WinNumber != null)
                        UIManager.Instance.m_WinNumber.text = drawNo;

                    UIManager.Instance.m_WinNumber.text = drawNo;

                    // Shows open and close times joined with a space, the same format as the
                    // history labels.
                    if (UIManager.Instance.m_WinDrawTime != null)
                        UIManager.Instance.m_WinDrawTime.text = $"{timeOpen} {timeClose}";
                }
            }
            catch (Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
        }

        public void FetchTempWinAmount()
        {
            Debug.LogError("❌ AMT.");
            string userId = PlayerPrefs.GetString("user_id");
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            // For example, user "U1" and game "7" give "/api/app/tempwinamount?id=U1&gameId=7". It
            // is called from StartGame and again in the 4-to-3 second window of each round.
            string url = m_BaseUrl + m_TempWinAmountUrl + userId + "&gameId=" + m_gameId;
            Debug.LogError($"Fetching temp win amount from: {url}");
            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }

        private void ProcessTempWinAmount(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;
                // Both amounts default to 0 when absent, but they are stored only on success; a
                // failure response leaves the cached values unchanged.
                float winAmount = response["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = response["playamount"]?.ToObject<float>() ?? 0f;

                if (success)
                {
                    Debug.LogError($"Win Amount: {winAmount}, Play Amount: {playAmount}");

                    m_winAmount = winAmount;
                    m_playAmount = playAmount;


                    // Runs once per instance, after the cached amounts are set, so the getters
                    // already return the new values when this call reads them.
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
            // Returns the last cached amount, or 0 before the first successful tempwinamount
            // response.
            return m_winAmount;
        }

        public float GetPlayAmountValue()
        {
            return m_playAmount;
        }

        public void ClaimTempWinAmount()
        {
            string userId = PlayerPrefs.GetString("user_id");
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ User ID is missing.");
                return;
            }

            // Claiming is a GET, with the same id-then-gameId query layout as the temp-win fetch.
            string url = m_BaseUrl + m_ClaimTempAmountUrl + userId + "&gameId=" + m_gameId;
            Debug.LogError($"Claiming temp win amount from: {url}");
            StartCoroutine(GetRequest(url, ProcessClaimTempWinAmount));
        }

        private void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;
                string message = response["message"]?.ToString() ?? "No message provided.";

                // Only a success refreshes the balance; a failure is logged and nothing on screen
                // changes.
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

        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            // Refreshes both balance and history; it is called when either claim popup closes.
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        // ---------------------- Ticket Complete Detail -------------------- \\

        public void FetchTicketDetails(string ticketId)
        {
            // The popup opens before the request. DisableDetailPop is scheduled only on success,
            // so on a failed request or failure response the popup stays open.
            m_PopUp.SetActive(true);
            string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        private void ProcessTicketDetails(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                bool success = response["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);
                    // Extract data
                    JToken data = response["data"];
                    // If data is missing, indexing it throws and the catch below logs the error;
                    // the popup is left as it is.
                    string ticketIdFromApi = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();

                    // ✅ Optional: Handle booster data if needed in future
                    string booster = data["booster"]?.ToString();

                    // ✅ Optional: Assign to UI
                    if (m_PopUp != null)
                    {
                        m_PopUp.SetActive(true);
                    }
                    if (m_ticketIdText != null)
                    {
                        m_ticketIdText.text = ticketIdFromApi;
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

                    // Closes the detail popup 2 seconds after it is filled.
                    Invoke(nameof(DisableDetailPop), 2f);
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

        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        // ------------------------------------- Device Verification Area ------------------------------------ \\

        public void StartDeviceCheckLoop()
        {
            // The handle is never cleared, so later calls, for example from StartGame on resume,
            // keep the existing loop.
            if (checkDeviceCoroutine == null)
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
        }

        private IEnumerator DeviceIdCheckerLoop()
        {
            // Each pass waits for the check request to finish and then 2 seconds, so the interval
            // is 2 seconds plus request time. user_id is re-read from PlayerPrefs on every pass.
            while (true)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string checkUrl = m_BaseUrl + m_CheckDeviceIdUrl + userId;

                // Check server device ID
                yield return StartCoroutine(GetRequest(checkUrl, (response) =>
                {
                    try
                    {
                        JObject jsonResponse = JObject.Parse(response);
                        bool status = jsonResponse["status"]?.ToObject<bool>() ?? false;
                        string serverDeviceId = jsonResponse["deviceId"]?.ToString() ?? "";

                        // An empty server device id is ignored. Any other id that differs from
                        // this device's starts the popup and the redirect to the Login scene.
                        if (!string.IsNullOrEmpty(serverDeviceId) && serverDeviceId != localDeviceId)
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

        private IEnumerator ShowPopupAndRedirect()
        {
            if (UserAlreadyLoginPopup != null)
            {
                UserAlreadyLoginPopup.SetActive(true);
            }

            // The popup stays up for 2 seconds before the Login scene is loaded.
            yield return new WaitForSeconds(2f);
            SceneManager.LoadScene("Login");
        }


        // ------------------------- Previous Bet Api Management ------------------------- \\

        public void FetchPreviousBets()
        {
            // The Loader is shown before the id check, so an early return leaves it visible.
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

        private void ProcessPreviousBets(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);

                // data is used only when success is true; otherwise this is treated the same as a
                // missing array.
                JArray dataArray = (response["success"]?.ToObject<bool>() ?? false) ? response["data"] as JArray : null;

                if (dataArray != null)
                {
                    Debug.LogError("Previous bets data received: " + json);

                    // No bets for this round re-enables betting; any existing bet disables the bet
                    // buttons before the list is rebuilt.
                    if (dataArray.Count == 0)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                        return; // No previous bets to process
                    }
                    else
                    {
                        UIManager.Instance.SetButtonInteractable(false);
                    }

                    List<PreviousBetData> previousBets = new List<PreviousBetData>();

                    foreach (var item in dataArray)
                    {
                        string drawNo = item["drawno"]?.ToString();
                        int qty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                        // Entries with an empty drawno or a quantity of zero or less are dropped;
                        // sumDrawQty is read as an int.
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
                    // AddPlayerPrevBet runs before the rebuild even when every entry was filtered
                    // out, leaving RebuildPreviousBets an empty list.
                    BetManager.Instance.AddPlayerPrevBet();
                    BetManager.Instance.RebuildPreviousBets(previousBets);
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

        IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                // Sends the body as UTF-8 bytes with a JSON Content-Type. As with GetRequest, the
                // callback runs only on success and the request is disposed after it returns.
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
    }
}
