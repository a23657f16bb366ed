/*
 * Drives a two-tab panel that shows a player's ticket history and an account report, both fetched
 * over HTTP, plus actions on a chosen ticket. Awake loads the base URL from an ApiConfig asset and
 * wires every button. OnEnable resets both date ranges to today and starts both fetches as
 * separate coroutines. History rows are pre-placed GameHistoryData children that get hidden and
 * refilled, while the report is a single prefab instance that is destroyed and recreated on each
 * fetch. The ticket actions read GameHistoryData.currentlySelected, and cancel and all-claim both
 * refresh the player balance afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace LuckyCards12_LanvoNo
{
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Parsed by JsonUtility from the cancel response. Keys missing from the body keep their
        /// defaults, so a response without success counts as a failure.
        /// </summary>
        [System.Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// gameId is sent with the history, report and all-claim requests.
        /// </summary>
        [HeaderAttribute("API Configuration")]
        public string gameId = "wbzegyzA";

        /// <summary>
        /// OnEnable and the refresh handlers overwrite these inspector defaults with today's local
        /// date in yyyy-MM-dd form, and the strings go into the query unchanged.
        /// </summary>
        [HeaderAttribute("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        [HeaderAttribute("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        /// <summary>
        /// Read from the PlayerPrefs key "user_id" each time the panel is enabled, and used by both
        /// fetches. It is an empty string when the key is absent.
        /// </summary>
        private string userId;

        private ApiConfig apiConfig; // Loaded from Resources
        /// <summary>
        /// Awake overwrites this only when ApiConfig loads. Otherwise it keeps its serialized
        /// value, and a null value makes the URLs start directly with "/api/...".
        /// </summary>
        public string m_BaseUrl; // Actual value set in Awake

        [HeaderAttribute("History Panel")]
        [SerializeField] private Button m_GameHistory;  // Game history button
        [SerializeField] private GameObject GameHistory; // Panel is game history 
        [SerializeField] private GameObject gameHistoryItemPrefab; // Prefab for game history items
        /// <summary>
        /// The rows must already exist under this parent because history rows are never
        /// instantiated. Their count caps how many tickets can show.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent; // Parent for game history items
        public Button HistoryRefresh; // Refresh button for game history
        
        [HeaderAttribute("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;  // Result details button
        [SerializeField] private GameObject ResultDetails; // Panel is result details 
        [SerializeField] private GameObject reportDetailsItemPrefab; // Prefab for report details items
        /// <summary>
        /// OnPrintReportClicked reads the first ReportDetailsData found under this parent.
        /// </summary>
        [SerializeField] private Transform reportDetailsContentParent; // Parent for report details items
        public Button ReportRefresh; // Refresh button for report details
        
        public Button FetchWithSelectedDateHistory; // Date range fetch button
        public Button FetchWithSelectedDateReport; // Date range fetch button
        
        [HeaderAttribute("Cancel Ticket")]
        public Button CancelTicketButton; // Button to trigger cancel ticket API
        
        [HeaderAttribute("Calim Ticket")]
        public Button CalimTicketButton;
        
        [HeaderAttribute("Details")]
        public Button m_DetailsButton;

        [HeaderAttribute("Reprint Button")]
        public Button ReprintButton;
        
        [HeaderAttribute("Print Report Button")]
        public Button PrintReportButton;
        
        [HeaderAttribute("All Claim Button")]
        public Button AllClaimButton;
        
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;

        [HeaderAttribute("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox; // Assign in Inspector
        public TextMeshProUGUI cancelTicketText; // Assign in Inspector

        private void Awake()
        {
            // Load from Resources folder
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            // Resources.Load returns null when no asset named ApiConfig sits in a Resources
            // folder. In that case only an error is logged and the URL is left as it was.
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                m_BaseUrl = apiConfig.baseUrl; // Set from ScriptableObject
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }

            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);

            // Each lambda passes both the tab button and its panel so ShowPanel can switch the
            // panel and the tab highlight together.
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
            
            // The true argument includes inactive rows, so every pre-placed row starts hidden
            // until the first fetch fills it.
            GameHistoryData[] items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
            foreach (var item in items)
            {
                item.gameObject.SetActive(false);
            }
        }

        void OnEnable()
        {
            // Re-read on every enable so the fetches below use the currently stored login.
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId); // Ensure this is the correct user ID

            // Re-enabling always resets both ranges to today, so a range picked earlier is not
            // kept.
            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            
            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            // Clears any old report before the new fetch starts. FetchReportDetails clears again
            // once its response arrives.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            GameReportRefresh();
            
            cancelTicketMessageBox.SetActive(false); // Disable the message box initially
            // Runs alongside the report fetch. Neither waits for the other.
            GameHistoryRefresh();
        }
        
        void OnNewDateSelectedHistory()
        {
            // Stored in the fields so later refreshes and tab switches reuse this range.
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");
            Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        void OnNewDateSelectedReport()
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
        /// Exactly one panel ends up active and only its tab button's image is enabled. Every
        /// switch refetches that tab's stored range.
        /// </summary>
        void ShowPanel(Button activeButton, GameObject activePanel)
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
        
        //-----------------------------------------------------------------
        IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            // limit=10 caps the list on the server side. The display is further capped by the
            // number of pre-placed rows.
            string url =
                $"{m_BaseUrl}/api/app/gamehistory?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}&limit=10";
            Debug.LogError("Game History URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                // Cleared first. It is shown again only if the request itself fails.
                m_HistoryNoData.SetActive(false);

                // On a transport or HTTP failure every row is hidden so tickets from an earlier
                // fetch are not shown beside the no-data message.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);

                    GameHistoryData[] Items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);

                    foreach (var item in Items)
                    {
                        item.gameObject.SetActive(false);
                    }

                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }

                Debug.Log("GameHistory Response: " + request.downloadHandler.text);

                // The body is nested under a data key so it parses into
                // GameHistoryResponseWrapper, whose data field then carries the body's success,
                // message and item list.
                string wrappedJson = "{\"data\":" + request.downloadHandler.text + "}";
                GameHistoryResponse response = JsonUtility.FromJson<GameHistoryResponseWrapper>(wrappedJson).data;

                // Cache all existing prefab items
                GameHistoryData[] items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);

                // Always hide all existing items first
                foreach (var item in items)
                {
                    item.gameObject.SetActive(false);
                }

                // Show and populate items from response
                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);
                    // Example: with 3 items and 6 rows, rows 0 to 2 are filled and the other rows
                    // stay hidden. With 10 items and 6 rows, only the first 6 items show.
                    for (int i = 0; i < response.data.Count && i < items.Length; i++)
                    {
                        var item = items[i];
                        item.gameObject.SetActive(true);
                        item.SetData(response.data[i]);
                    }
                }
            }
        }

        //-----------------------------------------------------
        IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url =
                $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}";
            Debug.LogError("Report URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                m_ReportNoData.SetActive(false);
                // Always clean previous UI items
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

                // The body is parsed directly as ReportDetailsResponse, so the keys success,
                // message and data must sit at its top level.
                ReportDetailsResponse response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                // A successful response always produces exactly one new report row, built from the
                // single data object.
                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);
                    GameObject go = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    ReportDetailsData component = go.GetComponent<ReportDetailsData>();

                    if (component != null)
                    {
                        component.SetData(response.data);
                    }
                }
                else
                {
                    // In this case m_ReportNoData stays hidden and nothing is shown in the list.
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }

        // Root response wrapper (since "data" is nested)
        [System.Serializable]
        public class ReportDetailsResponseWrapper
        {
            public ReportDetailsResponse data;
        }

        /// <summary>
        /// JsonUtility matches fields to JSON keys by exact name, so renaming any field here stops
        /// that value from being read.
        /// </summary>
        [System.Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }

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

        [System.Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }
        
        /// <summary>
        /// result holds the rank character then the suit character, tickettime is a date and a time
        /// separated by a space, and statusName is displayed while status is not.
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
        
        [System.Serializable]
        public class GameHistoryResponse
        {
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }
        
        // Handle Cancel Ticket
        
        public void OnCancelTicketClicked()
        {
            // API Request for Cancel Ticket
            print("Cancel Ticket Button Clicked");
            // Each ticket action needs both a selected row and a stored user_id, and otherwise
            // only logs and returns.
            if (GameHistoryData.currentlySelected == null )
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
        
        IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/cancelticket";

            // Sent as a form-encoded POST with the fields ticketid and id.
            WWWForm form = new WWWForm();
            form.AddField("ticketid", ticketId);
            form.AddField("id", userId);

            Debug.Log("Sending CancelTicket request for Ticket ID: " + ticketId + ", User ID: " + userId);

            using (UnityWebRequest request = UnityWebRequest.Post(url, form))
            {
                yield return request.SendWebRequest();

                // A transport or HTTP failure shows a generic message instead of a server message.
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

                        // When success is false, the server's own message is shown.
                        if (response.success )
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
                    catch (System.Exception ex)
                    {
                        Debug.LogError("Failed to parse cancel ticket response: " + ex.Message);
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }
                
                // Invoke finds the method by its name string, so renaming DisableCancelMessageBox
                // breaks the auto-hide. Every path reaches this line, so the box always hides
                // after 2 seconds.
                Invoke("DisableCancelMessageBox", 2f); // Auto-hide after 2 seconds
            }
            // Runs after the request finishes, whatever its outcome, so the balance and the list
            // reflect any cancellation.
            RefreshInfo();
        }
        
        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }
        
        /// <summary>
        /// Updates the balance and then the history list through UIManager's infoPanel reference,
        /// which refetches with that instance's stored history range.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");
            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();
            
            // These fields only affect the next fetch when UIManager.Instance.infoPanel is this
            // component.
            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            RefreshInfo();
        }
        
        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");
            // Resets the pickers and the stored range to today, then refetches the report only.
            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();
            
            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            GameReportRefresh();
        }

        public void OnClaimTicketClicked()
        {
            print("Cancel Ticket Button Clicked");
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
            
            if (!string.IsNullOrEmpty(UIManager.Instance.claimInputManager.claimInputField.text))
            {
                UIManager.Instance.claimInputManager.claimInputField.text = ticketId;
            }
            // The claim itself is handled by ApiHandler, which receives only the selected ticket
            // ID.
            ApiHandler.Instance.OnClaimButtonClicked(ticketId);
        }

        public void OnDetailsButtonClicked()
        {
            print("Details Button Clicked");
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
            
            // Only the ticket ID is passed on. The userId read above is not part of the call.
            ApiHandler.Instance.FetchTicketDetails(ticketId);
        }
        
        public void OnReprintButtonClicked()
        {
            //Reprint the ticket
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

            // Only the ticket ID is passed on. The userId read above is not part of the call.
            ApiHandler.Instance.OnReprintButtonClicked(ticketId);
        }
        
        public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");
            // Get the report data from UI
            ReportDetailsData report = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();
            // Null when no fetch has succeeded since the last clear, because only a successful
            // fetch creates a report row.
            if (report == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // The dates come from the stored report range. The point values are the formatted
            // strings written by ReportDetailsData.SetData.
            ReportSummaryData reportData = new ReportSummaryData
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

            var generator = UIManager.Instance.barcodeGenerator;
            if (generator != null)
            {
                generator.PrintReportSummary_LanvoNo(reportData);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_HorseRace not found!");
            }
        }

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
        /// JsonUtility.ToJson writes these two fields as the keys userId and gameId of the request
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
        /// claimDetails stays null when the response has no such key, which the loop below allows
        /// for.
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
        
        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }
        
        IEnumerator AllClaimCoroutine()
        {
            // No HasKey check is made here, so an empty user ID is sent when the key is absent.
            string userId = PlayerPrefs.GetString("user_id");
            string url = m_BaseUrl + "/api/app/allclaimbet";

            AllClaimRequest requestData = new AllClaimRequest(userId, gameId);
            string jsonData = JsonUtility.ToJson(requestData);

            // Built by hand to send a raw JSON body, unlike the form POST used for cancel.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] jsonToSend = new UTF8Encoding().GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(jsonToSend);
                // A request built with this constructor has no download handler by default.
                // Without this buffer, downloadHandler.text could not be read.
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
                        
                        // If claimDetails is missing from the response, JsonUtility leaves it
                        // null, so an empty array is walked instead.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }
                        // The history list is refreshed only when the claim succeeds.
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
                // The balance is refreshed on every outcome, including request errors.
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }
    }
}
