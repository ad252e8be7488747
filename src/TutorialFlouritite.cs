/*
 * Pulls this object toward the player ship at 40 units per second while the ship's script is not
 * paused, and destroys it when it collides with anything tagged Sun or Ship.
 */
using UnityEngine;

public class TutorialFlouritite : MonoBehaviour 
{
	private GameObject playership;
	private TutorialShipControl shipScript;
	private float speed;
	
	// Use this for initialization
	public virtual void Start () 
	{
		playership = GameObject.FindWithTag("Ship");
		shipScript = (TutorialShipControl)playership.GetComponent(typeof(TutorialShipControl));
		speed = 40;
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{
		if(playership != null)
		{
			// MoveTowards never overshoots, so the object stops on the ship's position instead of
			// passing it.
			if(shipScript.paused == false)
			{
				//attract flouritite to player
				transform.position = Vector3.MoveTowards(transform.position, playership.transform.position,
					speed*Time.deltaTime);
			}
		}
	}

	public virtual void OnCollisionEnter (Collision collision) 
	{
		if(collision.gameObject.tag == "Sun")
		{
			Destroy(gameObject);
		}
		
		if(collision.gameObject.tag == "Ship")
		{
			Destroy(gameObject);
		}
	}
}
