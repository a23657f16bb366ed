/*
 * Shows one game-history row. SetData copies an InfoPanel.GameHistoryItem into the text fields,
 * stores its ticket ID and wires up the select button. The static currentlySelected is shared by
 * every row. Selecting a row turns the previous row's background white and its own green, so at
 * most one row is highlighted at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PingPong2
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

        /// <summary>
        /// Shared by every row; null until the first selection.
        /// </summary>
        public static GameHistoryData currentlySelected;

        public string currentTicketId;

        public string GetTicketId()
        {
            return currentTicketId;
        }

        public void SetData(InfoPanel.GameHistoryItem data)
        {
            currentTicketId= data.ticketId;
            ticketIdText.text = data.ticketId;
            gameIdText.text = data.gameId;
            playedText.text = data.played.ToString();
            wonText.text = data.won.ToString();
            endText.text = data.end.ToString();
            statusText.text = data.statusName.ToString();
            drawTimeText.text = data.drawtime;
            ticketTimeText.text = data.tickettime;
            result.text = data.result;

            // A row can be filled more than once, so old listeners are removed to keep a single
            // click handler.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        void OnSelectClicked()
        {
            // Selecting the row that is already selected only re-applies green.
            if (currentlySelected != null && currentlySelected != this)
            {
                currentlySelected.SetSelected(false);
            }

            SetSelected(true);
            currentlySelected = this;

            Debug.Log("Selected Ticket ID: " + currentTicketId);
        }

        void SetSelected(bool isSelected)
        {
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }
        void SetCardSprites(string result)
        {
            if (string.IsNullOrEmpty(result) || result.Length < 2)
            {
                Debug.LogWarning("Invalid card result: " + result);
                return;
            }
        }
    }
}
