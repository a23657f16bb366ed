/*
 * Runs one horse-race betting screen against a REST backend. It adds endpoint paths to a base URL
 * loaded from an ApiConfig resource, sends GET and POST requests through coroutines, and turns the
 * JSON replies into UI text, sprites, popups and calls into UIManager, BetManager, PlayerData and
 * GameHistoryHandler. StartGame sends the startup requests, and the timer reply starts a per-frame
 * countdown. At fixed seconds before zero the countdown locks betting and fetches the winning
 * horse and temporary win amounts; at zero it spins the wheel and restarts from the round length.
 * Bet creation can chain into a ticket-detail fetch and printing, and a background loop compares
 * the server's device id with this device's.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace HorseRace
{
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded once in Awake from Resources; only its baseUrl is read, and it is copied into
        /// m_BaseUrl.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Set by the first instance to wake; later copies destroy themselves, so other scripts
        /// reach this one through Instance.
        /// </summary>
        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// Each endpoint path is added to m_BaseUrl. Paths ending in '=' get one value
        /// concatenated. Paths with {0} and {1} are filled with string.Format, so the argument
        /// order must match the placeholders; for example m_WinResult takes gameId first and
        /// adminId second.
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
        /// <summary>
        /// Replaced in Awake when ApiConfig loads; if it does not load, the serialized value stays
        /// and every request URL starts with it.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Seconds left in the round, recomputed every frame by SyncedCountdown and never below
        /// zero.
        /// </summary>
        public float currentTime;
        public Image timerFillerImage;
        /// <summary>
        /// Round length in seconds, taken from the timer reply's totalTimer. It restarts the
        /// countdown at zero, decides when the per-round flags reset and is the divisor of the fill
        /// bar.
        /// </summary>
        private float maxTime;
        private Coroutine timerCoroutine;
        /// <summary>
        /// Latches when betting is closed at 11 seconds, so the close-out runs once per round;
        /// cleared in the first second of the next round.
        /// </summary>
        private bool noMoreBetsCalled = false;

        public TextMeshProUGUI m_NextDrawTimeText;
        public TextMeshProUGUI m_NextDrawTimeText_Anim;
        public TextMeshProUGUI m_GameIdText;
        public TextMeshProUGUI m_UserName;
        /// <summary>
        /// Game id sent with almost every request and shown in the header label at Start.
        /// </summary>
        public string m_gameId;

        [HideInInspector] public float playerBalance;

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
        public TextMeshProUGUI m_ResultAmount;

        [Header("Previous Banner")]
        public TextMeshProUGUI m_HorseNumer;
        public Image m_HorseImage;
        public TextMeshProUGUI m_HorseName;
        public TextMeshProUGUI m_LastTime;
        public Image m_BoosterImage;

        public GameObject Loader;

        [Header("Printer")]
        public bool isPrinterEnabled = false;

        /// <summary>
        /// serverStartTime holds the seconds left at the moment localStartTimestamp was taken. The
        /// countdown subtracts the real time elapsed since then, so neither frame rate nor
        /// Time.timeScale changes it.
        /// </summary>
        private float serverStartTime;
        private float localStartTimestamp;
        private bool timerRunning = false;
        /// <summary>
        /// Values from the last successful temp-win reply, returned by GetWinAmountValue and
        /// GetPlayAmountValue; zero until such a reply arrives.
        /// </summary>
        private float m_winAmount = 0;
        private float m_playAmount = 0;
        /// <summary>
        /// Latches the win-result fetch to once per round in the window between 3 and 4 seconds.
        /// </summary>
        private bool hasFetchedWinResult = false;
        /// <summary>
        /// Captured once in Awake and compared with the server's device id on every poll.
        /// </summary>
        private string localDeviceId;
        /// <summary>
        /// Set by the first successful temp-win reply so that UIManager's previous-win check runs
        /// only once for this instance.
        /// </summary>
        bool isPrevChecked = false;
        /// <summary>
        /// Handle of the polling loop; once it is set, StartDeviceCheckLoop starts no second loop.
        /// </summary>
        Coroutine checkDeviceCoroutine;

        public GameObject UserAlreadyLoginPopup;

        private void Awake()
        {
            // Singleton guard: only the first instance loads config and records the device id. A
            // duplicate destroys its GameObject and returns before the printer check.
            if (Instance == null)
            {
                Instance = this;

                // Needs an ApiConfig asset named ApiConfig in a Resources folder; without it only
                // an error is logged and the base URL stays as serialized.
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
            // DeviceCheck.Instance must already exist here, or this access throws. Mobile devices
            // switch printing off and all others switch it on.
            if (DeviceCheck.Instance.GetIsMobile())
            {
                isPrinterEnabled = false;
            }
            else
            {
                isPrinterEnabled = true;
            }
        }


        private void Start()
        {
            // Every popup starts hidden; each one opens later only after a server reply or a user
            // action.
            winClaimPopup.SetActive(false);
            noWinPopup.SetActive(false);
            m_PopUp.SetActive(false);
            UserAlreadyLoginPopup.SetActive(false);
            m_GameIdText.text = m_gameId;
            // Shows the username stored in PlayerPrefs, or an empty string if none was stored.
            m_UserName.text = PlayerPrefs.GetString("username");
            // Start runs after every Awake in the scene, so the other singletons that StartGame
            // uses are expected to exist by now.
            StartGame();
        }

        /// <summary>
        /// On pause the player's bets are cleared through BetManager without returning coins. On
        /// resume the old countdown stops and StartGame runs again, so the timer is taken from a
        /// fresh server reply.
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

                // Stops the old countdown so that it does not keep writing the timer while the new
                // timer request is pending.
                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);

                StartGame();
            }
        }

        /// <summary>
        /// Refreshes the balance, shows the loader and starts several requests together. Their
        /// replies can arrive in any order, and each one is handled by its own callback.
        /// GetUserPointsBalance hides the loader when a balance request succeeds.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance(isFinal: false);
            Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            
            // Repeated StartGame calls start no second polling loop, because StartDeviceCheckLoop
            // checks its handle first.
            StartDeviceCheckLoop();

            // Without printing, the previous bets for this game are also rebuilt; both branches
            // fetch the temporary win amount.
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
        /// Asks the server for the seconds left in the current round of m_gameId;
        /// ProcessTimeResponse starts the countdown from that reply.
        /// </summary>
        public void GetTimer()
        {
            string fullUrl = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(fullUrl, ProcessTimeResponse));
        }

        /// <summary>
        /// Starts the countdown only when the reply has a non-empty time string that parses as a
        /// float.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                // JsonUtility maps keys by field name, so the reply's keys must match the fields
                // of TimeApiResponse.
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);
                Debug.LogError("Timer API Raw Response: " + json);
                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    // maxTime takes totalTimer even when the time string later fails to parse.
                    maxTime = response.totalTimer;
                    Debug.LogError("Total Timer " + response.totalTimer +  " MaxTime : " + maxTime);
                    // Parsing with the invariant culture needs a dot as the decimal separator; for
                    // example "42.7" starts the countdown at 42.7 seconds on any device locale.
                    if (float.TryParse(response.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsedTime))
                    {
                        serverStartTime = parsedTime;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        // Any earlier countdown is stopped so that only one coroutine writes the
                        // timer.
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
            catch (System.Exception e)
            {
                Debug.LogError("❌ JSON Parse Error: " + e.Message);
            }
        }

        /// <summary>
        /// Runs once per frame while timerRunning is true. For example, if the reply said 42.7,
        /// then 10 real seconds later currentTime is 32.7. At zero the round restarts from maxTime
        /// by moving the local reference point to the present; this uses no server reply, and only
        /// a later GetTimer call resynchronises.
        /// </summary>
        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - elapsed);

                UpdateTimerUI(currentTime);

                // On this frame UpdateTimerUI has already drawn zero; after the reset just below,
                // the next frame counts down from maxTime.
                if (currentTime <= 0f)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");
                    HandleZeroTime();

                    // Reset start time for next round
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                // Yielding null waits one frame, so the timer updates at frame rate.
                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Draws the seconds left, rounded to a whole number, and fires the per-round events at
        /// fixed points, each guarded by a flag. With maxTime 60 and time 32.7, the label reads
        /// "33" and the filler shows (60 - 32.7) / 60, about 0.455.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // The label is assigned only when its rounded value changes. When the rounded text
                // is already current and time is exactly zero, the label is set to "60".
                string newText = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != newText)
                {
                    UIManager.Instance.m_TimerText.text = newText;
                }
                else if (time == 0f)
                {
                    UIManager.Instance.m_TimerText.text = "60";
                }
            }


            // At 11 seconds or less betting closes. Current bets are cleared without a refund, bet
            // buttons and ticket cancel are disabled and the home-claim glow stops. The flag
            // prevents a repeat each frame until the round resets.
            if (time <= 11f && !noMoreBetsCalled)
            {
                print("No Autoo Called");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
            }

            // Requests the winning horse and the temp win amounts once, above 3 and up to 4
            // seconds, a few seconds before the wheel spins at zero.
            if (time > 3f && time <= 4f && !hasFetchedWinResult)
            {
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // Clears the per-round flags while time is within one second of the full round length,
            // for example at 59 or more when maxTime is 60; that happens at the start of every
            // round.
            if (time >= maxTime - 1f)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
            }

            if (timerFillerImage != null)
            {
                // The fill grows from 0 at a full round to 1 at zero and is clamped to that range.
                float fillAmount = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fillAmount;
            }
        }

        /// <summary>
        /// Shows the final zero and starts UIManager's wheel rotation; nothing happens when
        /// UIManager is absent.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
            }
        }

        /// <summary>
        /// Shared GET helper. The callback receives the raw body only when the request succeeds.
        /// Network and HTTP errors are logged and the callback is skipped, so the caller's state
        /// stays as it was. The request is disposed when the using block ends.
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
        /// Needs both admin_id from PlayerPrefs and m_gameId; if either is empty, no request is
        /// sent. The reply, holding up to ten recent results, goes to ProcessGameHistory.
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

        /// <summary>
        /// Field names must match the JSON keys because JsonUtility maps by name; renaming a field
        /// means it is no longer filled.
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

        [System.Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public List<DrawResult> data;
        }

        [System.Serializable]
        private class TimeApiResponse
        {
            public string time;
            public float totalTimer;
            public string gameId;
            public string type;
        }

        /// <summary>
        /// Acts only when the reply has success true and at least one entry, and clears the history
        /// through GameHistoryHandler before adding anything. Entry 0 becomes the special card, the
        /// previous-result banner and the booster popup. Entries from index 1 on are added as
        /// ordinary history items. Any entry with an empty drawno is skipped.
        /// </summary>
        private void ProcessGameHistory(string json)
        {
            try
            {
                // 👇 Parse JSON and prepare data
                DrawResultResponse response = JsonUtility.FromJson<DrawResultResponse>(json);

                if (response != null && response.success && response.data != null && response.data.Count > 0)
                {
                    GameHistoryHandler.Instance.ClearAllData();
                    // 👇 Handle the FIRST draw result
                    DrawResult firstResult = response.data[0];
                    if (!string.IsNullOrEmpty(firstResult.drawno))
                    {
                        string drawNo = firstResult.drawno;
                        string timeOpen = firstResult.timeopen;
                        string timeClose = firstResult.timeclose;
                        int booster = firstResult.booster;
                        string drawTime = timeOpen + " - " + timeClose;

                        Sprite boosterSprite = null;
                        // Booster sprites start at booster 2: booster 2 uses index 0 and booster 3
                        // uses index 1. Booster 1 or less, or a value beyond the list, falls back
                        // to the default sprite.
                        if (booster > 1 && (booster - 2) < GameHistoryHandler.Instance.boosterSprites.Count)
                        {
                            boosterSprite = GameHistoryHandler.Instance.boosterSprites[booster - 2];
                        }
                        else
                        {
                            boosterSprite = GameHistoryHandler.Instance.defaultBoosterSprite;
                        }

                        // The special card, the banner and the booster popup are all skipped when
                        // UIManager or its special prefab is missing.
                        if (UIManager.Instance != null && UIManager.Instance.m_SpecialHistoryPrefab != null)
                        {
                            Transform historyParent = GameHistoryHandler.Instance.m_HistoryBaseParent;

                            var instance = Instantiate(UIManager.Instance.m_SpecialHistoryPrefab, historyParent);
                            instance.SetSpecialCard(drawNo, drawTime, booster, boosterSprite);

                            // A non-numeric drawno becomes 0 for the horse lookup; for example "7"
                            // gives 7 and "x" gives 0.
                            int drawNoInt = int.TryParse(drawNo, out int parsedNo) ? parsedNo : 0;
                            var (horseName, horseSprite) = GameHistoryHandler.Instance.GetHorseDetails(drawNoInt);

                            m_HorseNumer.text = drawNo;
                            m_HorseImage.sprite = horseSprite;
                            m_HorseName.text = horseName;
                            m_LastTime.text = drawTime;
                            m_BoosterImage.sprite = boosterSprite;

                            UIManager.Instance.ShowBoosterPopUp(booster);
                        }
                    }

                    // 👇 Now LOOP the remaining draws (start from index 1)
                    for (int i = 1; i < response.data.Count; i++)
                    {
                        DrawResult draw = response.data[i];

                        if (!string.IsNullOrEmpty(draw.drawno))
                        {
                            string drawNo = draw.drawno;
                            string timeOpen = draw.timeopen;
                            string timeClose = draw.timeclose;
                            int booster = draw.booster;

                            // Applies the same parse rule as the first entry; the item receives
                            // both the original string and the parsed number.
                            int drawNoInt = int.TryParse(draw.drawno, out int parsedNo) ? parsedNo : 0;
                            GameHistoryHandler.Instance.AddHistoryItem(drawNo, timeOpen, timeClose, drawNoInt, booster);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Failed to parse draw results: " + json);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing draw result JSON: " + e.Message);
            }
        }

        /// <summary>
        /// One bet line per horse number. When printing is enabled, drawtotal is copied as an int
        /// onto the ticket's slot for that number.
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
        /// Serialized by JsonUtility, so the field names are the JSON keys sent to the server;
        /// totalBet travels as a string.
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
        /// Posts the bet with user and admin ids from PlayerPrefs and the current game id. The
        /// reply is processed only when printing is enabled. The ticket id then sets the barcode
        /// and starts a detail fetch that prints, and the totals for horse numbers 1 to 12 are
        /// copied onto the barcode generator.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            CreateBetBody bodyData = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("user_id"),
                adminId = PlayerPrefs.GetString("admin_id"),
                gameId = m_gameId,
                totalBet = totalBet,
                draws = draws
            };
            string json = JsonUtility.ToJson(bodyData);
            string fullUrl = m_BaseUrl + m_CreateBet;
            Debug.LogError("CreateBet POST URL: " + fullUrl + " | BODY: " + json);
            StartCoroutine(PostRequest(fullUrl, json, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);
                // Without printing, the reply is only logged and no ticket fields change.
                if (!isPrinterEnabled)
                    return;

                // ✅ Extract drawNo and set bet values
                try
                {
                    // A missing ticketData or ticketid gives null through the null-conditional
                    // chain, which leads to the warning branch instead of an exception.
                    var parsed = JObject.Parse(response);
                    string drawTicketID = parsed["ticketData"]?["ticketid"]?.ToString();
                    string ticketTotalPoint = parsed["ticketData"]?["playpoints"]?.ToString();

                    if (!string.IsNullOrEmpty(drawTicketID))
                    {
                        Debug.Log("🎟️ Ticket ID: " + drawTicketID);
                        UIManager.Instance.barcodeGenerator.barcodeText = drawTicketID;
                        // The stored user_id is sent as the id query value of the print request.
                        string admiId =  PlayerPrefs.GetString("user_id");
                        // The coroutine runs synchronously only up to its yield on the web
                        // request, so the bet values below are set and UpdateTicketItems has run
                        // before PrintTicket can be reached.
                        StartCoroutine(FetchAndPrintTicketDetails(drawTicketID,admiId));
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

                // Reads the request body that was just sent, not the reply, and runs even if the
                // reply could not be parsed. Casting to int drops the fraction, so 12.9 becomes
                // 12, and draw numbers outside 1 to 12 are ignored.
                var createBet = JsonUtility.FromJson<CreateBetBody>(json);
                var generator = UIManager.Instance.barcodeGenerator;

                foreach (var draw in createBet.draws)
                {
                    float total = draw.drawtotal;

                    switch (draw.drawno)
                    {
                        case "1": generator.m_BetValue1 = (int)total; break;
                        case "2": generator.m_BetValue2 = (int)total; break;
                        case "3": generator.m_BetValue3 = (int)total; break;
                        case "4": generator.m_BetValue4 = (int)total; break;
                        case "5": generator.m_BetValue5 = (int)total; break;
                        case "6": generator.m_BetValue6 = (int)total; break;
                        case "7": generator.m_BetValue7 = (int)total; break;
                        case "8": generator.m_BetValue8 = (int)total; break;
                        case "9": generator.m_BetValue9 = (int)total; break;
                        case "10": generator.m_BetValue10 = (int)total; break;
                        case "11": generator.m_BetValue11 = (int)total; break;
                        case "12": generator.m_BetValue12 = (int)total; break;
                    }
                }

                generator.UpdateTicketItems();
            }));
        }

        /// <summary>
        /// Fetches the print data for one ticket. On success with a first ticketData entry, it
        /// copies play points, ticket time and draw time to the barcode generator and prints when
        /// printing is enabled. A failed request, success false or a missing entry ends without
        /// printing.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
        {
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
                JObject parsed = JObject.Parse(request.downloadHandler.text);

                // A missing success field counts as false.
                bool success = parsed["success"]?.ToObject<bool>() ?? false;
                if (success)
                {
                var ticketData = parsed["ticketData"]?[0];
                if (ticketData != null)
                {
                string drawTime = ticketData["drawtime"]?.ToString();
                string ticketTime = ticketData["ticketTime"]?.ToString();
                string totalPoint = ticketData["playpoints"]?.ToString();

                Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {totalPoint}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");

                if(isPrinterEnabled)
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
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing ticket detail response: " + e.Message);
            }
        }


        /// <summary>
        /// Reprints only when printing is enabled and both the ticket id and the stored user_id are
        /// present.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if (!isPrinterEnabled)
        return;
            string admiId = PlayerPrefs.GetString("user_id");
            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(admiId))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }
            Debug.Log("🔄 Reprinting ticket: " + ticketId + " for user: " + admiId);
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, admiId));
        }

        /// <summary>
        /// Builds the ticket entirely from the server reply. The barcode text is set before the
        /// request, the ticket fields come from ticketData[0] and the per-number totals come from
        /// drawData. Only entries with a non-empty drawno and a total above zero are written, so
        /// unlisted slots keep the values they already hold. On success the ticket prints even if
        /// ticketData or drawData is absent.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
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
                JObject parsed = JObject.Parse(request.downloadHandler.text);

                bool success = parsed["success"]?.ToObject<bool>() ?? false;
                if (success)
                {
                    var ticketData = parsed["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string totalPoint = ticketData["playpoints"]?.ToString();

                        UIManager.Instance.barcodeGenerator.totalPoint = totalPoint;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                    }

                    var drawDataArray = parsed["drawData"];
                    if (drawDataArray != null && drawDataArray.HasValues)
                    {
                        foreach (var item in drawDataArray)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            // drawtotal is read as an int; a missing value becomes 0 and the entry
                            // is skipped.
                            int drawTotal = item["drawtotal"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && drawTotal > 0)
                            {
                                Debug.Log($"Draw Item: {drawNo} = {drawTotal}");

                                switch (drawNo)
                                {
                                    case "1": UIManager.Instance.barcodeGenerator.m_BetValue1 = drawTotal; break;
                                    case "2": UIManager.Instance.barcodeGenerator.m_BetValue2 = drawTotal; break;
                                    case "3": UIManager.Instance.barcodeGenerator.m_BetValue3 = drawTotal; break;
                                    case "4": UIManager.Instance.barcodeGenerator.m_BetValue4 = drawTotal; break;
                                    case "5": UIManager.Instance.barcodeGenerator.m_BetValue5 = drawTotal; break;
                                    case "6": UIManager.Instance.barcodeGenerator.m_BetValue6 = drawTotal; break;
                                    case "7": UIManager.Instance.barcodeGenerator.m_BetValue7 = drawTotal; break;
                                    case "8": UIManager.Instance.barcodeGenerator.m_BetValue8 = drawTotal; break;
                                    case "9": UIManager.Instance.barcodeGenerator.m_BetValue9 = drawTotal; break;
                                    case "10": UIManager.Instance.barcodeGenerator.m_BetValue10 = drawTotal; break;
                                    case "11": UIManager.Instance.barcodeGenerator.m_BetValue11 = drawTotal; break;
                                    case "12": UIManager.Instance.barcodeGenerator.m_BetValue12 = drawTotal; break;

                                    default:
                                        Debug.LogWarning("⚠️ Unknown drawno received: " + drawNo);
                                        break;
                                }
                            }
                        }

                        // The ticket items are refreshed once after all values are set, and only
                        // when drawData has entries.
                        UIManager.Instance.barcodeGenerator.UpdateTicketItems();
                    }

                    if (isPrinterEnabled)
                        UIManager.Instance.barcodeGenerator.PrintTicket();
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


        /// <summary>
        /// Needs admin_id and m_gameId, and the format puts gameId first. The countdown calls this
        /// once per round between 3 and 4 seconds.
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
        /// Uses only the first entry's drawno: the horse animation target becomes "H" followed by
        /// it, so drawno 5 gives "H5" and a missing drawno gives "H".
        /// </summary>
        private void ProcessWinResult(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                var data = parsed["data"] as JArray;

                Debug.LogError("Win Result JSON: " + json);
                if (data != null && data.Count > 0)
                {
                    var sample = data[0];
                    string win = sample["drawno"]?.ToString();
                    string booster = sample["booster"]?.ToString();
                    UIManager.Instance.m_horseRaceSpineAnimController.targetAnimation = "H" + win;
                    Debug.LogError("Win Result: " + win);
                    Debug.LogError("Winning Animation: " + UIManager.Instance.m_horseRaceSpineAnimController.targetAnimation);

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

        /// <summary>
        /// Requests the next draw window for the current game; ProcessNextDrawTime shows it.
        /// </summary>
        public void FetchNextDrawTime()
        {
            string fullUrl = m_BaseUrl + m_DrawTime + m_gameId;
            StartCoroutine(GetRequest(fullUrl, ProcessNextDrawTime));
        }

        /// <summary>
        /// Shows the first entry's timeopen and timeclose joined by a space. A missing part becomes
        /// an empty string, so a reply with only timeopen still shows it.
        /// </summary>
        private void ProcessNextDrawTime(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                var data = parsed["data"] as JArray;

                if (data != null && data.Count > 0)
                {
                    string timeOpen = data[0]["timeopen"]?.ToString() ?? "";
                    string timeClose = data[0]["timeclose"]?.ToString() ?? "";
                    string finalTime = timeOpen + " " + timeClose;

                    if (m_NextDrawTimeText != null)
                    {
                        m_NextDrawTimeText.text = finalTime;
                        m_NextDrawTimeText_Anim.text = finalTime;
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

        /// <summary>
        /// Reads user_id from PlayerPrefs and passes it to GetUserPointsBalance; the callback
        /// receives the balance, or 0.
        /// </summary>
        public void GetUserBalance(System.Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// On success, the balance field is parsed with the device's current culture, unlike the
        /// invariant parse used for the timer. A missing or unparsable value reports 0, and the
        /// loader is then hidden. On a failed request the callback also receives 0, but the loader
        /// stays visible.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
        {
            string fullUrl = m_BaseUrl + m_Balance + userId;
            UnityWebRequest request = UnityWebRequest.Get(fullUrl);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var parsed = JObject.Parse(request.downloadHandler.text);
                string balanceStr = parsed["balance"]?.ToString() ?? "0";

                float balance = float.TryParse(balanceStr, out float b) ? b : 0;
                onBalanceReceived?.Invoke(balance);
                Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0);
            }
        }

        /// <summary>
        /// Serialized with Newtonsoft in OnClaimButtonClicked, so the keys sent are ticketid and
        /// id.
        /// </summary>
        [System.Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        /// <summary>
        /// Claims the winnings for one ticket. An empty ticket id or a missing user_id shows the
        /// no-win popup with a prompt and sends nothing. For any parsable reply, the server message
        /// appears in the win or no-win popup, the balance is refreshed and the total-bet and
        /// total-win labels are reset to 0.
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

            var claimBody = new ClaimBody
            {
                ticketid = ticketId,
                id = userId
            };

            string json = JsonConvert.SerializeObject(claimBody);

            string fullUrl = m_BaseUrl + m_ClaimUrl;

            Debug.Log("📝 Claim JSON Body: " + json);

            StartCoroutine(PostRequest(fullUrl, json, (response) =>
            {
                try
                {
                    var parsed = JObject.Parse(response);

                    Debug.LogError("Claim Response JSON: " + response);

                    string message = parsed["message"]?.ToString() ?? "Unknown response.";
                    // The popup is chosen only by success; a missing success field selects the
                    // no-win popup.
                    bool success = parsed["success"]?.ToObject<bool>() ?? false;

                    if (success)
                    {
                        ShowWinClaimPopup(message);
                    }
                    else
                    {
                        ShowNoWinPopup(message);
                    }
                    PlayerData.Instance.SetPlayerBalance(isFinal: false);
                    UIManager.Instance.m_TotalBetPlaced.text = "0";
                    UIManager.Instance.m_TotalWinAmount.text = "0";
                }
                catch (System.Exception e)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + e.Message);
                    // A reply that is not valid JSON still shows a popup, but it skips the balance
                    // refresh and the label reset.
                    ShowNoWinPopup("Failed to process response.");
                }
            }));
        }

        /// <summary>
        /// Both popups close themselves after 2 seconds through Invoke, and closing either one
        /// refreshes the balance and game history.
        /// </summary>
        private void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke(nameof(HideWinPopup), 2.0f);
        }

        private void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);
            Invoke(nameof(HideNoWinPopup), 2.0f);
        }

        /// <summary>
        /// Runs from the Invoke scheduled when the popup opens; a direct call has the same effect.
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
        /// Requests the draw for this user and game; ProcessDrawBalance writes its number and time
        /// to the win labels.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            string fullUrl = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(fullUrl, ProcessDrawBalance));
        }

        /// <summary>
        /// Expects data to be a JSON object; if it is missing or not an object, reading from it
        /// throws, and the error is caught and logged.
        /// </summary>
        private void ProcessDrawBalance(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                bool success = parsed["success"]?.ToObject<bool>() ?? false;
                if (success)
                {
                    var data = parsed["data"] as JObject;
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
            catch (System.Exception e)
            {
                Debug.LogError("DrawBalance Parse Error: " + e.Message);
            }
        }

        /// <summary>
        /// Requests the win and play amounts held for this user and game, at startup and once per
        /// round in the 3 to 4 second window. No request is sent without a user_id.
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
        /// Reads the amounts before success is checked but stores them only on success, with
        /// missing values as 0. The first successful reply for this instance also triggers
        /// UIManager's previous-win check.
        /// </summary>
        private void ProcessTempWinAmount(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                bool success = parsed["success"]?.ToObject<bool>() ?? false;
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

        /// <summary>
        /// Returns the cached value from the last successful temp-win reply; no request is made.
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
        /// Sends a GET to the claim endpoint for this user and game. A successful reply refreshes
        /// the balance; otherwise the server message is logged.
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
                bool success = parsed["success"]?.ToObject<bool>() ?? false;
                string message = parsed["message"]?.ToString() ?? "No message provided.";

                if (success)
                {
                    Debug.Log("Claim Message: " + message);
                    PlayerData.Instance.SetPlayerBalance(isFinal: false);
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
        /// Refreshes the balance and the game history together; runs when either claim popup
        /// closes.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(isFinal: false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// Opens the detail popup before the request so it appears at once. A successful reply
        /// fills it and schedules DisableDetailPop after 2 seconds.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string fullUrl = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
            StartCoroutine(GetRequest(fullUrl, ProcessTicketDetails));
        }

        private void ProcessTicketDetails(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                bool success = parsed["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);
                    var data = parsed["data"];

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
                        m_GameId.text = m_gameId; // m_gameId is assigned in Inspector.
                    }

                    if (m_PlayedAmount != null)
                    {
                        m_PlayedAmount.text = playPoints;
                    }

                    if (m_WonAmount != null)
                    {
                        m_WonAmount.text = winPoints;
                    }

                    if (m_ResultAmount != null)
                    {
                        m_ResultAmount.text = drawNo;
                    }
                    // Invoke finds the method by its name string, so renaming DisableDetailPop
                    // would stop the popup from closing, with no compile error.
                    Invoke("DisableDetailPop", 2.0f);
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

        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        /// <summary>
        /// Starts the polling loop at most once per component; this class never clears the handle.
        /// </summary>
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
            {
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
            }
        }
        
        /// <summary>
        /// Polls in a loop, rereading user_id each time. Each check waits for its request to finish
        /// and then two more seconds, so checks never overlap. If the server returns a non-empty
        /// device id different from this device's, the already-logged-in popup opens and the Login
        /// scene loads two seconds later. A missing or empty server id is ignored.
        /// </summary>
        IEnumerator DeviceIdCheckerLoop()
        {
            while (true)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string checkUrl = m_BaseUrl + m_CheckDeviceIdUrl + userId;
        
                yield return StartCoroutine(GetRequest(checkUrl, (response) =>
                {
                    try
                    {
                        JObject responseObj = JObject.Parse(response);
                        bool status = responseObj["status"]?.ToObject<bool>() ?? false;
                        string serverDeviceId = responseObj["deviceId"]?.ToString() ?? "";
        
                        if (!string.IsNullOrEmpty(serverDeviceId))
                        {
                            if (serverDeviceId != localDeviceId)
                            {
                                StartCoroutine(ShowPopupAndRedirect());
                            }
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
        /// Shows the popup if one is assigned, waits two seconds of scaled time, then loads the
        /// scene named Login.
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
        /// Shows the loader and asks for the bets this user has already placed in the current game;
        /// both ids are required, or nothing is sent.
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

            string fullUrl = m_BaseUrl + string.Format(m_PreviousBetsUrl, userId, gameId);
            StartCoroutine(GetRequest(fullUrl, ProcessPreviousBets));
        }

        /// <summary>
        /// One horse number with the summed quantity already bet on it; these are passed to
        /// BetManager.
        /// </summary>
        [System.Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty; // Match your API spelling
        }

        /// <summary>
        /// An empty list re-enables the bet buttons and stops; any entries disable them. Entries
        /// with an empty drawno or a quantity of zero are dropped. BetManager then adds the
        /// previous bets and rebuilds them from the list.
        /// </summary>
        private void ProcessPreviousBets(string json)
        {
            try
            {
                var parsed = JObject.Parse(json);
                bool success = parsed["success"]?.ToObject<bool>() ?? false;

                if (success)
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
                        else
                        {
                            UIManager.Instance.SetButtonInteractable(false);
                        }
                        List<PreviousBetData> prevBets = new List<PreviousBetData>();

                        foreach (var item in dataArray)
                        {
                            string drawNo = item["drawno"]?.ToString();
                            int qty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && qty > 0)
                            {
                                prevBets.Add(new PreviousBetData
                                {
                                    drawno = drawNo,
                                    sumDrawQty = qty,
                                });

                                Debug.LogError($"DrawNo: {drawNo} | Qty: {qty}");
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
            catch (System.Exception e)
            {
                Debug.LogError("❌ Error parsing previous bets: " + e.Message);
            }
        }

        /// <summary>
        /// Shared POST helper. The body is sent as UTF-8 bytes with a JSON content type, and the
        /// reply is buffered so its text can be read. As with GetRequest, the callback runs only on
        /// success and failures are only logged.
        /// </summary>
        private IEnumerator PostRequest(string url, string jsonBody, System.Action<string> callback)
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
