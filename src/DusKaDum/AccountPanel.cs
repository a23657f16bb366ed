/*
 * Runs the account report panel. On enable it reads the stored user id, sets the range to today,
 * and starts two independent GET coroutines: one fills the summary text fields from the accounts
 * endpoint, the other rebuilds the per-day list by instantiating a row prefab for each item. The
 * date button re-reads the range from DateSelected and reruns both fetches. The print buttons copy
 * the current range and on-screen totals into UIManager's printTicket before calling PrintTicket.
 * Awake has to set m_BaseUrl from the ApiConfig resource before any URL is built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;

namespace DusKaDum
{
    public class AccountPanel : MonoBehaviour
    {
        /// <summary>
        /// Triggers OnNewDateSelected; listeners on this and the other buttons are added in
        /// OnEnable and removed in OnDisable.
        /// </summary>
        public Button FetchWithSelectedDate;
        public Button PrintButtonCounterSale;
        public Button PrintButtonNetToPay;

        [Header("History List")]
        public GameObject historyDataPrefab;
        /// <summary>
        /// Container that is emptied and refilled on each game history response; the prefab placed
        /// under it must carry a HistoryData component, or PopulateGameHistory will fail on a null
        /// reference.
        /// </summary>
        public Transform historyDataParent;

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
        public List<GameObject> CounterSaleObjects;
        public List<GameObject> NetToPayObjects;

        [Header("Date Range")]
        public string startDate = "2025-06-23";
        public string endDate = "2025-06-25";

        private string userId;
        private ApiConfig apiConfig;

        /// <summary>
        /// Filled from ApiConfig in Awake; if the asset is missing, whatever value the inspector
        /// holds is used unchanged.
        /// </summary>
        public string m_BaseUrl;

        Color normalColor = Color.white;
        Color selectedColor = new Color32(163, 221, 245, 255);

        /// <summary>
        /// JsonUtility maps JSON keys to these fields by exact name, so renaming a field silently
        /// leaves it at its default (false, null or 0).
        /// </summary>
        [Serializable]
        public class GameHistoryResponse
        {
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }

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

        /// <summary>
        /// Awake runs before OnEnable, so the base URL is in place before the first fetches start.
        /// </summary>
        void Awake()
        {
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
                return;
            }
            m_BaseUrl = apiConfig.baseUrl;
            Debug.Log("Base URL set to: " + m_BaseUrl);
        }

        /// <summary>
        /// Resets the panel every time it is shown: dates go to today, the counter sale tab is
        /// selected again, and the listeners are registered once per enable so they pair with the
        /// removals in OnDisable.
        /// </summary>
        void OnEnable()
        {
            userId = PlayerPrefs.GetString("user_id");
            startDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            endDate = DateTime.Now.ToString("yyyy-MM-dd");
            m_AccountFromDate.text = startDate;
            m_AccountToDate.text = endDate;

            // The two requests run concurrently and may finish in either order. A successful
            // report response overwrites the date labels with the server's dates, and a failed one
            // replaces them with "-".
            StartCoroutine(FetchReportDetails(startDate, endDate));
            StartCoroutine(FetchGameHistory(startDate, endDate));

            ShowCounterSale();

            CounterSaleButton.onClick.AddListener(ShowCounterSale);
            NetToPayButton.onClick.AddListener(ShowNetToPay);
            FetchWithSelectedDate.onClick.AddListener(OnNewDateSelected);

            // Add listeners for print buttons
            PrintButtonCounterSale.onClick.AddListener(OnCounterSaleButtonClicked);
            PrintButtonNetToPay.onClick.AddListener(OnNetToPayButtonClicked);
        }

        void OnDisable()
        {
            // RemoveListener matches by the same method on the same instance, so each handler is
            // unregistered here and a later re-enable does not add it twice.
            CounterSaleButton.onClick.RemoveListener(ShowCounterSale);
            NetToPayButton.onClick.RemoveListener(ShowNetToPay);
            FetchWithSelectedDate.onClick.RemoveListener(OnNewDateSelected);
            PrintButtonCounterSale.onClick.RemoveListener(OnCounterSaleButtonClicked);
            PrintButtonNetToPay.onClick.RemoveListener(OnNetToPayButtonClicked);
        }

        /// <summary>
        /// Sends a counter sale slip: the two flags are set as opposites, and the values are taken
        /// from the displayed text, so after a failed fetch the slip carries "-". The outstanding
        /// field shows the report's net value.
        /// </summary>
        public void OnCounterSaleButtonClicked()
        {
            UIManager.Instance.printTicket.isCounterSale = true;
            UIManager.Instance.printTicket.isNetToPay = false;

            UIManager.Instance.printTicket.reportFromDate = startDate;
            UIManager.Instance.printTicket.reportToDate = endDate;
            UIManager.Instance.printTicket.reportPlay = playPointsText.text;
            UIManager.Instance.printTicket.reportWin = winPointsText.text;
            UIManager.Instance.printTicket.outStanding = m_OutStanding.text;
            UIManager.Instance.printTicket.PrintTicket();
        }

        /// <summary>
        /// Same as the counter sale print, but sends commission and net to pay in place of the
        /// outstanding value.
        /// </summary>
        public void OnNetToPayButtonClicked()
        {
            UIManager.Instance.printTicket.isNetToPay = true;
            UIManager.Instance.printTicket.isCounterSale = false;

            UIManager.Instance.printTicket.reportFromDate = startDate;
            UIManager.Instance.printTicket.reportToDate = endDate;
            UIManager.Instance.printTicket.reportPlay = playPointsText.text;
            UIManager.Instance.printTicket.reportWin = winPointsText.text;
            UIManager.Instance.printTicket.reportCommission = m_Commision.text;
            UIManager.Instance.printTicket.reportNetToPay = m_Ntp.text;
            UIManager.Instance.printTicket.PrintTicket();
        }

        private void OnNewDateSelected()
        {
            // Reads the range from the DateSelected singleton, formats it the same way as
            // OnEnable, then refetches both the report and the history list.
            startDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            endDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");

            m_AccountFromDate.text = startDate;
            m_AccountToDate.text = endDate;

            Debug.Log("Selected Date Range: " + startDate + " to " + endDate);

            StartCoroutine(FetchReportDetails(startDate, endDate));
            StartCoroutine(FetchGameHistory(startDate, endDate));
        }

        /// <summary>
        /// The parameters shadow the startDate and endDate fields, so the URL uses the values
        /// passed in.
        /// </summary>
        IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            string url = $"{m_BaseUrl}/api/app/gamehistorybydatewise?id={userId}&startDate={startDate}&endDate={endDate}&gameId=duskadum";

            Debug.LogError("FetchGameHistory " + url);
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                // On a network or HTTP error the coroutine stops before clearing, so the previous
                // rows stay visible.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("Game History Request Failed: " + request.error);
                    yield break;
                }

                Debug.Log("Game History Response: " + request.downloadHandler.text);

                var response = JsonUtility.FromJson<GameHistoryResponse>(request.downloadHandler.text);

                // Clear existing items
                foreach (Transform child in historyDataParent)
                {
                    Destroy(child.gameObject);
                }

                if (response.success && response.data != null)
                {
                    PopulateGameHistory(response.data);
                }
                else
                {
                    Debug.LogError("Failed to load game history: " + response.message);
                }
            }
        }

        /// <summary>
        /// Numbers rows from 1 in response order, so three items get 1, 2 and 3. The last column
        /// shows each item's net value.
        /// </summary>
        private void PopulateGameHistory(List<GameHistoryItem> historyItems)
        {
            int srno = 1;
            foreach (var item in historyItems)
            {
                GameObject go = Instantiate(historyDataPrefab, historyDataParent);
                HistoryData historyData = go.GetComponent<HistoryData>();

                historyData.Srno.text = srno.ToString();
                historyData.dateText.text = item.date;
                historyData.playPointsText.text = item.playpoints.ToString();
                historyData.winPointsText.text = item.winpoints.ToString();
                historyData.endPointsText.text = item.net.ToString();

                srno++;
            }
        }

        /// <summary>
        /// On a request failure every summary field, including both date labels, is set to "-". A
        /// parsed response with success false only logs a warning and keeps the earlier values.
        /// </summary>
        IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            string url = $"{m_BaseUrl}/api/app/accounts?id={userId}&startDate={startDate}&endDate={endDate}&gameId=duskadum";

            Debug.LogError("FetchReportDetails "+url);
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    SetReportDataEmpty();
                    Debug.LogError("Report Details Request Failed: " + request.error);
                    yield break;
                }

                Debug.Log("Report Details Response: " + request.downloadHandler.text);

                var response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                if (response.success && response.data != null)
                {
                    SetData(response.data);
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }

        public void SetReportDataEmpty()
        {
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
        /// Outstanding is shown from the net field. Claim, unclaim and totalTickets are parsed but
        /// not written to any label here.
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
        /// Shows the counter sale group, hides the net to pay group, and tints the active toggle.
        /// Each toggle button needs an Image component on the same object.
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
