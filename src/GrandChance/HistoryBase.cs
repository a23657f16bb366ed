/*
 * Fills one draw-history card. The result sprite is picked by draw number from the
 * GameHistoryHandler singleton, the draw number and time go into text labels, and a booster image
 * is shown or hidden. GameHistoryHandler.Instance has to exist before SetCard runs, because
 * SetBaaseImage reads its sprites.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GrandChance
{
    public class HistoryBase : MonoBehaviour
    {

        public Image m_BaseImage;
        public TextMeshProUGUI m_TimeText;
        public TextMeshProUGUI m_Result;

        public Image m_BoosterImage;

        /// <summary>
        /// The booster image is shown only when booster is above 1 and a sprite was supplied;
        /// otherwise it is hidden, even when booster is above 1.
        /// </summary>
        public void SetCard(string drawNo, string timeText, int booster, Sprite boosterSprite = null)
        {
            SetBaaseImage(drawNo);
            m_Result.text = drawNo;
            m_TimeText.text = timeText;

            // Set booster visibility and sprite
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

        /// <summary>
        /// Only the strings "0" to "9" match. Any other drawNo falls through with no default case
        /// and leaves the image's current sprite unchanged.
        /// </summary>
        public void SetBaaseImage(string drawNo)
        {
            switch (drawNo)
            {
                case "0":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result0;
                    break;
                case "1":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result1;
                    break;
                case "2":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result2;
                    break;
                case "3":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result3;
                    break;
                case "4":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result4;
                    break;
                case "5":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result5;
                    break;
                case "6":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result6;
                    break;
                case "7":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result7;
                    break;
                case "8":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result8;
                    break;
                case "9":
                    m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result9;
                    break;
            }
        }
    }
}//namespace
