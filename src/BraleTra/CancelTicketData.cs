/*
 * Per-row view for the cancel-ticket list: text fields that CancelTicket fills from each ticket, a
 * select button, and an image tinted to mark the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BraleTra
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
