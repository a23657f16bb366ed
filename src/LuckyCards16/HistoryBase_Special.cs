/*
 * Fills one special history row in the same way as HistoryBase: card name and type sprites come
 * from UIManager, then the time text is set. The booster image is shown only when the booster is
 * above 1 and a sprite was given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LuckyCards16
{
    public class HistoryBase_Special : MonoBehaviour
    {
        public Image m_CardName;
        public Image m_CardType;
        public TextMeshProUGUI m_TimeText;
        public Image m_BoosterImage;

        public void SetSpecialCard(string cardName, string cardType, string timeText, int booster, Sprite boosterSprite = null)
        {
            if (UIManager.Instance != null)
            {
                m_CardName.sprite = UIManager.Instance.GetCardNameSprite(cardName);
                m_CardType.sprite = UIManager.Instance.GetCardTypeSprite(cardType);
            }

            m_TimeText.text = timeText;

            // Booster 1 or below, or no sprite, hides the booster image.
            if (booster > 1 && boosterSprite != null)
            {
                m_BoosterImage.sprite = boosterSprite;
                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(false);
            }
        }
    }
}
