/*
 * Shows the game's draw results for one day. OnEnable starts with today's date, and the
 * FetchWithSelectedDate button refetches for the date picked in DateSelected. Each fetch GETs the
 * results endpoint with that date and the current game id, clears the old rows, and builds one
 * GameResultItem row per ResultData entry with its booster, time label and result sprite. An empty
 * list shows m_NoDataGameResult instead.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace BraleTra
{
    public class GameResult : MonoBehaviour
    {
        [Header("UI")]
        public Transform resultContentParent;
        public GameObject resultItemPrefab;
        public GameObject m_NoDataGameResult;
        /// <summary>
        /// Indexed by draw number minus one, so draw "1" uses the first sprite.
        /// </summary>
        public Sprite[] m_ResultSprites;
        public Button FetchWithSelectedDate;

        private ApiConfig apiConfig;
        public string m_BaseUrl;

        private void Awake()
        {
            // If the ApiConfig asset is absent the method returns early and m_BaseUrl keeps its
            // serialized value.
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
                return;
            }
            m_BaseUrl = apiConfig.baseUrl;
            Debug.Log("Base URL set to: " + m_BaseUrl);
        }

        private void OnEnable()
        {
            // The no-data panel stays hidden until a fetch returns an empty list.
            m_NoDataGameResult.SetActive(false);
            // Each enable resets the shown day to today's local date, overwriting any date picked
            // earlier or set in the inspector.
            fixedDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            StartCoroutine(FetchGameResults(fixedDate));
            // Removing before adding keeps a single OnNewDateSelected listener on the button
            // across repeated enables.
            FetchWithSelectedDate.onClick.RemoveListener(OnNewDateSelected);
            FetchWithSelectedDate.onClick.AddListener(OnNewDateSelected);
        }

        void OnNewDateSelected()
        {
            // Formatted as yyyy-MM-dd, the same form OnEnable uses, because it goes straight into
            // the date query parameter.
            fixedDate = DateSelected.Instance.GetSingleDate().ToString("yyyy-MM-dd");
            print(fixedDate);
            StartCoroutine(FetchGameResults(fixedDate));
        }

        string m_GameResult = "/api/app/gameresults";
        public string fixedDate = "2025-06-27"; // Or dynamic

        IEnumerator FetchGameResults(string date)
        {
            string fullUrl = m_BaseUrl + m_GameResult + "?date=" + date + "&gameId=" + ApiHandler.Instance.m_gameId;
            UnityWebRequest request = UnityWebRequest.Get(fullUrl);
            yield return request.SendWebRequest();

            // On a network or HTTP error the coroutine stops before touching the UI, so rows from
            // the previous fetch stay visible.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("API Error: " + request.error);
                yield break;
            }

            string json = request.downloadHandler.text;

            try
            {
                Root result = JsonConvert.DeserializeObject<Root>(json);

                print("Raw Response : " + json);

                // Old rows are cleared only after the JSON deserializes; a parse failure jumps to
                // the catch and leaves them in place.
                foreach (Transform child in resultContentParent)
                {
                    Destroy(child.gameObject);
                }

                // A null body or a missing list clears the rows without showing the no-data panel;
                // only an empty list shows it.
                if (result != null && result.ResultData != null)
                {
                    if (result.ResultData.Count == 0)
                    {
                        Debug.Log("NO DATA");
                        m_NoDataGameResult.SetActive(true);
                        yield break;
                    }
                    m_NoDataGameResult.SetActive(false);

                    foreach (ResultData data in result.ResultData)
                    {
                        GameObject item = Instantiate(resultItemPrefab, resultContentParent);
                        GameResultItem ui = item.GetComponent<GameResultItem>();

                        // ✅ Booster
                        if (ui.BoosterText != null)
                        {
                            // Only boosters above 1 are shown: for example, 2 becomes "2x", while
                            // 0 and 1 hide the text.
                            if (data.booster > 1)
                            {
                                ui.BoosterText.gameObject.SetActive(true);
                                ui.BoosterText.text = data.booster.ToString() + "x";
                            }
                            else
                            {
                                ui.BoosterText.gameObject.SetActive(false);
                            }
                        }

                        // ✅ Time: timeopen + timeclose
                        string open = data.timeopen;
                        string close = data.timeclose;

                        if (!string.IsNullOrEmpty(open))
                        {
                             // Keeps the first five characters of timeopen and appends timeclose
                             // in full: for example, "10:05:00" and "10:10:00" give "10:05
                             // 10:10:00".
                             string hhmm = open.Substring(0, 5) + " " + close;
                            ui.TimeText.text = hhmm;
                        }
                        else
                        {
                            ui.TimeText.text = "--:--";
                        }

                        // ✅ Drawno to sprite mapping
                        string drawno = data.drawno;

                        if (int.TryParse(drawno, out int drawnoIndex))
                        {
                            // For example, drawno "12" maps to index 11, while "0" or a number
                            // past the array length logs a warning and leaves the prefab's sprite.
                            int spriteIndex = drawnoIndex - 1; // Subtract 1

                            if (spriteIndex >= 0 && spriteIndex < m_ResultSprites.Length)
                            {
                                ui.ResultImage.sprite = m_ResultSprites[spriteIndex];
                            }
                            else
                            {
                                Debug.LogWarning("Sprite index out of range: " + spriteIndex);
                            }
                        }
                        else
                        {
                            Debug.LogError("Invalid drawno value: " + drawno);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("JSON Parsing Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Json.NET binds the response fields to these properties by name, falling back to a
        /// case-insensitive match when no exact one exists.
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
            public int booster { get; set; }
        }
    }
}
