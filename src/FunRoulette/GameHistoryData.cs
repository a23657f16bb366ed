/*
 * Fills one row of the game history list from an InfoPanel.GameHistoryItem and marks it as
 * selected when it is clicked. The selected row is kept in a static field shared by all rows, so
 * clicking a new row turns the old one back to white and the new one green. The draw time shown
 * combines the date part of the ticket time with the draw time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using FunRoulette;

namespace FunRoulette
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
        public Button selectButton;       // Assign your button here
        public Image buttonBackground;    // Assign button background for color change

        /// <summary>
        /// Shared by every row, so only one row at a time keeps the green background.
        /// </summary>
        public static GameHistoryData currentlySelected;  // Track last selected item
        /// <summary>
        /// Set by SetData and read by GetTicketId, so it holds the ticket of the last data shown.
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
            gameIdText.text = "Fun Roulette";
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();
            string ticketTime = data.tickettime;
            string drawTimeStr = data.drawtime;

            string datePart = "";

            // extract only date from tickettime
            if (!string.IsNullOrEmpty(ticketTime))
            {
                // If tickettime has a space after its first character, the text before the first
                // space is taken as the date and put in front of drawtime. Otherwise drawtime is
                // shown alone.
                int spaceIndex = ticketTime.IndexOf(' ');
                if (spaceIndex > 0)
                {
                    datePart = ticketTime.Substring(0, spaceIndex);
                }
            }

            // combine → date + drawtime
            if (!string.IsNullOrEmpty(datePart))
                drawTimeText.text = datePart + " " + drawTimeStr;
            else
                drawTimeText.text = drawTimeStr; // fallback

            ticketTimeText.text = data.tickettime;
            m_Result.text = data.result;

            // Register button click
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        void OnSelectClicked()
        {
            // The previously selected row is reset only when it differs from this one, so clicking
            // the same row twice keeps it green.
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

            buttonBackground.color = isSelected ? Color.green : Color.white;
        }
    }
}
