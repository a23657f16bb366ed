/*
 * Fills one row of the special history list the same way as a regular row. The rank and suit
 * sprites come from UIManager lookups by name, and the time text is shown as given. The booster
 * image appears only for booster values above 1 with a sprite supplied.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace LuckyCards12
{
    public class HistoryBase_Special : MonoBehaviour
    {
        public Image m_CardName;  // Assign Card Number Image (A, K, 9...)
        public Image m_CardType;  // Assign Card Type Image (Heart, Club...)
        public TextMeshProUGUI m_TimeText;  // Assign Text (ex: 9:30 A.M.)

        public Image m_BoosterImage;    // Assign your booster Image

        public void SetSpecialCard(string cardName, string cardType, string timeText, int booster, Sprite boosterSprite = null)
        {
            // If UIManager is absent, the card images are left untouched.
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
