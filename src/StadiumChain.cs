/*
 * Lays out a closed chain of links around a stadium shape, made of two straight runs of length
 * joined by half circles of radius, and scrolls it by the other transform's unwrapped turns.
 * GetPosition maps a link parameter to a point on the loop, and UpdateLinks places and turns every
 * link from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class StadiumChain : MonoBehaviour
{
    public GameObject chainPrefab;
    public Transform other;
    public Vector3 otherAxis = Vector3.up;

    public float radius = 2f;
    public float length = 10f;

    public bool spawnPegs;
    public GameObject pegPrefab;
    
    private List<Transform> links;
    
    private int windings;
    private float offset;
    private float previousRotation;

    private Vector3 GetPosition(float i)
    {
        // Negative parameters are shifted by 100 loop lengths before the modulo, which covers
        // offsets down to −100 loops.
        if(i < 0f)
            i += links.Count * 100;

        i %= links.Count;

        // Straights hold two links per unit and each half circle holds 6 × radius links; radius 2
        // and length 10 put the straights at [0,20) and [32,52) and the arcs at [20,32) and
        // [52,64).
        if(i < 2f * length)
            return new Vector3(radius, 0f, i * 0.5f);
        else if(i < 2f * length + 6f * radius)
        {
            float to = Mathf.PI * (i - 2f * length) / (6f * radius);
            return new Vector3(radius * Mathf.Cos(to), 0f, length + radius * Mathf.Sin(to));
        }
        else if(i < 4f * length + 6f * radius)
            return new Vector3(-radius, 0f, (4f * length + 6f * radius - i) * 0.5f);
        else
        {
            float to = Mathf.PI * (i - 4f * length) / (6f * radius);
            return new Vector3(radius * Mathf.Cos(to), 0f, radius * Mathf.Sin(to));
        }
    }

    private void UpdateLinks()
    {
        for(int i = 0; i < links.Count; i++)
        {
            Vector3 pos1 = GetPosition(i + offset);
            Vector3 pos2 = GetPosition(i + 1 + offset);
            links[i].localPosition = pos1;
            // Each link yaws to face the point of the next link.
            links[i].localEulerAngles = Vector3.up * Vector3.SignedAngle(Vector3.forward, pos2 - pos1, Vector3.up);
        }
    }

    void Start()
    {
        // This matches the loop's parameter span, so the last link meets the first.
        int linkCount = Mathf.RoundToInt(12f * radius + 4f * length);

        links = new List<Transform>();

        for(int i = 0; i < linkCount; i++)
        {
            GameObject link = Instantiate(chainPrefab, transform);
            links.Add(link.transform);

            if(spawnPegs && i % 31 == 0)
            {
                GameObject newPegObject = Instantiate(pegPrefab, link.transform);
                newPegObject.transform.localPosition = Vector3.zero;
            }
        }

        UpdateLinks();

        previousRotation = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);
        offset = 0f;
    }

    void Update()
    {
        float angle = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);

        if(angle - previousRotation > 180f)
            windings -= 1;
        else if(angle - previousRotation < -180f)
            windings += 1;

        previousRotation = angle;

        // One turn scrolls 12 × radius links, the count on both half circles.
        offset = -(angle + 360f * windings) * (12f * radius) / 360f;
        
        UpdateLinks();
    }
}
