/*
 * Briefly lights a glow object for whichever button is clicked, pairing buttons and glows by array
 * index; all glows start hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ButtonHighlight : MonoBehaviour
{
    public Button[] buttons;
    public GameObject[] glows;

    void Start()
    {
        foreach (var glow in glows)
        {
            if (glow != null)
                glow.SetActive(false);
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            int index = i; // Capture local index

            buttons[i].onClick.AddListener(() =>
                OnButtonClicked(index));
                
        }
    }

    void OnButtonClicked(int index)
    {
        StartCoroutine(GlowTemporarily(index));
    }

    /// <summary>
    /// Hiding every glow first means only the latest click shows; glows must be at least as long as
    /// buttons, since the index is used unchecked.
    /// </summary>
    IEnumerator GlowTemporarily(int index)
    {
        // Hide all glows first
        for (int i = 0; i < glows.Length; i++)
        {
            if (glows[i] != null)
                glows[i].SetActive(false);
        }

        // Activate only clicked glow
        if (glows[index] != null)
            glows[index].SetActive(true);


        yield return new WaitForSeconds(0.1f);

        // Hide after flash
       if (glows[index] != null)
            glows[index].SetActive(false);
    }
}
