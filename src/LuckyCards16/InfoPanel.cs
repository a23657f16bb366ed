/*
 * Runs the history and report screen of the card game: it loads ticket history and an account
 * summary from a web API, filtered by date range, user and game, and routes ticket actions to
 * other managers. On enable, both date ranges are reset to today and both lists are fetched; tab
 * buttons, date pickers and refresh buttons start the same fetches again. History rows are a fixed
 * pool of GameHistoryData children that are shown or hidden, while the report is rebuilt as a
 * single new prefab instance on every fetch. Cancel, claim, details and reprint all act on
 * GameHistoryData.currentlySelected, and cancel and all-claim then reload the balance and history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace LuckyCards16
{
public class InfoPanel : MonoBehaviour
{
    /// <summary>
    /// Read from PlayerPrefs in OnEnable and sent as the id parameter by the history and report
    /// fetches.
    /// </summary>
    private string userId;

    private ApiConfig apiConfig;

    /// <summary>
    /// Replaced in Awake by ApiConfig.baseUrl when that asset loads; otherwise the Inspector value
    /// stays in use.
    /// </summary>
    public string m_BaseUrl; // Assign in Inspector
    /// <summary>
    /// Sent as the gameId parameter on the history, report and all-claim requests.
    /// </summary>
    [Header("API Configuration")]
    public string gameId = "wbzegyzA";

    [Header("History Panel")]
    [SerializeField] private Button m_GameHistory;
    [SerializeField] private GameObject GameHistory;
    [SerializeField] private GameObject gameHistoryItemPrefab;
    [SerializeField] private Transform gameHistoryContentParent;
    public Button HistoryRefresh;    // Refresh button



    [Header("Result Details Panel")]
    [SerializeField] private Button m_ResultDetails;
    [SerializeField] private GameObject ResultDetails;
    [SerializeField] private GameObject reportDetailsItemPrefab;
    [SerializeField] private Transform reportDetailsContentParent;
    public Button ReportRefresh;    // Refresh report button

    /// <summary>
    /// Initial values only; OnEnable overwrites both ranges with today's date as "yyyy-MM-dd"
    /// before anything is fetched.
    /// </summary>
    [Header("Date Range - History")]
    public string historyStartDate = "2025-06-25";
    public string historyEndDate = "2025-06-25";

    [Header("Date Range - Report")]
    public string reportStartDate = "2025-06-23";
    public string reportEndDate = "2025-06-25";

    public Button FetchWithSelectedDateHistory;
    public Button FetchWithSelectedDateReport;

    [Header("Cancel Ticket")]
    public Button CancelTicketButton;    // Assign in Inspector

    [Header("Calim Ticket")]
    public Button CalimTicketButton;    // Assign in Inspector

    [Header("Details")]
    public Button m_DetailsButton;

    [Header("Reprint Button")]
    public Button ReprintButton;

    [Header("Print Report Button")]
    public Button PrintReportButton;

    [Header("All Claim Button")]
    public Button AllClaimButton;

    /// <summary>
    /// Shown when a fetch fails; each fetch hides them again once its response arrives.
    /// </summary>
    public GameObject m_HistoryNoData;
    public GameObject m_ReportNoData;


    [Header("Cancel Ticket Message Box UI")]
    public GameObject cancelTicketMessageBox;    // Assign in Inspector
    public TextMeshProUGUI cancelTicketText;     // Assign in Inspector

    /// <summary>
    /// Wires every button once, so listeners are not added again when the panel is re-enabled.
    /// </summary>
    private void Awake()
    {
       
            // Load ApiConfig from Resources
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                // Set base URL from ApiConfig
                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }

            // The no-data markers start hidden so they do not show before the first response.
            m_HistoryNoData.SetActive(false);
        m_ReportNoData.SetActive(false);


            // Panel button listeners
            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));
        

        // Date fetch listeners
        FetchWithSelectedDateHistory.onClick.AddListener(OnNewDateSelectedHistory);
        FetchWithSelectedDateReport.onClick.AddListener(OnNewDateSelectedReport);


        HistoryRefresh.onClick.AddListener(OnGameHistoryRefreshButtonClicked);   // Add listener to refresh button
        ReportRefresh.onClick.AddListener(OnGameReportRefreshButtonClicked);     // Add listener to refresh report button

    // Cancel Ticket button listener
    CancelTicketButton.onClick.AddListener(OnCancelTicketClicked);

        CalimTicketButton.onClick.AddListener(OnClaimTicketClicked);

        AllClaimButton.onClick.AddListener(OnAllClaimButtonClicked);

        m_DetailsButton.onClick.AddListener(OnDetailsButtonClicked);

        ReprintButton.onClick.AddListener(OnReprintButtonClicked);
       
        PrintReportButton.onClick.AddListener(OnPrintReportClicked);

        // Hides the pooled history rows (inactive ones included) until a fetch fills them.
        GameHistoryData[] items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
        foreach (GameHistoryData item in items)
            item.gameObject.SetActive(false);

    }

   

    /// <summary>
    /// Reloads the user id on every enable, so a different login is picked up the next time the
    /// panel opens.
    /// </summary>
    private void OnEnable()
    {
        userId = PlayerPrefs.GetString("user_id");
        Debug.LogError(".......User ID: " + userId);

        // Both ranges are reset to today before either fetch starts, so the two requests below use
        // today's date.
        historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        historyEndDate =  System.DateTime.Now.ToString("yyyy-MM-dd");

        reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        reportEndDate =   System.DateTime.Now.ToString("yyyy-MM-dd");
        // Clears old report items immediately; FetchReportDetails clears the parent again when its
        // response arrives.
        foreach (Transform child in reportDetailsContentParent)
        {
            Destroy(child.gameObject);
        }
        GameReportRefresh();

        cancelTicketMessageBox.SetActive(false);
        GameHistoryRefresh();
    }

    /// <summary>
    /// Takes the From and To dates from the shared date picker and reloads history for that range
    /// without touching the report range.
    /// </summary>
    private void OnNewDateSelectedHistory()
    {
        historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
        historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");
        Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);

        StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
    }
    private void OnNewDateSelectedReport()
    {
        reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
        reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");
        Debug.Log("Selected Date Range: " + reportStartDate + " to " + reportEndDate);
        StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
    }

    public void GameReportRefresh()
    {
        StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
    }

    public void GameHistoryRefresh()
    {
        StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
    }

    /// <summary>
    /// Acts as a tab switch: exactly one panel is active, the matching button's Image is enabled as
    /// the highlight, and the shown panel's data is fetched again with its stored range.
    /// </summary>
    private void ShowPanel(Button activeButton, GameObject activePanel)
    {
        GameHistory.SetActive(activePanel == GameHistory);
        ResultDetails.SetActive(activePanel == ResultDetails);

        m_GameHistory.GetComponent<Image>().enabled = activeButton == m_GameHistory;
        m_ResultDetails.GetComponent<Image>().enabled = activeButton == m_ResultDetails;
       

        if (activePanel == GameHistory)
        {
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            
        }
        else if (activePanel == ResultDetails)
        {
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }
    }

    /// <summary>
    /// Coroutine that fills the pooled history rows; the request asks for at most 10 records.
    /// </summary>
    IEnumerator FetchGameHistory(string startDate, string endDate)
    {
        // Dates go into the query as "yyyy-MM-dd" strings.
        string url = $"{m_BaseUrl}/api/app/gamehistory?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}&limit=10";

        Debug.LogError("Game History URL: " + url);
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            // Hidden before the result check so a stale marker from an earlier failure does not
            // remain after a success.
            m_HistoryNoData.SetActive(false);

            if (request.result != UnityWebRequest.Result.Success)
            {

                m_HistoryNoData.SetActive(true);

                // Hide all GameHistoryData prefabs in case of failure
                GameHistoryData[] items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                foreach (GameHistoryData item in items)
                    item.gameObject.SetActive(false);

                Debug.LogError("Request failed: " + request.error);
                yield break;
            }

            Debug.Log("GameHistory Response: " + request.downloadHandler.text);
            // Wraps the body in an object with a data field and reads that field back, producing
            // the GameHistoryResponse the server sent. Before filling, every pooled row is
            // disabled so rows from a longer earlier result do not linger.
            GameHistoryResponse response = JsonUtility.FromJson<GameHistoryResponseWrapper>("{\"data\":" + request.downloadHandler.text + "}").data;

            // First, get the existing pool of prefabs under the content parent
            GameHistoryData[] itemPrefabs = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);

            // Disable all first
            foreach (GameHistoryData itemPrefab in itemPrefabs)
                itemPrefab.gameObject.SetActive(false);

            // Now populate from response
            if (response.success && response.data != null && response.data.Count > 0)
            {
                // If success is false or the list is empty, all rows stay hidden and the no-data
                // marker also stays hidden.
                m_HistoryNoData.SetActive(false);
                // Fills at most as many rows as exist in the pool: with 10 records and 6 pooled
                // rows, only the first 6 are shown.
                for (int i = 0; i < response.data.Count && i < itemPrefabs.Length; i++)
                {
                    GameHistoryData itemPrefab = itemPrefabs[i];
                    itemPrefab.gameObject.SetActive(true);
                    itemPrefab.SetData(response.data[i]);
                }
            }
        }
    }

    /// <summary>
    /// Carrier used only for the wrapped parse in FetchGameHistory.
    /// </summary>
    [System.Serializable]
    public class GameHistoryResponseWrapper
    {
        public GameHistoryResponse data;
    }


    /// <summary>
    /// Coroutine that replaces the report view with one summary item built from the accounts
    /// endpoint.
    /// </summary>
    IEnumerator FetchReportDetails(string startDate, string endDate)
    {
        string url = $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}";

        Debug.LogError("Report URL: " + url);

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            m_ReportNoData.SetActive(false);

            // Destroy previous records
            foreach (Transform child in reportDetailsContentParent)
            {
                // Old items are destroyed before the success check, so a failed request leaves an
                // empty list plus the no-data marker.
                Destroy(child.gameObject);
            }

            if (request.result != UnityWebRequest.Result.Success)
            {
                m_ReportNoData.SetActive(true);
                Debug.LogError("Report Details Request Failed: " + request.error);
                yield break;
            }

            Debug.Log("Report Details Response: " + request.downloadHandler.text);

            // The body is parsed directly as ReportDetailsResponse; JsonUtility matches fields by
            // name, so the JSON keys must match the field names of the model classes.
            ReportDetailsResponse reportResponse = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

            if (reportResponse.success && reportResponse.data != null)
            {
                m_ReportNoData.SetActive(false);
                // Instantiate single item
                GameObject newItemObject = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);

                // Get ReportDetailsData component if available
                ReportDetailsData detailsData = newItemObject.GetComponent<ReportDetailsData>();
                // Without a ReportDetailsData component on the prefab, an empty item is added and
                // no values are shown.
                if (detailsData != null)
                {
                    detailsData.SetData(reportResponse.data);
                }
            }
            else
            {
                Debug.LogWarning("Failed to load report details: " + reportResponse.message);
            }
        }
    }



    [System.Serializable]
    public class ReportDetailsResponseWrapper
    {
        public ReportDetailsResponse data;
    }

    /// <summary>
    /// Top-level shape of the accounts response; data holds the single summary shown by
    /// ReportDetailsData.
    /// </summary>
    [System.Serializable]
    public class ReportDetailsResponse
    {
        public bool success;
        public string message;
        public ReportDetailsDataModel data;
    }

    /// <summary>
    /// Numeric totals for the date range; ReportDetailsData displays all of them except userId and
    /// totalTickets.
    /// </summary>
    [System.Serializable]
    public class ReportDetailsDataModel
    {
        public string userId;
        public string name;
        public int playpoints;
        public int winpoints;
        public int claim;
        public int unclaim;
        public int net;
        public int commission;
        public int ntp;
        public int totalTickets;
    }

    // cancel ticket api

    public void OnCancelTicketClicked()
    {
        // Needs a selected history row and a stored user id; if either is missing, the handler
        // logs and returns without calling the API.
        MonoBehaviour.print("Cancel Ticket Button Clicked");

        if (GameHistoryData.currentlySelected == null)
        {
            Debug.LogWarning("No ticket selected to cancel.");
            return;
        }

        string ticketId = GameHistoryData.currentlySelected.GetTicketId();

        if (!PlayerPrefs.HasKey("user_id"))
        {
            Debug.LogWarning("User ID not found in PlayerPrefs.");
            return;
        }

        string userId = PlayerPrefs.GetString("user_id");

        StartCoroutine(CancelTicketAPI(ticketId, userId));
    }


    /// <summary>
    /// Posts ticketid and id as form fields and reports the outcome in the cancel message box,
    /// whether it is a transport failure, a server refusal with its message, or a parse error.
    /// </summary>
    IEnumerator CancelTicketAPI(string ticketId, string userId)
    {
        string url = $"{m_BaseUrl}/api/app/cancelticket";

        WWWForm form = new WWWForm();
        form.AddField("ticketid", ticketId);
        form.AddField("id", userId);

        Debug.Log("Sending CancelTicket request for Ticket ID: " + ticketId + ", User ID: " + userId);

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Cancel Ticket Request Failed: " + request.error);
                cancelTicketMessageBox.SetActive(true);
                cancelTicketText.text = "Failed to cancel ticket. Please try again.";
            }
            else
            {
                Debug.Log("Cancel Ticket Response: " + request.downloadHandler.text);

                try
                {
                    CancelTicketResponse response = JsonUtility.FromJson<CancelTicketResponse>(request.downloadHandler.text);

                    if (response.success)
                    {
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Ticket cancelled successfully";
                    }
                    else
                    {
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = response.message;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to parse cancel ticket response: " + ex.Message);
                    cancelTicketMessageBox.SetActive(true);
                    cancelTicketText.text = "Failed to process response";
                }
            }

            // Disable the message box after 2 seconds
            Invoke(nameof(DisableCancelMessageBox), 2f);
        }

        // Runs after every outcome, so the balance and history reload even when cancellation
        // fails.
        RefreshInfo();
    }

    // Cancel ticket response class
    [System.Serializable]
    public class CancelTicketResponse
    {
        public bool success;
        public string message;
    }

    /// <summary>
    /// Called by Invoke two seconds after each cancel response to close the message box.
    /// </summary>
    public void DisableCancelMessageBox()
    {
        cancelTicketMessageBox.SetActive(false);
    }

    /// <summary>
    /// Reloads the player balance and, through the UIManager's infoPanel reference, the history
    /// list with the currently stored range.
    /// </summary>
    public void RefreshInfo()
    {
        PlayerData.Instance.SetPlayerBalance(false);
        UIManager.Instance.infoPanel.GameHistoryRefresh();
    }

    public void OnGameHistoryRefreshButtonClicked()
    {
        Debug.Log("Game History Refresh Button Clicked");
        // Resets both history date pickers as well as the stored range, so the pickers and the
        // fetched range stay in step.
        UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
        UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();
        historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");    
        RefreshInfo();
    }

    public void OnGameReportRefreshButtonClicked()
    {
        Debug.Log("Game Report Refresh Button Clicked");
        // Resets the report pickers and range to today, then reloads only the report.
        UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
        UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();
        reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd"); ;
        GameReportRefresh();
    }


    // claim ticket api

    public void OnClaimTicketClicked()
    {
        // Uses the same preconditions as cancel, then hands the selected ticket id to ApiHandler
        // for the claim.
        MonoBehaviour.print("Cancel Ticket Button Clicked");

        if (GameHistoryData.currentlySelected == null)
        {
            Debug.LogWarning("No ticket selected to cancel.");
            return;
        }

        string ticketId = GameHistoryData.currentlySelected.GetTicketId();

        if (!PlayerPrefs.HasKey("user_id"))
        {
            Debug.LogWarning("User ID not found in PlayerPrefs.");
            return;
        }

        string userId = PlayerPrefs.GetString("user_id");

        // Writes the ticket id into the claim input only when the field already contains text.
        if(!string.IsNullOrEmpty(UIManager.Instance.claimInputManager.claimInputField.text))
        { 
            UIManager.Instance.claimInputManager.claimInputField.text = ticketId;
        }
        ApiHandler.Instance.OnClaimButtonClicked(ticketId);
    }


    // Details

    public void OnDetailsButtonClicked()
    {
        // Needs a selected row and a stored user id, then asks ApiHandler for that ticket's
        // details.
        MonoBehaviour.print("Details Button Clicked");

        if (GameHistoryData.currentlySelected == null)
        {
            Debug.LogWarning("No ticket selected to cancel.");
            return;
        }

        string ticketId = GameHistoryData.currentlySelected.GetTicketId();

        if (!PlayerPrefs.HasKey("user_id"))
        {
            Debug.LogWarning("User ID not found in PlayerPrefs.");
            return;
        }

        string userId = PlayerPrefs.GetString("user_id");
        ApiHandler.Instance.FetchTicketDetails(ticketId);
    }
    // Reprint button

    public void OnReprintButtonClicked()
    {
        // Same checks as details; ApiHandler handles the reprint of the selected ticket.
        if (GameHistoryData.currentlySelected == null)
        {
            Debug.LogWarning("No ticket selected to cancel.");
            return;
        }

        string ticketId = GameHistoryData.currentlySelected.GetTicketId();

        if (!PlayerPrefs.HasKey("user_id"))
        {
            Debug.LogWarning("User ID not found in PlayerPrefs.");
            return;
        }

        string userId = PlayerPrefs.GetString("user_id");
        ApiHandler.Instance.OnReprintButtonClicked(ticketId);
    }


    //Print Report

    public void OnPrintReportClicked()
    {
     
       // Builds the printable summary from the text already shown in the report item plus the
       // stored report range, so it prints what is on screen rather than calling the API again.
       MonoBehaviour.print("Print Report Button Clicked");

        // Get the first ReportDetailsData component within the report parent
        ReportDetailsData reportDetails = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();

        // Null when no report item exists, for example after a failed or unsuccessful report
        // fetch.
        if (reportDetails == null)
        {
            Debug.LogWarning("No report data available to print.");
            return;
        }

        // Create data object to send to barcode generator
        ReportSummaryData reportSummary = new ReportSummaryData()
        {
            retailerName = reportDetails.nameText.text,
            fromDate = reportStartDate,
            toDate = reportEndDate,
            salePoint = reportDetails.playPointsText.text,
            winPoint = reportDetails.winPointsText.text,
            claimPoint = reportDetails.claimText.text,
            commiPoint = reportDetails.commissionText.text,
            ntpPoint = reportDetails.ntpText.text
        };

        // Printing goes through the barcode generator held by UIManager.
        BarcodeGenerator barcodeGen = UIManager.Instance.barcodeGenerator;

        if (barcodeGen != null)
        {
            barcodeGen.PrintReportSummary_Card16(reportSummary);
        }
        else
        {
            Debug.LogError("BarcodeGenerator_HorseRace not found!");
        }
    }

    // All Claim
    public void OnAllClaimButtonClicked()
    {
        // Claims all of this user's winning tickets for gameId in a single request.
        StartCoroutine(AllClaimCoroutine());
    }

    /// <summary>
    /// Sends {"userId": ..., "gameId": ...} as a raw JSON body, unlike the form-encoded cancel
    /// request.
    /// </summary>
    IEnumerator AllClaimCoroutine()
    {
        string userId = PlayerPrefs.GetString("user_id");
      
        string url = m_BaseUrl + "/api/app/allclaimbet";

        // JSON body
        string jsonData = JsonUtility.ToJson(new AllClaimRequest(userId, gameId));

        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
            // A UnityWebRequest created with the constructor has no handlers, so upload and
            // download handlers are set here; without the buffer, downloadHandler.text would be
            // unavailable.
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                string response = www.downloadHandler.text;
                Debug.Log("All Claim Response: " + response);

                AllClaimResponse parsedResponse = JsonUtility.FromJson<AllClaimResponse>(response);

                if (parsedResponse.success)
                {
                    Debug.Log("🎉 " + parsedResponse.message);
                    Debug.Log($"Total Win Amount: {parsedResponse.totalWinAmount}");

                    // A missing claimDetails array is replaced by an empty one so the log loop is
                    // skipped.
                    foreach (var claim in parsedResponse.claimDetails ?? new ClaimDetail[0])
                    {
                        Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                    }
                    GameHistoryRefresh();
                }
                else
                {
                    Debug.LogWarning("⚠️ " + parsedResponse.message);
                }
            }
            else
            {
                Debug.LogError("❌ API Error: " + www.error);
            }
            // The balance is refreshed after every outcome, but history reloads only on a
            // successful claim.
            PlayerData.Instance.SetPlayerBalance(false);
        }
    }

    /// <summary>
    /// Serialized by JsonUtility.ToJson, so these field names become the JSON keys of the request
    /// body.
    /// </summary>
    [System.Serializable]
    public class AllClaimRequest
    {
        public string userId;
        public string gameId;

        public AllClaimRequest(string userId, string gameId)
        {
            this.userId = userId;
            this.gameId = gameId;
        }
    }

    /// <summary>
    /// Parsed from the all-claim reply; its values are only written to the log.
    /// </summary>
    [System.Serializable]
    public class AllClaimResponse
    {
        public bool success;
        public string message;
        public int totalWinAmount;
        public ClaimDetail[] claimDetails;
    }

    [System.Serializable]
    public class ClaimDetail
    {
        public string ticketid;
        public string luckynumber;
        public int wonpoints;
        public string drawtime;
    }


    /// <summary>
    /// Values are copied as display strings from the report item, not as numbers.
    /// </summary>
    [System.Serializable]
    public class ReportSummaryData
    {
        public string retailerName;
        public string fromDate;
        public string toDate;
        public string salePoint;
        public string winPoint;
        public string claimPoint;
        public string commiPoint;
        public string ntpPoint;
    }





    // Game history
    [System.Serializable]
    public class GameHistoryResponse
    {
        /// <summary>
        /// Shape of the history response; a null or empty data list leaves every row hidden.
        /// </summary>
        public bool success;
        public string message;
        public List<GameHistoryItem> data;
    }
    /// <summary>
    /// One ticket row; field names must match the server's JSON keys for JsonUtility to fill them.
    /// </summary>
    [System.Serializable]
    public class GameHistoryItem
    {
        public string ticketId;
        public string gameId;
        public int played;
        public int won;
        public int end;
        public int status;
        public string statusName;
        /// <summary>
        /// Card code whose first character is the rank and whose second is the suit, as read by
        /// GameHistoryData.SetCardSprites.
        /// </summary>
        public string result;
        public string drawtime;
        public string tickettime;
    }
}
}
