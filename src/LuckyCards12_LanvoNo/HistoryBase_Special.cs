/*
 * Fills one row of the special history the same way HistoryBase does: UIManager supplies the card
 * sprites, the time is written as text, and the booster parts show only for a booster above 1 with
 * a sprite.
 */
using LuckyCards12_LanvoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LuckyCards12_LanvoNo
{
    public class HistoryBase_Special : MonoBehaviour
    {
        public Image m_CardName;
        public Image m_CardType;
        public TextMeshProUGUI m_TimeText;
        public Image m_BoosterImage;
        public GameObject m_BoosterBackground;

        public void SetSpecialCard(string cardName, string cardType, string timeText, int booster, Sprite boosterSprite = null)
        {
            if (UIManager.Instance != null)
            {
                m_CardName.sprite = UIManager.Instance.GetCardNameSprite(cardName);
                m_CardType.sprite = UIManager.Instance.GetCardTypeSprite(cardType);
            }

            m_TimeText.text = timeText;

            // Show booster only if valid booster (>1) AND the booster sprite is provided
            if (booster > 1 && boosterSprite != null)
            {
                m_BoosterImage.sprite = boosterSprite;
                m_BoosterImage.gameObject.SetActive(true);
                m_BoosterBackground.SetActive(true);
            }
            else
            {
                // Both booster objects are hidden together, so the background never shows without
                // the image.
                m_BoosterImage.gameObject.SetActive(false);
                m_BoosterBackground.SetActive(false);
            }
        }
    }
}
