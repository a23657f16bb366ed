/*
 * Cycles the sprites on targetImage and appends one to three dots to loadingText on two
 * independent timers. Both timers restart each time the object is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingAnimation : MonoBehaviour
{
    [SerializeField] private Image targetImage;
    [SerializeField] private List<Sprite> sprites;
    [SerializeField] private float frameInterval = 0.3f; // Time between sprite changes
    [SerializeField] private string loadingLabel = "Loading";
    [SerializeField] private float dotInterval = 0.3f;    // Time between dot updates

    [SerializeField] private TMP_Text loadingText;

    private int currentIndex = 0;
    private int dotCount = 0;
    private Coroutine spriteCoroutine;
    private Coroutine dotCoroutine;

    void OnEnable()
    {
        RestartAnimations();
    }

    /// <summary>
    /// Unity stops a component's coroutines when its object is disabled, so OnEnable starts them
    /// again. Stopping the old handles first keeps two loops from running at once.
    /// </summary>
    private void RestartAnimations()
    {
        if (spriteCoroutine != null)
            StopCoroutine(spriteCoroutine);

        if (dotCoroutine != null)
            StopCoroutine(dotCoroutine);

        spriteCoroutine = StartCoroutine(AnimateSprites());
        dotCoroutine = StartCoroutine(AnimateDots());
    }

    private IEnumerator AnimateSprites()
    {
        while (true)
        {
            yield return new WaitForSeconds(frameInterval);
            // A missing reference skips that tick but keeps the loop waiting, so assigning it
            // later resumes the animation.
            if (targetImage == null || sprites == null || sprites.Count == 0) continue;
            // The index advances before use, so from a fresh start the first sprite shown is index
            // 1; it wraps to 0 after the last.
            currentIndex = (currentIndex + 1) % sprites.Count;
            targetImage.sprite = sprites[currentIndex];
        }
    }

    private IEnumerator AnimateDots()
    {
        while (true)
        {
            yield return new WaitForSeconds(dotInterval);
            if (loadingText == null) continue;
            // Cycles 1, 2, 3, 1: from 0 this gives 1, and from 3 it gives (3 % 3) + 1 = 1.
            dotCount = (dotCount % 3) + 1;
            loadingText.text = loadingLabel + new string('.', dotCount);
        }
    }
}
