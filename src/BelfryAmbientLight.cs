/*
 * Sums the colours that objects submit through ChangeT and sets the scene's ambient light to a
 * tenth of the sum. Entries are keyed by object, so calling again replaces that object's colour
 * instead of adding to it. Calls made before Awake sets instance are dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class BelfryAmbientLight : MonoBehaviour
{
  private static BelfryAmbientLight instance;
  private Dictionary<Object, Color> instanceT;

  private void Awake()
  {
    instance = this;
    UpdateLight();
  }
  private void UpdateLight()
  {
    Color finalColor = Color.black;
    if (instanceT != null)
    {
      foreach (KeyValuePair<Object, Color> kvp in instanceT)
      {
        finalColor += kvp.Value;
      }
    }
    // For example, contributions of (1,0,0) and (0,1,0) give an ambient of (0.1,0.1,0).
    RenderSettings.ambientLight = finalColor * 0.1f;
  }
  public static void ChangeT(Object obj, Color t)
  {
    if (instance == null)
    { return; }

    if (instance.instanceT == null)
    {
      instance.instanceT = new Dictionary<Object, Color>();
    }
    instance.instanceT[obj] = t;
    instance.UpdateLight();
  }
}
