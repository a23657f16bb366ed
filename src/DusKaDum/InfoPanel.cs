/*
 * Runs an info screen with a ticket-history tab and an account-report tab. Each tab is loaded by a
 * GET coroutine that uses the ApiConfig base URL, the PlayerPrefs user id, gameId and that tab's
 * own start and end date strings. Those dates are set to today on enable, replaced by DateSelected
 * picks, or reset by the refresh buttons. History results fill a fixed set of pre-placed rows,
 * while a report result replaces the report list with one new row. Cancel and claim-all post from
 * here and then reload the balance through PlayerData; claim, details and reprint pass the
 * selected ticket id to ApiHandler.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace DusKaDum
{
    /// <summary>
    /// Awake calls into every button, both no-data objects and the history content parent without
    /// null checks, so each must be assigned in the inspector before the object first wakes.
    /// </summary>
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Re-read from PlayerPrefs on every enable and used by the two fetch coroutines; an absent
        /// key yields an empty string, and the action handlers read PlayerPrefs again into their
        /// own locals.
        /// </summary>
        private string userId;
        private ApiConfig apiConfig;
        /// <summary>
        /// Sent as gameId on every history, report and claim-all request.
        /// </summary>
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";

        /// <summary>
        /// Both history dates hold yyyy-MM-dd text and are overwritten with today's date on every
        /// enable, before either tab fetches.
        /// </summary>
        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        /// <summary>
        /// Same format and reset rule as the history dates, but this range may span several days
        /// and is also copied into the printed summary.
        /// </summary>
        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        /// <summary>
        /// Prefix for every endpoint; Awake replaces it with ApiConfig.baseUrl when the asset
        /// loads, otherwise the serialized value stays.
        /// </summary>
        public string m_BaseUrl;

        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        [SerializeField] private GameObject gameHistoryItemPrefab;
        /// <summary>
        /// Holds pre-placed GameHistoryData rows that every fetch reuses, so the history list never
        /// shows more entries than this parent contains.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Emptied on enable and on every report response, then given at most one instantiated row;
        /// printing looks up that row here.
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
        /// No-data markers: hidden on wake and at the start of each response handler, shown when a
        /// request fails.
        /// </summary>
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;

        /// <summary>
        /// Used by the cancel flow for every outcome message; hidden again two seconds later or on
        /// the next enable.
        /// </summary>
        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText;

        /// <summary>
        /// Awake runs once per object, so listeners are registered a single time even if the panel
        /// is enabled repeatedly, and the base URL is set before OnEnable can start any fetch.
        /// </summary>
        private void Awake()
        {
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

            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);

            // Each tab button passes its own panel to ShowPanel, which switches the view and
            // refetches that tab.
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

            // Hides every history row, inactive ones included, so rows appear only once a response
            // fills them.
            foreach (var item in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
            {
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// On every open, reloads the user id, resets all four dates to today, then starts a report
        /// fetch and a history fetch; both coroutines run at once, so either may finish first.
        /// </summary>
        private void OnEnable()
        {
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);
            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            // Removes the previous report right away, so it is gone while the new request waits.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            GameReportRefresh();
            cancelTicketMessageBox.SetActive(false);
            // Fetch initial data when panels are enabled
            GameHistoryRefresh();
        }

        /// <summary>
        /// Takes the history range from the DateSelected singleton and refetches with it; the range
        /// stays in the fields, so later ShowPanel switches reuse it until a refresh button resets
        /// it.
        /// </summary>
        private void OnNewDateSelectedHistory()
        {
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);

            // Fetch game history for selected dates
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }
        /// <summary>
        /// Report counterpart of the history date handler; the stored range is reused by later tab
        /// switches and by the printed summary.
        /// </summary>
        private void OnNewDateSelectedReport()
        {
            reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
            reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + reportStartDate + " to " + reportEndDate);

            // Fetch report details for selected dates
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        #region API Calls
        public void GameReportRefresh()
        {
            // Fetch report details (consecutive days)
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// Also reached from RefreshInfo through UIManager.Instance.infoPanel, and by claim-all
        /// after a successful claim.
        /// </summary>
        public void GameHistoryRefresh()
        {
            // Fetch game history (same date only)
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// Exactly one of the two panels ends up active, and only its button keeps its Image
        /// enabled as a highlight; then that tab is refetched, so each switch costs one request.
        /// </summary>
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);

            // Fetch game history (same date only)
            if (activePanel == GameHistory)
                StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            else if (activePanel == ResultDetails)
                // Fetch report details (consecutive days)
                StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }
        /// <summary>
        /// Asks for at most ten entries and shows them in the pre-placed rows: row i gets entry i,
        /// up to the smaller count, so 10 entries with 6 rows show 6, and 3 entries with 6 rows
        /// show 3 with the other 3 hidden.
        /// </summary>
        IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            // Values are appended without escaping, so the dates go out as the yyyy-MM-dd text
            // held in the fields.
            string url = m_BaseUrl + "/api/app/gamehistory?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId + "&limit=10";
            Debug.LogError("Game History URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                // Reset before the result is checked, so a marker left by an earlier failure does
                // not stay on after a success.
                m_HistoryNoData.SetActive(false);
                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);

                    // Disable all game history items when fetch fails
                    foreach (var item in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
                    {
                        item.gameObject.SetActive(false);
                    }
                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }

                // Nesting the body under a data key lets JsonUtility fill
                // GameHistoryResponseWrapper.data; the body itself supplies success, message and
                // the entry list.
                string wrappedJson = "{\"data\":" + request.downloadHandler.text + "}";
                Debug.Log("GameHistory Response: " + request.downloadHandler.text);
                GameHistoryResponse response = JsonUtility.FromJson<GameHistoryResponseWrapper>(wrappedJson).data;

                // Disable all existing prefab items first
                var existingItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                // Every row is hidden before refilling, so a shorter result leaves no rows from
                // the previous range; a false success flag or an empty list leaves them all
                // hidden.
                foreach (var item in existingItems)
                {
                    item.gameObject.SetActive(false);
                }

                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);
                    // Enable and update each item with API data
                    for (int i = 0; i < response.data.Count && i < existingItems.Length; i++)
                    {
                        // Rows follow GetComponentsInChildren order, which walks the hierarchy, so
                        // the first child row shows the first entry.
                        GameHistoryData item = existingItems[i];
                        item.gameObject.SetActive(true);
                        item.SetData(response.data[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches one account summary for the range and rebuilds the list with a single row. Old
        /// rows are destroyed before the result is checked, so a failed request leaves the list
        /// empty with the no-data marker on, while success false or null data leaves it empty and
        /// only logs the message.
        /// </summary>
        IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url = m_BaseUrl + "/api/app/accounts?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId;
            Debug.LogError("Report URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                m_ReportNoData.SetActive(false);
                // Clear previous report data
                foreach (Transform child in reportDetailsContentParent)
                {
                    Destroy(child.gameObject);
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_ReportNoData.SetActive(true);
                    Debug.LogError("Report Details Request Failed: " + request.error);
                    yield break;
                }

                Debug.Log("Report Details Response: " + request.downloadHandler.text);
                // Parsed directly, without the history wrapper, because ReportDetailsResponse
                // matches the body's top level.
                var response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                GameObject itemObj;
                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);
                    // Destroyed rows disappear at the end of the frame, so after it the list holds
                    // only this one row.
                    itemObj = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    var reportDetailsData = itemObj.GetComponent<ReportDetailsData>();
                    if (reportDetailsData != null)
                    {
                        reportDetailsData.SetData(response.data);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }

        /// <summary>
        /// Needs a selected history ticket and a stored user id, checked in that order; if either
        /// is missing it only logs a warning and sends nothing.
        /// </summary>
        public void OnCancelTicketClicked()
        {
            print("Cancel Ticket Button Clicked");
            
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId(); // e.g. "rfb8zkrp"

            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            // This local hides the userId field and is re-read from PlayerPrefs, so the cancel
            // uses the id stored now rather than the one read on enable.
            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(CancelTicketAPI(ticketId, userId));
        }

        /// <summary>
        /// Posts the ticket id and user id as form fields, reports the outcome in the message box,
        /// and then reloads balance and history.
        /// </summary>
        IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/cancelticket";

            WWWForm form = new WWWForm();
            form.AddField("ticketid", ticketId);
            form.AddField("id", userId);

            Debug.Log($"Sending CancelTicket request for Ticket ID: {ticketId}, User ID: {userId}");

            using (UnityWebRequest request = UnityWebRequest.Post(url, form))
            {
                yield return request.SendWebRequest();

                // Every outcome below, whether transport failure, success, refusal with the
                // server's message or a parse exception, activates the box before the two-second
                // hide is scheduled.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("Cancel Ticket Request Failed: " + request.error);
                    cancelTicketMessageBox.SetActive(true);
                    cancelTicketText.text = "Failed to cancel ticket. Please try again.";
                }
                else
                {
                    Debug.Log("Cancel Ticket Response: " + request.downloadHandler.text);

                    // Parse the response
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
                    catch (System.Exception e)
                    {
                        Debug.LogError("Failed to parse cancel ticket response: " + e.Message);
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }

                // Hide message after 2 seconds
                Invoke(nameof(DisableCancelMessageBox), 2f);
            }
            // Runs after the request whatever its outcome, reloading the balance without animation
            // and refetching history so the ticket's new status can show.
            RefreshInfo();
        }

        /// <summary>
        /// Called through Invoke by name, which requires a method without parameters.
        /// </summary>
        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }
        /// <summary>
        /// Reloads the balance without animation, then refetches history through the panel that
        /// UIManager holds.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// Resets both history pickers and the stored range to today, then reloads balance and
        /// history through RefreshInfo.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");

            // Reset from/to date pickers
            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();
            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            RefreshInfo();
        }

        /// <summary>
        /// Resets the report pickers and range to today and refetches only the report; unlike the
        /// history refresh it leaves the balance alone.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");

            // Reset from/to date pickers
            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();
            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            GameReportRefresh();
        }

        /// <summary>
        /// Field names must match the response keys, because JsonUtility maps by name; a missing
        /// key leaves false or null.
        /// </summary>
        [System.Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Handed to the printer; every value is display text, so the figures keep the formatting
        /// shown in the report row.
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

        /// <summary>
        /// Uses the same selection and user id checks as cancel, then asks ApiHandler to claim the
        /// selected ticket id; the claim input field is overwritten with that id only when it
        /// already holds text.
        /// </summary>
        public void OnClaimTicketClicked()
        {
            print("Cancel Ticket Button Clicked");

            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId(); // e.g. "rfb8zkrp"

            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");
            if (!string.IsNullOrEmpty(UIManager.Instance.claimInputManager.claimInputField.text))
            {
                UIManager.Instance.claimInputManager.claimInputField.text = ticketId;
            }
            ApiHandler.Instance.OnClaimButtonClicked(ticketId);
        }

        /// <summary>
        /// Same checks as cancel; only the ticket id is passed on, to
        /// ApiHandler.FetchTicketDetails.
        /// </summary>
        public void OnDetailsButtonClicked()
        {
            print("Details Button Clicked");

            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId(); // e.g. "rfb8zkrp"

            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            ApiHandler.Instance.FetchTicketDetails(ticketId);
        }

        /// <summary>
        /// Same checks as cancel; ApiHandler then handles the reprint of the selected ticket id.
        /// </summary>
        public void OnReprintButtonClicked()
        {

            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId(); // e.g. "rfb8zkrp"

            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            ApiHandler.Instance.OnReprintButtonClicked(ticketId);
        }

        /// <summary>
        /// Prints what is on screen: the labels of the first ReportDetailsData under the report
        /// list, with the dates taken from the stored report range rather than from the row. With
        /// no report row it logs and stops.
        /// </summary>
        public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");

            // Find the report details data component in the content parent's child
            ReportDetailsData reportData = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();
            if (reportData == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Map ReportDetailsData to ReportData
            ReportSummaryData printReportData = new ReportSummaryData
            {
                retailerName = reportData.nameText.text, // Assuming retailerName is tied to nameText
                fromDate = reportStartDate, // From InfoPanel
                toDate = reportEndDate, // From InfoPanel
                salePoint = reportData.playPointsText.text, // Maps to salePoint
                winPoint = reportData.winPointsText.text, // Maps to winPoint
                claimPoint = reportData.claimText.text, // Maps to claimPoint
                commiPoint = reportData.commissionText.text, // Maps to commiPoint
                ntpPoint = reportData.ntpText.text // Maps to ntpPoint
            };

            // Get the PrintTicket_DusKaDum instance
            PrintTicket_DusKaDum printer = UIManager.Instance.printTicket;
            // The printer comes from UIManager; if it is missing, only an error is logged.
            if (printer != null)
            {
                printer.PrintReportSummary(printReportData);
            }
            else
            {
                Debug.LogError("PrintTicket_DusKaDum not found!");
            }
        }

        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());            
        }

        /// <summary>
        /// Sends one JSON POST for this user and game, logs each returned claim, refetches history
        /// on success, and reloads the balance afterwards in every outcome.
        /// </summary>
        IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string url = m_BaseUrl + "/api/app/allclaimbet";

            // JsonUtility writes the AllClaimRequest field names as keys, so the body's keys are
            // exactly userId and gameId.
            string jsonData = JsonUtility.ToJson(new AllClaimRequest(userId, gameId));

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                // Unlike the cancel request, the body is sent as raw UTF-8 with a JSON content
                // type instead of form fields.
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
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
                        // A null claimDetails array is treated as empty, so the log loop cannot
                        // throw.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }
                        GameHistoryRefresh();
                    }
                    else
                    {
                        Debug.LogWarning("⚠\uFE0F " + response.message);
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);
                }
                // Sits after both branches inside the using block, so the balance reloads after
                // success, refusal and transport failure alike.
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        /// <summary>
        /// Its public field names become the JSON keys, so renaming them changes what the server
        /// receives.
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
        /// Only success decides the flow; message, totalWinAmount and claimDetails are only logged.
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

        #endregion API Calls

        #region Wrappers
        /// <summary>
        /// Receives the history body nested under the data key added before parsing.
        /// </summary>
        [System.Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// One history entry, mapped by field name and passed unchanged to a row's SetData.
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
            public string result;
            public string drawtime;
            public string tickettime;
        }

        /// <summary>
        /// Top level of the history body; data is the list the rows are filled from, in order.
        /// </summary>
        [System.Serializable]
        public class GameHistoryResponse
        {
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }

        [System.Serializable]
        public class ReportDetailsResponseWrapper
        {
            public ReportDetailsResponse data;
        }

        [System.Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }

        /// <summary>
        /// Report figures are ints, displayed by ReportDetailsData through ToString; name is
        /// displayed as text.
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
        #endregion Wrappers
    }
}
