using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace AlreRo
{
/// <summary>
/// Claims a ticket from scanner input. Scanners usually end their input with Enter, which fires
/// onSubmit.
/// </summary>
public class ClaimInputManager : MonoBehaviour
{
    [Header("UI References")]
    public TMP_InputField claimInputField;  // Assigned in Inspector
    public Button claimButton;              // Assigned in Inspector

    void Start()
    {
        // Listen for barcode scanner input (usually ends with Enter)
        claimInputField.onSubmit.AddListener(OnBarcodeScanned);

        // Ensure input field is focused when the scene starts
        claimInputField.ActivateInputField();

        // Also hook up the button click
        claimButton.onClick.AddListener(() => OnBarcodeScanned(claimInputField.text));
    }

    void OnBarcodeScanned(string scannedText)
    {
        Debug.Log("📷 Barcode scanned: " + scannedText);

        // ✅ Trigger claim via ApiHandler
        ApiHandler.Instance.OnClaimButtonClicked(scannedText);

        // 🔁 Clear and refocus input field for next scan
        claimInputField.text = "";
        claimInputField.ActivateInputField();
    }
}
}
