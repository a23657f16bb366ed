/*
 * Runs a login screen. It posts the username, password and device identifier as JSON to a login
 * endpoint, whose base URL is read from a config asset in Resources. On success it stores the
 * returned ids, token and approved games list in PlayerPrefs and loads the main menu scene.
 * PlayerPrefs is the state shared by every method: the remember_me flag decides whether the
 * username and an encrypted password are kept and refilled at startup, and whether quitting sends
 * a logout. Logout, whether from the button or on quit, sends a GET with the stored user_id and
 * clears session keys only when the server answers with status true. Awake must run before any
 * request because it sets m_BaseUrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking; 
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Firebase.Database;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace TeltaTec
{
    public class UserLoginManager : MonoBehaviour
    {
        /// <summary>
        /// Wraps the games array in an object because JsonUtility only serializes objects at the
        /// top level, not bare arrays; it is written to PlayerPrefs under "games_json".
        /// </summary>
        [Serializable]
        public class GameListWrapper
        {
            public GameInfo[] games;
        }

        /// <summary>
        /// One game entry from the login response; field names must match the JSON keys exactly for
        /// JsonUtility to fill them.
        /// </summary>
        [Serializable]
        public class GameInfo
        {
            public string _id;
            public int gameIndex;
            public string gameName;
            public int nodigit;
            public string gameId;    
        }

        [Serializable]
        public class ResultInfo
        {
            public bool acknowledged;
            public int modifiedCount;
            public string upsertedId;
            public int upsertedCount;
            public int matchedCount;
        }

        /// <summary>
        /// Body of the login reply, parsed on both success and error responses. Only
        /// approvedGameList is stored; games is parsed but not read here.
        /// </summary>
        [Serializable]
        public class LoginResponse
        {
            public string message;
            public bool success;
            public string token;
            public string _id;
            public string adminId;
            public GameInfo[] games;
            public GameInfo[] approvedGameList;
        }

        /// <summary>
        /// Body of the logout reply; status true is the only case in which local user data is
        /// cleared.
        /// </summary>
        [Serializable]
        public class LogoutResponse
        {
            public string message;
            public bool status;
        } 

        /// <summary>
        /// Decides the userDevice value sent at login: "Exe" when true, "Apk" when false.
        /// CheckDevice sets it to true at Start.
        /// </summary>
        public bool isExeBuild;
        public TMP_InputField m_userName;
        public TMP_InputField m_password;

        public Toggle m_RememberMe;
        public Button m_LoginButton;
        public Button m_LogoutButton;
        public TextMeshProUGUI m_MessageBox;
        public Button m_CloseButton;
        public GameObject m_LoadingObject;

        /// <summary>
        /// Loaded from Resources in Awake; null if the asset is missing, in which case m_BaseUrl
        /// keeps its Inspector value.
        /// </summary>
        private ApiConfig apiConfig;
        public string m_BaseUrl;

        /// <summary>
        /// Relative paths joined to m_BaseUrl. The logout path ends in "id=" so that the user id
        /// can be appended directly.
        /// </summary>
        private string loginApiUrl = "/api/app/login";
        private string logoutApiBaseUrl = "/api/app/logout?id=";

        public string m_MainMenuSceneName = "MainMenu";

        /// <summary>
        /// Set when a logout is started from OnApplicationQuit; no shown code reads it.
        /// </summary>
        private bool isApplicationQuitting = false;

        private void Awake()
        {
            // Load API configuration
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            // Returns early so m_BaseUrl is not overwritten with a null config's value.
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
                return;
            }
            m_BaseUrl = apiConfig.baseUrl;
            Debug.Log("Base URL set to: " + m_BaseUrl);
        }

        private void Start()
        {
            Application.targetFrameRate = 60;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Must run before any login, because LoginUser reads isExeBuild to choose the device
            // label.
            CheckDevice();

            m_CloseButton.onClick.AddListener(() => Application.Quit());
            m_MessageBox.text = "";

            // Login button
            m_LoginButton.onClick.AddListener(OnLoginButtonClicked);

            // Logout button
            m_LogoutButton.onClick.AddListener(OnLogoutButtonClicked);


            // Pressing Enter in either field goes through the same checks as the login button.
            m_userName.onSubmit.AddListener(OnFieldSubmit);
            m_password.onSubmit.AddListener(OnFieldSubmit);

            // Starts off so the toggle only reflects a saved preference, which is restored in the
            // next block.
            m_RememberMe.isOn = false;

            // Load saved credentials if Remember Me was previously enabled
            if (PlayerPrefs.GetInt("remember_me", 0) == 1)
            {
                m_userName.text = PlayerPrefs.GetString("saved_username", "");
                m_password.text = LoadSavedPassword();
                m_RememberMe.isOn = true;
                Debug.Log("Loaded saved credentials from PlayerPrefs.");
            }

            // With a stored user_id and Remember Me ON, fill username/password but do not auto-login
            if (PlayerPrefs.HasKey("user_id") && PlayerPrefs.GetInt("remember_me", 0) != 0)
            {
                // The outer check already excludes 0, so this branch runs for 1 and the else runs
                // for any other nonzero stored value.
                if (PlayerPrefs.GetInt("remember_me", 0) == 1)
                {
                    Debug.Log("Remember Me is ON: filling username/password, but NOT auto-logging in.");

                    m_userName.text = PlayerPrefs.GetString("saved_username", "");
                    m_password.text = LoadSavedPassword();
                }
                else
                {
                    Debug.Log("Auto-logging in (Remember Me is OFF but user_id exists).");
                    // Passing true loads the main menu scene unless it is already active.
                    SetLoggedInState(true);
                }
            }
        }

        // Handle Login button click
        private void OnLoginButtonClicked()
        {
            // Check internet
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                Debug.LogError("No internet");
                m_MessageBox.text = "No Internet Connection!";
                return;
            }

            m_MessageBox.text = "";
            if (string.IsNullOrEmpty(m_userName.text) || string.IsNullOrEmpty(m_password.text))
            {
                ShowMessage("Username or password cannot be empty");
                return;
            }
            // The loading overlay is on a fixed 1.5-second timer and is not tied to when the
            // request completes.
            StartCoroutine(ShowLoadingForDuration(1.5f));
            // Reads the current field text, so a password filled from the saved, decrypted value
            // is sent the same as a typed one.
            StartCoroutine(LoginUser(m_userName.text, m_password.text));
        }

        private void OnFieldSubmit(string text)
        {
            OnLoginButtonClicked();
        }

        private void Update()
        {
            // Tab toggles focus between the two fields in either direction; with neither field
            // focused it does nothing.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (m_userName.isFocused)
                {
                    SwitchToField(m_password);
                }
                else if (m_password.isFocused)
                {
                    SwitchToField(m_userName);
                }
            }
        }

        private void SwitchToField(TMP_InputField field)
        {
            field.Select();               // Focus the field
            field.ActivateInputField();   // Activate it for typing
        }

        private IEnumerator ShowLoadingForDuration(float duration)
        {
            // With no loading object assigned the coroutine ends at once without waiting.
            if (m_LoadingObject != null)
            {
                m_LoadingObject.SetActive(true); 
                yield return new WaitForSeconds(duration); 
                m_LoadingObject.SetActive(false); 
            }
        }

        private void CheckDevice()
        {
            isExeBuild = true;
            Debug.Log("Is EXE Build: " + isExeBuild);
        }

        // The remembered password is kept encrypted for this user of the machine; one that can't be
        // read back (saved in plain text before) fills nothing.
        private static string LoadSavedPassword()
        {
            try
            {
                // Reverses the save step in LoginUser: Base64 decode, DPAPI unprotect for the
                // current user, then UTF-8 decode. A missing key gives an empty byte array, and a
                // value that is not valid Base64 or cannot be decrypted throws and falls to the
                // catch.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(PlayerPrefs.GetString("saved_password", "")), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string EscapeJson(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added before a
            // quote is not doubled again. For example, a"b\ becomes a\"b\\. Null or empty input is
            // returned as is.
            return string.IsNullOrEmpty(value) ? value : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private IEnumerator LoginUser(string username, string password)
        {
            // The first argument is ignored by SetLoginState; only the message text changes.
            SetLoginState(false, "Logging in...");

            string deviceId = SystemInfo.deviceUniqueIdentifier;
            string userDevice = isExeBuild ? "Exe" : "Apk";

            // userDevice is not escaped because it can only be one of two fixed literals.
            string json = "{\"username\":\"" + EscapeJson(username) + "\",\"password\":\"" + EscapeJson(password) + "\",\"deviceId\":\"" + EscapeJson(deviceId) + "\",\"userDevice\":\"" + userDevice + "\"}";
            Debug.Log("Login Request for username: " + username + ", deviceId: " + deviceId + ", userDevice: " + userDevice);

            byte[] bodyRaw = Encoding.UTF8.GetBytes(json);

            UnityWebRequest request = new UnityWebRequest(m_BaseUrl + loginApiUrl, "POST");
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            // Execution resumes here once the request finishes. Result.Success excludes
            // connection, protocol (non-2xx) and data-processing errors, which go to the else
            // branch.
            yield return request.SendWebRequest();
            Debug.LogError("Raw Login Response: " + request.downloadHandler.text);

            if (request.result == UnityWebRequest.Result.Success)
            {
                string responseText = request.downloadHandler.text;
                Debug.Log("Login Response: " + responseText);

                LoginResponse response = JsonUtility.FromJson<LoginResponse>(responseText);

                // An HTTP success with success false is still a failed login, and the server's
                // message is shown if it has one.
                if (response.success)
                {
                    // Save credentials
                    PlayerPrefs.SetString("user_id", response._id);
                    PlayerPrefs.SetString("admin_id", response.adminId);
                    PlayerPrefs.SetString("username", username);
                    PlayerPrefs.SetString("auth_token", response.token);

                    // A static flag read by MainMenuManager after the scene change.
                    MainMenuManager.s_ShowInstructionPanel = true;

                    Debug.Log($"Saved to PlayerPrefs:\n" +
                              $"user_id: {response._id}\n" +
                              $"admin_id: {response.adminId}\n" +
                              $"username: {username}\n" +
                              $"auth_token: (hidden)\n");

                    // Remember Me logic
                    if (m_RememberMe.isOn)
                    {
                        PlayerPrefs.SetInt("remember_me", 1);
                        PlayerPrefs.SetString("saved_username", username);
                        // Stored as Base64 of DPAPI-protected bytes with CurrentUser scope, so
                        // only the same OS user account can read it back through
                        // LoadSavedPassword.
                        PlayerPrefs.SetString("saved_password", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser)));
                        Debug.Log("Remember Me enabled. Saved credentials.");
                    }
                    else
                    {
                        // Turning Remember Me off at a successful login erases any earlier saved
                        // credentials.
                        PlayerPrefs.SetInt("remember_me", 0);
                        PlayerPrefs.DeleteKey("saved_username");
                        PlayerPrefs.DeleteKey("saved_password");
                        Debug.Log("Remember Me disabled. Cleared saved credentials.");
                    }

                    PlayerPrefs.Save();
                    // Loads the main menu scene. The rest of this coroutine step still runs and
                    // stores the games list right after.
                    SetLoggedInState(true);
                }
                else
                {
                    SetLoginState(true, string.IsNullOrEmpty(response.message) ? "Login failed" : response.message);
                    yield break;
                }

                // Save games list
                PlayerPrefs.DeleteKey("games_json"); 
                // A null approvedGameList is still written, as a wrapper whose games field is
                // empty.
                string gamesJson = JsonUtility.ToJson(new GameListWrapper { games = response.approvedGameList });
                PlayerPrefs.SetString("games_json", gamesJson);
                PlayerPrefs.Save();

                Debug.Log("Saved Games JSON: " + gamesJson);

                if (response.approvedGameList != null)
                {
                    Debug.Log("Approved Games Count: " + response.approvedGameList.Length);
                    for (int i = 0; i < response.approvedGameList.Length; i++)
                    {
                        var game = response.approvedGameList[i];
                        Debug.Log($"Game {i + 1}: {game.gameName} (gameId: {game.gameId}, gameIndex: {game.gameIndex}, nodigit: {game.nodigit})");
                    }
                }
                else
                {
                    Debug.Log("Approved Games List is empty.");
                }
            }
            else
            {
                string errorMessage = "Login failed";

                // An error body may be a JSON reply with a message, such as a 401 from the login
                // API. An empty body falls back to UnityWebRequest's error text.
                if (!string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        // Try parsing as JSON
                        LoginResponse errorResponse = JsonUtility.FromJson<LoginResponse>(request.downloadHandler.text);
                        // When the JSON parses but has no message, the generic "Login failed" text
                        // stays.
                        if (!string.IsNullOrEmpty(errorResponse.message))
                        {
                            errorMessage = errorResponse.message;
                        }
                    }
                    catch (Exception)
                    {
                        // Not JSON 
                        errorMessage = !string.IsNullOrEmpty(request.downloadHandler.text)
                            ? request.downloadHandler.text
                            : request.error;
                    }
                }
                else
                {
                    errorMessage = request.error;
                }

                SetLoginState(true, errorMessage);
            }
        }

        // Handle Logout button click
        private void OnLogoutButtonClicked()
        {
            // The presence of user_id is used as the test for being logged in, since it is written
            // only on a successful login.
            if (!PlayerPrefs.HasKey("user_id"))
            {
                ShowMessage("No user is logged in.");
                return;
            }

            string userId = PlayerPrefs.GetString("user_id");
            Debug.Log("Manual logout triggered for user_id: " + userId);

            // Start logout coroutine
            StartCoroutine(LogoutUser(userId, false));
        }

        private IEnumerator LogoutUser(string userId, bool isQuitting)
        {
            // During quit the UI is not updated, because the screen is being torn down.
            if (!isQuitting)
            {
                SetLogoutState(false, "Logging out...");
            }

            // Build the API URL
            string fullUrl = m_BaseUrl + logoutApiBaseUrl + userId;

            // The user id is passed only in the query string; no auth token is sent with this
            // request.
            UnityWebRequest request = UnityWebRequest.Get(fullUrl);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string responseText = request.downloadHandler.text;
                Debug.Log("Logout Response: " + responseText);

                LogoutResponse response = JsonUtility.FromJson<LogoutResponse>(responseText);

                // When the server reports status false, or the request fails, the local session
                // keys stay in place and the user still counts as logged in.
                if (response.status)
                {
                    Debug.Log("Logout successful.");

                    // Clear PlayerPrefs and update UI unless quitting
                    ClearUserData();

                    if (!isQuitting)
                    {
                        SetLoggedInState(false);
                    }
                }
                else
                {
                    Debug.LogWarning("Logout failed on server: " + response.message);
                }
            }
            else
            {
                Debug.LogError("Logout failed: " + request.error);
            }
        }

        private void OnApplicationQuit()
        {
            // A logout on quit is sent only when Remember Me is off, so remembered users keep
            // their session for the next launch.
            if (PlayerPrefs.GetInt("remember_me", 0) == 0)
            {
                if (PlayerPrefs.HasKey("user_id"))
                {
                    isApplicationQuitting = true;
                    string userId = PlayerPrefs.GetString("user_id");

                    Debug.Log("Application is quitting. Logging out user_id: " + userId);

                    StartCoroutine(LogoutUser(userId, true));
                }
            }
        }
        
        /// <summary>
        /// Deletes session keys but keeps remember_me and games_json. Saved credentials are also
        /// removed when Remember Me is off.
        /// </summary>
        private void ClearUserData()
        {
            Debug.Log("Clearing all PlayerPrefs user data...");

            PlayerPrefs.DeleteKey("user_id");
            PlayerPrefs.DeleteKey("username");
            PlayerPrefs.DeleteKey("admin_id");
            PlayerPrefs.DeleteKey("user_role");
            PlayerPrefs.DeleteKey("auth_token");

            if (PlayerPrefs.GetInt("remember_me", 0) == 0)
            {
                PlayerPrefs.DeleteKey("saved_username");
                PlayerPrefs.DeleteKey("saved_password");
                Debug.Log("Deleted saved credentials since Remember Me is OFF.");
            }

            // Writes to disk at once so the cleared state survives even if the app exits right
            // after.
            PlayerPrefs.Save();  

            Debug.Log("PlayerPrefs saved after logout.");
        }

        private void SetLoggedInState(bool isLoggedIn)
        {

            if (isLoggedIn)
            {
                // The default text appears if the username key is missing, for example in the
                // Start auto-login branch.
                string username = PlayerPrefs.GetString("username", "Unknown User");
                m_MessageBox.text = "Logged in as " + username;
                Debug.Log("User logged in.");

                if (SceneManager.GetActiveScene().name != "MainMenu")
                {
                    Debug.Log("Loading MainMenu scene...");
                    SceneManager.LoadScene(m_MainMenuSceneName);
                }
            }
            else
            {
                m_MessageBox.text = "You have been logged out.";
                Debug.Log("User logged out.");
            }
        }

        /// <summary>
        /// Both setters ignore the enable flag and only set the message text; neither one checks
        /// m_MessageBox for null, unlike ShowMessage.
        /// </summary>
        private void SetLoginState(bool enable, string message)
        {
            m_MessageBox.text = message;
        }

        private void SetLogoutState(bool enable, string message)
        {
            m_MessageBox.text = message;
        }

        private void ShowMessage(string message)
        {
            // The null check lets this be called even when no message box is assigned.
            if (m_MessageBox != null)
            {
                m_MessageBox.text = message;
            }
        }
    }
}
