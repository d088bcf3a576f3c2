/*
 * Passes left and right presses to inspector events, and reads its label from OneMessage.value, so
 * the value event must set it before returning.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class EventAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    public UnityEvent leftEvent;
    public UnityEvent rightEvent;
    public UnityEvent valueEvent;

    public void AdjustLeft()
    {
        leftEvent.Invoke();
    }

    public void AdjustRight()
    {
        rightEvent.Invoke();
    }

    public string GetCurrentValue()
    {
        valueEvent.Invoke();
        return OneMessage.value;
    }
}
