/*
 * Shows one history item: the draw number as text, an optional booster badge, and an icon. The
 * badge is shown only when the booster exceeds 1 and a sprite is supplied; otherwise it is hidden.
 * SetIcon also enables the icon Image in case the prefab starts with it disabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenroNo
{
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_BaseDrawNo;
        public Image m_BaseIcon;
        public Image m_BoosterValue;

        public void SetDrawNo(string drawNo, int booster, Sprite boosterSprite = null)
        {
            m_BaseDrawNo.text = drawNo;

            if (booster > 1 && boosterSprite != null)
            {
                m_BoosterValue.sprite = boosterSprite;
                m_BoosterValue.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterValue.gameObject.SetActive(false);
            }
        }

        public void SetIcon(Sprite iconSprite)
        {
            if (m_BaseIcon != null)
            {
                m_BaseIcon.sprite = iconSprite;
                m_BaseIcon.enabled = true;
            }
        }
    }
}
