using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lucky12Fruit
{
    /// <summary>
    /// The fruit slot ring: a light runs round the twelve fruit slots, slows and stops on the
    /// draw's fruit (m_NumberValue), the result image shows that fruit (m_NumberSpriteValue) and the
    /// booster (m_BoosterStopValue), then the round is settled as Roulette.Win settles it.
    /// ApiHandler sets the three values from winresult before the timer reaches zero.
    /// </summary>
    public class LuckyFruitAnim : MonoBehaviour
    {
        [Header("Fruit Slots")]
        public GameObject[] m_SlotGlows; // one light per fruit slot; index is drawno - 1
        public Image m_ResultImage;

        [Header("Booster")]
        public Image m_BoosterImage;

        [Header("Stopping Values")]
        public int m_NumberSpriteValue; // index of the fruit shown in the result image
        public int m_NumberValue; // index of the slot the light stops on
        public int m_BoosterStopValue; // booster of the draw; 1 is none

        [Header("Spin Settings")]
        public int fullRounds = 3;
        public float stepTime = 0.05f;

        private bool isSpinning;
        private int currentSlot;

        private void Start()
        {
            m_BoosterImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the last draw's fruit and booster at once, without a spin (first results on entry).
        /// </summary>
        public void InitializeWithDrawResults(int drawIndex, int boosterIndex)
        {
            if (isSpinning)
                return;

            m_NumberValue = drawIndex;
            m_NumberSpriteValue = drawIndex;
            m_BoosterStopValue = boosterIndex;

            LightSlot(drawIndex);
            ShowResult();
        }

        /// <summary>
        /// Starts the slot run at the end of the round; a call while a run is going is ignored.
        /// </summary>
        public void StarSlotAnim()
        {
            if (isSpinning)
                return;

            UIManager.Instance.m_TotalWinAmount.text = "0";
            SoundManager.Instance.PlayWheelRotateSound();
            m_BoosterImage.gameObject.SetActive(false);
            isSpinning = true;
            StartCoroutine(RunSlots());
        }

        private IEnumerator RunSlots()
        {
            int slotCount = m_SlotGlows.Length;
            if (slotCount > 0)
            {
                int target = Mathf.Clamp(m_NumberValue, 0, slotCount - 1);
                // Full rounds from the slot lit now, then on to the target.
                int steps = fullRounds * slotCount + (target - currentSlot + slotCount) % slotCount;

                for (int i = 1; i <= steps; i++)
                {
                    LightSlot((currentSlot + 1) % slotCount);

                    // The last few steps slow down.
                    float wait = stepTime;
                    if (steps - i < 4)
                    {
                        wait = stepTime * (4 - (steps - i)) * 1.5f;
                    }
                    yield return new WaitForSeconds(wait);
                }
            }

            ShowResult();
            Win();
        }

        private void LightSlot(int index)
        {
            for (int i = 0; i < m_SlotGlows.Length; i++)
            {
                m_SlotGlows[i].SetActive(i == index);
            }
            if (index >= 0 && index < m_SlotGlows.Length)
            {
                currentSlot = index;
            }
        }

        /// <summary>
        /// The result image takes the fruit's sprite (index + 1 is the draw number), and the booster
        /// image shows for a booster above 1.
        /// </summary>
        private void ShowResult()
        {
            m_ResultImage.sprite = GameHistoryHandler.Instance.GetMappedCardSprite((m_NumberSpriteValue + 1).ToString());

            Sprite boosterSprite = GameHistoryHandler.Instance.GetBoosterSprite(m_BoosterStopValue);
            if (m_BoosterStopValue > 1 && boosterSprite != null)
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
        /// Settles the round as Roulette.Win does: sounds, take popup and draw balance on a win, the
        /// table cleared on a loss, then the timer re-sync, last results, win total and next draw.
        /// </summary>
        public void Win()
        {
            SoundManager.Instance.StopWheelRotateSound();

            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.BraleTraSound();

                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
                {
                    UIManager.Instance.m_TakeWinPopUp.SetActive(true);
                }

                ApiHandler.Instance.FetchDrawBalance();
            }
            else if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                SoundManager.Instance.PlayLooseSound();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }

            if (ApiHandler.Instance.isPrinterEnabled == true)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();

                UIManager.Instance.SetButtonInteractable(true);
            }

            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime();
            isSpinning = false;
        }
    }
}
