/*
 * Shows a player's ticket history and an account report in two tabs, both fetched by HTTP GET from
 * a base URL read from the ApiConfig resource in Awake. History rows are a fixed pool of
 * GameHistoryData objects already placed under a content parent; they are hidden and refilled on
 * each response. The report is a single prefab instance rebuilt on each response. Cancel, claim,
 * details and reprint act on GameHistoryData.currentlySelected: cancel posts its own request here,
 * and the others pass the ticket id to ApiHandler. OnEnable reads the stored user id, resets both
 * date ranges to today and starts both fetches, so it must run before any query that uses userId.
 */
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
namespace FunRoulette
{
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Read from PlayerPrefs "user_id" in OnEnable and put into the history and report query
        /// strings; the ticket action handlers read PlayerPrefs again into their own local instead.
        /// </summary>
        string userId;
        ApiConfig apiConfig;

        [Header("API Configuration")]
        public string gameId = "wbzegyzA";
        /// <summary>
        /// Prefix of every request URL; Awake overwrites it from ApiConfig when that asset loads,
        /// otherwise the Inspector value stays.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Kept as yyyy-MM-dd strings because they go straight into the query strings; OnEnable
        /// overwrites all four with today's date each time the panel is enabled.
        /// </summary>
        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        [SerializeField] private GameObject gameHistoryItemPrefab;
        /// <summary>
        /// Its GameHistoryData children form the row pool; the number of children caps how many
        /// history entries can be shown at once.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Children are destroyed and replaced by one report prefab instance per response;
        /// OnPrintReportClicked reads the first ReportDetailsData found under it.
        /// </summary>
        [SerializeField] private Transform reportDetailsContentParent;
        public Button ReportRefresh;

        public Button FetchWithSelectedDateHistory;
        public Button FetchWithSelectedDateReport;

        [Header("Cancel Ticket")]
        public Button CancelTicketButton;

        [Header("Calim Ticket")]
        public Button CalimTicketButton;

        [Header("Details")]
        public Button m_DetailsButton;

        [Header("Reprint Button")]
        public Button ReprintButton;

        [Header("Print Report Button")]
        public Button PrintReportButton;

        [Header("All Claim Button")]
        public Button AllClaimButton;

        /// <summary>
        /// The no-data markers appear only when a request fails; a successful but empty reply
        /// leaves them hidden.
        /// </summary>
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;

        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText;

        [Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Awake runs once per instance, so each button gets exactly one listener even if the panel
        /// is toggled many times.
        /// </summary>
        private void Awake()
        {
            // Find the ApiConfig in the Resources folder
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");

            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                // Every fetch coroutine builds its URL from this value, so a missing ApiConfig
                // leaves requests going to whatever the Inspector held.
                m_BaseUrl = apiConfig.baseUrl;

                Debug.Log("Base URL set to: " + m_BaseUrl);
            }
            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);

            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));
            FetchWithSelectedDateHistory.onClick.AddListener(OnNewDateSelectedHistory);
            FetchWithSelectedDateReport.onClick.AddListener(OnNewDateSelectedReport);
            HistoryRefresh.onClick.AddListener(OnGameHistoryRefreshButtonClicked);
            ReportRefresh.onClick.AddListener(OnGameReportRefreshButtonClicked);
            CancelTicketButton.onClick.AddListener(OnCancelTicketClicked);
            CalimTicketButton.onClick.AddListener(OnClaimTicketClicked);
            m_DetailsButton.onClick.AddListener(OnDetailsButtonClicked);
            ReprintButton.onClick.AddListener(OnReprintButtonClicked);
            AllClaimButton.onClick.AddListener(OnAllClaimButtonClicked);
            PrintReportButton.onClick.AddListener(OnPrintReportClicked);

            // Hides every pooled row so none shows leftover content before the first history
            // response arrives.
            GameHistoryData[] gameHistoryData = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
            foreach (GameHistoryData data in gameHistoryData)
            {
                // Make sure the object is inactive in the scene before OnEnable runs
                data.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs on each enable: the stored ranges go back to today, the old report is cleared at
        /// once, and two requests start in parallel with no ordering between them.
        /// </summary>
        private void OnEnable()
        {
            // Initialize and start fetching history
            userId = PlayerPrefs.GetString("user_id");

            Debug.LogError(".......User ID: " + userId);
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            // Clearing here keeps the previous report off screen while the new request is in
            // flight.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            GameReportRefresh();
            cancelTicketMessageBox.SetActive(false);
            GameHistoryRefresh();
        }
        /// <summary>
        /// Takes the range from the DateSelected picker and stores it, so later tab switches and
        /// refreshes reuse the chosen range rather than today.
        /// </summary>
        void OnNewDateSelectedHistory()
        {
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");
            Debug.Log($"Selected Date Range: {historyStartDate} to {historyEndDate}");

            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }
        void OnNewDateSelectedReport()
        {
            reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
            reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");
            Debug.Log($"Selected Date Range: {reportStartDate} to {reportEndDate}");

            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }
        /// <summary>
        /// Public so other code can reload the report with the stored range without touching the
        /// dates.
        /// </summary>
        public void GameReportRefresh()
        {
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// Called through RefreshInfo after a cancel and after claim-all, with the currently stored
        /// history range.
        /// </summary>
        public void GameHistoryRefresh()
        {
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// Exactly one panel ends up active; the tab button's Image acts as its highlight, and the
        /// chosen panel is fetched again on every switch.
        /// </summary>
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);

            // Fetch data only when switching to that panel
            if (activePanel == GameHistory)
            {
                StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            }
            else if (activePanel == ResultDetails)
            {
                StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
            }
        }


        //Data need from API: PlayerId, From Date,To Date,Game ID
        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            // Define your API base URL and query parameters
            string url = $"{m_BaseUrl}/api/app/gamehistory?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}&limit=10";
            Debug.LogError("Game History URL: "+url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                // Cleared first so a success hides any earlier failure marker; the failure branch
                // shows it again.
                m_HistoryNoData.SetActive(false);
                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);
                    GameHistoryData[] gameHistoryData = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                    foreach (GameHistoryData data in gameHistoryData)
                    {
                        // Make sure the object is inactive in the scene before OnEnable runs
                        data.gameObject.SetActive(false);
                    }
                    Debug.LogError("Request failed: " + request.error);
                }
                else
                {
                    Debug.Log("GameHistory Response: "+request.downloadHandler.text);
                    // Wraps the body one level deeper so JsonUtility can parse it as
                    // GameHistoryResponseWrapper; a body {"success":true,"data":[...]} becomes
                    // {"data":{"success":true,"data":[...]}}.
                    string json = "{\"data\":" + request.downloadHandler.text + "}";
                    GameHistoryResponse response = JsonUtility.FromJson<GameHistoryResponseWrapper>(json).data;

                    // Deactivate all child objects first
                    GameHistoryData[] gameHistoryData = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                    foreach (GameHistoryData data in gameHistoryData)
                    {
                        // Make sure the object is inactive in the scene before OnEnable runs
                        data.gameObject.SetActive(false);
                    }

                    // On success false or an empty list every row stays hidden and the no-data
                    // marker is not shown.
                    if (response.success && response.data != null && response.data.Count > 0)
                    {
                        m_HistoryNoData.SetActive(false);

                        // Activate all needed items and set their data
                        for (int i = 0; i < response.data.Count && i < gameHistoryData.Length; i++)
                        {
                            GameHistoryData item = gameHistoryData[i];
                            item.gameObject.SetActive(true);
                            item.SetData(response.data[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The report body is parsed directly into ReportDetailsResponse, without the wrapping used
        /// for history.
        /// </summary>
        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url = $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}";
            Debug.LogError("Report URL: " + url);
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                m_ReportNoData.SetActive(false);
                // Clear old items
                foreach (Transform child in reportDetailsContentParent)
                {
                    Destroy(child.gameObject);
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_ReportNoData.SetActive(true);
                    Debug.LogError("Report Details Request Failed: " + request.error);
                }
                else
                {
                    Debug.Log("Report Details Response: " + request.downloadHandler.text);

                    ReportDetailsResponse response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);
                    if (response.success && response.data != null)
                    {
                        m_ReportNoData.SetActive(false);
                        // Instantiate one item with full data
                        GameObject item = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                        ReportDetailsData data = item.GetComponent<ReportDetailsData>();
                        if (data != null)
                        {
                            data.SetData(response.data); // Pass the full object
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Failed to load report details: " + response.message);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a selected history row and a stored user_id; if either is missing it logs a
        /// warning and sends nothing.
        /// </summary>
        public void OnCancelTicketClicked()
        {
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
        /// Posts form fields ticketid and id, shows the outcome in the message box, and hides the
        /// box two seconds later.
        /// </summary>
        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = $"{m_BaseUrl}/api/app/cancelticket";

            WWWForm form = new WWWForm();
            form.AddField("ticketid", ticketId);
            form.AddField("id", userId);

            Debug.Log($"Sending CancelTicket request for Ticket ID: {ticketId}, User ID: {userId}");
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
                        CancelTicketResponse cancelTicketResponse = JsonUtility.FromJson<CancelTicketResponse>(request.downloadHandler.text);
                        if (cancelTicketResponse.success)
                        {
                            cancelTicketMessageBox.SetActive(true);
                            cancelTicketText.text = "Ticket cancelled successfully";
                        }
                        else
                        {
                            cancelTicketMessageBox.SetActive(true);
                            cancelTicketText.text = cancelTicketResponse.message;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to parse cancel ticket response: " + e.Message);
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }
                // Invoke finds the method by its string name, so renaming DisableCancelMessageBox
                // needs this string changed too.
                Invoke("DisableCancelMessageBox", 2f);
            }
            // Runs after the request finishes whatever the outcome, so balance and history reload
            // even after a failed cancel.
            RefreshInfo();
        }
        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }
        /// <summary>
        /// Reloads the balance through PlayerData and the history through the InfoPanel instance
        /// that UIManager holds.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance();
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }
        /// <summary>
        /// Resets both history date pickers and the stored range to today before reloading, so a
        /// custom range is dropped; the balance is refreshed as well.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");
            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            RefreshInfo();
        }
        /// <summary>
        /// Same reset for the report range; unlike the history refresh it does not reload the
        /// balance.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");
            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();
            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            GameReportRefresh();
        }

        /// <summary>
        /// Text snapshot of the displayed report, passed to the barcode generator for printing.
        /// </summary>
        [Serializable]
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

        /// <summary>
        /// Same guards as cancel; the claim itself is done by ApiHandler with only the ticket id.
        /// </summary>
        public void OnClaimTicketClicked()
        {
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
            ApiHandler.Instance.OnClaimButtonClicked(ticketId);
        }
        /// <summary>
        /// Same guards, then ApiHandler fetches the selected ticket's details.
        /// </summary>
        public void OnDetailsButtonClicked()
        {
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
        /// <summary>
        /// Same guards, then ApiHandler reprints the selected ticket.
        /// </summary>
        public void OnReprintButtonClicked()
        {
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId();

            // Check if user ID exists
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
            MonoBehaviour.print("Print Report Button Clicked");
            var report = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();

            if (report == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            ReportSummaryData reportData = new ReportSummaryData
            {
                retailerName = report.nameText.text,
                fromDate = reportStartDate,       // Use input variable
                toDate = reportEndDate,           // Use input variable
                salePoint = report.playPointsText.text,
                winPoint = report.winPointsText.text,
                claimPoint = report.claimText.text,
                commiPoint = report.commissionText.text,
                ntpPoint = report.ntpText.text
            };

            BarcodeGenerator_FunRoullete barcodeGen = UIManager.Instance.barcodeGenerator;
            if (barcodeGen != null)
            {
                barcodeGen.PrintReportSummary(reportData);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_FunRoullete not found!");
            }
        }

        #region CLAIM ALL
        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        /// <summary>
        /// JsonUtility.ToJson writes the public fields, giving a body of the form
        /// {"userId":...,"gameId":...}.
        /// </summary>
        [Serializable]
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

        [Serializable]
        public class AllClaimResponse
        {
            public bool success;
            public string message;
            public int totalWinAmount;
            public ClaimDetail[] claimDetails;
        }

        [Serializable]
        public class ClaimDetail
        {
            public string ticketid;
            public string luckynumber;
            public int wonpoints;
            public string drawtime;
        }

        /// <summary>
        /// Sends a raw JSON body rather than a form; the manual DownloadHandlerBuffer is what makes
        /// downloadHandler.text readable.
        /// </summary>
        IEnumerator AllClaimCoroutine()
        {
            string playerId = PlayerPrefs.GetString("user_id");
            string gameIdLocal = gameId; // from InfoPanel instance

            string url = $"{m_BaseUrl}/api/app/allclaimbet";
            string jsonData = JsonUtility.ToJson(new AllClaimRequest(playerId, gameIdLocal));

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);
                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");
                        // The fallback to an empty array lets a reply without claimDetails still
                        // log and refresh.
                        foreach (var claimDetail in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claimDetail.ticketid}, Win: {claimDetail.wonpoints}, Draw: {claimDetail.drawtime}");
                        }

                        // Refresh game history
                        GameHistoryRefresh();
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ " + response.message);
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);
                }
            PlayerData.Instance.SetPlayerBalance();
            }
            
        }
        #endregion

        /// <summary>
        /// Target type for the wrapped history JSON built in FetchGameHistory.
        /// </summary>
        [Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// One ticket row, handed to GameHistoryData.SetData.
        /// </summary>
        [Serializable]
        public class GameHistoryItem
        {
            public string ticketId;
            public string gameId;
            public int played;
            public int won;
            public int end;
            public int status;
            public string statusName;
            public string result;
            public string drawtime;
            public string tickettime;
        }

        [Serializable]
        public class GameHistoryResponse
        {
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }

        [Serializable]
        public class ReportDetailsResponseWrapper
        {
            public ReportDetailsResponse data;
        }

        [Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }

        /// <summary>
        /// Integer totals that ReportDetailsData.SetData turns into label text with ToString.
        /// </summary>
        [Serializable]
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
    }
}
