using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace HorseRace
{
    /// <summary>
    /// One row of the draw history list, filled by SetCard.
    /// </summary>
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_TimeText;
        public TextMeshProUGUI m_Result;
        public Image m_HorseImage;
        public TextMeshProUGUI m_HorseName;

        // A small Image to display the booster icon
        public Image m_BoosterImage;

        /// <summary>
        /// Sets the UI elements for a standard result row.
        /// </summary>
        public void SetCard(
            string drawNo,
            string timeText,
            int booster,
            string horseName,
            Sprite boosterSprite = null,
            Sprite horseSprite = null)
        {
            // Set time, result, etc.
            m_TimeText.text = timeText;
            m_Result.text = drawNo;

            // Booster Image
            if (booster > 1 && boosterSprite != null)
            {
                m_BoosterImage.sprite = boosterSprite;
                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(false);
            }

            // Horse name
            m_HorseName.text = horseName;

            // Horse image
            if (horseSprite != null)
            {
                m_HorseImage.sprite = horseSprite;
            }
        }
    }
}
