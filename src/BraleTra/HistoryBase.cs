/*
 * Fills one history card. SetCard looks up the draw number's sprite through GameHistoryHandler's
 * singleton, hides the image when that sprite is null, sets the time label, and shows a booster
 * such as "3x" only when booster exceeds 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BraleTra
{
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_TimeText;
        public TextMeshProUGUI m_Booster;
        public Image m_WinNumber;

        public void SetCard(string drawno, string timeText, int booster)
        {
            Sprite sprite = GameHistoryHandler.Instance.GetMappedCardSprite(drawno);

            if (sprite != null)
            {
                m_WinNumber.sprite = sprite;
                m_WinNumber.gameObject.SetActive(true);
            }
            else
            {
                m_WinNumber.gameObject.SetActive(false);
            }

            m_TimeText.text = timeText;

            // m_Booster may be left unassigned on the prefab, in which case the booster value is
            // ignored.
            if (m_Booster != null)
            {
                if (booster > 1)
                {
                    m_Booster.text = booster.ToString() + "x";
                    m_Booster.gameObject.SetActive(true);
                }
                else
                {
                    m_Booster.gameObject.SetActive(false);
                }
            }
        }
    }
}
