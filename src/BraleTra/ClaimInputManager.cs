using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BraleTra
{
    /// <summary>
    /// Takes barcode input, which scanners end with Enter, and hands each code to the claim
    /// handler.
    /// </summary>
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;  // TMP input for barcode
        public Button claimButton;              // Claim/Submit button

        void Start()
        {
            // Listen for Enter press (from barcode scanner)
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);

            // Ensure the input field is active and focused
            claimInputField.ActivateInputField();

            // Click on button also submits
            claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));
        }

        /// <summary>
        /// Empty text is still forwarded; the field is cleared and refocused so the next scan goes
        /// straight in.
        /// </summary>
        void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear input for next scan
            claimInputField.text = "";
            claimInputField.ActivateInputField(); // Re-focus for next scan
        }
    }
}
