/*
 * Makes a set of stars twinkle by fading each one's CanvasGroup alpha back and forth between
 * minAlpha and maxAlpha with DOTween.
 */
using UnityEngine;
using DG.Tweening;

namespace AlleLio { 
public class ShineStar : MonoBehaviour
{
    public GameObject[] stars;
    public float minAlpha = 0.2f;
    public float maxAlpha = 1f;
    public float duration = 0.8f;

    private void Start()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            GameObject star = stars[i];
            CanvasGroup cg = star.GetComponent<CanvasGroup>();
            if (cg == null)
                cg = star.AddComponent<CanvasGroup>();

            // Even-indexed stars start bright and fade out, and odd ones start dim and fade in, so
            // neighbours are always out of step.
            bool starts = i % 2 == 0;
            cg.alpha = starts ? maxAlpha : minAlpha;
            AnimateStar(cg, starts); // true if starting at max
        }
    }

    /// <summary>
    /// Each finished tween starts the opposite one through OnComplete, so the loop never ends; with
    /// the defaults, one full cycle takes 1.6 s.
    /// </summary>
    void AnimateStar(CanvasGroup cg, bool fadingOut)
    {
        float targetAlpha = fadingOut ? minAlpha : maxAlpha;

        cg.DOFade(targetAlpha, duration)
            .SetEase(Ease.InOutSine)
            .OnComplete(() => AnimateStar(cg, !fadingOut));
    }
}
}
