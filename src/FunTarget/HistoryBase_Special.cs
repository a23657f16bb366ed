/*
 * Same card layout as HistoryBase, filled through SetSpecialCard: draw number, time label and an
 * optional booster badge.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace FunTarget
{
    public class HistoryBase_Special : MonoBehaviour
    {
        public Image m_BaseImage;
        public TextMeshProUGUI m_TimeText;
        public TextMeshProUGUI m_Result;
        public Image m_BoosterImage;

        public void SetSpecialCard(string drawNo, string timeText, int booster, Sprite boosterSprite = null)
        {
            m_Result.text = drawNo;
            m_TimeText.text = timeText;

            // A booster of 1 or less, or a null sprite, hides the badge, so a reused card never
            // shows a badge from an earlier call.
            if (booster > 1 && boosterSprite != null)
            {
                m_BoosterImage.sprite = boosterSprite; // Set specific booster image
                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(false);
            }
        }
    }
}
