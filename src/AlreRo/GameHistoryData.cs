using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace AlreRo
{
/// <summary>
/// One row in the ticket history list. Only one row at a time is shown as selected, tracked through
/// a static field.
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
    public TextMeshProUGUI m_Result;

    [Header("Selection")]
    public Button selectButton; // Assign the full-width button
    public Image buttonBackground; // Image for color change

    /// <summary>
    /// This static field outlives the rows. A destroyed row can remain referenced until another row
    /// is selected.
    /// </summary>
    public static GameHistoryData currentlySelected; // Track the currently selected item
    public string currentTicketId; // Store the ticket ID for this item

    public string GetTicketId()
    {
        return currentTicketId;
    }

    // Method to populate all text fields at once
    public void SetData(InfoPanel.GameHistoryItem data)
    {
        currentTicketId = data.ticketId;
        ticketIdText.text = data.ticketId;
        gameIdText.text = data.gameId;
        playedText.text = data.played.ToString();
        wonText.text = data.won.ToString();
        endText.text = data.end.ToString();
        statusText.text = data.statusName.ToString();

        // Smarter draw time handling
        string ticketTime = data.tickettime;      // e.g. "2025-11-05 10:34:51"
        string drawTimeValue = data.drawtime;     // e.g. "10:47PM"

        // The date before the first space in the ticket time is put in front of the draw time.
        // When there is no space, or the space is at position 0, the draw time is shown by itself.
        // For example, "2025-11-05 10:34:51" with "10:47PM" gives "2025-11-05 10:47PM".
        string datePart = "";
        if (!string.IsNullOrEmpty(ticketTime))
        {
            int spaceIndex = ticketTime.IndexOf(' ');
            if (spaceIndex > 0)
            {
                datePart = ticketTime.Substring(0, spaceIndex); // "2025-11-05"
            }
        }

        string finalDrawTime = !string.IsNullOrEmpty(datePart)
            ? $"{datePart} {drawTimeValue}"
            : drawTimeValue;

        drawTimeText.text = finalDrawTime;

        ticketTimeText.text = data.tickettime;
        m_Result.text = data.result;

        // Setup select button
        selectButton.onClick.RemoveAllListeners();
        selectButton.onClick.AddListener(OnSelectClicked);
    }

    // Called when this item is selected
    void OnSelectClicked()
    {
        // Deselect previous selection
        if (currentlySelected != null && currentlySelected != this)
        {
            currentlySelected.SetSelected(false);
        }

        // Select this item
        SetSelected(true);
        currentlySelected = this;

        Debug.Log("Selected Ticket ID: " + currentTicketId);
    }

    // Set selection state (green when selected, white otherwise)
    void SetSelected(bool isSelected)
    {
        buttonBackground.color = isSelected ? Color.green : Color.white;
    }
}
}
