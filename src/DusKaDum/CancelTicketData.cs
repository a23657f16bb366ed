/*
 * Holds the text fields, select button and highlight image of one ticket row, which
 * CancelTicket.GetTickets fills and wires.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace DusKaDum
{
public class CancelTicketData : MonoBehaviour
{
    [Header("Text Fields")]
    public TextMeshProUGUI Srno;
    public TextMeshProUGUI TicketId;
    public TextMeshProUGUI DrawDate;
    public TextMeshProUGUI DrawTime;
    public TextMeshProUGUI TotalPoints;
    public Button m_SelectTicket;
    public TextMeshProUGUI ResultMessage;
    [Header("Selection Highlight")]
    public Image SelectedImage;
}
}
