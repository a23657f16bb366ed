/*
 * Cycles a UI Image through a list of sprites on a fixed delay while the component is enabled.
 * Enabling restarts the cycle from the first sprite in a coroutine, and disabling stops it, so the
 * loop runs only while the object is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VALNEVAN
{
    public class FireWorkAnim : MonoBehaviour
    {
        [Header("Image")]
        [SerializeField] private Image targetImage;

        [Header("Sprites")]
        [SerializeField] private List<Sprite> sprites = new List<Sprite>();

        [Header("Animation Settings")]
        [SerializeField] private float changeInterval = 1f;

        private int currentIndex = 0;
        private Coroutine animationCoroutine;

        private void OnEnable()
        {
            currentIndex = 0;
            StartAnimation();
        }

        private void OnDisable()
        {
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
            }
        }

        private void StartAnimation()
        {
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
            }
            animationCoroutine = StartCoroutine(AnimateSprites());
        }

        private IEnumerator AnimateSprites()
        {
            // With no image or no sprites the coroutine ends at once and the image keeps whatever
            // sprite it already had.
            if (targetImage == null || sprites.Count == 0)
                yield break;

            while (true)
            {
                targetImage.sprite = sprites[currentIndex];
                currentIndex++;

                // Wraps back to the start, so with three sprites the shown order is 0, 1, 2, 0, 1
                // and so on.
                if (currentIndex >= sprites.Count)
                {
                    currentIndex = 0;
                }

                yield return new WaitForSeconds(changeInterval);
            }
        }
    }
}
