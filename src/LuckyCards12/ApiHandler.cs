/*
 * Drives one round-based card game scene against an HTTP backend whose base address comes from an
 * ApiConfig resource. The first instance becomes Instance and starts the round on Start and again
 * on each app resume. At that point it asks for the next draw time, the last results, the server
 * countdown and the pending win amounts, and it starts a loop that compares the server's device id
 * with this device's. A countdown coroutine extrapolates from the server's remaining seconds using
 * the real-time clock, and thresholds inside UpdateTimerUI close betting, fetch the winning card
 * and reset the per-round latches. Bets, claims, ticket lookups and reprints go out through
 * GetRequest and PostRequest, and their callbacks update UIManager, BetManager, PlayerData and the
 * barcode printer component.
 */
using DG.Tweening;
using Firebase.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LuckyCards12
{
    public class ApiHandler : MonoBehaviour
    {
        #region helperURL
        /// <summary>
        /// Endpoint paths appended to m_BaseUrl. Paths ending in '=' are completed by concatenating
        /// an id. Paths with {0} and {1} are filled by string.Format in the order each call site
        /// passes its arguments, so swapping those arguments swaps which query parameter receives
        /// which id.
        /// </summary>
        string m_Timer = "/api/app/gettimer?gameId=";
        string m_CreateBet = "/api/app/createbet";
        string m_Balance = "/api/app/getBalance?id=";
        string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=10";
        string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        string m_DrawTime = "/api/app/nextdraw?gameId=";
        string m_ClaimUrl = "/api/app/claim";
        string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";
        string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";
        string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";
        #endregion

        /// <summary>
        /// Loaded in Awake. m_BaseUrl below is overwritten only when this resource loads; otherwise
        /// the inspector value stays, and every request URL starts with it.
        /// </summary>
        private ApiConfig apiConfig;
        public string m_BaseUrl;
        /// <summary>
        /// Seconds left in the round as last computed by SyncedCountdown, clamped so it never goes
        /// below zero.
        /// </summary>
        public float currentTime;
        public Image timerFillerImage;
        /// <summary>
        /// Full round length taken from the timer response's totalTimer. The countdown restarts
        /// from it at zero, the fill image divides by it, and the latch reset in UpdateTimerUI
        /// compares against it.
        /// </summary>
        float maxTime;
        public TextMeshProUGUI m_NextDrawTimeText;

        #region GameId
        public TextMeshProUGUI m_GameIdText;
        /// <summary>
        /// Game id sent with most requests and shown in m_GameIdText on Start. Nothing in this
        /// class assigns it. The fetches that check it return early with a log when it is empty.
        /// </summary>
        public string m_gameId;
        #endregion

        #region Claim
        [Header("Claim")]
        public GameObject winClaimPopup;
        public TextMeshProUGUI winClaimMessageText;
        #endregion

        #region No Win Claim Popup
        [Header("No Win Claim Popup")]
        public GameObject noWinPopup;
        public TextMeshProUGUI noWinMessageText;
        #endregion

        #region TicketDetails
        [Header("Ticket Details")]
        public GameObject m_PopUp;
        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public Image cardNameImage;
        public Image cardTypeImage;
        #endregion

        public GameObject Loader;

        #region Printer
        [Header("Printer")]
        public bool isPrinterEnabled;
        #endregion

        /// <summary>
        /// Handle to the running SyncedCountdown. It is kept so that a new timer response or an app
        /// resume can stop the old loop before starting another; two loops would both rewrite the
        /// same shared sync timestamps.
        /// </summary>
        Coroutine timerCoroutine;
        /// <summary>
        /// Per-round latch that lets the close-betting block in UpdateTimerUI run once per round.
        /// It is cleared in the first second of the next round.
        /// </summary>
        bool noMoreBetsCalled = false;
        [HideInInspector] public float playerBalance = 0;

        #region Sync timer declaration
        /// <summary>
        /// serverStartTime is the remaining seconds at the moment localStartTimestamp was taken.
        /// Elapsed realtimeSinceStartup since then is subtracted to get the current remaining time,
        /// so the countdown is independent of frame rate and Time.timeScale.
        /// </summary>
        float serverStartTime = 0f;
        float localStartTimestamp = 0f;
        /// <summary>
        /// SyncedCountdown loops while this is true. In this class the loop is only ended through
        /// StopCoroutine.
        /// </summary>
        bool timerRunning = false;

        #endregion

        /// <summary>
        /// Last win and play amounts from a successful temp-win-amount response, read through
        /// GetWinAmountValue and GetPlayAmountValue. A response reporting failure leaves the old
        /// values in place.
        /// </summary>
        private float m_winAmount;
        private float m_playAmount;
        /// <summary>
        /// Per-round latch for the win-result and temp-win fetch that fires in the window just
        /// above 3 seconds.
        /// </summary>
        bool hasFetchedWinResult = false;
        /// <summary>
        /// Captured once in Awake and compared on every device check with the device id the server
        /// holds for this user.
        /// </summary>
        private string localDeviceId;
        /// <summary>
        /// Makes CheckPreviousWinnValue run only after the first successful temp-win-amount
        /// response in this object's lifetime, not on later round or resume refreshes.
        /// </summary>
        bool isPrevChecked = false;
        /// <summary>
        /// Non-null once the device check loop has started. This stops StartGame from starting a
        /// second loop on every resume.
        /// </summary>
        private Coroutine checkDeviceCoroutine;

        public GameObject UserAlreadyLoginPopup;
        public static ApiHandler Instance { get; private set; }
        #region Awake
        /// <summary>
        /// Keeps the first ApiHandler as Instance and destroys the GameObject of any later one,
        /// returning before the printer flag is set for it. For the kept instance the base URL and
        /// device id are read here, so both are ready before Start sends the first requests.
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

                localDeviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            // Printing is on unless DeviceCheck reports a mobile device. StartGame, CreateBet and
            // both print paths branch on this flag.
            if (DeviceCheck.Instance.GetIsMobile())
            {
                isPrinterEnabled = false;
            }
            else
            {
                isPrinterEnabled = true;
            }


        }
        #endregion

        #region Start Region
        /// <summary>
        /// Hides every popup before the first responses can show one, shows the game id, then
        /// starts the round.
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
        #endregion

        #region OnApplicationPause  
        /// <summary>
        /// On pause, the player's current bets are cleared without returning coins. On resume, the
        /// wheel's card name and type are hidden, the running countdown is stopped and StartGame
        /// runs again, so the timer is resynchronised from the server instead of counting across
        /// the time spent paused.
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

                UIManager.Instance.roulette.m_CardName.gameObject.SetActive(false);
                UIManager.Instance.roulette.m_CardType.gameObject.SetActive(false);

                // Without this stop, the old loop keeps ticking on stale sync values until the new
                // timer response arrives and replaces it.
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                }
                StartGame();
            }


        }

        #endregion

        #region All Start Game Call Api
        /// <summary>
        /// Sends the round's startup requests at once. Each finishes on its own callback, so no
        /// order among their results can be assumed. In this class the loader shown here is hidden
        /// only by a successful GetUserPointsBalance.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            StartDeviceCheckLoop();
            // Previous bets are fetched only when printing is off; the temp win amount is fetched
            // in both cases.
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
        #endregion

        #region GetTimer
        public void GetTimer()
        {
            string fullURL = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(fullURL, ProcessTimeResponse));
        }

        /// <summary>
        /// Parsed with JsonUtility, so TimeApiResponse field names must match the JSON keys. The
        /// time string is parsed with the invariant culture: "45.5" reads as 45.5 seconds whatever
        /// the device locale. On success, the sync point is set to now and a fresh countdown
        /// replaces any running one. A response with no time, or with an unparsable time, leaves
        /// the old countdown running.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                var data = JsonUtility.FromJson<TimeApiResponse>(json);
                if (data != null && !string.IsNullOrEmpty(data.time))
                {
                    // maxTime is updated before the time string is checked, so it changes even
                    // when parsing that string then fails.
                    maxTime = data.totalTimer;
                    Debug.LogError("Total Timer " + data.totalTimer + " MaxTime : " + maxTime);

                    if (float.TryParse(data.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float serverTime))
                    {
                        serverStartTime = serverTime;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        if (timerCoroutine != null)
                        {
                            StopCoroutine(timerCoroutine);
                        }
                        timerCoroutine = StartCoroutine(SyncedCountdown());
                    }
                    else
                    {
                        Debug.LogError("❌ Could not parse time as float: " + data.time);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ JSON Parse Error: " + e.Message);
            }
        }

        /// <summary>
        /// Each frame, the remaining time is serverStartTime minus the real seconds since
        /// localStartTimestamp, clamped at zero. Example: the server says 45 and the sync is taken
        /// at realtime 100; at realtime 130 the remaining time is 15. At zero, HandleZeroTime fires
        /// once, and the sync point moves so the next frame counts down from maxTime with no server
        /// request.
        /// </summary>
        IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - elapsed);

                UpdateTimerUI(currentTime);

                if (currentTime <= 0f)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");

                    HandleZeroTime();

                    // Force restart timer from maxTime
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }



        /// <summary>
        /// Besides drawing the time, this is where the round's timed actions fire, each guarded by
        /// its latch. The value is formatted with "0", so 10.6 shows as 11. The label is only
        /// written when the rounded text differs, which means at most once per displayed second.
        /// </summary>
        void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                string newTimeText = time.ToString("0");

                if (UIManager.Instance.m_TimerText.text != newTimeText)
                {
                    UIManager.Instance.m_TimerText.text = newTimeText;
                }
                else if (time == 0) // Also allow if time hits exact zero
                {
                    // Reached only when the text already equals the rounded value and time is
                    // exactly 0; the label then shows "60" instead of "0".
                    UIManager.Instance.m_TimerText.text = "60";
                }
            }

            // Betting closes once 11 seconds or less remain: current bets are cleared without
            // returning coins, the bet and cancel-ticket buttons are disabled, and the claim glow
            // stops. The latch limits this to the first frame at or under 11.
            if (time <= 11f && !noMoreBetsCalled)
            {
                print("No Autoo Called");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
            }
            // The winning card and temp win amount are fetched once per round when time is above 3
            // and at most 4. That is a few seconds before HandleZeroTime starts the wheel at zero.
            if (time > 3f && time <= 4f && !hasFetchedWinResult)
            {
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // Both latches are cleared while time is at least maxTime - 1. With maxTime 60, that
            // is from 60 down to 59, so the new round's thresholds can fire again.
            if (time >= maxTime - 1f)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
            }

            // Update TimerFillerImage
            if (timerFillerImage != null)
            {
                // Fill grows from 0 at the start of the round to 1 at zero. With maxTime 60 and 15
                // seconds left, it is (60 - 15) / 60 = 0.75.
                float fillAmount = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fillAmount;
            }
        }



        #region When TIme is 0 
        /// <summary>
        /// Runs once each time the countdown reaches zero. It writes the clamped time, starts the
        /// wheel rotation and asks for the next draw time. If UIManager is missing, none of this
        /// happens.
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
        /// Shared GET helper. The callback receives the body only on success. On a network or HTTP
        /// error it logs the URL and error and never calls the callback, so the caller's
        /// success-side work simply does not happen. The request is disposed after the callback
        /// returns.
        /// </summary>
        IEnumerator GetRequest(string url, System.Action<string> callback)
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
        #endregion
        #endregion



        #region GetLastResultWithGameId
        /// <summary>
        /// Reads admin_id from PlayerPrefs and returns with a log if it or m_gameId is empty. The
        /// URL asks for at most 10 results.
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

            string fullUrl = m_BaseUrl + string.Format(m_LastResultsWithGameId, adminId, gameId);
            StartCoroutine(GetRequest(fullUrl, ProcessGameHistory));
        }
        #endregion

        #region Process Last Draw Results Response
        /// <summary>
        /// Rebuilds the history view. Only a successful, non-empty response clears the existing
        /// history, so a failed or empty response leaves the previous list on screen. Entry 0
        /// becomes the special card and is also passed to the wheel; entries from 1 onward become
        /// ordinary history items in the order received.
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

                    // === CARD 0 (Right Special Card) ===
                    DrawResult drawResult0 = response.data[0];
                    // drawno is split into all characters but the last as the name and the last
                    // character as the type. "10D" gives name "10" and type "D"; "8S" gives "8"
                    // and "S". Entries shorter than two characters are skipped.
                    if (!string.IsNullOrEmpty(drawResult0.drawno) && drawResult0.drawno.Length >= 2)
                    {
                        string name = drawResult0.drawno.Substring(0, drawResult0.drawno.Length - 1);
                        string suitChar = drawResult0.drawno;
                        string type = suitChar[suitChar.Length - 1].ToString();
                        string timeopen = drawResult0.timeopen;
                        string timeclose = drawResult0.timeclose;
                        int boosterIndex = drawResult0.booster;
                        string timeText = timeopen + " " + timeclose;
                        // ✅ SAFELY get booster sprite
                        Sprite boosterSprite = null;
                        // Booster sprites start at booster value 2: value 2 uses sprite index 0,
                        // value 3 uses index 1. Values of 0 or 1, or values past the end of the
                        // list, leave the sprite null.
                        if (boosterIndex > 1 && (boosterIndex - 2) < GameHistoryHandler.Instance.boosterSprites.Count)
                        {
                            boosterSprite = GameHistoryHandler.Instance.boosterSprites[boosterIndex - 2];
                        }

                        // ✅ Instantiate special card
                        if (UIManager.Instance != null && UIManager.Instance.m_SpecialHistoryPrefab != null)
                        {
                            Transform parent = GameHistoryHandler.Instance.m_HistoryBaseParent;
                            HistoryBase_Special specialInstance = Instantiate(UIManager.Instance.m_SpecialHistoryPrefab, parent);
                            specialInstance.SetSpecialCard(name, type, timeText, boosterIndex, boosterSprite);
                        }

                        // The latest result's name and type are also passed to the wheel's
                        // SetWheelAngle, split the same way as above.
                        Roulette roulette = UIManager.Instance?.roulette;
                        if (roulette != null)
                        {
                            string name1 = drawResult0.drawno.Substring(0, drawResult0.drawno.Length - 1);
                            string suitChar1 = drawResult0.drawno;
                            string type1 = suitChar1[suitChar1.Length - 1].ToString();
                            roulette.SetWheelAngle(name1, type1);
                        }
                    }

                    // === CARDS 1+ ===
                    for (int i = 1; i < response.data.Count; i++)
                    {
                        // A malformed drawno skips only that entry; the loop continues with the
                        // rest.
                        DrawResult drawResult = response.data[i];
                        if (!string.IsNullOrEmpty(drawResult.drawno) && drawResult.drawno.Length >= 2)
                        {
                            string name = drawResult.drawno.Substring(0, drawResult.drawno.Length - 1);
                            string suitChar = drawResult.drawno;
                            string type = suitChar[suitChar.Length - 1].ToString();
                            string timeopen = drawResult.timeopen;
                            string timeclose = drawResult.timeclose;
                            int booster = drawResult.booster;
                           
                            GameHistoryHandler.Instance.AddHistoryItem(name, type, timeopen, timeclose, booster);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Failed to parse draw results: " + json);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Error parsing draw result JSON: " + ex.Message);
            }
        }
        #endregion

        #region Create Bet
        /// <summary>
        /// Serialises the bet with JsonUtility, so CreateBetBody and SimpleDraw field names become
        /// the JSON keys, then POSTs it. When printing is off, the response is only logged. With
        /// printing on, the ticket id from the response goes to the barcode and a second request
        /// fetches the details to print, and the sent draws are copied into the barcode's per-card
        /// points.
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

            string json = JsonUtility.ToJson(body);
            string fullUrl = m_BaseUrl + m_CreateBet;

            Debug.LogError("CreateBet POST URL: " + fullUrl + " | BODY: " + json);

            StartCoroutine(PostRequest(fullUrl, json, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);

                // Everything after this, including the barcode points below, is skipped when
                // printing is off.
                if (!isPrinterEnabled)
                    return;

                try
                {
                    var parsed = JObject.Parse(response);
                    string ticketId = parsed["ticketData"]?["ticketid"]?.ToString();
                    string drawTime = parsed["ticketData"]?["playpoints"]?.ToString();

                    if (!string.IsNullOrEmpty(ticketId))
                    {
                        Debug.Log("🎟️ Ticket ID: " + ticketId);
                        UIManager.Instance.barcodeGenerator_lucky12.barcodeText = ticketId;

                        // Start GET call to fetch ticket details
                        string userId = PlayerPrefs.GetString("user_id");

                        // The coroutine runs up to its first yield here and resumes on a later
                        // frame. The card points set below are therefore already in place when
                        // PrintTicket runs.
                        StartCoroutine(FetchAndPrintTicketDetails(ticketId, userId));
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ Ticket ID not found in response.");
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError("❌ Error parsing CreateBet response: " + e.Message);
                }


                // The draws are read back from the JSON that was sent. This step runs even when
                // the ticket id was missing or parsing the response threw above, because that
                // catch swallows the error.
                CreateBetBody createBetBody = JsonUtility.FromJson<CreateBetBody>(json);
                BarcodeGenerator_Lucky12 barcode = UIManager.Instance.barcodeGenerator_lucky12;
                // Every card is reset first, then each listed draw sets its card. drawtotal is
                // truncated to int, so 12.9 becomes 12, and drawno codes outside the twelve cases
                // are ignored.
                barcode.ResetCardPoints();

                foreach (var draw in createBetBody.draws)
                {
                    float value = draw.drawtotal;
                    switch (draw.drawno)
                    {
                        case "JH": barcode.JH = (int)value; break;
                        case "JS": barcode.JS = (int)value; break;
                        case "JD": barcode.JD = (int)value; break;
                        case "JC": barcode.JC = (int)value; break;
                        case "QH": barcode.QH = (int)value; break;
                        case "QS": barcode.QS = (int)value; break;
                        case "QD": barcode.QD = (int)value; break;
                        case "QC": barcode.QC = (int)value; break;
                        case "KH": barcode.KH = (int)value; break;
                        case "KS": barcode.KS = (int)value; break;
                        case "KD": barcode.KD = (int)value; break;
                        case "KC": barcode.KC = (int)value; break;
                    }
                }

                barcode.UpdateTicketItems();


            }));
        }

        /// <summary>
        /// Fetches the printed fields for a new ticket. The adminId argument is sent as the id
        /// query value, and CreateBet passes the stored user id. Only the first ticketData element
        /// is read. A failed request, or success not being true, ends without printing.
        /// isPrinterEnabled is checked again when the response arrives.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
            string baseUrl = m_BaseUrl + "/api/app/printticket";
            string fullUrl = $"{baseUrl}?ticketid={ticketId}&id={adminId}";

            UnityWebRequest request = UnityWebRequest.Get(fullUrl);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break; // end coroutine if failed
            }

            try
            {
                var parsed = JObject.Parse(request.downloadHandler.text);
                if (parsed["success"]?.ToObject<bool>() == true)
                {
                    var data = parsed["ticketData"]?[0];
                    if (data != null)
                    {
                        string drawTime = data["drawtime"]?.ToString();
                        string ticketTime = data["ticketTime"]?.ToString();
                        string playPoints = data["playpoints"]?.ToString();

                        Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {playPoints}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");

                        if (isPrinterEnabled)
                        {
                            UIManager.Instance.barcodeGenerator_lucky12.totalPoint = playPoints;
                            UIManager.Instance.barcodeGenerator_lucky12.ticketTime = ticketTime;
                            UIManager.Instance.barcodeGenerator_lucky12.drawTime = drawTime;
                            UIManager.Instance.barcodeGenerator_lucky12.PrintTicket();
                        }


                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + ex.Message);
            }



        }
        /// <summary>
        /// Does nothing when printing is off. Otherwise both the ticket id and the stored user id
        /// must be non-empty before the details are fetched and printed.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            

            if (!isPrinterEnabled)
            {
                return;
            }

            string adminId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(adminId))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }

            Debug.Log("🔄 Reprinting ticket: " + ticketId + " for user: " + adminId);
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, adminId));
        }

        /// <summary>
        /// Unlike the first print, card points come from the server's drawData instead of a local
        /// bet. The barcode text is set before the request, so it changes even if the request then
        /// fails.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string baseUrl = m_BaseUrl + "/api/app/printticket";
            string fullUrl = $"{baseUrl}?ticketid={ticketId}&id={userId}";
            Debug.LogError(fullUrl);
            UIManager.Instance.barcodeGenerator_lucky12.barcodeText = ticketId;
            UnityWebRequest request = UnityWebRequest.Get(fullUrl);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Failed to fetch ticket details: " + request.error);
                yield break;
            }

            try
            {
                var parsed = JObject.Parse(request.downloadHandler.text);
                if (parsed["success"]?.ToObject<bool>() == true)
                {
                    // 🟡 Print main ticket time, play points, etc
                    var data = parsed["ticketData"]?[0];
                    if (data != null)
                    {
                        string drawTime = data["drawtime"]?.ToString();
                        string ticketTime = data["ticketTime"]?.ToString();
                        string playPoints = data["playpoints"]?.ToString();

                        UIManager.Instance.barcodeGenerator_lucky12.totalPoint = playPoints;
                        UIManager.Instance.barcodeGenerator_lucky12.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator_lucky12.drawTime = drawTime;
                    }

                    // 🟢 Dynamically process all drawData entries
                    var drawArray = parsed["drawData"];
                    // Points are reset and rewritten only when drawData has entries. With none,
                    // the barcode keeps the card points it already held.
                    if (drawArray != null && drawArray.HasValues)
                    {
                        UIManager.Instance.barcodeGenerator_lucky12.ResetCardPoints();

                        foreach (var item in drawArray)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            // A missing drawtotal counts as 0. Zero or negative totals are
                            // skipped, so those cards keep their reset value.
                            int drawTotal = item["drawtotal"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && drawTotal > 0)
                            {
                                Debug.Log($"Draw Item: {drawNo} = {drawTotal}");

                                switch (drawNo)
                                {
                                    case "JH": UIManager.Instance.barcodeGenerator_lucky12.JH = drawTotal; break;
                                    case "JS": UIManager.Instance.barcodeGenerator_lucky12.JS = drawTotal; break;
                                    case "JD": UIManager.Instance.barcodeGenerator_lucky12.JD = drawTotal; break;
                                    case "JC": UIManager.Instance.barcodeGenerator_lucky12.JC = drawTotal; break;

                                    case "QH": UIManager.Instance.barcodeGenerator_lucky12.QH = drawTotal; break;
                                    case "QS": UIManager.Instance.barcodeGenerator_lucky12.QS = drawTotal; break;
                                    case "QD": UIManager.Instance.barcodeGenerator_lucky12.QD = drawTotal; break;
                                    case "QC": UIManager.Instance.barcodeGenerator_lucky12.QC = drawTotal; break;

                                    case "KH": UIManager.Instance.barcodeGenerator_lucky12.KH = drawTotal; break;
                                    case "KS": UIManager.Instance.barcodeGenerator_lucky12.KS = drawTotal; break;
                                    case "KD": UIManager.Instance.barcodeGenerator_lucky12.KD = drawTotal; break;
                                    case "KC": UIManager.Instance.barcodeGenerator_lucky12.KC = drawTotal; break;

                                    default:
                                        Debug.LogWarning($"⚠️ Unknown drawno received: {drawNo}");
                                        break;
                                }
                            }
                        }

                        UIManager.Instance.barcodeGenerator_lucky12.UpdateTicketItems();
                    }


                    // 🔁 Print after updating everything
                    if (isPrinterEnabled)
                    {

                        UIManager.Instance.barcodeGenerator_lucky12.PrintTicket();
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket detail fetch failed.");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + ex.Message);
            }
        }

        #endregion


        #region Fetch Win Result
        /// <summary>
        /// Called from UpdateTimerUI just above 3 seconds. m_WinResult takes gameId as {0} and
        /// adminId as {1}, the reverse of m_LastResultsWithGameId.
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

            string fullUrl = m_BaseUrl + string.Format(m_WinResult, gameId, adminId);
            StartCoroutine(GetRequest(fullUrl, ProcessWinResult));
        }
        /// <summary>
        /// Takes the first data entry and splits drawno the same way as the history ("10D" gives
        /// "10" and "D"). It stores the name, type and booster on the roulette; the booster is kept
        /// as a string here. Bad or empty input only logs, so the roulette keeps the values from
        /// the previous round.
        /// </summary>
        private void ProcessWinResult(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                var dataArray = response["data"] as JArray;
                Debug.LogError("Win Result JSON: " + json);

                if (dataArray != null && dataArray.Count > 0)
                {
                    string drawNo = dataArray[0]["drawno"]?.ToString(); // e.g., "8S", "10D"
                    string booster = dataArray[0]["booster"]?.ToString();

                    // Check if drawno is valid (minimum 2 characters)
                    if (!string.IsNullOrEmpty(drawNo) && drawNo.Length >= 2)
                    {
                        string cardName = drawNo.Substring(0, drawNo.Length - 1); // e.g., "8" or "10"
                        string cardType = drawNo[drawNo.Length - 1].ToString();    // e.g., "S" or "D"

                        UIManager.Instance.roulette.OutterStop = cardName;  // Sprite name, e.g., "8" or "10"
                        UIManager.Instance.roulette.InnerStop = cardType;  // Sprite name, e.g., "S" or "D"
                        UIManager.Instance.roulette.m_BoosterValue =  booster;
                        Debug.LogError($"Win Result - Card Name: {cardName}, Card Type: {cardType}");
                    }
                    else
                    {
                        Debug.LogWarning($"⚠️ Invalid drawno format: {drawNo}");
                    }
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

        #region Fetch Next Draw Time
        public void FetchNextDrawTime()
        {
            string fullURL = m_BaseUrl + m_DrawTime + m_gameId;
            StartCoroutine(GetRequest(fullURL, ProcessNextDrawTime));
        }

        /// <summary>
        /// Shows the first entry's open and close times joined by a space. A missing field becomes
        /// an empty string, so the text can then have a leading or trailing space.
        /// </summary>
        private void ProcessNextDrawTime(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                var dataArray = response["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    string timeOpen = dataArray[0]["timeopen"]?.ToString() ?? "";
                    string timeClose = dataArray[0]["timeclose"]?.ToString() ?? "";
                    string combinedTime = timeOpen + " " + timeClose;

                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = combinedTime;
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ No data found in next draw response.");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing next draw JSON: " + e.Message);
            }
        }
        #endregion

        #region Balance Points
        public void GetUserBalance(System.Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The balance field is read as a string and parsed with the device's current culture; an
        /// absent or unparsable value becomes 0. On a network error the callback also receives 0.
        /// The loader is hidden only on success.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var response = JObject.Parse(request.downloadHandler.text);
                string balanceStr = response["balance"]?.ToString();
                float playerBalance = float.TryParse(balanceStr, out float parsed) ? parsed : 0f;

                onBalanceReceived?.Invoke(playerBalance);
                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }
        #endregion

        #region Claim Flow
        /// <summary>
        /// Claims one ticket for the stored user. Missing input shows the no-win popup without
        /// contacting the server. The body is serialised with Json.NET, unlike CreateBet. When a
        /// response parses, success picks the popup, and the balance refresh and the reset of the
        /// bet and win totals follow either popup. A POST failure only logs.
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

            ClaimBody body = new ClaimBody
            {
                ticketid = ticketId,
                id = userId
            };

            string jsonBody = JsonConvert.SerializeObject(body);
            Debug.Log("📝 Claim JSON Body: " + jsonBody);

            string claimUrl = m_BaseUrl + m_ClaimUrl;
            StartCoroutine(PostRequest(claimUrl, jsonBody, (response) =>
            {
                try
                {
                    var parsed = JObject.Parse(response);
                    string message = parsed["message"]?.ToString() ?? "Unknown response.";
                    if (parsed["success"]?.ToObject<bool>() == true)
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
                catch (System.Exception e)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + e.Message);
                    ShowNoWinPopup("Failed to process response.");
                }
            }));


        }

        /// <summary>
        /// Each popup hides itself after 2 seconds via Invoke, and its hide method then refreshes
        /// balance and history. Showing the same popup again within those 2 seconds schedules a
        /// second hide.
        /// </summary>
        private void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);

            // Auto-hide after 2 seconds
            Invoke(nameof(HideWinPopup), 2f);
        }

        private void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);

            // Auto-hide after 2 seconds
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

        #region Draw Balance
        /// <summary>
        /// Fetches this user's draw data for the game and shows the draw number and its open and
        /// close times in the win panel.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            string fullUrl = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(fullUrl, ProcessDrawBalance));
        }

        /// <summary>
        /// Here data is read as an object, not an array as in the other draw responses. If it is
        /// missing, the null access throws and is caught and logged.
        /// </summary>
        private void ProcessDrawBalance(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                if (parsed["success"]?.ToObject<bool>() == true)
                {
                    var data = parsed["data"] as JObject;
                    string timeOpen = data["timeopen"]?.ToString();
                    string timeClose = data["timeclose"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeOpen}, TimeClose: {timeClose}, DrawNo: {drawNo}");

                    if (UIManager.Instance.m_WinNumber != null)
                        UIManager.Instance.m_WinNumber.text = drawNo;

                    UIManager.Instance.m_WinNumber.text = drawNo;

                    if (UIManager.Instance.m_WinDrawTime != null)
                        UIManager.Instance.m_WinDrawTime.text = timeOpen + " " + timeClose;
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("DrawBalance Parse Error: " + ex.Message);
            }
        }
        #endregion

        #region Temp WinAmount
        /// <summary>
        /// Called at startup and again each round just above 3 seconds. The user id fills the id
        /// parameter, and &amp;gameId is appended after it.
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
            StartCoroutine(GetRequest(url, ProcessTempWinAmount));
        }

        /// <summary>
        /// Missing amounts read as 0. Only a response whose success is true overwrites the stored
        /// amounts. The first such response also calls CheckPreviousWinnValue, after the new
        /// amounts are stored.
        /// </summary>
        private void ProcessTempWinAmount(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                bool success = parsed["success"]?.ToObject<bool>() == true;
                float winAmount = parsed["winamount"]?.ToObject<float>() ?? 0f;
                float playAmount = parsed["playamount"]?.ToObject<float>() ?? 0f;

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
        /// Claims the pending temp win for this user and game with a GET. Only a success response
        /// refreshes the balance; the server message is only logged either way.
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
                var parsed = JObject.Parse(json);
                bool success = parsed["success"]?.ToObject<bool>() == true;
                string message = parsed["message"]?.ToString() ?? "No message provided.";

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
        #endregion

        #region Refresh Info
        /// <summary>
        /// Refreshes the balance and the info panel's game history. Both popup hide methods call
        /// this.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }
        #endregion

        #region Fetch TicketDetails with TickedId
        /// <summary>
        /// Opens the details popup before the request, so it shows the previous ticket's values
        /// until the response fills them in. The query uses camelCase ticketId, unlike the
        /// printticket endpoint's ticketid.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string fullUrl = m_BaseUrl + $"/api/app/ticketdetails?ticketId={ticketId}&gameId={m_gameId}";
            StartCoroutine(GetRequest(fullUrl, ProcessTicketDetails));
        }

        /// <summary>
        /// Reads camelCase keys (ticketId, playPoints, winPoints) under a single data object. On
        /// success, the texts and card sprites are set and the popup closes 2 seconds later. A
        /// false success only logs the server message.
        /// </summary>
        private void ProcessTicketDetails(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                if (parsed["success"]?.ToObject<bool>() == true)
                {
                    print("Ticket details fetched successfully: " + json);
                    var data = parsed["data"];
                    string ticketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawNo = data["drawno"]?.ToString();
                    string booster = data["booster"]?.ToString();
                    // 🔄 Enable the popup GameObject
                    if (m_PopUp != null)
                    {
                        m_PopUp.SetActive(true);
                    }

                    // 🔄 Show values in texts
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

                    SetCardSprites(drawNo);

                    Invoke(nameof(DisableDetailPop), 2f);
                }
                else
                {
                    Debug.LogWarning("⚠️ Ticket details fetch failed: " + (parsed["message"]?.ToString() ?? "Unknown error"));
                }

            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing ticket details: " + e.Message);
            }
        }


        /// <summary>
        /// Reads only the first two characters, as a one-letter name followed by a one-letter type:
        /// "KS" gives K and S. An unrecognised letter only logs, and that image keeps its previous
        /// sprite.
        /// </summary>
        private void SetCardSprites(string result)
        {
            if (string.IsNullOrEmpty(result) || result.Length < 2) // e.g. "AS"
            {
                Debug.LogWarning("Invalid card result: " + result);
                return;
            }

            char cardName = result[0]; // A
            char cardType = result[1]; // S

            // --- Card Name Sprite ---
            switch (cardName)
            {
                case 'A':
                    cardNameImage.sprite = UIManager.Instance.name_A;
                    break;
                case 'J':
                    cardNameImage.sprite = UIManager.Instance.name_J;
                    break;
                case 'Q':
                    cardNameImage.sprite = UIManager.Instance.name_Q;
                    break;
                case 'K':
                    cardNameImage.sprite = UIManager.Instance.name_K;
                    break;
                default:
                    Debug.LogWarning("Unsupported card name: " + cardName);
                    break;
            }

            // --- Card Type Sprite ---
            switch (cardType)
            {
                case 'S':
                    cardTypeImage.sprite = UIManager.Instance.type_S;
                    break;
                case 'H':
                    cardTypeImage.sprite = UIManager.Instance.type_H;
                    break;
                case 'D':
                    cardTypeImage.sprite = UIManager.Instance.type_D;
                    break;
                case 'C':
                    cardTypeImage.sprite = UIManager.Instance.type_C;
                    break;
                default:
                    Debug.LogWarning("Unsupported card type: " + cardType);
                    break;
            }
        }
        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }
        #endregion

        #region Device check

        /// <summary>
        /// Starts the device check loop at most once per instance; later calls from StartGame do
        /// nothing.
        /// </summary>
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
            {
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
            }
        }
        /// <summary>
        /// Each cycle rereads user_id, waits for the GET to finish, then pauses 2 seconds, so
        /// checks are at least 2 seconds apart plus request time. A non-empty server device id that
        /// differs from localDeviceId triggers the popup and the move to the login scene. An empty
        /// id or a failed request changes nothing.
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
                        var parsed = JObject.Parse(response);
                        bool status = parsed["status"]?.ToObject<bool>() ?? false;
                        string apiDeviceId = parsed["deviceId"]?.ToString() ?? "";

                        if (!string.IsNullOrEmpty(apiDeviceId) && apiDeviceId != localDeviceId)
                        {
                            StartCoroutine(ShowPopupAndRedirect());
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("❌ Error parsing CheckDeviceId response: " + e.Message);
                    }
                }));

                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// Shows the already-logged-in popup if it is assigned, waits 2 seconds, then loads the
        /// scene named Login, replacing the current scene.
        /// </summary>
        private IEnumerator ShowPopupAndRedirect()
        {
            if (UserAlreadyLoginPopup != null)
            {
                UserAlreadyLoginPopup.SetActive(true);
            }

            yield return new WaitForSeconds(2f); // Wait to show popup

            SceneManager.LoadScene("Login");
        }
        #endregion

        #region Previous bets

        /// <summary>
        /// Called from StartGame only when printing is off. The loader is shown before the id
        /// check, so the early return leaves it visible.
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
        /// An empty list re-enables the betting buttons; a non-empty one disables them. Entries
        /// with an empty drawno or a non-positive sumDrawQty are dropped. AddPlayerPrevBet is
        /// called before RebuildPreviousBets receives the filtered list.
        /// </summary>
        private void ProcessPreviousBets(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                if (parsed["success"]?.ToObject<bool>() == true)
                {
                    var dataArray = parsed["data"] as JArray;
                    if (dataArray != null)
                    {
                        Debug.LogError("Previous bets data received: " + json);
                        if (dataArray.Count == 0)
                        {
                            UIManager.Instance.SetButtonInteractable(true);
                            return;
                        }
                        UIManager.Instance.SetButtonInteractable(false);
                        List<PreviousBetData> previousBets = new List<PreviousBetData>();

                        foreach (var item in dataArray)
                        {
                            string drawNo = item["drawno"]?.ToString();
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
                        BetManager.Instance.AddPlayerPrevBet();
                        // Rebuild Previous Bets UI
                        BetManager.Instance.RebuildPreviousBets(previousBets);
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
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing previous bets: " + e.Message);
            }
        }

        /// <summary>
        /// One card's summed previous stake as sent to BetManager.RebuildPreviousBets.
        /// </summary>
        [System.Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }
        #endregion

        #region Helper

        /// <summary>
        /// Shared POST helper. It sends the body as UTF-8 with a JSON Content-Type header. The
        /// callback gets the response text only on success; errors are only logged, so callers
        /// receive nothing on failure.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, System.Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(jsonBody);
                request.uploadHandler = new UploadHandlerRaw(jsonToSend);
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

        #region JSON SerializableClass

        /// <summary>
        /// Serialised with Json.NET in OnClaimButtonClicked, so these field names are the JSON keys
        /// sent to the claim endpoint.
        /// </summary>
        [System.Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        /// <summary>
        /// Read with JsonUtility. time is a string that ProcessTimeResponse parses with the
        /// invariant culture, and totalTimer becomes maxTime.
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
        /// One bet line. CreateBet copies drawtotal into the barcode card points, truncated to int.
        /// </summary>
        [System.Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public float drawqty;
            public float drawtotal;
            public string label;
        }

        /// <summary>
        /// Used by CreateBet in both directions: serialised with JsonUtility to send, then parsed
        /// back to read the draws for the barcode.
        /// </summary>
        [System.Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        /// <summary>
        /// One entry of the last-results response, read with JsonUtility. drawno is the card name
        /// followed by a one-character type. booster is an int here, and the history maps it to a
        /// sprite index offset by 2.
        /// </summary>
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
        /// Top level of the last-results response. ProcessGameHistory needs success true and a
        /// non-empty data list before it clears and rebuilds the history.
        /// </summary>
        [System.Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public List<DrawResult> data;
        }
        #endregion

    }
}
