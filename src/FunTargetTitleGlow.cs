/*
 * Pulses an image's alpha from 0 to 1 and back, each half taking fadeDuration seconds. At start it
 * also stretches BetButton horizontally by 1.2 when the screen height is between 900 and 950
 * pixels.
 */
using UnityEngine;
using UnityEngine.UI;

public class FunTargetTitleGlow : MonoBehaviour
{
    public Image targetImage;
    public float fadeDuration = 1f;

    public GameObject BetButton;

    private float timer = 0f;
    private bool fadingIn = true;

    void Start()
    {
        Debug.Log("Screen Resolution: " + Screen.width + "x" + Screen.height);

        if (Screen.height >= 900 && Screen.height <= 950)
        {
            BetButton.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1f, 1f);
        }
    }

    void Update()
    {
        if (targetImage == null) return;

        timer += Time.deltaTime;

        float alpha;

        if (fadingIn)
        {
            alpha = Mathf.Lerp(0f, 1f, timer / fadeDuration);
            // Mathf.Lerp clamps its factor to 1, so an overshooting frame still gives full alpha.
            // The timer then restarts and the direction flips, discarding the overshoot.
            if (timer >= fadeDuration)
            {
                fadingIn = false;
                timer = 0f;
            }
        }
        else
        {
            alpha = Mathf.Lerp(1f, 0f, timer / fadeDuration);
            if (timer >= fadeDuration)
            {
                fadingIn = true;
                timer = 0f;
            }
        }

        Color c = targetImage.color;
        c.a = alpha;
        targetImage.color = c;
    }
}
