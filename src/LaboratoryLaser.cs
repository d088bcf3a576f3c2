/*
 * Traces a laser each frame by raycasting from this object along its local +z, and builds a tube
 * mesh along the path. The mesh is rebuilt only when the path's points change. The path is kept in
 * local space as matched lists of points and directions. A LaserReceptacle hit notifies the
 * receptacle, force fields are passed straight through, a LaserRedirectBlock bends the beam a
 * quarter turn, and any other hit ends the path. A ray that hits nothing ends it with a large loop
 * below.
 */
using UnityEngine;
using System.Collections.Generic;

public class LaboratoryLaser : MonoBehaviour
{
    private Mesh laserMesh;
    private List<Vector3> lineVertices;
    private List<Vector3> lineTangents;
    private List<Vector3> previousTrajectory;

    // Start is called before the first frame update
    void Start()
    {
        lineVertices = new List<Vector3>();
        lineTangents = new List<Vector3>();

        ComputeLaserTrajectory();

        // This is a copy rather than a shared list, because ComputeLaserTrajectory clears and
        // refills lineVertices in place.
        previousTrajectory = new List<Vector3>(lineVertices);
        
        laserMesh = new Mesh();

        GenerateMeshVertices();
        GenerateMeshTriangles();

        GetComponent<MeshFilter>().mesh = laserMesh;
    }

    // Update is called once per frame
    void Update()
    {
        ComputeLaserTrajectory();

        bool unchanged = true;
        if (previousTrajectory.Count != lineVertices.Count)
        {
            unchanged = false;
        }
        else
        {
            for (int i = 0; i < previousTrajectory.Count; i++)
            {
                if (previousTrajectory[i] != lineVertices[i])
                {
                    unchanged = false;
                    break;
                }
            }
        }

        if (!unchanged)
        {
            // Clear drops the old triangles first, since Unity rejects a vertex array smaller than
            // what the current triangles index.
            laserMesh.Clear();

            GenerateMeshVertices();
            GenerateMeshTriangles();
        }

        previousTrajectory = new List<Vector3>(lineVertices);
    }

    private void ComputeLaserTrajectory()
    {
        lineVertices.Clear();
        lineTangents.Clear();

        lineVertices.Add(new Vector3(0, 0, 0));
        lineTangents.Add(new Vector3(0, 0, 1));

        // At most 20 raycasts per trace, which ends the loop even if redirect blocks send the beam
        // around in a cycle.
        int catchEquilibrium = 0;
        while (catchEquilibrium < 20)
        {
            catchEquilibrium++;

            // Each ray starts 0.1 behind the last point along the last direction, e.g. 0.05 past a
            // force-field hit after its 0.15 step.
            Vector3 lastVertex = transform.TransformPoint(lineVertices[lineVertices.Count - 1] - lineTangents[lineTangents.Count - 1] * 0.1f);
            Vector3 lastTangent = transform.TransformDirection(lineTangents[lineTangents.Count - 1]);

            RaycastHit hit;
            // On a miss, the path runs 500 units on, drops 1000 units, runs back to 500 behind the
            // ray start, and rises again, all with the same direction.
            if (!Physics.Raycast(lastVertex, lastTangent, out hit))
            {
                lineVertices.Add(transform.InverseTransformPoint(lastVertex + lastTangent * 500));
                lineTangents.Add(lineTangents[lineTangents.Count - 1]);

                lineVertices.Add(transform.InverseTransformPoint(lastVertex + lastTangent * 500 - Vector3.up * 1000));
                lineTangents.Add(lineTangents[lineTangents.Count - 1]);

                lineVertices.Add(transform.InverseTransformPoint(lastVertex - lastTangent * 500 - Vector3.up * 1000));
                lineTangents.Add(lineTangents[lineTangents.Count - 1]);

                lineVertices.Add(transform.InverseTransformPoint(lastVertex - lastTangent * 500));
                lineTangents.Add(lineTangents[lineTangents.Count - 1]);

                break;
            }

            lineVertices.Add(transform.InverseTransformPoint(hit.point));
            lineTangents.Add(lineTangents[lineTangents.Count - 1]);

            LaserReceptacle hitReceptacle = hit.collider.GetComponent<LaserReceptacle>();
            if (hitReceptacle != null)
            {
                // Called on every frame the beam touches the receptacle, which LaserReceptacle
                // treats as a keep-alive.
                hitReceptacle.GetLasered();
            }

            SonicSurface forceField = hit.collider.GetComponent<SonicSurface>();
            if (forceField != null && forceField.isForceField)
            {
                // A force field adds a point 0.15 past the hit, and the trace continues straight
                // on from there.
                lineVertices.Add(transform.InverseTransformPoint(hit.point) + lineTangents[lineTangents.Count - 1] * 0.15f);
                lineTangents.Add(lineTangents[lineTangents.Count - 1]);

                continue;
            }

            LaserRedirectBlock hitBlock = hit.collider.GetComponent<LaserRedirectBlock>();
            if (hitBlock == null)
            {
                break;
            }

            // The pivot is the block's centre pushed out along the hit normal and sideways by
            // blockRadius (side chosen by isCCW), at the laser's height. The beam swings about it
            // in five 15° steps, since -90 / 6 is exactly -15 in integer division. It ends at a
            // final point turned 90°, leaving along ±blockRadius.
            Vector3 blockMid = hitBlock.transform.position;
            Vector3 blockRadius = Vector3.Cross(hit.normal, Vector3.up);

            Vector3 hitPoint;
            float angle;
            Vector3 midPoint;
            Vector3 finalTangent;
            if (hitBlock.isCCW)
            {
                hitPoint = blockMid - blockRadius + hit.normal + Vector3.up * (transform.position.y - blockMid.y);
                // midPoint is the hit point turned 90° about the pivot, using the cross product
                // with up.
                midPoint = hitPoint + Vector3.Cross(hit.point - hitPoint, Vector3.up);
                angle = -90 / 6;

                finalTangent = -blockRadius;
            }
            else
            {
                hitPoint = blockMid + blockRadius + hit.normal + Vector3.up * (transform.position.y - blockMid.y);
                midPoint = hitPoint - Vector3.Cross(hit.point - hitPoint, Vector3.up);
                angle = 90 / 6;

                finalTangent = blockRadius;
            }

            for (int i = 1; i < 6; i++)
            {
                lineVertices.Add(transform.InverseTransformPoint(hitPoint + Quaternion.AngleAxis(angle * i, Vector3.up) * (hit.point - hitPoint)));
                lineTangents.Add(transform.InverseTransformDirection(Quaternion.AngleAxis(angle * i, Vector3.up) * lastTangent));
            }

            lineVertices.Add(transform.InverseTransformPoint(midPoint));
            lineTangents.Add(transform.InverseTransformDirection(finalTangent));
        }
    }

    /// <summary>
    /// Four vertices per path point form a diamond cross-section of half-width 0.05: sideways, up,
    /// the opposite side, then down. Sideways is perpendicular to both the direction and up.
    /// </summary>
    private void GenerateMeshVertices()
    {
        Vector3[] vertices = new Vector3[4 * lineVertices.Count];
        for (int i = 0; i < lineVertices.Count; i++)
        {
            Vector3 sideVector = Vector3.Cross(Vector3.up, lineTangents[i]);

            // Compute our 4 vertex locations relative to lineVertices
            vertices[4 * i] = lineVertices[i] + sideVector * 0.05f;
            vertices[4 * i + 1] = lineVertices[i] + Vector3.up * 0.05f;
            vertices[4 * i + 2] = lineVertices[i] - sideVector * 0.05f;
            vertices[4 * i + 3] = lineVertices[i] - Vector3.up * 0.05f;
        }

        laserMesh.vertices = vertices;
    }

    /// <summary>
    /// Each segment between path points i and i + 1 gets 24 indices, eight triangles forming four
    /// quads. Each quad joins corner k of ring i (4i + k) and ring i + 1 (4i + 4 + k) to corner k +
    /// 1, with corner 3 wrapping to corner 0. So n points give 24(n - 1) indices.
    /// </summary>
    private void GenerateMeshTriangles()
    {
        int[] triangles = new int[24 * (lineVertices.Count - 1)];
        for (int i = 0; i < lineVertices.Count - 1; i++)
        {
            triangles[24 * i] = 4 * i;
            triangles[24 * i + 1] = 4 * i + 1;
            triangles[24 * i + 2] = 4 * i + 4;

            triangles[24 * i + 3] = 4 * i + 1;
            triangles[24 * i + 4] = 4 * i + 5;
            triangles[24 * i + 5] = 4 * i + 4;

            triangles[24 * i + 6] = 4 * i + 1;
            triangles[24 * i + 7] = 4 * i + 2;
            triangles[24 * i + 8] = 4 * i + 5;

            triangles[24 * i + 9] = 4 * i + 2;
            triangles[24 * i + 10] = 4 * i + 6;
            triangles[24 * i + 11] = 4 * i + 5;

            triangles[24 * i + 12] = 4 * i + 2;
            triangles[24 * i + 13] = 4 * i + 3;
            triangles[24 * i + 14] = 4 * i + 6;

            triangles[24 * i + 15] = 4 * i + 3;
            triangles[24 * i + 16] = 4 * i + 7;
            triangles[24 * i + 17] = 4 * i + 6;

            triangles[24 * i + 18] = 4 * i + 3;
            triangles[24 * i + 19] = 4 * i + 0;
            triangles[24 * i + 20] = 4 * i + 7;

            triangles[24 * i + 21] = 4 * i + 0;
            triangles[24 * i + 22] = 4 * i + 4;
            triangles[24 * i + 23] = 4 * i + 7;
        }

        laserMesh.triangles = triangles;
    }
}
