/*
 * When a minecart enters, puts it back on its track and starts the boss battle.
 */
using UnityEngine;

public class ReenterBossTracksTrigger : MonoBehaviour
{
	public Quaver quaver;
	
	void OnTriggerEnter(Collider other)
	{
		MinecartTrigger mt = other.GetComponent<MinecartTrigger>();
		if (mt == null)
			return;
		
		mt.minecart.ResetOnTrack();
		quaver.BeginBattle();
	}
}
