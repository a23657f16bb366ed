/*
 * Runs the client side of a timed card-wheel round against an HTTP backend and keeps a local
 * countdown in step with the server's round timer. The root URL comes from an ApiConfig resource.
 * StartGame fires independent GET coroutines for the next draw time, recent results, the timer, a
 * device-id poll and pending win amounts, and on mobile also the previous bets. Each response body
 * reaches a Process callback that parses it with JsonUtility or Newtonsoft JObject and writes into
 * UIManager, BetManager, GameHistoryHandler, PlayerData or the barcode generator. The per-frame
 * countdown closes betting near the end of a round, fetches the winning card a few seconds before
 * zero, spins the wheel at zero and restarts from the round length. Bets and claims go through a
 * JSON POST helper, and on desktop a ticket is fetched and printed after each bet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine.SceneManagement;

namespace LuckyCards12_LanvoNo
{
    /// <summary>
    /// Singleton: the first instance to run Awake becomes Instance, and any later copy destroys its
    /// own GameObject. Other scripts reach the API calls and the cached win and play amounts
    /// through Instance.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake, and only its baseUrl is read.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every endpoint path below. Awake overwrites it when ApiConfig loads, so the
        /// inspector value stays in use only if the config is missing.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Seconds left in the round, rewritten every frame by SyncedCountdown and clamped there so
        /// it never goes below zero.
        /// </summary>
        public float currentTime;
        public Image timerFillerImage;
        /// <summary>
        /// Round length taken from the server's totalTimer. The countdown restarts from this value
        /// at zero, it is the denominator of the filler image, and it sets the flag-reset
        /// threshold. It stays 0 until the first timer response is parsed.
        /// </summary>
        private float maxTime;

        /// <summary>
        /// One row of the previousbets response, built in ProcessPreviousBets and handed to
        /// BetManager.RebuildPreviousBets as a list.
        /// </summary>
        [Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }

        /// <summary>
        /// Read with JsonUtility, so the field names must match the JSON keys exactly. time arrives
        /// as a string and is parsed to a float separately. gameId and type are filled but not read
        /// in this class.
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
        /// One card entry of a bet. drawno is matched against two-letter codes such as "JH" or "AC"
        /// when the barcode generator is filled. drawtotal is cast to int there, so 12.9 becomes
        /// 12.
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
        /// Serialized with JsonUtility.ToJson, so each public field name becomes a JSON key of the
        /// createbet body. totalBet is sent as a string, not a number.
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
        /// One past draw. drawno holds the card name followed by a single suit character, and
        /// booster selects the booster sprite in ProcessGameHistory.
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
        /// Wrapper that matches a {success, data:[...]} body so JsonUtility can read the list of
        /// draws.
        /// </summary>
        [Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public List<DrawResult> data;
        }

        public TextMeshProUGUI m_NextDrawTimeText;
        public TextMeshProUGUI m_GameIdText;
        public TextMeshProUGUI m_UserName;
        /// <summary>
        /// Game id from the inspector, put into almost every query string. FetchLastDrawResults,
        /// FetchWinResult and FetchPreviousBets do nothing when it is empty.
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
        public Image cardNameImage;
        public Image cardTypeImage;

        /// <summary>
        /// Shown by StartGame and FetchPreviousBets. In this class it is hidden only after a
        /// successful balance response in GetUserPointsBalance.
        /// </summary>
        public GameObject Loader;

        /// <summary>
        /// The inspector value is replaced in Awake: true off mobile, false on mobile. It decides
        /// whether tickets print and whether StartGame loads previous bets.
        /// </summary>
        [Header("Printer")]
        public bool isPrinterEnabled = false;

        #region API LINKS
        /// <summary>
        /// Paths ending in '=' get a raw id appended by the caller. Nothing here URL-escapes the
        /// ids, so they go into the query as stored.
        /// </summary>
        string m_Timer = "/api/app/gettimer?gameId=";
        string m_CreateBet = "/api/app/createbet";
        string m_Balance = "/api/app/getBalance?id=";

        /// <summary>
        /// Placeholder order differs between these two formats: lastresults takes adminId then
        /// gameId, winresult takes gameId then adminId. The callers pass arguments in matching
        /// order, so keep them in step if a format changes.
        /// </summary>
        string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=10";
        string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        string m_DrawTime = "/api/app/nextdraw?gameId=";
        string m_ClaimUrl = "/api/app/claim";
        string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";

        /// <summary>
        /// The callers append the user id and then "&amp;gameId=" plus m_gameId, giving for example
        /// "tempwinamount?id=u5&amp;gameId=g7".
        /// </summary>
        string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";

        string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";


        #endregion

        public static ApiHandler Instance { get; private set; }


        /// <summary>
        /// Only the surviving instance loads ApiConfig and reads the device id. A duplicate returns
        /// right after Destroy, before the printer flag is touched. The DeviceCheck lookup needs
        /// DeviceCheck.Instance to be set before this Awake runs.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                // Load ApiConfig and set m_BaseUrl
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
                // Cached once and compared on every poll of DeviceIdCheckerLoop against the device
                // id the server reports for this user.
                localDeviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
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
        /// Hides every popup before the first requests go out. It shows the greeting from the
        /// "username" PlayerPrefs key and then starts the round, which relies on Awake having set
        /// m_BaseUrl.
        /// </summary>
        private void Start()
        {
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);
            m_UserName.text = "Welcome " + (PlayerPrefs.GetString("username"));
            m_GameIdText.text = m_gameId;
            StartGame();
        }
        /// <summary>
        /// On pause, bets not yet submitted are cleared through BetManager. On resume, the wheel's
        /// card labels are hidden and the running countdown is stopped before StartGame, so only
        /// one countdown runs and it restarts from fresh server time. StartGame also calls
        /// StartDeviceCheckLoop, which is guarded and does not add a second poll.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // App went to background
                Debug.LogError("App paused. Disconnecting...");

                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            }
            else
            {
                // App came back to foreground
                Debug.LogError("App resumed. Re-fetching timer...");
                UIManager.Instance.roulette.m_CardName.gameObject.SetActive(false);
                UIManager.Instance.roulette.m_CardType.gameObject.SetActive(false);

                // Stop previous coroutine first
                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);

                // Restart the timer
                StartGame();
            }
        }

        /// <summary>
        /// Every request starts at once, so responses can arrive in any order, and each handler
        /// updates its own part of the UI. Previous bets are loaded only when printing is off
        /// (mobile). The pending win amount is fetched in both branches.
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
        /// Handle of the running countdown. ProcessTimeResponse and OnApplicationPause stop it
        /// before starting another, so two loops never both fire HandleZeroTime and spin the wheel
        /// twice.
        /// </summary>
        private Coroutine timerCoroutine;
        /// <summary>
        /// Latch that makes the close-betting block in UpdateTimerUI run once per round. It is
        /// cleared when the time climbs back to within a second of maxTime.
        /// </summary>
        private bool noMoreBetsCalled = false;

        public void GetTimer()
        {
            string url = $"{m_BaseUrl}{m_Timer}{m_gameId}";
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        [HideInInspector]
        public float playerBalance;

        /// <summary>
        /// Seconds remaining according to the server at the moment localStartTimestamp was taken.
        /// The displayed time is this value minus the local realtime elapsed since then.
        /// </summary>
        private float serverStartTime;
        private float localStartTimestamp;
        /// <summary>
        /// Set true on the first parsed timer response. This class never sets it back to false, so
        /// the countdown ends only through StopCoroutine.
        /// </summary>
        private bool timerRunning = false;

        /// <summary>
        /// Example: time "42.5" with totalTimer 60 starts the display at 42.5, and after zero every
        /// later round starts from 60. Parsing uses InvariantCulture, so "42.5" reads the same on
        /// comma-decimal locales. If time is empty or unparsable, the previous countdown keeps
        /// running unchanged.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    // 🔥 Dynamically set max time (total draw time)
                    maxTime = response.totalTimer;
                    Debug.LogError("Total Timer " + response.totalTimer.ToString() + " MaxTime : " + maxTime.ToString());

                    // ⏱️ Set server time to countdown from server's current time
                    if (float.TryParse(response.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float timeFloat))
                    {
                        serverStartTime = timeFloat;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        // 🔁 Restart only once per fetch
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


        /// <summary>
        /// Recomputes the remaining time from realtime each frame instead of subtracting deltaTime,
        /// so frame-rate changes cause no drift. Example: serverStartTime 30, 12.4 s later, shows
        /// 17.6. At zero it calls HandleZeroTime first, then restarts locally from maxTime without
        /// asking the server. Drift from the server is corrected only when GetTimer runs again.
        /// </summary>
        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float localElapsed = Time.realtimeSinceStartup - localStartTimestamp;
                // The clamp turns an overshoot such as -0.3 after a long frame into 0, so the zero
                // branch still triggers exactly once.
                float useTime = Mathf.Max(0f, serverStartTime - localElapsed);
                currentTime = useTime;
                UpdateTimerUI(currentTime);

                if (currentTime <= 0f)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");
                    HandleZeroTime();

                    // 🔁 Reset for next countdown
                    serverStartTime = maxTime;
                    // After this reset the next frame sees about maxTime, which is what clears the
                    // round flags in UpdateTimerUI.
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Text uses format "0", which rounds, so 17.6 shows "18". Example with maxTime 60: the
        /// flags reset above 59, betting closes at or below 11, and the win result is fetched once
        /// inside the window above 3 and up to 4. A countdown that starts below 11 closes betting
        /// on its first frame, and one that starts at 3 or below skips the fetch that round.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // ✅ Only update text if it's different from the last one
                string currentText = time.ToString("0");
                // The text is assigned only when it changes, so the label is not rewritten on
                // every frame with the same value.
                if (UIManager.Instance.m_TimerText.text != currentText)
                {
                    UIManager.Instance.m_TimerText.text = currentText;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "60";
                }
            }

            // ❌ Stop accepting bets at <= 11 seconds
            if (time <= 11f && !noMoreBetsCalled)
            {
                MonoBehaviour.print("No Autoo Called");
                // Closes betting for the rest of the round: pending bets are cleared, the bet
                // buttons and the cancel-ticket button are disabled, and the home claim glow
                // stops. These stay disabled until other code re-enables them.
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;

                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
            }

            // ✅ Fetch win result between 3 and 4 seconds
            if (time > 3f && time <= 4f && !hasFetchedWinResult)
            {
                Debug.LogError("YESSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSS");
                // The win result arrives before zero, so the roulette stop values are already set
                // when HandleZeroTime spins the wheel. The temp win amount is refreshed in the
                // same window.
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // ✅ Reset flags when the countdown restarts from the round length
            if (time >= maxTime - 1f)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false; // 🔁 Reset for next cycle
            }

            // ✅ Fill image progress based on dynamic maxTime
            if (timerFillerImage != null)
            {
                // Fraction of the round elapsed: with maxTime 60 and 15 s left, (60-15)/60 = 0.75.
                // Clamp01 keeps it in 0..1.
                float fillAmount = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fillAmount;
            }
        }

        /// <summary>
        /// Last win and play amounts from a successful tempwinamount response. A failed response
        /// leaves the previous values in place, and the getters below return them.
        /// </summary>
        private float m_winAmount;
        private float m_playAmount;

        /// <summary>
        /// Latch so FetchWinResult and FetchTempWinAmount are sent only once per round in the fetch
        /// window. It is reset together with noMoreBetsCalled.
        /// </summary>
        private bool hasFetchedWinResult = false;

        /// <summary>
        /// Runs at zero before the countdown is reset, so currentTime is 0 here. RotateWheel spins
        /// using the stops ProcessWinResult wrote earlier, then the next-draw label is refreshed.
        /// Nothing runs at all when UIManager is missing.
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
        /// Shared GET helper. The callback receives the raw body only on success. Failures are only
        /// logged, so callers get no callback and keep their previous state. The request is
        /// disposed when the using block ends, after the callback has returned.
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

        /// <summary>
        /// Reads the admin id from PlayerPrefs, and sends no request when it or m_gameId is empty.
        /// </summary>
        public void FetchLastDrawResults()
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = this.m_gameId; // You might need to retrieve it from elsewhere if not already stored

            // Validate inputs
            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            // Example: adminId "a1" and gameId "g7" give
            // "/api/app/lastresults?adminId=a1&gameId=g7&limit=10".
            string resultApiUrl = $"{m_BaseUrl}" + string.Format(m_LastResultsWithGameId, adminId, gameId);

            // 🔥 Start API Coroutine
            StartCoroutine(GetRequest(resultApiUrl, ProcessGameHistory));
        }

        /// <summary>
        /// Element 0 of data becomes the special history card and sets the wheel angle, and the
        /// rest become normal history rows. History is cleared only when data is non-empty, so a
        /// failed or empty response keeps the old list. A drawno is split with its last character
        /// as the suit: "KH" gives name "K" and type "H". Values shorter than two characters are
        /// skipped.
        /// </summary>
        void ProcessGameHistory(string json)
        {
            try
            {
                DrawResultResponse response = JsonUtility.FromJson<DrawResultResponse>(json);
                Debug.LogError("History Draw Results JSON: " + json);

                if (response != null && response.success && response.data != null && response.data.Count > 0)
                {
                    GameHistoryHandler.Instance.ClearAllData();

                    // ✅ Step 1: Handle first item
                    DrawResult first = response.data[0];

                    if (!string.IsNullOrEmpty(first.drawno) && first.drawno.Length >= 2)
                    {
                        string firstCardResult = first.drawno.Substring(0, first.drawno.Length - 1);
                        string firstCardType = first.drawno[first.drawno.Length - 1].ToString();
                        string firstOpenTime = first.timeopen;
                        string firstCloseTime = first.timeclose;
                        int firstBooster = first.booster;
                        string firstTime = firstOpenTime + " " + firstCloseTime;

                        Sprite boosterSprite = null;
                        // Booster 2 maps to sprite index 0 and booster 3 to index 1. A booster of
                        // 1 or less, or past the end of the list, leaves the sprite null.
                        if (firstBooster > 1 && (firstBooster - 2) < GameHistoryHandler.Instance.boosterSprites.Count)
                        {
                            boosterSprite = GameHistoryHandler.Instance.boosterSprites[firstBooster - 2];
                        }

                        if (UIManager.Instance != null && UIManager.Instance.m_SpecialHistoryPrefab != null)
                        {
                            Transform specialParent = GameHistoryHandler.Instance.m_HistoryBaseParent;
                            // The special card is created only when the prefab is assigned, but
                            // the wheel angle below is still set when the roulette exists.
                            var specialItem = Instantiate(UIManager.Instance.m_SpecialHistoryPrefab, specialParent);
                            specialItem.SetSpecialCard(firstCardResult, firstCardType, firstTime, firstBooster, boosterSprite);
                        }

                        // ✅ Set Wheel rotation for first item
                        Roulette roulette = UIManager.Instance?.roulette;

                        if (roulette != null)
                        {
                            string cardName = first.drawno.Substring(0, first.drawno.Length - 1);
                            string cardType = first.drawno[first.drawno.Length - 1].ToString();
                            roulette.SetWheelAngle(cardName, cardType);
                        }
                    }

                    // ✅ Step 2: Add remaining items normally
                    for (int i = 1; i < response.data.Count; i++)
                    {
                        DrawResult item = response.data[i];

                        if (!string.IsNullOrEmpty(item.drawno) && item.drawno.Length >= 2)
                        {
                            string cardResult = item.drawno.Substring(0, item.drawno.Length - 1);
                            string cardType = item.drawno[item.drawno.Length - 1].ToString();
                            string openTime = item.timeopen;
                            string closeTime = item.timeclose;
                            int booster = item.booster;

                            GameHistoryHandler.Instance.AddHistoryItem(cardResult, cardType, openTime, closeTime, booster);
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
        /// <summary>
        /// After logging, the callback returns at once when printing is off. Otherwise it reads the
        /// ticket id, sets the barcode text and starts the print coroutine. The card points are
        /// then rebuilt from the request body, not from the response. The print coroutine only
        /// resumes after its web request, so the points assigned later in this same callback are in
        /// place before PrintTicket runs.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            CreateBetBody body = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = m_gameId,
                totalBet = totalBet,
                draws = draws
            };

            // JsonUtility writes the draws list as an array of objects with keys drawno, drawqty,
            // drawtotal and label.
            string jsonBody = JsonUtility.ToJson(body);
            string url = m_BaseUrl + m_CreateBet;

            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);
                if (!isPrinterEnabled)
                {
                    return;
                }
                try
                {
                    JObject json = JObject.Parse(response);
                    string ticketId = json["ticketData"]?["ticketid"]?.ToString();
                    string playPoints = json["ticketData"]?["playpoints"]?.ToString();

                    if (!string.IsNullOrEmpty(ticketId))
                    {
                        Debug.Log($"🎟️ Ticket ID: {ticketId}");
                        UIManager.Instance.barcodeGenerator.barcodeText = ticketId;

                        // Now use ticketId for ticket details
                        string userid = PlayerPrefs.GetString("user_id");
                        StartCoroutine(FetchAndPrintTicketDetails(ticketId, userid));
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

                // Parsing the body back gives an independent copy of the draws. These points are
                // reset and rebuilt even when the ticket id was missing or the response failed to
                // parse.
                CreateBetBody data = JsonUtility.FromJson<CreateBetBody>(jsonBody);
                BarcodeGenerator generator = UIManager.Instance.barcodeGenerator;
                generator.ResetCardPoints();
                // Assign drawtotal values
                foreach (var draw in data.draws)
                {
                    float value = draw.drawtotal;

                    // Only these sixteen codes are mapped. Any other drawno is ignored without a
                    // log, and its generator field keeps the reset value.
                    switch (draw.drawno)
                    {
                        case "JH": generator.JH = (int)value; break;
                        case "JS": generator.JS = (int)value; break;
                        case "JD": generator.JD = (int)value; break;
                        case "JC": generator.JC = (int)value; break;

                        case "QH": generator.QH = (int)value; break;
                        case "QS": generator.QS = (int)value; break;
                        case "QD": generator.QD = (int)value; break;
                        case "QC": generator.QC = (int)value; break;

                        case "KH": generator.KH = (int)value; break;
                        case "KS": generator.KS = (int)value; break;
                        case "KD": generator.KD = (int)value; break;
                        case "KC": generator.KC = (int)value; break;

                        case "AH": generator.AH = (int)value; break;
                        case "AS": generator.AS = (int)value; break;
                        case "AD": generator.AD = (int)value; break;
                        case "AC": generator.AC = (int)value; break;
                    }
                }
                // Update the ticket UI
                generator.UpdateTicketItems();
            }));
        }

        /// <summary>
        /// CreateBet passes the user id as the second argument, and it goes into the id query
        /// parameter. Only the first element of ticketData is used. Play points, ticket time and
        /// draw time are copied to the barcode generator, and it prints only while printing is
        /// still enabled when the response arrives.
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
                JObject json = JObject.Parse(request.downloadHandler.text);
                // A missing success key counts as false, and the fetch is then logged as failed.
                bool success = json["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    JToken ticketData = json["ticketData"]?[0]; // First ticket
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
                            // ✅ Now print the ticket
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
        /// Does nothing when printing is off. The user id comes from PlayerPrefs, and an empty
        /// ticket or user id stops here without a request.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if (!isPrinterEnabled)
            {
                return;
            }

            string userId = PlayerPrefs.GetString("user_id"); // or get from admin login
            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }

            Debug.Log($"🔄 Reprinting ticket: {ticketId} for user: {userId}");
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, userId));
        }
        /// <summary>
        /// The barcode text is set before the request, so it changes even when the request fails.
        /// Card counts come from the server's drawData: entries with drawtotal 0 or missing are
        /// skipped, and unknown codes are logged. Points are reset only when drawData has values,
        /// so an empty drawData keeps the previous points. It prints whenever success is true, even
        /// if ticketData is absent.
        /// </summary>
        IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = $"{m_BaseUrl}/api/app/printticket?ticketid={ticketId}&id={userId}";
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
                JObject json = JObject.Parse(request.downloadHandler.text);
                bool success = json["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    // 🎯 Extract Ticket Details
                    JToken ticketData = json["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playPoints = ticketData["playpoints"]?.ToString();

                        UIManager.Instance.barcodeGenerator.totalPoint = playPoints;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                    }

                    // 🃏 Extract Draw Data
                    JToken drawData = json["drawData"];
                    if (drawData != null)
                    {
                        if (drawData.HasValues)
                        {
                            UIManager.Instance.barcodeGenerator.ResetCardPoints();
                            // ✅ Loop through and DEBUG
                            foreach (JToken item in drawData)
                            {
                                string drawNo = item["drawno"]?.ToString();
                                // A missing drawtotal becomes 0, so that entry fails the check
                                // below and is skipped.
                                int drawQty = item["drawtotal"]?.ToObject<int>() ?? 0;

                                if (!string.IsNullOrEmpty(drawNo) && drawQty > 0)
                                {
                                    Debug.Log($"Draw Item: {drawNo} = {drawQty}");

                                    switch (drawNo)
                                    {
                                        case "JH":
                                            UIManager.Instance.barcodeGenerator.JH = drawQty;
                                            break;
                                        case "JS":
                                            UIManager.Instance.barcodeGenerator.JS = drawQty;
                                            break;
                                        case "JD":
                                            UIManager.Instance.barcodeGenerator.JD = drawQty;
                                            break;
                                        case "JC":
                                            UIManager.Instance.barcodeGenerator.JC = drawQty;
                                            break;
                                        case "QH":
                                            UIManager.Instance.barcodeGenerator.QH = drawQty;
                                            break;
                                        case "QS":
                                            UIManager.Instance.barcodeGenerator.QS = drawQty;
                                            break;
                                        case "QD":
                                            UIManager.Instance.barcodeGenerator.QD = drawQty;
                                            break;
                                        case "QC":
                                            UIManager.Instance.barcodeGenerator.QC = drawQty;
                                            break;
                                        case "KH":
                                            UIManager.Instance.barcodeGenerator.KH = drawQty;
                                            break;
                                        case "KS":
                                            UIManager.Instance.barcodeGenerator.KS = drawQty;
                                            break;
                                        case "KD":
                                            UIManager.Instance.barcodeGenerator.KD = drawQty;
                                            break;
                                        case "KC":
                                            UIManager.Instance.barcodeGenerator.KC = drawQty;
                                            break;
                                        case "AH":
                                            UIManager.Instance.barcodeGenerator.AH = drawQty;
                                            break;
                                        case "AS":
                                            UIManager.Instance.barcodeGenerator.AS = drawQty;
                                            break;
                                        case "AD":
                                            UIManager.Instance.barcodeGenerator.AD = drawQty;
                                            break;
                                        case "AC":
                                            UIManager.Instance.barcodeGenerator.AC = drawQty;
                                            break;
                                        default:
                                            Debug.LogWarning("⚠️ Unknown drawno received: " + drawNo);
                                            break;
                                    }
                                }
                            }

                            // ✅ After assignment, update UI
                            UIManager.Instance.barcodeGenerator.UpdateTicketItems();
                        }
                    }

                    // 🖨️ Print Only Once (After Assigning Everything)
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + ex.Message);
            }
        }



        /// <summary>
        /// Hidden in Start and shown by ShowPopupAndRedirect when the server reports another device
        /// id for this user.
        /// </summary>
        public GameObject UserAlreadyLoginPopup;



        /// <summary>
        /// Called once per round from UpdateTimerUI a few seconds before zero. It needs both ids
        /// and formats them as gameId then adminId to match m_WinResult.
        /// </summary>
        public void FetchWinResult()
        {
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = this.m_gameId; // You might need to retrieve it from elsewhere if not already stored

            if (string.IsNullOrEmpty(adminId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
                return;
            }

            string resultApiUrl = $"{m_BaseUrl}" + string.Format(m_WinResult, gameId, adminId);

            // 🔥 Start API coroutine
            StartCoroutine(GetRequest(resultApiUrl, ProcessWinResult));
        }

        /// <summary>
        /// Uses element 0 of data and splits its drawno like the history does, "QD" giving "Q" and
        /// "D". These become the wheel's stop values for the spin at zero. booster is kept as text,
        /// and null when the key is absent.
        /// </summary>
        void ProcessWinResult(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                JArray dataArray = response["data"] as JArray;
                Debug.LogError($"Win Result JSON: {json}");
                if (dataArray != null && dataArray.Count > 0)
                {
                    string drawno = dataArray[0]["drawno"]?.ToString();
                    string booster = dataArray[0]["booster"]?.ToString();

                    if (!string.IsNullOrEmpty(drawno) && drawno.Length >= 2)
                    {
                        string cardName = drawno.Substring(0, drawno.Length - 1);
                        string cardType = drawno[drawno.Length - 1].ToString();

                        UIManager.Instance.roulette.OutterStop = cardName;
                        UIManager.Instance.roulette.InnerStop = cardType;
                        UIManager.Instance.roulette.m_BoosterValue = booster;
                        Debug.LogError($"Win Result - Card Name: {cardName}, Card Type: {cardType}");
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ Invalid drawno format: " + drawno);
                    }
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
        /// Called from StartGame and again after every zero, so the label advances to the next draw
        /// each round.
        /// </summary>
        public void FetchNextDrawTime()
        {
            string url = $"{m_BaseUrl}{m_DrawTime}{m_gameId}";
            StartCoroutine(GetRequest(url, ProcessNextDrawTime));
        }

        /// <summary>
        /// A missing timeopen or timeclose becomes an empty string, and the two values are joined
        /// with one space.
        /// </summary>
        void ProcessNextDrawTime(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                JArray dataArray = response["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    string jsonOpen = dataArray[0]["timeopen"]?.ToString() ?? "";
                    string jsonClose = dataArray[0]["timeclose"]?.ToString() ?? "";

                    // Combine them (you can adjust spacing/format)
                    string combinedTime = $"{jsonOpen} {jsonClose}";

                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = $"{combinedTime}";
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


        // Simplified method to get just the balance value
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            // An empty user id still sends a request, with the URL ending in "id=".
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }
        /// <summary>
        /// A missing or unparsable balance reports 0, and a failed request also reports 0, so
        /// callers cannot tell a failure from an empty balance. A body that is not JSON makes
        /// JObject.Parse throw, which ends the coroutine before the callback runs. The loader is
        /// hidden only on success.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject result = JObject.Parse(request.downloadHandler.text);
                float balance = float.TryParse(result["balance"]?.ToString() ?? "0", out float bal) ? bal : 0f;

                onBalanceReceived?.Invoke(balance);
                this.Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f); // fallback
            }
        }

        /// <summary>
        /// An empty ticket id or a missing login shows the no-win popup with no request sent.
        /// Newtonsoft writes the body as {"ticketid":...,"id":...}. success picks which popup shows
        /// the server message. Either way the balance is refreshed and the total bet and win labels
        /// are reset to "0". A failed POST never reaches this callback, so no popup appears.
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
            var bodyObj = new ClaimBody
            {
                ticketid = ticketId,
                id = userId
            };

            string jsonBody = Newtonsoft.Json.JsonConvert.SerializeObject(bodyObj);
            Debug.Log("📝 Claim JSON Body: " + jsonBody); // Optional debug
            string url = m_BaseUrl + m_ClaimUrl;
            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                try
                {
                    JObject json = JObject.Parse(response);
                    string message = json["message"]?.ToString() ?? "Unknown response.";

                    bool success = json["success"]?.ToObject<bool>() ?? false;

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
        /// The hide method is scheduled by name with Invoke after 2 s, so renaming HideWinPopup
        /// stops the popup from closing, and the compiler will not report it.
        /// </summary>
        void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke("HideWinPopup", 2);
        }

        void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);

            // Auto-hide after 2 seconds
            Invoke("HideNoWinPopup", 2f);
        }


        /// <summary>
        /// Closing either claim popup also refreshes the balance and the game history through
        /// RefreshInfo.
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
        /// Builds the draw-balance URL from the PlayerPrefs user id and m_gameId, with no check for
        /// empty values.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = this.m_gameId;

            string url = $"{m_BaseUrl}{string.Format(m_DrawBalance, userId, gameId)}";
            StartCoroutine(GetRequest(url, ProcessDrawBalance));
        }

        /// <summary>
        /// Expects data to be an object carrying timeopen, timeclose and drawno. If data is not an
        /// object, the as-cast gives null and the indexer throws, which the catch only logs. The
        /// draw number and the joined open and close times go to UIManager's win labels.
        /// </summary>
        void ProcessDrawBalance(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                if (response["success"]?.ToObject<bool>() ?? false)
                {
                    JObject data = response["data"] as JObject;

                    string timeOpen = data["timeopen"]?.ToString();
                    string timeClose = data["timeclose"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawNo}");

                    // 🔵 Here you can update UI or save these values globally
                    if (UIManager.Instance.m_WinNumber != null)
                        UIManager.Instance.m_WinNumber.text = drawNo;
                    UIManager.Instance.m_WinNumber.text = drawNo;
                    // Example:
                    if (UIManager.Instance.m_WinDrawTime != null)
                        UIManager.Instance.m_WinDrawTime.text = $"{timeOpen} {timeClose}";
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("DrawBalance Parse Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Makes CheckPreviousWinnValue run only after the first successful temp-win response in
        /// this component's life. This class never resets it, not even on resume.
        /// </summary>
        private bool isPrevChecked = false;
        /// <summary>
        /// An empty user id stops here. The query gets the user id after "id=" and then the game
        /// id.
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
        /// Missing amounts become 0, and a non-numeric amount throws inside ToObject, which the
        /// catch logs. Values are cached only when success is true, so a failure keeps the last
        /// amounts for the getters.
        /// </summary>
        void ProcessTempWinAmount(string json)
        {
            try
            {
                // Parse JSON
                var data = JObject.Parse(json);

                // Safely get success, winamount, and playamount
                bool success = data["success"]?.ToObject<bool>() ?? false;
                float winAmount = data["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = data["playamount"]?.ToObject<float>() ?? 0f;

                if (success)
                {
                    Debug.LogError($"Win Amount: {winAmount}, Play Amount: {playAmount}");

                    m_winAmount = winAmount;
                    m_playAmount = playAmount;

                    // Invoke only once
                    if (isPrevChecked == false)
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
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Error parsing temp win amount response: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the cached amount from the last successful temp-win response, or 0 before any
        /// has arrived.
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
        /// Sends a GET with the user and game ids, no POST body. An empty user id sends nothing.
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
        /// On success only the balance is refreshed. The cached temp amounts are not cleared here
        /// and change only on the next FetchTempWinAmount.
        /// </summary>
        void ProcessClaimTempWinAmount(string json)
        {
            try
            {
                var data = JObject.Parse(json);
                bool success = data["success"]?.ToObject<bool>() ?? false;
                string message = data["message"]?.ToString() ?? "No message provided.";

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
        /// Used after a claim popup closes: refreshes the balance, then the info panel's game
        /// history.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// The popup opens before the request. Only DisableDetailPop closes it, and
        /// ProcessTicketDetails schedules that only on success, so a failed request leaves it open
        /// with the previous values. The ticket id goes into the URL unescaped.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = $"{m_BaseUrl}/api/app/ticketdetails?ticketId={ticketId}&gameId={m_gameId}";
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        /// <summary>
        /// Fills the popup text fields that are assigned, showing this component's game id rather
        /// than the response's. It sets the card images from drawno and closes the popup 2 s later
        /// through a name-based Invoke.
        /// </summary>
        void ProcessTicketDetails(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                if (response["success"]?.ToObject<bool>() ?? false)
                {
                    print($"Ticket details fetched successfully: {json}");

                    JToken data = response["data"];

                    string ticketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawno = data["drawno"]?.ToString();
                    string booster = data["booster"]?.ToString();
                    // 🔗 Assign values to respective UI text fields
                    if (m_PopUp != null)
                        m_PopUp.SetActive(true);

                    if (m_ticketIdText != null)
                        m_ticketIdText.text = ticketId;

                    if (m_GameId != null)
                        m_GameId.text = this.m_gameId;

                    if (m_PlayedAmount != null)
                        m_PlayedAmount.text = playPoints;

                    if (m_WonAmount != null)
                        m_WonAmount.text = winPoints;


                    SetCardSprites(drawno);

                    Invoke("DisableDetailPop", 2);
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + (response["message"]?.ToString() ?? "Unknown error"));
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket details: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads only the first two characters: "KH" gives name K and suit H. A character not
        /// matched below is logged, and that image keeps its previous sprite. Values shorter than
        /// two characters change nothing.
        /// </summary>
        private void SetCardSprites(string result)
        {
            if (string.IsNullOrEmpty(result) || result.Length < 2)
            {
                Debug.LogWarning("Invalid card result: " + result);
                return;
            }

            char cardName = result[0];      // e.g., A, J, Q, K
            char cardType = result[1];      // e.g., S, H, D, C

            UIManager uiManager = UIManager.Instance;

            // Assign sprite for name
            switch (cardName)
            {
                case 'A': cardNameImage.sprite = uiManager.name_A; break;
                case 'J': cardNameImage.sprite = uiManager.name_J; break;
                case 'Q': cardNameImage.sprite = uiManager.name_Q; break;
                case 'K': cardNameImage.sprite = uiManager.name_K; break;
                default: Debug.LogWarning("Unsupported card name: " + cardName); break;
            }

            // Assign sprite for type
            switch (cardType)
            {
                case 'S': cardTypeImage.sprite = uiManager.type_S; break;
                case 'H': cardTypeImage.sprite = uiManager.type_H; break;
                case 'D': cardTypeImage.sprite = uiManager.type_D; break;
                case 'C': cardTypeImage.sprite = uiManager.type_C; break;
                default: Debug.LogWarning("Unsupported card type: " + cardType); break;
            }
        }

        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }



        /// <summary>
        /// Stored so StartDeviceCheckLoop starts only one poll. This class never clears it, so the
        /// poll lasts as long as the component.
        /// </summary>
        private Coroutine checkDeviceCoroutine;
        private string localDeviceId;

        /// <summary>
        /// Starts the repeating device ID check.
        /// Call this after login (or in Start).
        /// </summary>
        public void StartDeviceCheckLoop()
        {
            // Repeated StartGame calls, such as on resume, find the handle set and do not start a
            // second poll.
            if (checkDeviceCoroutine == null)
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
        }

        /// <summary>
        /// Each cycle waits for the GET to finish and then 2 s, so the interval is 2 s plus the
        /// request time. The user id is read again every cycle. A redirect starts only when the
        /// server returns a non-empty device id that differs from this device's, so an empty id or
        /// a failed request leaves the session running.
        /// </summary>
        private IEnumerator DeviceIdCheckerLoop()
        {
            while (true)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string url = m_BaseUrl + m_CheckDeviceIdUrl + userId;

                yield return StartCoroutine(GetRequest(url, response =>
                {
                    try
                    {
                        JObject data = JObject.Parse(response);
                        bool status = data["status"]?.ToObject<bool>() ?? false;
                        string deviceIdFromServer = data["deviceId"]?.ToString() ?? "";

                        // If server returns valid deviceId and mismatches local
                        if (!string.IsNullOrEmpty(deviceIdFromServer) && deviceIdFromServer != localDeviceId)
                        {
                            StartCoroutine(ShowPopupAndRedirect());
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("❌ Error parsing CheckDeviceId response: " + ex.Message);
                    }
                }));

                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// Shows the already-logged-in popup when it is assigned, waits 2 s, then loads the scene
        /// named "Login", which must be in the build's scene list for LoadScene to find it.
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


        /// <summary>
        /// Called from StartGame only when printing is off. It shows the loader before checking the
        /// ids.
        /// </summary>
        public void FetchPreviousBets()
        {
            Loader.SetActive(true);
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = this.m_gameId;

            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("❌ Missing user_id or gameId.");
                return;
            }

            string previousBetApiUrl = $"{m_BaseUrl}" + string.Format(m_PreviousBetsUrl, userId, gameId);
            StartCoroutine(GetRequest(previousBetApiUrl, ProcessPreviousBets));
        }
        /// <summary>
        /// An empty data array enables the bet buttons. A non-empty one disables them and collects
        /// the entries whose drawno is set and whose sumDrawQty is above 0. AddPlayerPrevBet is
        /// called, then RebuildPreviousBets with that list, even when the filter left it empty. A
        /// success of false or a missing array leaves the buttons as they are.
        /// </summary>
        void ProcessPreviousBets(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);
                if (response["success"]?.ToObject<bool>() ?? false)
                {
                    JArray betsArray = response["data"] as JArray;
                    if (betsArray != null)
                    {
                        Debug.LogError("Previous bets data received: " + json);
                        if (betsArray.Count == 0)
                        {
                            UIManager.Instance.SetButtonInteractable(true);
                        }
                        else
                        {
                            UIManager.Instance.SetButtonInteractable(false);
                            List<PreviousBetData> previousBets = new List<PreviousBetData>();  // ✅ initialize list

                            foreach (var bet in betsArray)
                            {
                                string drawno = bet["drawno"]?.ToString();
                                int sumDrawQty = bet["sumDrawQty"]?.ToObject<int>() ?? 0;

                                if (!string.IsNullOrEmpty(drawno) && sumDrawQty > 0)
                                {
                                    var betData = new PreviousBetData
                                    {
                                        drawno = drawno,
                                        sumDrawQty = sumDrawQty
                                    };

                                    previousBets.Add(betData);
                                    Debug.LogError($"DrawNo: {drawno} | Qty: {sumDrawQty}");
                                }
                            }

                            BetManager.Instance.AddPlayerPrevBet();
                            BetManager.Instance.RebuildPreviousBets(previousBets);
                        }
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bets: " + ex.Message);
            }
        }

        /// <summary>
        /// Body of the claim POST. Newtonsoft serializes it, and the field names become the JSON
        /// keys.
        /// </summary>
        [Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        /// <summary>
        /// Shared POST helper: encodes the body as UTF-8 and labels it application/json. The
        /// callback runs only on success, and failures are only logged.
        /// </summary>
        private IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = new UTF8Encoding().GetBytes(jsonBody);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                // A UnityWebRequest built from a URL and method has no download handler by
                // default, so without this buffer downloadHandler.text could not be read in the
                // callback.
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
