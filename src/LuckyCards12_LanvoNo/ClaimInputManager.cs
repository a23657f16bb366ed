using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace LuckyCards12_LanvoNo
{
    /// <summary>
    /// Routes scanner or typed claim codes to ApiHandler; the field is refocused after every submit
    /// so the next scan lands in it without a click.
    /// </summary>
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        void Start()
        {
            // Listen for Enter key (scanner sends Enter after scan)
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);

            // Auto-focus on the input so scanner always goes into it
            claimInputField.ActivateInputField();

            // Fallback button click
            claimButton.onClick.AddListener(() =>
            {
                OnBarcodeScanned(claimInputField.text);
            });
        }

        /// <summary>
        /// Called by both Enter and the button, so one scan can be sent twice if both fire; empty
        /// text is passed on unchanged.
        /// </summary>
        private void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            // Trigger your API
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Reset input for next scan
            claimInputField.text = "";
            claimInputField.ActivateInputField();
        }
    } 
}
