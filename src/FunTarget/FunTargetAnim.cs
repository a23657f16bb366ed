using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace FunTarget
{
    public class FunTargetAnim : MonoBehaviour
    {
        public Image CenterBall;
        public Sprite[] CenterBallSprites;
        Coroutine middleSpriteChangeCoroutine;
        bool isMiddleAnimating = false;
        bool requestStop = false;

        // Specify which indices should be considered "stop points" for the animation
        // For example, to stop when sprite index is 0 or 3, you would use new int[] { 0, 3 }
        float middleChangeInterval = 0.05f; // Time in seconds between sprite changes
        /// <summary>
        /// Empty means a stop request never ends the loop, so a stop index must be set before
        /// StopMiddleAnimation.
        /// </summary>
        int[] validStopIndices = new int[] {}; // Default: no stop points

        // Method to set specific indices where animation should be allowed to stop
        public void SetValidStopIndices(int[] indices)
        {
            validStopIndices = indices;
        }

        public void StartMiddleAnimation()
        {
            // The guard stops a second coroutine from starting and skips an empty sprite array,
            // which would divide by zero in the modulo.
            if (!isMiddleAnimating && CenterBallSprites.Length > 0)
            {
                isMiddleAnimating = true;
                requestStop = false;
                middleSpriteChangeCoroutine = StartCoroutine(ChangeSpriteContinuously());
            }
        }
        public void StopMiddleAnimation()
        {
            if (isMiddleAnimating)
            {
                float preStopDelay = 0.5f;
                // Stop is requested after a short delay so the ball keeps spinning a little before
                // it can land.
                Invoke("StopSet", preStopDelay);
            }
        }

        void StopSet()
        {
            requestStop = true;
        }

        private IEnumerator ChangeSpriteContinuously()
        {
            int index = 0;

            while (isMiddleAnimating)
            {
                CenterBall.sprite = CenterBallSprites[index];

                // Check if we should stop at this index
                if (requestStop && IsValidStopIndex(index))
                {
                    isMiddleAnimating = false;
                    // Stop indices reset after each stop, so every spin needs them set again.
                    validStopIndices = new int[] { }; // Reset to default
                    yield break;
                }

                // Wraps around, e.g. with 8 sprites index 7 goes to 0.
                index = (index + 1) % CenterBallSprites.Length;
                yield return new WaitForSeconds(middleChangeInterval);
            }
        }

        // Helper method to check if current index is in the valid stop indices array
        private bool IsValidStopIndex(int index)
        {
            foreach (int validIndex in validStopIndices)
            {
                if (index == validIndex)
                    return true;
            }
            return false;
        }

        // Method to quickly set to stop only at index 0
        public void EnableZeroStopOnly()
        {
            validStopIndices = new int[] { 0 };
        }

        // Method to directly set the CenterBall image by index
        public void SetImageDirectlyByIndex(int index)
        {
            if (CenterBallSprites != null && index >= 0 && index < CenterBallSprites.Length)
            {
                CenterBall.sprite = CenterBallSprites[index];
                Debug.Log($"🎯 Set CenterBall sprite directly to index: {index}");
            }
            else
            {
                Debug.LogWarning($"❌ Invalid sprite index: {index}. Available sprites: {CenterBallSprites?.Length}");
            }
        }
    }
}
