using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace VALNEVAN
{
    /// <summary>
    /// Forwards a claim code from a barcode scanner, through field submit, or from the claim button
    /// to the API.
    /// </summary>
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;

        public Button claimButton;
        void Start()
        {
            // Handle scanner submit on the input field
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);

            // Focus once at start
            claimInputField.ActivateInputField();

            claimButton.onClick.AddListener(() =>
            {
                OnBarcodeScanned(claimInputField.text);
            });
        }

        /// <summary>
        /// The field is cleared and refocused after each code, so the next scan's keystrokes land
        /// in it.
        /// </summary>
        void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            // Process your barcode logic here
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear input for next scan
            claimInputField.text = "";

            // Keep focus so scanner still types
            claimInputField.ActivateInputField();
        }
    }
}
