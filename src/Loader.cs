using UnityEngine;
using DG.Tweening;

public class Loader : MonoBehaviour
{
    private Tween rotationTween;

    private void OnEnable()
    {
        // Start rotating around Z continuously (clockwise)
        rotationTween = transform
            .DORotate(new Vector3(0, 0, -360f), 1f, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart);
    }

    private void OnDisable()
    {
        // Stop tween when object is disabled
        if (rotationTween != null && rotationTween.IsActive())
        {
            // Killing the tween on disable stops it driving a disabled transform; OnEnable then
            // builds a fresh one.
            rotationTween.Kill();
            rotationTween = null;
        }
    }
}
