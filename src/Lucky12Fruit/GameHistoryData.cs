/*
 * Shows one ticket row in the game-history list and tracks which row the user picked. SetData
 * copies a GameHistoryItem into the labels, builds the draw-time text and rebinds the select
 * button. A click colours this row green, turns the previous pick white, and stores this row in
 * the static currentlySelected, which InfoPanel's ticket actions read.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lucky12Fruit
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
        public TextMeshProUGUI resultValue;

        [Header("Selection")]
        public Button selectButton;
        public Image buttonBackground;
        /// <summary>
        /// Shared by every row: it holds the last clicked row, or null until the first click, and
        /// InfoPanel's cancel, claim, details and reprint handlers take their ticket id from it.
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

            // Format draw time
            string originalDrawTime = data.tickettime;
            string finalDrawTime = data.drawtime;

            // Extract date from ticket time if available
            string dateOnly = "";
            // Only the date part of tickettime is kept, and it is put in front of drawtime.
            // Example: tickettime "A B" and drawtime "C" show "A C". With no space, or a leading
            // space (spaceIndex 0), dateOnly stays empty and only drawtime is shown.
            if (!string.IsNullOrEmpty(originalDrawTime))
            {
                // Take the part before the first space as the date
                int spaceIndex = originalDrawTime.IndexOf(' ');
                if (spaceIndex > 0)
                {
                    dateOnly = originalDrawTime.Substring(0, spaceIndex);
                }
            }

            // Combine date + draw time
            string formattedDrawTime = !string.IsNullOrEmpty(dateOnly)
                ? $"{dateOnly} {finalDrawTime}"
                : finalDrawTime;

            drawTimeText.text = formattedDrawTime;

            ticketTimeText.text = data.tickettime;
            resultValue.text = data.result;

            // InfoPanel reuses the same row objects on every fetch, so old listeners are cleared
            // first; otherwise each refresh would add another OnSelectClicked call to a single
            // click.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
            // Clicking the row that is already selected skips the reset and just paints it green
            // again.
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
