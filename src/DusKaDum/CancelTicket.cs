/*
 * Lists the user's recent tickets for this game and lets one be selected and cancelled. OnEnable
 * reads user_id, rewires the cancel button and starts GetTickets, which fetches tickets and builds
 * a row for each one. Each row's button records its ticket id and highlights the row. Cancelling
 * posts the ticket and user ids as JSON, then RefreshInfo updates the balance and reloads the list
 * whether or not the request succeeded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

namespace DusKaDum
{
    public class CancelTicket : MonoBehaviour
    {
        [Header("UI Elements")]
        public Transform parent;
        public GameObject ticketPrefab;

        private string gameId = "duskadum";
        private string userId;
        /// <summary>
        /// Sent as the limit query parameter, asking for at most 10 tickets per fetch.
        /// </summary>
        private int limit = 10;
        public Button cancelTicketButton;

        /// <summary>
        /// Set by a row button and read by the cancel button listener.
        /// </summary>
        private string selectedTicketId;
        /// <summary>
        /// Kept so the next selection can reset this row's highlight.
        /// </summary>
        private CancelTicketData selectedTicketData;
        private ApiConfig apiConfig;

        public string m_BaseUrl;

        public void Awake()
        {
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
                // On this path m_BaseUrl keeps its serialized value, and requests are built from
                // it.
                return;
            }

            m_BaseUrl = apiConfig.baseUrl;
            Debug.Log("Base URL set to: " + m_BaseUrl);
        }
        private void OnEnable()
        {
            // Without a stored user id, no listener is added and no fetch starts.
            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }
            userId = PlayerPrefs.GetString("user_id");

            // Clearing first stops a listener from being added again each time the object is
            // re-enabled.
            cancelTicketButton.onClick.RemoveAllListeners();
            cancelTicketButton.onClick.AddListener(() =>
            {
                if (!string.IsNullOrEmpty(selectedTicketId))
                {
                    StartCoroutine(CancelTicketRequest(selectedTicketId, userId));
                }
                else
                {
                    Debug.LogWarning("No ticket selected to cancel.");
                }
            });

            StartCoroutine(GetTickets());
        }


        private IEnumerator GetTickets()
        {
            string url = $"{m_BaseUrl}/api/app/tickets?id={userId}&limit={limit}&gameId={gameId}";
                print("Fetching tickets from: " + url);
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            // Clear old tickets
            foreach (Transform child in parent)
            {
                // Old rows are destroyed before the result is checked, so a failed request leaves
                // the list empty.
                Destroy(child.gameObject);
            }

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error fetching tickets: " + request.error);
                yield break;
            }

            try
            {
                JObject json = JObject.Parse(request.downloadHandler.text);
                // If data is missing or not an array, the cast or loop throws and the catch below
                // logs it; rows built before the failure stay.
                JArray tickets = (JArray)json["data"];
                print("Tickets fetched: " + json.ToString());
                int srno = 1;
                foreach (JToken ticket in tickets)
                {
                    GameObject obj = Instantiate(ticketPrefab, parent);
                    CancelTicketData data = obj.GetComponent<CancelTicketData>();

                    data.Srno.text = srno.ToString();
                    data.TicketId.text = ticket["ticketid"]?.ToString();
                    // The date is parsed and reformatted to year-month-day.
                    data.DrawDate.text = System.Convert.ToDateTime(ticket["date"]).ToString("yyyy-MM-dd");
                    data.DrawTime.text = ticket["timeopen"]?.ToString() + " " + ticket["timeclose"]?.ToString();
                    data.TotalPoints.text = ticket["playpoints"]?.ToString();


                    // Status 0 shows Upcoming, 3 Canceled, and 1 You Won or You Loss depending on
                    // winpoints; a missing status becomes -1 and shows Unknown.
                    int status = ticket["status"]?.ToObject<int>() ?? -1;
                    int winPoints = ticket["winpoints"]?.ToObject<int>() ?? 0;
                    if (status == 0)
                        data.ResultMessage.text = "Upcoming";
                    else if (status == 3)
                        data.ResultMessage.text = "Canceled";
                    else if (status == 1)
                        data.ResultMessage.text = winPoints > 0 ? "You Won" : "You Loss";
                    else
                        data.ResultMessage.text = "Unknown";


                    //Fetch TicketId
                    data.m_SelectTicket.onClick.RemoveAllListeners();
                    data.m_SelectTicket.onClick.RemoveAllListeners();
                    // The lambda captures this iteration's ticket and row, so each button selects
                    // its own ticket.
                    data.m_SelectTicket.onClick.AddListener(() =>
                    {
                        selectedTicketId = ticket["ticketid"]?.ToString();
                        Debug.Log("Selected ticket for cancel: " + selectedTicketId);

                        if (selectedTicketData != null)
                        {
                            // The previous row goes back to light grey before the new one turns
                            // green.
                            selectedTicketData.SelectedImage.color = new Color32(243, 243, 243, 255);
                        }
                        selectedTicketData = data;
                        selectedTicketData.SelectedImage.color = Color.green;
                    });
                    srno++;
                }
            }
            


            catch (System.Exception ex)
            {
                Debug.LogError("Failed to parse response: " + ex.Message);
            }
        }

        private IEnumerator CancelTicketRequest(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/cancelticket";

            // Build JSON body
            JObject postData = new JObject
            {
                { "ticketid", ticketId },
                { "id", userId },
            };

            // Create UnityWebRequest manually (to send custom JSON body)
            UnityWebRequest request = new UnityWebRequest(url, "POST");
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(postData.ToString());
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();

            // Set headers
            request.SetRequestHeader("Content-Type", "application/json");

            Debug.Log("Cancel Body : " + postData.ToString());
            // Send request
            yield return request.SendWebRequest();

            Debug.Log($"HTTP Status: {request.responseCode}");
            Debug.Log("Raw Cancel Ticket Response: " + request.downloadHandler.text);

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Cancel Ticket Error: " + request.error);
            }
            // Runs after failures too, so the list is always reloaded.
            RefreshInfo();
        }

        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            // The fetch runs as a coroutine on UIManager, so it belongs to that object rather than
            // this one.
            UIManager.Instance.StartCoroutine(GetTickets());
        }
    }
}
