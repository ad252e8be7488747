/*
 * Steers a homing projectile at targets near the player ship. Start sets fixed stats and begins a
 * one-second delay, and until it ends the missile neither thrusts nor picks targets. Once
 * activated, Update picks a random nearby Enemy or Merchant when it has none and turns toward it,
 * while FixedUpdate pushes the rigidbody along the current heading. Hitting an Enemy or Merchant
 * deals damage and removes the missile, and losing the ship or finding nothing to chase makes it
 * explode in place.
 */
using UnityEngine;
using System.Collections;

public class TutorialMissileAI : MonoBehaviour 
{
	public GameObject playership;
	public TutorialShipControl shipScript;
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
		shipScript = (TutorialShipControl)playership.GetComponent(typeof(TutorialShipControl));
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
		// activated gates the targeting in Update, thrust gates the force in FixedUpdate, and the
		// collider is enabled only here, after the delay.
		activated = true;
		thrust = true;
		collider.enabled = true;
	}

	//convert quaternion to 2D unit vector
	public virtual Vector3 QuaternionToUnitVector (Quaternion rot) 
	{	
		// Maps the Z euler angle to a heading where Z = 0 points up: Z = 0 gives 90 degrees and
		// (0, 1, 0), and Z = 90 gives 0 degrees and (-1, 0, 0), which matches the
		// FromToRotation(up, ...) used when turning.
		float angle = (360-rot.eulerAngles.z+90)%360*Mathf.Deg2Rad;
		return new Vector3(-1*Mathf.Cos(angle), Mathf.Sin(angle), 0);
	}

	//convert 3D vector to Z euler angle
	public virtual float VectorToZ (Vector3 vec) 
	{
		Vector3 unit = vec.normalized;
		// Inverse of the heading mapping: (0, 1) gives atan2 of 90 plus 270, which wraps to 0.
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
		Quaternion aq = Quaternion.FromToRotation(Vector3.up, difference); 
		if(shipScript.paused)
		{
			// While paused, the goal is the current rotation, so RotateTowards leaves the heading
			// unchanged.
			aq = transform.rotation;
		}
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
						// Range is measured from the player ship, not from the missile, so only
						// objects within 400 units of the ship qualify.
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
						// Integer Random.Range excludes its upper bound, so the index stays
						// between 0 and length minus 1.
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
			// After the push, speed is capped at 80, so the exhaust rate peaks at 400.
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
		if(other.tag == "Enemy" || other.tag == "Merchant")
		{
			other.SendMessage("ApplyDamage", damage);
			Instantiate(deathExplosion, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}
}
