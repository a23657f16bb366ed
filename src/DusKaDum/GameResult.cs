/*
 * Fetches and lists draw results for one date. OnEnable resets the date to today, fetches it and
 * wires the date button. Each button click reads a date from DateSelected and fetches again.
 * FetchGameResults deserializes the reply with Newtonsoft, replaces the rows with generated_time
 * and drawno for each result, or shows the no-data panel when the list is empty.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json; // Make sure you have Newtonsoft.Json installed
using TMPro;
using UnityEngine.UI;
namespace DusKaDum
{
    public class GameResult : MonoBehaviour
    {
        /// <summary>
        /// Shape of the results response that JsonConvert deserializes into.
        /// </summary>
        public class Root
        {
            public bool success { get; set; }
            public string message { get; set; }


            public List<ResultData> ResultData { get; set; }
        }

        public class ResultData
        {
            public string timeopen { get; set; }
            public string timeclose { get; set; }
            public string generated_time { get; set; }
            public string drawno { get; set; }
        }

        [Header("UI")]
        public Transform resultContentParent;
        public GameObject resultItemPrefab;
        public GameObject m_NoDataGameResult;

        private string gameId = "duskadum";

        private string m_GameResult = "/api/app/gameresults";

        private ApiConfig apiConfig;

        public Button FetchWithSelectedDate;
        public TextMeshProUGUI m_SelectedDate;

        /// <summary>
        /// Overwritten with today's date on every OnEnable.
        /// </summary>
        public string fixedDate = "2025-06-27";

        public string m_BaseUrl;
        private void Awake()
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
void OnEnable()
        {
            m_NoDataGameResult.SetActive(false);
            fixedDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            m_SelectedDate.text = fixedDate;
            StartCoroutine(FetchGameResults(fixedDate));
            // Removing before adding stops the listener from stacking across re-enables.
            FetchWithSelectedDate.onClick.RemoveListener(OnNewDateSelected);
            FetchWithSelectedDate.onClick.AddListener(OnNewDateSelected);
        }

        private void OnNewDateSelected()
        {
            fixedDate = DateSelected.Instance.GetSingleDate().ToString("yyyy-MM-dd");
            m_SelectedDate.text = fixedDate;
            print(fixedDate);
            StartCoroutine(FetchGameResults(fixedDate));
        }

        IEnumerator FetchGameResults(string date)
        {
            string url = $"{m_BaseUrl}{m_GameResult}?date={date}&gameId={gameId}"; 

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            // On a failed request the old rows are left in place.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("API Error: " + request.error);
                yield break;
            }
            string responseText = request.downloadHandler.text;

            try
            {
                Root response = JsonConvert.DeserializeObject<Root>(responseText);
                print("Raw Response : " + responseText);

                // Clear old results
                foreach (Transform child in resultContentParent)
                {
                    Destroy(child.gameObject);
                }

                // If the reply or its ResultData is null, the rows are already cleared and nothing
                // is shown.
                if (response != null && response.ResultData != null)
                {
                    // An empty list shows the no-data panel and ends the fetch.
                    if (response.ResultData.Count == 0)
                    {
                        Debug.Log($"NO DATA");
                        m_NoDataGameResult.SetActive(true);
                        yield break;
                    }
                        m_NoDataGameResult.SetActive(false);
                    foreach (var result in response.ResultData)
                    {
                        GameObject item = Instantiate(resultItemPrefab, resultContentParent);
                        GameResultItem resultItem = item.GetComponent<GameResultItem>();

                        // Rows whose prefab lacks GameResultItem stay blank.
                        if (resultItem != null)
                        {
                            resultItem.TimeText.text = result.generated_time ?? "";
                            resultItem.DrawnoText.text = result.drawno ?? "";
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("JSON Parsing Error: " + e.Message);
            }
        }
    }
}
