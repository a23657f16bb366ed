using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace FunTarget
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        void Start()
        {
            // Listen for scanner input + Enter
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);

            // Automatically focus the input field to capture scanner input
            claimInputField.ActivateInputField();

            // Optionally allow button as backup
            claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));
        }

        private void OnBarcodeScanned(string scannedText)
        {
            Debug.Log($"📷 Barcode scanned: {scannedText}");

            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear for next scan
            claimInputField.text = "";
            claimInputField.ActivateInputField();
        }
    }
}
