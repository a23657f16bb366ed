/*
 * Fills one row of the ticket-history list from a server history item and tracks which row the
 * user has picked. InfoPanel calls SetData on reused rows. SetData writes the text fields, builds
 * a draw date-time from the ticket time, turns the two-character result into rank and suit sprites
 * held by UIManager, and rewires the select button. A click colours the previous selection white
 * and this row green, then stores this row in a static field that InfoPanel's cancel, claim,
 * details and reprint actions read.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LuckyCards12_LanvoNo
{
    public class GameHistoryData : MonoBehaviour
    {
        [HeaderAttribute("Text Fields")]
        [SerializeField] public TextMeshProUGUI ticketIdText;
        [SerializeField] public TextMeshProUGUI gameIdText;
        [SerializeField] public TextMeshProUGUI playedText;
        [SerializeField] public TextMeshProUGUI wonText;
        [SerializeField] public TextMeshProUGUI endText;
        [SerializeField] public TextMeshProUGUI statusText;
        [SerializeField] public TextMeshProUGUI drawTimeText;
        [SerializeField] public TextMeshProUGUI ticketTimeText;

        [HeaderAttribute("Card UI")]
        [SerializeField] public Image cardNameImage;
        [SerializeField] public Image cardTypeImage;

        [HeaderAttribute("Selection")]
        [SerializeField] public Button selectButton;
        [SerializeField] public Image buttonBackground;

        /// <summary>
        /// Shared by every row. Only OnSelectClicked sets it, and SetData leaves it alone, so a
        /// selected row that is repopulated stays selected and then reports the new ticket ID.
        /// </summary>
        public static GameHistoryData currentlySelected;
        /// <summary>
        /// Copied from data.ticketId in SetData and handed out by GetTicketId, which is how
        /// InfoPanel learns which ticket an action targets.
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

            // Split tickettime into date and time
            string ticketDateTime = data.tickettime;
            string drawTime = data.drawtime;

            // The date stays empty unless tickettime contains a space after its first character.
            string date = "";

            if (!string.IsNullOrEmpty(ticketDateTime))
            {
                // Find index of space which separates date and time
                int spaceIndex = ticketDateTime.IndexOf(' ');
                // Testing for greater than zero, not zero or more, means a leading space or no
                // space at all gives no date prefix.
                if (spaceIndex > 0)
                {
                    date = ticketDateTime.Substring(0, spaceIndex);
                }
            }
            
            // Example: tickettime "X 10:00:00" and drawtime "10:15" give "X 10:15". A tickettime
            // with no space gives just "10:15".
            string drawDateTime = string.IsNullOrEmpty(date) ? drawTime : date + " " + drawTime;
            drawTimeText.text = drawDateTime;
            ticketTimeText.text = data.tickettime;
            
            SetCardSprites(data.result);

            // Rows are reused on every refresh. Without clearing first, each SetData call would
            // add one more OnSelectClicked handler to the same button.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(OnSelectClicked);
        }

        private void OnSelectClicked()
        {
            // Deselect previous
            if (currentlySelected != null && currentlySelected != this)
            {
                currentlySelected.SetSelected(false);
            }

            // Select current
            SetSelected(true);
            currentlySelected = this;

            Debug.Log("Selected Ticket ID: " + currentTicketId);
        }

        private void SetSelected(bool isSelected)
        {
            buttonBackground.color = isSelected ? Color.green : Color.white;
        }

        private void SetCardSprites(string result)
        {
            // Both sprites are cleared first so a reused row never keeps the previous ticket's
            // card when this result is invalid or unrecognised.
            cardNameImage.sprite = null;
            cardTypeImage.sprite = null;

            // Only the first two characters are read and any extra ones are ignored. For example,
            // "QH" maps to name_Q and type_H.
            if (string.IsNullOrEmpty(result) || result.Length < 2)
            {
                Debug.LogWarning("Invalid or null card result: " + result);
                return;
            }

            char cardName = result[0];
            char cardType = result[1];

            // Rank and suit are resolved independently, so an unknown rank still lets a known suit
            // show, and the reverse.
            switch (cardName)
            {
                case 'A': cardNameImage.sprite = UIManager.Instance.name_A; break;
                case 'J': cardNameImage.sprite = UIManager.Instance.name_J; break;
                case 'Q': cardNameImage.sprite = UIManager.Instance.name_Q; break;
                case 'K': cardNameImage.sprite = UIManager.Instance.name_K; break;
                default:
                    Debug.LogWarning("Unsupported card name: " + cardName);
                    cardNameImage.sprite = null;
                    break;
            }

            switch (cardType)
            {
                case 'S': cardTypeImage.sprite = UIManager.Instance.type_S; break;
                case 'H': cardTypeImage.sprite = UIManager.Instance.type_H; break;
                case 'D': cardTypeImage.sprite = UIManager.Instance.type_D; break;
                case 'C': cardTypeImage.sprite = UIManager.Instance.type_C; break;
                default:
                    Debug.LogWarning("Unsupported card type: " + cardType);
                    cardTypeImage.sprite = null;
                    break;
            }
        }
    }
}
