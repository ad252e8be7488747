/*
 * Spins an object about x, y and z at three rates picked once in Start, each between minRot and
 * maxRot degrees per second.
 */
using UnityEngine;

[System.Serializable]
public class randRotation : MonoBehaviour
{	
	public float minRot;
	public float maxRot;
	float rot1;
	float rot2;
	float rot3;
	
	public randRotation () {
		// These are default limits in degrees per second; serialized values can replace them.
		minRot = -60;
		maxRot = 60;
	}

	public virtual void Start () {
		rot1 = Random.Range(minRot, maxRot);
		rot2 = Random.Range(minRot, maxRot);
		rot3 = Random.Range(minRot, maxRot);	
	}

	public virtual void Update () {
		transform.Rotate(rot1*Time.deltaTime, rot2*Time.deltaTime, rot3*Time.deltaTime);
	}
}
