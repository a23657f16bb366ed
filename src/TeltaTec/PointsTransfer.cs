/*
 * Runs a points transfer form: the player enters a receiver id, a password and an amount, and the
 * form POSTs them as JSON, with the sender id taken from PlayerPrefs. Awake builds the endpoint
 * from the ApiConfig base URL plus a fixed path and wires the transfer button. OnEnable resets the
 * input fields' settings, clears the form and focuses the first field, and Tab then cycles focus
 * through the three inputs. Server messages appear in messageText and are cleared after
 * messageClearDelay seconds. OnDisable stops every coroutine, re-enables the button and clears the
 * form.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using TMPro;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TeltaTec
{
    public class PointsTransfer : MonoBehaviour
    {
        [Header("Input Fields")]
        public TMP_InputField receiverIdInput;
        /// <summary>
        /// Keeps the Inspector reference that was saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("pinInput")]
        public TMP_InputField passwordInput;
        public TMP_InputField amountInput;

        [Header("UI Elements")]
        public UnityEngine.UI.Button transferButton;
        public TMP_Text messageText;
        private ApiConfig apiConfig;
        public string transferUrl;
        /// <summary>
        /// Appended to the base URL in Awake; if ApiConfig is missing, transferUrl keeps its
        /// Inspector value.
        /// </summary>
        private string m_Transfer = "/api/app/transfer";
        public MainMenuManager mainMenuManager;                // Assign in Inspector

        /// <summary>
        /// The array order sets the Tab order: receiver id, then password, then amount.
        /// </summary>
        private TMP_InputField[] inputs;
        private int currentIndex = 0;

        [Header("Message")]
        public float messageClearDelay = 5f;
        private Coroutine clearMessageRoutine;

        void Awake()
        {
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                transferUrl = apiConfig.baseUrl;
                transferUrl += m_Transfer;

                Debug.Log("Transfer URL set to: " + transferUrl);
            }

            if (transferButton != null)
            {
                transferButton.onClick.RemoveListener(OnTransferClicked);
                transferButton.onClick.AddListener(OnTransferClicked);
            }
            else
            {
                Debug.LogWarning("Transfer Button is not assigned in the Inspector.");
            }
        }

        /// <summary>
        /// Forces each input's content type, removes its character limit and clears any validator
        /// on every enable, overriding Inspector settings. Only the password field masks its text.
        /// </summary>
        void OnEnable()
        {
            // Defensive: Force all needed properties
            receiverIdInput.contentType = TMP_InputField.ContentType.Standard;
            receiverIdInput.characterLimit = 0;
            receiverIdInput.onValidateInput = null;

            passwordInput.contentType = TMP_InputField.ContentType.Password;
            passwordInput.characterLimit = 0;
            passwordInput.onValidateInput = null;
            passwordInput.asteriskChar = '*';

            amountInput.contentType = TMP_InputField.ContentType.Standard;
            amountInput.characterLimit = 0;
            amountInput.onValidateInput = null;
            amountInput.onValueChanged.RemoveAllListeners();

            ClearPanel();

            inputs = new TMP_InputField[] { receiverIdInput, passwordInput, amountInput };
            currentIndex = 0;
            FocusInput(currentIndex);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Focus wraps around: from the amount field at index 2, (2 + 1) % 3 = 0 goes back
                // to the receiver field.
                currentIndex = (currentIndex + 1) % inputs.Length;
                FocusInput(currentIndex);
            }
        }

        void FocusInput(int index)
        {
            inputs[index].ActivateInputField();
            inputs[index].Select();
        }

        /// <summary>
        /// Trims the receiver id and the amount but not the password, and refuses to send when any
        /// of the three is empty. admin_id is read only for the log line.
        /// </summary>
        public void OnTransferClicked()
        {
            print("Transfer button clicked-Trasfer ho rha haii");

            string receiverId = receiverIdInput.text.Trim();
            string password = passwordInput.text;
            string amount = amountInput.text.Trim();

            string fromId = PlayerPrefs.GetString("user_id");
            string admin_id = PlayerPrefs.GetString("admin_id"); 

            Debug.Log("[Transfer] user_id: " + fromId + " | admin_id: " + admin_id);


            if (string.IsNullOrEmpty(receiverId) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(amount))
            {
                ShowMessage("Please fill all fields.");
                return;
            }

            StartCoroutine(TransferPoints(receiverId, fromId, amount, password));
        }

        IEnumerator TransferPoints(string receiverId, string id, string amount, string password)
        {
             // The anonymous object's property names become the JSON keys receiverId, id, amount
             // and password; amount is sent as a string, not a number.
             var payload = new { receiverId, id, amount, password };
            string json = JsonConvert.SerializeObject(payload);

            Debug.LogError("[Transfer] URL: " + transferUrl);
            Debug.LogError("[Transfer] Body: " + JsonConvert.SerializeObject(new { receiverId, id, amount, password = "***" }));

            UnityWebRequest request = new UnityWebRequest(transferUrl, "POST");
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            // The button is disabled while the request is in flight so it cannot be sent twice,
            // and it is re-enabled after either outcome.
            if (transferButton != null) transferButton.interactable = false;

            yield return request.SendWebRequest();

            if (transferButton != null) transferButton.interactable = true;

            Debug.Log("Transfer response: " + request.downloadHandler.text);

            if (request.result == UnityWebRequest.Result.Success)
            {
                string response = request.downloadHandler.text;

                // Try to parse server message from response
                string serverMessage = "Point Transfer successfully";
                // The message key is shown when present; otherwise the default success text is
                // used.
                JObject res = JObject.Parse(response);
                serverMessage = res["message"]?.ToString() ?? "Point Transfer successfully";
                ShowMessage(serverMessage);
                // After a success the balance is refreshed through the main menu and the fields
                // are emptied for the next transfer.
                mainMenuManager.UpdateUserBalance();


                Debug.Log("Transfer response: " + response);
                receiverIdInput.text = "";
                passwordInput.text = "";
                amountInput.text = "";
            }
            else
            {
                // The error key from the body is preferred; when it is absent or the body is not
                // JSON, the generic failure text stays.
                string errorMessage = "Transfer failed. Please try again.";
                try
                {
                    JObject res = JObject.Parse(request.downloadHandler.text);
                    errorMessage = res["error"]?.ToString() ?? errorMessage;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("Failed to parse error response: " + ex.Message);
                }

                ShowMessage(errorMessage);
                Debug.LogError("Transfer request error: " + request.error);
                Debug.LogError("Server response: " + request.downloadHandler.text);
            }
        }

        /// <summary>
        /// Stopping the previous timer gives each new message the full delay. The timer starts only
        /// while the component is active, because coroutines cannot start on an inactive object.
        /// </summary>
        void ShowMessage(string message)
        {
            if (messageText == null)
                return;

            messageText.text = message;

            if (clearMessageRoutine != null)
            {
                StopCoroutine(clearMessageRoutine);
            }

            if (isActiveAndEnabled)
            {
                clearMessageRoutine = StartCoroutine(ClearMessageAfterDelay(messageClearDelay));
            }
        }
        
        /// <summary>
        /// Clearing the handle afterwards tells ShowMessage and ClearPanel that no timer is
        /// running.
        /// </summary>
        IEnumerator ClearMessageAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (messageText != null)
            {
                messageText.text = "";
            }
            clearMessageRoutine = null;
        }

        void ClearPanel()
        {
            if (clearMessageRoutine != null)
            {
                StopCoroutine(clearMessageRoutine);
                clearMessageRoutine = null;
            }
            if (receiverIdInput != null) receiverIdInput.text = "";
            if (passwordInput != null) passwordInput.text = "";
            if (amountInput != null) amountInput.text = "";
            if (messageText != null) messageText.text = "";
        }


        /// <summary>
        /// StopAllCoroutines also ends a transfer that is still in flight, which would then never
        /// reach its own re-enable line, so the button is re-enabled here.
        /// </summary>
        void OnDisable()
        {
            StopAllCoroutines();
            clearMessageRoutine = null;
            if (transferButton != null)
                transferButton.interactable = true;
            ClearPanel();
        }

    }
}
