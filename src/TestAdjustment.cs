/*
 * Minimal menu item whose value is a private counter: left decrements it and right increments it.
 */
using UnityEngine;
using TMPro;

public class TestAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    int value;

    public void AdjustLeft()
    {
        value--;
    }

    public void AdjustRight()
    {
        value++;
    }

    public string GetCurrentValue()
    {
        return value.ToString();
    }
}
