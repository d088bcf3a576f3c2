/*
 * Menu item that edits a named public field through reflection. Start resolves the field once, on
 * a type named by componentName or on a component of referenceObject. Float and int fields step by
 * increment within optional wrap-around limits, and bool fields toggle in either direction. The
 * shown value is the number, rounded to hundredths for floats, or a name from valueNames when an
 * int or bool is inside that array. The adjust and display methods need Start to have run first.
 */
using UnityEngine;
using TMPro;
using System;
using System.Reflection;

public class ReflectionAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    public GameObject referenceObject;
    public string componentName;
    public bool componentIsGlobalType;
    public string fieldName;
    public NumericType numericType;
    /// <summary>
    /// Only used for the component lookup; in the type-name path, the target is always null.
    /// </summary>
    public bool isStatic;
    public bool hasMinimum;
    public int minimumValue;
    public bool hasMaximum;
    public int maximumValue;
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

    private FieldInfo fieldInfo;
    private Component componentToUse;

    private void Start()
    {
        if (componentIsGlobalType)
        {
            // Type.GetType needs an assembly-qualified name for types outside this assembly. The
            // field is then always accessed with a null target, so it must be static.
            var type = Type.GetType(componentName);
            if (type == null)
                Debug.Log("Reflection error: type could not be found!");
            fieldInfo = type.GetField(fieldName);
            componentToUse = null;
        }
        else
        {            
            // Finds the component on referenceObject by its type name.
            var component = referenceObject.GetComponent(componentName);
            if (component == null)
                Debug.Log("Reflection error: component could not be found!");
            fieldInfo = component.GetType().GetField(fieldName);
            if (isStatic)
                componentToUse = null;
            else
                componentToUse = component;
        }
    }

    public void AdjustLeft()
    {
        if (numericType == NumericType.Float)
        {
            float value = (float)fieldInfo.GetValue(componentToUse);
            value -= increment;
            if (hasMinimum)
            {
                // Below the minimum (0.0001 slack for float rounding), the value wraps to the
                // maximum if one is set, otherwise the step is undone; e.g. int min 1, max 5,
                // increment 2: 2 becomes 0, then 5.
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
            fieldInfo.SetValue(componentToUse, value);
        }
        else if (numericType == NumericType.Int)
        {
            int value = (int)fieldInfo.GetValue(componentToUse);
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
            fieldInfo.SetValue(componentToUse, value);
        }
        else if (numericType == NumericType.Bool)
        {
            // Bools ignore the limits and simply flip.
            fieldInfo.SetValue(componentToUse, !(bool)fieldInfo.GetValue(componentToUse));
        }
        else
        {
            throw new NotImplementedException();
        }
    }

    public void AdjustRight()
    {
        if (numericType == NumericType.Float)
        {
            float value = (float)fieldInfo.GetValue(componentToUse);
            value += increment;
            if (hasMaximum)
            {
                // Past the maximum, the value wraps to the minimum if set, otherwise the step is
                // undone; e.g. float 4.5, increment 1, max 5: 5.5 exceeds 5.0001, so with min 0 it
                // becomes 0.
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
            fieldInfo.SetValue(componentToUse, value);
        }
        else if (numericType == NumericType.Int)
        {
            int value = (int)fieldInfo.GetValue(componentToUse);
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
            fieldInfo.SetValue(componentToUse, value);
        }
        else if (numericType == NumericType.Bool)
        {
            fieldInfo.SetValue(componentToUse, !(bool)fieldInfo.GetValue(componentToUse));
        }
        else
        {
            throw new NotImplementedException();
        }
    }

    public string GetCurrentValue()
    {
        if (numericType == NumericType.Float)
        {
            float value = (float)fieldInfo.GetValue(componentToUse);
            // Rounds to hundredths, e.g. 1.23456 shows as 1.23.
            value = Mathf.Round(value * 100f) / 100f;
            return value.ToString();
        }
        else
        {
            int value;
            if (numericType == NumericType.Int)
            {
                value = (int)fieldInfo.GetValue(componentToUse);
            }
            else if (numericType == NumericType.Bool)
            {
                // Bools map to 0 and 1 so that valueNames can label them.
                value = (bool)fieldInfo.GetValue(componentToUse) ? 1 : 0;
            }
            else
            {
                throw new NotImplementedException();
            }

            // Negative values, or values past the end of valueNames, fall back to the plain
            // number.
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
