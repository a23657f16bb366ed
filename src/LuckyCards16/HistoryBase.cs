/*
 * Fills one history row: sprites for the card name and type looked up through UIManager, the time
 * text, and a booster image shown only when the booster is above 1 and a sprite was given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LuckyCards16
{
    public class HistoryBase : MonoBehaviour
    {
        public Image m_CardName;
        public Image m_CardType;
        public TextMeshProUGUI m_TimeText;
        public Image m_BoosterImage;

        public void SetCard(string cardName, string cardType, string timeText, int booster, Sprite boosterSprite = null)
        {
            // Without a UIManager instance the card sprites keep whatever they already showed.
            if (UIManager.Instance != null)
            {
                m_CardName.sprite = UIManager.Instance.GetCardNameSprite(cardName);
                m_CardType.sprite = UIManager.Instance.GetCardTypeSprite(cardType);
            }

            m_TimeText.text = timeText;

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
