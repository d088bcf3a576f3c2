/*
 * Adds bell symbols to a string. When the string ends with code, it clears the string, tips every
 * fps entry and calls kairal.BeginBattle. Each match repeats these calls, but the sound plays only
 * the first time. Once active, the bells tilt to -30 degrees over one second. Load of an active
 * state sets the full tilt and calls kairal.SetEverStarted without tipping the fps.
 */
using UnityEngine;

public class BelfryTopBellManager : Saveable
{
  public Transform[] bells;
  public BelfryFP[] fps;
  public string code;
  private string currentString = "";
  private bool isActivated;
  private float t;
  public Kairal kairal;
  private void Update()
  {
    if (isActivated)
    {
      t += Time.deltaTime;
      if (t > 1)
      { t = 1; }
    }
    foreach (Transform tf in bells)
    {
      tf.localRotation = Quaternion.Euler(0, 0, -30 * t);
    }
  }
  public void AddSymbol(string symbol)
  {
    // The string grows until a match. For example, with code "ab", the symbols "b", "a", "b" match
    // on the third.
    currentString += symbol;
    if (currentString.EndsWith(code))
    {
      if (!isActivated)
      {
        GetComponent<AudioSource>().Play();
      }
      currentString = "";
      isActivated = true;
      foreach (BelfryFP fp in fps)
      { fp.FallDown(); }
      kairal.BeginBattle();
    }
  }
  public override string Save()
  {
    return isActivated.ToString();
  }
  public override void Load(string saveData)
  {
    isActivated = bool.Parse(saveData);
    if (isActivated)
    {
      t = 1;
      kairal.SetEverStarted();
    }
  }
}
