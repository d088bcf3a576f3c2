/*
 * Each Update turns the two stored world-space ends into this object's local space, drops last
 * frame's geometry and builds a fresh ribbon through new random node offsets, so the bolt flickers
 * on its own while its ends stay still. The mesh is created on the first Update and handed to this
 * object's MeshFilter, so that component must be present; set_points only stores the ends until
 * then.
 */
using UnityEngine;

//Draws a jagged bolt between two world points, built anew every frame; two equal points hide it
public class LightningMeshGeneration : MonoBehaviour
{
    private const float segmentLength = 0.5f;
    private const float jaggedness = 0.3f;
    private const float width = 0.1f;

    private Vector3 pointA;
    private Vector3 pointB;
    private Mesh mesh;

    public void set_points(Vector3 a, Vector3 b)
    {
        pointA = a;
        pointB = b;
    }

    private void Update()
    {
        if (mesh == null)
        {
            mesh = new Mesh();
            GetComponent<MeshFilter>().mesh = mesh;
        }
        // Cleared before the length test, so the early return below leaves an empty mesh rather
        // than last frame's bolt.
        mesh.Clear();

        Vector3 a = transform.InverseTransformPoint(pointA);
        Vector3 b = transform.InverseTransformPoint(pointB);
        Vector3 along = b - a;
        if (along.magnitude < 0.0001f)
        {
            return;
        }

        //A zigzag of nodes between the ends, each pushed sideways at random, with a flat ribbon through them
        int nodes = Mathf.Max(2, Mathf.CeilToInt(along.magnitude / segmentLength) + 1);
        // side is perpendicular to the bolt; when the bolt runs along local up that cross product
        // is zero, so local right is used instead.
        Vector3 side = Vector3.Cross(along, Vector3.up);
        if (side.magnitude < 0.0001f)
        {
            side = Vector3.Cross(along, Vector3.right);
        }
        side = side.normalized;
        Vector3 up = Vector3.Cross(side, along).normalized;

        // Two vertices per node (the ribbon's two edges) and two triangles per gap: a span of 1.0
        // gives ceil(1.0 / 0.5) + 1 = 3 nodes, 6 vertices and 12 indices.
        Vector3[] vertices = new Vector3[nodes * 2];
        int[] triangles = new int[(nodes - 1) * 6];
        for (int i = 0; i < nodes; i++)
        {
            float f = i / (float)(nodes - 1);
            Vector3 node = Vector3.Lerp(a, b, f);
            // The end nodes keep no offset, so the bolt always meets both points exactly.
            if (i > 0 && i < nodes - 1)
            {
                node += (side * Random.Range(-1f, 1f) + up * Random.Range(-1f, 1f)) * jaggedness;
            }
            vertices[2 * i] = node - side * width / 2;
            vertices[2 * i + 1] = node + side * width / 2;
            if (i < nodes - 1)
            {
                triangles[6 * i] = 2 * i;
                triangles[6 * i + 1] = 2 * i + 1;
                triangles[6 * i + 2] = 2 * i + 2;
                triangles[6 * i + 3] = 2 * i + 1;
                triangles[6 * i + 4] = 2 * i + 3;
                triangles[6 * i + 5] = 2 * i + 2;
            }
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
    }
}
