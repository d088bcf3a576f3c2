/*
 * Builds and draws a grapple chain between the marble and a pivot. Grapple spawns a row of jointed
 * stick rigidbodies from the marble to the pivot, seeds them with the marble's swing and builds
 * the chain mesh. Update refreshes the mesh vertices from the sticks each frame and ends the
 * grapple from input. StopGrappling destroys the pivot and every stick.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrapplePower : MonoBehaviour
{
    public GameObject stickPrefab;
    float stickLength = 1f;

    public MeshFilter chain;

    public AudioSource hitSource, rustleSource;
    public AudioClip hitSound;

    bool grappling;
    bool wasHoldingLeft;

    Rigidbody pivot; List<Rigidbody> segments;

    Mesh chainMesh;

    // Start is called before the first frame update
    void Start()
    {
        segments = new List<Rigidbody>();
        chainMesh = new Mesh();
        chain.mesh = chainMesh;

        // The chain mesh is built from world positions, so its transform is placed at the origin
        // with unit scale.
        chain.transform.position = Vector3.zero;
        chain.transform.localScale = Vector3.one;
    }

    public void Grapple(Rigidbody newPivot)
    {
        if (!grappling)
        {
            hitSource.PlayOneShot(hitSound);
            rustleSource.Play();
        }
        else
        {
            //A new shot replaces the chain already hanging
            Destroy(pivot.gameObject);
            foreach (var r in segments)
            {
                Destroy(r.gameObject);
            }
            segments.Clear();
        }

        grappling = true;
        wasHoldingLeft = true;

        pivot = newPivot;

        Vector3 startPos = transform.position + transform.up * 0.2f;
        Vector3 endPos = pivot.position;

        float dist = (endPos - startPos).magnitude;
        float numSegmentsFloat = dist / stickLength;
        // Segments are about one stick length each, clamped to 2-300; a distance of 7.4 gives 7
        // sticks of 7.4/7 ≈ 1.06.
        int numSegments = Mathf.RoundToInt(numSegmentsFloat);
        numSegments = Mathf.Max(2, Mathf.Min(numSegments, 300));

        float stickLengthModified = dist / numSegments;

        Rigidbody lastObj = GetComponent<Rigidbody>();

        Quaternion rot = Quaternion.FromToRotation(Vector3.up, (endPos - startPos).normalized);
        // The marble's body is the first link, so it is turned to point up along the chain.
        lastObj.rotation = rot;

        Vector3 posOffset = lastObj.position - pivot.position;
        // The marble's angular velocity about the pivot, ω = r×v/|r|²; each stick gets ω×(its
        // offset from the pivot) so the chain starts out swinging with the marble.
        Vector3 angularVelocity = (Vector3.Cross(posOffset, lastObj.velocity)) / posOffset.sqrMagnitude;

        for (int i = 0; i < numSegments; i++)
        {
            // Stick i is centred at (0.5 + i) segment lengths from the start.
            Vector3 stickPos = startPos + (endPos - startPos).normalized * stickLengthModified * (0.5f + i);

            GameObject newStick = Instantiate(stickPrefab, stickPos, rot);
            newStick.GetComponent<CapsuleCollider>().height = stickLengthModified;

            Rigidbody stickBody = newStick.GetComponent<Rigidbody>();
            stickBody.velocity = Vector3.Cross(angularVelocity, stickPos - endPos);
            
            CharacterJoint cj = newStick.GetComponent<CharacterJoint>();
            cj.connectedBody = lastObj;
            // Each stick's joint is anchored at its lower end to the previous body; only the first
            // stick, joined to the marble, gets 15-degree swing limits.
            cj.anchor = -Vector3.up * (stickLengthModified / 2f);
            if (i == 0)
            {
                SoftJointLimit sjl;
                sjl = new SoftJointLimit();
                sjl.limit = 15f;
                cj.swing1Limit = sjl;
                cj.swing2Limit = sjl;
            }

            segments.Add(stickBody);
            lastObj = stickBody;
        }

        // Closes the chain by joining the pivot to the last stick.
        pivot.GetComponent<CharacterJoint>().connectedBody = lastObj;

        // Triangles and UVs depend only on the stick count, so they are built once here; Update
        // rebuilds only the vertices.
        GenerateVertices();
        GenerateTriangles();
        GenerateUVs();
    }

    public bool IsGrappling()
    {
        return grappling;
    }

    // Update is called once per frame
    void Update()
    {
        chain.GetComponent<MeshRenderer>().enabled = grappling;

        if (grappling)
        {
            GenerateVertices();
            // Rustle volume follows marble speed: 10 units/s gives 0.5, and 20 or more gives full
            // volume.
            rustleSource.volume = Mathf.Clamp01(GetComponent<Rigidbody>().velocity.magnitude / 20f);
        }

        // wasHoldingLeft stays true until the grapple control is released after the shot. A later
        // press then ends the grapple, and so does the alt control dropping to 0.5 or below.
        if (grappling && ModuleLists.GetControl("grapple") <= 0.5f && wasHoldingLeft)
        {
            wasHoldingLeft = false;
        }

        if (grappling && (
            ModuleLists.GetAltControl("grapple") <= 0.5f ||
            !wasHoldingLeft && ModuleLists.GetControl("grapple") > 0.5f)
            )
        {
            StopGrappling();
        }
    }

    public void StopGrappling()
    {
        if (!grappling)
        {
            return;
        }

        rustleSource.Stop();

        grappling = false;

        Destroy(pivot.gameObject);
        pivot = null;

        foreach (var r in segments)
        {
            Destroy(r.gameObject);
        }

        segments.Clear();
    }

    void GenerateVertices()
    {
        // There is a ring of four vertices at each stick's lower end and centre, plus one ring at
        // the last stick's upper end, so n sticks give 2n+1 rings; 2 sticks give 5 rings and 20
        // vertices.
        int numSegments = segments.Count * 2 + 1;

        int numVerts = 4 * numSegments;

        float width = 0.05f;

        Vector3[] verts = new Vector3[numVerts];

        for (int i = 0; i < numSegments; i++)
        {
            int segmentI = i / 2;
            if (segmentI == segments.Count)
            {
                segmentI--;
            }

            Vector3 p = segments[segmentI].transform.position;
            if (segmentI * 2 == i)
            {
                // Even rings sit half a unit below the stick centre. The final ring, whose index
                // is clamped to the last stick, sits half a unit above it.
                p -= segments[segmentI].transform.up * 0.5f;
            }
            if (segmentI * 2 + 2 == i)
            {
                p += segments[segmentI].transform.up * 0.5f;
            }

            Quaternion rot = segments[segmentI].transform.rotation;

            if (segmentI * 2 == i && segmentI > 0)
            {
                // Joint rings after the first blend the orientations of the two sticks meeting
                // there.
                rot = Quaternion.Slerp(rot, segments[segmentI - 1].transform.rotation, 0.5f);
            }

            Vector3 up = rot * Vector3.forward;
            Vector3 right = rot * Vector3.right;

            verts[4 * i + 0] = p - right * width;
            verts[4 * i + 1] = p + right * width;
            verts[4 * i + 2] = p - up    * width;
            verts[4 * i + 3] = p + up    * width;
        }

        chainMesh.vertices = verts;
        chainMesh.RecalculateBounds();
    }

    void GenerateTriangles()
    {
        // Counts indices, not triangles: each of the 2n gaps between rings gets 24 indices, which
        // make eight triangles.
        int numTris = segments.Count * 2 * 24;
        int[] tris = new int[numTris];

        for (int i = 0; i < numTris; i += 24)
        {
            // Joins ring q to ring q+1: vertices 0,1 with 4,5 form one strip and 2,3 with 6,7 the
            // crossing strip. Each triangle is emitted with both windings so both sides render.
            int quadIndex = (i / 24) * 4;
            
            tris[i + 0] = quadIndex + 0;
            tris[i + 1] = quadIndex + 1;
            tris[i + 2] = quadIndex + 4;

            tris[i + 3] = quadIndex + 1;
            tris[i + 4] = quadIndex + 4;
            tris[i + 5] = quadIndex + 5;

            tris[i + 6] = quadIndex + 0;
            tris[i + 7] = quadIndex + 4;
            tris[i + 8] = quadIndex + 1;

            tris[i + 9] = quadIndex + 4;
            tris[i + 10] = quadIndex + 1;
            tris[i + 11] = quadIndex + 5;
            

            tris[i + 12] = quadIndex + 2;
            tris[i + 13] = quadIndex + 3;
            tris[i + 14] = quadIndex + 6;

            tris[i + 15] = quadIndex + 3;
            tris[i + 16] = quadIndex + 6;
            tris[i + 17] = quadIndex + 7;

            tris[i + 18] = quadIndex + 2;
            tris[i + 19] = quadIndex + 6;
            tris[i + 20] = quadIndex + 3;

            tris[i + 21] = quadIndex + 6;
            tris[i + 22] = quadIndex + 3;
            tris[i + 23] = quadIndex + 7;
        }

        chainMesh.triangles = tris;
        chainMesh.RecalculateBounds();
    }

    void GenerateUVs()
    {
        int numSegments = segments.Count * 2 + 1;
        Vector2[] uvs = new Vector2[4 * numSegments];

        for (int i = 0; i < numSegments; i++)
        {
            // U runs across each strip; V advances by 2 per ring, with the second strip's pair
            // half a unit further on.
            uvs[4 * i + 0] = new Vector2(0f, 2 * i + 0);
            uvs[4 * i + 1] = new Vector2(1f, 2 * i + 0);
            uvs[4 * i + 2] = new Vector2(0f, 2 * i + 0.5f);
            uvs[4 * i + 3] = new Vector2(1f, 2 * i + 0.5f);
        }

        chainMesh.uv = uvs;
    }
}
