/*
 * Spins a missile about its z axis; 720 degrees per second is two full turns per second.
 */
using UnityEngine;

[System.Serializable]
public class rotMissle : MonoBehaviour
{	
	public float speed;
	
	public rotMissle () {
		speed = 720;
	}

	public virtual void Update () {
		transform.Rotate(0,0,speed*Time.deltaTime);
	}
}
