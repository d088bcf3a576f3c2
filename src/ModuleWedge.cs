/*
 * Builds a thin arc-shaped mesh for one menu wedge. Awake fixes the topology: 102 vertices in 51
 * inner/outer pairs joined by 50 quads of two triangles each. SetAppearance only rewrites vertex
 * positions and tints the material.
 */
using UnityEngine;

using Mathf = UnityEngine.Mathf;

public class ModuleWedge : MonoBehaviour
{
	private Vector3[] vertices;
	private int[] triangles;

	private void Awake()
	{
		vertices = new Vector3[102];
		triangles = new int[300];
		for (int i = 0; i < 102; i++)
			vertices[i] = new Vector3(0.0f, 0.0f, 0.0f);
		for (int i = 0; i < 50; i++)
		{
			// Quad i joins pair i and pair i+1; even indices are inner vertices and odd indices
			// are outer ones.
			triangles[6 * i    ] = 2 * i + 0;
			triangles[6 * i + 1] = 2 * i + 1;
			triangles[6 * i + 2] = 2 * i + 2;
			triangles[6 * i + 3] = 2 * i + 2;
			triangles[6 * i + 4] = 2 * i + 1;
			triangles[6 * i + 5] = 2 * i + 3;
		}
		var mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;

		mesh.vertices = vertices;
		mesh.triangles = triangles;
	}

	public void SetAppearance(float minAngle, float maxAngle, float size, Color color, float thickness = 0.02f)
	{
		for (int i = 0; i < 102; i++)
		{
			// The integer i/2 gives the pair index 0..50, spreading angles evenly from min to max.
			// Using sin for x measures the angle clockwise from up.
			float angle = ((minAngle + (maxAngle - minAngle) * (i / 2) / 50.0f) * Mathf.PI / 180.0f);
			// Inner radius is 0.1*size and outer radius is (0.1+thickness)*size. The -0.11 shifts
			// the ring's center down.
			float radius = (size) * (0.1f + thickness * (i % 2));
			vertices[i] = new Vector3(radius * Mathf.Sin(angle),radius * Mathf.Cos(angle) - 0.11f,0.0f );
		}
		GetComponent<MeshFilter>().mesh.vertices = vertices;
		GetComponent<Renderer>().material.color = color;
	}
}
