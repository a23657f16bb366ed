using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LuckyCards12
{
    /// <summary>
    /// One row of the history list. Rows are reused across fetches, so every field and sprite is
    /// rewritten on each SetData call.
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

        [Header("Card UI")]
        public UnityEngine.UI.Image cardNameImage;
        public UnityEngine.UI.Image cardTypeImage;

        [Header("Selection")]
        public UnityEngine.UI.Button selectButton;
        public UnityEngine.UI.Image buttonBackground;

        /// <summary>
        /// Shared by all rows, so at most one row is highlighted at a time. It is null until the
        /// first click.
        /// </summary>
        public static GameHistoryData currentlySelected = null;

        public string currentTicketId; // To store current ticket's ID

        /// <summary>
        /// Returns the id from the last SetData call, not the text shown on screen.
        /// </summary>
        public string GetTicketId()
        {
            return currentTicketId;
        }

        public void SetData(InfoPanel.GameHistoryItem data)
        {
            currentTicketId = data.ticketId; // Save it here

            // Set text fields
            ticketIdText.text = data.ticketId;
            gameIdText.text = data.gameId;
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();


            // Get parts of the timestamps
            string ticketTimeFull = data.tickettime;
            string drawTimeFull = data.drawtime;

            string datePart = "";
            string timePart = "";

            // Extract just the date from ticketTime
            if (!string.IsNullOrEmpty(ticketTimeFull))
            {
                int spaceIndex = ticketTimeFull.IndexOf(' ');
                // A space at index 0, or no space at all, leaves the date empty, and then the draw
                // time is shown alone.
                if (spaceIndex > 0)
                {
                    datePart = ticketTimeFull.Substring(0, spaceIndex);
                }
            }

            // Combine and display
            timePart = drawTimeFull;
            string combinedDrawTime = !string.IsNullOrEmpty(datePart) ? $"{datePart} {timePart}" : timePart;
            drawTimeText.text = combinedDrawTime;

            ticketTimeText.text = data.tickettime;

            // Set card name and type images
            SetCardSprites(data.result);

            // Add listener to the selection button
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
            // Unselect the previously selected one
            if (currentlySelected != null && currentlySelected != this)
            {
                currentlySelected.SetSelected(false);
            }

            // Select this one
            SetSelected(true);
            currentlySelected = this;

            // Log the ticketId
            Debug.Log($"Selected Ticket ID: {currentTicketId}");
        }

        /// <summary>
        /// Green marks the selected row and white every other row.
        /// </summary>
        private void SetSelected(bool isSelected)
        {
            // Change button background color
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }

        /// <summary>
        /// Only the first two characters are read and anything after them is ignored. Each image is
        /// resolved on its own, so a bad name letter does not blank a valid type.
        /// </summary>
        private void SetCardSprites(string result)
        {
            // Clear the images first
            cardNameImage.sprite = null;
            cardTypeImage.sprite = null;

            // If result is null, empty or too short, leave the images cleared
            if (string.IsNullOrEmpty(result) || result.Length < 2)
            {
                Debug.LogWarning($"Invalid or null card result: {result}");
                return;
            }

            // First character is the card name, second is the card type
            char cardName = result[0];
            char cardType = result[1];

            // Set the sprite for the card name
            switch (cardName)
            {
                case 'A':
                    cardNameImage.sprite = UIManager.Instance.name_A;
                    break;
                case 'J':
                    cardNameImage.sprite = UIManager.Instance.name_J;
                    break;
                case 'Q':
                    cardNameImage.sprite = UIManager.Instance.name_Q;
                    break;
                case 'K':
                    cardNameImage.sprite = UIManager.Instance.name_K;
                    break;
                default:
                    Debug.LogWarning($"Unsupported card name: {cardName}");
                    cardNameImage.sprite = null; // Clear if not a valid name
                    break;
            }

            // Set the sprite for the card type (e.g., "S", "H", etc.)
            switch (cardType)
            {
                case 'S':
                    cardTypeImage.sprite = UIManager.Instance.type_S;
                    break;
                case 'H':
                    cardTypeImage.sprite = UIManager.Instance.type_H;
                    break;
                case 'D':
                    cardTypeImage.sprite = UIManager.Instance.type_D;
                    break;
                case 'C':
                    cardTypeImage.sprite = UIManager.Instance.type_C;
                    break;
                default:
                    Debug.LogWarning($"Unsupported card type: {cardType}");
                    cardTypeImage.sprite = null; // Clear if not a valid type
                    break;
            }
        }

    }
}
