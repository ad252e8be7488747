/*
 * Turns three child parts named Rot1, Rot2 and Rot3 about their y axes at separate rates in
 * degrees per second, all scaled by globalRotSpeed.
 */
using UnityEngine;

[System.Serializable]
public class rotAtlas : MonoBehaviour
{	
	public float globalRotSpeed;
	public float topRot;
	public float middleRot;
	public float bottomRot;
	
	public rotAtlas () {
		globalRotSpeed = 1;
		topRot = 15;
		middleRot = -20;
		bottomRot = 25;
	}

	public virtual void Update () {
		// Each child is looked up by name on every frame, so all three have to exist under this
		// transform.
		transform.Find("Rot1").Rotate(0, topRot*Time.deltaTime*globalRotSpeed, 0);
		
		transform.Find("Rot2").Rotate(0, middleRot*Time.deltaTime*globalRotSpeed, 0);
		
		transform.Find("Rot3").Rotate(0, bottomRot*Time.deltaTime*globalRotSpeed, 0);
	}
}
