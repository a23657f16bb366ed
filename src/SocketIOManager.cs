/*
 * Keeps one persistent Socket.IO connection and uses it every second to check that the logged-in
 * user is still bound to this device. Awake sets up the singleton and derives serverUrl from
 * ApiConfig, and Start connects. Once connected, a coroutine emits checkStatus each second. Each
 * statusResponse compares the server's device ID with this device's; on a mismatch it stores a
 * flag in PlayerPrefs and opens a login scene. Connect and status callbacks are queued onto
 * Unity's main thread before touching Unity objects. Pausing the app drops the socket and resuming
 * builds a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SocketIOClient;
using System.Security.AccessControl;
using SocketIOClient.Newtonsoft.Json;
using Newtonsoft.Json;
using PimDeWitte.UnityMainThreadDispatcher;

public class SocketIOManager : MonoBehaviour
{
    private ApiConfig apiConfig;
    private SocketIOUnity socket;
    public string m_BaseUrl;
    private string serverUrl;
    public GameObject loaderUI;
    private Coroutine checkStatusCoroutine;
    private bool shouldReconnectAfterPause;

    public static SocketIOManager Instance { get; private set; }

    [Serializable]
    public class UserIdPayload
    {
        public string userId;
        public string deviceId;
    }


    [Serializable]
    public class StatusResponseData
    {
        public bool isLoggedIn;
        public string deviceId;
        public string error;
    }
    private string serverDeviceId = "";

/// <summary>
/// Chooses which login scene LoadLoginAfterDelay opens after a device mismatch.
/// </summary>
public bool isExeCheck = false; 

    private void Awake()
    {
        Debug.Log("📡 SocketIOManager Awake");

        // A second instance, such as one from reloading the scene that holds it, destroys itself
        // so that Instance and its socket stay unique.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

         apiConfig = Resources.Load<ApiConfig>("ApiConfig");

        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }
         m_BaseUrl = apiConfig.baseUrl;

        try
        {
            Uri uri = new Uri(m_BaseUrl);
            // Only the scheme and host are kept. A base URL with a port or path connects to the
            // host's root on the scheme's default port.
            serverUrl = uri.Scheme + "://" + uri.Host + "/";
        }
        catch (Exception e)
        {
            Debug.LogError("Invalid base URL format: " + m_BaseUrl + " | Error: " + e.Message);
        }
    }

    private void Start()
    {
        ConnectSocket();
    }

    private bool isConnecting = false;

    private void ConnectSocket()
    {

        // Returns early while connected, so a resume that finds the socket still up does nothing.
        if (socket != null && socket.Connected)
        {
            Debug.Log("...⚠️ Socket already connected. Skipping ConnectSocket.");
            return;
        }

        // A socket left from an earlier attempt is disconnected and disposed first, so its
        // handlers cannot fire alongside the new one's.
        if (socket != null)
        {
            Debug.Log("..Disposing previous socket connection...");
            socket.Disconnect();
            socket.Dispose();
            socket = null;
        }

        // Prevent multiple connections from overlapping
        isConnecting = true;

        print("++Connecting to Socket.IO server...");

        string userId = PlayerPrefs.GetString("user_id");

        // Reconnection is off, so after a drop the socket stays down until ConnectSocket runs
        // again, which here happens on resume from pause. The stored user_id goes in the handshake
        // query.
        this.socket = new SocketIOUnity(serverUrl, new SocketIOOptions
        {
            Query = new Dictionary<string, string>
            {
                {"userId", userId }
            },
            ExtraHeaders = new Dictionary<string, string> { },
            Transport = SocketIOClient.Transport.TransportProtocol.WebSocket,
            Reconnection = false

        }, SocketIOUnity.UnityThreadScope.Update);

        socket.JsonSerializer = new SocketIOClient.Newtonsoft.Json.NewtonsoftJsonSerializer();

        // Client callbacks may arrive off Unity's main thread. The work that hides UI, reads
        // PlayerPrefs and starts coroutines is therefore enqueued on the dispatcher.
        socket.OnConnected += (sender, e) =>
        {
            // ✅ Move to main thread if needed
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                isConnecting = false;
                Debug.Log("✅ Socket Successfully connected to the Socket.IO server");

                if (loaderUI != null)
                {
                    loaderUI.SetActive(false);
                }

                GameDataManager.GetGameId(PlayerPrefs.GetString("SelectedGame", "Fun Target"));

                // Restart EmitCheckStatus coroutine only after successful connection and login
                if (checkStatusCoroutine != null) StopCoroutine(checkStatusCoroutine);
                // Stopping any earlier loop before starting keeps exactly one status poll running
                // per connection.
                checkStatusCoroutine = StartCoroutine(EmitCheckStatusCoroutine());
            });
        };

        // ✅ Listen for the server's device check response
        socket.On("statusResponse", (response) =>
                {
                    try
                    {
                        string raw = response.ToString();
                        // Deserialize into a list
                        List<StatusResponseData> statusList = JsonConvert.DeserializeObject<List<StatusResponseData>>(raw);

                        // ✅ Safety: use first item if available
                        if (statusList != null && statusList.Count > 0)
                        {
                            UnityMainThreadDispatcher.Instance().Enqueue(() =>
                            {
                                // This local hides the field serverDeviceId, which keeps its empty
                                // initial value.
                                string serverDeviceId = statusList[0].deviceId;
                                string currentDeviceId = SystemInfo.deviceUniqueIdentifier;

                                if (serverDeviceId == currentDeviceId)
                                {
                                    PlayerPrefs.SetInt("DeviceMismatchFlag", 0);
                                    PlayerPrefs.Save();
                                }
                                else
                                {
                                    // The flag is saved before the scene change so the login scene
                                    // can read it.
                                    PlayerPrefs.SetInt("DeviceMismatchFlag", 1);
                                    PlayerPrefs.Save();

                                    // Delay to allow save
                                    StartCoroutine(LoadLoginAfterDelay());
                                }
                            });
                        }
                        else
                        {
                            UnityMainThreadDispatcher.Instance().Enqueue(() =>
                            {
                            Debug.LogWarning("⚠️ statusResponse is empty.");
                            });
                        }
                    }
                    catch (System.Exception ex)
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                        Debug.LogError("❌ Error parsing statusResponse: " + ex.Message);
                        });
                    }
                });

        // ✅ Stop status checks when disconnected
        socket.OnDisconnected += (sender, e) =>
        {
            Debug.Log($"❌ Disconnected from Socket.IO Server: {e}");

            // Stopping the poll ends checkStatus emits until the next successful connect.
            isConnecting = false;

            if (checkStatusCoroutine != null)
            {
                StopCoroutine(checkStatusCoroutine);
                checkStatusCoroutine = null;
            }
        };

       
        // ✅ Optional: Reconnect logging
        socket.OnReconnectAttempt += (sender, e) =>
        {
            Debug.Log("Reconnect attempt...");
        };
        
        // ✅ Now Connect to the Server
        socket.Connect();
    }

    private IEnumerator LoadLoginAfterDelay()
    {
        // After the wait, opens the login scene and destroys this manager. A destroyed object
        // compares equal to null in Unity, so a manager created later passes the singleton check
        // in Awake.
        yield return new WaitForSeconds(1f); // Give Unity time to save PlayerPrefs
        
        if (isExeCheck)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Login-Exe");
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
        }
        Destroy(this.gameObject);
    }

    public void Emit(string eventName, object payload)
    {
        // Sends any payload as a JSON string. Unlike EmitCheckStatus, this does not check that the
        // socket exists or is connected.
        string jsonData = JsonConvert.SerializeObject(payload);
        this.socket.EmitStringAsJSON(eventName, jsonData);
    }


    // ✅ Close the connection when the application quits
    private void OnApplicationQuit()
    {
        if (socket != null)
        {
            Debug.Log("..Disposing previous socket connection...");
            socket?.Disconnect();
            socket.Dispose();
            socket = null;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Pausing tears the socket down completely. Resuming shows the loader, which OnConnected
        // hides again, and reconnects after 0.5 seconds.
        if (pause)
        {
            Debug.Log("App paused. Disconnecting socket...");
            if (socket != null)
            {
                Debug.Log("..Disposing previous socket connection...");
                socket?.Disconnect();
                socket.Dispose();
                socket = null;
            }
        }
        else
        {
            Debug.Log("App resumed. Checking login status...");
            if (loaderUI != null)
            {
                loaderUI.SetActive(true);
            }
            StartCoroutine(CheckStatusAfterResume(0.5f)); // Delay to ensure connection
        }
    }

    private IEnumerator CheckStatusAfterResume(float delay)
    {
        yield return new WaitForSeconds(delay);
        ConnectSocket();
    }

    private IEnumerator EmitCheckStatusCoroutine()
    {
        while (true)
        {
            // The loop keeps ticking while disconnected and only skips the emit.
            if (socket != null && socket.Connected)
            {
                EmitCheckStatus();
            }
            yield return new WaitForSeconds(1f); // Emit every 1 s
        }
    }

    /// <summary>
    /// Sends this user's ID together with this device's unique identifier; the server's reply
    /// arrives as statusResponse.
    /// </summary>
    public void EmitCheckStatus()
    {
        if (socket != null && socket.Connected)
        {
            string userId = PlayerPrefs.GetString("user_id");
            string deviceId = SystemInfo.deviceUniqueIdentifier;

            UserIdPayload payload = new UserIdPayload
            {
                userId = userId,
                deviceId = deviceId
            };

            string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(payload);
            socket.EmitStringAsJSON("checkStatus", jsonData);
        }
        else
        {
            Debug.LogError("⚠️ Socket not connected. Cannot emit checkStatus.");
        }
    }




}
