/*
 * Represents one row of a game history list. SetData copies a GameHistoryItem's fields into the
 * row's texts, builds a draw-time label from the ticket's date and the draw time, and hooks up the
 * row's button. Clicking a row turns its background green, resets the previously selected row to
 * white through the static currentlySelected, and records this row as the selection.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BraleTra
{
    public class GameHistoryData : MonoBehaviour
    {
        [Header("Text Fields")]
        public TextMeshProUGUI ticketIdText;
        public TextMeshProUGUI gameIdText;
        public TextMeshProUGUI playedText;
        public TextMeshProUGUI resultText;
        public TextMeshProUGUI wonText;
        public TextMeshProUGUI endText;
        public TextMeshProUGUI statusText;
        public TextMeshProUGUI drawTimeText;
        public TextMeshProUGUI ticketTimeText;

        [Header("Selection")]
        public Button selectButton;
        public Image buttonBackground;

        /// <summary>
        /// Static, so one selection is shared by every row instance; a new click resets only the
        /// row stored here.
        /// </summary>
        public static GameHistoryData currentlySelected; // To track which ticket is currently selected
        /// <summary>
        /// Set by SetData and returned by GetTicketId.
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
            gameIdText.text = data.gameId;
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();
            // Extract time from tickettime and combine with drawtime
            string tickettimeFull = data.tickettime;
            string drawtimeOnly = data.drawtime;

            // Extract the ticket date from tickettime
            string datePart = "";
            // The date is the text before the first space of tickettime: for example, tickettime
            // "D T" with drawtime "X" gives the label "D X". With no space, or a space at index 0,
            // datePart stays empty and the label is just the draw time.
            if (!string.IsNullOrEmpty(tickettimeFull))
            {
                int spaceIndex = tickettimeFull.IndexOf(' ');
                if (spaceIndex > 0)
                    datePart = tickettimeFull.Substring(0, spaceIndex);
            }

            // Format as "date + drawtime"
            string displayTime = !string.IsNullOrEmpty(datePart)
                ? datePart + " " + drawtimeOnly
                : drawtimeOnly;

            drawTimeText.text = displayTime;
            ticketTimeText.text = data.tickettime; // Still show full time separately
            resultText.text = data.result;


            // Setup selection
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }
        private void OnSelectClicked()
        {
            // Clicking the row that is already selected skips the reset and leaves it green.
            if (currentlySelected != null && currentlySelected != this)
                currentlySelected.SetSelected(false);

            SetSelected(true);
            currentlySelected = this;

            Debug.Log("Selected Ticket ID: " + currentTicketId);
        }


        private void SetSelected(bool isSelected)
        {
            // Change color directly on the button image
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }

    }
}
