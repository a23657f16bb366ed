using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    [Header("Scale Object")]
    [SerializeField] private List<GameObject> objectsToScale;
    [SerializeField] private float scaleDuration = 1f;
    [SerializeField] private float delayBetweenObjects = 0.1f;

    private bool hasScaled = false;

    void Start()
    {
        ObjectScale();
    }

    public void ObjectScale()
    {
        // The guard keeps a second call, such as an external one, from building another sequence
        // and scheduling a second scene load.
        if (hasScaled) return; // Run only once
        hasScaled = true;

        // Create a sequence so all scale animations play staggered
        Sequence seq = DOTween.Sequence();

        for (int i = 0; i < objectsToScale.Count; i++)
        {
            GameObject obj = objectsToScale[i];
            if (obj != null)
            {
                //  Reset scale before animating
                obj.transform.localScale = Vector3.zero;

                // Add object's scale tween to the sequence
                seq.Insert(i * delayBetweenObjects, // optional spacing between each
                    obj.transform.DOScale(1.1f, scaleDuration * 0.7f) // bounce up
                        .SetEase(Ease.OutQuad)
                        .OnComplete(() =>
                        {
                            // small settle scale down
                            obj.transform.DOScale(1f, scaleDuration * 0.3f)
                                .SetEase(Ease.InOutQuad);
                        })
                );
            }
        }

        // After all animations complete → load login scene
        seq.OnComplete(() =>
        {
            StartCoroutine(LoadLoginScene());
        });
    }

    private IEnumerator LoadLoginScene()
    {
        // Counting the DOTween delay, Login loads about 0.8s after the sequence ends.
        yield return new WaitForSeconds(0.5f);
        DOVirtual.DelayedCall(0.3f, () =>
        {
            SceneManager.LoadScene("Login");
        });
    }
}
