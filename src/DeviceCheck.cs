/*
 * Keeps one instance of this component alive across scene loads and reports whether the device
 * counts as mobile. Awake sets the flag to false.
 */
using UnityEngine;

public class DeviceCheck : MonoBehaviour
{
    [Header("Device Info")]
    public bool isMobile;

    // ================= SINGLETON =================
    public static DeviceCheck Instance { get; private set; }

    private void Awake()
    {
        // A later copy destroys its own GameObject, so the first registered instance stays.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        CheckDevice();
    }

    private void CheckDevice()
    {
        isMobile = false;
        Debug.Log("Is Mobile Device: " + isMobile);
    }

    public bool GetIsMobile()
    {
        return isMobile;
    }
}
