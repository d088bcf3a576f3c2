/*
 * An empty marker: UpdateHyperShader feeds warp values only to renderers that carry it.
 */
using UnityEngine;

public class UpdateMyShader : MonoBehaviour {
}
