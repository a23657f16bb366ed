using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace HorseRace
{
    /// <summary>
    /// One ticket row in the history panel; selection is kept to one row through a static field.
    /// </summary>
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
        public Button selectButton;     // Button to handle selection
        public Image buttonBackground;  // Image of button background for color toggle

        // Static reference to the currently selected item
        public static GameHistoryData currentlySelected;

        // Store the ticket ID for later use
        public string currentTicketId;

        public string GetTicketId()
        {
            return currentTicketId;
        }
        public void SetData(InfoPanel.GameHistoryItem data)
        {
            // Kept separately from the text field so the id can be read back even if the displayed
            // text changes.
            currentTicketId = data.ticketId;

            // Assign data to the fields
            ticketIdText.text = data.ticketId;
            gameIdText.text = data.gameId;
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();

            string ticketDateTime = data.tickettime;        // e.g. "2024-03-02 15:30:45"
            string drawTimeOnly = data.drawtime;

            // Extract just the date from tickettime, e.g. "2024-03-02"
            string ticketDateOnly = "";
            if (!string.IsNullOrEmpty(ticketDateTime))
            {
                // Find the index of the space character that separates date and time
                int spaceIndex = ticketDateTime.IndexOf(' ');
                // A value with no space, or one starting with a space, yields no date, and the
                // draw time is shown alone.
                if (spaceIndex > 0)
                {
                    // Substring up to that space is the date
                    ticketDateOnly = ticketDateTime.Substring(0, spaceIndex);
                }
            }

            // Combine the date with the drawTime
            // e.g. "2024-03-02" + " " + "15:30:45"
            string combinedDateTime;
            if (!string.IsNullOrEmpty(ticketDateOnly))
            {
                // Example: ticket time "2024-03-02 15:30:45" and draw time "15:45:00" show
                // "2024-03-02 15:45:00".
                combinedDateTime = ticketDateOnly + " " + drawTimeOnly;
            }
            else
            {
                // If we couldn't parse the date, just use the time by itself
                combinedDateTime = drawTimeOnly;
            }

            // Finally, set it on the drawTimeText
            drawTimeText.text = combinedDateTime;
            ticketTimeText.text = data.tickettime;
            m_Result.text = data.result;

            // Add button click listener for selection toggle
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
            // If another item is currently selected, unselect it
            if (currentlySelected != null && currentlySelected != this)
            {
                currentlySelected.SetSelected(false);
            }

            // Select this item
            SetSelected(true);
            currentlySelected = this;
            Debug.Log("Selected Ticket ID: " + currentTicketId);
        }

        // Updates the button background color based on selection
        private void SetSelected(bool isSelected)
        {
            // Green marks the selected row and white the rest.
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }
    }
}
