/*
 * A homing missile whose Update does nothing until DelayedActivate fires. It then keeps a target
 * set through TargetAcquire, or picks one at random from tagged objects within 400 units of the
 * player, re-picking whenever the target is destroyed. FixedUpdate thrusts along the facing. The
 * missile explodes without dealing damage when it finds no candidate or the player ship is gone,
 * and sends 14 damage to whatever Enemy or Merchant it hits.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Homing missile that stays inert for one second, then locks onto a random pirate or merchant
/// near the player and dies on contact.
/// </summary>
[Serializable]
public class MissileAI : MonoBehaviour
{
	public GameObject playership;

	public ShipControl shipScript;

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

	/// <summary>
	/// Same mapping as the ship scripts: z = 0 faces +y and z = 90 faces -x.
	/// </summary>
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

	/// <summary>
	/// Update searches only while target is null, so a target set here is kept once the missile
	/// activates.
	/// </summary>
	public virtual void TargetAcquire(GameObject enemy)
	{
		target = enemy;
	}

	public virtual void Start()
	{
		playership = GameObject.FindWithTag("Ship");
		shipScript = (ShipControl)playership.GetComponent(typeof(ShipControl));
		thrust = false;
		activated = false;
		speed = 80000;
		maxVelocity = 80;
		turnSpeed = 8;
		damage = 14;
		StartCoroutine(DelayedActivate());
	}

	/// <summary>
	/// Waits one second of scaled time, then enables thrust and the collider together.
	/// </summary>
	public virtual IEnumerator DelayedActivate()
	{
		yield return new WaitForSeconds(1);
		activated = true;
		thrust = true;
		collider.enabled = true;
	}

	public virtual void TurnTowardTarget()
	{
		var direction = target.transform.position - transform.position;
		var desiredRotation = Quaternion.FromToRotation(Vector3.up, direction);
		// While paused, the desired rotation equals the current one and nothing turns. Otherwise
		// the missile turns up to 8 * 40 = 320 degrees per second.
		if (shipScript.paused)
		{
			desiredRotation = transform.rotation;
		}
		transform.rotation = Quaternion.RotateTowards(transform.rotation, desiredRotation, turnSpeed * 40 * Time.deltaTime);
	}

	public virtual void Update()
	{
		if (activated && playership != null)
		{
			// This also runs after a target is destroyed, so the missile retargets near the
			// player.
			if (target == null)
			{
				var enemies = GameObject.FindGameObjectsWithTag("Enemy");
				// Enemies and merchants within 400 of the player become candidates.
				var merchants = GameObject.FindGameObjectsWithTag("Merchant");
				var candidates = new UnityScript.Lang.Array();
				var index = 0;
				for (; index < enemies.Length; index++)
				{
					if (Vector3.Distance(playership.transform.position, enemies[index].transform.position) < 400)
					{
						candidates.Push(enemies[index]);
					}
				}
				for (index = 0; index < merchants.Length; index++)
				{
					if (Vector3.Distance(playership.transform.position, merchants[index].transform.position) < 400)
					{
						candidates.Push(merchants[index]);
					}
				}
				if (candidates.length == 0)
				{
					Instantiate(deathExplosion, transform.position, transform.rotation);
					Destroy(gameObject);
					return;
				}
				else
				{
					var targets = (GameObject[])candidates.ToBuiltin(typeof(GameObject));
					// The int overload excludes the upper bound, so every index from 0 to length -
					// 1 is equally likely.
					target = targets[Random.Range(0, candidates.length)];
				}
			}
			if (target != null)
			{
				TurnTowardTarget();
			}
			else
			{
				Instantiate(deathExplosion, transform.position, transform.rotation);
				Destroy(gameObject);
			}
		}
		else if (playership == null)
		{
			Instantiate(deathExplosion, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}

	public virtual void FixedUpdate()
	{
		if (thrust)
		{
			var forward = QuaternionToUnitVector(transform.rotation);
			GetComponent<Rigidbody>().AddForce(forward * speed);
			GetComponent<Rigidbody>().velocity = Vector3.ClampMagnitude(GetComponent<Rigidbody>().velocity, maxVelocity);
			// Speed is capped at 80, giving an emission rate of 400 at full speed.
			exhaustEmitter.emissionRate = GetComponent<Rigidbody>().velocity.magnitude * 5;
		}
		else
		{
			exhaustEmitter.emissionRate = 0;
		}
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		var other = collision.gameObject;
		// Collisions with other tags, including the player ship, are ignored and the missile flies
		// on.
		if (other.tag == "Enemy" || other.tag == "Merchant")
		{
			other.SendMessage("ApplyDamage", (int)damage);
			Instantiate(deathExplosion, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}
}
