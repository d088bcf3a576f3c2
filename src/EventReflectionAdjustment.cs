/*
 * Menu item that edits a named public field, through reflection, on whatever object getObjectEvent
 * leaves in OneMessage.objValue. Every call invokes that event again and looks the field up anew,
 * so the target may change between presses. Float and int fields step by increment within optional
 * wrap-around limits, and bool fields toggle in either direction. The shown value is the number,
 * rounded to hundredths for floats, or a name from valueNames when an int or bool falls inside
 * that array.
 */
using UnityEngine;
using TMPro;
using System;
using System.Reflection;
using UnityEngine.Events;

[Serializable]
public class EventReflectionAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    public UnityEvent getObjectEvent;

    /// <summary>
    /// GetField's default lookup finds public fields only. For an instance field, isStatic must
    /// stay false, since a null target cannot reach one.
    /// </summary>
    public string fieldName;
    public NumericType numericType;
    public bool isStatic;
    public bool hasMinimum;
    /// <summary>
    /// Limits are ints, even for float fields.
    /// </summary>
    public int minimumValue;
    public bool hasMaximum;
    public int maximumValue;
    /// <summary>
    /// Indexed by the int value, or by 0/1 for bools; values outside the array are shown as
    /// numbers.
    /// </summary>
    public string[] valueNames;

    /// <summary>
    /// Step size; for int fields it is rounded to the nearest whole number each time it is used.
    /// </summary>
    public float increment = 1f;    

    public enum NumericType
    {
        Int,
        Float,
        Bool
    }

    public void AdjustLeft()
    {
        getObjectEvent.Invoke();        
        var obj = OneMessage.objValue;
        var fi = obj.GetType().GetField(fieldName);
        object parent;
        // Reflection reads and writes static fields through a null target.
        if (isStatic) parent = null;
        else parent = obj;

        if (numericType == NumericType.Float)
        {
            float value = (float)fi.GetValue(parent);
            value -= increment;
            if (hasMinimum)
            {
                // Below the minimum (0.0001 slack for float rounding), the value wraps to the
                // maximum if one is set, otherwise the step is undone; e.g. min 0, max 3, value 0:
                // -1 becomes 3.
                if (value < minimumValue - .0001f)
                {
                    if (hasMaximum)
                    {
                        value = maximumValue;
                    }
                    else
                    {
                        value += increment;
                    }
                }
            }
            fi.SetValue(parent, value);
        }
        else if (numericType == NumericType.Int)
        {
            int value = (int)fi.GetValue(parent);
            value -= Mathf.RoundToInt(increment);
            if (hasMinimum)
            {
                if (value < minimumValue)
                {
                    if (hasMaximum)
                    {
                        value = maximumValue;
                    }
                    else
                    {
                        value += Mathf.RoundToInt(increment);
                    }
                }
            }
            fi.SetValue(parent, value);
        }
        else if (numericType == NumericType.Bool)
        {
            // Bools ignore the limits and simply flip.
            fi.SetValue(parent, !(bool)fi.GetValue(parent));
        }
        else
        {
            throw new NotImplementedException();
        }
    }

    public void AdjustRight()
    {
        getObjectEvent.Invoke();
        var obj = OneMessage.objValue;
        var fi = obj.GetType().GetField(fieldName);
        object parent;
        if (isStatic) parent = null;
        else parent = obj;

        if (numericType == NumericType.Float)
        {
            float value = (float)fi.GetValue(parent);
            value += increment;
            if (hasMaximum)
            {
                // Mirror of the left case: past the maximum, the value wraps to the minimum or the
                // step is undone.
                if (value > maximumValue + .0001f)
                {
                    if (hasMinimum)
                    {
                        value = minimumValue;
                    }
                    else
                    {
                        value -= increment;
                    }
                }
            }
            fi.SetValue(parent, value);
        }
        else if (numericType == NumericType.Int)
        {
            int value = (int)fi.GetValue(parent);
            value += Mathf.RoundToInt(increment);
            if (hasMaximum)
            {
                if (value > maximumValue)
                {
                    if (hasMinimum)
                    {
                        value = minimumValue;
                    }
                    else
                    {
                        value -= Mathf.RoundToInt(increment);
                    }
                }
            }
            fi.SetValue(parent, value);
        }
        else if (numericType == NumericType.Bool)
        {
            fi.SetValue(parent, !(bool)fi.GetValue(parent));
        }
        else
        {
            throw new NotImplementedException();
        }
    }

    public string GetCurrentValue()
    {
        getObjectEvent.Invoke();
        var obj = OneMessage.objValue;
        var fi = obj.GetType().GetField(fieldName);
        object parent;
        if (isStatic) parent = null;
        else parent = obj;

        if (numericType == NumericType.Float)
        {
            float value = (float)fi.GetValue(parent);
            // Rounds to hundredths before formatting, e.g. 1.23456 shows as 1.23.
            value = Mathf.Round(value * 100f) / 100f;
            return value.ToString();
        }
        else
        {
            int value;
            if (numericType == NumericType.Int)
            {
                value = (int)fi.GetValue(parent);
            }
            else if (numericType == NumericType.Bool)
            {
                // Bools map to 0 and 1 so that valueNames can label them.
                value = (bool)fi.GetValue(parent) ? 1 : 0;
            }
            else
            {
                throw new NotImplementedException();
            }

            if (value >= 0 && value < valueNames.Length)
            {
                return valueNames[value];
            }
            else
            {
                return value.ToString();
            }
        }
    }
}
