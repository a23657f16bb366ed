/*
 * Shows one ticket row in a game-history list and tracks which row the user has picked. SetData is
 * called once per row each time history is loaded. It fills the text fields and card images, then
 * rebinds the row's button. Clicking a row marks it green and stores it in the static
 * currentlySelected field, which the info panel reads to find the ticket to cancel, claim, reprint
 * or show. The card images come from shared sprites on UIManager, chosen by the first two
 * characters of the result code.
 */
using TMPro;
using UnityEngine;

namespace LuckyCards16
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

    [Header("Card UI")]
    public UnityEngine.UI.Image cardNameImage;
    public UnityEngine.UI.Image cardTypeImage;

    [Header("Selection")]
    public UnityEngine.UI.Button selectButton;
    public UnityEngine.UI.Image buttonBackground;

    public string currentTicketId;

    /// <summary>
    /// Shared by every row, so only one row is highlighted at a time; it stays null until a row is
    /// first clicked.
    /// </summary>
    public static GameHistoryData currentlySelected;

    public string GetTicketId()
    {
        return currentTicketId;
    }

    /// <summary>
    /// The same row object is reused across loads, so this overwrites every field rather than
    /// appending, and currentTicketId changes with the data shown.
    /// </summary>
    public void SetData(InfoPanel.GameHistoryItem data)
    {
        currentTicketId = data.ticketId;
        ticketIdText.text = data.ticketId;
        gameIdText.text = data.gameId;
        playedText.text = data.played.ToString();
        wonText.text = data.won.ToString();
        endText.text = data.end.ToString();
        statusText.text = data.statusName.ToString();

        string ticket = data.tickettime;
        string draw = data.drawtime;

        // Draw time is shown with the ticket's date in front: the text before the first space of
        // tickettime is prefixed to drawtime. If tickettime is "D T" and drawtime is "T2", the row
        // shows "D T2"; with no space, or a leading space, only drawtime is shown.
        string datePart = "";
        if (!string.IsNullOrEmpty(ticket))
        {
            int firstSpaceIndex = ticket.IndexOf(' ');
            if (firstSpaceIndex > 0)
            {
                datePart = ticket.Substring(0, firstSpaceIndex);
            }
        }

        string formatted = !string.IsNullOrEmpty(datePart) ? datePart + " " + draw : draw;

        drawTimeText.text = formatted;
        ticketTimeText.text = data.tickettime;

        SetCardSprites(data.result);
         

        // Rows are repopulated on every load, so old listeners are removed first; otherwise each
        // load would add one more OnSelectClicked call per click.
        selectButton.onClick.RemoveAllListeners();
        selectButton.onClick.AddListener(OnSelectClicked);
    }

    private void OnSelectClicked()
    {
        // Un-highlights the previous row only when it is a different row, so clicking the same row
        // twice keeps it selected.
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

    private void SetCardSprites(string result)
    {
        // Clearing first means a short or unknown result leaves blank images instead of the
        // sprites from the row's previous data.
        cardNameImage.sprite = null;
        cardTypeImage.sprite = null;

        if (string.IsNullOrEmpty(result) || result.Length < 2)
        {
            Debug.LogWarning("Invalid or null card result: " + result);
            return;
        }

        // Only the first two characters are read and any further ones are ignored, so "AS" maps to
        // name_A and type_S.
        char nameChar = result[0];     // 'A', 'J', etc.
        char typeChar = result[1];     // 'S', 'H', etc.

        switch (nameChar)
        {
            case 'A': cardNameImage.sprite = UIManager.Instance.name_A; break;
            case 'J': cardNameImage.sprite = UIManager.Instance.name_J; break;
            case 'Q': cardNameImage.sprite = UIManager.Instance.name_Q; break;
            case 'K': cardNameImage.sprite = UIManager.Instance.name_K; break;
            default:
                Debug.LogWarning("Unsupported card name: " + nameChar);
                cardNameImage.sprite = null;
                break;
        }

        switch (typeChar)
        {
            case 'S': cardTypeImage.sprite = UIManager.Instance.type_S; break;
            case 'H': cardTypeImage.sprite = UIManager.Instance.type_H; break;
            case 'D': cardTypeImage.sprite = UIManager.Instance.type_D; break;
            case 'C': cardTypeImage.sprite = UIManager.Instance.type_C; break;
            default:
                Debug.LogWarning("Unsupported card type: " + typeChar);
                cardTypeImage.sprite = null;
                break;
        }
    }

}
}
