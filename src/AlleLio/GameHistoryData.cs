/*
 * Shows one past-ticket row: SetData copies a GameHistoryItem into the text fields and binds the
 * row's button, and a click marks the row as selected. A single static reference, shared by all
 * rows, holds the current selection. Each click turns the previous row white and this one green.
 * Other code reads that reference to act on the chosen ticket id.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace AlleLio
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
    /// Shared by every row and null until a row is clicked; InfoPanel's ticket actions read it and
    /// clear it when EXE mode destroys the rows.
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
        gameIdText.text = "AlleLio";
        playedText.text = data.played.ToString();
        wonText.text = data.won.ToString();
        endText.text = data.end.ToString();
        statusText.text = data.statusName.ToString();

        // The draw time holds only a clock time, so the date is taken from the ticket time up to
        // its first space; if there is no space, or the space is the first character, datePart
        // stays empty and the draw time is shown alone.
        string ticketDate = data.tickettime; // "2025-10-24 17:24:01"
        string drawTime = data.drawtime;     // "17:28:00"
        string datePart = "";
        if (!string.IsNullOrEmpty(ticketDate))
        {
            int spaceIndex = ticketDate.IndexOf(' ');
            if (spaceIndex > 0)
                datePart = ticketDate.Substring(0, spaceIndex); // "2025-10-24"
        }
        string combinedDrawTime = !string.IsNullOrEmpty(datePart)
            ? datePart + " " + drawTime
            : drawTime;
        drawTimeText.text = combinedDrawTime;
        
        ticketTimeText.text = data.tickettime;
        m_Result.text = data.result;

        // Reset listener to avoid multiple bindings
        selectButton.onClick.RemoveAllListeners();
        selectButton.onClick.AddListener(OnSelectClicked);
    }

    void OnSelectClicked()
    {
        // Skipping self means clicking the already selected row just keeps it green.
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
}
}
