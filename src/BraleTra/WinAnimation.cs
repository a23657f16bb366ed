/*
 * Cycles a UI Image through a list of sprites as a spinning-wheel effect, lands on a chosen index,
 * and then settles the round. StartWinAnimation checks its inputs and starts the AnimateSprites
 * coroutine. The coroutine runs fullRounds complete passes, then one partial pass from index 0 to
 * targetNumber that slows down at the end. It then calls OnAnimationComplete, which calls Win. Win
 * shows the booster multiplier and, through the shared SoundManager, ApiHandler, BetManager and
 * UIManager singletons, plays the result sound and handles the bets. The isAnimating flag blocks
 * overlapping runs, and StopAnimation and ResetAnimation cancel the running coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace BraleTra
{
    public class WinAnimation : MonoBehaviour
    {
        public Image targetImage; // Image component to display sprites
        public List<Sprite> sprites = new List<Sprite>(); // List of sprites to animate through
        /// <summary>
        /// This is a zero-based index into sprites, while SetInitialResult takes a one-based value.
        /// </summary>
        public int targetNumber = 5; // The sprite index to stop at (win result)
        public float changeSpeed = 0.1f; // Time between sprite changes
        public float m_BossterValue;
        public TextMeshProUGUI m_BossterText;

        [Header("Round Settings")]
        [Tooltip("Number of full rounds before stopping at target")]
        public int fullRounds = 4;

        private int currentSpriteIndex = 0;
        /// <summary>
        /// Set when the coroutine starts and cleared at its end or by StopAnimation, so a second
        /// StartWinAnimation call returns early while a spin is running.
        /// </summary>
        private bool isAnimating = false;
        private Coroutine animationCoroutine;

        void Start()
        {
            m_BossterText.text = "";
            // Validate components
            if (targetImage == null)
            {
                Debug.LogWarning("WinAnimation: Target Image is not assigned!");
            }

            if (sprites.Count == 0)
            {
                Debug.LogWarning("WinAnimation: No sprites assigned to the list!");
            }
        }
        public void StartWinAnimation()
        {
            // The rotate sound starts and the booster text is cleared before any of the checks
            // below, so a call that returns early has still done both.
            SoundManager.Instance.PlayWheelRotateSound();
            m_BossterText.text = "";
            // Don't start if already animating
            if (isAnimating)
            {
                Debug.Log("Animation already in progress!");
                return;
            }

            // Validate
            if (sprites.Count == 0)
            {
                Debug.LogError("No sprites to animate!");
                return;
            }

            if (targetImage == null)
            {
                Debug.LogError("Target Image is not assigned!");
                return;
            }

            // Validate target number
            if (targetNumber < 0 || targetNumber >= sprites.Count)
            {
                Debug.LogWarning($"Target number {targetNumber} is out of range. Clamping to valid range (0-{sprites.Count - 1})");
                // The clamped value is stored back in the field, so with 10 sprites a target of 12
                // becomes 9 for this spin and for later ones.
                targetNumber = Mathf.Clamp(targetNumber, 0, sprites.Count - 1);
            }
            animationCoroutine = StartCoroutine(AnimateSprites());
        }
        IEnumerator AnimateSprites()
        {
            isAnimating = true;
            currentSpriteIndex = 0;

            // The count is read once here, so the loops below use the list size from the moment
            // the spin started.
            int totalSprites = sprites.Count;
            int currentRound = 0;

            // Rotate through all sprites for specified full rounds
            Debug.Log($"Starting animation - {fullRounds} full rounds, then stopping at index {targetNumber}");

            while (currentRound < fullRounds)
            {
                for (int i = 0; i < totalSprites; i++)
                {
                    currentSpriteIndex = i;
                    targetImage.sprite = sprites[currentSpriteIndex];
                    // Each step waits changeSpeed seconds, so 10 sprites over 4 rounds at 0.1 give
                    // 40 steps, or about 4 seconds, before the final pass.
                    yield return new WaitForSeconds(changeSpeed);
                }
                currentRound++;
                Debug.Log($"Completed round {currentRound} of {fullRounds}");
            }

            // Continue rotating until we reach the target number
            Debug.Log($"Final round - stopping at target index {targetNumber}");

            // The bound is inclusive, so the last sprite shown is sprites[targetNumber].
            for (int i = 0; i <= targetNumber; i++)
            {
                currentSpriteIndex = i;
                targetImage.sprite = sprites[currentSpriteIndex];

                // Slow down near the end for dramatic effect
                float speedMultiplier = 1f;
                // With targetNumber 5, steps 3, 4 and 5 wait 1.5, 2.0 and 2.5 times changeSpeed,
                // and earlier steps wait 1 times. Targets of 0 to 2 get no slowdown.
                if (i >= targetNumber - 2 && targetNumber > 2)
                {
                    // Gradually slow down for the last sprites
                    speedMultiplier = 1.5f + ((i - (targetNumber - 2)) * 0.5f);
                }

                yield return new WaitForSeconds(changeSpeed * speedMultiplier);
            }

            Debug.Log($"Animation complete! Stopped at sprite index {targetNumber}");

            // The flag is cleared before the completion callback, so code reached from Win can
            // start a new spin.
            isAnimating = false;
            OnAnimationComplete();
        }

        // Override this for custom behaviors after animation
        protected virtual void OnAnimationComplete()
        {
            Debug.Log($"Win Animation Complete! Final sprite: {sprites[targetNumber].name}");
            Win();
        }

        // Method to set the displayed result from an external source
        public void SetInitialResult(int resultIndex)
        {
            Debug.Log("Result Initial Set: " + resultIndex);
            // Converts a one-based result to a list index, so 1 shows sprites[0]. This only
            // changes the displayed sprite and does not set targetNumber.
            int index = resultIndex - 1;
            if (index >= 0 && index < sprites.Count)
            {
                targetImage.sprite = sprites[index];
                currentSpriteIndex = index;
            }
            else
            {
                Debug.LogWarning($"Invalid result index: {resultIndex}");
            }
        }

        // Method to stop animation if needed
        public void StopAnimation()
        {
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
            }
            // The flag is cleared even when no coroutine handle was held.
            isAnimating = false;
        }

        // Method to reset
        public void ResetAnimation()
        {
            StopAnimation();
            // Shows the first sprite again but leaves targetNumber unchanged.
            currentSpriteIndex = 0;
            if (targetImage != null && sprites.Count > 0)
            {
                targetImage.sprite = sprites[0];
            }
        }

        // Method to change target number during runtime
        public void SetTargetNumber(int newTarget)
        {
            // Unlike StartWinAnimation, which clamps, an out-of-range value is rejected here and
            // the previous target is kept.
            if (newTarget >= 0 && newTarget < sprites.Count)
            {
                targetNumber = newTarget;
            }
            else
            {
                Debug.LogWarning($"Invalid target number: {newTarget}. Must be between 0 and {sprites.Count - 1}");
            }
        }

        public void Win()
        {

            // The multiplier is shown only when it is above 1; for example 2 gives "2x", and 1 or
            // less clears the text.
            if (m_BossterValue > 1)
            {
                m_BossterText.text = m_BossterValue.ToString() + "x";
            }
            else
                m_BossterText.text = "";

            SoundManager.Instance.StopWheelRotateSound();
            // If there is a win amount, this is the win path; otherwise the loss path runs only
            // when bets were placed, and with neither a win nor a bet, no result sound plays.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.BraleTraSound();
                // The take-win popup is shown only when the printer is disabled.
                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
                    UIManager.Instance.m_TakeWinPopUp.SetActive(true);

                ApiHandler.Instance.FetchDrawBalance();
            }
            else if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                SoundManager.Instance.PlayLooseSound();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }

            // When the printer is enabled, bets are cleared with coins returned and the buttons
            // are re-enabled, whichever result branch ran above.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }

            // The timer, the last draw results and the total win display are refreshed after every
            // spin.
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
        }
    }
}
