using UnityEngine;

/// <summary>
/// Support drone: flies to enemies within 400 of the player ship, shoots them, and docks back onto
/// the ship when recalled.
/// </summary>
public class TutorialDroneAI : MonoBehaviour 
{
	public GameObject playership;
	public TutorialShipControl shipScript;
	public GameObject target;
	public Quaternion targetDirection;
	public ParticleSystem exhaustEmitter;
	public GameObject deathExplosion;
	public GameObject droneIndicator;
	private GameObject indicator;
	public AudioClip laser1;
	public AudioClip laser2;
	public AudioClip explode1;
	public AudioClip explode2;
	public bool thrust;
	public bool targetLock;
	public bool returnMode;
	public float speed;
	public float maxVelocity;
	public float turnSpeed;
	public float weaponDamage;
	public float reloadTimer;
	public float hitPoints;
	public float maxHP;
	public LineRenderer laser;
	public float laserTime;
	public int level;
	
	// Use this for initialization
	public virtual void Start () 
	{
		playership = GameObject.FindWithTag("Ship");
		shipScript = (TutorialShipControl)playership.GetComponent(typeof(TutorialShipControl));
		thrust = true;
		targetLock = false;
		speed = 80000;
		maxVelocity = 40;
		turnSpeed = 2.3f;
		weaponDamage = 6;
		reloadTimer = 0;
		laser.enabled = false;
		indicator = (GameObject)Instantiate(droneIndicator, playership.transform.position, Quaternion.Euler(0, 90, 270));
		indicator.renderer.enabled = false;
	}
	
	//convert quaternion to 2D unit vector
	public virtual Vector3 QuaternionToUnitVector (Quaternion rot) 
	{	
		// Treats the Z euler angle as a heading where 0 points up; z=0 gives (0,1,0) and z=90
		// gives (-1,0,0).
		float angle = (360-rot.eulerAngles.z+90)%360*Mathf.Deg2Rad;
		return new Vector3(-1*Mathf.Cos(angle), Mathf.Sin(angle), 0);
	}

	//convert 3D vector to Z euler angle
	public virtual float VectorToZ (Vector3 vec) 
	{
		Vector3 unit = vec.normalized;
		// Inverse of the heading above; (0,1) gives (90+270)%360 = 0.
		return (Mathf.Atan2(unit.y, unit.x)*Mathf.Rad2Deg+270)%360;
	}
	
	public virtual void TurnTowardTarget ()
	{
		//find vector between AI and target
		Vector3 difference = target.transform.position-transform.position;
		Quaternion aq = Quaternion.FromToRotation(Vector3.up, difference); 
		if(shipScript.paused)
		{
			// While paused the goal is the current rotation, so the drone holds its heading.
			aq = transform.rotation;
		}
		//smooth towards AI
		transform.rotation = Quaternion.RotateTowards(transform.rotation, aq, turnSpeed*40*Time.deltaTime);
		// Thrust and lock keep their last state while paused.
		if(shipScript.paused) return;
		//begin thrust when turret is facing it's target
		if(Quaternion.Angle(transform.rotation, aq) > 35)
		{
			// Thrust only inside 35 degrees of the target, so the drone turns before it speeds off
			// the wrong way.
			thrust = false;
		}
		else
		{
			thrust = true;
		}
		//enable fire when weapon is locked on target
		if(Quaternion.Angle(transform.rotation, aq) > 10)
		{
			// Firing needs a tighter 10 degree alignment than thrust does.
			targetLock = false;
		}
		else
		{
			targetLock = true;
		}
	}
	public virtual void SetHP (float hp) 
	{
		hitPoints = hp;
	}

	public virtual void ApplyDamage (float damage) 
	{
		hitPoints -= damage;
	}
	
	public virtual void TargetAcquire (GameObject enemy)
	{
		if(!returnMode)
		{
			target = enemy;
		}
	}
	
	public virtual void Upgrade (int newLevel)
	{
		// Each level step adds stats scaled by the ship's drone level, so skipping several levels
		// applies every step.
		while(level < newLevel)
		{
			level++;
			maxHP += 3*shipScript.droneLevel;
			hitPoints += 3*shipScript.droneLevel;
			weaponDamage += 2*shipScript.droneLevel;
			turnSpeed += 0.3f*shipScript.droneLevel;
			maxVelocity += 5*shipScript.droneLevel;
		}
	}

	public virtual void ReturnToShip (int ignore)
	{
		playership.SendMessage("NotifyFade", "Drones Returning To Ship");
		returnMode = true;
		//enable ai to return to ship faster, and more directly
		turnSpeed = 5;
		// These are doubled from their current values, so calling it twice gives four times the
		// speed.
		speed *= 2;
		maxVelocity *= 2;
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{
		//only exucute if player is alive
		if(playership != null)
		{
			//kill drone if it's at 0 HP
			if(hitPoints < 0)
			{
				// Destruction is only queued for the end of the frame, so the rest of Update still
				// runs this frame.
				Instantiate(deathExplosion, transform.position, transform.rotation);
				playership.SendMessage("DeadDrone");
				Destroy(indicator);
				Destroy(gameObject);
			}
			float distance = Vector3.Distance(playership.transform.position, transform.position);
			//set modified attributes if player is controlling the drone
			if(shipScript.dronesLaunched == true)
			{
				// While launched, stats are rebuilt from droneLevel every frame, which undoes any
				// Upgrade or ReturnToShip changes.
				speed = 80000;
				maxHP = 16 + 3*shipScript.droneLevel;
				weaponDamage = 6 + 2*shipScript.droneLevel;
				turnSpeed = 2.3f + 0.3f*shipScript.droneLevel;
				maxVelocity = 40 + 5*shipScript.droneLevel;

				//target nearby enemies if the drone doesn't have one
				if(target == null || target == playership)
				{
					// Takes the first enemy in search order within 400 of the ship, not the
					// closest one.
					GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
					foreach(GameObject enemy in enemies)
					{
						if(Vector3.Distance(playership.transform.position, enemy.transform.position) < 400)
						{
							target = enemy;
							break;
						}
					}
				}
			}
	
			//check if close to target, give back to player, or continue attacking
			if(shipScript.dronesLaunched == false || target == null || distance > 400)
			{
				//return to ship and ignore targets
				turnSpeed = 5;
				speed = 160000;
				maxVelocity = 80;
				// Past 400 from the ship, or once recalled or with no target, the drone heads back
				// to the ship.
				target = playership;
			}
			TurnTowardTarget();	
	
			//count down to next allowed fire
			if(reloadTimer > 0)
			{
				reloadTimer -= Time.deltaTime;
				if(reloadTimer < 0)
				{
					reloadTimer = 0;
				}
			}
			
			//update representative blip on player gui
			indicator.transform.position = playership.transform.position;
			//calculate position
			Vector3 line = transform.position-playership.transform.position;
			line.Normalize();
			float indicatorAngle = 0;
			if(line.y < 0)
			{
				// Acos only covers 0 to 180, so the lower half plane gets 180 added to reach the
				// full circle.
				indicatorAngle = (180+(Mathf.Acos(-1*line.x))*Mathf.Rad2Deg);
			}
			else
			{
				indicatorAngle = (Mathf.Acos(line.x))*Mathf.Rad2Deg;
			}
			indicatorAngle = 180-indicatorAngle;
			if(indicatorAngle < 0)
			{
				indicatorAngle += 360;
			}
			indicator.transform.rotation = Quaternion.Euler(indicatorAngle, 90, 270);
			
			//only draw when offscreen
			if(renderer.isVisible == false)
			{
				indicator.renderer.enabled = true;
				Color newColor = indicator.renderer.material.color;
				// Alpha falls with distance toward 0.2; at 500 units it is 0.2 + 0.8/4 = 0.4, and
				// it goes above 1 inside 125 units.
				float newAlpha = 0.2f + (0.8f/(0.008f*Vector3.Distance(transform.position, playership.transform.position)));
				newColor.a = newAlpha;
				indicator.renderer.material.color = newColor;
			}
			else
			{
				indicator.renderer.enabled = false;
			}
			
			float dist = Vector3.Distance(target.transform.position, transform.position);
			//accelerate when target gets within range
			if(dist < 70)
			{
				//FIRE AWAY!
				if(target != playership)
				{
					thrust = false;
					// reloadTimer is clamped to exactly 0 above, which is what lets this equality
					// check pass.
					if((reloadTimer == 0) && targetLock == true)
					{
						reloadTimer = 1;
						laserTime = 0.1f;
						if(Random.Range(0, 2) < 1)
						{
							Camera.main.audio.PlayOneShot(laser1);
						}
						else
						{
							Camera.main.audio.PlayOneShot(laser2);
						}
					}
				}
				else if(dist < 10 && !shipScript.dronesLaunched)
				{
					// Docking only when recalled; the ship gets the remaining hit points.
					target.SendMessage("AttachDrone", hitPoints);
					Destroy(indicator);
					Destroy(gameObject);
				}
				else if(dist < 30 && shipScript.dronesLaunched)
				{
					thrust = false;
				}
			}	
			if(laserTime > 0 && target != playership && target != null)
			{
				laser.SetPosition(0, transform.position);
				laser.SetPosition(1, target.transform.position);
				laser.enabled = true;
				laserTime -= Time.deltaTime;
				// Damage lands once, on the frame the 0.1 s beam runs out.
				if(laserTime <= 0)
				{
					target.SendMessage("ApplyDamage", (int)weaponDamage);
					target.SendMessage("SetTarget", gameObject);
				}
			}
			else
			{
				laser.enabled = false;
			}			
		}
		else
		{
			//destory AI if player ship is dead
			Instantiate(deathExplosion, transform.position, transform.rotation);
			Destroy(indicator);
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
			// The large force is capped right after, so maxVelocity sets the real top speed.
			rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, maxVelocity);
			exhaustEmitter.emissionRate = rigidbody.velocity.magnitude*5;
		}
		else
		{
			exhaustEmitter.emissionRate = 0;
		}
	}
}
