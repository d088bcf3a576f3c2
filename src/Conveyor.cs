using System.Collections.Generic;
using UnityEngine;

//A moving belt: the things stuck on it (a grapple's pivot) ride along at the belt's speed, along its local direction
public class Conveyor : MonoBehaviour
{
    public Vector3 beltVelocity = Vector3.forward;

    private List<Transform> children = new List<Transform>();

    public void RegisterChild(Transform child)
    {
        children.Add(child);
    }

    private void FixedUpdate()
    {
        children.RemoveAll(child => child == null);
        foreach (Transform child in children)
        {
            child.position += transform.TransformDirection(beltVelocity) * Time.deltaTime;
        }
    }
}
