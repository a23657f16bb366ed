using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HorseRace
{
    /// <summary>
    /// Routes both barcode scans and manual entry to the same claim call. Scanners that end input
    /// with Enter arrive through onSubmit.
    /// </summary>
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;  // 🔥 Holds barcode input
        public Button claimButton;      // 🔥 Submit button (if used)

        /// <summary>
        /// Both the submit event and the button feed OnBarcodeScanned, so a single code may be
        /// claimed twice if both fire.
        /// </summary>
        private void Start()
        {
            // 🚀 Detect Enter key OR Barcode Scan
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);

            // 🚀 Ensure InputField is always active for barcode scanning
            claimInputField.ActivateInputField();

            // 🚀 Add event for manual claim button click
            claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));
        }

        // ✅ Handle barcode scanning & manual input
        private void OnBarcodeScanned(string scannedText)
        {
            // Empty input is forwarded to the claim API as it is. The field is cleared and
            // refocused afterwards so the next scan lands in it.
            Debug.Log($"📷 Barcode scanned: {scannedText}");

            // 🔥 Call API to claim the winning ticket
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // 🔥 Clear input field for next scan
            claimInputField.text = "";

            // 🔥 Ensure the field stays active for next scan
            claimInputField.ActivateInputField();
        }
    }
}
