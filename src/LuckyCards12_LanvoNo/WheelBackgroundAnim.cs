/*
 * Cycles an Image through a list of sprites at a fixed interval while the component is enabled,
 * and stops when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace LuckyCards12_LanvoNo
{
    public class WheelBackgroundAnim : MonoBehaviour
    {
        public Image targetImage; // Assign in Inspector
        public List<Sprite> sprites = new List<Sprite>();
        public float interval = 0.2f;

        /// <summary>
        /// Kept across disable, so on re-enable the animation resumes where it stopped.
        /// </summary>
        private int currentIndex = 0;

        void OnEnable()
        {
            // Nothing animates if the list is empty or no image is assigned.
            if (sprites.Count > 0 && targetImage != null)
            {
                StartCoroutine(AnimateSprites());
            }
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator AnimateSprites()
        {
            while (true)
            {
                targetImage.sprite = sprites[currentIndex];
                // Wraps back to zero after the last sprite.
                currentIndex = (currentIndex + 1) % sprites.Count;
                yield return new WaitForSeconds(interval);
            }
        }
    }
}
