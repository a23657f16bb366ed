/*
 * Sends the text of one input field to the claim request when the field is submitted, for example
 * with Enter, or when the claim button is clicked. It then clears and refocuses the field so the
 * next code can be entered straight away. Empty text is passed on as well.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PingPong1
{
    public class ClaimInputManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField claimInputField;
        public Button claimButton;

        private void Start()
        {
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

            // Directly call the claim API with ticketId
            ApiHandler.Instance.OnClaimButtonClicked(scannedText);

            claimInputField.text = "";
            claimInputField.ActivateInputField();
        }
    }
}
