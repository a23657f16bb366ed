/*
 * Forwards each claim code to ApiHandler when the field is submitted or the claim button is
 * clicked, then clears the field and refocuses it for the next entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenroNo
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        void Start()
        {
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);
            // Focusing at start lets scanned input go into the field without a click first.
            claimInputField.ActivateInputField();

            claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));
        }

        void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);

            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            // Clear input and refocus for next scan
            claimInputField.text = "";
            claimInputField.ActivateInputField();
        }
    } 
}
