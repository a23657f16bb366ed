/*
 * Shows or hides a target GameObject according to an integer stored under "remoteButtonState" in
 * the Firebase Realtime Database. Start hides the object, awaits the dependency check, and only
 * then subscribes to value changes. A failed check, a listener error or a missing key each leave
 * the object hidden.
 */
using UnityEngine;
using Firebase;
using Firebase.Database;

public class FirebaseController : MonoBehaviour
{
    [Header("Assign the GameObject to control")]
    public GameObject targetObject;

    private bool firebaseReady = false;

    async void Start()
    {
        // Make sure object is OFF until Firebase loads
        SafeDisable();

        // Start is async void, so Unity does not wait for it. The object stays hidden until the
        // check completes.
        await InitializeFirebase();

        if (firebaseReady)
        {
            StartListening();
        }
        else
        {
            Debug.LogError("❌ Firebase not ready! Defaulting object to inactive.");
            SafeDisable();
        }
    }

    private async System.Threading.Tasks.Task InitializeFirebase()
    {
        Debug.Log("Checking Firebase dependencies...");

        var status = await Firebase.FirebaseApp.CheckAndFixDependenciesAsync();

        if (status == Firebase.DependencyStatus.Available)
        {
            firebaseReady = true;
        }
        else
        {
            firebaseReady = false;
        }
    }

    private void StartListening()
    {
        Debug.Log("📡 Listening to Firebase...");

        // Firebase raises ValueChanged with the current value when subscribing and again on every
        // later change.
        FirebaseDatabase.DefaultInstance
            .GetReference("remoteButtonState")
            .ValueChanged += OnRemoteValueChanged;
    }

    private void OnRemoteValueChanged(object sender, ValueChangedEventArgs args)
    {
        // Error receiving data
        if (args.DatabaseError != null)
        {
            Debug.LogError("❌ Firebase listener error: " + args.DatabaseError.Message);
            SafeDisable();
            return;
        }

        // Missing key → default OFF
        if (!args.Snapshot.Exists)
        {
            Debug.LogWarning("⚠ remoteButtonState key missing! Setting default OFF");
            SafeDisable();
            return;
        }

        // Read value
        int val = int.Parse(args.Snapshot.Value.ToString());
        // Any value other than 0, such as 1 or 2, hides the object.
        bool activeState = (val == 0); // 0 -> ON, 1 -> OFF

        Debug.Log($"📡 remoteButtonState changed: {val} → SetActive({activeState})");

        if (targetObject != null)
        {
            targetObject.SetActive(activeState);
        }
    }

    private void SafeDisable()
    {
        // Null check so a missing object in the scene causes no error
        if (targetObject != null)
        {
            targetObject.SetActive(false);
        }
    }
}
