using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PingPong2
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        void Start()
        {
            // Listen for input submit
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);
            // Focus stays on the field so a scanner that types the code and presses Enter submits
            // it straight away.
            claimInputField.ActivateInputField();

            // Optional: Handle manual button click
            claimButton.onClick.AddListener(() =>
            {
                OnBarcodeScanned(claimInputField.text);
            });
        }

        /// <summary>
        /// Used both on Enter and on button click, so one scan can be claimed twice if both happen.
        /// </summary>
        private void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            // Call your claim logic
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);


            // Optionally clear input field
            claimInputField.text = "";
            claimInputField.ActivateInputField(); // Keep it focused for next scan
        }
    }
}
