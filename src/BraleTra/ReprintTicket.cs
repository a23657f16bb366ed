/*
 * Fetches the current user's recent tickets from the server and rebuilds a scroll-view list with
 * one prefab row per ticket. Awake reads the base URL from an ApiConfig resource. Each OnEnable
 * reads the stored user ID and starts the fetch coroutine, so the list refreshes every time the
 * panel is shown. Each row's button passes its ticket ID to ApiHandler, which also supplies the
 * game ID and decides whether the button reads "View".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;using UnityEngine.UI;

namespace BraleTra
{
    public class ReprintTicket : MonoBehaviour
    {
        [Header("UI Elements")]
        public Transform parent; // Content Panel in the ScrollView
        public GameObject ticketPrefab; // Prefab with ReprintTicketData script

        private string gameId = "duskadum";
        private string userId;

        /// <summary>
        /// Sent as the limit query parameter on every fetch.
        /// </summary>
        private int limit = 10;
        private ApiConfig apiConfig;
        public string m_BaseUrl;

        void Awake()
        {
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");

            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
                // m_BaseUrl then keeps whatever value was set in the inspector.
                return;
            }

            m_BaseUrl = apiConfig.baseUrl;
            Debug.Log("Base URL set to: " + m_BaseUrl);
        }

        void OnEnable()
        {
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                // Without a stored user ID no request is sent, and the rows already in the list
                // stay as they are.
                return;
            }

            userId = PlayerPrefs.GetString("user_id");
            StartCoroutine(GetTickets());
        }

        private IEnumerator GetTickets()
        {
            string url = $"{m_BaseUrl}/api/app/tickets?id={userId}&limit={limit}&gameId={ApiHandler.Instance.m_gameId}";

            print("Fetching tickets from: " + url);
            UnityWebRequest request = UnityWebRequest.Get(url);

            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"Error fetching tickets: {request.error}");
                // Old rows are cleared only after a successful response, so a failed request
                // leaves the previous list on screen.
                yield break;
            }

            // Clear old tickets in the scroll view
            foreach (Transform child in parent)
            {
                // Destroy takes effect at the end of the frame, so the loop's enumeration of
                // parent's children isn't changed while it runs.
                Destroy(child.gameObject);
            }

            // A missing or non-array "data" field, or a date that can't be converted, throws
            // inside this block; rows already created for earlier tickets stay in the list.
            try
            {
                JObject json = JObject.Parse(request.downloadHandler.text);
                JArray tickets = (JArray)json["data"];
                // Serial numbers are 1-based: the first ticket shows "1".
                int index = 1;

                foreach (JToken ticket in tickets)
                {
                    GameObject ticketObj = Instantiate(ticketPrefab, parent);
                    ReprintTicketData data = ticketObj.GetComponent<ReprintTicketData>();

                    // Assign all returned values
                    data.Srno.text = index.ToString();
                    data.TicketId.text = ticket["ticketid"]?.ToString();
                    data.DrawDate.text = Convert.ToDateTime(ticket["date"]).ToString("yyyy-MM-dd");
                    // Open and close times are joined with one space, so "10:00" and "10:15"
                    // become "10:00 10:15".
                    data.DrawTime.text = ticket["timeopen"]?.ToString() + " " + ticket["timeclose"]?.ToString();
                    data.TotalPoints.text = ticket["playpoints"]?.ToString();

                    // If ViewBet is true, show "View" instead of "Reprint"
                    if (ApiHandler.Instance.ViewBet)
                    {
                        // When ViewBet is false, the label from the prefab is kept.
                        data.ReprintButton.GetComponentInChildren<TextMeshProUGUI>().text = "View";
                    }

                    // Add button click handler
                    data.ReprintButton.onClick.RemoveAllListeners();
                    // RemoveAllListeners above clears only listeners added from code. The foreach
                    // variable is new on each pass, so each row's handler sends its own ticket's
                    // ID rather than the last ticket's.
                    data.ReprintButton.onClick.AddListener(() =>
                    {
                        Debug.Log($"Reprinting ticket: {ticket["ticketid"]}");
                        ApiHandler.Instance.OnReprintButtonClicked((string)ticket["ticketid"]);
                    });



                    index++;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"Failed to parse response: {ex.Message}");
            }
        }
    }
}
