/*
 * Shows the time cell of one history row, with its background colored from the associated draw
 * value. The colors follow the same four-group mapping as HistoryBase_Result.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace DusKaDum
{
    public class HistoryBase_Time : MonoBehaviour
    {
        public TextMeshProUGUI m_Time;
        public Image m_Background;


        public void SetTime(string timeValue, string associatedDrawValue, List<Sprite> boosterIcons)
        {
            m_Time.text = timeValue;
            SetColorBasedOnValue(associatedDrawValue);
        }
        private void SetColorBasedOnValue(string value)
        {
            Color color = GetColor(value);

            if (m_Background != null)
                m_Background.color = color;
        }

        /// <summary>
        /// Same mapping as HistoryBase_Result, so the time and result cells of one row get the same
        /// color.
        /// </summary>
        private Color GetColor(string value)
        {
            switch (value)
            {
                case "1":
                case "5":
                case "9":

                    return HexToColor("#76af76");

                case "2":
                case "6":
                case "10":

                    return HexToColor("#cb2081");

                case "3":
                case "7":
                case "11":
                    return HexToColor("#bd9334");

                case "4":
                case "8":
                case "12":
                    return HexToColor("#8f76ff");

                default: return Color.white;
            }
        }
        private Color HexToColor(string hex)
        {
            ColorUtility.TryParseHtmlString(hex, out Color color);
            return color;
        }
    }
}
