/*
 * Each physics step, hands a fixed normal to any CheckCollision that stays inside this trigger.
 */
using UnityEngine;

public class SetNormalTrigger : MonoBehaviour
{
    public Vector3 normal;

    void OnTriggerStay(Collider other)
    {
        CheckCollision cc = other.GetComponent<CheckCollision>();
        if(cc != null)
        {
            cc.ForceNormal(normal);
        }
    }
}
