/*
 * Runs the info screen, which has a game-history tab, an account-report tab and ticket actions on
 * the selected history row. Awake loads the base URL from ApiConfig and wires the buttons.
 * OnEnable reads the user id, resets both date ranges to today and starts both fetches, so every
 * URL built later uses that id. The history fetch fills row objects already placed under the
 * content parent, while the report fetch destroys and recreates a single item. Cancel and
 * all-claim post to the server and then refresh balance and history; claim, details and reprint
 * pass the selected ticket id to ApiHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text;
using TMPro;
using DG.Tweening;

namespace Lucky12Fruit
{
    public class InfoPanel : MonoBehaviour
    {
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";
        /// <summary>
        /// Filled in OnEnable; PlayerPrefs.GetString returns an empty string when the key is
        /// absent, and that empty id then goes into the URLs.
        /// </summary>
        private string userId;
        private ApiConfig apiConfig;
        /// <summary>
        /// Overwritten in Awake when ApiConfig loads; otherwise the Inspector value is used for
        /// every request.
        /// </summary>
        public string m_BaseUrl;

        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        [SerializeField] private GameObject gameHistoryItemPrefab;
        /// <summary>
        /// Holds the pre-placed GameHistoryData rows; the history fetch creates none, so their
        /// count caps how many tickets can be shown.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Children here are destroyed and replaced on each report fetch.
        /// </summary>
        [SerializeField] private Transform reportDetailsContentParent;
        public Button ReportRefresh;
        public Button FetchWithSelectedDateHistory;
        public Button FetchWithSelectedDateReport;

        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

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

        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText;

        // Add these GameObjects for no data panels
        public GameObject m_HistoryNoData;    // Set this in Inspector
        public GameObject m_ReportNoData;     // Set this in Inspector

        private void Awake()
        {
            // Resources.Load looks for an asset named ApiConfig in a Resources folder; when none
            // is found, only an error is logged and m_BaseUrl keeps its serialized value.
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                m_BaseUrl = apiConfig.baseUrl; // Set base URL from ApiConfig
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }

            // Initialize no data panels as hidden
            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);

            // Tab buttons go through ShowPanel, which switches panels and also refetches that
            // tab's data.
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
            PrintReportButton.onClick.AddListener(OnPrintReportClicked);
            AllClaimButton.onClick.AddListener(OnAllClaimButtonClicked);

            // Passing true includes inactive rows, so every pooled row is hidden before the first
            // fetch fills any.
            foreach (var data in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
            {
                data.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            userId = PlayerPrefs.GetString("user_id");

            Debug.LogError(".......User ID: " + userId);

            // Ranges are reset on every enable, so dates picked before closing the panel are not
            // kept when it reopens.
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            // Clears the report at once on enable; FetchReportDetails clears again when its
            // response arrives.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            // The report and history coroutines run side by side; neither waits for the other.
            GameReportRefresh();

            cancelTicketMessageBox.SetActive(false);

            GameHistoryRefresh();
        }

        /// <summary>
        /// Takes the range from the DateSelected pickers and sends it as given; nothing checks that
        /// the start date comes before the end date.
        /// </summary>
        private void OnNewDateSelectedHistory()
        {
            DateTime fromDate = DateSelected.Instance.GetHistoryFromDate();
            DateTime toDate = DateSelected.Instance.GetHistoryToDate();

            historyStartDate = fromDate.ToString("yyyy-MM-dd");
            historyEndDate = toDate.ToString("yyyy-MM-dd");

            Debug.Log($"Selected Date Range: {historyStartDate} to {historyEndDate}");

            // Call your web request method here
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        private void OnNewDateSelectedReport()
        {
            DateTime fromDateReport = DateSelected.Instance.GetReportFromDate();
            DateTime toDateReport = DateSelected.Instance.GetReportToDate();

            reportStartDate = fromDateReport.ToString("yyyy-MM-dd");
            reportEndDate = toDateReport.ToString("yyyy-MM-dd");

            Debug.Log($"Selected Date Range: {reportStartDate} to {reportEndDate}");

            // Call your web request method here
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        public void GameReportRefresh()
        {
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// Public entry used by RefreshInfo and AllClaimCoroutine to reload history with the stored
        /// range.
        /// </summary>
        public void GameHistoryRefresh()
        {
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// Shows only the chosen panel and uses each tab button's Image as its highlight, enabled
        /// only on the active tab. It then refetches with the range already stored, so switching
        /// tabs does not reset dates.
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
        /// The request asks for at most 10 tickets, and the rows shown are the smaller of the item
        /// count and the number of pooled rows. Example: 10 items and 6 rows show the first 6.
        /// </summary>
        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            // Construct the URL for the game history
            string url = $"{m_BaseUrl}/api/app/gamehistory?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}&limit=10";
            Debug.LogError("Game History URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                // Send the request
                yield return request.SendWebRequest();

                // Hide no data panel by default
                m_HistoryNoData.SetActive(false);

                // On a transport or HTTP failure every row is hidden and the no-data panel is
                // shown.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    // Show no data panel on error
                    m_HistoryNoData.SetActive(true);

                    // Clear existing history
                    foreach (GameHistoryData child in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
                    {
                        child.gameObject.SetActive(false);
                    }
                    Debug.LogError($"Request failed: {request.error}");
                }
                else
                {
                    Debug.Log("GameHistory Response: " + request.downloadHandler.text);

                    // The body is nested under a data key so GameHistoryResponseWrapper.data
                    // receives it; the body must therefore be a JSON object whose keys match
                    // GameHistoryResponse.
                    string wrappedJson = "{\"data\":" + request.downloadHandler.text + "}";
                    // JsonUtility.FromJson throws on malformed JSON. That would end the coroutine
                    // here, before the rows below are hidden, so the previous rows would stay
                    // visible.
                    GameHistoryResponse response = JsonUtility.FromJson<GameHistoryResponseWrapper>(wrappedJson).data;

                    // Every row is hidden before filling, so a shorter result leaves no rows from
                    // the previous fetch showing.
                    GameHistoryData[] dataObjects = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                    foreach (GameHistoryData child in dataObjects)
                    {
                        child.gameObject.SetActive(false);
                    }

                    // A successful request with success false or no items leaves every row hidden
                    // and the no-data panel hidden too; that panel appears only in the
                    // failed-request branch.
                    if (response.success && response.data != null && response.data.Count > 0)
                    {
                        // Data exists, keep no data panel hidden
                        m_HistoryNoData.SetActive(false);

                        for (int i = 0; i < response.data.Count && i < dataObjects.Length; i++)
                        {
                            GameHistoryData ticket = dataObjects[i];
                            ticket.gameObject.SetActive(true);
                            ticket.SetData(response.data[i]);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Fetches one account summary for the range, so at most one ReportDetailsData item exists
        /// under the parent after it finishes.
        /// </summary>
        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            // Construct the URL for the report
            string url = $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}";
            Debug.LogError("Report URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                // Send the request
                yield return request.SendWebRequest();

                // Hide no data panel by default
                m_ReportNoData.SetActive(false);

                // Clear existing report
                foreach (Transform child in reportDetailsContentParent)
                {
                    Destroy(child.gameObject);
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    // Show no data panel on error
                    m_ReportNoData.SetActive(true);
                    Debug.LogError($"Report Details Request Failed: {request.error}");
                }
                else
                {
                    Debug.Log("Report Details Response: " + request.downloadHandler.text);

                    // Unlike history, the body is parsed directly as ReportDetailsResponse with no
                    // wrapping.
                    ReportDetailsResponse response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                    if (response.success && response.data != null)
                    {
                        // Data exists, keep no data panel hidden
                        m_ReportNoData.SetActive(false);

                        // Create single report item
                        GameObject reportObj = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                        ReportDetailsData reportData = reportObj.GetComponent<ReportDetailsData>();

                        if (reportData != null)
                        {
                            reportData.SetData(response.data);
                        }
                    }
                    else
                    {
                        // A response with success false only logs the server message; the no-data
                        // panel stays hidden.
                        Debug.LogWarning($"Failed to load report details: {response.message}");
                    }
                }
            }
        }

        [Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Needs a selected row and a stored user_id; without either it only logs a warning and
        /// sends nothing.
        /// </summary>
        public void OnCancelTicketClicked()
        {
            print("Cancel Ticket Button Clicked");
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId();

            // Get userId from PlayerPrefs
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(CancelTicketAPI(ticketId, userId));

        }

        /// <summary>
        /// Posts a form-encoded body with fields ticketid and id. The result is shown in the
        /// message box, and the box is hidden again two seconds later in every branch.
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

                    // Parse the JSON response
                    try
                    {
                        // The try block guards only the parse and the message update. A parse
                        // exception shows a generic message instead of ending the coroutine.
                        CancelTicketResponse response = JsonUtility.FromJson<CancelTicketResponse>(request.downloadHandler.text);

                        if (response.success)
                        {
                            // If success is true, show success message
                            cancelTicketMessageBox.SetActive(true);
                            cancelTicketText.text = "Ticket cancelled successfully";
                        }
                        else
                        {
                            // If success is false, show the message from the response
                            cancelTicketMessageBox.SetActive(true);
                            // On success false the server's message text is shown as it is.
                            cancelTicketText.text = response.message;
                        }
                    }
                    catch (Exception e)
                    {
                        // If JSON parsing fails
                        Debug.LogError("Failed to parse cancel ticket response: " + e.Message);
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }

                // Invoke finds the method by its name string, so renaming DisableCancelMessageBox
                // means changing this string as well.
                Invoke("DisableCancelMessageBox", 2f);
            }

            // Runs after the request is disposed, whether the cancel worked or not, so balance and
            // history are reloaded either way.
            RefreshInfo();
        }



        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }

        /// <summary>
        /// History is reloaded through UIManager.Instance.infoPanel rather than this instance, so
        /// it refreshes whichever InfoPanel that field points to.
        /// </summary>
        public void RefreshInfo()
        {
            // Call PlayerData's SetPlayerBalance
            PlayerData.Instance.SetPlayerBalance(false);

            // Call GameHistoryRefresh from InfoPanel
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// Resets both history pickers and the stored range to today, then goes through
        /// RefreshInfo, so the balance is reloaded as well as the history.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");

            // Reset Date Pickers
            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();

            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            RefreshInfo();
        }

        /// <summary>
        /// The report version resets the report pickers and range but does not touch the balance.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {

            Debug.Log("Game Report Refresh Button Clicked");

            // Reset Date Pickers
            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();

            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            GameReportRefresh();
        }

        /// <summary>
        /// The claim input field is overwritten with the selected ticket id only when it already
        /// holds text; in either case ApiHandler receives the selected id.
        /// </summary>
        public void OnClaimTicketClicked()
        {
            print("Cancel Ticket Button Clicked");
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId();

            // Get userId from PlayerPrefs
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
        /// Uses the same selection and user_id checks as cancel, then asks ApiHandler to load
        /// details for the selected ticket.
        /// </summary>
        public void OnDetailsButtonClicked()
        {
            print("Details Button Clicked");
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId();

            // Get userId from PlayerPrefs
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            ApiHandler.Instance.FetchTicketDetails(ticketId);
        }

        /// <summary>
        /// Uses the same selection and user_id checks as cancel, then asks ApiHandler to reprint
        /// the selected ticket.
        /// </summary>
        public void OnReprintButtonClicked()
        {
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string ticketId = GameHistoryData.currentlySelected.GetTicketId();

            // Get userId from PlayerPrefs
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            ApiHandler.Instance.OnReprintButtonClicked(ticketId);
        }

        /// <summary>
        /// Builds the printed summary from the label text of the first ReportDetailsData under the
        /// report parent, so the print matches what is on screen. The dates come from the stored
        /// report range strings.
        /// </summary>
        public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");

            ReportDetailsData report = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();

            if (report == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Values are copied as displayed strings, not as the integers from the response.
            ReportSummaryData summary = new ReportSummaryData
            {
                retailerName = report.nameText.text,
                fromDate = reportStartDate,
                toDate = reportEndDate,
                salePoint = report.playPointsText.text,
                winPoint = report.winPointsText.text,
                claimPoint = report.claimText.text,
                commiPoint = report.commissionText.text,
                ntpPoint = report.ntpText.text
            };

            // Call the BarcodeGenerator to print the summary
            BarcodeGenerator_12Fruit barcodeGen = UIManager.Instance.barcodeGenerator;
            if (barcodeGen != null)
            {
                barcodeGen.PrintReportSummary(summary);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_HorseRace not found!");
            }
        }

        public void OnAllClaimButtonClicked()
        {
            // Runs as a coroutine because it waits on a web request.
            StartCoroutine(AllClaimCoroutine());
        }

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
        /// JsonUtility.ToJson uses the field names as keys, so the body is {"userId":…,"gameId":…}.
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

        /// <summary>
        /// Keys in the response must match these field names exactly; missing keys leave false,
        /// null or 0.
        /// </summary>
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
        /// Sends a raw UTF-8 JSON body with an explicit Content-Type header, unlike the form post
        /// used for cancel.
        /// </summary>
        IEnumerator AllClaimCoroutine()
        {
            string userid = PlayerPrefs.GetString("user_id");
            string url = $"{m_BaseUrl}/api/app/allclaimbet";
            string requestBody = JsonUtility.ToJson(new AllClaimRequest(userid, gameId));

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(requestBody);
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
                        Debug.Log($"🎉 {response.message}");

                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");
                        // Falls back to an empty array when claimDetails is missing, so the loop
                        // never runs on null.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }

                        // History is reloaded only when the server reports success.
                        GameHistoryRefresh();
                    }
                    else
                    {
                        Debug.LogWarning($"⚠\uFE0F {response.message}");
                    }
                }
                else
                {
                    Debug.LogError($"❌ API Error: {www.error}");
                }

                // Always refresh player balance
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        [Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// JsonUtility maps JSON keys to these fields by exact name; a missing key leaves null for
        /// strings and 0 for ints.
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
        /// Integer totals from the accounts endpoint; ReportDetailsData turns each one into label
        /// text.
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
