/*
 * Shows one day's draw results as a list of spawned rows. GetDayResults builds the query from
 * ApiHandler's base URL and game id plus the admin id stored in PlayerPrefs, then runs it as a
 * coroutine. OnEnable requests today's results each time the object is enabled. A successful
 * response replaces all rows under m_ResultParent with one row per entry whose drawno parses as an
 * integer. Failed requests and unsuccessful responses are only logged, and earlier rows stay in
 * place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;

namespace VALNEVAN
{
    /// <summary>
    /// Parses the response from GET {baseUrl}/api/app/dayresults?adminId={adminId}&gameId={gameId}&date={YYYY-MM-DD}
    /// and spawns a CurrentDayResultItem per data entry. The item's icon is chosen by drawno (1..12)
    /// from the Icon1..Icon12 sprite fields on this controller. The item's time text shows the
    /// entry's time value.
    /// </summary>
    public class CurrentDayResult : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; any later copy destroys its own GameObject.
        /// </summary>
        public static CurrentDayResult Instance { get; private set; }

        [Header("Prefab")]
        public CurrentDayResultItem m_ResultPrefab;

        public Transform m_ResultParent;

        [Header("Result Icons (Draw No 1..12)")]
        public Sprite Icon1;
        public Sprite Icon2;
        public Sprite Icon3;
        public Sprite Icon4;
        public Sprite Icon5;
        public Sprite Icon6;
        public Sprite Icon7;
        public Sprite Icon8;
        public Sprite Icon9;
        public Sprite Icon10;
        public Sprite Icon11;
        public Sprite Icon12;

        /// <summary>
        /// Path appended to ApiHandler's base URL; GetDayResults adds the query string.
        /// </summary>
        string m_DayResults = "/api/app/dayresults";

        /// <summary>
        /// Field names match the JSON keys. Only drawno and time are read in this class, and drawno
        /// stays a string until ProcessDayResultsResponse parses it.
        /// </summary>
        [Serializable]
        public class DayResultItem
        {
            public string gameid;
            public string drawno;
            public string color;
            public string joker;
            public string type;
            public int booster;
            public string timeopen;
            public string timeclose;
            public string time;
        }

        /// <summary>
        /// A null response or a false success stops processing; date and count are only logged.
        /// </summary>
        [Serializable]
        public class DayResultsResponse
        {
            public bool success;
            public string date;
            public int count;
            public DayResultItem[] data;
        }

        void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
                Destroy(gameObject);
        }

        public void OnEnable()
        {
            GetDayResults("");
        }

        /// <summary>
        /// GET dayresults for a specific date (YYYY-MM-DD). If date is empty, defaults to today (local date).
        /// </summary>
        public void GetDayResults(string date = "")
        {
            // Uses the device's local clock in yyyy-MM-dd form, so the default day follows the
            // device's time zone.
            if (string.IsNullOrEmpty(date))
                date = DateTime.Now.ToString("yyyy-MM-dd");

            if (ApiHandler.Instance == null)
            {
                Debug.LogError("❌ [CurrentDayResult] ApiHandler.Instance is null. Cannot fetch day results.");
                return;
            }

            // An empty admin id stops the request, while gameId is passed as it is.
            string adminId = PlayerPrefs.GetString("admin_id");
            string gameId = ApiHandler.Instance.gameId;
            if (string.IsNullOrEmpty(adminId))
            {
                Debug.LogError("❌ [CurrentDayResult] admin_id is empty. Cannot fetch day results.");
                return;
            }

            string url = ApiHandler.Instance.m_BaseUrl + m_DayResults +
                         "?adminId=" + adminId +
                         "&gameId=" + gameId +
                         "&date=" + date;

            Debug.Log("📡 [CurrentDayResult] GetDayResults URL: " + url);
            StartCoroutine(GetRequest(url, ProcessDayResultsResponse));
        }

        /// <summary>
        /// The using block disposes the request once the response arrives. The callback runs only
        /// on success; errors are logged together with the URL.
        /// </summary>
        private IEnumerator GetRequest(string url, Action<string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                {
                    callback?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("❌ [CurrentDayResult] GET Error: " + request.error + " | Url: " + url);
                }
            }
        }

        void ProcessDayResultsResponse(string json)
        {
            Debug.Log("📦 [CurrentDayResult] Raw Response: " + json);

            try
            {
                DayResultsResponse res = JsonUtility.FromJson<DayResultsResponse>(json);

                if (res == null || !res.success)
                {
                    Debug.LogError("❌ [CurrentDayResult] Response failed or null.");
                    return;
                }

                Debug.Log("✅ [CurrentDayResult] date: " + res.date + ", count: " + res.count);

                // Rows are cleared after the success check but before the empty check. A
                // successful day with no results therefore leaves an empty list, while a failed
                // response keeps the old rows.
                ClearAllData();

                if (res.data == null || res.data.Length == 0)
                {
                    Debug.LogWarning("⚠️ [CurrentDayResult] No results for this date.");
                    return;
                }

                foreach (DayResultItem item in res.data)
                {
                    if (item == null)
                        continue;

                    int drawNo;
                    // A non-numeric drawno is skipped with a warning. A numeric value outside
                    // 1..12 still spawns a row.
                    if (int.TryParse(item.drawno, out drawNo))
                    {
                        AddResultItem(drawNo, item.time);
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ [CurrentDayResult] Could not parse drawno: '" + item.drawno + "'");
                    }
                }

                // The logged count includes every entry, even those that were skipped.
                Debug.Log("✅ [CurrentDayResult] Spawned " + res.data.Length + " result item(s).");
            }
            catch (Exception e)
            {
                // JsonUtility throws on malformed text; the exception is caught here and logged.
                Debug.LogError("❌ [CurrentDayResult] Error parsing response: " + e.Message);
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so destroying children while iterating
        /// m_ResultParent doesn't disturb the loop.
        /// </summary>
        public void ClearAllData()
        {
            if (m_ResultParent == null)
                return;

            foreach (Transform child in m_ResultParent)
            {
                Destroy(child.gameObject);
            }
        }

        void AddResultItem(int drawNo, string time)
        {
            if (m_ResultPrefab == null || m_ResultParent == null)
            {
                Debug.LogError("❌ [CurrentDayResult] m_ResultPrefab or m_ResultParent is not assigned.");
                return;
            }

            // The row is created before the icon and text checks, so a missing sprite still leaves
            // a row with the prefab's own image and the time text.
            CurrentDayResultItem item = Instantiate(m_ResultPrefab, m_ResultParent);

            // Icon selection by drawno (1..12)
            Sprite iconSprite = GetIconSprite(drawNo);
            if (iconSprite != null && item.m_Icon != null)
            {
                item.m_Icon.sprite = iconSprite;
            }
            else
            {
                Debug.LogWarning("⚠️ [CurrentDayResult] No icon found for drawNo: " + drawNo +
                                 " (sprite or image missing).");
            }

            // Time text
            if (item.m_TimeText != null)
            {
                item.m_TimeText.text = time;
            }
            else
            {
                Debug.LogWarning("⚠️ [CurrentDayResult] m_TimeText is not assigned on the prefab for drawNo: " + drawNo + ".");
            }
        }

        /// <summary>
        /// A drawNo of 7 returns Icon7. A value of 0 or 13 returns null with a warning, and
        /// AddResultItem then logs its own warning. A slot left unassigned also returns null.
        /// </summary>
        Sprite GetIconSprite(int drawNo)
        {
            switch (drawNo)
            {
                case 1: return Icon1;
                case 2: return Icon2;
                case 3: return Icon3;
                case 4: return Icon4;
                case 5: return Icon5;
                case 6: return Icon6;
                case 7: return Icon7;
                case 8: return Icon8;
                case 9: return Icon9;
                case 10: return Icon10;
                case 11: return Icon11;
                case 12: return Icon12;
                default:
                    Debug.LogWarning("⚠️ [CurrentDayResult] drawNo out of range (1..12): " + drawNo);
                    return null;
            }
        }
    }
}
