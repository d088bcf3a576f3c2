/*
 * Hides a ball while the camera faces roughly against local +x and the marble is within 10 units
 * on local x. Once the ball is hidden and the marble is on the positive side, the object is
 * flipped 180 degrees around y. The marble is found each frame by the Player tag, and this object
 * registers for respawn so the default rotation and the ball come back.
 */
using UnityEngine;

public class SpookyFlipFlop : MonoBehaviour, HasOnRespawn
{
    public GameObject ball;
    private MarbleControl mc;

    void Update()
    {
        GameObject[] marbles = GameObject.FindGameObjectsWithTag("Player");
        if(marbles.Length != 0)
        {
            // mc is null only before the first sighting or after the previous marble was
            // destroyed, so registration happens once per marble.
            if(mc == null)
            {
                //register respawn
                marbles[0].GetComponent<MarbleControl>().RegisterRespawn(this);
            }

            mc = marbles[0].GetComponent<MarbleControl>();
            
        }

        if(mc != null)
        {
            //is in range

            float rel = transform.InverseTransformPoint(mc.transform.position).x;
            // A dot product below -0.3 means the camera looks roughly along local -x.
            float dot = Vector3.Dot(Camera.main.transform.forward, transform.right);
            if(Mathf.Abs(rel) < 10 && dot < -0.3f)
            {
                ball.SetActive(false);
            }

            //flip if grass
            if(!ball.activeSelf && rel > 0)
            {
                if(Vector3.Dot(transform.forward, Vector3.forward) < 0)
                {
                    transform.localRotation = Quaternion.identity;
                }
                else
                {
                    transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
            }
            
            if(Mathf.Abs(rel) > 10 && dot < -0.3f)
            {
                ball.SetActive(true);
            }
        }
    }

    public void OnRespawn()
    {
        transform.localRotation = Quaternion.identity;
        ball.SetActive(true);
    }


}
