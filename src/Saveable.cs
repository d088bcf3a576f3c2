using UnityEngine;

public abstract class Saveable : MonoBehaviour
{
    public string identifier;
    public abstract string Save(); //This will be called when the player is saving
    public abstract void Load(string saveData); //This will be called if this object exists in the save data when it is loaded
}
