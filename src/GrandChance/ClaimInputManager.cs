using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GrandChance
{
    /// <summary>
    /// A barcode scanner types into the field and ends with Enter, which submits the claim; the
    /// field takes focus again so the next scan needs no click.
    /// </summary>
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField; // Input field where scanner outputs barcode

        public Button claimButton; // Reference to claim button

        void Start()
        {
            claimInputField.onSubmit.AddListener(OnBarcodeScanned); // Called when Enter is pressed

            // Focus the input field
            claimInputField.ActivateInputField();

            // Ensure button has the listener
            claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));

        }

        private void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            // Claim the scanned barcode
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear input field and re-focus
            claimInputField.text = "";
            claimInputField.ActivateInputField(); // Re-focus after scan
        }
    }
}
