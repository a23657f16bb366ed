/*
 * Cycles up to three UI Images through their own sprite lists at a shared interval. Each image
 * runs in its own coroutine, which starts on enable and stops on disable. An image with no sprites
 * or no target is left untouched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuAnim : MonoBehaviour
{
    public List<Sprite> sprites1 = new List<Sprite>();
    public List<Sprite> sprites2 = new List<Sprite>();
    public List<Sprite> sprites3 = new List<Sprite>();

    [Header("Target Image 1")]
    public Image targetImage1;
    [Header("Target Image 2")]
    public Image targetImage2;
    [Header("Target Image 3")]
    public Image targetImage3;

    public float interval = 0.2f; // Seconds between sprite changes

    /// <summary>
    /// These handles let OnDisable stop each loop. Enabling again starts new loops from the first
    /// sprite.
    /// </summary>
    private Coroutine anim1, anim2, anim3;

    void OnEnable()
    {
        // Start animations for each image that has sprites
        if (sprites1.Count > 0 && targetImage1 != null)
            anim1 = StartCoroutine(AnimateSprites(targetImage1, sprites1));

        if (sprites2.Count > 0 && targetImage2 != null)
            anim2 = StartCoroutine(AnimateSprites(targetImage2, sprites2));

        if (sprites3.Count > 0 && targetImage3 != null)
            anim3 = StartCoroutine(AnimateSprites(targetImage3, sprites3));
    }

    void OnDisable()
    {
        // Stop all coroutines
        if (anim1 != null) StopCoroutine(anim1);
        if (anim2 != null) StopCoroutine(anim2);
        if (anim3 != null) StopCoroutine(anim3);
    }

    private IEnumerator AnimateSprites(Image target, List<Sprite> sprites)
    {
        int currentIndex = 0;

        while (true)
        {
            target.sprite = sprites[currentIndex];
            // With three sprites the index runs 0, 1, 2, 0 and so on.
            currentIndex = (currentIndex + 1) % sprites.Count;

            // interval is read on every pass, so a change takes effect at the next wait.
            yield return new WaitForSeconds(interval);
        }
    }
}
