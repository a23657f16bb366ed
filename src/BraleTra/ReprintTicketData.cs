/*
 * Holds the inspector references for one row of the reprint list, which ReprintTicket fills with a
 * serial number, ticket ID, date, time, points and a button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace BraleTra
{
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
