/*
 * Drives the history and report panel. It fetches the user's ticket history and account summary
 * for a date range from the server, and sends cancel, claim, details, reprint, print-report and
 * claim-all actions. Awake reads the base URL from an ApiConfig resource and wires every button.
 * OnEnable reads the user id, resets all four dates to today and fetches both lists. Each fetch
 * coroutine builds a GET URL from m_BaseUrl, userId, the dates and gameId, clears the old rows
 * once the reply arrives, then fills rows or shows the no-data object. Ticket actions work on the
 * static GameHistoryData.currentlySelected and pass its id to ApiHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace FunTripleChance
{

    public class InfoPanel : MonoBehaviour
    {
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";

        //---------------------------------------------------------------------------//
        private string userId;

        /// <summary>
        /// OnEnable, the refresh button and the date pickers overwrite these values, always in
        /// yyyy-MM-dd form. That string goes straight into the history URL.
        /// </summary>
        [Header("Date Range - History")]

        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";


        /// <summary>
        /// Same form as the history range. These values also fill the from and to fields of a
        /// printed report summary.
        /// </summary>
        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        private ApiConfig apiConfig;
        /// <summary>
        /// Prefixed to every endpoint. If ApiConfig is not found it keeps whatever value the
        /// inspector gave it.
        /// </summary>
        public string m_BaseUrl;

        [Header("History Panel")]

        [Tooltip("EXE mode: fetch up to 100 records and spawn history items from the prefab instead of reusing the pre-placed ones.")]
        public bool GameHistoryEXE;

        /// <summary>
        /// In default mode the rows shown are also capped by the number of pre-placed slots under
        /// the content parent.
        /// </summary>
        private const int HistoryLimitDefault = 10;
        private const int HistoryLimitEXE = 100;

        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        /// <summary>
        /// Instantiated only in EXE mode. Default mode fills the GameHistoryData children already
        /// under gameHistoryContentParent.
        /// </summary>
        [SerializeField] private GameObject gameHistoryItemPrefab;
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;


        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        /// <summary>
        /// One instance is created per successful report fetch. The rows are destroyed before each
        /// new one is created, so the parent holds at most one report row.
        /// </summary>
        [SerializeField] private GameObject reportDetailsItemPrefab;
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

        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;


        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox; // Box that shows success/failure
        public TextMeshProUGUI cancelTicketText;       // Text inside that box


        #region Classes

        /// <summary>
        /// Parsed with JsonUtility, which matches field names to JSON keys. Keys missing from the
        /// reply leave success false and message null.
        /// </summary>
        [Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Filled from the text of the displayed report row rather than from the server reply, so a
        /// printout matches what is on screen.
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

        #region Classes

        [Serializable]
        public class AllClaimRequest
        {
            public string userId;
            public string gameId;

            /// <summary>
            /// JsonUtility.ToJson turns this into an object with userId and gameId keys, which is
            /// posted as the claim-all body.
            /// </summary>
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
        /// FetchGameHistory wraps the raw reply as the value of a "data" key before parsing. It
        /// then reads this field to get the GameHistoryResponse.
        /// </summary>
        [System.Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// One ticket row as the server returns it. GameHistoryData takes the date part of
        /// tickettime from before its first space.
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

        [System.Serializable]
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
        /// Passed whole to ReportDetailsData.SetData for the single report row.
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



        private void Awake()
        {
            // Loads the asset named ApiConfig from a Resources folder. Without that asset the URL
            // is left unset and only an error is logged.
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

            // Both no-data objects start hidden and are switched on only by a failed fetch.
            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);
            // Attach listeners for Game History
            m_GameHistory.onClick.AddListener(() => { ShowPanel(m_GameHistory, GameHistory); });
            // Attach listeners for Result Details
            m_ResultDetails.onClick.AddListener(() => { ShowPanel(m_ResultDetails, ResultDetails); });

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


            // Hides the pre-placed slots in default mode, or destroys existing rows in EXE mode.
            // This keeps placeholder rows from showing before the first fetch returns.
            ClearGameHistoryItems();
          
        }

        // Removes the previously instantiated history items or hides the placeholders
        // (children already placed under the content parent in the scene).
        private void ClearGameHistoryItems()
        {
            // Passing true includes inactive objects, so slots hidden by an earlier clear are
            // found again.
            GameHistoryData[] existingItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
            foreach (GameHistoryData item in existingItems)
            {
                if (GameHistoryEXE)
                {
                    Destroy(item.gameObject);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }

            // Only EXE mode resets the selection, because its rows are destroyed. In default mode
            // the hidden slot still exists and the reference is kept.
            if (GameHistoryEXE)
            {
                GameHistoryData.currentlySelected = null;
            }
        }

        private void OnEnable()
        {
            // Read on every enable, so a different stored user is picked up each time the panel
            // opens.
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);

            // Uses the device's local date. Any range picked before the panel was closed is
            // discarded.
            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");

            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            // Removes the old report row at once, so a stale summary does not show while the new
            // request is pending.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            // The report and history fetches run as separate coroutines and can finish in either
            // order. Each updates only its own panel.
            GameReportRefresh();

            cancelTicketMessageBox.SetActive(false);

            GameHistoryRefresh();
        }

        /// <summary>
        /// Reads the range from the DateSelected singleton and stores it before fetching. The
        /// refresh buttons then reuse it until they reset it. No ordering check is made between the
        /// two dates here.
        /// </summary>
        private void OnNewDateSelectedHistory()
        {
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);

            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate)); 
        }

        /// <summary>
        /// Same flow as the history handler, but for the report range and the report fetch.
        /// </summary>
        private void OnNewDateSelectedReport()
        {
            reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
            reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + reportStartDate + " to " + reportEndDate);

            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// Public so other code can refetch with the stored report range. It does not change the
        /// dates.
        /// </summary>
        public void GameReportRefresh()
        {
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        public void GameHistoryRefresh()
        {
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// Tab switch: only the panel passed in stays active, and only its tab button keeps its
        /// Image enabled as the highlight. Every tab click triggers a new fetch for that panel.
        /// </summary>
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);

            if (activePanel == GameHistory)
            {
                StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            }
            else if (activePanel == ResultDetails)
            {
                StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
            }
        }

        #region Game History
        /// <summary>
        /// With default settings the limit is 10, so the request asks for at most 10 tickets in the
        /// stored range.
        /// </summary>
        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            // EXE mode requests up to 100 records and spawns items from the prefab.
            int limit = GameHistoryEXE ? HistoryLimitEXE : HistoryLimitDefault;
            string url = $"{m_BaseUrl}/api/app/gamehistory?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}&limit={limit}";
            Debug.LogError("Game History URL: " + url);

            // The using block disposes the request after the coroutine leaves it, including
            // through yield break.
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                m_HistoryNoData.SetActive(false); // Default assumption: data is present
                
                // Any non-success result, such as a connection failure or an HTTP error status,
                // shows the no-data object and clears the rows.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    // No data or error case — show no data UI
                    m_HistoryNoData.SetActive(true);
                    ClearGameHistoryItems();
                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }

                Debug.Log("GameHistory Response: " + request.downloadHandler.text);
                // The outer object's data field carries the parsed reply. The reply's own data
                // list holds the tickets.
                GameHistoryResponse response = JsonUtility.FromJson<GameHistoryResponseWrapper>("{\"data\":" + request.downloadHandler.text + "}").data;

                // Rows are cleared only after a reply arrives, so the previous list stays visible
                // while the request is pending. Clearing here keeps rows from an earlier range out
                // of the new list.
                ClearGameHistoryItems();

                // Populate the history list
                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false); // Data is available
                   
                    if (GameHistoryEXE)
                    {
                        // Caps the rows at 100 even if the server returns more. For example, 150
                        // records give 100 rows.
                        int spawnCount = Mathf.Min(response.data.Count, HistoryLimitEXE);
                        for (int i = 0; i < spawnCount; i++)
                        {
                            GameObject itemObj = Instantiate(gameHistoryItemPrefab, gameHistoryContentParent);
                            // Activated explicitly so a prefab asset saved as inactive still
                            // shows.
                            itemObj.SetActive(true);

                            GameHistoryData gameHistoryData = itemObj.GetComponent<GameHistoryData>();
                            if (gameHistoryData != null)
                            {
                                gameHistoryData.SetData(response.data[i]);
                            }
                        }
                    }
                    else
                    {
                        // Reuse the prefabs already placed under the content parent instead of
                        // creating new ones. Order is preserved (index 0 gets response.data[0], etc.)
                        GameHistoryData[] preplaced = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                        // GetComponentsInChildren returns children in hierarchy order. With 10
                        // records and 8 slots, 8 rows show and 2 records are dropped. With 3
                        // records, slots 4 onward stay hidden from the earlier clear.
                        for (int i = 0; i < response.data.Count && i < preplaced.Length; i++)
                        {
                            GameHistoryData slot = preplaced[i];
                            slot.gameObject.SetActive(true);
                            slot.SetData(response.data[i]);
                        }
                    }
                }
            }
        }
        #endregion

        #region Report Details
        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            // Unlike the history request, this one sends no limit.
            string url = m_BaseUrl + "/api/app/accounts?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId;
            Debug.LogError("Report URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                m_ReportNoData.SetActive(false); // Default assumption: data is present

                // The old row is removed after the reply and before the result is checked, so even
                // a failed request leaves the panel empty.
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
                // The report reply is parsed directly, without the wrapper used for history.
                ReportDetailsResponse response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                // Populate the report details
                if (response.success && response.data != null )
                {
                    m_ReportNoData.SetActive(false); // Data is available

                    GameObject itemObj = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);

                    ReportDetailsData reportDataComponent = itemObj.GetComponent<ReportDetailsData>();
                    if (reportDataComponent != null)
                    {
                        reportDataComponent.SetData(response.data);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }
        #endregion


        #region Cancal Ticket
        public void OnCancelTicketClicked()
        {
            MonoBehaviour.print("Cancel Ticket Button Clicked");
            // Every ticket action needs a row to have been clicked first. Without one it only logs
            // a warning.
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string currentTicketId = GameHistoryData.currentlySelected.GetTicketId();
            // The user id is read again from PlayerPrefs here. A missing key stops the action
            // before any request is sent.
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(CancelTicketAPI(currentTicketId, userId));
        }
        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/cancelticket";

            WWWForm form = new WWWForm();
            // The ticket and user are sent as form fields named ticketid and id in a form POST.
            form.AddField("ticketid", ticketId);
            form.AddField("id", userId);
            Debug.Log("Sending CancelTicket request for Ticket ID: " + ticketId + ", User ID: " + userId);

            using (UnityWebRequest request = UnityWebRequest.Post(url, form))
            {
                yield return request.SendWebRequest();

                // A transport or HTTP failure shows a fixed retry message instead of anything from
                // the server.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("Cancel Ticket Request Failed: " + request.error);
                    cancelTicketMessageBox.SetActive(true);
                    cancelTicketText.text = "Failed to cancel ticket. Please try again.";
                }
                else
                {
                    Debug.Log("Cancel Ticket Response: " + request.downloadHandler.text);

                    // Parsing is wrapped so a body that is not valid JSON shows a message instead
                    // of ending the coroutine.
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
                            // On a refusal the server's own message is shown as is.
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

                // Invoke looks the method up by this string. Renaming DisableCancelMessageBox
                // would leave the box visible. The box hides 2 seconds after any outcome.
                Invoke("DisableCancelMessageBox", 2f);
            }
            // Runs after every outcome, including failures, so the balance and history list are
            // refreshed each time.
            RefreshInfo();
        }

        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }
        #endregion


        /// <summary>
        /// Calls PlayerData.SetPlayerBalance with false. It then refetches history through the
        /// panel referenced by UIManager, using the stored history dates.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();

        }
        /// <summary>
        /// Resets both history pickers and the stored range to today. RefreshInfo then refetches
        /// history with those dates and also refreshes the balance.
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
        /// Mirrors the history refresh for the report range. It does not touch the balance.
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


        #region Calim Ticket
        public void OnClaimTicketClicked()
        {
            MonoBehaviour.print("Cancel Ticket Button Clicked");
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string currentTicketId = GameHistoryData.currentlySelected.GetTicketId();
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            // The claim input field is overwritten with the selected ticket id only when it
            // already holds text. An empty field is left empty.
            if (!string.IsNullOrEmpty(UIManager.Instance.claimInputManager.claimInputField.text))
            {
                UIManager.Instance.claimInputManager.claimInputField.text = currentTicketId;
            }
            // The claim itself goes through ApiHandler with the selected ticket id, whatever the
            // input field holds.
            ApiHandler.Instance.OnClaimButtonClicked(currentTicketId);

           
        }
        #endregion

        #region Details,ReprintButton
        public void OnDetailsButtonClicked()
        {
            MonoBehaviour.print("Details Button Clicked");
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string currentTicketId = GameHistoryData.currentlySelected.GetTicketId();
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            // Details are fetched by ApiHandler for the selected ticket id alone.
            ApiHandler.Instance.FetchTicketDetails(currentTicketId);          
        }

        public void OnReprintButtonClicked()
        {
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string currentTicketId = GameHistoryData.currentlySelected.GetTicketId();
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            // Reprinting is handed to ApiHandler with only the selected ticket id.
            ApiHandler.Instance.OnReprintButtonClicked(currentTicketId);
        }
        #endregion


        public void OnPrintReportClicked()
        {
            MonoBehaviour.print("Print Report Button Clicked");

            // Get the latest report details
            ReportDetailsData reportData = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();
            // This is null when no report row exists, for example before the first successful
            // report fetch or after a failed one.
            if (reportData == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Point values are copied from the on-screen labels as text. The dates come from the
            // stored report range, which the date handlers change as soon as a new range is
            // picked, before the new fetch returns.
            ReportSummaryData printData = new ReportSummaryData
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

            BarcodeGenerator_TripleChance receiptGen = UIManager.Instance.barcodeGenerator;
            // Without a receipt generator on UIManager, nothing is printed and an error is logged.
            if (receiptGen != null)
            {
                receiptGen.PrintReportSummary(printData);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_TripleChance not found!");
            }
            
        }

        #region All Claim
        public void OnAllClaimButtonClicked()
        {
            // Each click starts its own request coroutine.
            StartCoroutine(AllClaimCoroutine());
        }

        private IEnumerator AllClaimCoroutine()
        {
            // Unlike the single-ticket actions, this one does not check for the key.
            // PlayerPrefs.GetString returns an empty string when "user_id" is missing.
            string userId = PlayerPrefs.GetString("user_id");         
            string url = m_BaseUrl + "/api/app/allclaimbet"; // Claim ticket API endpoint
            Debug.Log(url);

            var requestData = new AllClaimRequest(userId, gameId);
            string json = JsonUtility.ToJson(requestData);
            // The request is built by hand with a raw UTF-8 upload and a JSON Content-Type, so the
            // body arrives as JSON rather than form fields as in the cancel call.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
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
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");

                        // A missing details array is replaced with an empty one, so the loop
                        // simply does nothing.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }
                        // ✅ Refresh game history UI after successful claim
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

                // The balance refresh runs after every outcome, including API errors and refusals.
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }
        #endregion
    }
}
