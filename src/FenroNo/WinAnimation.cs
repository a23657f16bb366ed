/*
 * Runs the wheel as a highlight that steps through items, showing one at a time, and stops next to
 * StopIndex before settling the round. StartBetAnimation locks the bet controls through UIManager
 * and starts AnimateItems. AnimateItems reads StopIndex halfway through and shortens the remaining
 * steps so the run ends beside it. Win then stops the wheel sound, plays a win or loss sound,
 * clears or returns bets through BetManager, asks ApiHandler for fresh draw data, and lets
 * UIManager refresh the win amount. targetIndex is the state shared with GetWinNumber and
 * StopBlinking.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FenroNo
{
    public class WinAnimation : MonoBehaviour
    {
        public GameObject[] items;
        public float delay = 0.2f;
        /// <summary>
        /// Full passes over items planned for a spin; loop times items.Length is the step count
        /// before it is cut down halfway.
        /// </summary>
        private int loop = 8;
        private int targetIndex; // Target index for the animation
        public Button StartButton;
        /// <summary>
        /// Read once, at the halfway step of AnimateItems, so any value set before then decides
        /// where the spin stops.
        /// </summary>
        public int StopIndex;
        Coroutine animCoroutine;
        Coroutine blinkCoroutine;
        Coroutine blinkCoroutine2;

        private void Start()
        {
            StartButton.onClick.AddListener(() =>
            {
                StartBetAnimation();
            });

            // All items start hidden, so nothing is highlighted before the first spin.
            foreach (GameObject item in items)
            {
                if (item != null)
                {
                    item.SetActive(false);
                }
            }
        }

        public void ClearAllData()
        {
            foreach (GameObject item in items)
            {
                if (item != null)
                {
                    item.SetActive(false);
                }
            }
        }

        public void StartBetAnimation()
        {
            // The bet controls lock through UIManager as soon as a spin is requested.
            UIManager.Instance.SetButtonInteractable(false);
            SoundManager.Instance.PlayWheelRotateSound();

            if (items.Length == 0 || loop <= 0)
            {
                Debug.LogWarning("Invalid configuration.");
                return;
            }

            // A new request stops the running spin, so only one coroutine steps the items.
            if (animCoroutine != null)
                StopCoroutine(animCoroutine);

            animCoroutine = StartCoroutine(AnimateItems());
        }
        private IEnumerator AnimateItems()
        {
            int currentIndex = 0;
            bool halfDonePrinted = false;
            int totalCycles = loop * items.Length;

            for (int i = 0; i < totalCycles; i++)
            {
                // Each step shows one item, waits delay seconds, then moves to the next index,
                // wrapping to 0.
                ShowItem(currentIndex);
                yield return new WaitForSeconds(delay);

                currentIndex = (currentIndex + 1) % items.Length;

                // Halfway stop target selection
                if (!halfDonePrinted && i >= totalCycles / 2)
                {
                    Debug.Log("Half done");
                    targetIndex = StopIndex;
                    print("...Fetched Target Index: " + targetIndex);

                    // Example with 12 items and loop 8: the plan is 96 steps. At i = 48
                    // currentIndex is 1, and with StopIndex 5 stepsToTarget is 4, so totalCycles
                    // becomes 53. Steps 49 to 52 then show items 1 to 4, and the spin ends with
                    // item 4 lit.
                    int stepsToTarget = (targetIndex - currentIndex + items.Length) % items.Length;
                    totalCycles = i + stepsToTarget + 1;
                    halfDonePrinted = true;
                }
            }
            Debug.Log("Animation complete at index: " + targetIndex);

            // Any earlier alpha blink is stopped so the newly selected item fades alone.
            if (blinkCoroutine2 != null)
                StopCoroutine(blinkCoroutine2);
            // Both blinks act on the item shown last, items[targetIndex-1]. A targetIndex of 0 makes
            // this index -1.
            blinkCoroutine2 = StartCoroutine(AlphaBlink(items[targetIndex-1]));
            // Win settles the round right after the highlight stops.
            Win();
            // Start blinking the selected item
            CanvasGroup canvas = items[targetIndex-1].GetComponent<CanvasGroup>();
            if (canvas != null)
            {
                blinkCoroutine = StartCoroutine(BlinkItem(canvas));
            }
        }

        /// <summary>
        /// Hides every item, then shows the requested one; an index out of range leaves all of them
        /// hidden.
        /// </summary>
        private void ShowItem(int index)
        {
            for (int i = 0; i < items.Length; i++)
                items[i].SetActive(false);

            if (index >= 0 && index < items.Length)
                items[index].SetActive(true);
        }

        /// <summary>
        /// Switches the group's alpha between 1 and 0.2 every 0.3 s until StopBlinking stops it.
        /// </summary>
        private IEnumerator BlinkItem(CanvasGroup canvas)
        {
            while (true)
            {
                canvas.alpha = 1f;
                yield return new WaitForSeconds(0.3f);
                canvas.alpha = 0.2f;
                yield return new WaitForSeconds(0.3f);
            }
        }
        /// <summary>
        /// Stops the CanvasGroup blink, then resets alpha to 1 and hides items[targetIndex].
        /// </summary>
        public void StopBlinking()
        {
            if (blinkCoroutine != null)
            {
                StopCoroutine(blinkCoroutine);
                blinkCoroutine = null;
            }

            // Reset the target image's alpha to fully visible
            if (targetIndex >= 0 && targetIndex < items.Length)
            {
                GameObject targetObject = items[targetIndex];
                CanvasGroup canvas = targetObject.GetComponent<CanvasGroup>();
                if (canvas != null)
                    canvas.alpha = 1f;

                targetObject.SetActive(false);
            }
        }
        /// <summary>
        /// Returns the StopIndex value captured at the halfway point, or 0 before any spin gets
        /// that far.
        /// </summary>
        public int GetWinNumber()
        {
            return targetIndex;
        }
        /// <summary>
        /// Fades the image's alpha from 1 down to 0.3 and back at one unit per second of frame
        /// time, about 0.7 s each way, keeping its colour. It runs until stopped and ends at once
        /// if the object has no Image.
        /// </summary>
        private IEnumerator AlphaBlink(GameObject obj)
        {
            Image img = obj.GetComponent<Image>();
            if (img == null)
            {
                Debug.LogWarning("AlphaBlink: No Image component found on " + obj.name);
                yield break;
            }

            Color baseColor = img.color;
            float alpha = 1f;
            bool fadeOut = true;

            while (true)
            {
                if (fadeOut)
                {
                    alpha -= Time.deltaTime;
                    if (alpha <= 0.3f)
                    {
                        alpha = 0.3f;
                        fadeOut = false;
                    }
                }
                else
                {
                    alpha += Time.deltaTime;
                    if (alpha >= 1f)
                    {
                        alpha = 1f;
                        fadeOut = true;
                    }
                }

                baseColor.a = alpha;
                img.color = baseColor;

                yield return null;
            }
        }

        /// <summary>
        /// Settles the outcome first, then asks ApiHandler for the timer, the last results and the
        /// next draw time; SetTotalWinAmountValue decides whether the bet controls reopen.
        /// </summary>
        public void Win()
        {
            SoundManager.Instance.StopWheelRotateSound();
            // A positive win plays the win sound and, without a printer, raises the take popup.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.BraleTraSound();
                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
                {
                    UIManager.Instance.m_TakeWinPopUp.SetActive(true);
                }
                ApiHandler.Instance.FetchDrawBalance();
            }
            else if (BetManager.Instance.GetTotalBetAmount()>0)
            {
                // A loss with bets on the table drops them without returning coins.
                SoundManager.Instance.PlayLooseSound();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            // Printer mode returns all bets and reopens the controls whatever the result.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }
            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            // In take-button mode this call keeps the controls locked while a win waits, or
            // reopens them when there is none.
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime();
        }
    }
}
