/*
 * Lists the signed-in user's recent tickets each time the object is enabled and lets each row
 * reprint its ticket. Awake reads the server base address from an ApiConfig asset, and OnEnable
 * reads the user ID from PlayerPrefs and starts GetTickets. GetTickets requests up to limit
 * tickets for this game, replaces the rows under parent with one prefab instance per ticket, and
 * hooks each row's button to ApiHandler.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using ZXing.Aztec.Internal;

namespace DusKaDum{
    public class ReprintTicket : MonoBehaviour
    {
        [Header("UI Elements")]
        public Transform parent;
        public GameObject ticketPrefab;
        private string gameId = "duskadum";

        private string userId;
        private int limit = 10;
        private ApiConfig apiConfig;
        public string m_BaseUrl;

        private void Awake()
        {
            // Load API configuration from Resources
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");

            // If the asset is missing, m_BaseUrl keeps its serialized value and later requests use
            // that.
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
                return;
            }

            // Initialize BaseUrl from ApiConfig
            m_BaseUrl = apiConfig.baseUrl;
            Debug.Log("Base URL set to: " + m_BaseUrl);
        }

        private void OnEnable()
        {
            // Without a stored user ID no request is made and any existing rows stay on screen.
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetTickets());
        }

        System.Collections.IEnumerator GetTickets()
        {
            string url = $"{m_BaseUrl}/api/app/tickets?id={userId}&limit={limit}&gameId={gameId}";
            print("Fetching tickets from: " + url);
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            // A failed request leaves the existing rows in place, because clearing happens only
            // after success.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error fetching tickets: " + request.error);
                yield break;
            }

            // Clear old entries
            foreach (Transform child in parent)
                Destroy(child.gameObject);

            try
            {
                // Tickets are read from the data array; if it is missing the foreach throws and
                // the catch logs it. An exception on any ticket ends the loop and keeps the rows
                // already built.
                JObject response = JObject.Parse(request.downloadHandler.text);
                JArray tickets = (JArray)response["data"];

                int sr = 1;
                foreach (var ticket in tickets)
                {
                    ReprintTicketData uiData = Instantiate(ticketPrefab, parent).GetComponent<ReprintTicketData>();

                    uiData.Srno.text = sr.ToString();
                    uiData.TicketId.text = ticket["ticketid"]?.ToString();
                    uiData.DrawDate.text = Convert.ToDateTime(ticket["date"]).ToString("yyyy-MM-dd");
                    uiData.DrawTime.text = ticket["timeopen"]?.ToString() + " " + ticket["timeclose"]?.ToString();
                    uiData.TotalPoints.text = ticket["playpoints"]?.ToString();

                    uiData.ReprintButton.onClick.RemoveAllListeners();
                    // The foreach variable is new on each pass, so every button captures its own
                    // ticket and reprints that ticket's ID.
                    uiData.ReprintButton.onClick.AddListener(() =>
                    {
                        Debug.Log($"Reprinting ticket: {ticket["ticketid"]}");
                        ApiHandler.Instance.OnReprintButtonClicked((string)ticket["ticketid"]);
                    });

                    sr++;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to parse response: " + ex.Message);
            }
        }
    
    }
}
