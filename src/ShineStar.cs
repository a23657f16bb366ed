/*
 * Twinkles each star by tweening its CanvasGroup alpha between minAlpha and maxAlpha with DOTween.
 * Stars alternate their starting phase so neighbours are out of step.
 */
using UnityEngine;
using DG.Tweening;

public class ShineStar : MonoBehaviour
{
    public GameObject[] stars; // Star GameObjects with Image components
    public float minAlpha = 0.2f;
    public float maxAlpha = 1f;
    public float duration = 0.8f;

    void Start()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            GameObject star = stars[i];
            CanvasGroup cg = star.GetComponent<CanvasGroup>();
            if (cg == null)
            {
                cg = star.AddComponent<CanvasGroup>();
            }

            // Even-indexed stars start bright and fade out; odd-indexed ones start dim and fade
            // in.
            bool fadingOut = (i % 2 == 0); // Even = start high, odd = start low
            cg.alpha = fadingOut ? maxAlpha : minAlpha;

            AnimateStar(cg, fadingOut);
        }
    }

    void AnimateStar(CanvasGroup cg, bool fadingOut)
    {
        float targetAlpha = fadingOut ? minAlpha : maxAlpha;

        // Each finished fade starts the next one in the opposite direction, so the loop runs for
        // as long as the tweens complete.
        cg.DOFade(targetAlpha, duration)
          .SetEase(Ease.InOutSine)
          .OnComplete(() =>
          {
              AnimateStar(cg, !fadingOut); // Toggle and repeat
          });
    }
}
