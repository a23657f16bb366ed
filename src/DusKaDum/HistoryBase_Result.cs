/*
 * Shows one history result cell. The cell has the value text, a background color picked from the
 * value, and an optional booster icon chosen by the booster number.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace DusKaDum
{
    public class HistoryBase_Result : MonoBehaviour
    {
        public TextMeshProUGUI m_Result;
        public Image m_Background;
        public Image m_Booster;


        public void SetResult(string resultValue, List<Sprite> boosterIcons, int booster)
        {
            m_Result.text = resultValue;
            SetColorBasedOnValue(resultValue);
            SetBoosterIcon(boosterIcons, booster);
        }
        private void SetColorBasedOnValue(string value)
        {
            Color color = GetColor(value);

            if (m_Background != null)
                m_Background.color = color;
        }
        private void SetBoosterIcon(List<Sprite> boosterIcons, int booster)
        {
            if (m_Booster == null)
            {
                return;
            }
            // Values from 2 up to the icon count show boosterIcons[booster - 1]; booster 3 with
            // four icons shows index 2. Values of 0, 1 or above the count hide the icon, so index
            // 0 is never shown.
            if (booster >= 2 && booster <= boosterIcons.Count)
            {
                m_Booster.gameObject.SetActive(true);
                m_Booster.sprite = boosterIcons[booster - 1];
            }
            else
            {
                m_Booster.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Values 1 to 12 cycle through four colors, so 1, 5 and 9 share one color; any other text,
        /// such as "0" or "13", gets white.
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
            // The parse result is not checked, and the hex strings passed in are fixed literals.
            ColorUtility.TryParseHtmlString(hex, out Color color);
            return color;
        }
    }
}
