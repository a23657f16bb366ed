/*
 * Holds one reprint row's text fields and button, which ReprintTicket fills in and wires for each
 * ticket.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DusKaDum{
    public class ReprintTicketData : MonoBehaviour
    {
        [Header("Text Fields")]
        public TextMeshProUGUI Srno;
        public TextMeshProUGUI TicketId;
        public TextMeshProUGUI DrawDate;
        public TextMeshProUGUI DrawTime;
        public TextMeshProUGUI TotalPoints;

        public Button ReprintButton;
    
    }
}
