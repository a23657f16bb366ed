/*
 * Starts an external launcher executable found beside the game's data folder. It passes the
 * running game's own executable path and a web URL built from ApiConfig and the stored ids. Start
 * wires the button and builds the URL once, so the URL only reflects ids saved before Start ran. A
 * 3-second cooldown coroutine blocks repeat clicks and greys out the button. DeviceCheck.Instance
 * must exist before any click.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using System.IO;
using System.Collections;

public class ExternalGameLauncher : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private Button launchButton;

    [Header("Launcher EXE")]
    [SerializeField] private string launcherExeName = "app.exe";

    private string CurrentURL;
    private bool isCooldownActive = false;


    void Start()
    {
        if (launchButton != null)
        {
            launchButton.onClick.AddListener(OpenExternalLauncher);
        }

        SetWarliMatkaURL();
    }

    public void OpenExternalLauncher()
    {
        if (isCooldownActive)
        {
            UnityEngine.Debug.Log("Launcher cooldown active...");
            return;
        }

        // The cooldown begins before the mobile and file checks, so even a refused launch locks
        // the button for 3 seconds.
        StartCoroutine(ButtonCooldown());


        if (DeviceCheck.Instance.GetIsMobile())
        {
            UnityEngine.Debug.Log("Mobile device detected. Cannot launch external EXE.");
            return;
        }


        // Application.dataPath is the game's data folder, so "../ExternalApps/app.exe" points to
        // an ExternalApps folder beside it once GetFullPath resolves the "..".
        string launcherPath = Path.Combine(
            Application.dataPath,
            "../ExternalApps/" + launcherExeName
        );

        launcherPath = Path.GetFullPath(launcherPath);

        string unityExe = Process.GetCurrentProcess().MainModule.FileName;

        UnityEngine.Debug.Log("Launcher Path: " + launcherPath);
        UnityEngine.Debug.Log("Unity EXE: " + unityExe);
        UnityEngine.Debug.Log("URL: " + CurrentURL);

        if (File.Exists(launcherPath))
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = launcherPath;

            // Double quotes in the URL become %22 so they cannot end the quoted argument early. A
            // null URL becomes an empty quoted argument.
            string safeUrl = (CurrentURL ?? "").Replace("\"", "%22");
            // Both values are wrapped in quotes so paths containing spaces still arrive as exactly
            // two arguments.
            psi.Arguments = "\"" + unityExe + "\" " + "\"" + safeUrl + "\"";

            Process.Start(psi);
            UnityEngine.Debug.Log("External launcher started!");
        }
        else
        {
            UnityEngine.Debug.LogError("Launcher EXE NOT FOUND!");
        }
    }

    private IEnumerator ButtonCooldown()
    {
        isCooldownActive = true;

        if (launchButton != null)
            launchButton.interactable = false;

        yield return new WaitForSeconds(3f);

        isCooldownActive = false;

        if (launchButton != null)
            launchButton.interactable = true;
    }

    public void SetWarliMatkaURL()
    {
        ApiConfig api = Resources.Load<ApiConfig>("ApiConfig");
        if (api == null)
        {
            UnityEngine.Debug.LogError("ApiConfig not found in Resources");
            return;
        }

        string root = api.baseUrl
            .Replace("https://api.", "https://")
            .Replace("/api", "");

        string adminId = PlayerPrefs.GetString("admin_id");
        string userId = PlayerPrefs.GetString("user_id");


        CurrentURL = $"{root}/mobile.html?userId={userId}&adminId={adminId}&gameId=warlimatka";

        UnityEngine.Debug.Log("Dynamic URL: " + CurrentURL);
    }
}
