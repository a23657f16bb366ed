/*
 * Drives an info screen with two tabs, ticket history and an account report, each loaded by a GET
 * request built from the ApiConfig base URL, the stored user id, a game id and a yyyy-MM-dd date
 * range. Awake wires every button once. OnEnable resets all four dates to today and fetches both
 * tabs. Date-picker, refresh and tab buttons then refetch through the same two coroutines. Ticket
 * actions use the row in GameHistoryData.currentlySelected and either call the cancel endpoint
 * here or pass the ticket id to ApiHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using DG.Tweening;
using TMPro;

namespace AlreRo
{
    /// <summary>
    /// Every serialized reference must be assigned in the Inspector, because Awake and OnEnable
    /// call into them without null checks.
    /// </summary>
    public class InfoPanel : MonoBehaviour
    {
        #region API ConFigurations
        /// <summary>
        /// Sent as the gameId query parameter by both fetches, and as a field of the claim-all
        /// body.
        /// </summary>
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";
        /// <summary>
        /// Copied from PlayerPrefs in OnEnable and used by both fetch coroutines; the ticket
        /// handlers read PlayerPrefs again into a local of the same name.
        /// </summary>
        private string userId;
        #endregion
        #region Base URL Configuration
        /// <summary>
        /// Loaded from Resources in Awake; m_BaseUrl takes its baseUrl and prefixes every endpoint,
        /// so if the asset is missing the field keeps its serialized Inspector value.
        /// </summary>
        private ApiConfig apiConfig;
        public string m_BaseUrl;
        #endregion
        #region Game History Panel Variables

        /// <summary>
        /// OnEnable and the refresh handler overwrite both history dates with today, so the
        /// Inspector values matter only before the first enable; the strings go into the query
        /// unchanged.
        /// </summary>
        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        [SerializeField] private GameObject gameHistoryItemPrefab;
        /// <summary>
        /// Its GameHistoryData children are a fixed pool of rows. Fetches toggle and refill them
        /// but never create or destroy them, so the pool size caps how many tickets can be shown.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;
        #endregion
        #region Result Details Panel Variables

        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Unlike the history pool, each fetch destroys this parent's children and instantiates one
        /// new report item on a successful reply.
        /// </summary>
        [SerializeField] private Transform reportDetailsContentParent;
        public Button ReportRefresh;
        #endregion
        #region From and To Date Variables
        public Button FetchWithSelectedDateHistory;
        public Button FetchWithSelectedDateReport;
        #endregion
        #region Cancel Ticket Variables
        [Header("Cancel Ticket")]
        public Button CancelTicketButton;
        #endregion
        #region Calim Ticket Variables
        [Header("Calim Ticket")]
        public Button CalimTicketButton;
        #endregion
        #region Details Variables
        [Header("Details")]
        public Button m_DetailsButton;
        #endregion
        #region Reprint Button

        [Header("Reprint Button")]
        public Button ReprintButton;
        #endregion
        #region Report Print Button
        [Header("Print Report Button")]
        public Button PrintReportButton;
        #endregion
        #region All Claim Button
        [Header("All Claim Button")]
        public Button AllClaimButton;
        #endregion
        #region NoData Fields
        /// <summary>
        /// Each marker is hidden when a reply arrives and shown again only when that request fails
        /// at the network or HTTP level.
        /// </summary>
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;
        #endregion
        #region Cancel Ticket Message Box UI
        /// <summary>
        /// Popup for cancel results; CancelTicketAPI shows it and schedules DisableCancelMessageBox
        /// to hide it.
        /// </summary>
        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText;
        #endregion


        #region Awake
        /// <summary>
        /// Listeners are added here rather than in OnEnable, so reopening the panel does not stack
        /// duplicate handlers on the buttons.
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
            // Both no-data markers start hidden; the fetch coroutines decide later whether to show
            // them.
            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);
            // History Tab Button 

            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));

            // The fetch buttons read the range from the DateSelected singleton, while the refresh
            // buttons reset the pickers and the stored range to today.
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

            // The true argument includes inactive rows, so every pooled history row is hidden and
            // none shows placeholder content before the first fetch fills it.
            GameHistoryData[] allPrefs = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
            foreach (GameHistoryData item in allPrefs)
            {
                item.gameObject.SetActive(false);
            }
        }
        #endregion

        #region OnEnable
        /// <summary>
        /// Runs on every enable. It rereads the user id, resets all four date strings to today,
        /// clears the report list, hides the cancel popup and starts both fetches, which then run
        /// concurrently against separate UI.
        /// </summary>
        void OnEnable()
        {
            // If the key is absent, GetString returns an empty string, and both fetch URLs then
            // carry an empty id.
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            GameReportRefresh();

            cancelTicketMessageBox.SetActive(false);

            GameHistoryRefresh();
        }
        #endregion

        #region New Date Selected
        /// <summary>
        /// Stores the picker range so later refreshes and tab switches reuse it, then fetches
        /// history for it; the report handler below does the same for the report range.
        /// </summary>
        void OnNewDateSelectedHistory()
        {
            // Called when new date is selected in DatePicker
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");
            Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }
        void OnNewDateSelectedReport()
        {
            // Called when new date is selected in DatePicker
            reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
            reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");
            Debug.Log("Selected Date Range: " + reportStartDate + " to " + reportEndDate);
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }
        #endregion

        #region Refresh
        //Refresh button for Report Panel
        public void GameReportRefresh()
        {
            // Public entry points that refetch with the stored range; RefreshInfo reaches
            // GameHistoryRefresh through UIManager.
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }
        //Refresh button for History Panel
        public void GameHistoryRefresh()
        {
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }
        #endregion

        #region Show Panel
        /// <summary>
        /// Each panel is active only when it is the one passed in, and a tab button's Image is
        /// enabled only for the active tab, acting as its highlight. Switching tabs refetches with
        /// that tab's stored range. Example: ShowPanel(m_ResultDetails, ResultDetails) hides
        /// GameHistory, turns off the history button image, turns on the report image and starts
        /// FetchReportDetails.
        /// </summary>
        void ShowPanel(Button activeButton, GameObject activePanel)
        {
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);

            // Fetch data when panel is activated
            if (activePanel == GameHistory)
            {
                StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            }
            else if (activePanel == ResultDetails)
            {
                StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
            }
        }
        #endregion

        #region API Calls

        /// <summary>
        /// Requests at most 10 entries (limit=10) and fills pooled rows by index. Entry i goes to
        /// the i-th GameHistoryData found under the content parent, so the pool's hierarchy order
        /// decides the display order.
        /// </summary>
        IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            string url = $"{m_BaseUrl}/api/app/gamehistory?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}&limit=10";
            Debug.LogError("Game History URL: " + url);
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                // Cleared on every reply, and set again only in the failure branch below.
                m_HistoryNoData.SetActive(false);
                if (request.result != UnityWebRequest.Result.Success)
                {
                    // A failed request hides every row, so no tickets from an earlier range stay
                    // visible beside the no-data marker.
                    m_HistoryNoData.SetActive(true);

                    // Deactivate all active items
                    GameHistoryData[] allPrefs = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                    foreach (GameHistoryData item in allPrefs)
                    {
                        item.gameObject.SetActive(false);
                    }
                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }   

                Debug.Log("GameHistory Response: " + request.downloadHandler.text);

                // The body is placed as the value of a data key and parsed through
                // GameHistoryResponseWrapper, so it must be a single JSON object whose keys match
                // GameHistoryResponse.
                GameHistoryResponse response = JsonUtility.FromJson<GameHistoryResponseWrapper>("{\"data\":" + request.downloadHandler.text + "}").data;

                // Deactivate all items first
                GameHistoryData[] allItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                foreach (GameHistoryData item in allItems)
                {
                    item.gameObject.SetActive(false);
                }

                // Activate and set data only for returned list
                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);
                    // The loop stops at whichever count is smaller. If the pool holds 8 rows and
                    // 10 entries arrive, rows 0–7 show entries 0–7 and the last two are not shown;
                    // with 3 entries, only rows 0–2 are activated.
                    for (int i = 0; i < response.data.Count && i < allItems.Length; i++)
                    {
                        GameHistoryData item = allItems[i];
                        item.gameObject.SetActive(true);
                        item.SetData(response.data[i]);
                    }
                }
            }
        }


        /// <summary>
        /// Fetches the account summary for the stored range and game. The URL has no limit, and the
        /// reply carries a single data object, shown by instantiating one report prefab.
        /// </summary>
        IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url = $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}";
            Debug.LogError("Report URL: " + url);
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                m_ReportNoData.SetActive(false);
                // Old report items are destroyed before the result is checked, so a failed request
                // leaves the list empty with the no-data marker on. Destroy takes effect at the
                // end of the frame.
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
                // Parsed directly into ReportDetailsResponse, without the wrapper the history
                // fetch uses.
                ReportDetailsResponse response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);
                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);

                    // The item is instantiated even if the prefab lacks ReportDetailsData; it then
                    // keeps the prefab's own text.
                    GameObject item = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    ReportDetailsData data = item.GetComponent<ReportDetailsData>();
                    if (data != null)
                    {
                        data.SetData(response.data);
                    }
                }
                else
                {
                    // A success-false reply only logs the server message: the list stays empty and
                    // the no-data marker stays hidden.
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }
        #endregion

        #region Cancel Ticket
        /// <summary>
        /// Needs a selected history row and a stored user id. If either is missing it logs a
        /// warning and returns; otherwise it starts the cancel request for that ticket.
        /// </summary>
        public void OnCancelTicketClicked()
        {
            print("Cancel Ticket Button Clicked");
            // Check if any ticket is selected
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            // Get the selected ticket ID
            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();

            // Get user ID from PlayerPrefs
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");

            // Call the cancel ticket API
            StartCoroutine(CancelTicketAPI(selectedTicketId, userId));
        }
        /// <summary>
        /// Posts the ticket id and user id as the form fields ticketid and id. Every outcome
        /// (network failure, success, server refusal, unparsable body) shows the popup with its own
        /// text, and the popup is scheduled to hide two seconds later.
        /// </summary>
        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = $"{m_BaseUrl}/api/app/cancelticket";

            // Create form data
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
                    // The try covers only parsing and the popup update; network failures were
                    // handled in the branch above.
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
                            // A refusal shows the server's message text unchanged.
                            cancelTicketText.text = response.message;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to parse cancel ticket response: " + e.Message);
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }

                // Disable message box after 2 seconds
                Invoke("DisableCancelMessageBox", 2f);
            }
            // Invoke finds DisableCancelMessageBox by its name string, so renaming that method
            // stops the popup from closing. RefreshInfo runs after the request is disposed,
            // whatever the result, so the balance and ticket list reload after every cancel
            // attempt.
            RefreshInfo();
        }
        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }
        /// <summary>
        /// Reloads the balance without the count-up animation and refetches history through the
        /// InfoPanel that UIManager holds, not through this instance directly; both the cancel flow
        /// and the history refresh button use it.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }


        #endregion

        #region On History Panel Refresh Button Click
        /// <summary>
        /// Resets both history pickers through UIManager and sets the stored range to today before
        /// refetching, so the refresh always covers today. Through RefreshInfo it also reloads the
        /// balance.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");
            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();
            // On Today 
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            RefreshInfo();
        }
        #endregion

        #region On Report Panel Refresh Button Click
        /// <summary>
        /// Same reset for the report side, but it refetches only the report and leaves the balance
        /// alone.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");
            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();
            // On Today 
            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            GameReportRefresh();
        }
        #endregion

        #region ClaimTicket
        
        /// <summary>
        /// Checks the same selection and user-id conditions as cancel, then passes the ticket id to
        /// ApiHandler.OnClaimButtonClicked. The claim input field is overwritten with the selected
        /// id only when it already holds text; an empty field stays empty.
        /// </summary>
        public void OnClaimTicketClicked()
        {
            print("Cancel Ticket Button Clicked");
            // Check if any ticket is selected
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            // Get the selected ticket ID
            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();

            // Get user ID from PlayerPrefs
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");

            if(!string.IsNullOrEmpty(UIManager.Instance.claimInputManager.claimInputField.text))
            {
                UIManager.Instance.claimInputManager.claimInputField.text = selectedTicketId;
            }
            
            ApiHandler.Instance.OnClaimButtonClicked(selectedTicketId);
        }
        #endregion

        #region On Details Button Click
        /// <summary>
        /// Same selection and user-id conditions as cancel; the selected id goes to
        /// ApiHandler.FetchTicketDetails.
        /// </summary>
        public void OnDetailsButtonClicked()
        {
            print("Details Button Clicked");
            // Check if any ticket is selected
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }
            // Get the selected ticket ID
            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();
            // Get user ID from PlayerPrefs
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");

            ApiHandler.Instance.FetchTicketDetails(selectedTicketId);
        }
        #endregion

        #region Reprint Button Click
        /// <summary>
        /// Same selection and user-id conditions as cancel; the selected id goes to
        /// ApiHandler.OnReprintButtonClicked.
        /// </summary>
        public void OnReprintButtonClicked()
        {
            // Check if any ticket is selected
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }
            // Get the selected ticket ID
            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();
            // Get user ID from PlayerPrefs
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            string userId = PlayerPrefs.GetString("user_id");

            ApiHandler.Instance.OnReprintButtonClicked(selectedTicketId);
        }
        #endregion

        #region On Report Print Button Click
        /// <summary>
        /// Builds the print summary from the text shown in the report item, not from the parsed
        /// model, and uses the stored report range as the from and to dates. GetComponentInChildren
        /// without its include-inactive flag finds only active objects, so an inactive report item
        /// counts as no data.
        /// </summary>
        public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");

            // Get the first (or active) ReportDetailsData in the scroll view
            ReportDetailsData dataItem = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();
            if (dataItem == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Create a data holder
            ReportSummaryData reportData = new ReportSummaryData
            {
                retailerName = dataItem.nameText.text,
                fromDate = reportStartDate,
                toDate = reportEndDate,
                salePoint = dataItem.playPointsText.text,
                winPoint = dataItem.winPointsText.text,
                claimPoint = dataItem.claimText.text,
                commiPoint = dataItem.commissionText.text,
                ntpPoint = dataItem.ntpText.text
            };
            // The generator comes from UIManager; if it is missing, nothing is printed and an
            // error is logged.
            BarcodeGenerator_AlreRo generator = UIManager.Instance.barcodeGenerator;
            if (generator != null)
            {
                generator.PrintReportSummary(reportData);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_HorseRace not found!");
            }
        }
        /// <summary>
        /// JsonUtility matches fields by name; a key missing from the reply leaves success false
        /// and message null.
        /// </summary>
        [System.Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }
        /// <summary>
        /// Carries already-formatted strings to PrintReportSummary; the dates are this panel's
        /// stored yyyy-MM-dd strings.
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
        #endregion

        #region On AllClaimButtonClicked
        /// <summary>
        /// Needs no selected row: a single request covers every claim for the user and game.
        /// </summary>
        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }
        /// <summary>
        /// Posts a JSON body built from AllClaimRequest and logs the result. A successful claim
        /// refetches history, and the balance is reloaded after any reply. GetString yields an
        /// empty string if user_id is not stored.
        /// </summary>
        IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string url = m_BaseUrl + "/api/app/allclaimbet";
            string json = JsonUtility.ToJson(new AllClaimRequest(userId, gameId));

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                // Sent raw as UTF-8 with a JSON content type, unlike the form-encoded cancel call.
                // The DownloadHandlerBuffer is attached because a request built with this
                // constructor has no download handler to read the reply from.
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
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

                        // The ?? guard covers a reply whose claimDetails array is null; each
                        // detail is only logged.
                        foreach (var detail in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {detail.ticketid}, Win: {detail.wonpoints}, Draw: {detail.drawtime}");
                        }
                        GameHistoryRefresh();
                    }
                    else
                    {
                        Debug.LogWarning($"⚠️ {response.message}");
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);
                }
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        /// <summary>
        /// Serialized with JsonUtility.ToJson, so the body keys are exactly userId and gameId.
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
        /// Only success and message affect control flow; the total and details are only logged.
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

        #endregion

        #region Game History Response
        /// <summary>
        /// Holds the reply parsed under the data key that FetchGameHistory wraps around the body.
        /// </summary>
        [Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }
        /// <summary>
        /// One history entry passed to GameHistoryData.SetData; field names must match the reply's
        /// JSON keys for JsonUtility to fill them.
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
        
        /// <summary>
        /// A null or empty data list leaves every pooled row hidden.
        /// </summary>
        [Serializable]
        public class GameHistoryResponse
        {
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }

        #endregion

        #region Report Details Response

        [Serializable]
        public class ReportDetailsResponseWrapper
        {
            public ReportDetailsResponse data;
        }
        /// <summary>
        /// Parsed directly from the accounts reply; a null data object is treated as no report.
        /// </summary>
        [Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }
        /// <summary>
        /// Integer totals shown by ReportDetailsData; userId and totalTickets are parsed but not
        /// displayed there.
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
        #endregion
    }
}
