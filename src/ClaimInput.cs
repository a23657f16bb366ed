using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.UI; // Add this for Selectable

public class ClaimInput : MonoBehaviour
{
    public TMP_InputField barcodeInputField;

    private bool hasTriggeredClaim = false; // To avoid repeated triggers

    void Start()
    {
        Debug.Log("🎯 ClaimInput initialized");
        // Ten characters is both the input cap and the claim trigger, so a full field is exactly
        // one complete barcode.
        barcodeInputField.characterLimit = 10;
        barcodeInputField.onValueChanged.AddListener(OnBarcodeChanged);
    }

    private void OnBarcodeChanged(string value)
    {
        Debug.Log("✏️ onValueChanged: " + value);

        // The flag stops a second claim while the field stays at ten characters; it is only
        // re-armed once the length drops below ten or the field is cleared.
        if (value.Length == 10 && !hasTriggeredClaim)
        {
            hasTriggeredClaim = true; // Prevent repeated triggers
            Debug.Log("✅ Triggering claim for: " + value);
            StartCoroutine(DelayedClaim(value));
        }
        else if (value.Length < 10)
        {
            hasTriggeredClaim = false; // Allow new trigger if user backspaces
        }
    }

    private IEnumerator DelayedClaim(string barcode)
    {
        // Wait 0.1s to let TMP finish processing input (react to barcode)
        yield return new WaitForSeconds(0.1f);
        TryClaimTicket(barcode);
    }

    private void TryClaimTicket(string barcode)
    {
        Debug.Log("🚀 Attempting to claim ticket with barcode: " + barcode);

        // Clear the field first
        barcodeInputField.text = "";
        // Clearing the text fires onValueChanged with an empty string, which also resets the flag;
        // the explicit reset keeps that independent of event order.
        hasTriggeredClaim = false;

        // Keep focus ready for next scan
        barcodeInputField.Select();
        barcodeInputField.ActivateInputField();
    }
}
