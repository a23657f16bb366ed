/*
 * Holds the icon image and time text that CurrentDayResult fills on each spawned result row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VALNEVAN
{
    public class CurrentDayResultItem : MonoBehaviour
    {
        public Image m_Icon;

        public TextMeshProUGUI m_TimeText;
    }
}
