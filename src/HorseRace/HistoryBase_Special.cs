/*
 * Fills one special history row with a draw number, time text, an optional booster icon and a
 * horse. The horse is found by parsing the draw number itself as a horse id. Names come from the
 * same 1 to 12 table that GameHistoryHandler uses. Sprites are read from
 * GameHistoryHandler.Instance.horsesSprites, so that singleton must exist before SetSpecialCard
 * runs.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace HorseRace
{
    public class HistoryBase_Special : MonoBehaviour
    {
        public TextMeshProUGUI m_TimeText;
        public TextMeshProUGUI m_Result;
        public Image m_HorseImage;
        public TextMeshProUGUI m_HorseName;

        // A small Image to display the booster icon
        public Image m_BoosterImage;

        /// <summary>
        /// Sets the UI elements for a "special history" row where we display drawNo, timeText, booster, horse details.
        /// </summary>
        public void SetSpecialCard(
            string drawNo,
            string timeText,
            int booster,
            Sprite boosterSprite = null)
        {
            m_Result.text = drawNo;
            m_TimeText.text = timeText;

            // Booster Image
            if (booster > 1 && boosterSprite != null)
            {
                // The icon is shown only when booster is above 1 and a sprite was passed;
                // otherwise it is hidden.
                m_BoosterImage.sprite = boosterSprite;
                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(false);
            }

            // Horse details based on drawNo
            int horseId = int.TryParse(drawNo, out int parsedId) ? parsedId : 0;
            // A drawNo of "7" gives horse 7, while text that does not parse as an integer becomes
            // 0 and yields "Unknown" with a null sprite.
            var (horseName, horseSprite) = GetHorseDetails(horseId);

            // The sprite is assigned even when it is null, so an unknown id clears the image left
            // from a previous use of the row.
            m_HorseImage.sprite = horseSprite;
            m_HorseName.text = horseName;
        }

        // Retrieve Horse Details based on numeric ID
        public (string horseName, Sprite horseSprite) GetHorseDetails(int horseId)
        {
            string horseName;
            switch (horseId)
            {
                case 1: horseName = "Chetak"; break;
                case 2: horseName = "Lucky"; break;
                case 3: horseName = "Baazigar"; break;
                case 4: horseName = "Jeet"; break;
                case 5: horseName = "Tiger"; break;
                case 6: horseName = "Rocky"; break;
                case 7: horseName = "Toofan"; break;
                case 8: horseName = "Rangeela"; break;
                case 9: horseName = "Arjun"; break;
                case 10: horseName = "Royal"; break;
                case 11: horseName = "Tarzan"; break;
                case 12: horseName = "Star"; break;
                default: horseName = "Unknown"; break;
            }

            Sprite horseSprite = null;
            // Horse id n uses entry n - 1, so id 1 reads index 0 and id 12 reads index 11.
            if (horseId - 1 >= 0 && horseId - 1 < GameHistoryHandler.Instance.horsesSprites.Count)
            {
                horseSprite = GameHistoryHandler.Instance.horsesSprites[horseId - 1];
            }

            return (horseName, horseSprite);
        }
    }
}
