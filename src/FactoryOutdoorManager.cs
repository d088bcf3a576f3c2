using UnityEngine;

//Puts the Factory back as it was before its fight whenever the marble respawns, from its prefab, until it is dead
public class FactoryOutdoorManager : MonoBehaviour
{
    public TheFactory factory;
    public GameObject factoryPrefab;

    private Vector3 pos;
    private Quaternion rot;

    private void Awake()
    {
        pos = factory.transform.position;
        rot = factory.transform.rotation;
    }

    public void ResetBoss()
    {
        if (factory == null || !factory.enabled)
        {
            return;
        }

        GameObject fresh = Instantiate(factoryPrefab, pos, rot, transform);
        Destroy(factory.gameObject);
        factory = fresh.GetComponent<TheFactory>();
    }
}
