/*
 * Sends a claim code to ApiHandler.OnClaimButtonClicked, whether it comes from submitting the
 * input field, as a scanner does, or from the claim button. The field is then cleared and
 * refocused.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace LuckyCards16
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        void Start()
        {
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);
            // Focus at start lets the first scan go straight into the field.
            claimInputField.ActivateInputField();
            claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));
        }

        private void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            claimInputField.text = "";
            // Refocusing readies the field for the next scan without a click.
            claimInputField.ActivateInputField();
        }
    }
}
