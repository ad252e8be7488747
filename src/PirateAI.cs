/*
 * Runs a pirate ship that idles until the player comes within 400 units, then chases and fires a
 * short laser, giving up once the player is farther than maxDist. Update wakes the pirate and
 * calls TurnTowardTarget, which sets thrust and targetLock from the heading error. It also ticks
 * the reload timer and places the off-screen indicator. It then disengages, dies, or fires when
 * within 70 units. Damage lands when the 0.1-second beam runs out, and FixedUpdate turns the
 * thrust flag into force. Upgrade raises the pirate's stats and level material; DistressCall sends
 * it after the player with no distance limit.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class PirateAI : MonoBehaviour
{
	public GameObject playership;

	public ShipControl shipScript;

	public GameObject Flouratite;

	public GameObject deathExplosion;

	public ParticleSystem exhaustEmitter;

	public GameObject targetReticule;

	private GameObject reticule;

	public GameObject enemyIndicator;

	private GameObject indicator;

	public AudioClip laser1;

	public AudioClip laser2;

	public AudioClip explode1;

	public AudioClip explode2;

	public bool thrust;

	/// <summary>
	/// True while the heading is within 10 degrees of the target; firing requires it.
	/// </summary>
	public bool targetLock;

	/// <summary>
	/// False while idle: Update returns early and thrust stays off.
	/// </summary>
	public bool interested;

	public float speed;

	public float maxVelocity;

	public float turnSpeed;

	public int weaponDamage;

	/// <summary>
	/// Seconds until the next shot. Update clamps it to exactly 0 so the firing test can compare
	/// against 0.
	/// </summary>
	public float reloadTimer;

	public int hitPoints;

	public LineRenderer laser;

	public float laserTime;

	/// <summary>
	/// Disengage distance from the player: 400, plus 100 per upgrade, and infinite after
	/// DistressCall.
	/// </summary>
	public float maxDist;

	public GameObject target;

	public float distance;

	public float targetDistance;

	public int pirateLevel;

	public Material[] levelMaterials;

	private bool levelHasChanged;

	private int lastLevel;

	public PirateAI()
	{
		lastLevel = pirateLevel;
	}

	/// <summary>
	/// Acts only when pirateLevel has risen above lastLevel. For each child renderer with a
	/// material whose name contains "High", slot 1 becomes levelMaterials[pirateLevel], unless the
	/// level is past the array's end. The edited array is assigned back to the renderer.
	/// </summary>
	public virtual void changeLevelMaterial()
	{
		if (lastLevel < pirateLevel)
		{
			lastLevel = pirateLevel;
			levelHasChanged = true;
		}
		if (levelHasChanged)
		{
			var found = false;
			var renderers = GetComponentsInChildren(typeof(Renderer));
			for (var rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++)
			{
				var rendererMaterials = ((Renderer)renderers[rendererIndex]).materials;
				for (var materialIndex = 0; materialIndex < rendererMaterials.Length; materialIndex++)
				{
					if (rendererMaterials[materialIndex].name.Contains("High"))
					{
						found = true;
						break;
					}
				}
				if (found && pirateLevel < levelMaterials.Length)
				{
					var newMaterials = ((Renderer)renderers[rendererIndex]).materials;
					newMaterials[1] = levelMaterials[pirateLevel];
					((Renderer)renderers[rendererIndex]).materials = newMaterials;
				}
				found = false;
			}
			levelHasChanged = false;
		}
	}

	public virtual Vector3 QuaternionToUnitVector(Quaternion rot)
	{
		var degrees = (360 - rot.eulerAngles.z + 90) % 360;
		var radians = degrees * Mathf.Deg2Rad;
		return new Vector3(-1 * Mathf.Cos(radians), Mathf.Sin(radians), 0);
	}

	public virtual float VectorToZ(Vector3 vec)
	{
		var direction = vec.normalized;
		return (Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 270) % 360;
	}

	public virtual void ApplyDamage(int damage)
	{
		hitPoints -= damage;
	}

	public virtual void SetTarget(GameObject me)
	{
		target = me;
	}

	public virtual void TargetClear(int ignore)
	{
		if (reticule != null)
		{
			Destroy(reticule);
		}
	}

	/// <summary>
	/// After 1.1 to 2.5 seconds the pirate chases the player. Because maxDist is infinite, it never
	/// disengages by distance.
	/// </summary>
	public virtual IEnumerator DistressCall(int ignore)
	{
		yield return new WaitForSeconds(Random.Range(1.1f, 2.5f));
		interested = true;
		maxDist = float.PositiveInfinity;
		target = playership;
	}

	public virtual void Start()
	{
		playership = GameObject.FindWithTag("Ship");
		shipScript = (ShipControl)playership.GetComponent(typeof(ShipControl));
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
		indicator = (GameObject)Instantiate(enemyIndicator, playership.transform.position, Quaternion.Euler(0, 90, 270));
		indicator.renderer.enabled = false;
	}

	public virtual void TurnTowardTarget()
	{
		var direction = target.transform.position - transform.position;
		var desiredRotation = Quaternion.FromToRotation(Vector3.up, direction);
		if (shipScript.paused)
		{
			// Thrust and lock keep their last state while paused.
			return;
		}
		else
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, desiredRotation, turnSpeed * 40 * Time.deltaTime);
		}
		// Thrust needs both interest and a heading error under 35 degrees; lock needs under 10.
		// Turning tops out at 60 degrees per second at the start, plus 28 per upgrade.
		if (Quaternion.Angle(transform.rotation, desiredRotation) > 35.0f || !interested)
		{
			thrust = false;
		}
		else
		{
			thrust = true;
		}
		if (Quaternion.Angle(transform.rotation, desiredRotation) > 10.0f)
		{
			targetLock = false;
		}
		else
		{
			targetLock = true;
		}
	}

	public virtual void OnMouseOver()
	{
		if (Input.GetMouseButtonDown(1))
		{
			playership.SendMessage("EnemyTarget", gameObject);
			reticule = (GameObject)Instantiate(targetReticule, transform.position, Quaternion.Euler(270, 0, 0));
		}
	}

	/// <summary>
	/// The random value is at most 0.6 half the time, so half of all calls do nothing, and a pirate
	/// on screen never upgrades. Each upgrade adds 10 to the speed cap, 0.7 to turn speed, 1 to
	/// damage, 6 to hit points and 100 to maxDist.
	/// </summary>
	public virtual void Upgrade(int ignore)
	{
		if (Random.Range(0.1f, 1.1f) <= 0.6f || GetComponent<Renderer>().isVisible)
		{
			return;
		}
		pirateLevel++;
		maxVelocity += 10;
		turnSpeed += 0.7f;
		weaponDamage++;
		hitPoints += 6;
		maxDist += 100;
		changeLevelMaterial();
	}

	public virtual void Update()
	{
		var shardCount = 3;
		if (playership != null)
		{
			distance = Vector3.Distance(playership.transform.position, transform.position);
			// Idle pirates skip all later work, including the indicator, until the player comes
			// within 400 or they have no hit points left.
			if (!interested || target == null)
			{
				if (distance < 400 || hitPoints <= 0)
				{
					interested = true;
					target = playership;
				}
				else
				{
					return;
				}
			}
			// Measured to the current target, which need not be the player.
			targetDistance = Vector3.Distance(target.transform.position, transform.position);
			if (target != null)
			{
				TurnTowardTarget();
			}
			if (reloadTimer > 0)
			{
				reloadTimer -= Time.deltaTime;
				if (reloadTimer < 0)
				{
					reloadTimer = 0;
				}
			}
			indicator.transform.position = playership.transform.position;
			var toPirate = transform.position - playership.transform.position;
			toPirate.Normalize();
			var indicatorAngle = 0f;
			if (toPirate.y >= 0)
			{
				indicatorAngle = Mathf.Acos(toPirate.x) * Mathf.Rad2Deg;
			}
			else
			{
				indicatorAngle = 180 + Mathf.Acos(-1 * toPirate.x) * Mathf.Rad2Deg;
			}
			indicatorAngle = 180 - indicatorAngle;
			if (indicatorAngle < 0)
			{
				indicatorAngle += 360;
			}
			indicator.transform.rotation = Quaternion.Euler(indicatorAngle, 90, 270);
			if (!GetComponent<Renderer>().isVisible && interested)
			{
				indicator.renderer.enabled = true;
				var alpha = 0.2f + 0.8f / (0.008f * Vector3.Distance(transform.position, playership.transform.position));
				var indicatorColor = indicator.renderer.material.color;
				indicatorColor.a = alpha;
				indicator.renderer.material.color = indicatorColor;
			}
			else
			{
				indicator.renderer.enabled = false;
			}
			if (reticule != null)
			{
				reticule.transform.position = transform.position;
			}
			// A pirate with no hit points left is destroyed even beyond maxDist.
			if (distance > maxDist && hitPoints > 0)
			{
				// Giving up returns the pirate to idle; later frames return early until the player
				// is within 400 again.
				interested = false;
				target = null;
				thrust = false;
				indicator.renderer.enabled = false;
			}
			else if (hitPoints <= 0)
			{
				// Three shards, offset by -5..5 on each axis because the int upper bound is
				// excluded.
				for (var shard = 0; shard < shardCount; shard++)
				{
					Instantiate(Flouratite, transform.position + (Vector3)new Vector2(Random.Range(-5, 6), Random.Range(-5, 6)), transform.rotation);
				}
				Instantiate(deathExplosion, transform.position, transform.rotation);
				if (reticule != null)
				{
					Destroy(reticule);
				}
				Destroy(indicator);
				playership.SendMessage("DeadEnemy", gameObject);
				Destroy(gameObject);
			}
			else if (targetDistance < 70.0f)
			{
				// Within 70 units the pirate stops. When reloaded and locked, it starts a
				// 1.3-second reload and a 0.1-second beam, and plays one of two sounds at even
				// odds.
				thrust = false;
				if (reloadTimer == 0 && targetLock)
				{
					reloadTimer = 1.3f;
					laserTime = 0.1f;
					if (Random.Range(0, 2) < 1)
					{
						Camera.main.audio.PlayOneShot(laser1);
					}
					else
					{
						Camera.main.audio.PlayOneShot(laser2);
					}
				}
			}
			// The beam is redrawn from pirate to target each frame. Damage is sent once per shot
			// when the beam time runs out, so a target lost mid-beam takes none.
			if (laserTime > 0 && target != null)
			{
				laser.SetPosition(0, transform.position);
				laser.SetPosition(1, target.transform.position);
				laser.enabled = true;
				laserTime -= Time.deltaTime;
				if (laserTime <= 0)
				{
					target.SendMessage("ApplyDamage", weaponDamage);
					if (target == null)
					{
						interested = false;
					}
				}
			}
			else
			{
				laser.enabled = false;
			}
		}
		else
		{
			laser.enabled = false;
			thrust = false;
			if (reticule != null)
			{
				Destroy(reticule);
			}
			Destroy(indicator);
		}
	}

	public virtual void FixedUpdate()
	{
		if (thrust)
		{
			var forward = QuaternionToUnitVector(transform.rotation);
			GetComponent<Rigidbody>().AddForce(forward * speed);
			GetComponent<Rigidbody>().velocity = Vector3.ClampMagnitude(GetComponent<Rigidbody>().velocity, maxVelocity);
			// At the starting cap of 40, the emission rate is 320.
			exhaustEmitter.emissionRate = GetComponent<Rigidbody>().velocity.magnitude * 8;
		}
		else
		{
			exhaustEmitter.emissionRate = 0;
		}
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		// Hitting the sun removes the pirate with no shards or explosion; DeadEnemy is still sent
		// if the player exists.
		if (collision.gameObject.tag == "Sun")
		{
			if (reticule != null)
			{
				Destroy(reticule);
			}
			Destroy(indicator);
			if (playership != null)
			{
				playership.SendMessage("DeadEnemy", gameObject);
			}
			Destroy(gameObject);
		}
	}

	public virtual void OnDestroy()
	{
		var renderers = GetComponentsInChildren(typeof(Renderer));
		for (var index = 0; index < renderers.Length; index++)
		{
			// Reading .materials creates a per-object copy of each material slot, so each one is
			// destroyed with the pirate.
			foreach (var material in ((Renderer)renderers[index]).renderer.materials)
			{
				DestroyImmediate(material);
			}
		}
	}
}
