/*
 * Fills one game-history row from a GameHistoryItem and keeps at most one row highlighted across
 * all rows. The ticket time is split into its date and time parts and reformatted; the draw time
 * is parsed with the ticket's date part put in front of it. Where a split or parse fails, the text
 * falls back to a joined or raw string rather than throwing. The static currentlySelected links
 * the rows, so clicking one turns the previous row's background back to white.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

namespace FenroNo
{
    public class GameHistoryData : MonoBehaviour
    {
        [Header("Text Fields")]
        public TextMeshProUGUI ticketIdText;
        public TextMeshProUGUI gameIdText;
        public TextMeshProUGUI playedText;
        public TextMeshProUGUI wonText;
        public TextMeshProUGUI endText;
        public TextMeshProUGUI statusText;
        public TextMeshProUGUI drawTimeText;
        public TextMeshProUGUI ticketTimeText;
        public TextMeshProUGUI result;

        [Header("Selection")]
        public Button selectButton;
        public Image buttonBackground;

        /// <summary>
        /// Shared by every row; it holds the row clicked last so the next click can clear its
        /// highlight.
        /// </summary>
        public static GameHistoryData currentlySelected;
        public string currentTicketId;

        public string GetTicketId() => currentTicketId;

        public void SetData(InfoPanel.GameHistoryItem data)
        {
            currentTicketId = data.ticketId;
            ticketIdText.text = data.ticketId;
            gameIdText.text = data.gameId;
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();

            // Format DateTime fields  
            string ticketTimeRaw = data.tickettime;     // may be date only
            string drawTimeRaw = data.drawtime;         // may be full datetime

            string fullTicketDate = "";
            string ticketTimeOnly = "";

            // Try to extract time and reconstruct full date for ticket time
            if (!string.IsNullOrEmpty(ticketTimeRaw))
            {
                string[] ticketParts = ticketTimeRaw.Split(' ');
                // At least three space-separated parts are needed: date, clock time and AM/PM
                // marker. Any parts after the third are ignored.
                if (ticketParts.Length >= 3)
                {
                    fullTicketDate = ticketParts[0]; // e.g. "08/24/2025"
                    ticketTimeOnly = ticketParts[1] + " " + ticketParts[2]; // e.g. "6:12:28 PM"
                }
            }

            // Try to parse and format ticket time
            if (!string.IsNullOrEmpty(fullTicketDate) && !string.IsNullOrEmpty(ticketTimeOnly))
            {
                // DateTime.TryParse reads the string with the current culture, so whether parsing
                // succeeds depends on it. On success the text shows hour without a leading zero,
                // AM/PM, then year, abbreviated month and day.
                if (DateTime.TryParse(fullTicketDate + " " + ticketTimeOnly, out DateTime ticketTimeParsed))
                {
                    string formattedTicketTime = ticketTimeParsed.ToString("h:mm tt, yyyy-MMM-dd");
                    ticketTimeText.text = formattedTicketTime;
                }
                else
                {
                    // fallback to "time, date" if parsing fails
                    ticketTimeText.text = ticketTimeOnly + ", " + fullTicketDate;
                }
            }
            else
            {
                // fallback to raw string if it could not be split
                ticketTimeText.text = ticketTimeRaw;
            }

            // Try to parse and format draw time
            if (!string.IsNullOrEmpty(fullTicketDate) && !string.IsNullOrEmpty(drawTimeRaw))
            {
                // Draw time is reformatted only when the ticket date was split out. Without that
                // date, the raw draw string is shown as received.
                if (DateTime.TryParse(fullTicketDate + " " + drawTimeRaw, out DateTime drawTimeParsed))
                {
                    string formattedDrawTime = drawTimeParsed.ToString("h:mm tt, yyyy-MMM-dd");
                    drawTimeText.text = formattedDrawTime;
                }
                else
                {
                    // fallback to "time, date" if parsing fails
                    drawTimeText.text = drawTimeRaw + ", " + fullTicketDate;
                }
            }
            else
            {
                // fallback to raw string if no date is available
                drawTimeText.text = drawTimeRaw;
            }

            result.text = data.result;
            // Clearing first keeps exactly one click handler when SetData runs again on the same
            // row.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
            // Clicking the row that is already selected keeps it green; clicking another row
            // resets the old one to white first.
            if (currentlySelected != null && currentlySelected != this)
            {
                currentlySelected.SetSelected(false);
            }

            SetSelected(true);
            currentlySelected = this;
            Debug.Log("Selected Ticket ID: " + currentTicketId);
        }

        private void SetSelected(bool isSelected)
        {
            // Toggle the background color  
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }
    }
}
