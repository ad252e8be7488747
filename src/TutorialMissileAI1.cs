/*
 * Steers a homing projectile at targets near the player ship, reading the ship's TutorialShipGUI
 * component. A one-second coroutine holds back thrust, targeting and the collider. After that,
 * Update picks a random Enemy or Merchant near the ship when it has no target and rotates toward
 * it, while FixedUpdate pushes along the current heading with a speed cap. Contact with an Enemy
 * or Merchant applies damage and removes the missile, and it explodes if the ship is gone or
 * nothing is in range.
 */
using UnityEngine;
using System.Collections;

public class TutorialMissileAI1 : MonoBehaviour 
{
	public GameObject playership;
	public TutorialShipGUI shipScript;
	public GameObject target;
	public Quaternion targetDirection;
	public ParticleSystem exhaustEmitter;
	public GameObject deathExplosion;
	public AudioClip detonate;
	public bool activated;
	public bool thrust;
	public float speed;
	public float maxVelocity;
	public float turnSpeed;
	public float damage;
	
	// Use this for initialization
	public virtual void Start () 
	{
		playership = GameObject.FindWithTag("Ship");
		// Start needs an object tagged Ship to exist, because playership is dereferenced right
		// away.
		shipScript = (TutorialShipGUI)playership.GetComponent(typeof(TutorialShipGUI));
		thrust = false;
		activated = false;
		speed = 80000;
		maxVelocity = 80;
		turnSpeed = 8;
		damage = 14;
		StartCoroutine(DelayedActivate());
	}
	
	public virtual IEnumerator DelayedActivate () 
	{
		yield return new WaitForSeconds(1);
		activated = true;
		thrust = true;
		// From here on, Update starts targeting, FixedUpdate starts applying force, and collisions
		// can reach OnCollisionEnter.
		collider.enabled = true;
	}

	//convert quaternion to 2D unit vector
	public virtual Vector3 QuaternionToUnitVector (Quaternion rot) 
	{	
		// Turns Z into a heading with Z = 0 pointing up: Z = 90 gives an angle of 0 degrees and
		// the vector (-1, 0, 0).
		float angle = (360-rot.eulerAngles.z+90)%360*Mathf.Deg2Rad;
		return new Vector3(-1*Mathf.Cos(angle), Mathf.Sin(angle), 0);
	}

	//convert 3D vector to Z euler angle
	public virtual float VectorToZ (Vector3 vec) 
	{
		Vector3 unit = vec.normalized;
		return (Mathf.Atan2(unit.y, unit.x)*Mathf.Rad2Deg+270)%360;
	}
	
	public virtual void TargetAcquire (GameObject enemy)
	{
		target = enemy;
	}
	
	public virtual void TurnTowardTarget ()
	{
		//find vector between AI and target
		Vector3 difference = target.transform.position-transform.position;
		// Turning runs every frame at turnSpeed*40, which is 320 degrees per second with the
		// default of 8, and no pause state is checked.
		Quaternion aq = Quaternion.FromToRotation(Vector3.up, difference); 
		//smooth towards AI
		transform.rotation = Quaternion.RotateTowards(transform.rotation, aq, turnSpeed*40*Time.deltaTime);
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{
		if(activated)
		{
			if(playership != null)
			{
				if(target == null)
				{
					GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
					GameObject[] merchants = GameObject.FindGameObjectsWithTag("Merchant");
					UnityScript.Lang.Array targets = new UnityScript.Lang.Array();
					foreach(GameObject enemy in enemies)
					{
						// Distance is taken from the ship, so a target can be farther than 400
						// from the missile itself.
						if(Vector3.Distance(playership.transform.position, enemy.transform.position) < 400)
						{
							targets.Push(enemy);
						}
					}
					foreach(GameObject merchant in merchants)
					{
						if(Vector3.Distance(playership.transform.position, merchant.transform.position) < 400)
						{
							targets.Push(merchant);
						}
					}
					//pick random target from targets array
					if(targets.length > 0)
					{
						GameObject[] tArray = (GameObject[])targets.ToBuiltin(typeof(GameObject));
						// Integer Random.Range excludes the upper bound, so the index always falls
						// inside tArray.
						target = tArray[Random.Range(0, targets.length)];
					}
					else
					{
						Instantiate(deathExplosion, transform.position, transform.rotation);
						Destroy(gameObject);
						return;
					}
				}
				
				if(target != null)
				{
					TurnTowardTarget();	
				}
				else
				{
					//probably just destroyed it
					Instantiate(deathExplosion, transform.position, transform.rotation);
					Destroy(gameObject);
				}
			}
			else
			{
				//destory AI if player ship is dead
				Instantiate(deathExplosion, transform.position, transform.rotation);
				Destroy(gameObject);
			}
		}
		else if(playership == null)
		{
			Instantiate(deathExplosion, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}
	
	public virtual void FixedUpdate ()
	{
		if(thrust)
		{
			//convert euler to unit vector
			Vector3 direction = QuaternionToUnitVector(transform.rotation);
			//add force to ship in desired heading
			rigidbody.AddForce(direction*speed);
			// Clamping after AddForce keeps the speed at most 80, and the exhaust rate follows at
			// five times the speed.
			rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, maxVelocity);
			exhaustEmitter.emissionRate = rigidbody.velocity.magnitude*5;
		}
		else
		{
			exhaustEmitter.emissionRate = 0;
		}
	}
	
	public virtual void OnCollisionEnter (Collision collision) 
	{
		GameObject other = collision.gameObject;
		// Collisions with objects of any other tag are ignored, and the missile keeps flying.
		if(other.tag == "Enemy" || other.tag == "Merchant")
		{
			other.SendMessage("ApplyDamage", damage);
			Instantiate(deathExplosion, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}
}
