using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lucky12Fruit
{
    /// <summary>
    /// Same card filling as HistoryBase, except that the booster image is never shown or hidden
    /// here.
    /// </summary>
    public class HistoryBase_Special : MonoBehaviour
    {
        public TextMeshProUGUI m_TimeText;
        public Image m_BoosterImage;
        public Image m_Icon;
        public TextMeshProUGUI m_WinNumber;

        public void SetSpecialCard(string drawno, string timeText, int booster, Sprite boosterSprite = null)
        {
            // Get mapped card name using GameHistoryHandler
            string cardName = GameHistoryHandler.Instance.GetMappedCardName(drawno);

            // Set the winning number text
            m_WinNumber.text = cardName;

            // Set the card icon by mapping drawno to sprite
            Sprite cardSprite = GameHistoryHandler.Instance.GetMappedCardSprite(drawno);
            // A null sprite hides the icon so an earlier draw's sprite is not left showing.
            if (cardSprite != null)
            {
                m_Icon.sprite = cardSprite;
                m_Icon.gameObject.SetActive(true);
            }
            else
            {
                m_Icon.gameObject.SetActive(false);
            }

            // Set the time text
            m_TimeText.text = timeText;

            // Set the booster image if provided
            if (boosterSprite != null)
            {
                // A null boosterSprite leaves the booster image's sprite and active state as they
                // were.
                m_BoosterImage.sprite = boosterSprite;
            }
        }
    }
}
