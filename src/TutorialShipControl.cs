/*
 * Drives the player ship in a scripted Unity tutorial. Each frame Update reads keyboard and mouse
 * input to turn the ship, fire a raycast laser, launch missiles and drones, and restock missiles.
 * It then calls TutorialMessage, which advances a step counter when a key is pressed, the "Next
 * Step" button is clicked, or a flag is set by shooting, DeadEnemy, AttachDrone or FiveSeconds.
 * Movement is split: Update and the mouse handlers set curVector, newVector, halfTurn, fullTurn,
 * thrust and curMaxV, and FixedUpdate turns these into rigidbody force and a speed cap. Tutorial
 * steps freeze play through Time.timeScale and the paused flag.
 */
using System.Collections;
using UnityEngine;
[System.Serializable]
public class TutorialShipControl : MonoBehaviour{
	private float topRightX;
	private int ButtonHeight;
	private int ButtonWidth;
	private GUIStyle style;
	private GameObject showLimit;
	public GameObject vectorLimit;
	public ParticleSystem exhaustEmitter;
	public GameObject pirateShip;
	public GameObject transportShip;
	public GameObject fighterDrone;
	public GameObject drone1;
	public GameObject drone2;
	public TutorialShipGUI GUIscript;
	public GUIText notification;
	public LineRenderer laser;
	public GameObject deathExplosion;
	public GameObject missile;
	public AudioClip laser1;
	public AudioClip laser2;
	public AudioClip explode1;
	public AudioClip explode2;
	public AudioClip explodeBig;
	public AudioClip pickup1;
	public AudioClip pickup2;
	public bool mouseDown;
	public bool turning;
	public Vector3 curVector;
	public Vector3 newVector;
	public Vector3 tempVector;
	public float shipRadius;
	public Vector3 midTurn;
	public bool thrust;
	public Quaternion halfTurn;
	public float normMidAngle;
	public Quaternion fullTurn;
	public float curMaxV;
	public bool stopped;
	public float maxVelocity;
	public float turnSpeed;
	public float acceleration;
	public float hitPoints;
	public float maxHP;
	public float shieldHP;
	public float maxShieldsHP;
	public float gunAmmo;
	public float gunAmmoMax;
	public float gunAmmoMaxOrig;
	public int missileOrder;
	public int missileCount;
	public float missileRegen;
	public float missileMax;
	public float shotCost;
	public float weaponDamage;
	public float weaponRange;
	public int money;
	public float fabrication;
	public int dockedDrones;
	public int totalDrones;
	public float drone1HP;
	public float drone2HP;
	public float droneMaxHP;
	public int droneLevel;
	public bool drone1Docked;
	public bool drone2Docked;
	public bool droneBombGrowth;
	public bool targetLock;
	public GameObject target;
	public bool dronesLaunched;
	public bool notifyFade;
	public bool paused;
	private int stepNum;
	private bool skipped;
	private bool tshot;
	private int tdead;
	private bool tbuilt;
	private bool ttargeted;
	private bool clicked;
	private bool waited;
	/// <summary>
	/// Maps the z rotation to a unit heading in the XY plane. For z=0, ang is 90° and the result is
	/// (0,1,0); for z=90, ang is 0° and the result is (-1,0,0).
	/// </summary>
	public virtual Vector3 QuaternionToUnitVector(Quaternion rot){
		var ang = (360 - rot.eulerAngles.z + 90)%360 * Mathf.Deg2Rad;
		return new Vector3(-1*(Mathf.Cos(ang)), Mathf.Sin(ang), 0);
	}
	/// <summary>
	/// Inverse of QuaternionToUnitVector. (0,1) gives (90+270)%360=0 and (-1,0) gives 450%360=90. A
	/// zero vector normalizes to zero, Atan2(0,0) is 0, and the result is 270.
	/// </summary>
	public virtual float VectorToZ(Vector3 vec){
		Vector3 uV = vec.normalized;
		return (Mathf.Atan2(uV.y, uV.x)*Mathf.Rad2Deg + 270)%360;
	}
	/// <summary>
	/// Shields absorb damage first and any overflow comes off hitPoints. With 18 shield and 25
	/// damage, shieldHP reaches -7, hitPoints drops by 7 and shieldHP is set to 0. hitPoints is not
	/// clamped here.
	/// </summary>
	public virtual void ApplyDamage(int damage){
		shieldHP -= damage;
		if (shieldHP < 0){
			hitPoints += shieldHP;
			shieldHP = 0;
		}
	}
	public virtual void Start(){
		mouseDown = false;
		turning = false;
		thrust = false;
		shipRadius = 5;
		newVector = Vector3.up;
		curVector = Vector3.up;
		stopped = true;
		normMidAngle = 0;
		fullTurn = transform.rotation;
		halfTurn = transform.rotation;
		maxVelocity = 65;
		turnSpeed = 3.6f;
		acceleration = 5;
		curMaxV = 0;
		hitPoints = 100;
		maxHP = 100;
		dockedDrones = 0;
		totalDrones = 0;
		drone1.renderer.enabled = false;
		drone1Docked = false;
		drone2.renderer.enabled = false;
		drone2Docked = false;
		droneBombGrowth = false;
		droneMaxHP = 16;
		droneLevel = 0;
		shieldHP = 40;
		maxShieldsHP = 40;
		gunAmmo = 100;
		gunAmmoMax = 100;
		gunAmmoMaxOrig = gunAmmoMax;
		missileOrder = 0;
		missileCount = 8;
		missileRegen = 0;
		missileMax = 8;
		fabrication = 1.0f;
		money = 500;
		shotCost = 8;
		weaponDamage = 5;
		weaponRange = 150;
		laser.enabled = false;
		targetLock = false;
		paused = false;
		dronesLaunched = false;
		// Tutorial steps can leave timeScale at 0, and timeScale is global, so it is reset when
		// the ship starts.
		Time.timeScale = 1.0f;
		Color setColor = notification.material.color;
		// Alpha 0 hides the notification until NotifyFade makes it visible.
		setColor.a = 0;
		notification.material.color = setColor;
		style = new GUIStyle();
		style.fontSize = 16;
		style.normal.textColor = Color.white;
		ButtonHeight = 40;
		ButtonWidth = 140;
		// Centre line for the two OnGUI buttons, which sit 0.6 button widths either side of it. On
		// an 800-pixel screen this is 330, so Skip starts at 246 and Next Step at 414.
		topRightX = (Screen.width - ButtonWidth) * 0.5f;
		stepNum = 0;
		tdead = 0;
	}
	/// <summary>
	/// Runs when the ship's own collider is clicked. It cancels any turn in progress and keeps the
	/// present heading and speed as curVector. It then shows the vectorLimit marker, scaled by
	/// maxVelocity, until OnMouseUp destroys it.
	/// </summary>
	public virtual void OnMouseDown(){
		mouseDown = true;
		if (turning){
			curVector = QuaternionToUnitVector(transform.rotation);
			curVector *= rigidbody.velocity.magnitude;
			fullTurn = transform.rotation;
			turning = false;
		}
		showLimit = (GameObject)Instantiate(vectorLimit, transform.position, Quaternion.Euler(270, 0, 0));
		showLimit.transform.localScale = showLimit.transform.localScale * maxVelocity;
	}
	public virtual void OnMouseUp(){
		mouseDown = false;
		// The drag must pass shipRadius on at least one axis. A drag of (3,4) has length 5 but
		// passes on neither axis, so the course stays curVector.
		if (tempVector.x>=shipRadius || tempVector.x<=-shipRadius || tempVector.y>=shipRadius || tempVector.y<=-shipRadius){
			newVector = Vector3.ClampMagnitude(tempVector, maxVelocity);
			curMaxV = newVector.magnitude;
			turning = true;
			fullTurn = Quaternion.FromToRotation(Vector3.up, newVector);
			// Midpoint heading for a two-stage turn: the average of the current and target z
			// angles, with normMidAngle as the distance to it. If the average lands on the far
			// side (more than 90° from the current heading), it is flipped by 180°. Example:
			// current 350 and target 10 average to 180, which is 170° away, so midZ becomes 0 and
			// normMidAngle becomes 180-170=10.
			var midZ = ((VectorToZ(curVector) + fullTurn.eulerAngles.z)*0.5f)%360;
			normMidAngle = Mathf.Abs(VectorToZ(curVector) - midZ);
			halfTurn.eulerAngles = new Vector3(0, 0, midZ);
			if (Quaternion.Angle(Quaternion.FromToRotation(Vector3.up, curVector), halfTurn) > 90){
				midZ = (midZ + 180)%360;
				normMidAngle = 180 - normMidAngle;
				halfTurn.eulerAngles = new Vector3(0, 0, midZ);
			}
			// For turns over 75° the ship first rotates to halfTurn with no thrust, and DoTurn
			// then switches to fullTurn and thrust. Smaller turns skip the midpoint and thrust
			// throughout.
			if (Quaternion.Angle(Quaternion.FromToRotation(Vector3.up, curVector), Quaternion.FromToRotation(Vector3.up, newVector)) > 75){
				thrust = false;
			}
			else {
				halfTurn = fullTurn;
				thrust = true;
			}
		}
		else newVector = curVector;
		Destroy(showLimit);
	}
	public virtual void DoTurn(){
		// The scale runs from 1.0 at rest down to 0.75 at maxVelocity, giving 144°/s at rest and
		// 108°/s at top speed with turnSpeed 3.6.
		var scale = 0.75f + 0.25f*(maxVelocity-rigidbody.velocity.magnitude)/maxVelocity;
		var turnTo = halfTurn;
		// While paused the target is the current rotation, so no rotation happens.
		if (paused) turnTo = transform.rotation;
		transform.rotation = Quaternion.RotateTowards(transform.rotation, turnTo, turnSpeed * scale * 40 * Time.deltaTime);
		// When Euler angles within 1° of halfTurn are reached, the first stage hands over to
		// fullTurn with thrust on. Reaching fullTurn itself ends the turn.
		if ((transform.rotation.eulerAngles-halfTurn.eulerAngles).magnitude < 1){
			if (halfTurn != fullTurn){
				curVector = newVector;
				thrust = true;
				halfTurn = fullTurn;
			}
			else turning = false;
		}
	}
	/// <summary>
	/// Rotates a ship-local offset (X,Y) by the ship's z angle into world axes. At z=90°, (1,0)
	/// becomes (0,1,0).
	/// </summary>
	public virtual Vector3 RelativePos(float X, float Y){
		float rot_z = transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
		return new Vector3(Mathf.Cos(rot_z)*X - Mathf.Sin(rot_z)*Y, Mathf.Sin(rot_z)*X + Mathf.Cos(rot_z)*Y, 0);
	}
	/// <summary>
	/// Called every frame by Update. It acts only while dronesLaunched is true. Each docked drone
	/// is hidden on the ship and a fighterDrone is spawned at 5×RelativePos(±2,0.7), which is 10
	/// units to the side and 3.5 units forward. The drone gets its stored HP and the ship's
	/// velocity.
	/// </summary>
	public virtual void LaunchDrones(){
		if (dronesLaunched){
			GameObject thisDrone = null;
			Vector3 lPos = new Vector3();
			if (drone1Docked){
				drone1Docked = false;
				drone1.renderer.enabled = false;
				lPos = RelativePos(-2, 0.7f);
				thisDrone = (GameObject)Instantiate(fighterDrone, transform.position + 5 * lPos, transform.rotation);
				thisDrone.SendMessage("SetHP", drone1HP);
				thisDrone.rigidbody.velocity = rigidbody.velocity;
			}
			if (drone2Docked){
				drone2Docked = false;
				drone2.renderer.enabled = false;
				lPos = RelativePos(2, 0.7f);
				thisDrone = (GameObject)Instantiate(fighterDrone, transform.position + 5 * lPos, transform.rotation);
				thisDrone.SendMessage("SetHP", drone2HP);
				thisDrone.rigidbody.velocity = rigidbody.velocity;
			}
			// Runs every frame while dronesLaunched and targetLock are both true, not only when a
			// drone leaves.
			if (targetLock) BroadcastAll("Drone", "TargetAcquire", target);
			dockedDrones = 0;
		}
	}
	/// <summary>
	/// Fills slot 1, then slot 2. A negative hp means a new drone at full droneMaxHP. With both
	/// slots full nothing docks, but tbuilt is still set, which completes tutorial step 11.
	/// </summary>
	public virtual void AttachDrone(float hp){
		if (!drone1Docked){
			drone1Docked = true;
			if (hp < 0) drone1HP = droneMaxHP;
			else drone1HP = hp;
			drone1.renderer.enabled = true;
			dockedDrones++;
		}
		else if (!drone2Docked){
			drone2Docked = true;
			if (hp < 0) drone2HP = droneMaxHP;
			else drone2HP = hp;
			drone2.renderer.enabled = true;
			dockedDrones++;
		}
		tbuilt = true;
	}
	public virtual void DeadDrone(){
		totalDrones--;
		// Random.Range(0,2) on ints returns 0 or 1, so each explosion clip has an even chance.
		if (Random.Range(0,2) < 1) Camera.main.audio.PlayOneShot(explode1);
		else Camera.main.audio.PlayOneShot(explode2);
	}
	/// <summary>
	/// Shows a message at full alpha. After 4 seconds of scaled time it sets notifyFade, and Update
	/// then lowers alpha by 0.01 per frame. TutorialMessage starts this every frame, which resets
	/// alpha to 1 each time, so a step's text stays visible while that step lasts.
	/// </summary>
	public virtual IEnumerator NotifyFade(string message){
		notification.text = message;
		Color setColor = notification.material.color;
		setColor.a = 1;
		notification.material.color = setColor;
		notifyFade = false;
		
		yield return new WaitForSeconds(4.0f);
		notifyFade = true;
	}
	/// <summary>
	/// Sends fxn with arg to every active object carrying the tag.
	/// </summary>
	public virtual void BroadcastAll(string tag, string fxn, object arg){
		GameObject[] objects = GameObject.FindGameObjectsWithTag(tag);
		if (objects.Length == 0) return;
		for (var i = 0; i < objects.Length; i++){
			objects[i].SendMessage(fxn, arg);
		}
	}
	/// <summary>
	/// Each upgrade adds one level and 3 drone max HP (16, 19, 22 and so on). Drones already built
	/// keep their stored HP.
	/// </summary>
	public virtual void PerformUpgrade(){
		droneLevel++;
		droneMaxHP += 3;
	}
	public virtual void EnemyTarget(GameObject enemy){
		targetLock = true;
		target = enemy;
		// Clears targets on every Enemy and Merchant object, then gives the new target to drones
		// and to objects tagged "Missle".
		BroadcastAll("Enemy", "TargetClear", 0);
		BroadcastAll("Merchant", "TargetClear", 0);
		BroadcastAll("Drone", "TargetAcquire", target);
		BroadcastAll("Missle", "TargetAcquire", target);
	}
	public virtual void MoneyGet(int amt){
		money += amt;
		// Pickup sounds play on this ship's AudioSource, while explosions play on the main
		// camera's.
		if (Random.Range(0,2) < 1) audio.PlayOneShot(pickup1);
		else audio.PlayOneShot(pickup2);
	}
	public virtual void DeadEnemy(GameObject enemy){
		// Counts every death, merchants included; tutorial steps 8 and 13 read this count.
		tdead ++;
		if (enemy == target){
			target = null;
			targetLock = false;
		}
		if (enemy.tag != "Merchant"){
			if (Random.Range(0,2) < 1) Camera.main.audio.PlayOneShot(explode1);
			else Camera.main.audio.PlayOneShot(explode2);
		}
	}
	/// <summary>
	/// Shows the beam for 0.1 seconds of scaled time.
	/// </summary>
	public virtual IEnumerator LaserFade(){
		laser.enabled = true;
		yield return new WaitForSeconds(0.1f);
		laser.enabled = false;
	}
	public virtual IEnumerator LaunchMissiles(){
		int numMissiles = missileCount;
		// Stock is zeroed before the salvo, so pressing Shift again during a salvo launches
		// nothing extra.
		missileCount = 0;
		float ejectForce = 100;
		float direction = 0;
		Vector3 ejectVector = new Vector3();
		GameObject thisMissile = null;
		for (var i = 0; i < numMissiles; i++){
			// Each missile leaves in a random direction at speed 100. Missiles launch 0.06 s
			// apart, so 8 missiles take about half a second, and each takes the target held at its
			// own launch.
			direction = Random.Range(0.01f, 360f) * Mathf.Deg2Rad;
			ejectVector = ejectForce * RelativePos(Mathf.Cos(direction), Mathf.Sin(direction));
			thisMissile = (GameObject)Instantiate(missile, transform.position, transform.rotation);
			thisMissile.rigidbody.velocity = ejectVector;
			if (targetLock) thisMissile.SendMessage("TargetAcquire", target);
			yield return new WaitForSeconds(0.06f);
		}
	}
	public virtual void Update(){
		// Runs even while paused, so drone bomb growth is flagged whenever missiles are on order.
		if (missileOrder > 0) droneBombGrowth = true;
		if (!paused){
			//The following sequence regenerates missiles over time while missiles are ordered
			if (missileOrder > 0){
				// Gains one missile about every 2 seconds. The counter resets to 0 instead of
				// subtracting 1, so any overshoot is lost.
				missileRegen += 0.5f * Time.deltaTime;
				if (missileRegen > 1){
					missileRegen = 0;
					missileCount ++;
					missileOrder -= 1;
					droneBombGrowth = true;
				}
				// At the cap an order is still used up. With 8 of 8 stocked, each regen tick sets
				// the count to 9, it is clamped back to 8, and missileOrder still drops by one.
				if (missileCount >= missileMax){
					missileCount = (int)missileMax;
					droneBombGrowth = false;
				}
			}
			//Shift fires missiles
			if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)) StartCoroutine(LaunchMissiles());
			//Space launches drones
			if (Input.GetKeyDown(KeyCode.Space)){
				if (dronesLaunched) dronesLaunched = false;
				else dronesLaunched = true;
			}
			// On the frame Space turns launching on, docked drones leave at once.
			LaunchDrones();
			//Apply scaling factor to turn rate in sequences below: faster ships turn slower for realism
			var scale = 0.75f + 0.25f*(maxVelocity-rigidbody.velocity.magnitude)/maxVelocity;
			//The following block allows turning in the directions of A and D
			Quaternion turnTo;
			if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)){
				turning = false;
				// The target always lies 90° to the side of the current heading, so holding A
				// turns the ship steadily at the scaled rate. Either key cancels a mouse-set turn.
				turnTo = Quaternion.FromToRotation(Vector3.up, RelativePos(-1, 0));
				transform.rotation = Quaternion.RotateTowards(transform.rotation, turnTo, turnSpeed * scale * Time.deltaTime * 40);
			}
			else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)){
				turning = false;
				turnTo = Quaternion.FromToRotation(Vector3.up, RelativePos(1, 0));
				if (paused) turnTo = transform.rotation;
				transform.rotation = Quaternion.RotateTowards(transform.rotation, turnTo, turnSpeed * scale * Time.deltaTime * 40);
			}
			//The following block thrusts forward with W and slows down with S
			if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)){
				turning = false;
				// The first press from rest gives speed 1 along the heading. Each later frame adds
				// 2, per frame and not per second, so reaching 65 takes about 32 frames.
				if (stopped){
					curVector = QuaternionToUnitVector(transform.rotation);
					curMaxV = 1;
					stopped = false;
				}
				else {
					curVector += QuaternionToUnitVector(transform.rotation) * 2;
					curVector = Vector3.ClampMagnitude(curVector, maxVelocity);
					curMaxV += 2;
					if (curMaxV > maxVelocity) curMaxV = maxVelocity;
				}
				newVector = curVector;
				thrust = true;
			}
			else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)){
				turning = false;
				// Each frame removes 2 of speed. Below 1 the ship stops and thrust is cut, which
				// also stops FixedUpdate from clamping velocity.
				if (curVector.magnitude < 1){
					curVector = Vector3.zero;
					thrust = false;
				}
				else {
					curVector -= curVector.normalized * 2;
					curMaxV -= 2;
					if (curMaxV < 0) curMaxV = 0;
				}
				newVector = curVector;
			}
			//Left click fires hitscan lasers
			var mPos = Input.mousePosition;
			laser.SetPosition(0, transform.position);
			// A click fires only when no course drag is active and the GUI script does not report
			// the pointer over it. At cost 8 against 100 ammo this gives 12 shots.
			if (Input.GetMouseButtonDown(0) && !mouseDown && !GUIscript.mouseOver){
				if (gunAmmo >= shotCost){
					gunAmmo -= shotCost;
					// The depth equals the camera's negated z, and z is then flattened, so the aim
					// is a pure XY offset from the ship.
					var mouseToWorld = Camera.main.ScreenToWorldPoint(new Vector3(mPos.x, mPos.y, -1*Camera.main.transform.position.z)) - transform.position;
					mouseToWorld.z = 0;
					RaycastHit hit = new RaycastHit();
					var ray = new Ray(transform.position, mouseToWorld+transform.position);
					// This replaces the ray's direction, so the second constructor argument has no
					// effect.
					ray.direction = mouseToWorld;
					// Only colliders on layer 9 can be hit. A hit damages the target, makes it
					// target this ship, and sets tshot for tutorial step 7.
					if (Physics.Raycast(ray, out hit, weaponRange, 1<<9)){
						tshot = true;
						laser.SetPosition(1, hit.point);
						hit.collider.gameObject.SendMessage("ApplyDamage", weaponDamage);
						hit.collider.gameObject.SendMessage("SetTarget", gameObject);
					}
					else laser.SetPosition(1, mouseToWorld.normalized*weaponRange + transform.position);
					StartCoroutine(LaserFade());
					if (Random.Range(0,2) < 1) audio.PlayOneShot(laser1);
					else audio.PlayOneShot(laser2);
				}
			} //While the button is held after clicking the ship, the following performs continuous velocity projection
			else if (Input.GetMouseButton(0) && mouseDown){
				// During a drag, tempVector is the pointer's world offset from the ship. OnMouseUp
				// turns it into the new course, and the marker follows the ship.
				tempVector = Camera.main.ScreenToWorldPoint(new Vector3(mPos.x, mPos.y, -shipRadius-1*Camera.main.transform.position.z)) - transform.position;
				tempVector.z = 0;
				showLimit.transform.position = transform.position;
			}
			if (turning) DoTurn();
			else if (!Input.GetKey("s") && !Input.GetKey("w") && !Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.UpArrow)){
				// When there is no turn and no W, S or arrow input, the velocity target follows the
				// ship's facing and keeps its magnitude, so steering with A and D redirects the
				// motion.
				curVector = QuaternionToUnitVector(transform.rotation);
				curVector *= newVector.magnitude;
			}
		}
		//The following is a little hack to get the screen's notification to respond correctly in time
		if (notifyFade){
			var txtFade = notification.material.color.a - 0.01f;
			Color setColor = notification.material.color;
			setColor.a = txtFade;
			notification.material.color = setColor;
			if (notification.material.color.a <= 0) notifyFade = false;
		}
		TutorialMessage();
	}
	public virtual void FixedUpdate(){
		// moved is always true, so any thrusting frame clears stopped.
		var moved = true;
		if (thrust){
			if (stopped == moved) stopped = false;
			var fV = QuaternionToUnitVector(transform.rotation);
			float scale;
			// During a two-stage turn, force grows as the ship nears fullTurn. With normMidAngle
			// 10, being 10° from fullTurn gives scale 0 and being at fullTurn gives 1.
			if (normMidAngle == 0 || !turning) scale = 1;
			else scale = Mathf.Abs((normMidAngle-Quaternion.Angle(transform.rotation, fullTurn))/normMidAngle);
			// (int)(850×5) is 4250, so the force equals heading × |curVector| × 4250 × scale.
			var accScale = (int)(850 * acceleration);
			rigidbody.AddForce(fV * (curVector.magnitude * accScale * scale));
			// Speed is capped at curMaxV. Exhaust emission rises to 1625 at curMaxV 65.
			rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, curMaxV);
			exhaustEmitter.emissionRate = curMaxV * 25;
		}
		else exhaustEmitter.emissionRate = 0;
	}
	public virtual void OnCollisionEnter(Collision collision){
		if (collision.gameObject.tag == "Sun"){
			StartCoroutine(NotifyFade("Flying into the sun is not advisable."));
			// The damage goes through ApplyDamage, so shields absorb part of it.
			ApplyDamage(80);
		}
		else if (collision.gameObject.tag == "Flouratite"){
			// Integer Random.Range excludes its upper bound, so the payout is 22 to 38.
			MoneyGet(Random.Range(22, 39));
		}
		else if (collision.gameObject.tag == "Drone" || collision.gameObject.tag == "Missle") return;
		else {
			// Any other body costs the ship 10; the other object takes 10, or 2 if it is a
			// Merchant.
			var en = collision.gameObject;
			ApplyDamage(10);
			if (en.tag != "Merchant") en.SendMessage("ApplyDamage", 10);
			else en.SendMessage("ApplyDamage", 2);
		}
	}
	public virtual void OnGUI(){
		if (GUI.Button(new Rect(topRightX - ButtonWidth * 0.6f, 40, ButtonWidth, ButtonHeight), "Skip")) {
			// Restores timeScale before loading "SystemA", because the current step may have
			// frozen time.
			Time.timeScale = 1;
			Application.LoadLevel("SystemA");
		}
		if (GUI.Button(new Rect(topRightX + ButtonWidth * 0.6f, 40, ButtonWidth, ButtonHeight), "Next Step")){
			// Only steps that test skipped respond to this. Steps waiting for Tab or another key
			// ignore it, and their own transition clears it.
			skipped = true;
		}
	}
	public virtual void TutorialEnemySpawn(){
		// Spawns a pirate 100 units to the right; TutorialEnemySpawn2 spawns one 100 units to the
		// left.
		Instantiate(pirateShip, transform.position + new Vector3(100, 0, 0), Quaternion.identity);
	}
	public virtual void TutorialEnemySpawn2(){
		Instantiate(pirateShip, transform.position + new Vector3(-100, 0, 0), Quaternion.identity);
	}
	public virtual void TutorialTransportSpawn(){
		Instantiate(transportShip, transform.position + new Vector3(100, 0, 0), Quaternion.identity);
	}
	public virtual IEnumerator FiveSeconds(){
		// Uses scaled time, so it does not finish while timeScale is 0. Steps 17, 20 and 21 wait
		// on waited.
		yield return new WaitForSeconds (5);
		waited = true;
	}
	public virtual void TutorialMessage(){
		// Each frame re-shows the current step's text and checks that step's exit condition.
		// Transitions freeze or restore time and set values such as hitPoints 80 or shieldHP 18,
		// so the healing and shield systems have something to act on.
		if (stepNum == 0){
			StartCoroutine(NotifyFade("During this tutorial, follow the directions at each\nstep to continue. (Press Tab)"));
			if (Input.GetKeyDown(KeyCode.Tab)){
				stepNum = 1; skipped = false;
			}
		}
		else if (stepNum == 1){
			StartCoroutine(NotifyFade("At any time, if you want to skip the tutorial, you can\nclick the \"Skip\" button at the top to start playing the game"));
			if (Input.GetKeyDown(KeyCode.Tab)){
				// Damage is set directly so that step 2 has something to heal.
				stepNum = 2; skipped = false; hitPoints = 80;
			}
		}
		else if (stepNum == 2){
			StartCoroutine(NotifyFade("Your ship has taken damage! You should activate your\nship's ability to heal itself by pressing (2)!"));
			if (skipped || Input.GetKeyDown(KeyCode.Alpha2)){
				stepNum = 3; Time.timeScale = 1; skipped = false;
			}
		}
		else if (stepNum == 3){
			StartCoroutine(NotifyFade("Notice that in the upper left corner, you now have\ndevoted 100% of your ship's energy to healing your ship. (Press Tab)"));
			if (Input.GetKeyDown(KeyCode.Tab)){
				// With paused set, Update ignores ship input until 3 is pressed.
				stepNum = 4; Time.timeScale = 0; paused = true; shieldHP = 18; skipped = false;
			}
		}
		else if (stepNum == 4){
			StartCoroutine(NotifyFade("Your shields are low! Press (3) to start recharging\nyour shields."));
			if (skipped || Input.GetKeyDown(KeyCode.Alpha3)){
				stepNum = 5; Time.timeScale = 1; paused = false; hitPoints = 80; skipped = false;
			}
		}
		else if (stepNum == 5){
			StartCoroutine(NotifyFade("Notice how recharging both HP and shields splits the\npower available evenly between all active systems. (Press Tab)"));
			if (Input.GetKeyDown(KeyCode.Tab)){
				stepNum = 6; skipped = false;
			}
		}
		else if (stepNum == 6){
			StartCoroutine(NotifyFade("Pressing (1) - (4) toggles power to Drone production,\nHP regeneration, shield recharge, and weapon cooldown. (Press Tab)"));
			if (Input.GetKeyDown(KeyCode.Tab)){
				// Time freezes but paused stays false, so the player can still click to shoot; a
				// raycast does not depend on time.
				stepNum = 7; TutorialEnemySpawn(); Time.timeScale = 0; skipped = false;
			}
		}
		else if (stepNum == 7){
			StartCoroutine(NotifyFade("An enemy ship! Left-click on it to shoot it!"));
			if (skipped || tshot){
			stepNum = 8; Time.timeScale = 1; paused = false; skipped = false;}
		}
		else if (stepNum == 8){
			StartCoroutine(NotifyFade("Keep shooting! You may want to dedicate some power to\nweapon cooldown at this point (4)"));
			if (skipped || tdead == 1){
				// tdead is reset so step 13 counts only new deaths.
				stepNum = 9; Time.timeScale = 0; paused = true; skipped = false; tdead = 0;
			}
		}
		else if (stepNum == 9){
			StartCoroutine(NotifyFade("When you destroy an enemy, it releases a small store of\nFloratite. Collect Floratite in order to purchase upgrades. (Press Tab)"));
			if (Input.GetKeyDown(KeyCode.Tab)){
				stepNum = 10; Time.timeScale = 1; paused = false; skipped = false;
			}
		}
		else if (stepNum == 10){
			StartCoroutine(NotifyFade("Now it's time to start building a Drone. Press (F) to\nbegin construction on one."));
			if (skipped || Input.GetKeyDown(KeyCode.F)){
				stepNum = 11; skipped = false;
			}
		}
		else if (stepNum == 11){
			StartCoroutine(NotifyFade("You can monitor its construction progress on the right\nof the screen. Try playing with your power controls."));
			if (skipped || tbuilt){
				// While paused, Update's Space toggle does not run, so step 12 sets dronesLaunched
				// itself.
				stepNum = 12; TutorialEnemySpawn(); Time.timeScale = 0; paused = true; skipped = false;
			}
		}
		else if (stepNum == 12){
			StartCoroutine(NotifyFade("Another enemy! Time to put your Drone to work. Press \n(Space) to toggle the state of Drone activation."));
			if (Input.GetKeyDown(KeyCode.Space)){
				stepNum = 13; Time.timeScale = 1; paused = false; skipped = false; dronesLaunched = true;
			}
		}
		else if (stepNum == 13){
			StartCoroutine(NotifyFade("When Drones are active, they will launch and attack nearby\nenemies. Deactivated Drones will return to your ship."));
			if (skipped || tdead == 1){
				// paused stays false, so the Shift press that advances step 14 also fires missiles
				// in Update. Update runs before this method in the same frame.
				stepNum = 14; skipped = false; tdead = 0; TutorialEnemySpawn(); TutorialEnemySpawn2(); Time.timeScale = 0;
			}
		}
		else if (stepNum == 14){
			StartCoroutine(NotifyFade("More enemies! Press (Shift) to fire your missiles!"));
			if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)){
				stepNum = 15; skipped = false; Time.timeScale = 1; paused = false;
			}
		}
		else if (stepNum == 15){
			StartCoroutine(NotifyFade("You're going to want to build more of those... Press (G)\nto start constructing more."));
			if (Input.GetKeyDown(KeyCode.G)){
				stepNum = 16; skipped = false;
			}
		}
		else if (stepNum == 16){
			StartCoroutine(NotifyFade("Click on your ship, drag the mouse in any direction, and\nrelease to set a new course for your ship."));
			// Latches once a drag has started, so releasing the mouse completes the step.
			if (mouseDown) clicked = true;
			if (skipped || (Input.GetMouseButtonUp(0) && clicked)){
				stepNum = 17; skipped = false; StartCoroutine(FiveSeconds());
			}
		}
		else if (stepNum == 17){
			StartCoroutine(NotifyFade("You can also use WASD or the arrow keys to control\nyour ship."));
			if (skipped || waited){
				// Spawns the transport 100 units to the right and freezes time until Tab is
				// pressed.
				stepNum = 18; Time.timeScale = 0; skipped = false; TutorialTransportSpawn();
			}
		}
		else if (stepNum == 18){
			StartCoroutine(NotifyFade("Your main objective is to destroy this Transport. Its\nlocation is denoted by a yellow arrow. (Tab)"));
			if (Input.GetKeyDown(KeyCode.Tab)){
				stepNum = 19; Time.timeScale = 1; skipped = false;
			}
		}
		else if (stepNum == 19){
			StartCoroutine(NotifyFade("Be careful! These ships are always escorted by lots\nof guards. Make sure you're prepared to take them on! (Tab)"));
			if (Input.GetKeyDown(KeyCode.Tab)){
				stepNum = 20; waited = false; skipped = false; StartCoroutine(FiveSeconds());
			}
		}
		else if (stepNum == 20){
			StartCoroutine(NotifyFade("Two quick hints! Press (Escape) to pause and see the whole map.\nYou can right-clicking an enemy to have Drones and missiles lock on."));
			if (skipped || waited){
				stepNum = 21; waited = false; skipped = false; StartCoroutine(FiveSeconds());
			}
		}
		else {
			// After the last five-second wait, or a Next Step click, the main level loads.
			StartCoroutine(NotifyFade("This concludes the tutorial! Enjoy the game!"));
			if (skipped || waited){
				skipped = false; Application.LoadLevel("SystemA");
			}
		}
	}

}
