/*
 * Runs a timed card-draw round against an HTTP backend. It fetches a server countdown and runs it
 * locally every frame. At set remaining times it locks betting and fetches the winning card, and
 * at zero it spins the wheel. Every request goes through the GetRequest or PostRequest coroutines,
 * which call the given handler only on a successful response; each handler parses JSON and writes
 * into UIManager, BetManager, GameHistoryHandler, PlayerData or the barcode generator. StartGame
 * fires the opening fetches together, and their responses can arrive in any order. Bets, claims,
 * ticket lookups and printing start from UI calls, while a repeating loop compares the server's
 * device id with this device's and sends the player to the Login scene on mismatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

namespace LuckyCards16
{
    /// <summary>
    /// Single scene-wide instance reached through Instance; Awake destroys any later copy before it
    /// does any setup.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake; only its baseUrl is read.
        /// </summary>
        ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every request URL. Awake overwrites the Inspector value with the config's
        /// baseUrl when the config loads.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Seconds left in the round, recomputed each frame by SyncedCountdown and clamped at zero.
        /// </summary>
        public float currentTime;
        public Image timerFillerImage;
        /// <summary>
        /// Length of a full round in seconds, taken from the timer response's totalTimer. The
        /// countdown restarts from it at zero, and the filler image is scaled by it.
        /// </summary>
        private float maxTime;
        public TextMeshProUGUI m_NextDrawTimeText;
        /// <summary>
        /// The endpoint paths below are appended to m_BaseUrl. Those ending in '=' have an id
        /// concatenated directly after them.
        /// </summary>
        private string m_Timer = "/api/app/gettimer?gameId=";
        private string m_CreateBet = "/api/app/createbet";
        private string m_Balance = "/api/app/getBalance?id=";
        /// <summary>
        /// Here {0} is the admin id and {1} the game id, the reverse of m_WinResult, so the
        /// arguments to string.Format must follow each string's own order.
        /// </summary>
        private string m_LastResultsWithGameId = "/api/app/lastresults?adminId={0}&gameId={1}&limit=10";
        private string m_WinResult = "/api/app/winresult?gameId={0}&adminId={1}";
        private string m_DrawTime = "/api/app/nextdraw?gameId=";
        public TextMeshProUGUI m_GameIdText;
        /// <summary>
        /// Game id sent with most requests and shown in m_GameIdText at Start.
        /// FetchLastDrawResults, FetchWinResult and FetchPreviousBets stop without a request when
        /// it is empty.
        /// </summary>
        public string m_gameId;
        private string m_ClaimUrl = "/api/app/claim";
        /// <summary>
        /// Shown by ShowWinClaimPopup with the server's message and hidden two seconds later.
        /// </summary>
        [Header("Claim")]
        public GameObject winClaimPopup;
        public TextMeshProUGUI winClaimMessageText;

        [Header("No Win Claim Popup")]
        public GameObject noWinPopup;
        public TextMeshProUGUI noWinMessageText;

        /// <summary>
        /// {0} is the user id and {1} the game id.
        /// </summary>
        private string m_PreviousBetsUrl = "/api/app/previousbets?userId={0}&gameId={1}";
        /// <summary>
        /// The user id goes right after 'id=', then '&amp;gameId=' and the game id are appended by
        /// FetchTempWinAmount.
        /// </summary>
        private string m_TempWinAmountUrl = "/api/app/tempwinamount?id=";
        private string m_ClaimTempAmountUrl = "/api/app/claimtempamount?id=";


        /// <summary>
        /// Filled by ProcessTicketDetails; a successful fill schedules the popup to close two
        /// seconds later.
        /// </summary>
        [Header("Ticket Details")]
        public GameObject m_PopUp;
        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public Image cardNameImage;
        public Image cardTypeImage;
        public GameObject Loader;

        /// <summary>
        /// The Inspector value is replaced in Awake: false on mobile, true otherwise.
        /// </summary>
        [Header("Printer")]
        public bool isPrinterEnabled;

        private string m_CheckDeviceIdUrl = "/api/app/checkdeviceid?userId=";
        /// <summary>
        /// {0} is the user id and {1} the game id.
        /// </summary>
        private string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";

        /// <summary>
        /// One card code and its summed quantity from the previous-bets response, passed as a list
        /// to BetManager.RebuildPreviousBets.
        /// </summary>
        [Serializable]
        public class PreviousBetData
        {
            public string drawno;
            public int sumDrawQty;
        }

        /// <summary>
        /// Handle of the running SyncedCountdown, kept so that a new timer response or an app
        /// resume can stop it before starting another.
        /// </summary>
        private Coroutine timerCoroutine;
        /// <summary>
        /// Set once the countdown reaches 11 seconds, so the bet lock in UpdateTimerUI runs once
        /// per round; cleared near the start of the next round.
        /// </summary>
        private bool noMoreBetsCalled = false;
        /// <summary>
        /// Set by the first Awake; other scripts reach this component through it.
        /// </summary>
        public static ApiHandler Instance { get; private set; }
        [HideInInspector] public float playerBalance;

        /// <summary>
        /// Remaining seconds the server reported when the timer response arrived, or maxTime after
        /// each restart at zero.
        /// </summary>
        private float serverStartTime;
        /// <summary>
        /// Time.realtimeSinceStartup captured together with serverStartTime. The time elapsed since
        /// then is subtracted from serverStartTime, and this clock is not scaled by Time.timeScale.
        /// </summary>
        private float localStartTimestamp;
        /// <summary>
        /// Set true when a timer response parses; SyncedCountdown keeps looping while it stays
        /// true.
        /// </summary>
        private bool timerRunning = false;

        /// <summary>
        /// Shape JsonUtility reads from the timer endpoint. Field names must match the JSON keys
        /// exactly, and time arrives as a string that ProcessTimeResponse parses.
        /// </summary>
        [Serializable]
        private class TimeApiResponse
        {
            public string time, gameId, type;
            public float totalTimer;
        }

        /// <summary>
        /// Last win and play amounts from the temp-win endpoint. Other scripts read them through
        /// GetWinAmountValue and GetPlayAmountValue.
        /// </summary>
        private float m_winAmount;
        private float m_playAmount;

        /// <summary>
        /// Limits the win-result fetch to one per round in the 3 to 4 second window; it is reset
        /// together with noMoreBetsCalled.
        /// </summary>
        private bool hasFetchedWinResult = false;

        /// <summary>
        /// Only the first instance sets Instance, loads the config and reads the device id. Any
        /// later instance destroys its own GameObject and returns before the printer flag is set.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // Loaded by the asset name 'ApiConfig' from a Resources folder. If it is absent,
                // m_BaseUrl keeps its Inspector value and every URL is built from that.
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
                // The duplicate removes itself and stops here, leaving Instance pointing at the
                // first one.
                Destroy(gameObject);
                return;
            }

            // Mobile devices never print. isPrinterEnabled decides whether CreateBet and reprints
            // print tickets, and whether StartGame restores previous bets.
            if (DeviceCheck.Instance.GetIsMobile())
            {
                this.isPrinterEnabled = false;
            }
            else
            {
                this.isPrinterEnabled = true;
            }
        }

        /// <summary>
        /// Hides every popup before StartGame, so none stays visible from the scene setup.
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
        /// On pause, the player's pending bets are cleared. On resume, the shown card is hidden,
        /// the countdown coroutine is stopped and StartGame refetches everything, so the timer
        /// restarts from the server's value.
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
                UIManager.Instance.roulette.m_CardName.gameObject.SetActive(false);
                UIManager.Instance.roulette.m_CardType.gameObject.SetActive(false);

                // Stopped before StartGame, so the old countdown does not keep ticking until the
                // new timer response replaces it.
                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);

                StartGame();
            }
        }

        /// <summary>
        /// Fires the opening requests without waiting on any of them; each completes on its own
        /// coroutine. The device check loop starts only once, even when StartGame runs again on
        /// resume. Both branches fetch the temp win amount; previous bets are restored only when
        /// printing is off.
        /// </summary>
        public void StartGame()
        {
            PlayerData.Instance.SetPlayerBalance();
            // The only place this class hides the loader again is GetUserPointsBalance, on a
            // successful balance response.
            this.Loader.SetActive(true);
            FetchNextDrawTime();
            FetchLastDrawResults();
            GetTimer();
            StartDeviceCheckLoop();
            if (!this.isPrinterEnabled)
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
        /// The game id is appended directly after 'gameId='; ProcessTimeResponse handles the reply.
        /// </summary>
        public void GetTimer()
        {
            string timerUrl = m_BaseUrl + m_Timer + m_gameId;
            StartCoroutine(GetRequest(timerUrl, ProcessTimeResponse));
        }

        /// <summary>
        /// Parses time with the invariant culture, so a decimal point reads the same on any device
        /// locale; for example '42.5' gives 42.5 seconds left. maxTime is set before the parse, so
        /// a bad time still updates the round length. A response with no time, or one that does not
        /// parse, leaves any running countdown as it is.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    maxTime = response.totalTimer;
                    Debug.LogError("Total Timer " + response.totalTimer + " MaxTime : " + maxTime);
                    if (float.TryParse(response.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsedTime))
                    {
                        serverStartTime = parsedTime;
                        localStartTimestamp = Time.realtimeSinceStartup;
                        timerRunning = true;

                        // Any running countdown is stopped first, so two coroutines never tick the
                        // same timer.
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
        /// Each frame computes remaining = serverStartTime - (now - localStartTimestamp), so the
        /// frame rate does not make the timer drift. For example, if the server reports 45 and 10.3
        /// seconds pass, 34.7 remains and shows as '35'. At zero, HandleZeroTime runs and the base
        /// resets to maxTime from that moment, so the next round counts down locally without
        /// another timer request.
        /// </summary>
        private IEnumerator SyncedCountdown()
        {
            while (timerRunning)
            {
                float localElapsed = Time.realtimeSinceStartup - localStartTimestamp;
                currentTime = Mathf.Max(0, serverStartTime - localElapsed);

                UpdateTimerUI(currentTime);

                if (currentTime <= 0)
                {
                    Debug.Log("🕛 Timer reached ZERO - restarting from 60");
                    HandleZeroTime();

                    // Restart timer logic
                    serverStartTime = maxTime;
                    localStartTimestamp = Time.realtimeSinceStartup;
                }

                yield return null;
            }

            Debug.Log("⛔ SyncedCountdown stopped");
        }

        /// <summary>
        /// Called every frame with the remaining seconds. Besides the text and the filler, it
        /// triggers round events by time window, and each event is guarded by a flag so it runs
        /// once per round.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // The '0' format rounds to a whole number, and the text is assigned only when it
                // changes. When the value is 0 and the text already reads '0', it is set to '60'
                // instead.
                string formattedTime = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != formattedTime)
                {
                    UIManager.Instance.m_TimerText.text = formattedTime;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "60";
                }
            }

            // At 11 seconds or less, betting locks: pending bets are cleared, the bet buttons and
            // ticket cancel are disabled, and the claim glow stops. With maxTime 60, this fires
            // once near 11 and stays off until the next round's reset.
            if (time <= 11f && !noMoreBetsCalled)
            {
                print("No Autoo Called");
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
                noMoreBetsCalled = true;
                UIManager.Instance.StopGlowHomeClaim();
            }

            // Fetches the winning card and the temp win amount while more than 3 and at most 4
            // seconds remain, before the wheel spins at zero. The one-second window is caught only
            // if a frame lands inside it, and the flag keeps it to one request per round.
            if (time > 3f && time <= 4f && !hasFetchedWinResult)
            {
                FetchWinResult();
                FetchTempWinAmount();
                hasFetchedWinResult = true;
            }

            // Both flags reset while the time is within one second of maxTime, which happens right
            // after the restart at zero; with maxTime 60 that is from 60 down to 59.
            if (time >= maxTime - 1f)
            {
                noMoreBetsCalled = false;
                hasFetchedWinResult = false;
            }

            if (timerFillerImage != null)
            {
                // The fill grows as time runs out. With maxTime 60 and 45 seconds left it is
                // (60-45)/60 = 0.25, clamped to the range 0 to 1.
                float fillPercent = Mathf.Clamp01((maxTime - time) / maxTime);
                timerFillerImage.fillAmount = fillPercent;
            }
        }

        /// <summary>
        /// Spins the wheel and requests the next draw time. It does nothing when UIManager is
        /// missing.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                // currentTime is 0 here, so the text shows '0' as the spin starts.
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
                FetchNextDrawTime();
            }
        }

        /// <summary>
        /// Runs a GET and passes the body text to the callback only on success. On failure it logs
        /// the URL and the error, and the callback never runs, so handlers are not told of
        /// failures. The using block disposes the request.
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
                    Debug.Log("Url : "+url);
                    Debug.LogError("GET Error: " + request.error);
                }
            }
        }

        /// <summary>
        /// Needs admin_id from PlayerPrefs and the game id; if either is missing, no request is
        /// made.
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

            // For example, admin 'a1' and game 'g2' give
            // '/api/app/lastresults?adminId=a1&gameId=g2&limit=10' after the base URL.
            string fullUrl = m_BaseUrl + string.Format(m_LastResultsWithGameId, adminId, gameId);
            StartCoroutine(GetRequest(fullUrl, ProcessGameHistory));
        }
        /// <summary>
        /// One past draw as JsonUtility reads it from the last-results response. drawno carries the
        /// card name followed by a single suit character.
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
        /// Wrapper matching the response root; data must be a JSON array for JsonUtility to fill
        /// the list.
        /// </summary>
        [Serializable]
        public class DrawResultResponse
        {
            public bool success;
            public List<DrawResult> data;
        }
        /// <summary>
        /// Rebuilds the history panel. The list is cleared, data[0] becomes the special card and
        /// sets the wheel angle, and every later entry is added as a plain history item. Entries
        /// whose drawno is shorter than two characters are skipped. An empty or unsuccessful
        /// response leaves the existing history untouched.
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
                    //Add First Special back
                    DrawResult firstItem = response.data[0];
                    if (!string.IsNullOrEmpty(firstItem.drawno) && firstItem.drawno.Length >= 2)
                    {
                        // Splits drawno: all but the last character is the card name and the last
                        // character is the suit, so 'KH' gives 'K' and 'H'.
                        string cardName = firstItem.drawno.Substring(0, firstItem.drawno.Length - 1);
                        string cardType = firstItem.drawno[^1].ToString();
                        string timeopen = firstItem.timeopen;
                        string timeclose = firstItem.timeclose;
                        int boosterValue = firstItem.booster;

                        // Combine time open and close
                        string drawTime = timeopen + " " + timeclose;

                        // Load booster sprite
                        Sprite boosterSprite = null;

                        // Booster sprites are indexed from booster 2: booster 2 uses index 0 and
                        // booster 3 uses index 1. Values of 1 or less, or ones past the end of the
                        // list, leave the sprite null.
                        if (boosterValue > 1 && boosterValue - 2 < GameHistoryHandler.Instance.boosterSprites.Count)
                        {
                            boosterSprite = GameHistoryHandler.Instance.boosterSprites[boosterValue-2];
                        }

                        // Instantiate special card with sprites
                        if (UIManager.Instance != null && UIManager.Instance.m_SpecialHistoryPrefab != null)
                        {
                            Transform parent = GameHistoryHandler.Instance.m_HistoryBaseParent;
                            HistoryBase_Special specialCard = Instantiate(UIManager.Instance.m_SpecialHistoryPrefab, parent);

                            specialCard.SetSpecialCard(cardName, cardType, drawTime, boosterValue, boosterSprite);
                        }
                        // Turns the wheel to the first entry's card and suit, using the same split
                        // as above.
                        Roulette roulette = UIManager.Instance?.roulette;
                        if (roulette != null)
                        {
                            string outterStop = firstItem.drawno.Substring(0, firstItem.drawno.Length - 1);
                            string innerStop = firstItem.drawno[^1].ToString();
                            roulette.SetWheelAngle(outterStop, innerStop);
                        }
                    }
                    //Add History back
                    for (int i = 1; i < response.data.Count; i++)
                    {
                        DrawResult item = response.data[i];
                        if (!string.IsNullOrEmpty(item.drawno) && item.drawno.Length >= 2)
                        {
                            string cardName = item.drawno.Substring(0, item.drawno.Length - 1);
                            string cardType = item.drawno[^1].ToString();
                            string timeopen = item.timeopen;
                            string timeclose = item.timeclose;
                            int booster = item.booster;

                            GameHistoryHandler.Instance.AddHistoryItem(cardName, cardType, timeopen, timeclose, booster);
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
        /// One card's bet line inside CreateBetBody. drawtotal is later truncated to int for the
        /// ticket.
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
        /// Request body for createbet. JsonUtility serializes it, so the field names become the
        /// JSON keys exactly as written.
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
        /// Posts the bet with the user and admin ids from PlayerPrefs. On success, and only when
        /// printing is enabled, it takes the ticket id to start printing and fills the ticket's
        /// per-card totals from the bet just sent, not from the server's reply. When printing is
        /// off, the response is only logged.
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

            // JsonUtility writes the nested draws list because SimpleDraw is marked Serializable.
            string jsonBody = JsonUtility.ToJson(body);
            string fullUrl = m_BaseUrl + m_CreateBet;
            Debug.LogError("CreateBet POST URL: " + fullUrl + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(fullUrl, jsonBody, response =>
            {
                Debug.Log("CreateBet Response: " + response);
                if (!isPrinterEnabled)
                {
                    return;
                }
                try
                {
                    // The CreateBet reply carries ticketData as an object holding ticketid.
                    JObject parsedResponse = JObject.Parse(response);
                    string ticketid = parsedResponse["ticketData"]?["ticketid"]?.ToString();
                    string playPoints = parsedResponse["ticketData"]?["playpoints"]?.ToString();

                    if (!string.IsNullOrEmpty(ticketid))
                    {
                        Debug.Log("🎟️ Ticket ID: " + ticketid);
                        UIManager.Instance.barcodeGenerator.barcodeText = ticketid;
                        string userId = PlayerPrefs.GetString("user_id");
                        // Printing runs on its own coroutine, so it is still waiting on the print
                        // request while the lines below fill in the card totals that PrintTicket
                        // will use.
                        StartCoroutine(FetchAndPrintTicketDetails(ticketid, userId));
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

                // The draws are read back from the JSON that was sent. A parse failure above still
                // reaches this point.
                CreateBetBody betData = JsonUtility.FromJson<CreateBetBody>(jsonBody);
                BarcodeGenerator ticketManager = UIManager.Instance.barcodeGenerator;
                // Cleared first, so cards missing from this bet do not carry totals left over from
                // an earlier ticket.
                ticketManager.ResetCardPoints();

                foreach (var draw in betData.draws)
                {
                    // The cast to int truncates, so 12.7 becomes 12. Codes other than the sixteen
                    // listed are ignored.
                    float value = draw.drawtotal;
                    switch (draw.drawno)
                    {
                        case "JH": ticketManager.JH = (int)value; break;
                        case "JS": ticketManager.JS = (int)value; break;
                        case "JD": ticketManager.JD = (int)value; break;
                        case "JC": ticketManager.JC = (int)value; break;
                        case "QH": ticketManager.QH = (int)value; break;
                        case "QS": ticketManager.QS = (int)value; break;
                        case "QD": ticketManager.QD = (int)value; break;
                        case "QC": ticketManager.QC = (int)value; break;
                        case "KH": ticketManager.KH = (int)value; break;
                        case "KS": ticketManager.KS = (int)value; break;
                        case "KD": ticketManager.KD = (int)value; break;
                        case "KC": ticketManager.KC = (int)value; break;
                        case "AH": ticketManager.AH = (int)value; break;
                        case "AS": ticketManager.AS = (int)value; break;
                        case "AD": ticketManager.AD = (int)value; break;
                        case "AC": ticketManager.AC = (int)value; break;
                    }
                }

                ticketManager.UpdateTicketItems();
            }));
        }

        /// <summary>
        /// Fetches print details for a new ticket; ticketData is read as an array and only its
        /// first element is used. CreateBet passes the user_id value as the second argument, and it
        /// becomes the 'id' query parameter. Request failures and unsuccessful responses print
        /// nothing.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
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
                JObject response = JObject.Parse(request.downloadHandler.text);
                // A missing success field is treated as failure.
                if (response["success"]?.ToObject<bool>() == true)
                {
                    JToken ticketData = response["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playPoints = ticketData["playpoints"]?.ToString();

                        Debug.Log("✅ Ticket Details:\n🎯 Play Points: " + playPoints + "\n🕒 Draw Time: " + drawTime + "\n🕘 Ticket Time: " + ticketTime);
                        if (this.isPrinterEnabled)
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
        /// Does nothing when printing is disabled or when either id is empty.
        /// </summary>
        public void OnReprintButtonClicked(string ticketId)
        {
            if (!this.isPrinterEnabled)
            {
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(ticketId) || string.IsNullOrEmpty(userId))
            {
                Debug.LogError("❌ Missing ticket ID or user ID.");
                return;
            }

            Debug.Log("🔄 Reprinting ticket: " + ticketId + " for user: " + userId);
            StartCoroutine(FetchAndPrintTicketDetailsForReprint(ticketId, userId));
        }

        /// <summary>
        /// Rebuilds a ticket from the server. Header fields come from ticketData[0] and per-card
        /// totals from drawData, then the ticket prints. Unlike FetchAndPrintTicketDetails, the
        /// totals come from the response rather than from the bet just placed.
        /// </summary>
        private IEnumerator FetchAndPrintTicketDetailsForReprint(string ticketId, string userId)
        {
            string url = $"{m_BaseUrl}/api/app/printticket?ticketid={ticketId}&id={userId}";
            Debug.LogError(url);
             // The barcode text is set before the request, so it changes even if the fetch fails.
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
                if (response["success"]?.ToObject<bool>() == true)
                {
                    JToken ticketData = response["ticketData"]?[0];
                    if (ticketData != null)
                    {
                        string drawTime = ticketData["drawtime"]?.ToString();
                        string ticketTime = ticketData["ticketTime"]?.ToString();
                        string playPoints = ticketData["playpoints"]?.ToString();

                        UIManager.Instance.barcodeGenerator.totalPoint = playPoints;
                        UIManager.Instance.barcodeGenerator.ticketTime = ticketTime;
                        UIManager.Instance.barcodeGenerator.drawTime = drawTime;
                    }

                    // Parse drawData list
                    JToken drawDataToken = response["drawData"];
                    // Totals are reset only when drawData has entries; with no drawData, the
                    // generator keeps whatever totals it already held.
                    if (drawDataToken != null && drawDataToken.HasValues)
                    {
                        UIManager.Instance.barcodeGenerator.ResetCardPoints();
                        foreach (var drawEntry in drawDataToken)
                        {
                            string drawNo = drawEntry["drawno"]?.ToString();
                            // A missing drawtotal counts as 0, and totals of zero or less are
                            // skipped, so those cards keep their reset value.
                            int drawTotal = drawEntry["drawtotal"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawNo) && drawTotal > 0)
                            {
                                Debug.Log($"Draw Item: {drawNo} = {drawTotal}");

                                switch (drawNo)
                                {
                                    case "JH": UIManager.Instance.barcodeGenerator.JH = drawTotal; break;
                                    case "JS": UIManager.Instance.barcodeGenerator.JS = drawTotal; break;
                                    case "JD": UIManager.Instance.barcodeGenerator.JD = drawTotal; break;
                                    case "JC": UIManager.Instance.barcodeGenerator.JC = drawTotal; break;
                                    case "QH": UIManager.Instance.barcodeGenerator.QH = drawTotal; break;
                                    case "QS": UIManager.Instance.barcodeGenerator.QS = drawTotal; break;
                                    case "QD": UIManager.Instance.barcodeGenerator.QD = drawTotal; break;
                                    case "QC": UIManager.Instance.barcodeGenerator.QC = drawTotal; break;
                                    case "KH": UIManager.Instance.barcodeGenerator.KH = drawTotal; break;
                                    case "KS": UIManager.Instance.barcodeGenerator.KS = drawTotal; break;
                                    case "KD": UIManager.Instance.barcodeGenerator.KD = drawTotal; break;
                                    case "KC": UIManager.Instance.barcodeGenerator.KC = drawTotal; break;
                                    case "AH": UIManager.Instance.barcodeGenerator.AH = drawTotal; break;
                                    case "AS": UIManager.Instance.barcodeGenerator.AS = drawTotal; break;
                                    case "AD": UIManager.Instance.barcodeGenerator.AD = drawTotal; break;
                                    case "AC": UIManager.Instance.barcodeGenerator.AC = drawTotal; break;
                                    default:
                                        Debug.LogWarning("⚠️ Unknown drawno received: " + drawNo);
                                        break;
                                }
                            }
                        }

                        // Update UI if needed
                        UIManager.Instance.barcodeGenerator.UpdateTicketItems();
                    }

                    // Prints whenever success is true, even if ticketData or drawData were absent.
                    if(this.isPrinterEnabled)
                    UIManager.Instance.barcodeGenerator.PrintTicket();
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
        /// Called from UpdateTimerUI in the 3 to 4 second window. Its format string takes the game
        /// id first and the admin id second.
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
        /// Reads the first entry of data and gives its card name, suit and booster to the roulette
        /// as its stop values. This happens in the seconds before HandleZeroTime calls RotateWheel.
        /// If the response has not arrived by then, the roulette still holds its previous values.
        /// The booster is passed on as a string and is null when absent.
        /// </summary>
        private void ProcessWinResult(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                JArray dataArray = root["data"] as JArray;
                Debug.LogError("Win Result JSON: " + json);
                if (dataArray != null && dataArray.Count > 0)
                {
                    string drawno = dataArray[0]["drawno"]?.ToString();
                    string boosterValue = dataArray[0]["booster"]?.ToString();

                    if (!string.IsNullOrEmpty(drawno) && drawno.Length >= 2)
                    {
                        // Same split as the history: 'AS' gives card name 'A' and suit 'S'.
                        string cardName = drawno.Substring(0, drawno.Length - 1);
                        string cardType = drawno[^1].ToString();
                        UIManager.Instance.roulette.OutterStop = cardName;
                        UIManager.Instance.roulette.InnerStop = cardType;
                        UIManager.Instance.roulette.m_BoosterValue = boosterValue;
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
        /// Called at startup and again at each zero by HandleZeroTime, so the label advances every
        /// round.
        /// </summary>
        public void FetchNextDrawTime()
        {
            string drawUrl = m_BaseUrl + m_DrawTime + m_gameId;
            StartCoroutine(GetRequest(drawUrl, ProcessNextDrawTime));
        }


        /// <summary>
        /// A missing open or close value becomes an empty string, so the other value still shows,
        /// with the joining space kept.
        /// </summary>
        private void ProcessNextDrawTime(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                JArray dataArray = root["data"] as JArray;

                if (dataArray != null && dataArray.Count > 0)
                {
                    string timeOpen = dataArray[0]["timeopen"]?.ToString() ?? "";
                    string timeClose = dataArray[0]["timeclose"]?.ToString() ?? "";

                    // Combine both time strings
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing next draw JSON: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads user_id from PlayerPrefs at call time; the balance reaches the caller through the
        /// callback.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// Unlike GetRequest, this reports failure: the callback gets 0 when the request fails. A
        /// missing or non-numeric balance field also gives 0. The loader is hidden only on success.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var json = JObject.Parse(request.downloadHandler.text);
                string balanceStr = json["balance"]?.ToString() ?? "0";
                float balance = float.TryParse(balanceStr, out float parsed) ? parsed : 0f;
                onBalanceReceived?.Invoke(balance);
                this.Loader.SetActive(false);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }

        /// <summary>
        /// Serialized with JsonConvert as {"ticketid": ..., "id": ...}, where id carries the user
        /// id.
        /// </summary>
        [Serializable]
        public class ClaimBody
        {
            public string ticketid;
            public string id;
        }

        /// <summary>
        /// An empty ticket id or a missing login shows the no-win popup and sends no request. When
        /// a reply arrives, success true shows the win popup with the server's message, and
        /// anything else shows the no-win popup. In both cases the balance is refreshed and the bet
        /// and win totals reset to '0'. A failed POST shows nothing, because PostRequest only logs
        /// it.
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

            ClaimBody claimBody = new ClaimBody
            {
                ticketid = ticketid,
                id = userId
            };

            string jsonBody = JsonConvert.SerializeObject(claimBody);
            Debug.Log("📝 Claim JSON Body: " + jsonBody);

            string fullUrl = m_BaseUrl + m_ClaimUrl;
            StartCoroutine(PostRequest(fullUrl, jsonBody, response =>
            {
                try
                {
                    JObject json = JObject.Parse(response);
                    string message = json["message"]?.ToString() ?? "Unknown response.";

                    if (json["success"]?.ToObject<bool>() == true)
                    {
                        //Win Popup
                        ShowWinClaimPopup(message);
                    }
                    else
                    {
                        //Lose Popup
                        ShowNoWinPopup(message);
                    }
                    PlayerData.Instance.SetPlayerBalance();
                    UIManager.Instance.m_TotalBetPlaced.text = "0".ToString();
                    UIManager.Instance.m_TotalWinAmount.text = "0".ToString();
                }
                catch (Exception ex)
                {
                    Debug.LogError("❌ Claim response parsing failed: " + ex.Message);
                    ShowNoWinPopup("Failed to process response.");
                }
            }));
        }

        /// <summary>
        /// Invoke finds the hide method by its string name, so renaming HideWinPopup stops the
        /// popup from closing without any compile error.
        /// </summary>
        private void ShowWinClaimPopup(string message)
        {
            winClaimMessageText.text = message;
            winClaimPopup.SetActive(true);
            Invoke("HideWinPopup", 2f);
        }

        /// <summary>
        /// Same string-based Invoke as the win popup; the name must match HideNoWinPopup.
        /// </summary>
        private void ShowNoWinPopup(string message)
        {
            noWinMessageText.text = message;
            noWinPopup.SetActive(true);
            Invoke("HideNoWinPopup", 2f);
        }

        /// <summary>
        /// Closing the popup also refreshes the balance and the info panel's game history, so the
        /// claim's effect shows once the popup is gone.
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
        /// No check for empty ids here; the request is sent exactly as formatted.
        /// </summary>
        public void FetchDrawBalance()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string gameId = m_gameId;

            string fullUrl = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
            StartCoroutine(GetRequest(fullUrl, ProcessDrawBalance));
        }

        /// <summary>
        /// Expects data to be an object, not an array. If it is missing, the indexer throws and the
        /// catch logs the error.
        /// </summary>
        private void ProcessDrawBalance(string json)
        {
            try
            {
                JObject balanceResponse = JObject.Parse(json);

                if (balanceResponse["success"]?.ToObject<bool>() == true)
                {
                    JObject data = balanceResponse["data"] as JObject;

                    string timeopen = data["timeopen"]?.ToString();
                    string timeclose = data["timeclose"]?.ToString();
                    string drawno = data["drawno"]?.ToString();

                    Debug.Log($"Draw Balance -> TimeOpen: {timeopen}, TimeClose: {timeclose}, DrawNo: {drawno}");

                    if (UIManager.Instance.m_WinNumber != null)
                    {
                        UIManager.Instance.m_WinNumber.text = drawno;
                    }
                    UIManager.Instance.m_WinNumber.text = drawno;
                    if (UIManager.Instance.m_WinDrawTime != null)
                    {
                        UIManager.Instance.m_WinDrawTime.text = $"{timeopen} {timeclose}";
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("DrawBalance Parse Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Called at startup and again alongside the win-result fetch each round, so the stored
        /// amounts refresh before the draw.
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
        /// Missing fields default to false or 0. The amounts are stored only on success.
        /// UIManager.CheckPreviousWinnValue runs on the first successful response only, since
        /// nothing in this class clears isPrevChecked.
        /// </summary>
        private void ProcessTempWinAmount(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);

                bool success = response["success"]?.ToObject<bool>() ?? false;
                float winamount = response["winamount"]?.ToObject<float>() ?? 0f;
                float playamount = response["playamount"]?.ToObject<float>() ?? 0f;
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing temp win amount response: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the last stored value, which stays 0 until the first successful temp-win
        /// response.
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
        /// Uses a GET with the user id and game id in the query. The balance refreshes only when
        /// the server reports success.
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

                bool success = response["success"]?.ToObject<bool>() ?? false;
                string message = response["message"]?.ToString() ?? "No message provided.";

                if (success)
                {
                    Debug.Log("Claim Message: " + message);
                    PlayerData.Instance.SetPlayerBalance();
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
        /// Runs after either claim popup closes.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance();
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// The popup opens before the request is sent; only a successful response schedules it to
        /// close.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string gameId = m_gameId;

            string fullUrl = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(fullUrl, ProcessTicketDetails));
        }

        /// <summary>
        /// Fills the detail popup from data. The game id text shows this component's m_gameId, and
        /// the response's drawno only selects the card sprites.
        /// </summary>
        private void ProcessTicketDetails(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);

                if (root["success"]?.ToObject<bool>() == true)
                {
                    print("Ticket details fetched successfully: " + json);
                    // data must be present; if it is absent, indexing it throws and the catch logs
                    // the error.
                    JToken data = root["data"];

                    string fetchedTicketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string fetchedGameId = data["drawno"]?.ToString();
                    string boosterValue = data["booster"]?.ToString();
                    if (m_PopUp != null)
                    {
                        m_PopUp.SetActive(true);
                    }
                    if (m_ticketIdText != null)
                    {
                        m_ticketIdText.text = fetchedTicketId;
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

                    SetCardSprites(fetchedGameId);

                    // Also found by string name, so the method must stay named DisableDetailPop.
                    Invoke("DisableDetailPop", 2.0f); // disable the detail pop in 2 seconds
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

        /// <summary>
        /// Reads only the first two characters: the first picks the card name sprite (A, J, Q, K)
        /// and the second the suit sprite (S, H, D, C), so 'QD' sets Q and D. An unknown character
        /// logs a warning and leaves that image's previous sprite.
        /// </summary>
        private void SetCardSprites(string result)
        {
            // Ensure valid format
            if (string.IsNullOrEmpty(result) || result.Length < 2)
            {
                Debug.LogWarning("Invalid card result: " + result);
                return;
            }

            char cardChar = result[0];
            char suitChar = result[1];

            switch (cardChar)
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
                    Debug.LogWarning("Unsupported card name: " + cardChar);
                    break;
            }

            // Set card type
            switch (suitChar)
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
                    Debug.LogWarning("Unsupported card type: " + suitChar);
                    break;
            }
        }


        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        /// <summary>
        /// Shown when the server's device id differs from this device's.
        /// </summary>
        public GameObject UserAlreadyLoginPopup;
        /// <summary>
        /// Set in Awake from SystemInfo.deviceUniqueIdentifier and compared against the server's
        /// deviceId.
        /// </summary>
        private string localDeviceId;
        /// <summary>
        /// Limits CheckPreviousWinnValue to the first successful temp-win response.
        /// </summary>
        private bool isPrevChecked = false;
        /// <summary>
        /// Non-null once the loop has started, which stops StartDeviceCheckLoop from starting a
        /// second loop on resume.
        /// </summary>
        private Coroutine checkDeviceCoroutine;
        public void StartDeviceCheckLoop()
        {
            if (checkDeviceCoroutine == null)
                checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
        }
        /// <summary>
        /// Polls forever. Each pass waits for its request to finish and then two more seconds, so
        /// checks are spaced by 2 seconds plus the request time. An empty or missing server
        /// deviceId counts as no conflict; only a different non-empty id triggers the redirect.
        /// Request failures are only logged by GetRequest, and the loop continues.
        /// </summary>
        IEnumerator DeviceIdCheckerLoop()
        {
            while (true)
            {
                string userId = PlayerPrefs.GetString("user_id");
                string fullUrl = m_BaseUrl + m_CheckDeviceIdUrl + userId;

                yield return StartCoroutine(GetRequest(fullUrl, response =>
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

                // The wait applies after every check, whether or not it succeeded.
                yield return new WaitForSeconds(2f); // Wait 2 seconds before next check
            }
        }

        /// <summary>
        /// Leaves the popup up for two seconds, then loads the Login scene by name; a scene loaded
        /// by name has to be in the build settings.
        /// </summary>
        IEnumerator ShowPopupAndRedirect()
        {
            if (UserAlreadyLoginPopup != null)
                UserAlreadyLoginPopup.SetActive(true);

            yield return new WaitForSeconds(2f);

            UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
        }

        /// <summary>
        /// StartGame calls this only when printing is off.
        /// </summary>
        public void FetchPreviousBets()
        {
            this.Loader.SetActive(true);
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
        /// An empty list unlocks the bet buttons and stops. A non-empty list locks them and
        /// rebuilds the bets. Entries with no drawno or a quantity of 0 or less are dropped.
        /// AddPlayerPrevBet runs before RebuildPreviousBets receives the list, even if every entry
        /// was dropped.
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

                        foreach (JToken item in dataArray)
                        {
                            string drawno = item["drawno"]?.ToString();
                            int qty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

                            if (!string.IsNullOrEmpty(drawno) && qty > 0)
                            {
                                prevBets.Add(new PreviousBetData
                                {
                                    drawno = drawno,
                                    sumDrawQty = qty
                                });

                                Debug.LogError($"DrawNo: {drawno} | Qty: {qty}");
                            }
                        }

                        BetManager.Instance.AddPlayerPrevBet();
                        BetManager.Instance.RebuildPreviousBets(prevBets); // pass parsed bets to BetManager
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
        /// Sends jsonBody as UTF-8 bytes with a JSON content type and passes the reply text to the
        /// callback only on success. Failures are logged and the callback is skipped, so callers
        /// get no failure signal. The using block disposes the request after the callback returns.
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
    }
}
