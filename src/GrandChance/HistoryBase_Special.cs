/*
 * Fills one special result card with a base sprite picked by the drawn digit, the result and time
 * labels, and an optional booster badge. The digit sprites are read from the GameHistoryHandler
 * singleton, so that instance must exist before SetSpecialCard or SetBaaseImage runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GrandChance
{
    public class HistoryBase_Special : MonoBehaviour
    {
        public Image m_BaseImage;
        public TextMeshProUGUI m_TimeText;
        public TextMeshProUGUI m_Result;
        public Image m_BoosterImage;
    

        /// <summary>
        /// The badge shows only when booster is above 1 and a sprite is given; e.g. booster 2 with
        /// a sprite shows it, while booster 1, or any booster with a null sprite, hides it.
        /// </summary>
        public void SetSpecialCard(string drawNo, string timeText, int booster, Sprite boosterSprite = null)
        {
            SetBaaseImage(drawNo);
            m_Result.text = drawNo;
            m_TimeText.text = timeText;

            // Show booster only if booster > 1 and sprite is provided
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




        public void SetBaaseImage(string drawNo)
        {
            // Only the one-character strings "0" to "9" pick a sprite. Any other value, such as
            // "10" or null, falls to default and leaves the sprite already on the image, so a
            // reused card keeps the last digit it showed.
            switch (drawNo)
            {
                case "0": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result0; break;
                case "1": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result1; break;
                case "2": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result2; break;
                case "3": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result3; break;
                case "4": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result4; break;
                case "5": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result5; break;
                case "6": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result6; break;
                case "7": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result7; break;
                case "8": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result8; break;
                case "9": m_BaseImage.sprite = GameHistoryHandler.Instance.m_Result9; break;

              
                default:
                   
                    break;
            }
        }
    }
}
