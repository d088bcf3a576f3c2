/*
 * Holds two effect object references and has no behaviour of its own.
 */
using UnityEngine;

public class CameraHeat : MonoBehaviour
{
    public GameObject heatEffect;
    public GameObject volumetricEffect;
}
