/*
 * Binds one ticket row of the game history list to its labels and keeps a single selected row
 * shared across all rows. InfoPanel calls SetData on pooled rows after each history fetch, which
 * fills the labels and rewires the row's button. Clicking a row recolors the old and new selection
 * and stores it in the static currentlySelected. InfoPanel's cancel, claim, details and reprint
 * handlers read that field to get the ticket ID they act on.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace GrandChance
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
        public TextMeshProUGUI m_Result;

        [Header("Selection")]
        public Button selectButton;
        public Image buttonBackground;

        // Static reference to track the currently selected instance
        public static GameHistoryData currentlySelected;

        // Store the ticket ID for this object
        public string currentTicketId;

        // Getter method to access ticketId
        public string GetTicketId()
        {
            return currentTicketId;
        }

        /// <summary>
        /// The same pooled row is refilled on every fetch, so each label is overwritten rather than
        /// appended to.
        /// </summary>
        public void SetData(InfoPanel.GameHistoryItem data)
        {
            currentTicketId = data.ticketId;

            ticketIdText.text = data.ticketId;
            gameIdText.text = data.gameId;
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();

            // Combine date (from tickettime) and drawtime
            string fullTicketTime = data.tickettime;
            string drawTimeOnly = data.drawtime;

            // Extract date part from tickettime (assumes "yyyy-MM-dd hh:mm AM/PM" format)
            string datePart = "";
            if (!string.IsNullOrEmpty(fullTicketTime))
            {
                // Everything before the first space counts as the date; e.g. for "ABC 10:30 AM"
                // IndexOf returns 3 and Substring(0, 3) keeps "ABC". No space, or a space at index
                // 0, leaves datePart empty.
                int spaceIndex = fullTicketTime.IndexOf(' ');
                if (spaceIndex > 0)
                {
                    datePart = fullTicketTime.Substring(0, spaceIndex); // "2025-06-17"
                }
            }

            // Combine date + space + draw time
            string combinedDrawTime = !string.IsNullOrEmpty(datePart)
                ? $"{datePart} {drawTimeOnly}"
                : drawTimeOnly; // fallback if tickettime is missing

            drawTimeText.text = combinedDrawTime;

            ticketTimeText.text = data.tickettime;
            m_Result.text = data.result;
            // Clearing first keeps repeated SetData calls on a reused row from stacking several
            // OnSelectClicked handlers on one button.
            selectButton.onClick.RemoveAllListeners();
           selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
            // Deselect previously selected instance
            if (currentlySelected != null && currentlySelected != this)
            {
                currentlySelected.SetSelected(false);
            }

            // Select this instance
            SetSelected(true);
            currentlySelected = this;

            // Debug output
            Debug.Log("Selected Ticket ID: " + currentTicketId);
        }

        private void SetSelected(bool isSelected)
        {
            // Green marks the selected row and white every other, so only the background color
            // shows selection.
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }
    }
}
