/*
 * Shows an account summary and a per-day game history list for a date range, both fetched from a
 * server. Awake loads the base URL from the ApiConfig resource, and OnEnable then reads the user
 * id, sets the range to today and starts two separate GET coroutines. One coroutine fills the
 * summary text fields. The other destroys and rebuilds a list of row prefabs. The fetch button
 * re-runs both requests with a range read from DateSelected, two tab buttons switch between
 * Counter Sale and Net To Pay object groups, and the print buttons copy the values currently on
 * screen into the shared barcode generator before calling PrintTicket.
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
    /// Holds the text references for one history row; PopulateGameHistory looks this component up
    /// on every instance of the history prefab, so the prefab must carry it.
    /// </summary>
    public class AccountData : MonoBehaviour
    {
        [Header("Text Fields")]
        public TextMeshProUGUI Srno;
        public TextMeshProUGUI dateText;
        public TextMeshProUGUI playPointsText;
        public TextMeshProUGUI winPointsText;
        public TextMeshProUGUI endPointsText;
    }

    public class AccountPanel : MonoBehaviour
    {
        public Button FetchWithSelectedDate;
        public Button PrintButtonCounterSale;
        public Button PrintButtonNetToPay;

        [Header("History List")]
        public GameObject historyDataPrefab;
        public Transform historyDataParent;

        [Header("Date Range")]
        public string startDate = "2025-06-23";
        public string endDate = "2025-06-25";

        [Header("Account Right Text Fields")]
        public TextMeshProUGUI m_AccountUserNameText;
        public TextMeshProUGUI m_AccountFromDate;
        public TextMeshProUGUI m_AccountToDate;
        public TextMeshProUGUI playPointsText;
        public TextMeshProUGUI winPointsText;
        public TextMeshProUGUI m_OutStanding;
        public TextMeshProUGUI m_Commision;
        public TextMeshProUGUI m_Ntp;
        public TextMeshProUGUI m_ServerTime;

        [Header("Toggle Buttons")]
        public Button CounterSaleButton;
        public Button NetToPayButton;

        [Header("Toggle Object Groups")]
        public List<GameObject> CounterSaleObjects; // Group for CounterSale
        public List<GameObject> NetToPayObjects; 

        public Button m_SelectDateButton;
        public GameObject m_DateObject;

        /// <summary>
        /// Tab highlight colours: ShowCounterSale and ShowNetToPay give the active tab's button
        /// selectedColor and reset the other to normalColor.
        /// </summary>
        private Color normalColor = Color.white;
        private Color selectedColor = new Color32(163, 221, 245, 255); // #A3DDF5FF

        /// <summary>
        /// Read from PlayerPrefs on each OnEnable and sent as the id query value in both requests;
        /// PlayerPrefs returns an empty string when the key is missing.
        /// </summary>
        string userId;

        private ApiConfig apiConfig;
        /// <summary>
        /// Overwritten in Awake when ApiConfig loads; otherwise it keeps whatever value the
        /// Inspector holds, and both request URLs start with it.
        /// </summary>
        public string m_BaseUrl;


        // Get Game History 

        #region Custom Classes

        [Serializable]
        public class GameHistoryResponse
        {
            /// <summary>
            /// JSON envelope for the game history endpoint, parsed with JsonUtility, so field names
            /// must match the JSON keys exactly.
            /// </summary>
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }

        /// <summary>
        /// One history row; only date, playpoints, winpoints and net are shown, and userId, name
        /// and totalTickets are parsed but not used here.
        /// </summary>
        [Serializable]
        public class GameHistoryItem
        {
            public string date;
            public string userId;
            public string name;
            public int playpoints;
            public int winpoints;
            public int net;
            public int totalTickets;
        }

        #endregion

        #region Report Details

        /// <summary>
        /// JSON envelope for the accounts endpoint; FetchReportDetails passes data on only when
        /// success is true and data is present.
        /// </summary>
        [Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }

        /// <summary>
        /// Summary for the requested range; claim, unclaim, userId and totalTickets are parsed but
        /// SetData does not display them.
        /// </summary>
        [Serializable]
        public class ReportDetailsDataModel
        {
            public string startDate;
            public string endDate;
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
            public string servertime;
        }

        #endregion

        /// <summary>
        /// Awake runs before the first OnEnable, so m_BaseUrl is set before the first requests are
        /// built; the date picker starts hidden.
        /// </summary>
        private void Awake()
        {
            m_DateObject.SetActive(false);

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


            // Registered once here rather than in OnEnable, so re-enabling the panel does not
            // stack extra toggle handlers.
            m_SelectDateButton.onClick.AddListener(()=> m_DateObject.SetActive(!m_DateObject.activeSelf));
        }

        private void OnEnable()
        {
            // Runs on every enable, so the panel always reopens on today's range, whatever range
            // was selected before it was hidden.
            userId = PlayerPrefs.GetString("user_id");

            // Both ends are formatted from the local clock as yyyy-MM-dd, the format both query
            // strings send, so one call covers a single day.
            startDate = System.DateTime.Now.ToString("yyyy-MM-dd"); // today's date
            endDate = System.DateTime.Now.ToString("yyyy-MM-dd"); // same date for both start and end

            // Set the initial date range in the UI

            m_AccountFromDate.text = startDate;
            m_AccountToDate.text = endDate;

            // The two coroutines run in parallel and neither waits for the other, so the summary
            // and the list may update in either order.
            StartCoroutine(FetchReportDetails(startDate, endDate));
            StartCoroutine(FetchGameHistory(startDate, endDate)); // Call the fetch function to get game history

            // Each enable resets the view to the Counter Sale tab.
            ShowCounterSale();
            // Removing each handler before adding it keeps exactly one registration across
            // repeated enable cycles, so one click runs each handler once.
            CounterSaleButton.onClick.RemoveListener(ShowCounterSale);
            CounterSaleButton.onClick.AddListener(ShowCounterSale);
            NetToPayButton.onClick.RemoveListener(ShowNetToPay);
            NetToPayButton.onClick.AddListener(ShowNetToPay);

            FetchWithSelectedDate.onClick.RemoveListener(OnNewDateSelected);
            FetchWithSelectedDate.onClick.AddListener(OnNewDateSelected);

            PrintButtonCounterSale.onClick.RemoveListener(OnCounterSaleButtonClicked);
            PrintButtonCounterSale.onClick.AddListener(OnCounterSaleButtonClicked);
            PrintButtonNetToPay.onClick.RemoveListener(OnNetToPayButtonClicked);
            PrintButtonNetToPay.onClick.AddListener(OnNetToPayButtonClicked);
        }

        /// <summary>
        /// Sends the text as currently displayed, so the ticket carries whatever the last
        /// successful report fetch wrote, along with the range held in startDate and endDate.
        /// </summary>
        public void OnCounterSaleButtonClicked()
        {
            UIManager.Instance.barcodeGenerator.isCounterSale = true;
            UIManager.Instance.barcodeGenerator.isNetToPay = false;
            UIManager.Instance.barcodeGenerator.reportFromDate = startDate;
            UIManager.Instance.barcodeGenerator.reportToDate = endDate;
            UIManager.Instance.barcodeGenerator.reportPlay = playPointsText.text;
            UIManager.Instance.barcodeGenerator.reportWin = winPointsText.text;
            UIManager.Instance.barcodeGenerator.outStanding = m_OutStanding.text;
            UIManager.Instance.barcodeGenerator.PrintTicket();
        }

        /// <summary>
        /// Same hand-off as the Counter Sale print, but it sends commission and net-to-pay instead
        /// of the outstanding figure and sets the opposite mode flag.
        /// </summary>
        public void OnNetToPayButtonClicked()
        {
            UIManager.Instance.barcodeGenerator.isNetToPay = true;
            UIManager.Instance.barcodeGenerator.isCounterSale = false;
            UIManager.Instance.barcodeGenerator.reportFromDate = startDate;
            UIManager.Instance.barcodeGenerator.reportToDate = endDate;
            UIManager.Instance.barcodeGenerator.reportPlay = playPointsText.text;
            UIManager.Instance.barcodeGenerator.reportWin = winPointsText.text;
            UIManager.Instance.barcodeGenerator.reportCommission = m_Commision.text;
            UIManager.Instance.barcodeGenerator.reportNetToPay = m_Ntp.text;
            UIManager.Instance.barcodeGenerator.PrintTicket();
        }

        /// <summary>
        /// Takes the range from the DateSelected singleton, shows it right away, and then refreshes
        /// both the summary and the list for it.
        /// </summary>
        private void OnNewDateSelected()
        {
            startDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            endDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");
            m_AccountFromDate.text = startDate;
            m_AccountToDate.text = endDate;
            Debug.Log("Selected Date Range: " + startDate + " to " + endDate);
           


            // Optionally also refresh data (game history + reports)
            StartCoroutine(FetchReportDetails(startDate, endDate));
            StartCoroutine(FetchGameHistory(startDate, endDate));
        }

        /// <summary>
        /// The parameters shadow the fields of the same name, so the URL uses the range passed in
        /// by the caller.
        /// </summary>
        IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            string url = $"{m_BaseUrl}/api/app/gamehistorybydatewise?id={userId}&startDate={startDate}&endDate={endDate}&gameId={ApiHandler.Instance.m_gameId}";
            Debug.LogError( "FetchGameHistory " + url);
            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            // On a connection or HTTP error the coroutine stops before the list is cleared, so the
            // previous rows stay visible.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Game History Request Failed: " + request.error);
                yield break;
            }

            Debug.Log("Game History Response: " + request.downloadHandler.text);

            var response = JsonUtility.FromJson<GameHistoryResponse>(request.downloadHandler.text);

            // Clear previous items first
            foreach (Transform child in historyDataParent)
            {
                // The list is cleared before success is checked, so a response with success false
                // leaves it empty. Destroy takes effect at the end of the frame, after the loop
                // has finished.
                Destroy(child.gameObject);
            }

            // Check success and data
            if (response.success && response.data != null)
            {
                // Populate history items
                PopulateGameHistory(response.data);
            }
            else
            {
                Debug.LogError("Failed to load game history: " + response.message);
            }
        }


        /// <summary>
        /// Row numbers are assigned by position rather than taken from the server; for three items
        /// the Srno labels read 1, 2 and 3 in response order.
        /// </summary>
        void PopulateGameHistory(List<GameHistoryItem> historyItems)
        {
            int index = 1;
            foreach (var item in historyItems)
            {
                GameObject g = Instantiate(historyDataPrefab, historyDataParent);
                var data = g.GetComponent<AccountData>();

                // Safe assignment based on labels
                data.Srno.text = index.ToString();
                data.dateText.text = item.date;
                data.playPointsText.text = item.playpoints.ToString();
                data.winPointsText.text = item.winpoints.ToString();
                // The last column shows the item's net value.
                data.endPointsText.text = item.net.ToString();

                index++;
            }
        }


        /// <summary>
        /// Follows the same pattern as FetchGameHistory but fills the summary panel through
        /// SetData.
        /// </summary>
        IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url = $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId={ApiHandler.Instance.m_gameId}";

            Debug.LogError("FetchReportDetails " + url );
            Debug.Log("NTP " + url );

            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            // On failure nothing is reset, so the summary keeps the figures from the previous
            // successful fetch.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Report Details Request Failed: " + request.error);
                yield break;
            }

            Debug.Log("Report Details Response: " + request.downloadHandler.text);

            var response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

            // When success is false or data is missing, the summary also keeps its previous values
            // and only a warning is logged.
            if (response.success && response.data != null)
            {
                SetData(response.data);
            }
            else
            {
                Debug.LogWarning("Failed to load report details: " + response.message);
            }
        }

        /// <summary>
        /// Resets all report UI fields for the account panel to placeholders.
        /// </summary>
        public void SetReportDataEmpty()
        {
            // Resets every summary field, including the from/to labels, to a dash.
            m_AccountUserNameText.text = "-";
            m_AccountFromDate.text = "-";
            m_AccountToDate.text = "-";
            playPointsText.text = "-";
            winPointsText.text = "-";
            m_OutStanding.text = "-";
            m_Commision.text = "-";
            m_Ntp.text = "-";
            m_ServerTime.text = "-";
        }

        /// <summary>
        /// Replaces the from/to labels that were set locally with the startDate and endDate
        /// returned by the server; the outstanding field shows net.
        /// </summary>
        public void SetData(ReportDetailsDataModel data)
        {
            m_AccountUserNameText.text = data.name;
            m_AccountFromDate.text = data.startDate;
            m_AccountToDate.text = data.endDate;
            playPointsText.text = data.playpoints.ToString();
            winPointsText.text = data.winpoints.ToString();
            m_OutStanding.text = data.net.ToString();
            m_Commision.text = data.commission.ToString();
            m_Ntp.text = data.ntp.ToString();
            m_ServerTime.text = data.servertime;
        }

        /// <summary>
        /// Each tab switch needs an Image on both tab buttons, because the highlight is applied by
        /// tinting the button's Image colour.
        /// </summary>
        private void ShowCounterSale()
        {
            foreach (var obj in CounterSaleObjects)
                obj.SetActive(true);
            foreach (var obj in NetToPayObjects)
                obj.SetActive(false);

            CounterSaleButton.GetComponent<Image>().color = selectedColor;
            NetToPayButton.GetComponent<Image>().color = normalColor;
        }

        /// <summary>
        /// Mirror of ShowCounterSale with the groups and the highlight swapped.
        /// </summary>
        private void ShowNetToPay()
        {
            foreach (var obj in CounterSaleObjects)
                obj.SetActive(false);
            foreach (var obj in NetToPayObjects)
                obj.SetActive(true);

            CounterSaleButton.GetComponent<Image>().color = normalColor;
            NetToPayButton.GetComponent<Image>().color = selectedColor;
        }
    }
}
