/*
 * Reads a claim code from a text field, either when the field is submitted or when claimButton is
 * clicked, and passes it to ApiHandler.OnClaimButtonClicked. The field is then cleared and
 * refocused so the next code lands there without a click.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LuckyCards12
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        private void Start()
        {
            // Submit and the button share one handler, so both paths behave the same way.
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);

            claimInputField.ActivateInputField();

            claimButton.onClick.AddListener(() =>
            {
                OnBarcodeScanned(claimInputField.text);
            });
        }

        private void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            // Call API immediately
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear the input field
            claimInputField.text = "";

            // 🛠 Reactivate input field focus
            claimInputField.ActivateInputField();
        }
    }
}
