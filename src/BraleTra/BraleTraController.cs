using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace BraleTra
{
    public class BraleTraController : MonoBehaviour
    {
        public bool isExe;
        [Header("Scene Names")]
        public string m_MainMenuSceneName = "MainMenu";
        public string dumSceneName = "DusKaDam";

        [Header("UI Buttons")]
        [SerializeField] private Button closeButton;
        [SerializeField] private Button dumGameButton;

        private void Start()
        {
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(OnCloseButtonClicked);
            }

            if (dumGameButton != null)
            {
                dumGameButton.onClick.AddListener(OnDumGameClicked);
            }
        }

        private void OnCloseButtonClicked()
        {
           LoadGameScene(m_MainMenuSceneName);
        }

        private void OnDumGameClicked()
        {
            if (isExe)
            {
                LoadGameScene(dumSceneName);
            }
            else
            {
                string sceneName = SceneManager.GetActiveScene().name;
                Debug.Log("Current Scene: " + sceneName);
                if (sceneName == "BraleTra_T")
                {
                    LoadGameScene("DusKaDam_T");
                }
                if (sceneName == "BraleTra_M")
                {
                    LoadGameScene("DusKaDam_M");
                }
            }
        }

        private void LoadGameScene(string sceneName)
        {
            if (!string.IsNullOrEmpty(sceneName))
            {
                SceneManager.LoadScene(sceneName);
            }
            else
            {
                Debug.LogWarning("Scene name is empty or null!");
            }
        }

        private void OnDestroy()
        {
            if (closeButton != null)
            {
                closeButton.onClick.RemoveListener(OnCloseButtonClicked);
            }

            if (dumGameButton != null)
            {
                dumGameButton.onClick.RemoveListener(OnDumGameClicked);
            }
        }
    }
}
