/*
 * Acts as a drop target for DraggableChip objects. While any chip is being dragged it shows
 * objectInZone, otherwise objectNotInZone. A chip released over it is reported to its source bet
 * and destroyed, unless UIManager says the bet is already accepted.
 */
using VALNEVAN;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropZone : MonoBehaviour, IDropHandler
{
    [Header("Zone States")]
    public GameObject objectNotInZone;      // Object shown when chip is NOT in zone
    public GameObject objectInZone;         // Object shown when chip IS in zone

    /// <summary>
    /// Subscribes to the static drag events only while enabled. Removing the handlers in OnDisable
    /// keeps a disabled or destroyed zone from being called.
    /// </summary>
    private void OnEnable()
    {
        DraggableChip.OnDragStarted += ShowInZone;
        DraggableChip.OnDragEnded += ShowNotInZone;
    }

    private void OnDisable()
    {
        DraggableChip.OnDragStarted -= ShowInZone;
        DraggableChip.OnDragEnded -= ShowNotInZone;
    }

    private void Start()
    {
        ShowNotInZone();
    }

    private void ShowInZone()
    {
        if (objectNotInZone != null)
        {
            objectNotInZone.SetActive(false);
        }

        if (objectInZone != null)
        {
            objectInZone.SetActive(true);
        }
    }

    private void ShowNotInZone()
    {
        if (objectInZone != null)
        {
            objectInZone.SetActive(false);
        }

        if (objectNotInZone != null)
        {

            objectNotInZone.SetActive(true);
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Once the bet is accepted, drops are ignored and the chip is not destroyed here.
        if(UIManager.Instance != null && UIManager.Instance.isBetAccepted == true)
        { return; }
        DraggableChip chip = eventData.pointerDrag.GetComponent<DraggableChip>();
        if (chip == null) return;

        // Destroy takes effect at the end of the frame, so marking the chip first lets any code
        // that still runs in this frame see that it was dropped.
        chip.MarkAsDropped();

        // ✅ Notify source RetailerBet when a chip is dropped *into* this zone
        if (chip.SourceBet != null)
        {
            chip.SourceBet.NotifyChipDropped();
        }

        Destroy(chip.gameObject);
        ShowNotInZone();
        Debug.Log("Chip Dropped Successfully");
    }

}
