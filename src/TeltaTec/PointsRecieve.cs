/*
 * Fetches the logged-in user's pending point transfers from a web API, shows each one as a
 * PointsItem row and lets the player accept them one at a time or all at once. GetReceivables
 * clears the list and starts a GET whose JSON PopulateReceivable turns into rows. The
 * receivableIds list mirrors those rows and drives both the bulk payload and whether the
 * receive-all button is shown. Accepting posts the chosen ids, removes the matching rows on
 * success, re-enables buttons on failure and then refreshes the balance through MainMenuManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using Firebase.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace TeltaTec
{
    public class PointsRecieve : MonoBehaviour
    {
        [Header("Receivable Data")]
        public Transform m_ItemParent;
        public PointsItem m_ItemPrefab;

        [Header("Receive Action")]
        public Button receivePointsButton;

        [Header("Main Menu")]
        public MainMenuManager mainMenuManager;

        /// <summary>
        /// Loaded in Awake. When it is found, its baseUrl replaces m_BaseUrl; otherwise the
        /// inspector value of m_BaseUrl prefixes both endpoint paths.
        /// </summary>
        private ApiConfig apiConfig;
        public string m_BaseUrl;

        private string m_Receivables = "/api/app/receivables";
        private string m_Receive = "/api/app/receive";

        /// <summary>
        /// Holds the ids of the rows now under m_ItemParent, in response order. An id is added only
        /// after its row is created, so the list and the rows stay in step.
        /// </summary>
        private readonly List<string> receivableIds = new List<string>();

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
            }
            if (mainMenuManager == null)
            {
                mainMenuManager = FindFirstObjectByType<MainMenuManager>();
            }
        }

        private void Start()
        {
            if (receivePointsButton != null)
            {
                receivePointsButton.onClick.AddListener(OnReceivePointsClicked);
            }

            // Fetch receivables when the game opens
            GetReceivables();
        }

        private void OnEnable()
        {
            // Refresh receivables whenever the main menu screen is shown again
            GetReceivables();
        }

        public void ClearReceivable()
        {
            receivableIds.Clear();

            // Remove all instantiated item prefabs
            if (m_ItemParent != null)
            {
                // Destroy takes effect at the end of the frame, so destroyed rows still count in
                // childCount until then.
                for (int i = m_ItemParent.childCount - 1; i >= 0; i--)
                {
                    Destroy(m_ItemParent.GetChild(i).gameObject);
                }
            }

            UpdateReceiveButton();
        }

        private void AddReceivable(string id, string name, string balance)
        {
            // Without a parent or prefab, no row is made and the id is not recorded, which keeps
            // receivableIds equal to the visible rows.
            if (m_ItemParent == null || m_ItemPrefab == null)
            {
                Debug.LogError("[Receivables] Item parent or prefab not assigned");
                return;
            }

            PointsItem item = Instantiate(m_ItemPrefab, m_ItemParent);
            item.SetData(this, id, name, balance);
            receivableIds.Add(id);
        }

        private void UpdateReceiveButton()
        {
            if (receivePointsButton == null)
            {
                return;
            }

            // The button is both disabled and hidden when nothing is pending, and it is shown
            // again as soon as one id is recorded.
            bool hasReceivable = receivableIds.Count > 0;
            receivePointsButton.interactable = hasReceivable;
            receivePointsButton.gameObject.SetActive(hasReceivable);
        }

        public void GetReceivables()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string adminId = PlayerPrefs.GetString("admin_id");

            Debug.Log("[PointsRecieve] user_id: " + userId + " | admin_id: " + adminId);

            // Without a user id nothing is cleared or requested, so rows from an earlier fetch
            // stay on screen.
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("UserId not found in PlayerPrefs. Make sure you're logged in first.");
                return;
            }

            // Clearing before the request removes stale rows at once, so a failed request leaves
            // an empty list rather than outdated entries.
            ClearReceivable();
            StartCoroutine(GetReceivablesRequest(userId));
        }

        private IEnumerator GetReceivablesRequest(string userId)
        {
            string url = m_BaseUrl + m_Receivables + "?id=" + userId;
            Debug.LogError("[Receivables] URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                Debug.LogError("[Receivables] Response (" + request.responseCode + "): " + request.downloadHandler.text);

                // Connection errors and HTTP error statuses go to the else branch and leave the
                // list empty.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    PopulateReceivable(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("Receivables request failed: " + request.error);
                }
            }
        }

        private void PopulateReceivable(string response)
        {
            // Clearing here as well means that when two fetches overlap, the later response
            // replaces the earlier rows instead of adding to them.
            ClearReceivable();

            var items = ExtractItems(response);

            foreach (var item in items)
            {
                // Tries _id, then id, then transferId, so {"_id":null,"id":"7"} yields "7".
                // Entries with none of these are skipped and get no row.
                string id = FirstValue(item, "_id", "id", "transferId");
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                // The name comes from the username field of a nested userId object and falls back
                // to an empty string when either is missing.
                string name = item["userId"]?["username"]?.ToString() ?? "";
                string balance = FormatAmount(item["amount"]?.ToString());

                Debug.Log("[Receivables] Parsed -> _id: " + id + " | username: " + name + " | amount: " + balance);
                AddReceivable(id, name, balance);
            }

            if (receivableIds.Count == 0)
            {
                Debug.Log("[Receivables] No pending receivable found");
            }

            UpdateReceiveButton();
        }

        private static List<JToken> ExtractItems(string response)
        {
            var items = new List<JToken>();

            if (string.IsNullOrEmpty(response))
            {
                return items;
            }

            try
            {
                JToken root = JToken.Parse(response);
                JToken container = root;

                // For an object root, the first of data, receivables, result and records that
                // holds an array or object becomes the container; if none does, the root object
                // itself is treated as one receivable.
                if (root is JObject obj)
                {
                    string[] listKeys = { "data", "receivables", "result", "records" };
                    foreach (var key in listKeys)
                    {
                        if (obj[key] is JArray || obj[key] is JObject)
                        {
                            container = obj[key];
                            break;
                        }
                    }
                }

                // For example, {"data":[{...},{...}]} gives two items, {"data":{...}} or a bare
                // object gives one, and a root that is a number or string gives none. Malformed
                // JSON is logged and yields an empty list.
                if (container is JArray arr)
                {
                    items.AddRange(arr);
                }
                else if (container is JObject single)
                {
                    items.Add(single);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to parse receivables: " + e.Message);
            }

            return items;
        }

        private static string FirstValue(JToken item, params string[] keys)
        {
            foreach (var key in keys)
            {
                JToken token = item[key];
                // An explicit JSON null is treated like an absent key, so the next key is tried.
                if (token != null && token.Type != JTokenType.Null)
                {
                    return token.ToString();
                }
            }
            return "";
        }

        public static string FormatAmount(string rawAmount, bool alwaysShowDecimals = false)
        {
            // NumberStyles.Float with the invariant culture accepts a sign, a dot as decimal point
            // and an exponent but no thousands separators, so "1,000" or null falls back to zero.
            if (!decimal.TryParse(rawAmount, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal value))
            {
                return alwaysShowDecimals ? "0.00" : "0";
            }

            // Truncates toward zero to two decimals rather than rounding: "12.349" becomes 1234.9,
            // then 1234, then 12.34, and "-1.239" becomes -1.23.
            decimal truncated = Math.Truncate(value * 100) / 100;
            // Whole values drop the decimals unless asked: 5 gives "5", or "5.00" with
            // alwaysShowDecimals, while 12.5 gives "12.50".
            string format = (!alwaysShowDecimals && truncated == Math.Truncate(truncated)) ? "0" : "0.00";

            return truncated.ToString(format, CultureInfo.InvariantCulture);
        }

        public void OnReceivePointsClicked()
        {
            string userId = PlayerPrefs.GetString("user_id");
            string adminId = PlayerPrefs.GetString("admin_id");

            Debug.Log("[PointsRecieve] user_id: " + userId + " | admin_id: " + adminId);

            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("User ID not found!");
                return;
            }

            Debug.Log("[Receive] Button clicked -> receivableIds: " + string.Join(",", receivableIds));

            if (receivableIds.Count == 0)
            {
                Debug.LogWarning("[Receive] No receivable ID, nothing to receive");
                return;
            }

            // The bulk body lists every recorded id, for example
            // {"id":"u1","receiveData":["a","b"]}.
            var payload = new JObject
            {
                ["id"] = userId,
                ["receiveData"] = new JArray(receivableIds.ToArray())
            };

            if (receivePointsButton != null)
            {
                // Disabling the button blocks repeated bulk requests until the response either
                // hides it or re-enables it.
                receivePointsButton.interactable = false;
            }

            StartCoroutine(SendReceivePointsRequest(payload, null));
        }

        public void ReceiveSingle(PointsItem item)
        {
            if (item == null || string.IsNullOrEmpty(item.ReceivableId))
            {
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");

            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("User ID not found!");
                return;
            }

            Debug.Log("[Receive] Item accept clicked -> receivableId: " + item.ReceivableId);

            var payload = new JObject
            {
                ["id"] = userId,
                ["receiveData"] = new JArray(item.ReceivableId)
            };

            // Only this row's button is disabled; the receive-all button stays usable.
            item.SetInteractable(false);
            StartCoroutine(SendReceivePointsRequest(payload, item));
        }

        private IEnumerator SendReceivePointsRequest(JObject payload, PointsItem item)
        {
            string url = m_BaseUrl + m_Receive;
            string json = payload.ToString(Formatting.None);

            Debug.Log("[Receive] URL: " + url);
            Debug.Log("[Receive] Body: " + json);

            // The JSON is sent as raw UTF-8 bytes with a JSON content type.
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(json);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");

                yield return request.SendWebRequest();

                Debug.Log("[Receive] Response (" + request.responseCode + "): " + request.downloadHandler.text);

                if (request.result == UnityWebRequest.Result.Success)
                {
                    // A single receive removes just its own id and row, while a bulk receive
                    // clears every row and id at once.
                    if (item != null)
                    {
                        Debug.Log("[Receive] Success -> points received for receivableId: " + item.ReceivableId);
                        receivableIds.Remove(item.ReceivableId);
                        Destroy(item.gameObject);
                        UpdateReceiveButton();
                    }
                    else
                    {
                        Debug.Log("[Receive] Success -> points received for " + receivableIds.Count + " receivable(s)");
                        ClearReceivable();
                    }

                    if (mainMenuManager != null)
                    {
                        mainMenuManager.UpdateUserBalance();
                    }
                }
                else
                {
                    Debug.LogError("Receive request failed: " + request.error + " | " + request.downloadHandler.text);

                    // On failure the single row's button is re-enabled; for a bulk receive, the
                    // receive-all button is re-enabled only while ids remain.
                    if (item != null)
                    {
                        item.SetInteractable(true);
                    }
                    else if (receivePointsButton != null)
                    {
                        receivePointsButton.interactable = receivableIds.Count > 0;
                    }
                }
            }
        }
    }
}
