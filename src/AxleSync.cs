/*
 * Makes this object's local rotation about thisAxis follow the other transform's rotation about
 * otherAxis times ratio, like geared axles. Start records both starting angles so the first frame
 * keeps the current pose, and Update counts wraps of the other angle.
 */
using UnityEngine;

public class AxleSync : MonoBehaviour
{
	public Transform other;
	
	public Vector3 thisAxis = Vector3.forward;
	public Vector3 otherAxis = Vector3.up;
	
	public float ratio = -1f;
	
	int windings;
	float offset;
	float previousRotation;
	Quaternion baseRotation;
	float baseRotationValue;

	void Start()
	{
		previousRotation = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);
		baseRotationValue = PhysicsMath.GetRotationAround(this.transform.localRotation, thisAxis);
		offset = baseRotationValue - previousRotation * ratio;
		baseRotation = this.transform.localRotation;
	}
	
	void Update()
	{
		float otherRotation = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);
		
		// A jump of more than 180 degrees in one frame is read as crossing the angle's wrap point,
		// not as a real turn.
		if (otherRotation - previousRotation > 180f)
			windings--;
		else if (otherRotation - previousRotation < -180f)
			windings++;
		
		previousRotation = otherRotation;
		
		float total = (otherRotation + 360f * windings) * ratio + offset;
		
		this.transform.localRotation = baseRotation * Quaternion.AngleAxis(total - baseRotationValue, thisAxis);
	}
}
