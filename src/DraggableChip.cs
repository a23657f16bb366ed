/*
 * Lets a UI chip be dragged across the root canvas. When the drag ends, the chip snaps back to its
 * original parent and position unless MarkAsDropped was called during the drag. The static
 * IsDragging flag and the OnDragStarted and OnDragEnded events publish drag state to other code.
 * Dragging is refused while UIManager reports a bet as accepted; this is checked once at drag
 * start, and dragBlocked then turns OnDrag and OnEndDrag into no-ops.
 */
using System;
using VALNEVAN;
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableChip : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static event Action OnDragStarted;
    public static event Action OnDragEnded;
    public static bool IsDragging;

    public BetAmount SourceBet;

    private RectTransform rectTransform;
    private Canvas canvas;
    private CanvasGroup canvasGroup;
    private Transform originalParent;
    private Vector2 originalPosition;
    private Vector2 pointerOffset;
    private bool wasDropped;
    private bool dragBlocked;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Positions are computed in root canvas space. Awake needs a Canvas above this object, or
        // GetComponentInParent yields null and this line throws.
        canvas = GetComponentInParent<Canvas>().rootCanvas;

        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Captured once, so a change to isBetAccepted mid-drag neither stops nor starts the drag.
        dragBlocked = UIManager.Instance != null && UIManager.Instance.isBetAccepted;
        if (dragBlocked)
            return;

        IsDragging = true;
        wasDropped = false;
        OnDragStarted?.Invoke();
        originalParent = rectTransform.parent;
        originalPosition = rectTransform.anchoredPosition;

        // Reparenting to the root canvas appends the chip as its last child so it draws over the
        // other elements. Passing true keeps its on-screen position.
        rectTransform.SetParent(canvas.transform, true);
        // Turning off raycast blocking lets drop targets under the pointer receive the events
        // instead of the chip itself.
        canvasGroup.blocksRaycasts = false;

        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform, eventData.position, eventData.pressEventCamera, out localPoint);
        // Keeps the point where the chip was grabbed. A chip at (100,50) grabbed at (90,40) stores
        // (10,10) and follows the pointer with that offset.
        pointerOffset = rectTransform.anchoredPosition - localPoint;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragBlocked)
            return;

        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform, eventData.position, eventData.pressEventCamera, out localPoint);
        rectTransform.anchoredPosition = localPoint + pointerOffset;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragBlocked)
            return;

        IsDragging = false;
        canvasGroup.blocksRaycasts = true;
        OnDragEnded?.Invoke();

        // Unity's input module sends the drop event before end-drag, so a drop target that calls
        // MarkAsDropped prevents this snap-back.
        if (!wasDropped)
        {
            rectTransform.SetParent(originalParent, true);
            rectTransform.anchoredPosition = originalPosition;
        }
    }

    public void MarkAsDropped()
    {
        wasDropped = true;
    }
}
