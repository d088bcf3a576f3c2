/*
 * Drives a layered logo animation from one clock, t, which grows by elapsed seconds divided by
 * 1.92, so one unit of t lasts 1.92 seconds. Each frame, the first if-chain sets positions, the
 * centre piece's horizontal scale and whether layer3 draws. The second chain writes a
 * "_SpreadValue" float into each layer's material. The chains switch at different points (2 and 3,
 * against 2, 3 and 4), so the layout is final from t = 3 while the material values keep changing.
 * Nothing stops t from growing after the last phase.
 */
using UnityEngine;

public class AnimatedLogoController : MonoBehaviour
{
  public Renderer layer0;
  public Renderer layer1;
  public Renderer layer2l;
  public Renderer layer2c;
  public Renderer layer2r;
  public Renderer layer3;
  public Renderer layer4;
  public Renderer layer5;
  public Renderer layer6;
  public Renderer layer7;
  private float t;
  private void Update()
  {
    // With this scale, t = 2 arrives about 3.84 s after start and t = 4 about 7.68 s after start.
    t += Time.deltaTime / 1.92f;
    float centerToSide = 0.609375f;
    float sideWidth = 0.953125f;
    float ripple = 0.02f;
    // Until t = 2, the side pieces sit half of sideWidth from the centre, the centre piece has
    // zero width, and layers 4 to 7 wait 0.8 of centerToSide to the right.
    if (t < 2)
    {
      layer2l.transform.localPosition = -Vector3.right * (sideWidth / 2);
      layer2r.transform.localPosition = Vector3.right * (sideWidth / 2);
      layer2c.transform.localScale = new Vector3(0, 1, 1);

      float dist = centerToSide * 0.8f;
      layer7.transform.localPosition = Vector3.right * dist;
      layer6.transform.localPosition = Vector3.right * dist;
      layer5.transform.localPosition = Vector3.right * dist;
      layer4.transform.localPosition = Vector3.right * dist;
      layer3.enabled = false;
    }
    else if (t < 3)
    {
      // st goes from 0 to 1 as t goes from 2 to 2.5, then holds at 1. The square root of st*(2-st)
      // eases it out: a raw 0.5 becomes sqrt(0.75) ≈ 0.87, so most of the motion happens early.
      float st = Mathf.Clamp01(2 * (t - 2));
      st = Mathf.Pow(st * (2 - st), 0.5f);
      layer2l.transform.localPosition = -Vector3.right * (sideWidth / 2 + centerToSide * st);
      layer2r.transform.localPosition = Vector3.right * (sideWidth / 2 + centerToSide * st);

      layer2c.transform.localScale = new Vector3(st, 1, 1);

      // Layers 4 to 7 slide back from 0.8*centerToSide to zero as the side pieces spread apart and
      // the centre piece widens.
      float dist = centerToSide * 0.8f * (1 - st);
      layer7.transform.localPosition = Vector3.right * dist;
      layer6.transform.localPosition = Vector3.right * dist;
      layer5.transform.localPosition = Vector3.right * dist;
      layer4.transform.localPosition = Vector3.right * dist;

      layer3.enabled = false;
    }
    else
    {
      // This is the pose the previous branch reaches at st = 1, with layer3 now shown.
      layer2l.transform.localPosition = -Vector3.right * (sideWidth / 2 + centerToSide);
      layer2r.transform.localPosition = Vector3.right * (sideWidth / 2 + centerToSide);
      layer2c.transform.localScale = Vector3.one;

      layer7.transform.localPosition = Vector3.zero;
      layer6.transform.localPosition = Vector3.zero;
      layer5.transform.localPosition = Vector3.zero;
      layer4.transform.localPosition = Vector3.zero;

      layer3.enabled = true;
    }

    if (t < 2)
    {
      // Layers 7 to 4 lead by 4, 3, 2 and 1 ripple steps of 0.02. At t = 1, layer7 gets 0.08,
      // layer4 gets 0.02 and the layer2 pieces get 0.
      layer7.material.SetFloat("_SpreadValue", t - 1 + 4 * ripple);
      layer6.material.SetFloat("_SpreadValue", t - 1 + 3 * ripple);
      layer5.material.SetFloat("_SpreadValue", t - 1 + 2 * ripple);
      layer4.material.SetFloat("_SpreadValue", t - 1 + 1 * ripple);
      layer2l.material.SetFloat("_SpreadValue", t - 1);
      layer2c.material.SetFloat("_SpreadValue", t - 1);
      layer2r.material.SetFloat("_SpreadValue", t - 1);
      layer3.material.SetFloat("_SpreadValue", -1);
      layer0.material.SetFloat("_SpreadValue", -1);
      layer1.material.SetFloat("_SpreadValue", -1);
    }
    else if (t < 3)
    {
      // At t = 2 the moving layers restart from t - 2, so their value drops from about 1 back to
      // 0.
      layer7.material.SetFloat("_SpreadValue", t - 2);
      layer6.material.SetFloat("_SpreadValue", t - 2);
      layer5.material.SetFloat("_SpreadValue", t - 2);
      layer4.material.SetFloat("_SpreadValue", t - 2);
      layer2l.material.SetFloat("_SpreadValue", t - 2);
      layer2c.material.SetFloat("_SpreadValue", t - 2);
      layer2r.material.SetFloat("_SpreadValue", t - 2);
      layer3.material.SetFloat("_SpreadValue", -1);
      layer0.material.SetFloat("_SpreadValue", -1);
      layer1.material.SetFloat("_SpreadValue", -1);
    }
    else if (t < 4)
    {
      layer7.material.SetFloat("_SpreadValue", t - 3);
      layer6.material.SetFloat("_SpreadValue", t - 3);
      layer5.material.SetFloat("_SpreadValue", t - 3);
      layer4.material.SetFloat("_SpreadValue", t - 3);
      layer2l.material.SetFloat("_SpreadValue", t - 3);
      layer2c.material.SetFloat("_SpreadValue", t - 3);
      layer2r.material.SetFloat("_SpreadValue", t - 3);
      layer3.material.SetFloat("_SpreadValue", t - 3);
      // layer0 gets 0.8*(t-3)^2, keeping the sign of t-3. For example, t = 3.5 gives 0.2.
      layer0.material.SetFloat("_SpreadValue", 0.8f * Mathf.Pow((t - 3), 2) * Mathf.Sign(t - 3));
      layer1.material.SetFloat("_SpreadValue", -1);
    }
    else
    {
      layer7.material.SetFloat("_SpreadValue", t - 4);
      layer6.material.SetFloat("_SpreadValue", t - 4);
      layer5.material.SetFloat("_SpreadValue", t - 4);
      layer4.material.SetFloat("_SpreadValue", t - 4);
      layer2l.material.SetFloat("_SpreadValue", t - 4);
      layer2c.material.SetFloat("_SpreadValue", t - 4);
      layer2r.material.SetFloat("_SpreadValue", t - 4);
      layer3.material.SetFloat("_SpreadValue", t - 4);
      // After t = 4, layer0 is pinned at 100, and layer1 starts from 0 along with the others.
      layer0.material.SetFloat("_SpreadValue", 100);
      layer1.material.SetFloat("_SpreadValue", t - 4);
    }
  }
}
