/*
 * Passes drag events to other components only after the pointer has moved far enough from where it
 * was pressed. Each enabled threshold must be met. The begin, drag and end calls reach the targets
 * in order, and an end call goes out only when a begin was sent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class GameEngineOnDragPropagator : MonoBehaviour,
IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Each target must implement all three drag handler interfaces, or the casts below throw
    /// InvalidCastException.
    /// </summary>
    public Component[] targets;
    /// <summary>
    /// A value of zero or less turns that check off.
    /// </summary>
    public float threshold;
    public float thresholdHorizonal;
    public float thresholdVertical;

    private bool beginCalled = false;

    private bool IsThresholdReached(PointerEventData eventData)
    {
        // With thresholdHorizonal 20, a press at x 100 and the pointer now at x 115, the offset is
        // 15. That is below 20, so the check fails and the event is dropped.
        return ((thresholdHorizonal <= 0) || (Math.Abs(eventData.pressPosition.x - eventData.position.x) >= thresholdHorizonal)) &&
            ((thresholdVertical <= 0) || (Math.Abs(eventData.pressPosition.y - eventData.position.y) >= thresholdVertical)) &&
            ((threshold <= 0) || (Vector3.Distance(eventData.pressPosition, eventData.position) >= threshold));
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!IsThresholdReached(eventData))
        {
            return;
        }

        // Records that targets received a begin, so OnEndDrag and OnDrag know whether to send one.
        beginCalled = true;
        foreach (Component target in targets)
        {
            ((IBeginDragHandler)target).OnBeginDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (beginCalled)
        {
            foreach (Component target in targets)
            {
                ((IEndDragHandler)target).OnEndDrag(eventData);
            }
        }
        // Reset on every end, so the next drag starts without a begin sent.
        beginCalled = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!IsThresholdReached(eventData))
        {
            return;
        }

        if (!beginCalled)
        {
            // The engine's own begin event can arrive before the threshold is met. In that case a
            // begin is sent here, the first time a drag crosses it.
            OnBeginDrag(eventData);
        }

        foreach (Component target in targets)
        {
            ((IDragHandler)target).OnDrag(eventData);
        }
    }
}
