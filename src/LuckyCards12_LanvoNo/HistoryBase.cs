/*
 * Fills one history row. The card name and type become sprites looked up through UIManager, the
 * time goes into the text, and the booster image and its background appear only for a booster
 * above 1 that comes with a sprite.
 */
using LuckyCards12_LanvoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LuckyCards12_LanvoNo
{
    public class HistoryBase : MonoBehaviour
    {
        public Image m_CardName;
        public Image m_CardType;
        public TextMeshProUGUI m_TimeText;
        public Image m_BoosterImage;
        public GameObject m_BoosterBackground;

        public void SetCard(string cardName, string cardType, string timeText, int booster, Sprite boosterSprite = null)
        {
            // Without a UIManager the card images keep the sprites they had; the time and booster
            // are still set.
            if (UIManager.Instance != null) 
            {
                m_CardName.sprite = UIManager.Instance.GetCardNameSprite(cardName);
                m_CardType.sprite = UIManager.Instance.GetCardTypeSprite(cardType);
            }

            m_TimeText.text = timeText;

            // If booster is > 1 and sprite is provided, show booster; otherwise hide.
            if (booster > 1 && boosterSprite != null)
            {
                m_BoosterImage.sprite = boosterSprite;
                m_BoosterBackground.SetActive(true);
                m_BoosterImage.gameObject.SetActive(true); // Show booster on win
            }
            else
            {
                m_BoosterBackground.SetActive(false);
                m_BoosterImage.gameObject.SetActive(false); // Hide booster on loss
            }
        }
    }
}
