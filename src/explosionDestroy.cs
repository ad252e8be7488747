/*
 * Removes its game object five seconds after Start, timed against the level clock rather than the
 * frame count.
 */
using UnityEngine;

[System.Serializable]
public class explosionDestroy : MonoBehaviour
{	
	float destroyTime;
	
	public explosionDestroy () {}
		
	public virtual void Start () {
		destroyTime = Time.timeSinceLevelLoad + 5;
	}

	public virtual void Update () {
		if(Time.timeSinceLevelLoad > destroyTime)
		Destroy(gameObject);
	}
}
