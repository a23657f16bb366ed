/*
 * Loops a background Image through a frame array, moving one frame every frameDelay seconds from
 * Start onward for as long as the object is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RallaVanLogoAnim : MonoBehaviour
{
    [Header("Background Animation")]
    public Image m_BackgroundAnim;
    public Sprite[] m_BackgroundFrames;
    public float frameDelay = 0.05f;

    private int currentIndexFrame;
    private Coroutine cycleBackgroundAnimRoutine;

    void Start()
    {
        // With no image or an empty array, the loop never starts, so the modulo below never
        // divides by zero.
        if (m_BackgroundAnim != null && m_BackgroundFrames.Length > 0)
        {
            cycleBackgroundAnimRoutine = StartCoroutine(CycleBackgroundSprites());
        }
    }

    private IEnumerator CycleBackgroundSprites()
    {
        while (true)
        {
            m_BackgroundAnim.sprite = m_BackgroundFrames[currentIndexFrame];
            // With four frames the index runs 0, 1, 2, 3, 0.
            currentIndexFrame = (currentIndexFrame + 1) % m_BackgroundFrames.Length;
            yield return new WaitForSeconds(frameDelay);
        }
    }
}
