/*
 * Runs the info screen's two tabs, a ticket history list and an account report, by fetching JSON
 * from the configured server for the stored user and filling UI rows. Awake reads the base URL
 * from a Resources ApiConfig asset and wires every button. OnEnable reads user_id from
 * PlayerPrefs, resets both date ranges to today and starts both fetches. History rows are
 * preloaded children that are only hidden and refilled, while the report row is created fresh from
 * a prefab on each fetch. Ticket buttons act on GameHistoryData.currentlySelected, and the cancel
 * and claim-all coroutines finish by refreshing the player balance and the history list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

namespace BraleTra
{
    /// <summary>
    /// Every serialized button, panel and text reference must be assigned, since Awake and OnEnable
    /// dereference them without null checks.
    /// </summary>
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// gameId is sent with every history, report and claim-all request.
        /// </summary>
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";
        /// <summary>
        /// Filled from PlayerPrefs on each enable and used by the history and report URLs; the
        /// ticket handlers read PlayerPrefs again instead of using this field.
        /// </summary>
        private string userId;

        private ApiConfig apiConfig;
        /// <summary>
        /// Overwritten in Awake from ApiConfig.baseUrl when the asset loads; each endpoint path is
        /// appended directly to it.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Each tab button's own Image component doubles as its selected highlight, toggled in
        /// ShowPanel.
        /// </summary>
        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        [SerializeField] private GameObject gameHistoryItemPrefab;
        /// <summary>
        /// Holds the preloaded GameHistoryData rows; the history fetch never creates rows, so the
        /// number of children here caps how many tickets can appear.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        /// <summary>
        /// These range strings are inserted into the request query as yyyy-MM-dd; OnEnable and the
        /// refresh buttons replace the inspector values with today.
        /// </summary>
        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Cleared and given one new reportDetailsItemPrefab instance on each successful report
        /// fetch; OnPrintReportClicked reads that row back from here.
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
        /// These are shown only when a request fails at the network or HTTP level.
        /// </summary>
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;

        /// <summary>
        /// Shown by CancelTicketAPI with the outcome text and hidden again 2 seconds later.
        /// </summary>
        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText;

        private void Awake()
        {
            // Load config
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            // A missing asset only logs; m_BaseUrl then keeps its serialized value, and every
            // request is built from that.
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }

            // Hide by default
            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);

            // Initialize listeners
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

            // Hide all preloaded history items
            foreach (GameHistoryData item in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
            {
                item.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            // Reread on every enable, so the panel picks up whichever user id is stored when it
            // opens.
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);

            // Reset to today’s date
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            // Destroy takes effect at the end of the frame; FetchReportDetails clears this parent
            // again when its response arrives.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            GameReportRefresh();

            // Each visit starts with the cancel message hidden.
            cancelTicketMessageBox.SetActive(false);

            // Trigger the refresh manually
            GameHistoryRefresh();
        }



        /// <summary>
        /// Copies the From/To dates from the DateSelected singleton into the history range and
        /// fetches with them; later refreshes reuse this range until a reset button sets it back to
        /// today.
        /// </summary>
        private void OnNewDateSelectedHistory()
        {
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");
            Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);

            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// Same as the history variant, but for the report range and report fetch.
        /// </summary>
        private void OnNewDateSelectedReport()
        {
            reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
            reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");
            Debug.Log("Selected Date Range: " + reportStartDate + " to " + reportEndDate);


            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }


        /// <summary>
        /// Public entry points that start a fetch with the stored range; overlapping calls run as
        /// separate coroutines, and the last response to arrive decides what is shown.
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
        /// Visibility is chosen by reference comparison, so a panel other than these two hides both
        /// and starts no fetch.
        /// </summary>
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            // Toggle panel visibility
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            // Toggle button image visibility
            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);

            // Trigger specific content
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
        /// Requests up to 10 tickets for the user, game and range, then reuses the preloaded rows:
        /// all are hidden, then the first N are shown and filled in order. Example: 7 tickets with
        /// 10 rows shows rows 0 to 6; 10 tickets with 5 rows shows only the first 5.
        /// </summary>
        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {

            string gameHistoryUrl = m_BaseUrl + "/api/app/gamehistory?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId + "&limit=10";
            Debug.LogError("Game History URL: " + gameHistoryUrl);

            using (UnityWebRequest request = UnityWebRequest.Get(gameHistoryUrl))
            {
                yield return request.SendWebRequest();

                // Hide no-data message by default
                m_HistoryNoData.SetActive(false);

                // A network or HTTP failure shows the no-data object and hides every row; a
                // successful reply with success false or an empty list hides the rows but leaves
                // the no-data object hidden.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);

                    foreach (GameHistoryData existingItem in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
                    {
                        existingItem.gameObject.SetActive(false);
                    }

                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }

                Debug.Log("GameHistory Response: " + request.downloadHandler.text);

                // The raw body becomes the value of a data key so it parses into
                // GameHistoryResponseWrapper; malformed text makes FromJson throw, which ends the
                // coroutine before any row is touched.
                GameHistoryResponseWrapper wrapper = JsonUtility.FromJson<GameHistoryResponseWrapper>("{\"data\":" + request.downloadHandler.text + "}");
                GameHistoryResponse response = wrapper.data;

                // Deactivate all existing children first
                GameHistoryData[] existingItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                foreach (GameHistoryData item in existingItems)
                {
                    item.gameObject.SetActive(false);
                }

                // The loop below is bounded by both counts, so its index stays inside the
                // preloaded array.
                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);

                    // Fill as many as you have preloaded
                    for (int i = 0; i < response.data.Count && i < existingItems.Length; i++)
                    {
                        GameHistoryData itemUI = existingItems[i];
                        itemUI.gameObject.SetActive(true);
                        itemUI.SetData(response.data[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the account summary for the range and shows it as a single new row. Old rows are
        /// destroyed once the response arrives, whatever the outcome, so a failed request leaves
        /// the list empty with the no-data object shown.
        /// </summary>
        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string reportUrl = m_BaseUrl + "/api/app/accounts?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId;
            Debug.LogError("Report URL: " + reportUrl);

            using (UnityWebRequest request = UnityWebRequest.Get(reportUrl))
            {
                yield return request.SendWebRequest();

                // Hide no-data message by default
                m_ReportNoData.SetActive(false);

                // Clear previous report entries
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

                // Parsed directly rather than wrapped, so the body must itself be an object with
                // success, message and data keys.
                ReportDetailsResponse response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                // When success is false or data is absent, the list stays empty, the no-data
                // object stays hidden and only a warning is logged.
                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);

                    // If the prefab lacks ReportDetailsData, the instance stays unfilled and
                    // OnPrintReportClicked finds no report to print.
                    ReportDetailsData itemUI = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent).GetComponent<ReportDetailsData>();
                    if (itemUI != null)
                    {
                        itemUI.SetData(response.data);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }



        /// <summary>
        /// Only success and message are read; when success is false, message becomes the box text.
        /// </summary>
        [Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Posts the ticket id and user id as form fields, shows the outcome in the message box,
        /// hides it after 2 seconds, then refreshes balance and history whatever the outcome.
        /// </summary>
        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/cancelticket";

            // Create form-encoded data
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

                    // Show error message
                    cancelTicketMessageBox.SetActive(true);
                    cancelTicketText.text = "Failed to cancel ticket. Please try again.";
                }
                else
                {
                    Debug.Log($"Cancel Ticket Response: {request.downloadHandler.text}");

                    // FromJson throws on malformed JSON; catching it here lets the hide timer and
                    // the refresh below still run.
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
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to parse cancel ticket response: " + e.Message);
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }
                // Invoke calls DisableCancelMessageBox by name after 2 seconds; a second cancel
                // inside that window schedules another call, and each call only hides the box.
                Invoke(nameof(DisableCancelMessageBox), 2f);
            }

            // Runs after the request is disposed, on success and failure alike.
            RefreshInfo();
        }

        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }

        /// <summary>
        /// Refreshes the balance without animation, then refreshes the history through
        /// UIManager.Instance.infoPanel rather than through this instance.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance();
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// Resets both history pickers and the stored range to today before refetching, so the list
        /// and the pickers show the same range; the balance is refreshed as well.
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
        /// Same reset for the report pickers and range; only the report is refetched, not the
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
        /// Needs a selected history row and a stored user_id; if either is missing it only logs a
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
        /// Applies the same two checks as cancel, then passes the selected ticket id to
        /// ApiHandler.OnClaimButtonClicked.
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
        /// Applies the same two checks; ApiHandler.FetchTicketDetails makes the details request for
        /// the selected ticket.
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
        /// Applies the same two checks, then ApiHandler reprints the selected ticket.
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
        /// Builds the printed summary from the texts currently shown in the report row plus the
        /// stored report range, then hands it to the barcode generator.
        /// </summary>
        public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");

            // GetComponentInChildren skips inactive objects and returns the first match, which is
            // the single row a successful report fetch creates.
            ReportDetailsData reportData = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();
            if (reportData == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            ReportSummaryData reportSummary = new ReportSummaryData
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

            // A missing generator only logs an error, and nothing is printed.
            if (UIManager.Instance.barcodeGenerator == null)
            {
                Debug.LogError("BarcodeGenerator_HorseRace not found!");
            }
            else
            {
                UIManager.Instance.barcodeGenerator.PrintReportSummary(reportSummary);
            }
        }


        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        /// <summary>
        /// JsonUtility.ToJson writes public fields under their own names, so the request body keys
        /// are userId and gameId.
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
        /// The coroutine treats a null claimDetails as an empty list.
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
        /// Posts the user and game ids as a JSON body to claim all winning tickets at once, logs
        /// each claimed ticket and refreshes history on success. It refreshes the balance without
        /// animation after every completed request.
        /// </summary>
        IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id"); // Get saved user id

            string url = m_BaseUrl + "/api/app/allclaimbet";

            AllClaimRequest requestData = new AllClaimRequest(userId, gameId);
            string jsonData = JsonUtility.ToJson(requestData);

            // Built by hand rather than with Post so the raw UTF-8 JSON body and its Content-Type
            // header go out unchanged.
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

                    // A malformed body makes FromJson throw, which ends the coroutine before the
                    // balance refresh at the end.
                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");

                        // Without a printer, a claim while a win waits for Take releases the bet
                        // controls and the wheel just as the take button does.
                        if (!ApiHandler.Instance.isPrinterEnabled && !UIManager.Instance.isWinValueClaimed)
                        {
                            UIManager.Instance.SetButtonInteractable(true);
                            UIManager.Instance.m_TakeWinPopUp.SetActive(false);
                            UIManager.Instance.m_TakeButton.interactable = false;
                            UIManager.Instance.isWinValueClaimed = true;
                        }

                        // A null claimDetails is treated as no tickets.
                        foreach (ClaimDetail detail in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {detail.ticketid}, Win: {detail.wonpoints}, Draw: {detail.drawtime}");
                        }

                        // Refresh game history to show updated status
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

                // Runs after a success, a refusal or a network error alike.
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        /// <summary>
        /// Every field holds a display string copied from the report row, so the printer gets the
        /// same formatting that is shown on screen.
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
        /// Target of the wrapped parse in FetchGameHistory; its data field receives the whole
        /// server body.
        /// </summary>
        [Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// Field names must match the server's JSON keys for JsonUtility to fill them; keys with no
        /// matching field are ignored, and fields with no matching key keep their defaults.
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

        /// <summary>
        /// Parsed directly from the report body; data holds the totals that ReportDetailsData
        /// displays.
        /// </summary>
        [Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }

        /// <summary>
        /// userId and totalTickets are parsed but not displayed by ReportDetailsData.SetData.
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
