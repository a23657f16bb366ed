/*
 * Animates a "Draw Closed" label by cycling one to maxDots trailing dots every speed seconds while
 * the component is enabled. Enabling starts the coroutine and disabling stops it; StartLoading
 * stops any running loop first, so only one loop ever writes the text.
 */
using UnityEngine;
using TMPro;
using System.Collections;

namespace BraleTra
{
    public class Loading : MonoBehaviour
    {
        [Header("UI Reference")]
        public TextMeshProUGUI loadingText;
        [Header("Animation Settings")]
        public float speed = 0.5f;
        public int maxDots = 3;

        private string baseText = "Draw Closed";
        private Coroutine loadingCoroutine;

        void OnEnable()
        {
            StartLoading();
        }

        void OnDisable()
        {
            StopLoading();
        }

        /// <summary>
        /// Starts the loading animation.
        /// </summary>
        public void StartLoading()
        {
            StopLoading();
            loadingCoroutine = StartCoroutine(AnimateLoading());
        }

        /// <summary>
        /// Stops the loading animation.
        /// </summary>
        public void StopLoading()
        {
            if (loadingCoroutine != null)
            {
                StopCoroutine(loadingCoroutine);
                loadingCoroutine = null;
            }
        }

        private IEnumerator AnimateLoading()
        {
            int dotCount = 0;
            while (true)
            {
                // With maxDots 3 the text cycles through ".", "..", "..." and back to "."; a
                // maxDots below 1 leaves it at one dot.
                dotCount++;
                if (dotCount > maxDots) dotCount = 1;
                loadingText.text = baseText + new string('.', dotCount);
                yield return new WaitForSeconds(speed);
            }
        }
    }
}
