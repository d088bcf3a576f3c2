using UnityEngine;

// A switch whose on/off state another script reads (a class, so that the inspector can hold it)
public abstract class HasBoolean : MonoBehaviour
{
    public abstract bool GetBoolValue();
}
