using UnityEngine;

/// <summary>
/// Tutorial behaviour; every method here currently has an empty body.
/// </summary>
public class Tutorial : MonoBehaviour {



	// Use this for initialization
	public virtual void Start () {
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}
	
	public virtual void Main () {
	
	}
}
