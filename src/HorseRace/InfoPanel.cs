/*
 * Runs the horse race info panel: a ticket history list and an account report for a date range,
 * both read from the server at the base URL taken from the ApiConfig resource, plus ticket actions
 * on the history entry held in GameHistoryData.currentlySelected. Each enable resets both ranges
 * to today, clears the report and fetches both lists, and the tab buttons, refresh buttons and
 * date pickers refetch with their own ranges. History fills a fixed pool of child items that are
 * only shown or hidden, while the report destroys its row and instantiates a new one per fetch.
 * Cancel and claim-all end by reloading the player balance and the history.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System;


namespace HorseRace
{
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Read from the user_id PlayerPrefs key on every enable and placed in the history and
        /// report URLs; the ticket actions and claim-all read the key again themselves instead of
        /// using this field.
        /// </summary>
        private string userId;
        private ApiConfig apiConfig;
        /// <summary>
        /// Prefix of every request URL; Awake replaces the inspector value with ApiConfig.baseUrl
        /// when the resource loads, and leaves it unchanged when it does not.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Sent as the gameId parameter of the history and report queries and inside the claim-all
        /// JSON body.
        /// </summary>
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";

        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        /// <summary>
        /// Held as yyyy-MM-dd strings and pasted straight into the query; the inline defaults only
        /// last until OnEnable sets both to today, and the date pickers or the refresh button
        /// replace them later.
        /// </summary>
        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        [SerializeField] private Transform reportDetailsContentParent;
        public Button ReportRefresh;

        /// <summary>
        /// Kept in the same format as the history range and also copied into the printed report
        /// summary as its from and to dates.
        /// </summary>
        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        public Button FetchWithSelectedDateHistory;
        public Button FetchWithSelectedDateReport;

        [Header("Cancel Ticket")]
        public Button CancelTicketButton;

        [Header("Calim Ticket")]
        public Button CalimTicketButton;

        [Header("Details")]
        public Button m_DetailsButton; // New Details button

        [Header("Reprint Button")]
        public Button ReprintButton;

        [Header("Print Report Button")]
        public Button PrintReportButton;

        [Header("All Claim Button")]
        public Button AllClaimButton;

        /// <summary>
        /// Each marker shows only after a failed request; a successful history reply with no
        /// entries leaves the list empty and its marker hidden.
        /// </summary>
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;

        /// <summary>
        /// Shown with a result text after every cancel request and hidden again two seconds later
        /// by DisableCancelMessageBox.
        /// </summary>
        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText;



        /// <summary>
        /// Runs once, before the first OnEnable, so the base URL and every listener are in place
        /// before the enable-time fetches start.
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

            // Both tab buttons go through ShowPanel, which switches panels and refetches, so
            // changing tab always reloads that panel's data.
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

            // Hide all pooled history items initially
            foreach (var item in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
            {
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs each time the panel is shown: both ranges fall back to today, the old report row is
        /// cleared, and both lists are requested again.
        /// </summary>
        private void OnEnable()
        {


            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);

            // Set default start and end date to current date in "yyyy-MM-dd" format
            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");

            // Set default start and end date to current date in "yyyy-MM-dd" format
            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            // Removes the previous report row right away so an old summary is not left on screen
            // while the new request is pending.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            // The report and history requests run as separate coroutines, so either can finish
            // first; neither uses the other's result.
            GameReportRefresh();

            cancelTicketMessageBox.SetActive(false);

            GameHistoryRefresh();


        }


        /// <summary>
        /// The chosen range stays in the fields, so later tab switches and RefreshInfo calls fetch
        /// the same range until OnEnable or the refresh button resets it to today.
        /// </summary>
        void OnNewDateSelectedHistory()
        {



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
        /// Enables exactly the panel and tab image that match the clicked pair and disables the
        /// other, then starts the fetch for the shown panel with its stored range.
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

        /// <summary>
        /// Asks for at most ten entries of the stored user in the range and writes them into the
        /// pooled GameHistoryData children without creating any.
        /// </summary>
        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            string url = m_BaseUrl + "/api/app/gamehistory?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId + "&limit=10";
            Debug.LogError("Game History URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                // Cleared first so a marker left from an earlier failure disappears once a request
                // succeeds.
                m_HistoryNoData.SetActive(false);

                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);
                    foreach (var item in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
                    {
                        item.gameObject.SetActive(false);
                    }
                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }

                Debug.Log("GameHistory Response: " + request.downloadHandler.text);

                // The body is parsed as the data field of a wrapper object, so it must itself be
                // an object carrying success, message and the item list; the second .data then
                // yields that GameHistoryResponse.
                string jsonResponse = "{\"data\":" + request.downloadHandler.text + "}";
                var response = JsonUtility.FromJson<GameHistoryResponseWrapper>(jsonResponse).data;

                // Get all existing prefab instances
                GameHistoryData[] items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);

                // Reset all prefabs first
                foreach (var item in items)
                {
                    item.gameObject.SetActive(false);
                }

                // Only update existing prefabs - no new instantiation
                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);
                    // Bounded by both counts: with 12 entries and 8 pooled items only the first 8
                    // show, and with 3 entries the remaining items stay hidden from the reset
                    // above.
                    for (int i = 0; i < response.data.Count && i < items.Length; i++)
                    {
                        GameHistoryData item = items[i];
                        item.gameObject.SetActive(true);
                        item.SetData(response.data[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Requests the account summary for the range and rebuilds the report area as one freshly
        /// instantiated row.
        /// </summary>
        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url = m_BaseUrl + "/api/app/accounts?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId;
            Debug.LogError("Report URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();




                m_ReportNoData.SetActive(false);

                // Old rows are removed on success and failure alike, so afterwards the area holds
                // only what this reply produces.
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

                var response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                // A reply with success false or no data logs its message and leaves the area empty
                // with the no-data marker hidden.
                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);
                    // One row per successful fetch; OnPrintReportClicked later reads its text
                    // fields back, so the printout matches what is on screen.
                    GameObject itemGO = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    ReportDetailsData item = itemGO.GetComponent<ReportDetailsData>();
                    if (item != null)
                    {
                        item.SetData(response.data);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }

        /// <summary>
        /// Needs a selected history entry and a stored user_id; if either is missing it logs a
        /// warning and sends nothing.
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

            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            StartCoroutine(CancelTicketAPI(ticketId, userId));
        }

        /// <summary>
        /// Posts the ticket id and user id as form fields; every outcome, including a reply that
        /// fails to parse, puts a text in the message box.
        /// </summary>
        IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/cancelticket";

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
                        var response = JsonUtility.FromJson<CancelTicketResponse>(request.downloadHandler.text);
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
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to parse cancel ticket response: " + e.Message);
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }


                // Schedules the box to hide after two seconds whatever the result was.
                Invoke(nameof(DisableCancelMessageBox), 2);
            }
            // Reached after every outcome, so balance and history reload even when the cancel
            // failed.
            RefreshInfo();
        }

        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }

        /// <summary>
        /// Reloads the player balance, then the history through the infoPanel that UIManager holds,
        /// using that panel's stored history range.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance();

            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// Puts both history pickers and the stored range back on today before reloading, so a
        /// previously picked range is dropped.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            // Refresh History Panel with the current date
            Debug.Log("Game History Refresh Button Clicked");

            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();

            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");

            RefreshInfo();
        }
        /// <summary>
        /// Same reset for the report range; unlike the history refresh it does not reload the
        /// player balance.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {
            // Refresh Report Panel with the current date
            Debug.Log("Game Report Refresh Button Clicked");

            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();

            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");

            GameReportRefresh();

        }

        /// <summary>
        /// Same guards as cancel; the selected ticket id is copied into the claim input only when
        /// that field already holds text, and is passed to ApiHandler.OnClaimButtonClicked either
        /// way.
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
        /// Guards on a selected entry and a stored user_id, then leaves the details request and its
        /// display to ApiHandler.FetchTicketDetails.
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

            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");



            ApiHandler.Instance.FetchTicketDetails(ticketId);

        }


        /// <summary>
        /// Same guards, then hands the selected ticket id to ApiHandler for reprinting.
        /// </summary>
        public void OnReprintButtonClicked()
        {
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

         /// <summary>
         /// Builds the summary from the texts shown on the current report row, not from the reply
         /// model, plus the stored range strings; with no row present it logs and returns.
         /// </summary>
         public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");

            // 1. Get the currently displayed report details
            ReportDetailsData currentReport = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();
            if (currentReport == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // 2. Prepare report data to pass to the barcode generator
            ReportSummaryData summaryData = new ReportSummaryData
            {
                retailerName = currentReport.nameText.text,
                fromDate = reportStartDate,
                toDate = reportEndDate,
                salePoint = currentReport.playPointsText.text,
                winPoint = currentReport.winPointsText.text,
                claimPoint = currentReport.claimText.text,
                commiPoint = currentReport.commissionText.text,
                ntpPoint = currentReport.ntpText.text
            };

            // 3. Print the summary through the barcode generator
            BarcodeGenerator_HorseRace barcodeGen = UIManager.Instance.barcodeGenerator;
            if (barcodeGen != null)
            {
                barcodeGen.PrintReportSummary(summaryData);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_HorseRace not found!");
            }
        }

        /// <summary>
        /// These classes are filled and written by JsonUtility, which maps public fields by name,
        /// so each field name has to match its JSON key exactly; a missing key leaves the field at
        /// its default.
        /// </summary>
        [Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Target of the wrapped history body in FetchGameHistory; its one field holds the whole
        /// server reply.
        /// </summary>
        [Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// One history row as sent by the server; FetchGameHistory passes each to
        /// GameHistoryData.SetData.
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

        /// <summary>
        /// Carries the displayed report values as strings for
        /// BarcodeGenerator_HorseRace.PrintReportSummary.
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
        /// Serialized by ToJson into a body with userId and gameId keys for the claim-all request.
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
        /// Reply to claim-all; claimDetails lists each claimed ticket and is only logged here.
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

        /// <summary>
        /// Posts the stored user id and gameId as a raw JSON body; history reloads only on a
        /// successful reply, while the balance reload runs after every outcome.
        /// </summary>
        private IEnumerator AllClaimCoroutine()
        {
            // Get user ID from PlayerPrefs
            string userId = PlayerPrefs.GetString("user_id");
            string url = m_BaseUrl + @"/api/app/allclaimbet";

            // Prepare request data
            AllClaimRequest requestData = new AllClaimRequest(userId, gameId);
            string jsonData = JsonUtility.ToJson(requestData);

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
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

                        // A null claim list is treated as empty so the loop runs without entries.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }

                        // Refresh game history after successful claims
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




        /// <summary>
        /// Reply to the report query; its data is passed whole to ReportDetailsData.SetData for the
        /// single report row.
        /// </summary>
        [Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }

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
