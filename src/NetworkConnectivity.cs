/*
 * Keeps one persistent instance that checks reachability every second. When there is no connection
 * and the Login scene is not active, it loads Login and then writes a message. The message box is
 * assigned from outside, for example by NetworkConnectivityBinder.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkConnectivity : MonoBehaviour
{
    public static NetworkConnectivity Instance { get; private set; }

    public TextMeshProUGUI m_MessageBox;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject); // destroy duplicate if exists
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        StartCoroutine(CheckInternetRoutine());
    }

    public bool IsInternetAvailable()
    {
        // Basic check: does device have connection?
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    IEnumerator CheckInternetRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            // If no internet
            if (!IsInternetAvailable())
            {
                // The scene-name check stops Login from being reloaded every second while the
                // player is offline there.
                if (SceneManager.GetActiveScene().name != "Login")
                {
                    SceneManager.LoadScene("Login");
                    // Invoke runs on this persistent object, so it survives the scene change. The
                    // 0.2-second delay lets Login load first.
                    Invoke("ShowMessage", 0.2f);
                }
            }
        }
    }

    public void ShowMessage()
    {
        m_MessageBox.text = "No Internet Connection!";
    }
}
