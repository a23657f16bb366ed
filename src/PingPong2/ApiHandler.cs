/*
 * Runs one game's client side against a REST backend: it reads the round clock, places and claims
 * bets, prints tickets, and polls which device owns the login. The base address comes from an
 * ApiConfig resource, and the user and admin ids come from PlayerPrefs. StartGame starts a batch
 * of independent request coroutines whose responses can arrive in any order. Each response handler
 * writes its results into the UIManager, BetManager, PlayerData or GameHistoryHandler singletons.
 * The timer response starts a per-frame countdown that shows the time, locks betting near the end
 * of the round, fetches the winning number and spins the wheel when the round ends. Most requests
 * go through GetRequest or PostRequest, which call their parser only when the request succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace PingPong2{
 /// <summary>
 /// Singleton component: Awake keeps the first instance in Instance and destroys the game object of
 /// any later copy.
 /// </summary>
 public class ApiHandler : MonoBehaviour
 {
  public static ApiHandler Instance { get; private set; }
  /// <summary>
  /// Loaded from Resources at the path "ApiConfig"; only its baseUrl is read.
  /// </summary>
  private ApiConfig apiConfig;
  /// <summary>
  /// Prefix for every endpoint below; Awake overwrites it from ApiConfig when that asset loads,
  /// otherwise the inspector value stays.
  /// </summary>
  public string m_BaseUrl;
  /// <summary>
  /// Paths ending in "=" have an id appended directly; paths with {0} and {1} are string.Format
  /// templates whose argument order must match each call, e.g. m_WinResult takes gameId first and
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
  /// <summary>
  /// Seconds left in the current round, recomputed every frame by SyncedCountdown.
  /// </summary>
  public float currentTime;
  public Image timerFillerImage;
  /// <summary>
  /// Round length in seconds, replaced by totalTimer from the timer response. After the first round
  /// it seeds each new countdown, and it is the denominator of the timer fill.
  /// </summary>
  private float maxTime = 60f;
  public TextMeshProUGUI m_NextDrawTimeText;
  public TextMeshProUGUI m_GameIdText;
  /// <summary>
  /// Appended to most URLs; when empty, FetchLastDrawResults, FetchWinResult and FetchPreviousBets
  /// log and return without a request.
  /// </summary>
  public string m_gameId;
  private string m_DrawBalance = "/api/app/getdrawbalance?userId={0}&gameId={1}";
  [Header("Claim")]
  public TMP_InputField claimInputField;
  public Button claimButton;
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
  public TextMeshProUGUI m_Result;
  public GameObject Loader;
  /// <summary>
  /// Serialized with JsonConvert, so the claim body is {"ticketid":...,"id":...}.
  /// </summary>
  [Serializable]
  public class ClaimBody
  {
   public string ticketid;
   public string id;
  }

  [Header("Printer")]
  public bool isPrinterEnabled = false;

  private Coroutine timerCoroutine;
  /// <summary>
  /// Latch that keeps the lock-out at 11 s to one run per round; cleared when the time is back at
  /// 59 s or more.
  /// </summary>
  private bool noMoreBetsCalled = false;

  [HideInInspector]
  public float playerBalance;

  /// <summary>
  /// Seconds left at the moment localStartTimestamp was taken; the countdown is this value minus
  /// the real time elapsed since then.
  /// </summary>
  private float serverStartTime;
  private float localStartTimestamp;
  /// <summary>
  /// Set by the first parsed timer response; SyncedCountdown loops only while it is true.
  /// </summary>
  private bool timerRunning = false;
  private float m_winAmount;
  private float m_playAmount;
  /// <summary>
  /// Latch so the win result is requested once per round inside the 2–3 s window.
  /// </summary>
  private bool hasFetchedWinResult;
  /// <summary>
  /// Makes CheckPreviousWinnValue run only after the first successful temp-win response during this
  /// component's lifetime.
  /// </summary>
  private bool isPrevChecked;

  /// <summary>
  /// Parsed with JsonUtility, so missing fields stay at their defaults; time is a string parsed
  /// separately with invariant culture.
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
  /// Called from Start and again on resume. The balance refresh and the loader come first, then the
  /// requests run concurrently. Both branches fetch the temp win amount, but previous bets are
  /// restored only when printing is off. StartDeviceCheckLoop does nothing if the loop is already
  /// running.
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
  /// The duplicate branch returns before the printer flag is set, so only the surviving instance
  /// reads DeviceCheck; DeviceCheck.Instance must already exist at this point.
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
    // Compared on every poll with the deviceId the server stores for the user.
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
  /// Hides every popup before the first StartGame so none shows stale content; m_GameIdText shows
  /// the inspector game id.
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
  /// On pause, current bets are cleared without returning coins. On resume, the countdown is
  /// stopped and StartGame runs again, which re-syncs the timer with the server instead of trusting
  /// the time that passed while paused.
  /// </summary>
  private void OnApplicationPause(bool pause)
  {
   if (pause)
   {
    Debug.LogError("App paused. Disconnecting...");
    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
    return;
   }

   Debug.LogError("App resumed. Re-fetching timer...");
   // Stops the old countdown so two coroutines never write the timer at once; ProcessTimeResponse
   // stops it again if one was restarted.
   if (timerCoroutine != null)
    StopCoroutine(timerCoroutine);
   StartGame();
  }

  public void GetTimer()
  {
   // For example, base + "/api/app/gettimer?gameId=" + m_gameId; the response goes to
   // ProcessTimeResponse.
   string url = m_BaseUrl + m_Timer + m_gameId;
   StartCoroutine(GetRequest(url, ProcessTimeResponse));
  }

  void ProcessTimeResponse(string json)
  {
   try
   {
    var response = JsonUtility.FromJson<TimeApiResponse>(json);
    Debug.LogError("Timer API Raw Response: " + json);
    // A response with an empty time is ignored, so any running countdown continues unchanged.
    if (response != null && !string.IsNullOrEmpty(response.time))
    {
     // Set before time is parsed, so a new round length applies even when time fails to parse.
     maxTime = response.totalTimer;
     Debug.LogError("Total Timer " + response.totalTimer.ToString() + " MaxTime : " + maxTime.ToString());
     // Invariant culture makes "45.5" parse the same whatever the device's locale is.
     if (float.TryParse(response.time, NumberStyles.Float, CultureInfo.InvariantCulture, out float receivedTime))
     {
      serverStartTime = receivedTime;
      // realtimeSinceStartup ignores Time.timeScale, so slowing or pausing game time does not
      // shift the countdown.
      localStartTimestamp = Time.realtimeSinceStartup;
      timerRunning = true;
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
   catch (Exception e)
   {
    Debug.LogError("❌ JSON Parse Error: " + e.Message);
   }
  }

  /// <summary>
  /// Example: the server reports 45 at local time 100; at 130 currentTime is 15. At 145 it clamps
  /// to 0, HandleZeroTime runs, and the next round counts down from maxTime starting at that
  /// instant. The server is consulted again only when GetTimer runs.
  /// </summary>
  IEnumerator SyncedCountdown()
  {
   while (timerRunning)
   {
    float elapsed = Time.realtimeSinceStartup - localStartTimestamp;
    currentTime = Mathf.Max(0, serverStartTime - elapsed);

    UpdateTimerUI(currentTime);
    if (currentTime <= 0)
    {
     // Time is up, reset and continue
     Debug.Log("🕛 Timer reached ZERO - restarting from 60");
     HandleZeroTime();
     // Every round after the first starts at maxTime measured locally, not at a fresh server
     // value.
     serverStartTime = maxTime;
     localStartTimestamp = Time.realtimeSinceStartup; // Reset start timestamp
    }
    yield return null;
   }
   Debug.Log("⛔ SyncedCountdown stopped");
  }

  /// <summary>
  /// Runs every frame. It formats the clock and fires the round's one-shot events at fixed
  /// seconds-left thresholds. Example: 75.4 gives minutes 1 and seconds 15, shown as "01:15".
  /// </summary>
  void UpdateTimerUI(float time)
  {
   if (UIManager.Instance != null)
   {
    int minutes = Mathf.FloorToInt(time / 60);
    int seconds = Mathf.FloorToInt(time % 60);
    string formatted = string.Format("{0:00}:{1:00}", minutes, seconds);
    if (UIManager.Instance != null)
    {
     UIManager.Instance.m_TimerText.text = formatted;
    }
   }
   // At 11 s or less, bets are cleared without refund, bet buttons and ticket cancel are disabled,
   // and the home claim glow stops, once per round.
   if (time <= 11f && !noMoreBetsCalled)
   {
    print("No Autoo Called");
    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
    UIManager.Instance.SetButtonInteractable(false);
    UIManager.Instance.infoPanel.CancelTicketButton.interactable = false;
    noMoreBetsCalled = true;
    UIManager.Instance.StopGlowHomeClaim();
   }
   // A frame has to fall inside the one-second window (2, 3]. The latch prevents repeat calls, and
   // the temp win amount is refreshed at the same moment.
   if (time <= 3f && time > 2f && !hasFetchedWinResult)
   {
    FetchWinResult();
    hasFetchedWinResult = true;
    FetchTempWinAmount();
   }
   // Clears both latches near the start of a round, e.g. when a 60 s round restarts at 60.
   if (time >= 59f)
   {
    noMoreBetsCalled = false;
    hasFetchedWinResult = false;
   }
   if (timerFillerImage != null)
   {
    // Shows the fraction of the round already elapsed, e.g. maxTime 60 and time 15 give (60-15)/60
    // = 0.75.
    float fillAmount = Mathf.Clamp01((maxTime - time) / maxTime);
    timerFillerImage.fillAmount = fillAmount;
   }
  }

  /// <summary>
  /// Runs when the countdown hits zero. RotateWheel can use the targetIndex that ProcessWinResult
  /// set a few seconds earlier, and the next draw time label is then refreshed. Nothing happens
  /// without a UIManager.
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
  /// Shared GET helper. The callback receives the body only on success; failures are logged and the
  /// callback is skipped, so callers keep their previous state. The using block disposes the
  /// request after completion.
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

  public void FetchLastDrawResults()
  {
   // Both ids must be present, or no request is made and the history panel is left as it is.
   string admin_id = PlayerPrefs.GetString("admin_id");
   string game_id = m_gameId;
   if (string.IsNullOrEmpty(admin_id) || string.IsNullOrEmpty(game_id))
   {
    Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
    return;
   }

   // Formats to "/api/app/lastresults?adminId=<admin>&gameId=<game>&limit=10", so at most ten
   // results are requested.
   string formattedUrl = m_BaseUrl + string.Format(m_LastResultsWithGameId, admin_id, game_id);
   StartCoroutine(GetRequest(formattedUrl, ProcessGameHistory));
  }

  /// <summary>
  /// Field names mirror the JSON keys because JsonUtility maps by name; only drawno and booster are
  /// used here.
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

  void ProcessGameHistory(string json)
  {
   try
   {
    DrawResultResponse response = JsonUtility.FromJson<DrawResultResponse>(json);
    // History is cleared only when a successful, non-empty list arrives, so a failed or empty
    // response keeps the old entries visible.
    if (response != null && response.success && response.data != null && response.data.Count > 0)
    {
     GameHistoryHandler.Instance.ClearAllData();
     foreach (var result in response.data)
     {
      string drawNo = result.drawno;
      int booster = result.booster;
      GameHistoryHandler.Instance.AddHistoryItem(drawNo, booster);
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

  [Serializable]
  public class SimpleDraw
  {
   public string drawno;
   public float drawqty;
   public float drawtotal;
   public string label;
  }

  /// <summary>
  /// One bet submission: totalBet travels as a string, and draws holds one SimpleDraw per number
  /// bet on.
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
  /// Create a Bet Request Body And Server Request
  /// </summary>
  public void CreateBet(string totalBet, List<SimpleDraw> draws)
  {
   // The user and admin ids are read from PlayerPrefs at call time; an empty value is sent as it
   // is.
   CreateBetBody requestBody = new CreateBetBody
   {
    userId = PlayerPrefs.GetString("user_id"),
    adminId = PlayerPrefs.GetString("admin_id"),
    gameId = m_gameId,
    totalBet = totalBet,
    draws = draws
   };

   // JsonUtility serializes the List<SimpleDraw> as a JSON array of objects with drawno, drawqty,
   // drawtotal and label.
   string jsonBody = JsonUtility.ToJson(requestBody);
   string url = m_BaseUrl + m_CreateBet;
   Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

   StartCoroutine(PostRequest(url, jsonBody, response =>
   {
    Debug.Log("CreateBet Response: " + response);
    // Without printing, the response is only logged and the barcode generator is not touched.
    if (!isPrinterEnabled)
    {
     return;
    }

    try
    {
     var json = JObject.Parse(response);
     // The ticket id is read from ticketData.ticketid; the null-conditional steps give null rather
     // than throwing when either level is missing.
     string ticketId = json["ticketData"]?["ticketid"]?.ToString();
     if (!string.IsNullOrEmpty(ticketId))
     {
      Debug.Log("🎟️ Ticket ID: " + ticketId);
      UIManager.Instance.barcodeGenerator.barcodeText = ticketId;
      string userId = PlayerPrefs.GetString("user_id");
      // Passes the current user id; the coroutine then fetches print details and prints.
      StartCoroutine(FetchAndPrintTicketDetails(ticketId, userId));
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

    // Ticket numbers come from the draws passed in, not from the server reply, and this runs even
    // when the ticket id could not be read. Only drawno "1" to "12" are mapped, and drawtotal is
    // truncated by the cast, e.g. 12.9 becomes 12.
    var generator = UIManager.Instance.barcodeGenerator;
    generator.ResetNumbers();

    foreach (var bet in draws)
    {
     int value = (int)bet.drawtotal;

     switch (bet.drawno)
     {
      case "1": generator.Num1 = value; break;
      case "2": generator.Num2 = value; break;
      case "3": generator.Num3 = value; break;
      case "4": generator.Num4 = value; break;
      case "5": generator.Num5 = value; break;
      case "6": generator.Num6 = value; break;
      case "7": generator.Num7 = value; break;
      case "8": generator.Num8 = value; break;
      case "9": generator.Num9 = value; break;
      case "10": generator.Num10 = value; break;
      case "11": generator.Num11 = value; break;
      case "12": generator.Num12 = value; break;
     }
    }

    generator.UpdateTicketItems();
   }));
  }

  /// <summary>
  /// Completes the ticket started by CreateBet: it adds total points, ticket time and draw time
  /// from the server, then prints. The numbers were already set by the CreateBet callback, which
  /// may run before or after this response.
  /// </summary>
  IEnumerator FetchAndPrintTicketDetails(string ticketId, string adminId)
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
    JObject json = JObject.Parse(request.downloadHandler.text);
    // A missing success field counts as false.
    bool success = json["success"]?.ToObject<bool>() ?? false;
    if (success)
    {
     // ticketData is read as an array and only its first entry is used.
     JToken ticket = json["ticketData"]?[0];
     if (ticket != null)
     {
      string drawTime = ticket["drawtime"]?.ToString();
      string ticketTime = ticket["ticketTime"]?.ToString();
      string playPoints = ticket["playpoints"]?.ToString();

      Debug.Log($"✅ Ticket Details:\n🎯 Play Points: {playPoints}\n🕒 Draw Time: {drawTime}\n🕘 Ticket Time: {ticketTime}");
      if (isPrinterEnabled)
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
  /// Reprinting is possible only when printing is enabled and both the ticket id and the stored
  /// user id are present.
  /// </summary>
  public void OnReprintButtonClicked(string ticketId)
  {
   if (!isPrinterEnabled)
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
  /// Unlike the print after a bet, the numbers are rebuilt from the server's drawData, and
  /// barcodeText is set before the request so the reprint carries the requested ticket id.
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
    JObject json = JObject.Parse(request.downloadHandler.text);
    bool success = json["success"]?.ToObject<bool>() ?? false;

    if (success)
    {
     JToken ticket = json["ticketData"]?[0];
     if (ticket != null)
     {
      string drawTime = ticket["drawtime"]?.ToString();
      string ticketTime = ticket["ticketTime"]?.ToString();
      string playPoints = ticket["playpoints"]?.ToString();

      var generator = UIManager.Instance.barcodeGenerator;
      generator.totalPoint = playPoints;
      generator.ticketTime = ticketTime;
      generator.drawTime = drawTime;
     }

     // Reset Numbers
     UIManager.Instance.barcodeGenerator.ResetNumbers();
     // Numbers were reset first so values from an earlier ticket never print. Entries with an
     // empty drawno or a drawtotal of 0 or less are skipped, and unknown numbers are only logged.
     JToken drawData = json["drawData"];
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
         case "1":
          UIManager.Instance.barcodeGenerator.Num1 = drawTotal;
          break;
         case "2":
          UIManager.Instance.barcodeGenerator.Num2 = drawTotal;
          break;
         case "3":
          UIManager.Instance.barcodeGenerator.Num3 = drawTotal;
          break;
         case "4":
          UIManager.Instance.barcodeGenerator.Num4 = drawTotal;
          break;
         case "5":
          UIManager.Instance.barcodeGenerator.Num5 = drawTotal;
          break;
         case "6":
          UIManager.Instance.barcodeGenerator.Num6 = drawTotal;
          break;
         case "7":
          UIManager.Instance.barcodeGenerator.Num7 = drawTotal;
          break;
         case "8":
          UIManager.Instance.barcodeGenerator.Num8 = drawTotal;
          break;
         case "9":
          UIManager.Instance.barcodeGenerator.Num9 = drawTotal;
          break;
         case "10":
          UIManager.Instance.barcodeGenerator.Num10 = drawTotal;
          break;
         case "11":
          UIManager.Instance.barcodeGenerator.Num11 = drawTotal;
          break;
         case "12":
          UIManager.Instance.barcodeGenerator.Num12 = drawTotal;
          break;
         default:
          Debug.LogWarning("⚠️ Unknown drawno received: " + drawNo);
          break;
        }
       }
      }

      // The ticket layout is refreshed only when drawData had entries.
      UIManager.Instance.barcodeGenerator.UpdateTicketItems();
     }

     // Printing happens on any success response, even when ticketData or drawData was missing.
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
  /// Fetching Win Result Shortly Before The Timer Ends
  /// </summary>
  public void FetchWinResult()
  {
   // Retrieve from PlayerPrefs
   string admin_id = PlayerPrefs.GetString("admin_id");
   string game_id = m_gameId;

   if (string.IsNullOrEmpty(admin_id) || string.IsNullOrEmpty(game_id))
   {
    Debug.LogError("❌ Missing admin_id or game_id in PlayerPrefs.");
    return;
   }

   // The arguments go game id first and admin id second, matching the template's {0} and {1}.
   string formattedUrl = m_BaseUrl + string.Format(m_WinResult, game_id, admin_id);
   Debug.LogError("Fetching win result from: " + formattedUrl);
   StartCoroutine(GetRequest(formattedUrl, ProcessWinResult));
  }

  /// <summary>
  /// Only the first data entry counts. Its drawno becomes winAnimation.targetIndex, so the wheel
  /// spin at zero can land on it; on any parse problem the previous index stays.
  /// </summary>
  void ProcessWinResult(string json)
  {
   try
   {
    var response = JObject.Parse(json);
    Debug.LogError("Win Result JSON: " + response.ToString());
    var dataArray = response["data"] as JArray;
    if (dataArray != null && dataArray.Count > 0)
    {
     var firstItem = dataArray[0] as JObject;
     if (firstItem != null)
     {
      string drawNoStr = firstItem["drawno"]?.ToString();
      Debug.Log("✅ Draw Number (string): " + drawNoStr);
      // For example, "7" gives 7; a non-numeric drawno leaves the index unchanged.
      if (int.TryParse(drawNoStr, out int drawNoInt))
      {
       UIManager.Instance.winAnimation.targetIndex = drawNoInt;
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
    Debug.LogError("❌ Error parsing win result JSON: " + e.Message);
   }
  }

  /// <summary>
  /// Fetching Next Draw Time 
  /// </summary>
  public void FetchNextDrawTime()
  {
   string url = m_BaseUrl + m_DrawTime + m_gameId;
   StartCoroutine(GetRequest(url, ProcessNextDrawTime));
  }

  /// <summary>
  /// Shows the first entry's timeopen and timeclose separated by a space; a missing field becomes
  /// an empty string.
  /// </summary>
  void ProcessNextDrawTime(string json)
  {
   try
   {
    var response = JObject.Parse(json);
    var dataArray = response["data"] as JArray;
    if (dataArray != null && dataArray.Count > 0)
    {
     string open = dataArray[0]["timeopen"]?.ToString() ?? "";
     string close = dataArray[0]["timeclose"]?.ToString() ?? "";
     string combined = open + " " + close;
     if (m_NextDrawTimeText != null)
      m_NextDrawTimeText.text = combined;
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
  /// Getting Player Balance From Server 
  /// </summary>
  public void GetUserBalance(Action<float> onBalanceReceived)
  {
   // Uses the stored user id; the result is delivered asynchronously through the callback.
   string userId = PlayerPrefs.GetString("user_id");
   StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
  }

  /// <summary>
  /// The callback receives the parsed balance on success and 0 on a failed request. The loader is
  /// hidden only on the success path.
  /// </summary>
  public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
  {
   string url = m_BaseUrl + m_Balance + userId;
   UnityWebRequest request = UnityWebRequest.Get(url);
   yield return request.SendWebRequest();
   if (request.result == UnityWebRequest.Result.Success)
   {
    JObject json = JObject.Parse(request.downloadHandler.text);
    // For example, "125.5" gives 125.5; a missing field falls back to "0" and an unparsable one to
    // 0.
    float balance = float.TryParse(json["balance"]?.ToString() ?? "0", out float result) ? result : 0f;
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
  /// Claim Button To Claim The Ticket Reward
  /// </summary>
  public void OnClaimButtonClicked(string ticketID)
  {
   string ticketId = ticketID;
   string userId = PlayerPrefs.GetString("user_id");
   // Missing input shows the no-win popup with guidance, and no request is sent.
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

   string jsonBody = JsonConvert.SerializeObject(claimBody);
   Debug.Log("📝 Claim JSON Body: " + jsonBody);
   string url = m_BaseUrl + m_ClaimUrl;

   StartCoroutine(PostRequest(url, jsonBody, response =>
   {
    try
    {
     JObject jsonResponse = JObject.Parse(response);
     string message = jsonResponse["message"]?.ToString() ?? "Unknown response.";
     bool success = jsonResponse["success"]?.ToObject<bool>() ?? false;
     // The server message is shown in either popup; success only chooses which one.
     if (success)
     {
      ShowWinClaimPopup(message);
     }
     else
     {
      ShowNoWinPopup(message);
     }
     // After any parsed response the balance is re-fetched and the bet and win totals on screen
     // are zeroed.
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
  /// Show Respectve Popup Win | No Win With Message
  /// </summary>
  private void ShowWinClaimPopup(string message)
  {
   // Both popups close themselves after 2 s through Invoke by method name, and closing calls
   // RefreshInfo.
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

  /// <summary>
  /// Get Pervious Win And Play Amount
  /// </summary>
  public
      void FetchTempWinAmount()
  {
   // Requests "/api/app/tempwinamount?id=<user>&gameId=<game>"; with no stored user id nothing is
   // sent.
   Debug.LogError("❌ AMT.");
   string id = PlayerPrefs.GetString("user_id");
   if (string.IsNullOrEmpty(id))
   {
    Debug.LogError("❌ User ID is missing.");
    return;
   }

   string url = m_BaseUrl + m_TempWinAmountUrl + id + "&gameId=" + m_gameId;
   StartCoroutine(GetRequest(url, ProcessTempWinAmount));
  }

  void ProcessTempWinAmount(string json)
  {
   try
   {
    var response = JObject.Parse(json);
    bool success = response["success"]?.ToObject<bool>() ?? false;
    // Both amounts are read before the success check, with missing fields treated as 0, but they
    // are stored only when success is true, so a failed response keeps the previous values.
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
      // Runs once; later refreshes, such as the one near each round's end, only update the stored
      // amounts.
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
  /// Both return the last successfully fetched values, or 0 before any success.
  /// </summary>
  public float GetPlayAmountValue() => m_playAmount;

  public float GetWinAmountValue() => m_winAmount;

  /// <summary>
  /// Display Win Number And Win Result
  /// </summary>
  public void FetchDrawBalance()
  {
   string userId = PlayerPrefs.GetString("user_id");
   string gameId = m_gameId;
   // The template takes user id first and game id second.
   string url = m_BaseUrl + string.Format(m_DrawBalance, userId, gameId);
   StartCoroutine(GetRequest(url, ProcessDrawBalance));
  }

  void ProcessDrawBalance(string json)
  {
   try
   {
    JObject response = JObject.Parse(json);
    bool success = response["success"]?.ToObject<bool>() ?? false;

    if (success)
    {
     // Reads data as a single object and shows its drawno as the winning number and its open and
     // close times as the draw time.
     JObject data = response["data"] as JObject;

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
   catch (Exception e)
   {
    Debug.LogError("DrawBalance Parse Error: " + e.Message);
   }
  }

  public void ClaimTempWinAmount()
  {
   string id = PlayerPrefs.GetString("user_id");
   if (string.IsNullOrEmpty(id))
   {
    Debug.LogError("❌ User ID is missing.");
    return;
   }
   // Requests "/api/app/claimtempamount?id=<user>&gameId=<game>" as a GET with no body.
   string url = m_BaseUrl + m_ClaimTempAmountUrl + id + "&gameId=" + m_gameId;
   Debug.LogError("Claiming temp win amount from: " + url);
   StartCoroutine(GetRequest(url, ProcessClaimTempWinAmount));
  }

  void ProcessClaimTempWinAmount(string json)
  {
   try
   {
    var response = JObject.Parse(json);
    bool success = response["success"]?.ToObject<bool>() ?? false;
    string message = response["message"]?.ToString() ?? "No message provided.";
    if (success)
    {
     Debug.Log($"Claim Message: {message}");
     // The balance is refreshed only when the claim reports success; a failure is only logged.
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

  /// <summary>
  ///Refresh New Data
  /// </summary>
  public void RefreshInfo()
  {
   // Called after either claim popup closes: re-fetches the balance and reloads the info panel's
   // game history.
   PlayerData.Instance.SetPlayerBalance(false);
   UIManager.Instance.infoPanel.GameHistoryRefresh();
  }

  /// <summary>
  /// Display Ticket Details With Respective Ticket ID
  /// </summary>
  public void FetchTicketDetails(string ticketId)
  {
   // The popup opens before the request returns; only a successful response schedules
   // DisableDetailPop 2 s later.
   m_PopUp.SetActive(true);
   string url = m_BaseUrl + "/api/app/ticketdetails?ticketId=" + ticketId + "&gameId=" + m_gameId;
   StartCoroutine(GetRequest(url, ProcessTicketDetails));
  }

  void ProcessTicketDetails(string json)
  {
   try
   {
    var response = JObject.Parse(json);
    bool success = response["success"]?.ToObject<bool>() ?? false;

    if (success)
    {
     print("Ticket details fetched successfully: " + json);
     var data = response["data"];
     var ticketId_ = data["ticketId"]?.ToString();
     var playPoints = data["playPoints"]?.ToString();
     var winPoints = data["winPoints"]?.ToString();
     var drawNo = data["drawno"]?.ToString();
     var booster = data["booster"]?.ToString();

     if (m_PopUp != null)
     {
      m_PopUp.SetActive(true);
     }
     if (m_ticketIdText != null)
     {
      m_ticketIdText.text = ticketId_;
     }
     if (m_GameId != null)
     {
      // Shows the local game id, not one from the response.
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
     Invoke(nameof(DisableDetailPop), 2f);
    }
    else
    {
     string message = response["message"]?.ToString() ?? "Unknown error";
     Debug.LogWarning("⚠️ Ticket details fetch failed: " + message);
    }
   }
   catch (Exception e)
   {
    Debug.LogError("❌ Error parsing ticket details: " + e.Message);
   }
  }

  /// <summary>
  /// After Button Click The Ticket Detail For Particualr Ticket ID is show till 2 second 
  /// </summary>
  public void DisableDetailPop()
  {
   m_PopUp.SetActive(false);
  }

  /// <summary>
  /// Use To Prevent Multiple User In Single Device
  /// </summary>
  public
      void StartDeviceCheckLoop()
  {
   // The null check keeps one polling loop for the component's lifetime, even though StartGame
   // calls this on every resume.
   if (checkDeviceCoroutine == null)
    checkDeviceCoroutine = StartCoroutine(DeviceIdCheckerLoop());
  }

  private Coroutine checkDeviceCoroutine;
  private string localDeviceId;
  public GameObject UserAlreadyLoginPopup;

  /// <summary>
  /// Polls the server's deviceId for the stored user. Yielding on the nested request waits for it
  /// to finish before the 2 s delay, so polls never overlap. An empty server id is ignored, and a
  /// different one starts the popup-and-redirect. The loop keeps polling, so each mismatching poll
  /// starts another redirect until the scene changes.
  /// </summary>
  IEnumerator DeviceIdCheckerLoop()
  {
   while (true)
   {
    string userId = PlayerPrefs.GetString("user_id");
    string url = m_BaseUrl + m_CheckDeviceIdUrl + userId;
    yield return StartCoroutine(GetRequest(url, response =>
    {
     try
     {
      var json = JObject.Parse(response);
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
    yield return new WaitForSeconds(2f);
   }
  }

  /// <summary>
  /// Shows the already-logged-in popup when assigned, waits 2 s, then loads the scene named
  /// "Login".
  /// </summary>
  IEnumerator ShowPopupAndRedirect()
  {
   if (UserAlreadyLoginPopup != null)
   {
    UserAlreadyLoginPopup.SetActive(true);
   }
   yield return new WaitForSeconds(2f);
   SceneManager.LoadScene("Login");
  }

  /// <summary>
  /// Fetch Previous Bet And Update UI
  /// </summary>
  public
      void FetchPreviousBets()
  {
   // The loader is shown here. With a missing user or game id the method logs and returns with no
   // request.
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
  /// One restored bet: the number and the total quantity the server reports for it.
  /// </summary>
  [Serializable]
  public class PreviousBetData
  {
   public string drawno;
   public int sumDrawQty;
  }

  /// <summary>
  /// An empty list means no bets exist for this round, so betting buttons are enabled. Otherwise
  /// the buttons are disabled, entries with a drawno and a quantity above 0 are collected, and
  /// BetManager gets AddPlayerPrevBet before RebuildPreviousBets with that list.
  /// </summary>
  void ProcessPreviousBets(string json)
  {
   try
   {
    var response = JObject.Parse(json);
    bool success = response["success"]?.ToObject<bool>() ?? false;
    if (success)
    {
     var dataArray = response["data"] as JArray;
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
      List<PreviousBetData> betsList = new List<PreviousBetData>();

      foreach (var item in dataArray)
      {
       string drawNo = item["drawno"]?.ToString();
       int drawQty = item["sumDrawQty"]?.ToObject<int>() ?? 0;

       if (!string.IsNullOrEmpty(drawNo) && drawQty > 0)
       {
        betsList.Add(new PreviousBetData()
        {
         drawno = drawNo,
         sumDrawQty = drawQty
        });
        Debug.LogError($"DrawNo: {drawNo} | Qty: {drawQty}");
       }
      }
      BetManager.Instance.AddPlayerPrevBet();
      BetManager.Instance.RebuildPreviousBets(betsList);
      return;
     }
    }
    // Reached when success is false or data is not an array; the buttons are left unchanged.
    Debug.LogWarning("⚠️ Previous bets data not found or failed.");
   }
   catch (Exception ex)
   {
    Debug.LogError("❌ Error parsing previous bets: " + ex.Message);
   }
  }

  /// <summary>
  /// Shared POST helper: it sends the JSON string as UTF-8 with a Content-Type of application/json,
  /// buffers the reply, and calls the callback only on success.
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
     callback?.Invoke(request.downloadHandler.text);
    else
     Debug.LogError("POST Error: " + request.error);
   }
  }
 }
}
