/*
 * Lists the signed-in user's recent tickets for the current game and lets the user pick one and
 * cancel it. Awake reads the server base URL from the ApiConfig resource. OnEnable reads user_id
 * from PlayerPrefs, wires the cancel button and starts GetTickets, which rebuilds one
 * CancelTicketData row per ticket under parent. Clicking a row stores its ticket id in
 * selectedTicketId and moves the green highlight to that row. The cancel button posts that id with
 * the user id, and RefreshInfo then reloads the balance and the list.
 */
using Firebase.Database;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace BraleTra
{
    public class CancelTicket : MonoBehaviour
    {
        [Header("UI Elements")]
        public Transform parent;
        public GameObject ticketPrefab;

        /// <summary>
        /// Read from PlayerPrefs on each enable; both the ticket list request and the cancel
        /// request send it.
        /// </summary>
        private string userId;
        public Button cancelTicketButton;

        /// <summary>
        /// Selection state shared by every row's click handler: the id sent on cancel, and below it
        /// the row whose highlight is undone when another row is picked.
        /// </summary>
        private string selectedTicketId = null;
        private CancelTicketData selectedTicketData = null;

        private ApiConfig apiConfig;
        public string m_BaseUrl;

        public void Awake()
        {
            // If the ApiConfig asset is absent the method returns early and m_BaseUrl keeps its
            // serialized value, which every request URL is then built from.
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
            // Without a stored user_id nothing below runs: the cancel button gets no listener and
            // no tickets are fetched.
            if (PlayerPrefs.HasKey("user_id"))
            {
                userId = PlayerPrefs.GetString("user_id");
            }
            else
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            // Clearing first keeps one listener per enable; otherwise each re-enable would add
            // another and one click would send several cancel requests.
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

        /// <summary>
        /// Sent as the limit query parameter of the ticket list request.
        /// </summary>
        private int limit = 10;

        /// <summary>
        /// Builds the request from m_BaseUrl, the stored userId, limit and ApiHandler's current
        /// game id, so Awake and OnEnable must have set the first two before it runs.
        /// </summary>
        IEnumerator GetTickets()
        {
            string url = $"{m_BaseUrl}/api/app/tickets?id={userId}&limit={limit}&gameId={ApiHandler.Instance.m_gameId}";
            print("Fetching tickets from: " + url);
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            // Old rows are destroyed once the request finishes but before its result is checked,
            // so a failed fetch leaves the list empty rather than stale.
            foreach (Transform ticket in parent)
            {
                Destroy(ticket.gameObject);
            }
            if (request.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    JObject json = JObject.Parse(request.downloadHandler.text);
                    // Expects a top-level data array; if it is missing the cast gives null, the
                    // loop throws, and the catch below logs it.
                    JArray tickets = (JArray)json["data"];
                    print("Tickets fetched: " + json);
                    // One-based serial number shown in each row, following the response order.
                    int srNo = 1;

                    foreach (var ticket in tickets)
                    {
                        GameObject ticketObj = Instantiate(ticketPrefab, parent);
                        CancelTicketData data = ticketObj.GetComponent<CancelTicketData>();

                        data.Srno.text = srNo.ToString();
                        data.TicketId.text = ticket["ticketid"]?.ToString();
                        // The date value goes through Convert.ToDateTime and is shown as
                        // yyyy-MM-dd, so any time part is dropped.
                        data.DrawDate.text = Convert.ToDateTime(ticket["date"]) .ToString("yyyy-MM-dd");
                        data.DrawTime.text = ticket["timeopen"]?.ToString()+" "+ ticket["timeclose"]?.ToString();
                        data.TotalPoints.text = ticket["playpoints"]?.ToString();

                        // Set status message
                        int status = ticket["status"]?.ToObject<int>() ?? -1;
                        int winPoints = ticket["winpoints"]?.ToObject<int>() ?? 0;

                        // A missing status becomes -1 and shows Unknown; status 1 reads as a win
                        // only when winpoints is above zero, so status 1 with 0 or missing
                        // winpoints shows You Loss.
                        if (status == 0)
                        {
                            data.ResultMessage.text = "Upcoming";
                        }
                        else if (status == 3)
                        {
                            data.ResultMessage.text = "Canceled";
                        }
                        else if (status == 1)
                        {
                            data.ResultMessage.text = winPoints > 0 ? "You Won" : "You Loss";
                        }
                        else
                        {
                            data.ResultMessage.text = "Unknown";
                        }

                        // Remove previous listeners to prevent duplicate calls
                        data.m_SelectTicket.onClick.RemoveAllListeners();

                        // Add listener for selection
                        data.m_SelectTicket.onClick.RemoveAllListeners();
                        // The lambda captures this iteration's ticket and data, so each row's
                        // button selects its own ticket id and its own highlight.
                        data.m_SelectTicket.onClick.AddListener(() =>
                        {
                            selectedTicketId = ticket["ticketid"]?.ToString();

                            Debug.Log("Selected ticket for cancel: " + selectedTicketId);

                            // Deselect previous ticket
                            if (selectedTicketData != null)
                            {
                                selectedTicketData.SelectedImage.color =
                                    new Color32(243, 243, 243, 255); // Restore default color
                            }

                            // Set new selection
                            selectedTicketData = data;
                            selectedTicketData.SelectedImage.color = Color.green; // Highlight selected
                        });

                        srNo++;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to parse response: " + ex.Message);
                }
            }
            else
            {
                Debug.LogError("Error fetching tickets: " + request.error);
            }
        }

        /// <summary>
        /// Posts a JSON body with ticketid and id to the cancel endpoint. The outcome is only
        /// logged, and RefreshInfo runs whether or not the request succeeded.
        /// </summary>
        IEnumerator CancelTicketRequest(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/api/app/cancelticket";
            JObject requestBody = new JObject
            {
                { "ticketid", ticketId },
                { "id", userId }
            };
            UnityWebRequest request = new UnityWebRequest(url, "POST");
            // The body is sent as UTF-8 JSON through a raw upload handler, matching the
            // Content-Type header set below.
            byte[] bodyRaw = Encoding.UTF8.GetBytes(requestBody.ToString());
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            Debug.Log("Cancel Body : " + requestBody.ToString());

            yield return request.SendWebRequest();

            Debug.Log($"HTTP Status: {request.responseCode}");
            Debug.Log("Raw Cancel Ticket Response: " + request.downloadHandler.text);

            // A failed request is logged but does not stop the refresh below.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Cancel Ticket Error: " + request.error);
            }

            RefreshInfo();
        }

        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance(false);
            // The coroutine is started on UIManager rather than on this component, so the reload
            // keeps running even if this panel's object is deactivated first.
            UIManager.Instance.StartCoroutine(GetTickets());
        }
    }
}
