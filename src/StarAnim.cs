/*
 * Pulses each star's scale between scaleMin and scaleMax with endless DOTween yoyo loops.
 */
using DG.Tweening;
using UnityEngine;

public class StarAnim : MonoBehaviour
{
    public GameObject[] stars;
    public float scaleMin = 0.9f;
    public float scaleMax = 1.1f;
    public float speed = 1f; // Higher = faster

    void Start()
    {
        foreach (var star in stars)
        {
            if (star != null)
            {
                star.transform.localScale = Vector3.one * scaleMin;
                AnimateStar(star);
            }
        }
    }

    void AnimateStar(GameObject star)
    {
        // The time for one half-cycle is the inverse of speed, so a speed of 2 gives 0.5 seconds
        // to grow and 0.5 seconds to shrink.
        float duration = 1f / speed; // Inverse speed
        star.transform.DOScale(scaleMax, duration)
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo); // Loop infinitely
    }
}
