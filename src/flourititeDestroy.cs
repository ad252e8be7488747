/*
 * Pulls a pickup toward the object tagged Ship at 40 units per second while the ship's control
 * script is unpaused. The pickup is destroyed when it touches the Sun or the ship.
 */
using UnityEngine;

[System.Serializable]
public class flourititeDestroy : MonoBehaviour
{	
	GameObject playership;
	ShipControl shipScript;
	float speed;
	
	public flourititeDestroy () {}
	
	public virtual void Start(){
		// Start needs an object tagged Ship that carries ShipControl to exist already.
		playership = GameObject.FindWithTag("Ship");
		shipScript = (ShipControl)playership.GetComponent(typeof(ShipControl));
		speed = 40f;
	}
	
	public virtual void Update () {
		if(playership != null && !shipScript.paused){
			// MoveTowards stops at the target, so a long frame never carries the pickup past the
			// ship.
			transform.position = Vector3.MoveTowards(transform.position, playership.transform.position, speed * Time.deltaTime);
		}
	}
	
	public virtual void OnCollisionEnter(Collision collision) {
    if (collision.gameObject.tag == "Sun")
      Destroy(gameObject);
    if (collision.gameObject.tag == "Ship")
      Destroy(gameObject);
	}
}
