using UnityEngine;

public class EulerFollow : MonoBehaviour
{
    public Transform follow;
    public Vector3 angleEnable;

    // Update is called once per frame
    void Update()
    {
        transform.localEulerAngles = Vector3.Scale(follow.localEulerAngles, angleEnable);
    }
}
