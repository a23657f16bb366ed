/*
 * Holds the text references for one account history row, which AccountPanel fills with the serial
 * number, date, play, win and net points.
 */
using UnityEngine;
using TMPro;

namespace DusKaDum
{
    public class HistoryData : MonoBehaviour
    {
        [Header("Text Fields")]
        public TextMeshProUGUI Srno;
        public TextMeshProUGUI dateText;
        public TextMeshProUGUI playPointsText;
        public TextMeshProUGUI winPointsText;
        public TextMeshProUGUI endPointsText;
    }
}
