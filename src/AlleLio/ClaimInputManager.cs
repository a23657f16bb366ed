using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlleLio {
    public class ClaimInputManager : MonoBehaviour {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        private void Start() {
            // Listen for barcode scan (when scanner types fast, then Enter)
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);

            // Automatically focus the input so scanner can write directly
            claimInputField.ActivateInputField();

            // A manual claim uses the same path as a scan.
            claimButton.onClick.AddListener(() => this.OnBarcodeScanned(claimInputField.text));
        }

        private void OnBarcodeScanned(string scannedText) {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            // Call your existing claim function
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear input field for next scan and refocus
            claimInputField.text = "";
            claimInputField.ActivateInputField();
        }
    }
}
