/*
 * Credits an ion's value to IonInventory, either silently or by spawning the prefab at a position
 * with FlyToMarble so that it homes on the first Player-tagged object.
 */
using UnityEngine;

public class GivesIon : MonoBehaviour
{
    public GameObject ionPrefab;

    /**
     * Adds the ion to the counter for free.
     */
    public void GiveIonSilent()
    {
        IonInventory.instance.AddScoreSilent(ionPrefab.GetComponent<IonCell>().value);
    }

    public void GiveIon( Vector3 position )
    {
        GameObject ion = Object.Instantiate(ionPrefab);
        ion.transform.position = position;
        ion.AddComponent<FlyToMarble>();
    }
}
