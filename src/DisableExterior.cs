/*
 * Hides the exterior object while a collider tagged MainCamera is inside this trigger and shows it
 * again when that collider leaves.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class DisableExterior : MonoBehaviour
{
    public GameObject exterior;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "MainCamera")
        {
            exterior.SetActive(false);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "MainCamera")
        {
            exterior.SetActive(true);
        }
    }
}
