/*
 * Loads the MainMenu scene when the assigned close button is clicked. With no button assigned,
 * nothing is wired.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestClose : MonoBehaviour
{
    public Button m_CloseButton;

    void Start()
    {

        if (m_CloseButton != null)
        {
            m_CloseButton.onClick.AddListener(() =>
            {
                LoadScene("MainMenu");
            });
        }
    }

    private void LoadScene(string sceneName)
    {
        // Null or empty names are ignored instead of being passed to LoadScene.
        if (!string.IsNullOrEmpty(sceneName))
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
