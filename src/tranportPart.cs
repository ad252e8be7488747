/*
 * Sets the assigned exhaust particle system to emit 30 particles per second when the object
 * starts.
 */
using UnityEngine;

[System.Serializable]
public class tranportPart : MonoBehaviour
{	
	public ParticleSystem exhaustEmitter;

	public tranportPart () {}

	public virtual void Start () {
		exhaustEmitter.emissionRate = 30;
	}

	public virtual void Update () {
	}
}
