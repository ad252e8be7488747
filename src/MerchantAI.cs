/*
 * Drives a merchant ship that flies a fixed loop of planets, steers around the sun and shows the
 * player where it is. Start places it 500 units from the first planet and creates a hidden
 * indicator. Each Update moves on to the next planet once within 30 units, reruns SunCheck when
 * its timer runs out, and turns toward either the planet or SunCheck's detour point.
 * TurnTowardTarget sets the thrust flag that FixedUpdate turns into rigidbody force. The first hit
 * sends a distress message to the player ship, and at zero hit points the merchant scatters
 * Flouratite shards, explodes and reports its death.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class MerchantAI : MonoBehaviour
{
	public GameObject playership;

	public ShipControl shipScript;

	public Quaternion targetDirection;

	public GameObject Flouratite;

	public ParticleSystem exhaustEmitter;

	public GameObject deathExplosion;

	public GameObject targetReticule;

	private GameObject reticule;

	public GameObject merchantIndicator;

	private GameObject indicator;

	public AudioClip explodeBig;

	/// <summary>
	/// Route waypoints visited in index order. Start reads index 0, and GetNextTarget reads indices
	/// up to numPlanets minus one.
	/// </summary>
	public GameObject[] planets;

	public int curPlanet;

	public int numPlanets;

	/// <summary>
	/// Latches true on the first hit, so DistressBeacon is sent once per merchant.
	/// </summary>
	public bool distressed;

	public bool thrust;

	public float speed;

	public float maxVelocity;

	public float turnSpeed;

	public int hitPoints;

	public GameObject target;

	public Vector3 overrideTarget;

	/// <summary>
	/// True while SunCheck finds the straight path blocked; TurnTowardTarget then steers at
	/// overrideTarget instead of the planet.
	/// </summary>
	public bool interrupt;

	/// <summary>
	/// Seconds until Update reruns SunCheck; only a blocked check resets it to 2.
	/// </summary>
	public float overrideCheckTime;

	/// <summary>
	/// With z = 0, degrees = 450 % 360 = 90, giving (0, 1, 0). With z = 90, degrees = 0, giving
	/// (-1, 0, 0). Facing is therefore the local up axis, the same reference TurnTowardTarget uses.
	/// </summary>
	public virtual Vector3 QuaternionToUnitVector(Quaternion rot)
	{
		var degrees = (360 - rot.eulerAngles.z + 90) % 360;
		var radians = degrees * Mathf.Deg2Rad;
		return new Vector3(-1 * Mathf.Cos(radians), Mathf.Sin(radians), 0);
	}

	/// <summary>
	/// This is the inverse of QuaternionToUnitVector: (0, 1) gives (90 + 270) % 360 = 0, and (1, 0)
	/// gives 270.
	/// </summary>
	public virtual float VectorToZ(Vector3 vec)
	{
		var direction = vec.normalized;
		return (Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 270) % 360;
	}

	public virtual void ApplyDamage(int damage)
	{
		// Only lowers hitPoints; Update destroys the ship on its next run once the value is zero
		// or less.
		hitPoints -= damage;
		if (!distressed)
		{
			distressed = true;
			playership.SendMessage("DistressBeacon");
		}
	}

	public virtual void TargetClear(int ignore)
	{
		if (reticule != null)
		{
			Destroy(reticule);
		}
	}

	/// <summary>
	/// A right click names this merchant as the player's target and spawns a reticule. Update keeps
	/// the reticule on the ship until TargetClear or death removes it.
	/// </summary>
	public virtual void OnMouseOver()
	{
		if (Input.GetMouseButtonDown(1))
		{
			playership.SendMessage("EnemyTarget", gameObject);
			reticule = (GameObject)Instantiate(targetReticule, transform.position, Quaternion.Euler(270, 0, 0));
		}
	}

	public virtual void Start()
	{
		playership = GameObject.FindWithTag("Ship");
		shipScript = (ShipControl)playership.GetComponent(typeof(ShipControl));
		thrust = true;
		speed = 80000;
		maxVelocity = 35;
		turnSpeed = 1.0f;
		hitPoints = 230;
		distressed = false;
		curPlanet = 0;
		numPlanets = 6;
		target = planets[0];
		interrupt = false;
		overrideCheckTime = 2;
		// The ship spawns on a circle of radius 500 around the first planet. At an angle of 90
		// degrees it starts 500 units above the planet on +y.
		var radius = 500f;
		var spawnDegrees = Random.Range(0.01f, 360f);
		var spawnRadians = spawnDegrees * Mathf.Deg2Rad;
		transform.position = new Vector3(target.transform.position.x, target.transform.position.y, 0) + new Vector3(Mathf.Cos(spawnRadians), Mathf.Sin(spawnRadians), 0) * radius;
		indicator = (GameObject)Instantiate(merchantIndicator, playership.transform.position, Quaternion.Euler(0, 90, 270));
		indicator.renderer.enabled = false;
	}

	public virtual void TurnTowardTarget()
	{
		Vector3 direction;
		if (!interrupt)
		{
			direction = new Vector3(target.transform.position.x, target.transform.position.y, 0) - transform.position;
		}
		else
		{
			// overrideTarget is the point SunCheck found clear of the sun.
			direction = overrideTarget - transform.position;
		}
		var desiredRotation = Quaternion.FromToRotation(Vector3.up, direction);
		if (float.IsNaN(desiredRotation.x) || float.IsNaN(desiredRotation.y) || float.IsNaN(desiredRotation.z) || float.IsNaN(desiredRotation.w))
		{
			Debug.LogWarning("NaN");
		}
		if (!shipScript.paused)
		{
			// Turns at most turnSpeed * 40 degrees per second, which is 40 with a turnSpeed of 1.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, desiredRotation, turnSpeed * 40 * Time.deltaTime);
		}
		// Thrust runs only within 35 degrees of the desired heading; beyond that the ship turns
		// without pushing.
		if (Quaternion.Angle(transform.rotation, desiredRotation) > 35.0f)
		{
			thrust = false;
		}
		else
		{
			thrust = true;
		}
	}

	public virtual void DistressCall(int ignore)
	{
	}

	public virtual void GetNextTarget()
	{
		// Wraps round-robin: with numPlanets at 6, curPlanet 5 becomes 6 and then 0.
		curPlanet++;
		if (curPlanet == numPlanets)
		{
			curPlanet = 0;
		}
		target = planets[curPlanet];
	}

	public virtual void SetTarget()
	{
	}

	public virtual void SunCheck()
	{
		RaycastHit hit;
		var direction = new Vector3(target.transform.position.x, target.transform.position.y, 0) - transform.position;
		var ray = new Ray(transform.position, direction);
		// Always tests the straight path to the planet rather than the last detour. Clearing
		// interrupt first means a clear path restores direct steering.
		interrupt = false;
		// Layer mask 1024 is layer 10 only. Each hit bends the direction by 10 units along the hit
		// normal and casts again until the path, as far as the direction reaches, is clear.
		while (Physics.Raycast(ray, out hit, direction.magnitude, 1024))
		{
			interrupt = true;
			var pushFactor = 10f;
			direction += pushFactor * new Vector3(hit.normal.x, hit.normal.y, 0);
			ray.direction = direction;
		}
		if (interrupt)
		{
			overrideTarget = direction + transform.position;
			overrideCheckTime = 2.0f;
		}
	}

	public virtual void Update()
	{
		if (playership != null && !shipScript.paused)
		{
			var flatTarget = new Vector3(target.transform.position.x, target.transform.position.y, 0);
			// Within 30 units of the planet, the ship moves on and rechecks the sun for the new
			// leg.
			if (Vector3.Distance(flatTarget, transform.position) < 30)
			{
				GetNextTarget();
				SunCheck();
			}
			// A clear path does not reset the timer, so once it runs out SunCheck repeats every
			// frame.
			overrideCheckTime -= Time.deltaTime;
			if (overrideCheckTime <= 0)
			{
				SunCheck();
			}
			if (target != null)
			{
				TurnTowardTarget();
			}
			indicator.transform.position = playership.transform.position;
			var toMerchant = transform.position - playership.transform.position;
			toMerchant.Normalize();
			var indicatorAngle = 0f;
			if (toMerchant.y >= 0)
			{
				indicatorAngle = Mathf.Acos(toMerchant.x) * Mathf.Rad2Deg;
			}
			else
			{
				indicatorAngle = 180 + Mathf.Acos(-1 * toMerchant.x) * Mathf.Rad2Deg;
			}
			// The indicator angle is 180 minus the direction's angle from +x, wrapped into 0..360.
			// So (1,0) gives 180, (0,1) gives 90, and (0,-1) gives -90, which wraps to 270.
			indicatorAngle = 180 - indicatorAngle;
			if (indicatorAngle < 0)
			{
				indicatorAngle += 360;
			}
			indicator.transform.rotation = Quaternion.Euler(indicatorAngle, 90, 270);
			if (!GetComponent<Renderer>().isVisible)
			{
				indicator.renderer.enabled = true;
				// At 500 units the alpha is 0.2 + 0.8 / 4 = 0.4; at 100 units it is 1.2.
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
			if (hitPoints <= 0)
			{
				// The int overload excludes the upper bound, so 18 to 24 shards spawn, each offset
				// by -10..10 on x and y.
				var shardCount = Random.Range(18, 25);
				for (var i = 0; i < shardCount; i++)
				{
					Instantiate(Flouratite, transform.position + (Vector3)new Vector2(Random.Range(-10, 11), Random.Range(-10, 11)), transform.rotation);
				}
				Instantiate(deathExplosion, transform.position, transform.rotation);
				if (reticule != null)
				{
					Destroy(reticule);
				}
				Destroy(indicator);
				playership.SendMessage("DeadEnemy", gameObject);
				Camera.main.audio.PlayOneShot(explodeBig);
				Destroy(gameObject);
			}
		}
		else if (playership == null)
		{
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
			// Velocity is capped at 35, so the emission rate tops out at 175.
			exhaustEmitter.emissionRate = GetComponent<Rigidbody>().velocity.magnitude * 5;
		}
		else
		{
			exhaustEmitter.emissionRate = 0;
		}
	}
}
