/*
 * Fills one row of the game history list from a history item and handles its selection. A static
 * reference to the selected row, shared by all rows, lets a click clear the old row's highlight
 * before marking the new one green, so at most one row is highlighted through this path.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PingPong1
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

        [Header("Card UI")]
        public Image cardNameImage;
        public Image cardTypeImage;

        [Header("Selection")]
        public Button selectButton;
        public Image buttonBackground;

        public static GameHistoryData currentlySelected;
        public string currentTicketId;

        public string GetTicketId()
        {
            return currentTicketId;
        }

        public void SetData(InfoPanel.GameHistoryItem data)
        {
            // This is the value GetTicketId returns, so it matches the ticket text shown in the
            // row.
            currentTicketId = data.ticketId;
            ticketIdText.text = data.ticketId;
            gameIdText.text = data.gameId;
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();
            drawTimeText.text = data.drawtime;
            ticketTimeText.text = data.tickettime;
            result.text = data.result;

            // Removing listeners first keeps a reused row from firing several select handlers
            // after repeated SetData calls.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
            // Clicking the row that is already selected just re-applies green.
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
            // Change color based on selection
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }

        private void SetCardSprites(string result)
        {
            if (string.IsNullOrEmpty(result) || result.Length < 2)
            {
                Debug.LogWarning("Invalid card result: " + result);
                return;
            }

            char nameKey = result[0];
            char typeKey = result[1];

        }
    }
}
