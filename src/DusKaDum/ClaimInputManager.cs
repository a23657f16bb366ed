using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace DusKaDum
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        /// <summary>
        /// Scanners that end with Enter submit through onSubmit; the button covers manual entry.
        /// </summary>
        void Start()
        {
            // Auto-submit scans (if scanner sends Enter)
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);

            // Also allow to focus on awake for scanners
            claimInputField.ActivateInputField();

            claimButton.onClick.AddListener(() =>
            {
                OnBarcodeScanned(claimInputField.text);
            });
        }

        /// <summary>
        /// Empty text is passed on as it is. The field is cleared and focused again so the next
        /// scan lands here.
        /// </summary>
        void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            // Send to backend
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear field for next scan
            claimInputField.text = "";
            claimInputField.ActivateInputField(); // Maintain focus for next scan
        }
    }
}
