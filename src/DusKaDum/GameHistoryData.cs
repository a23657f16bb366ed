/*
 * Drives one ticket history row. SetData fills its text fields from an InfoPanel.GameHistoryItem,
 * shows the draw time prefixed with the date part of the ticket time, and wires the row's button.
 * Clicking a row highlights it green and resets the previously selected row through a static
 * reference shared by every instance.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DusKaDum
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

        /// <summary>
        /// Shared by all rows so that a click can find and un-highlight whichever row was chosen
        /// before.
        /// </summary>
        public static GameHistoryData currentlySelected;
        public string currentTicketId;

        public string GetTicketId()=> currentTicketId;

        public void SetData(InfoPanel.GameHistoryItem data)
        {
            currentTicketId = data.ticketId;
            ticketIdText.text = data.ticketId;
            gameIdText.text = "DUSKADUM";
            playedText.text =  data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = $"{data.statusName}";
            
            // Format the draw time and ticket time
            string tickettime = data.tickettime; // "2025-07-01 12:27:47"
            string drawtime = data.drawtime; // "12:17:10"
            
            // Extract date from ticket time
            string ticketDate = "";
            // The date part is taken only when a space appears after index 0. For example, a
            // ticket time whose first space is at index 10 gives its first ten characters. When
            // there is no such space, or the ticket time is empty, the draw time is shown alone.
            if (!string.IsNullOrEmpty(tickettime))
            {
                // Extract date part (everything before the space)
                int spaceIndex = tickettime.IndexOf(' ');
                if (spaceIndex > 0)
                {
                    ticketDate = tickettime.Substring(0, spaceIndex); // "2025-07-01"
                }
            }
            
            // Combine date with drawtime
            string formattedDrawTime = !string.IsNullOrEmpty(ticketDate) 
                ? $"{ticketDate} {drawtime}"  // "2025-07-01 12:17:10"
                : drawtime; // fallback to original if no date extracted
            
            drawTimeText.text = formattedDrawTime;
            ticketTimeText.text = data.tickettime; // Keep original tickettime as is
            m_Result.text = data.result;

            // Clearing first keeps a row that gets SetData more than once from calling
            // OnSelectClicked several times per click.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
            // Clicking the row that is already selected skips the reset and simply applies green
            // again.
            if (currentlySelected != null && currentlySelected != this)
            {
                currentlySelected.SetSelected(false);
            }

            SetSelected(true);
            currentlySelected = this;
            Debug.Log($"Selected Ticket ID: {currentTicketId}");
        }

        private void SetSelected(bool isSelected)
        {
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }
    }
}
