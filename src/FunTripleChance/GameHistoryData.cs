/*
 * Fills one row of the ticket history list from a server record and tracks which row the user has
 * picked. SetData copies the record into the row's labels, builds the draw-time label and rewires
 * the row's button. A click recolours the previously selected row white and this one green, and
 * points the static currentlySelected at this row. The ticket actions elsewhere read the chosen
 * ticket through currentlySelected.GetTicketId(). Rows can be refilled with new records, so
 * SetData drops a selection whose ticket has changed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace FunTripleChance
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
        /// Static, so exactly one row across all lists is treated as selected; it may still refer
        /// to a row that has since been hidden.
        /// </summary>
        public static GameHistoryData currentlySelected = null;

        /// <summary>
        /// Set only by SetData. GetTicketId returns it to the ticket actions.
        /// </summary>
        public string currentTicketId;
        public string GetTicketId()
        {
            return currentTicketId;
        }

        public void SetData(InfoPanel.GameHistoryItem data)
        {
            // Refilling a selected row with a different ticket clears its highlight and the static
            // selection, so no action targets the ticket that was replaced. Refilling it with the
            // same ticket id keeps the selection.
            if (currentlySelected == this && currentTicketId != data.ticketId)
            {
                SetSelected(false);
                currentlySelected = null;
            }
            currentTicketId = data.ticketId;
            ticketIdText.text = data.ticketId;
            // The game column always shows this fixed label. The record's gameId is not displayed.
            gameIdText.text = "Triple Chance";
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = $"{data.statusName}";

            // Draw time is prefixed with the ticket's date part
            string ticketTime = data.tickettime;
            string drawTime = data.drawtime;
            string datePart = "";
            if (!string.IsNullOrEmpty(ticketTime))
            {
                // For a ticket time "A B", where A is everything before the first space and B is
                // the rest, and a draw time X, the label becomes "A X". A ticket time with no
                // space, or one that starts with a space (index 0), leaves datePart empty, and the
                // draw time is shown unchanged.
                int spaceIndex = ticketTime.IndexOf(' ');
                if (spaceIndex > 0)
                {
                    datePart = ticketTime.Substring(0, spaceIndex);
                }
            }
            string combinedDrawTime = !string.IsNullOrEmpty(datePart) 
                ? datePart + " " + drawTime
                : drawTime;
            drawTimeText.text = combinedDrawTime;
            ticketTimeText.text = data.tickettime;
            m_Result.text = data.result;
            // Clearing first keeps one handler per button when the same row is filled again.
            // Otherwise each refill would add another call to OnSelectClicked.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

       

        private void OnSelectClicked()
        {
            // Clicking the row that is already selected only reapplies its green colour.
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
