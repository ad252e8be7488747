/*
 * Drives one pirate ship on the XY plane against the player's ship, which Start finds by its
 * "Ship" tag. Once the ship is interested in a target, each Update turns it toward that target
 * through TurnTowardTarget. That turn sets the thrust and targetLock flags: FixedUpdate reads
 * thrust to push the ship, and Update reads targetLock to decide whether to fire. A shot starts a
 * reload timer and a short laser display, and the damage is sent as a message when the display
 * ends. Death, whether from lost hit points or from hitting a sun, removes the reticule and
 * indicator and sends "DeadEnemy" to the player's ship.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class TutorialPirateAI : MonoBehaviour {

	public GameObject playership;
	public TutorialShipControl shipScript;
	public GameObject Flouratite;
	public GameObject deathExplosion;
	public ParticleSystem exhaustEmitter;
	public GameObject targetReticule;
	GameObject reticule;
	public GameObject enemyIndicator;
	GameObject indicator;
	public AudioClip laser1, laser2, explode1, explode2;
	
	public bool thrust = false;
	public bool targetLock = false;
	public bool interested = false;
	public float speed;
	public float maxVelocity;
	public float turnSpeed;
	public int weaponDamage;
	public float reloadTimer = 0;
	public int hitPoints;
	public LineRenderer laser;
	public float laserTime;
	public float maxDist;
	public GameObject target;
	public float distance = 0;
	public float targetDistance = 0;
	public int pirateLevel;
	
	/// <summary>
	/// Maps the z Euler angle to a facing vector where z = 0 faces up. For example, z = 0 gives
	/// newZ = 90° and (0, 1), while z = 90 gives newZ = 0 and (-1, 0). This matches the Vector3.up
	/// basis used in TurnTowardTarget.
	/// </summary>
	public virtual Vector3 QuaternionToUnitVector (Quaternion rot) {
		
		float newZ = (360 - rot.eulerAngles.z + 90)%360 * Mathf.Deg2Rad;
		return new Vector3 (-1 * Mathf.Cos(newZ), Mathf.Sin(newZ), 0);
	}
	
	/// <summary>
	/// Returns a z angle in degrees with up as 0. For example, (0, 1) gives (90 + 270) % 360 = 0,
	/// and (-1, 0) gives 450 % 360 = 90.
	/// </summary>
	public virtual float VectorToZ (Vector3 vec) {
		
		Vector3 vecNorm = vec.normalized;
		
		return (Mathf.Atan2(vecNorm.y, vecNorm.x) * Mathf.Rad2Deg + 270)%360;
	}
	
	public virtual void ApplyDamage (int damage) {
		
		// Hit points are not clamped and can go below zero; Update treats any value at or below
		// zero as death.
		hitPoints -= damage;
	}
	
	public virtual void SetTarget (GameObject me) {
		
		interested = true;
		target = me;
	}
	
	public virtual void TargetClear (int ignore) {
		
		if(reticule != null) Destroy (reticule);
	}
	
	public virtual IEnumerator DistressCall (int ignore) {
		
		// Waits a random 1.1 to 2.5 seconds before engaging the player. The infinite maxDist means
		// the range check in Update can no longer end this pursuit.
		yield return new WaitForSeconds(UnityEngine.Random.Range(1.1f, 2.5f));
		interested = true;
		maxDist = float.PositiveInfinity;
		target = playership;
	}

	public virtual void Start () {
		
		playership = GameObject.FindWithTag("Ship");
		shipScript = (TutorialShipControl)playership.GetComponent(typeof(TutorialShipControl));
		interested = false;
		thrust = false;
		targetLock = false;
		target = null;
		speed = 80000;
		maxVelocity = 40;
		turnSpeed = 1.5f;
		weaponDamage = 6;
		reloadTimer = 0;
		hitPoints = 30;
		maxDist = 400;
		distance = 0;
		targetDistance = 0;
		pirateLevel = 1;
		
		// The indicator sits on the player and is rotated in Update to point at this pirate; it is
		// only shown while the pirate is off screen.
		indicator = (GameObject) Instantiate (enemyIndicator, playership.transform.position, Quaternion.Euler (0, 90, 270));
		indicator.renderer.enabled = false;
	}
	
	public virtual void TurnTowardTarget () {
		
		Vector3 desiredV = target.transform.position - this.transform.position;
		Quaternion targetRot = Quaternion.FromToRotation(Vector3.up, desiredV);
		// While the player's game is paused, the target rotation equals the current one, so the
		// ship stops turning, and the angle checks below are skipped and keep their last result.
		if(shipScript.paused) targetRot = this.transform.rotation;
		
		// The turn rate is turnSpeed * 40 degrees per second, so the default of 1.5 gives 60°/s.
		this.transform.rotation = Quaternion.RotateTowards (this.transform.rotation, targetRot, turnSpeed*40 * Time.deltaTime);
		if(shipScript.paused) return;
		
		// The ship thrusts only while interested and within 35° of the heading to its target, and
		// locks on within 10°.
		if(Quaternion.Angle (this.transform.rotation, targetRot) > 35 || interested == false) {
			thrust = false;
		}
		else if (Quaternion.Angle (this.transform.rotation, targetRot) <= 35) {
			thrust = true;
		}
		
		if (Quaternion.Angle (this.transform.rotation, targetRot) <= 10) targetLock = true;
		else targetLock = false;
	}
	
	public virtual void OnMouseOver () {
		if(Input.GetMouseButtonDown(1)) {
			 // On right mouse, send a "message" to any scripts on the player's craft
			// which will be caught if the message name matches a function
			 playership.SendMessage("EnemyTarget", gameObject);
			 reticule = (GameObject) Instantiate (targetReticule, transform.position, Quaternion.Euler (270, 0, 0));
		}
	}
	
	public virtual void Upgrade () {
		
		if(UnityEngine.Random.Range(0.1f, 1.1f) > 6) {
			maxVelocity += 10;
			turnSpeed += 0.7f;
			weaponDamage += 1;
			hitPoints += 6;
			maxDist += 100;
		}
	}
	
	public virtual void Update () {
		
		if(playership != null) {
			distance = Vector3.Distance(playership.transform.position, this.transform.position);
			// A ship out of hit points takes the engaged branch below, which holds the death check.
			if(hitPoints <= 0) SetTarget(playership);
			
			if(interested && target != null) {
				targetDistance = Vector3.Distance(target.transform.position, this.transform.position);
				if(target != null) TurnTowardTarget();
				
				// The timer is clamped at 0 so that the exact reloadTimer == 0 test used for
				// firing can match.
				if(reloadTimer > 0) {
					reloadTimer -= Time.deltaTime;
					if(reloadTimer < 0) reloadTimer = 0;
				}
				
				indicator.transform.position = playership.transform.position;
		
				// ZRot is 180 minus V's counterclockwise angle from +x. For example, (1, 0) gives
				// 180, (0, 1) gives 90, and (0, -1) gives -90, which wraps to 270.
				Vector3 V = this.transform.position - playership.transform.position;
				V.Normalize();
				float ZRot = 0;
				if(V.y >= 0) ZRot = Mathf.Acos(V.x) * Mathf.Rad2Deg;
				else ZRot = 180 + Mathf.Acos(-1 * V.x) * Mathf.Rad2Deg;
				ZRot = 180 - ZRot;
				if(ZRot < 0) ZRot += 360;
				indicator.transform.rotation = Quaternion.Euler(ZRot, 90, 270);
				
				if(!this.renderer.isVisible && interested) {
					indicator.renderer.enabled = true;
					// Alpha is 0.2 + 100 / distance. At 500 units this gives 0.4, at 125 units it
					// gives 1.0, and nearer than 125 it goes above 1.
					float alpha = 0.20f + 0.80f/(0.008f * Vector3.Distance(this.transform.position, playership.transform.position));
					Color col = indicator.renderer.material.color;
					col.a = alpha;
					indicator.renderer.material.color = col;
				}
				else indicator.renderer.enabled = false;
				
				if(reticule != null) reticule.transform.position = this.transform.position;
				
				// Range is measured to the player, not the target. A ship with no hit points left
				// dies instead of giving up.
				if(distance > maxDist && hitPoints > 0) {
					interested = false;
					target = null;
					thrust = false;
					indicator.renderer.enabled = false;
				}
				
				else if(hitPoints <= 0) {
					// Drops three Flouratite objects at integer offsets from -5 to 5 on each axis,
					// since the int Random.Range excludes its upper bound.
					for(int i = 0; i < 3; i++) Instantiate (Flouratite, transform.position + (Vector3)new Vector2 (UnityEngine.Random.Range(-5, 6), UnityEngine.Random.Range(-5, 6)), transform.rotation);
					Instantiate (deathExplosion, transform.position, transform.rotation);
					if(reticule != null) Destroy (reticule);
					Destroy (indicator);
					playership.SendMessage("DeadEnemy", gameObject);
					Destroy (gameObject);
				}
				
				else if(targetDistance < 70) {
					thrust = false;
					
					if(reloadTimer == 0 && targetLock) {
						reloadTimer = 1.3f;
						laserTime = 0.1f;
					
						 // Random.Range(0, 2) on ints returns 0 or 1, so each clip plays half the
						 // time.
						 if(UnityEngine.Random.Range(0, 2) < 1) Camera.main.audio.PlayOneShot(laser1);
					 	 else Camera.main.audio.PlayOneShot(laser2);
					}
				}
			
				if (laserTime > 0 && target != null) {
					laser.SetPosition (0, transform.position);
					laser.SetPosition (1, target.transform.position);
					laser.enabled = true;
					laserTime -= Time.deltaTime;
					
					// Damage is sent once, on the frame the beam's time runs out, rather than
					// while the beam is shown.
					if(laserTime <= 0) {
						target.SendMessage ("ApplyDamage", weaponDamage);
						if (target == null) interested = false;
					}
				}
				else laser.enabled = false;
			}
			
		}
		
		//if playership null, just sit there
		else {
			laser.enabled = false;
			thrust = false;
			if(reticule != null) Destroy (reticule);
			Destroy (indicator);
		}
		
	}
	
	public virtual void FixedUpdate() {
		
		if (thrust) {
			// Thrust follows the facing vector, and velocity is capped at maxVelocity. At the
			// default cap of 40 the exhaust rate is 320.
			Vector3 thrustVec = QuaternionToUnitVector (transform.rotation);
			rigidbody.AddForce(thrustVec * speed);
			rigidbody.velocity = Vector3.ClampMagnitude (rigidbody.velocity, maxVelocity);
			exhaustEmitter.emissionRate = rigidbody.velocity.magnitude * 8;
		}
		else exhaustEmitter.emissionRate = 0;
	}
	
	public virtual void OnCollisionEnter(Collision collision) {
		
		// A sun collision removes the ship without dropping Flouratite or playing an explosion,
		// but still reports "DeadEnemy" if the player's ship exists.
		if(collision.gameObject.tag == "Sun") {
			if(reticule != null) Destroy (reticule);
			Destroy (indicator);
			if(playership != null) playership.SendMessage("DeadEnemy", gameObject);
			Destroy (gameObject);
		}
	}
}
