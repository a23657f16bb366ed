/*
 * Provides three small scene components: a holder for one game result row, a mobile layout tweak
 * that widens two tables, and a navigation controller. The controller wires its close and game
 * buttons in Start and removes those listeners in OnDestroy. The close button loads the main menu
 * scene. The game button loads the second game scene, which it picks from the isExe flag or from
 * the name of the current scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace BraleTra
{
    /// <summary>
    /// Holds references only; it contains no logic of its own.
    /// </summary>
    public class GameResultItem : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI TimeText;
        public Image ResultImage;
        public TMPro.TextMeshProUGUI BoosterText;
    }

    public class MobileUI : MonoBehaviour
    {
        public bool isMobile;
        public GameObject m_LeftTable;
        public GameObject m_RightTable;

        /// <summary>
        /// The stretch runs once at startup and only when isMobile is ticked in the Inspector.
        /// </summary>
        private void Start()
        {
            if (isMobile)
            {
                TableStretch();
            }
        }

        /// <summary>
        /// Sets X to 1.2 and keeps Y and Z, so calling it again leaves the scale unchanged rather
        /// than widening further.
        /// </summary>
        public void TableStretch()
        {
            Vector3 newScaleLeftTable = m_LeftTable.transform.localScale;
            newScaleLeftTable.x = 1.2f; // Set X to a fixed value
            m_LeftTable.transform.localScale = newScaleLeftTable;

            Vector3 newScaleRightTable = m_RightTable.transform.localScale;
            newScaleRightTable.x = 1.2f; // Set X to a fixed value
            m_RightTable.transform.localScale = newScaleRightTable;
        }
    }
    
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

        /// <summary>
        /// With isExe set, the game button loads dumSceneName. Otherwise the scene is picked from
        /// the current scene's name: BraleTra_T leads to DusKaDam_T, BraleTra_M leads to
        /// DusKaDam_M, and any other name loads nothing.
        /// </summary>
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

        /// <summary>
        /// Logs a warning instead of loading when the name is null or empty.
        /// </summary>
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

        /// <summary>
        /// Removes the listeners added in Start, skipping any button that is not assigned.
        /// </summary>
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
