using UnityEngine;

//The twelve circles around a big portal: as they light up they show on the portal's colours, and with all
//twelve lit the portal opens. The flag plays the chime when the count rises
public class BigPortalManager : MonoBehaviour
{
    public BigPortalColor portalColor;
    public GameObject portal;
    public AudioSource chime;

    private int circles;

    public void AddCircles(int n, bool playSound)
    {
        SetCircles(circles + n, playSound);
    }

    public void SetCircles(int n, bool playSound)
    {
        n = Mathf.Clamp(n, 0, 12);
        if (n == circles)
        {
            return;
        }
        if (playSound && n > circles)
        {
            chime.Play();
        }
        circles = n;
        portalColor.UpdateCircles(circles);
        portal.SetActive(circles == 12);
    }
}
