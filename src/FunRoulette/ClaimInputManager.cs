/*
 * Sends a claim code, typed or scanned and then submitted or sent with the button, to ApiHandler's
 * claim handler. It then empties the field and focuses it again for the next code.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace FunRoulette
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        void Start()
        {
            // Submitting the field and clicking the button both go through OnBarcodeScanned, so
            // each path runs the same claim handling.
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);
            claimInputField.ActivateInputField();

            // Call the barcode handler when button is clicked
            claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));
        }

        void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);
            ApiHandler.Instance.OnClaimButtonClicked(scannedText); // Reuse same logic

            claimInputField.text = "";
            // Focusing the field again lets a scanner that types and submits enter the next code
            // without a click.
            claimInputField.ActivateInputField();
        }
    }
}
