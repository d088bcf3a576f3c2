/*
 * Starts this block's bouncing motion and sets off its linked mines, once only. The activated flag
 * ends chains in which mines and blocks keep triggering each other.
 */
using UnityEngine;

public class FallingStoneBlock : MonoBehaviour
{
    public CrystalMine[] mines;

    private bool activated;

    public void Activate()
    {
        if (activated)
        {
            return;
        }

        GetComponent<BouncingTranslation>().Activate();
        foreach (CrystalMine m in mines)
        {
            m.ExplodeMe();
        }
        activated = true;
    }
}
