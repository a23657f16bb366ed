/*
 * Fills one game-history row from a server item and lets the user mark it as the selected ticket.
 * SetData copies the item's fields into the row's texts, loads a result icon by name and rebinds
 * the button. Clicking then moves one shared selection to this row and recolours backgrounds, and
 * InfoPanel reads that selection for its ticket actions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VALNEVAN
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
        public Image m_ResultImage;

        [Header("Selection")]
        public Button selectButton;
        public Image buttonBackground;
        /// <summary>
        /// Static, so one selection is shared by every row; when another row is clicked, only the
        /// previously selected row is reset.
        /// </summary>
        public static GameHistoryData currentlySelected;

        public string currentTicketId;
        public string GetTicketId()
        {
            return currentTicketId;
        }
        public void SetData(InfoPanel.GameHistoryItem data)
        {
            currentTicketId = data.ticketId;
            ticketIdText.text = data.ticketId;
            gameIdText.text = "Valnevan";
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();
            drawTimeText.text = data.drawtime;
            string timeOnly = data.tickettime;
            if (!string.IsNullOrEmpty(timeOnly))
            {
                // Keeps only the text after the first space, so "x 10:30:15" becomes "10:30:15";
                // with no space, or a space as the last character, the value is shown unchanged.
                int lastSpaceIndex = timeOnly.IndexOf(' ');
                if (lastSpaceIndex >= 0 && lastSpaceIndex + 1 < timeOnly.Length)
                {
                    timeOnly = timeOnly.Substring(lastSpaceIndex + 1);
                }
            }
            ticketTimeText.text = timeOnly;
            m_Result.text = data.result;
            if (m_ResultImage != null)
            {
                // Looks up a sprite named after the result under a Resources folder; when none
                // exists Resources.Load returns null and the image is left without a sprite.
                m_ResultImage.sprite = Resources.Load<Sprite>("ValnevanIcons/" + data.result);
            }
            // Clearing first keeps a row that is filled again on each refresh from collecting
            // duplicate click handlers.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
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
