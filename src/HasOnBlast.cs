using UnityEngine;

//Told by the marble where it blasted (MarbleControl.RegisterBlast)
public interface HasOnBlast
{
    void OnBlast(Vector3 position);
}
