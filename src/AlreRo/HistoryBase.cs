/*
 * Shows a history card's draw number and its booster image, which is switched on in both branches.
 * The sprite is replaced only when the booster is above 1 and a sprite is given; otherwise the
 * image keeps its current sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlreRo
{
public class HistoryBase : MonoBehaviour
{
    public TextMeshProUGUI m_Result;
    public Image m_BoosterImage;

    public void SetCard(string drawNo, string timeText, int booster, Sprite boosterSprite = null)
    {
            m_Result.text = drawNo;

            if (booster > 1 && boosterSprite != null)
            {
                m_BoosterImage.sprite = boosterSprite;
                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(true);
            }
    }
}
}
