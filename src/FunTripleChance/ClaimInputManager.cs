/*
 * Sends text from the claim field to ApiHandler's claim handler, both when the field is submitted
 * and when the button is clicked, then clears the field and gives it focus again so the next code
 * can be entered at once.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace FunTripleChance
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        void Start()
        {
            claimInputField.onSubmit.AddListener(OnBarcodeScanned);
            claimInputField.ActivateInputField();

            // Add click listener to manually trigger the claim
            claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));
        }

        void OnBarcodeScanned(string scannedText)
        {
            Debug.Log("📷 Barcode scanned: " + scannedText);
            // The text is passed on without any check, so an empty submit is sent too.
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);
            claimInputField.text = "";
            claimInputField.ActivateInputField();
        }
    }
}
