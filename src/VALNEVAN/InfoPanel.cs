/*
 * Runs an info screen with two tabs, game history and a report summary, each fetched from the
 * server for a date range and the user id stored in PlayerPrefs. Enabling the panel resets both
 * ranges to today and fetches both; tab buttons, refresh buttons and the date-picker buttons
 * refetch with the current or newly chosen range. History rows are existing GameHistoryData
 * children that get reused, while the report row is rebuilt from a prefab each time. Ticket
 * actions act on GameHistoryData.currentlySelected, and claim-all, cancel and the history refresh
 * also call PlayerData.SetPlayerBalance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Text;
using System.Collections.Generic;
using TMPro;

namespace VALNEVAN
{
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Read from PlayerPrefs on every enable and inserted into each history and report URL.
        /// </summary>
        string userId;
        ApiConfig apiConfig;
        /// <summary>
        /// Every request URL starts with this; Awake overwrites it from the ApiConfig asset when
        /// that asset is found.
        /// </summary>
        public string m_BaseUrl;

        [Header("API Configuration")]
        public string gameId = "valnevan";

        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        [SerializeField] private GameObject gameHistoryItemPrefab;
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        [SerializeField] private Transform reportDetailsContentParent;
        public Button ReportRefresh;

        /// <summary>
        /// The four range fields are replaced with today's date in OnEnable, so the inspector
        /// values last only until then.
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
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText;

        /// <summary>
        /// Field names must equal the JSON keys because JsonUtility maps by name; a key missing
        /// from a response leaves false or null.
        /// </summary>
        [Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Filled from the texts shown in the report row and handed to the barcode generator for
        /// printing, so its values are display strings, not numbers.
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

        private void Awake()
        {

            // Loads the ApiConfig asset from a Resources folder; if it is missing, m_BaseUrl keeps
            // its serialized value and requests are built on that.
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log($"Base URL set to: {m_BaseUrl}");
            }

            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);

            // The lambdas pass each tab's own button and panel, so one ShowPanel serves both tabs.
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

            // Passing true includes inactive objects; the rows placed in the scene stay hidden
            // until a history response fills them.
            var initialHistoryItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
            foreach (var item in initialHistoryItems)
            {
                item.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            // GetString returns an empty string when the key is absent, and the URLs are then
            // built with an empty id.
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);

            // Both ranges start as a single day, today's local date, in the yyyy-MM-dd form the
            // API URLs use.
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            // Removes report rows left from an earlier enable before the fresh report is
            // requested.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            // Report and history fetches run as separate coroutines, so their responses can arrive
            // in either order.
            GameReportRefresh();

            if (cancelTicketMessageBox != null)
            {
                cancelTicketMessageBox.SetActive(false);
            }

            GameHistoryRefresh();
        }

        private void OnNewDateSelectedHistory()
        {


            // The picker's chosen range is stored here too, so later tab switches and refreshes
            // reuse it.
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
        /// Shows only the panel passed in and enables the Image of only its button, which serves as
        /// the tab highlight, then refetches that tab with its stored range.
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

        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            // limit=10 caps the server list; how many rows appear is further capped by the number
            // of row objects under the content parent.
            string historyUrl = m_BaseUrl + "/api/app/gamehistory?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId + "&limit=10";


            using (UnityWebRequest request = UnityWebRequest.Get(historyUrl))
            {
                yield return request.SendWebRequest();
                // Hidden first, so a result from an earlier request does not remain visible.
                m_HistoryNoData.SetActive(false);

                // On a failed request every row is hidden and the no-data object is shown.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);
                    GameHistoryData[] allItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                    foreach (GameHistoryData item in allItems)
                    {
                        item.gameObject.SetActive(false);
                    }
                    Debug.LogError("Request failed: " + request.error + "URL : " + historyUrl);
                    yield break;
                }

                Debug.Log("GameHistory Response: " + request.downloadHandler.text);

                // The raw body is placed as the value of a data key, so the wrapper's data field
                // receives the whole response object with its success flag and item list.
                GameHistoryResponse data = JsonUtility.FromJson<GameHistoryResponseWrapper>("{\"data\":" + request.downloadHandler.text + "}").data;

                // All rows are hidden before filling, so rows from a longer earlier result do not
                // stay visible.
                GameHistoryData[] allHistoryItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                foreach (GameHistoryData item in allHistoryItems)
                {
                    item.gameObject.SetActive(false);
                }

                // When success is false or the list is empty, every row stays hidden and the
                // no-data object stays hidden as well.
                if (data.success && data.data != null && data.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);
                    // Fills rows in hierarchy order up to whichever count is smaller: with 7 items
                    // and 10 rows, rows 0 to 6 are shown and 7 to 9 stay hidden; with 10 items and
                    // 8 rows only 8 are shown.
                    for (int i = 0; i < data.data.Count && i < allHistoryItems.Length; i++)
                    {
                        GameHistoryData currentItem = allHistoryItems[i];
                        currentItem.gameObject.SetActive(true);
                        currentItem.SetData(data.data[i]);
                    }
                }
            }
        }

        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string reportUrl = m_BaseUrl + "/api/app/accounts?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId;
            Debug.LogError("Report URL: " + reportUrl);

            using (UnityWebRequest request = UnityWebRequest.Get(reportUrl))
            {
                yield return request.SendWebRequest();
                m_ReportNoData.SetActive(false);

                // Old report rows are cleared after the response arrives, whether it succeeded or
                // not, so a failed request also leaves the report area empty apart from the
                // no-data object.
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

                // The report JSON is parsed directly, without the wrapping used for history.
                ReportDetailsResponse data = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                // A response with success false or no data object logs a warning and leaves the
                // no-data object hidden.
                if (data.success && data.data != null)
                {
                    m_ReportNoData.SetActive(false);
                    // One prefab instance shows the whole summary; OnPrintReportClicked later
                    // reads its texts back.
                    GameObject reportObj = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    ReportDetailsData reportData = reportObj.GetComponent<ReportDetailsData>();

                    if (reportData != null)
                    {
                        reportData.SetData(data.data);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + data.message);
                }
            }
        }

        public void OnCancelTicketClicked()
        {
            print("Cancel Ticket Button Clicked");

            // Every ticket action needs a selected row and a stored user id; without either it
            // logs a warning and does nothing.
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

        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string cancelUrl = m_BaseUrl + "/api/app/cancelticket";
            // Sent as form fields named ticketid and id rather than as a JSON body.
            WWWForm form = new WWWForm();
            form.AddField("ticketid", ticketId);
            form.AddField("id", userId);

            Debug.Log($"Sending CancelTicket request for Ticket ID: {ticketId}, User ID: {userId}");

            using (UnityWebRequest request = UnityWebRequest.Post(cancelUrl, form))
            {
                yield return request.SendWebRequest();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError($"Cancel Ticket Request Failed: {request.error}");
                    ShowCancelMessage("Failed to cancel ticket. Please try again.");
                }
                else
                {
                    Debug.Log($"Cancel Ticket Response: {request.downloadHandler.text}");
                    try
                    {
                        CancelTicketResponse response = JsonUtility.FromJson<CancelTicketResponse>(request.downloadHandler.text);
                        // A missing success key parses as false, so the server message is shown
                        // instead of the success text.
                        if (response.success)
                        {
                            ShowCancelMessage($"Ticket cancelled successfully");
                        }
                        else
                        {
                            ShowCancelMessage(response.message);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Failed to parse cancel ticket response: {e.Message}");
                        ShowCancelMessage("Failed to process response");
                    }
                }
                // Runs on every outcome, so the message box hides itself two seconds later.
                Invoke(nameof(DisableCancelMessageBox), 2f);
            }
            // Runs after the request is disposed and whatever the outcome, refreshing the balance
            // and the history list.
            RefreshInfo();
        }

        private void ShowCancelMessage(string message)
        {
            Debug.Log($"Cancel Ticket: {message}");
            // Without a message box only the log line is written.
            if (cancelTicketMessageBox == null) return;
            cancelTicketMessageBox.SetActive(true);
            cancelTicketText.text = message;
        }

        public void DisableCancelMessageBox()
        {
            if (cancelTicketMessageBox != null)
            {
                cancelTicketMessageBox.SetActive(false);
            }
        }

        /// <summary>
        /// The history refresh goes through UIManager's infoPanel reference, not through this
        /// object directly.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");
            // Pickers are reset alongside the stored range so the shown and the used dates match.
            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            // RefreshInfo also triggers the balance update, which the report refresh below does
            // not.
            RefreshInfo();
        }

        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");
            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();
            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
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
            // Only the ticket id is passed on; ApiHandler carries out the claim.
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
            ApiHandler.Instance.FetchTicketDetails(ticketId);
        }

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

        public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");

            // Takes the first report row found under the content parent; with none, nothing is
            // printed.
            ReportDetailsData reportData = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();

            if (reportData == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Copies the texts exactly as shown, so the printout carries the screen's formatting,
            // plus the stored report range.
            ReportSummaryData data = new ReportSummaryData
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

            BarcodeGenerator_Valnevan barcodeGenerator = UIManager.Instance.barcodeGenerator;
            if (barcodeGenerator != null)
            {
                barcodeGenerator.PrintReportSummary(data);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_Valnevan not found!");
            }
        }

        /// <summary>
        /// Turned by JsonUtility.ToJson into a body with userId and gameId keys.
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

        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        private IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string url = m_BaseUrl + "/api/app/allclaimbet";

            AllClaimRequest request = new AllClaimRequest(userId, gameId);
            string jsonBody = JsonUtility.ToJson(request);

            // Built by hand so the body can be raw UTF-8 JSON with a JSON content type; the buffer
            // handler keeps the reply text readable.
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonBody);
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
                        // A response without claimDetails loops over an empty array instead of
                        // failing.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }

                        // Only a successful claim reloads the history list.
                        GameHistoryRefresh();
                    }
                    else
                    {
                        Debug.LogWarning($"⚠️ {response.message}");
                    }
                }
                else
                {
                    Debug.LogError($"❌ API Error: {www.error}");
                }
                // The balance update runs whether the claim succeeded, was refused or failed to
                // send.
                PlayerData.Instance.SetPlayerBalance(false);
            }
        }

        /// <summary>
        /// Receives the wrapped history body built in FetchGameHistory.
        /// </summary>
        [Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// One history entry; SetData copies these fields into a row's texts.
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
        /// Integer fields stay 0 when a key is absent from the response.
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
