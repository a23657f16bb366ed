/*
 * Drives an info panel with two tabs, a ticket history list and an account report, by fetching
 * JSON from the configured base URL in UnityWebRequest coroutines and pushing the parsed records
 * into row components. Awake resolves the base URL and wires every button once. OnEnable reads the
 * stored user id, resets all date ranges to today and starts both fetches. History rows are a
 * fixed pool of existing children that are hidden and refilled, while the report side destroys its
 * children and instantiates one prefab per successful fetch. Ticket actions work on the row held
 * in GameHistoryData.currentlySelected and hand off to ApiHandler or to this class's own POST
 * coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace LuckyCards12
{
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Read from the PlayerPrefs key user_id on every enable and put into each GET query
        /// string; the cancel, claim, details and reprint paths read the key again into locals
        /// instead of using this field.
        /// </summary>
        private string userId;
        /// <summary>
        /// Loaded from a Resources asset named ApiConfig in Awake; only its baseUrl is used here.
        /// </summary>
        private ApiConfig apiConfig;

        [Header("API Configuration")]

        public string gameId = "wbzegyzA";
        /// <summary>
        /// Prefix for every endpoint. Awake overwrites it from ApiConfig when the asset loads;
        /// otherwise the Inspector value stays in effect.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Both range pairs are yyyy-MM-dd strings inserted as they are into the query strings.
        /// OnEnable and the refresh buttons reset them to today, and the Fetch buttons take them
        /// from DateSelected.
        /// </summary>
        [Header("Date Range - History")]

        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        [Header("Date Range - Report")]

        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        [SerializeField] private GameObject gameHistoryItemPrefab;
        /// <summary>
        /// Holds a pool of GameHistoryData rows that already exist. The history fetch never
        /// instantiates rows, so the number of rows placed here caps how many tickets can be shown.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;
        public Button HistoryRefresh;

        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;
        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Children here are destroyed on every completed report fetch and on enable, so once the
        /// deferred destroys finish, only the item created by the latest successful fetch remains.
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
        /// No-data markers. Each fetch hides its marker when the response arrives and shows it
        /// again only on a transport failure.
        /// </summary>
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;
       
        /// <summary>
        /// Shared status box for cancel results. CancelTicketAPI shows it with a message and
        /// schedules DisableCancelMessageBox to hide it two seconds later.
        /// </summary>
        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText; // Assign in Inspector        

        /// <summary>
        /// Awake runs once per component lifetime, so the listeners added here are not duplicated
        /// when the panel is disabled and enabled again.
        /// </summary>
        private void Awake()
        {
            // Load the API config from Resources folder
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            // Without the asset, m_BaseUrl keeps its serialized value and every URL is built from
            // that.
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

            // Toggle panel visibility on button click
            m_GameHistory.onClick.AddListener(() =>
            {
                ShowPanel(m_GameHistory, GameHistory);
            });
            m_ResultDetails.onClick.AddListener(() =>
            {
                ShowPanel(m_ResultDetails, ResultDetails);
            });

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

            // Hide all items initially in case there's leftover data
            foreach (var gameHistoryData in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
            {
                // The true argument includes inactive rows, so the whole pool starts hidden until
                // a history response fills it.
                gameHistoryData.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Runs on each enable. It reloads the user id and forces both ranges to today, so a range
        /// picked before the panel was closed is dropped when it reopens.
        /// </summary>
        private void OnEnable()
        {
            userId = PlayerPrefs.GetString("user_id");
            Debug.LogError(".......User ID: " + userId);
            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            // Clears report items before the fetch starts, so old figures are not shown while the
            // request is pending.
            foreach (Transform child in reportDetailsContentParent)
            {
                Destroy(child.gameObject);
            }
            GameReportRefresh();
            cancelTicketMessageBox.SetActive(false);
            GameHistoryRefresh();
        }


        /// <summary>
        /// Takes the history range from DateSelected and fetches again. The picked dates stay in
        /// the fields, so later tab switches through ShowPanel reuse them until the next reset.
        /// </summary>
        private void OnNewDateSelectedHistory()
        {
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);

            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }
        /// <summary>
        /// Report counterpart of the history date fetch. It stores the picked range and requests
        /// the account summary for it.
        /// </summary>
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

        #region History and Report Panel Logic

        /// <summary>
        /// Activates one panel by comparing the argument against each panel reference, and marks
        /// the matching tab by enabling that button's Image while disabling the other's. Every tab
        /// switch triggers a fresh fetch for that panel with the range currently stored.
        /// </summary>
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            // Enable only the selected panel
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            // Disable the image to indicate inactive button
            m_GameHistory.GetComponent<UnityEngine.UI.Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<UnityEngine.UI.Image>().enabled = (activeButton == m_ResultDetails);

            // Trigger data load if needed
            if (activePanel == GameHistory)
                StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            else if (activePanel == ResultDetails)
                StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }




        /// <summary>
        /// Asks the server for up to ten history records for the user, game and date range, then
        /// fills pooled rows in response order. For example, with twelve pooled rows and seven
        /// records, rows 0 to 6 are filled and shown while rows 7 to 11 stay hidden; with five
        /// pooled rows, only the first five records appear.
        /// </summary>
        IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            string url =
                $"{m_BaseUrl}/api/app/gamehistory?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}&limit=10";


            Debug.LogError($"Game History URL: {url}");

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                // The marker is cleared first and set again only on transport failure. A
                // successful reply with no rows therefore leaves both the marker and every row
                // hidden.
                m_HistoryNoData.SetActive(false);


                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);

                    // On failure every row is hidden, so no earlier results stay visible beside
                    // the no-data marker.
                    foreach (var gameHistoryData in gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true))
                    {
                        gameHistoryData.gameObject.SetActive(false);
                    }

                    Debug.LogError($"Request failed: {request.error}");
                    yield break;
                }

                Debug.Log($"GameHistory Response: {request.downloadHandler.text}");

                // The body is wrapped as {"data": body} and parsed into
                // GameHistoryResponseWrapper, so wrapped.data is the server's own object with its
                // success flag, message and item list.
                var wrapped = JsonUtility.FromJson<GameHistoryResponseWrapper>("{\"data\":" + request.downloadHandler.text + "}");
                var response = wrapped.data;

                // Rows are collected including inactive ones and all hidden before refilling, so
                // rows beyond the new record count never keep old tickets on screen.
                GameHistoryData[] items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);

                foreach (var gameHistoryData in items)
                {
                    gameHistoryData.gameObject.SetActive(false);
                }

                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);

                    // The loop stops at the smaller of the record count and the pool size.
                    for (int i = 0; i < response.data.Count && i < items.Length; i++)
                    {
                        var gameHistoryData = items[i];

                        // ✅ Activate before setting data
                        gameHistoryData.gameObject.SetActive(true);
                        // SetData also removes and re-adds the row's select listener, so repeated
                        // fetches leave exactly one select handler per row.
                        gameHistoryData.SetData(response.data[i]);
                    }
                }
            }
        }



        /// <summary>
        /// Requests the account summary for the user, game and range. The reply carries one object,
        /// shown as a single instantiated ReportDetailsData item.
        /// </summary>
        IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url = $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId={gameId}";

            Debug.LogError($"Report URL: {url}");

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                m_ReportNoData.SetActive(false);

                // Clear previously loaded items
                foreach (Transform child in reportDetailsContentParent)
                {
                    // Old items are removed on every completed response, success or not. A failed
                    // request therefore leaves the panel empty with the marker shown.
                    Destroy(child.gameObject);
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_ReportNoData.SetActive(true);
                    Debug.LogError("Report Details Request Failed: " + request.error);
                    yield break;
                }

                Debug.Log("Report Details Response: " + request.downloadHandler.text);
                // Parsed directly, with the root object mapped onto ReportDetailsResponse by field
                // name.
                var response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);

                    // Instantiate prefab into the content parent
                    GameObject itemGO = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    // If the prefab has no ReportDetailsData component, the item is still added
                    // but stays unfilled.
                    ReportDetailsData uiElement = itemGO.GetComponent<ReportDetailsData>();

                    if (uiElement != null)
                    {
                        uiElement.SetData(response.data);
                    }
                }
                else
                {
                    // A parsed reply with success false or no data leaves the panel empty and the
                    // no-data marker hidden; only the server message is logged.
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }

        #endregion



        #region Cancel Ticket and Click Buttons Logic _ History Panel
        /// <summary>
        /// Needs a selected history row and a stored user_id key. If either is missing, the method
        /// returns after a console warning and shows nothing to the user.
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
        /// Posts a form with the fields ticketid and id. Every outcome (transport failure, parse
        /// exception, success or server refusal) shows the message box with its own text, then
        /// schedules the box to close after two seconds.
        /// </summary>
        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string cancelUrl = m_BaseUrl + "/api/app/cancelticket";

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
                    cancelTicketMessageBox.SetActive(true);
                    cancelTicketText.text = "Failed to cancel ticket. Please try again.";
                }
                else
                {
                    Debug.Log($"Cancel Ticket Response: {request.downloadHandler.text}");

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
                            // On a refusal the box shows the server's message text as it is.
                            cancelTicketText.text = response.message;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError($"Failed to parse cancel ticket response: {ex.Message}");
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }

                // Invoke finds the method by its name string, so renaming DisableCancelMessageBox
                // would stop the box from closing without any compile error.
                Invoke("DisableCancelMessageBox", 2f);
            }

            // Runs after the using block whatever the cancel outcome, so the balance and history
            // are reloaded in every case.
            RefreshInfo();
        }

        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }


        /// <summary>
        /// Reloads the player balance through PlayerData and the history list through the InfoPanel
        /// that UIManager holds, using the history range stored on that instance.
        /// </summary>
        public void RefreshInfo()
        {
            //Balance
            PlayerData.Instance.SetPlayerBalance(false);

            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }

        /// <summary>
        /// Resets both history pickers and the stored range to today, then goes through
        /// RefreshInfo, so the balance is reloaded as well as the list.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");

            // for date showing

            UIManager.Instance.m_FromHistoryDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToHistoryDatePicker.ResetDatesToCurret();

            historyStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            RefreshInfo();
        }

        /// <summary>
        /// Same reset for the report side, but only the report is fetched again and the balance is
        /// left as it is.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");


            // for date showing

            UIManager.Instance.m_FromReportDatePicker.ResetDatesToCurret();
            UIManager.Instance.m_ToReportDatePicker.ResetDatesToCurret();


            reportStartDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            GameReportRefresh();
        }

        /// <summary>
        /// Uses the same selection and user_id guards as cancel, then hands the selected ticket id
        /// to ApiHandler for the claim.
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

            // The claim input field receives the ticket id only when it already holds text; an
            // empty field stays empty.
            if (!string.IsNullOrEmpty(UIManager.Instance.claimInputManager.claimInputField.text))
            {
                UIManager.Instance.claimInputManager.claimInputField.text = ticketId;
            }

            ApiHandler.Instance.OnClaimButtonClicked(ticketId);
        }

        /// <summary>
        /// Same selection and user_id guards, then ApiHandler fetches details for the selected
        /// ticket.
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
        /// Same guards as the other ticket actions, then ApiHandler handles the reprint of the
        /// selected ticket.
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
        /// Builds the print summary from the texts shown on the first ReportDetailsData under the
        /// report parent, not from the parsed model, paired with the stored report range. With no
        /// report item present, nothing is printed.
        /// </summary>
        public void OnPrintReportClicked()
        {
            print("Print Report Button Clicked");



            var reportDetails = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();
            if (reportDetails == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Create the report summary object
            var reportSummary = new ReportSummaryData
            {
                retailerName = reportDetails.nameText.text,
                fromDate = reportStartDate,
                toDate = reportEndDate,
                salePoint = reportDetails.playPointsText.text,
                winPoint = reportDetails.winPointsText.text,
                claimPoint = reportDetails.claimText.text,
                commiPoint = reportDetails.commissionText.text,
                ntpPoint = reportDetails.ntpText.text
            };

            // Find the printer and print the report
            BarcodeGenerator_Lucky12 printer = UIManager.Instance.barcodeGenerator_lucky12;

            if (printer != null)
            {
                printer.PrintReportSummary(reportSummary);
            }
            else
            {
                Debug.LogError("BarcodeGenerator_HorseRace not found!");
            }
        }

        /// <summary>
        /// Starts the bulk claim, which needs no selected row.
        /// </summary>
        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }


        /// <summary>
        /// Serialized with JsonUtility.ToJson, so the public field names userId and gameId become
        /// the JSON keys of the request body.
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
        /// Filled by JsonUtility, which matches JSON keys to these field names exactly.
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

        /// <summary>
        /// Sends a JSON POST built by hand, with an upload handler, a buffer download handler and
        /// an explicit Content-Type header. If the reply reports success, it logs the total and
        /// each claim and reloads the history. The balance is refreshed after every attempt,
        /// whatever the outcome.
        /// </summary>
        private IEnumerator AllClaimCoroutine()
        {
            string userId = PlayerPrefs.GetString("user_id");

            string url = m_BaseUrl + "/api/app/allclaimbet";
            string jsonPayload = JsonUtility.ToJson(new AllClaimRequest(userId, gameId));

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonPayload);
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

                        // A null claimDetails array is treated as empty, so a success reply
                        // without details still refreshes the history.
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

                PlayerData.Instance.SetPlayerBalance(false);
            }
        }


        /// <summary>
        /// Shape of the cancel reply read by CancelTicketAPI; only success and message are used.
        /// </summary>
        [Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Passed to the printer. Every value is a display string, including the two range dates in
        /// yyyy-MM-dd form.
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




        #endregion



        #region History Panel API

        // Wrapper to match { "data": [ ... ] }
        [System.Serializable] public class GameHistoryResponseWrapper { public GameHistoryResponse data; }

        /// <summary>
        /// One history record. Field names must match the JSON keys exactly, including the
        /// lowercase drawtime and tickettime that GameHistoryData combines and shows.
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
        /// The server's history object. Its data list holds the records in the order in which the
        /// pooled rows are filled.
        /// </summary>
        [System.Serializable]
        public class GameHistoryResponse
        {
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }

        #endregion

        #region Report Panel API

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
        /// Account figures for the chosen range. ReportDetailsData shows the integer totals as
        /// plain numbers and does not display userId or totalTickets.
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

        #endregion



    }


}
