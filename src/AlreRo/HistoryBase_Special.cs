/*
 * A history card that sets the draw number and always shows the booster image. It falls back to
 * GameHistoryHandler's normal booster sprite when the booster is 1 or less or no sprite is passed,
 * so that handler's Instance must exist by then.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlreRo
{
public class HistoryBase_Special : MonoBehaviour
{
    public TextMeshProUGUI m_Result;
    public Image m_BoosterImage;

    public void SetSpecialCard(string drawNo, string timeText, int booster, Sprite boosterSprite = null)
    {
        m_Result.text = drawNo;

        if (booster > 1 && boosterSprite != null)
        {
            m_BoosterImage.sprite = boosterSprite;
            m_BoosterImage.gameObject.SetActive(true);
        }
        else
        {
            m_BoosterImage.sprite = GameHistoryHandler.Instance.m_NormalBooster;
            m_BoosterImage.gameObject.SetActive(true);
        }
    }
}
}
