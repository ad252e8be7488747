using UnityEngine;

[System.Serializable]
public class planetRotation : MonoBehaviour
{	
	public float timeForOneRotation;
	public float seedRotationPositon;
	float deg;
	
	public planetRotation () {}

	
	public virtual void Update () {
		//This formula is really complicated - check out mod % 360 is not the same as mod 1 * 360.
		deg = Time.timeSinceLevelLoad/timeForOneRotation % 1 * 360 + seedRotationPositon;
		transform.rotation = Quaternion.Euler (new Vector3(0, 0, deg));
	}
}
