/*
 * Fills one game history row from an InfoPanel.GameHistoryItem and lets the player pick it.
 * SetData writes the text fields, builds the draw time and wires the select button to
 * OnSelectClicked. The static currentlySelected field is shared by every row, so selecting one
 * turns the previous row white and this one green.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FunTarget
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

        // Track selected data
        public static GameHistoryData currentlySelected;
        /// <summary>
        /// Set by SetData and read back through GetTicketId.
        /// </summary>
        public string currentTicketId;

        public string GetTicketId()
        {
            return currentTicketId;
        }

        public void SetData(InfoPanel.GameHistoryItem data)
        {
            currentTicketId = data.ticketId;
            ticketIdText.text = data.ticketId;
            // The game label is fixed text, not taken from the data.
            gameIdText.text = "Fun Target";
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();

            // Combine date and drawtime from tickettime and drawtime
            string ticketTime = data.tickettime;
            string drawTime = data.drawtime;

            // Extract date from tickettime (assuming format like "2025-09-10 10:30 AM")
            string date = "";
            // The text before the first space of tickettime is used as the date; if tickettime is
            // empty, has no space, or starts with one, drawtime is shown alone.
            if (!string.IsNullOrEmpty(ticketTime))
            {
                // Find the first space which should separate date from time
                int spaceIndex = ticketTime.IndexOf(' ');
                if (spaceIndex > 0)
                {
                    date = ticketTime.Substring(0, spaceIndex);
                }
            }

            // Combine date and drawtime
            string combinedDrawTime = !string.IsNullOrEmpty(date) ? $"{date} {drawTime}" : drawTime;
            drawTimeText.text = combinedDrawTime;

            // Show full ticket time and result
            ticketTimeText.text = data.tickettime;
            m_Result.text = data.result;

            // Set up button listener
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        void OnSelectClicked()
        {
            // Deselect previous
            if (currentlySelected != null && currentlySelected != this)
            {
                currentlySelected.SetSelected(false);
            }

            // Select this one
            SetSelected(true);
            currentlySelected = this;

            Debug.Log($"Selected Ticket ID: {currentTicketId}");
        }

        void SetSelected(bool isSelected)
        {
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }
    }
}
