/*
 * Drives a game's info panel with two tabs, ticket history and an account report, each loaded from
 * the server for a date range. Awake takes the base URL from ApiConfig and wires every button.
 * OnEnable resets both ranges to today and fetches both tabs. History fills a fixed pool of
 * GameHistoryData rows already in the scene, while the report instantiates one ReportDetailsData
 * item. Ticket actions act on GameHistoryData.currentlySelected and the user_id in PlayerPrefs;
 * cancel is posted here, claim, details and reprint are handed to ApiHandler, and cancel and
 * all-claim reload the balance through PlayerData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace FenroNo
{
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// gameId goes into both fetch URLs and into the all-claim body.
        /// </summary>
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";
        /// <summary>
        /// If ApiConfig is found in Awake it overwrites this, so the inspector value counts only
        /// when the asset is missing.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Read from PlayerPrefs on each enable and used only by the two fetch URLs; the ticket
        /// handlers read PlayerPrefs again themselves.
        /// </summary>
        private string userId;

        // Date range for API calls
        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        /// <summary>
        /// Both ends travel as yyyy-MM-dd text in the query string. OnEnable and the refresh button
        /// reset them to today, the date-fetch button overwrites them from DateSelected, and
        /// ShowPanel and GameHistoryRefresh reuse whatever they hold.
        /// </summary>
        public string historyEndDate = "2025-06-25";

        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        /// <summary>
        /// Same rule as the history pair; these also become the from and to dates of the printed
        /// report summary.
        /// </summary>
        public string reportEndDate = "2025-06-25";

        // cache reference from Resources
        private ApiConfig apiConfig;
        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        /// <summary>
        /// Holds the fixed pool of history rows; fetches only hide, show and refill them, so no
        /// more tickets show than there are rows.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Each successful report fetch instantiates one prefab copy here after every earlier child
        /// has been destroyed.
        /// </summary>
        [SerializeField] private Transform reportDetailsContentParent;
        public Button ReportRefresh;

        public Button FetchWithSelectedDateHistory;  // refresh button with dtae selected
        public Button FetchWithSelectedDateReport;  // refresh button with dtae selected

        [Header("Cancel Ticket")]
        public Button CancelTicketButton;

        [Header("Calim Ticket")]
        public Button CalimTicketButton;
       
        [Header("Details")]
        public Button m_DetailsButton;

        [Header("Reprint Button")]
        public Button ReprintButton;

        [Header("Report Reprint Button")]
        public Button PrintReportButton;

        [Header("All Claim Button")]
        public Button AllClaimButton;

        /// <summary>
        /// Each marker is shown only when its request fails and is hidden again as soon as the next
        /// response arrives.
        /// </summary>
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;
        /// <summary>
        /// Awake runs before OnEnable, so m_BaseUrl and the listeners are in place before the first
        /// fetches start.
        /// </summary>
        private void Awake()
        {
            // Cache reference from Resources
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");

            // When the asset is missing only an error is logged, and requests go to the inspector
            // value of m_BaseUrl.
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                // Set the base URL from the ApiConfig ScriptableObject
                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }

            m_HistoryNoData.SetActive(false);
            m_ReportNoData.SetActive(false);

            // Both tab buttons go through ShowPanel, which also starts the fetch for the chosen
            // tab.
            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));

            FetchWithSelectedDateHistory.onClick.AddListener(OnNewDateSelectedHistory);
            FetchWithSelectedDateReport.onClick.AddListener(OnNewDateSelectedReport);

            HistoryRefresh.onClick.AddListener(OnGameHistoryRefreshButtonClicked);
            ReportRefresh.onClick.AddListener(OnGameReportRefreshButtonClicked);

            CancelTicketButton.onClick.AddListener(OnCancelTicketClicked);
            CalimTicketButton.onClick.AddListener(OnClaimTicketClicked);
            AllClaimButton.onClick.AddListener(OnAllClaimButtonClicked);
            m_DetailsButton.onClick.AddListener(OnDetailsButtonClicked);
            ReprintButton.onClick.AddListener(OnReprintButtonClicked);
            PrintReportButton.onClick.AddListener(OnPrintReportClicked);

            // Passing true finds rows that are already inactive, so every pre-placed row starts
            // hidden and none shows stale text before the first fetch.
            var existingChildren = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
            foreach (var child in existingChildren)
            {
                child.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Each time the panel is shown, both ranges reset to today in local time, and history and
        /// the report reload for that range.
        /// </summary>
        private void OnEnable()
        {
            // Read on each enable so that a different login between showings is picked up by the
            // fetches.
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            // Old report items are cleared before the request goes out, so a previous report is
            // not shown while it is in flight.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            // The two fetches run as separate coroutines at the same time; neither waits for the
            // other.
            GameReportRefresh();

            GameHistoryRefresh(); // refresh the history data
        }
        /// <summary>
        /// Needs DateSelected.Instance in the current scene. The picked range is stored back into
        /// the fields, so later tab switches and GameHistoryRefresh keep using it until the next
        /// enable or refresh-button reset.
        /// </summary>
        private void OnNewDateSelectedHistory()
        {
            // Get the selected date from the DateSelected component
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);

            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// Same flow as the history version, for the report pickers and the accounts request.
        /// </summary>
        private void OnNewDateSelectedReport()
        {
            // Get the selected date from the DateSelected component
            reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
            reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + reportStartDate + " to " + reportEndDate);

            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// Used by OnEnable and by the report refresh button, with whatever range is stored.
        /// </summary>
        public void GameReportRefresh()
        {
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// RefreshInfo reaches this through UIManager.Instance.infoPanel.
        /// </summary>
        public void GameHistoryRefresh()
        {
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// Afterwards exactly one panel is active and one tab button has its Image enabled as a
        /// highlight. Each click refetches, even on the tab that is already open.
        /// </summary>
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);

            // Trigger API call when the respective panel is shown
            if (activePanel == GameHistory)
                StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            else if (activePanel == ResultDetails)
                StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }
        #region GameHistory
        /// <summary>
        /// The server is asked for at most 10 items; the rows shown are further capped by the size
        /// of the row pool.
        /// </summary>
        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            string url = m_BaseUrl + "/api/app/gamehistory?id=" + userId +
                                     "&startDate=" + startDate +
                                     "&endDate=" + endDate +
                                     "&gameId=" + gameId +
                                     "&limit=10";
            Debug.LogError("Game History URL: " + url);
            // The using block disposes the request both on the early yield break and at the normal
            // end.
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                // The marker is cleared on any response, then set again only on failure.
                m_HistoryNoData.SetActive(false);
                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);
                    // On failure every row is hidden, so tickets from an earlier range don't stay
                    // next to the no-data marker.
                    GameHistoryData[] children = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                    foreach (var child in children)
                    {
                        child.gameObject.SetActive(false);
                    }

                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }

                Debug.Log("GameHistory Response: " + request.downloadHandler.text);
                // Wrapping the body under a data key and reading .data back yields the same
                // GameHistoryResponse as parsing the body directly. If the body is not valid JSON,
                // FromJson throws and the coroutine stops with the rows untouched.
                var response = JsonUtility.FromJson<GameHistoryResponseWrapper>("{\"data\":" + request.downloadHandler.text + "}").data;

                // Deactivate all pre-existing children first
                GameHistoryData[] allGameHistoryChildren = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                foreach (var child in allGameHistoryChildren)
                {
                    child.gameObject.SetActive(false);
                }

                // When success is false or the list is empty, every row stays hidden and the
                // no-data marker stays off.
                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);
                    // Row i gets item i in server order, with rows in hierarchy order. With 10
                    // items and 6 rows, rows 0 to 5 show items 0 to 5 and items 6 to 9 are
                    // dropped.
                    for (int i = 0; i < response.data.Count && i < allGameHistoryChildren.Length; i++)
                    {
                        var itemData = allGameHistoryChildren[i];
                        itemData.gameObject.SetActive(true);
                        itemData.SetData(response.data[i]);
                    }
                }
            }
        }
        #endregion

        #region ReportDetails
        /// <summary>
        /// The report is one summary object for the range and game, not a list, so one item is
        /// built per fetch.
        /// </summary>
        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url = m_BaseUrl + "/api/app/accounts?id=" + userId +
                                     "&startDate=" + startDate +
                                     "&endDate=" + endDate +
                                     "&gameId=" + gameId;
            Debug.LogError("Report URL: " + url);
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                // Old items are destroyed on every response, success or failure. Destroy takes
                // effect at the end of the frame.
                m_ReportNoData.SetActive(false);
                // Destroy any already existing children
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
                // Parsed directly with no wrapper, because data is a single
                // ReportDetailsDataModel.
                var response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                // When success is false the content stays empty and only a warning is logged; the
                // no-data marker stays hidden in that case.
                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);
                    GameObject reportItem = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    ReportDetailsData itemData = reportItem.GetComponent<ReportDetailsData>();

                    // A prefab without ReportDetailsData stays in the list but shows no figures.
                    if (itemData != null)
                    {
                        itemData.SetData(response.data);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }
        #endregion
        /// <summary>
        /// Needs a selected history row and a stored user_id; if either is missing only a warning
        /// is logged and nothing is sent.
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
        /// Posts the ticket as form fields ticketid and id rather than JSON.
        /// </summary>
        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = m_BaseUrl + $"/api/app/cancelticket";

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
                }
                else
                {
                    Debug.Log("Cancel Ticket Response: " + request.downloadHandler.text);
                }
            }
            // Runs whether the cancel succeeded or failed, so the balance and history always
            // reload after the request ends.
            RefreshInfo();
        }

        /// <summary>
        /// The balance reloads without animation. History reloads through the panel that
        /// UIManager.Instance.infoPanel refers to.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance();
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        #region button clicks
        /// <summary>
        /// Resets both history pickers and the stored range to today, then RefreshInfo reloads the
        /// balance and history together.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");
            DateSelected.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            DateSelected.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            RefreshInfo();
        }

        /// <summary>
        /// Resets the report pickers and range to today; unlike the history refresh, it leaves the
        /// balance alone.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");
            DateSelected.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            DateSelected.Instance.m_ToReportDatePicker.ResetDatesToCurret();
            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            GameReportRefresh();
        }
        #endregion
        /// <summary>
        /// Same selection and user checks as cancel; the claim request and any refresh after it are
        /// left to ApiHandler.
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
            ApiHandler.Instance.OnClaimButtonClicked(ticketId);
        }

        /// <summary>
        /// Passes the selected ticket to ApiHandler.FetchTicketDetails after the same checks.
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
        /// Passes the selected ticket to ApiHandler for reprinting after the same checks.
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
        /// The summary is built from the text the first ReportDetailsData item currently shows, so
        /// figures keep their on-screen format, plus the stored report range. If no report item
        /// exists, nothing is printed.
        /// </summary>
        public void OnPrintReportClicked()
        {
            Debug.Log("Print Report Button Clicked");

            // Get the first report details data
            ReportDetailsData reportData = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();

            if (reportData == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Create report summary data
            ReportSummaryData summaryData = new ReportSummaryData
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

            // Get the barcode generator instance
            BarcodeGenerator_Sorat barcodeGenerator = UIManager.Instance.barcodeGenerator;

            // When UIManager has no barcode generator assigned, only an error is logged.
            if (barcodeGenerator != null)
            {
                // Call the print method
                barcodeGenerator.PrintReportSummary(summaryData);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_HorseRace not found!");
            }
        }

        #region Json Data
        // Classes for JSON structure
        [Serializable]
        public class ReportSummaryData
        {
            /// <summary>
            /// Every field is display text; fromDate and toDate are the yyyy-MM-dd strings of the
            /// report range.
            /// </summary>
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
        /// Used only to parse the history body after it is wrapped under a data key.
        /// </summary>
        [Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }
        /// <summary>
        /// JsonUtility matches fields to JSON keys by exact name, and keys missing from the body
        /// leave their defaults of null or 0.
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
        /// Accounts response: success and message decide what the report tab does, and data fills
        /// the single report item.
        /// </summary>
        [Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }

        /// <summary>
        /// Per-user totals for the range, passed whole to ReportDetailsData.SetData.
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
        #endregion Json Data

        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        #region AllClaim
        /// <summary>
        /// JsonUtility.ToJson turns this into {"userId":"…","gameId":"…"}, so the field names are
        /// the request keys.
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
        /// totalWinAmount and claimDetails are only logged here and don't change the UI.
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
        /// Sends a JSON body, unlike the form used by cancel. The user id is read fresh from
        /// PlayerPrefs, and GetString gives an empty string when the key is absent.
        /// </summary>
        private IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");
            var requestData = new AllClaimRequest(userId, gameId);
            string url = m_BaseUrl + "/api/app/allclaimbet";
            string json = JsonUtility.ToJson(requestData);
            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                // A request made with new UnityWebRequest(url, "POST") has no download handler, so
                // without this line the response text could not be read.
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);
                    var response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");
                        // A response without claim details loops over an empty array instead of a
                        // null one.
                        foreach (var claim in response.claimDetails ?? new ClaimDetail[0])
                        {
                            Debug.Log($"Ticket: {claim.ticketid}, Win: {claim.wonpoints}, Draw: {claim.drawtime}");
                        }
                        // History reloads only when the server reports success.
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
                // The balance reloads on every outcome (success, rejection or transport error) and
                // without the count-up animation.
                PlayerData.Instance.SetPlayerBalance(false); // Update balance after all claims
            }
        }
        #endregion AllClaim
    }
}
