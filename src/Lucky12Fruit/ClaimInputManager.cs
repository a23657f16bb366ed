using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lucky12Fruit
{
    /// <summary>
    /// Feeds scanned or typed claim codes to the API; submit and the claim button go through the
    /// same handler.
    /// </summary>
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;

        public Button claimButton;

        void Start()
        {
            // Barcode scanners respect the ActivateInputField() call so we must ensure this is active otherwise
            // any scanned text will not register.
            // Essentially this input field is always active and in focus so long as this scene/screen is in use.
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);
            // Focus is needed at start because scanners type into the focused field.
            claimInputField.ActivateInputField();
            claimButton.onClick.AddListener(() => { OnBarcodeScanned(claimInputField.text); });
        }

        private void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            // Send to API system
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear and refocus
            claimInputField.text = "";
            // Focus is restored after every submit so the next scan lands in this field without a
            // click.
            claimInputField.ActivateInputField();
        }
    }
}
