/*
 * An expanding ring whose growth rate is 1 + t, so it widens ever faster. It sinks from 28 to 8
 * between t = 5 and 6 and is then destroyed.
 */
using UnityEngine;

public class KairalRing : MonoBehaviour
{

	float t;
	
	void Update ()
	{
		t += Time.deltaTime * (1f + t);
		transform.localScale = new Vector3(20f * t, 20f * t, 5f);
		
		if (t > 5f)
		{
			Vector3 pos = transform.localPosition;
			pos.y = 28f - 20f * (t - 5f);
			transform.localPosition = pos;
		}

        if(t > 6f)
        {
            Destroy(gameObject);
        }
	}
}
