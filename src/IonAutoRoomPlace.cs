using UnityEngine;

/**
 * Editor-only tool for moving all ion cells into the appropriate room (as parent)
 * so they turn off when the player leaves the room.
 */
[ExecuteInEditMode]
public class IonAutoRoomPlace : MonoBehaviour
{
        
    public void MoveIonCells()
    {
        var cells = GameObject.FindObjectsOfType<IonCell>();
        var rooms = GameObject.FindObjectsOfType<RoomOptimization>();
        foreach( var c in cells )
        {
            c.transform.parent = this.transform;
            Collider[] results = Physics.OverlapSphere(c.transform.position, 0.01f, 1 << 10, QueryTriggerInteraction.Ignore);
            foreach(var r in results )
            {
                if (r.GetComponent<RoomOptimization>() != null )
                {
                    c.transform.parent = r.transform;
                    break;
                }
            }
        }
    }
}
