/*
 * Drives an info screen with two switchable panels, a ticket history list and an account report,
 * each filled by a GET request to m_BaseUrl for the stored user, the game and a date range. Awake
 * wires every button and hides the pre-placed history rows, and OnEnable resets all ranges to
 * today and fetches both panels. Ticket actions read the row held in
 * GameHistoryData.currentlySelected and either post a cancel here or pass the ticket id to
 * ApiHandler, while claim-all posts JSON directly. After cancel and claim-all the balance is
 * refetched through PlayerData and the history is reloaded. Nested serializable classes give the
 * JSON shapes that JsonUtility reads and writes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;


namespace FunTarget
{
    /// <summary>
    /// Every serialized button, panel and parent must be assigned, since Awake and OnEnable use
    /// them without null checks.
    /// </summary>
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Read from the PlayerPrefs key user_id on each OnEnable and put into the history and
        /// report query strings; the ticket actions read the key again themselves.
        /// </summary>
        private string userId;
        /// <summary>
        /// Loaded once in Awake; only its baseUrl is used, copied into m_BaseUrl.
        /// </summary>
        private ApiConfig apiConfig;

        /// <summary>
        /// Sent as gameId in both GET queries and in the claim-all JSON body.
        /// </summary>
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";

        /// <summary>
        /// Kept as yyyy-MM-dd strings because they go into the query string unchanged; OnEnable
        /// overwrites them with today, so the inspector values matter only before the first enable.
        /// </summary>
        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        /// <summary>
        /// Replaced by today on enable and by the date pickers on the report apply button; also
        /// copied into the printed report summary as its from and to dates.
        /// </summary>
        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        // ==== Base URL ====
        public string m_BaseUrl;

        // ==== History UI ====
        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        /// <summary>
        /// Switched by ShowPanel together with ResultDetails, so at most one of the two is active.
        /// </summary>
        [SerializeField] private GameObject GameHistory;

        [SerializeField] private GameObject gameHistoryItemPrefab;
        /// <summary>
        /// Its existing GameHistoryData children are the only history rows; fetched entries are
        /// written into them in child order, and no new rows are created.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        // ==== Report/Result Details UI ====
        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;


        /// <summary>
        /// Instantiated once per successful report fetch; the data is shown only if the prefab
        /// carries ReportDetailsData.
        /// </summary>
        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Cleared of all children before each report result is shown, so at most one report row
        /// remains once the destroys take effect.
        /// </summary>
        [SerializeField] private Transform reportDetailsContentParent;
        public Button ReportRefresh;

        // ==== Date Selector Buttons ====
        public Button FetchWithSelectedDateHistory;
        public Button FetchWithSelectedDateReport;

        // Cancel Ticket
        [Header("Cancel Ticket")]
        public Button CancelTicketButton;

        // Calim Ticket
        [Header("Calim Ticket")]
        public Button CalimTicketButton;

        //Details 
        [Header("Details")]
        public Button m_DetailsButton;

        // Reprint Button

        [Header("Reprint Button")]
        public Button ReprintButton;

        //Report Print  Button

        [Header("Print Report Button")]
        public Button PrintReportButton;

        //AllClaim  Button

        [Header("All Claim Button")]
        public Button AllClaimButton;

        /// <summary>
        /// Shown when the history request fails and cleared at the start of each handled response.
        /// </summary>
        public GameObject m_HistoryNoData;
        /// <summary>
        /// Same role for the report panel.
        /// </summary>
        public GameObject m_ReportNoData;

        //cancel messagebox

        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        /// <summary>
        /// Holds the outcome text of the last cancel request; the box is hidden again two seconds
        /// later.
        /// </summary>
        public TextMeshProUGUI cancelTicketText;






        /// <summary>
        /// Runs before the first OnEnable, so m_BaseUrl and all listeners are set before the first
        /// fetches start.
        /// </summary>
        private void Awake()
        {
            // Load from Resources
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");

            // Without the asset, m_BaseUrl keeps whatever value was serialized, and every request
            // is built from it.
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }

            // Both no-data markers start hidden; the fetch coroutines show them only after a
            // failed request.
            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);




            // Toggle Listeners
            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            // Each tab button both switches panels and starts a fresh fetch for the panel it
            // opens.
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));

            // Date picker triggers
            FetchWithSelectedDateHistory.onClick.AddListener(OnNewDateSelectedHistory);
            // Apply buttons read the range chosen in the DateSelected singleton and refetch only
            // their own panel.
            FetchWithSelectedDateReport.onClick.AddListener(OnNewDateSelectedReport);

            // Refresh buttons reset the pickers and stored range to today before refetching.
            HistoryRefresh.onClick.AddListener(OnGameHistoryRefreshButtonClicked);

            ReportRefresh.onClick.AddListener(OnGameReportRefreshButtonClicked);

            // ✅ Cancel Ticket Button
            CancelTicketButton.onClick.AddListener(OnCancelTicketClicked);

            // Claim, details and reprint act on the currently selected history row and delegate
            // the request to ApiHandler.
            CalimTicketButton.onClick.AddListener(OnClaimTicketClicked);

            m_DetailsButton.onClick.AddListener(OnDetailsButtonClicked);
            ReprintButton.onClick.AddListener(OnReprintButtonClicked);

            // All-claim needs no selected row; it claims for the user and game in one request.
            AllClaimButton.onClick.AddListener(OnAllClaimButtonClicked);

            PrintReportButton.onClick.AddListener(OnPrintReportClicked);

            // Hides every pre-placed history row, inactive ones included, so no placeholder
            // content shows before the first response.
            GameHistoryData[] items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
            foreach (var item in items)
            {
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs on each activation, so reopening the panel drops any picked date range and reloads
        /// both panels for the current day.
        /// </summary>
        private void OnEnable()
        {

            // Get current user
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);

            // Uses the device's local date, so each range becomes the single current day.
            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            // Old report rows are removed here and again when the response arrives, so a stale
            // report is not shown while the request runs.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            GameReportRefresh();

            // Hides any cancel message left open when the panel was last disabled.
            cancelTicketMessageBox.SetActive(false);

            GameHistoryRefresh();

        }

        /// <summary>
        /// Stores the picked range in the fields, so later refreshes and tab switches reuse it
        /// until the next enable or refresh-button reset.
        /// </summary>
        private void OnNewDateSelectedHistory()
        {
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");
            Debug.Log($"Selected Date Range: {historyStartDate} to {historyEndDate}");
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// As the history handler; the stored range is also what OnPrintReportClicked prints.
        /// </summary>
        private void OnNewDateSelectedReport()
        {
            reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
            reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");
            Debug.Log($"Selected Date Range: {reportStartDate} to {reportEndDate}");
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// Used by OnEnable and the report refresh button; fetches with whatever range is stored.
        /// </summary>
        public void GameReportRefresh()
        {
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// Reached directly from OnEnable and claim-all, and through UIManager from RefreshInfo;
        /// uses the stored history range.
        /// </summary>
        public void GameHistoryRefresh()
        {
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        // ==== Panel Switch ====
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            // Compares against the two panel references, so any other object passed in hides both
            // panels.
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);
          

            // The button's Image acts as the highlight: only the pressed tab keeps its background
            // enabled.
            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);
           

            // Opening a tab always starts a new request, so its contents are reloaded on every
            // switch.
            if (activePanel == GameHistory)
            {
                StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            }
            else if (activePanel == ResultDetails)
            {
                StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
            }
        }

        // ==== Game History Fetch ====
        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            // Carries user, range and game; limit=10 asks for at most ten entries, and the rows
            // shown are further capped by the number of pre-placed slots.
            string url = $"{m_BaseUrl}/api/app/gamehistory?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}&limit=10";
            Debug.LogError("Game History URL: " + url);

            // The using block disposes the request when the coroutine leaves it, yield break
            // included.
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                // Cleared only after the response arrives, so an earlier failure's marker stays
                // visible while waiting.
                m_HistoryNoData.SetActive(false);


                // On a network or HTTP failure every row is hidden and the marker shown, so old
                // results never remain beside an error.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);

                    GameHistoryData[] RoundHistoryitems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                    foreach (var item in RoundHistoryitems)
                    {
                         item.gameObject.SetActive(false);
                    }
                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }

                Debug.Log("GameHistory Response: " + request.downloadHandler.text);

                // The raw body is wrapped as the value of a data field so it parses into
                // GameHistoryResponseWrapper; wrapper.data then holds the body's success, message
                // and entry list.
                string jsonMock = "{\"data\":" + request.downloadHandler.text + "}";
                var wrapper = JsonUtility.FromJson<GameHistoryResponseWrapper>(jsonMock);

                var response = wrapper.data;

                //First Hide All Previous Data
                GameHistoryData[] items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                // Hidden first so rows from a longer earlier result do not stay visible.
                foreach (var item in items)
                {
                    item.gameObject.SetActive(false);
                }

                // When the reply reports failure or has no entries, every row stays hidden and the
                // marker stays off.
                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);

                    // Stops at the shorter of the two counts; e.g. ten entries with six slots show
                    // the first six, and four entries with six slots leave the last two hidden.
                    for (int i = 0; i < response.data.Count && i < items.Length; i++)
                    {
                        var slot = items[i];
                        slot.gameObject.SetActive(true);
                        slot.SetData(response.data[i]);
                    }
                }
            }
        }


        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            // Same query as history but without a limit, against the accounts endpoint; the reply
            // is parsed as one summary object, not a list.
            string url = $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}";
            Debug.LogError("Report URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                m_ReportNoData.SetActive(false); //make false

                // Destroy takes effect at the end of the frame, so the old row disappears as the
                // new one is added.
                foreach (Transform child in reportDetailsContentParent)
                {
                    Destroy(child.gameObject);
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_ReportNoData.SetActive(true); //make true
                    Debug.LogError("Report Details Request Failed: " + request.error);
                    yield break;
                }

                Debug.Log("Report Details Response: " + request.downloadHandler.text);

                // Parsed without the wrapper used for history, straight into
                // ReportDetailsResponse.
                var response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                // A successful reply creates exactly one report row; otherwise the panel stays
                // empty with the marker hidden and only a warning is logged.
                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);
                    GameObject entryGO = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    var display = entryGO.GetComponent<ReportDetailsData>();
                    if (display != null)
                    {
                        display.SetData(response.data);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }


        /// <summary>
        /// Shape of the cancel reply; JsonUtility fills fields by exact name, so they must match
        /// the JSON keys.
        /// </summary>
        [System.Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }



        /// <summary>
        /// A selected row is checked first, then a stored user id; if either is missing the action
        /// ends with only a log warning.
        /// </summary>
        public void OnCancelTicketClicked()
        {
            print("Cancel Ticket Button Clicked");

            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            // Reads PlayerPrefs again rather than the field set in OnEnable; this local hides that
            // field.
            string userId = PlayerPrefs.GetString("user_id");

            StartCoroutine(CancelTicketAPI(selectedTicketId, userId));
        }

        /// <summary>
        /// Posts a form, not JSON, with ticketid and id fields; every outcome shows the message
        /// box, which is hidden again after two seconds.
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
                    Debug.LogError($"Cancel Ticket Request Failed: {request.error}");
                    cancelTicketMessageBox.SetActive(true);
                    cancelTicketText.text = "Failed to cancel ticket. Please try again.";
                }
                else
                {
                    Debug.Log($"Cancel Ticket Response: {request.downloadHandler.text}");
                    
                    // Parsing is wrapped so a malformed body still yields a message, and the
                    // coroutine goes on to the close timer and the refresh.
                    try
                    {
                        var response = JsonUtility.FromJson<CancelTicketResponse>(request.downloadHandler.text);
                        if (response.success)
                        {
                            cancelTicketMessageBox.SetActive(true);
                            cancelTicketText.text = "Ticket cancelled successfully";
                        }
                        else
                        {
                            cancelTicketMessageBox.SetActive(true);
                            // The server's own message is shown when it reports failure.
                            cancelTicketText.text = response.message;
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError($"Failed to parse cancel ticket response: {e.Message}");
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }

                // Invoke finds the method by its name string, so renaming DisableCancelMessageBox
                // would leave the box open with no compile error.
                Invoke("DisableCancelMessageBox", 2f);
            }

            // Runs after the request is disposed, on success and failure alike, updating balance
            // and history.
            RefreshInfo();

        }

        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }

        /// <summary>
        /// Refetches the balance through PlayerData and reloads history on the InfoPanel that
        /// UIManager holds, which is this one only if UIManager refers to it.
        /// </summary>
        public void RefreshInfo()
        {
            //PLayer Data
            PlayerData.Instance.SetPlayerBalance();
            //Current Panel Data Refresh

            UIManager.Instance.infoPanel.GameHistoryRefresh();


        }



        /// <summary>
        /// Resets both history pickers and the stored range to today, then reloads balance and
        /// history through RefreshInfo.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");
            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();

            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");

            RefreshInfo();
        }
        
        
        /// <summary>
        /// Same reset for the report side, but reloads only the report, not the balance.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");
            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();

            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            
            GameReportRefresh();
        }
        

        /// <summary>
        /// Same guards as cancel; the ticket id is handed to ApiHandler, which carries out the
        /// claim.
        /// </summary>
        public void OnClaimTicketClicked()
        {
            print("Cancel Ticket Button Clicked");

            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");

            if (!string.IsNullOrEmpty(UIManager.Instance.claimInputManager.claimInputField.text))
            {
                UIManager.Instance.claimInputManager.claimInputField.text = selectedTicketId;
            }

            ApiHandler.Instance.OnClaimButtonClicked(selectedTicketId);
        }


        /// <summary>
        /// Same selection and user id checks, then ApiHandler fetches the ticket's details by id.
        /// </summary>
        public void OnDetailsButtonClicked()
        {
            print("Details Button Clicked");

            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");

            ApiHandler.Instance.FetchTicketDetails(selectedTicketId);
        }

        /// <summary>
        /// Same guard pattern; reprinting is delegated to ApiHandler with only the ticket id.
        /// </summary>
        public void OnReprintButtonClicked()
        {
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");

            ApiHandler.Instance.OnReprintButtonClicked(selectedTicketId);

        }

        /// <summary>
        /// Prints what the report row currently displays: amounts come from its text fields and the
        /// dates from the stored report range.
        /// </summary>
        public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");

            // Get the first ReportDetailsData component in the Result Details panel
            var reportData = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();

            // No row exists until a report fetch succeeds, and each new fetch removes it, so
            // printing after a failure only logs a warning.
            if (reportData == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Prepare data from the UI elements
            ReportSummaryData reportDetails = new ReportSummaryData
            {
                retailerName = reportData.nameText.text,
                fromDate = reportStartDate,
                toDate = reportEndDate,
                
                salePoint = reportData.playPointsText.text,
                winPoint = reportData.winPointsText.text,
                claimPoint = reportData.claimText.text,
                commiPoint = reportData.commissionText.text,
                ntpPoint = reportData.ntpText.text
            };

            // Find BarcodeGenerator and print
            var barcodeGenerator = UIManager.Instance.barcodeGenerator;
            if (barcodeGenerator != null)
            {
                barcodeGenerator.PrintReportSummary(reportDetails);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_HorseRace not found!");
            }
        }


        /// <summary>
        /// Print payload; every value is the displayed string, so number formatting follows
        /// ReportDetailsData.SetData.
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


        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        /// <summary>
        /// Unlike cancel, sends a JSON body built by JsonUtility from AllClaimRequest, e.g.
        /// {"userId":"u1","gameId":"g1"}.
        /// </summary>
        private IEnumerator AllClaimCoroutine()
        {
            // Construct request body

            string userId = PlayerPrefs.GetString("user_id");
            string url = $"{m_BaseUrl}/api/app/allclaimbet";


            AllClaimRequest requestBody = new AllClaimRequest(userId, gameId);
            string jsonData = JsonUtility.ToJson(requestBody);

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                // The raw upload handler and explicit Content-Type are needed because
                // UnityWebRequest.Post with a form would send form encoding instead.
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
                        // claimDetails is null when the reply lacks it, so the loop uses an empty
                        // array instead.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }
                        // History is reloaded only when the server reports success.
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

                // Balance is refetched whatever the outcome, network errors included.
                PlayerData.Instance.SetPlayerBalance();
            }
        }

        // ====================== MODELS ======================

        [System.Serializable]
        public class AllClaimRequest
        {
            /// <summary>
            /// Field names become the JSON keys, so renaming them changes the request body.
            /// </summary>
            public string userId;
            public string gameId;

            public AllClaimRequest(string userId, string gameId)
            {
                this.userId = userId;
                this.gameId = gameId;
            }
        }

        [System.Serializable]
        public class AllClaimResponse
        {
            /// <summary>
            /// Filled by exact key name; missing keys leave defaults such as false, 0 and null.
            /// </summary>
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



        #region Data Usage



        /// <summary>
        /// Lets the history body be parsed after it has been wrapped as the value of a data field.
        /// </summary>
        [System.Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }



        /// <summary>
        /// One history entry as received; field names must match the JSON keys to be filled.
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
            /// <summary>
            /// Entries are written into the history rows in this order.
            /// </summary>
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
            /// <summary>
            /// A single summary object, copied field by field into ReportDetailsData's texts.
            /// </summary>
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


    }
    #endregion

}
