using UnityEngine;
using System.Collections;


public class ShipControl : MonoBehaviour {
	public GameObject vectorLimit;
	private GameObject showLimit;
	public ParticleSystem exhaustEmitter;
	public GameObject pirateShip;
	public GameObject transportShip;
	public GameObject fighterDrone;
	public GameObject drone1, drone2;
	
	
	public shipGUI GUI;
	public GUIText notification;
	
	public LineRenderer laser;
	
	public GameObject deathExplosion;
	
	public GameObject missile;
	
	public AudioClip laser1, laser2;
	public AudioClip explode1, explode2, explodeBig;
	public AudioClip pickup1, pickup2;
	
	// ship state variables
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
	
	// ship constants
	public float maxVelocity;
	public float turnSpeed;
	public float acceleration;
	
	public float hitPoints;
	public float maxHP;
	
	public float pirateTime;
	public float pirateTimeInterval;

	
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
	
	//Credits
	public int money;
	public float fabrication;
	
	//Enemy Stuff
	public int killedEnemies;
	
	//Drone Stuff
	public int dockedDrones;
	public int totalDrones;
	public float drone1HP;
	public float drone2HP;
	public float droneMaxHP;
	public int droneLevel;
	public bool drone1Docked, drone2Docked;
	public bool droneBombGrowth;
	
	public bool targetLock;
	public GameObject target;
	public bool dronesLaunched;
	
	public bool notifyFade;
	
	public bool paused;
	
	public bool getAway;
	public bool WIN;
	
	public bool EnemiesOnRadar;
	
	public Material[] droneLevelMaterials;
	
	bool levelHasChanged;
	
	int lastLevel;
	
	/// <summary>
	/// The constructor runs before Unity assigns serialized fields, so this captures the field's
	/// default value rather than the inspector value.
	/// </summary>
	public ShipControl(){
		lastLevel = droneLevel;
	}
	
	/// <summary>
	/// The materials are only swapped when droneLevel has risen above the last level seen, so
	/// repeated calls at the same level do nothing.
	/// </summary>
	public virtual void changeLevelMaterial(){
		
		
		if( lastLevel < droneLevel ){
			lastLevel=droneLevel;
			levelHasChanged = true;
		}
		
		if( levelHasChanged ){
			
			bool isDroneRender = false;
			Component[] droneRenders;
			droneRenders = GetComponentsInChildren( typeof(Renderer) );
			Material[] mat;
			
			foreach (Renderer rend in droneRenders) {
	        	foreach (Material curMaterial in rend.materials){
	        		// Only renderers with a material whose name contains "Fighter" are treated as
	        		// drone renderers.
	        		if( curMaterial.name.Contains("Fighter") ){ //fighter
	        			isDroneRender=true;
	        			break;
	        		}
	        	}
	        	
	        	if( isDroneRender ){
	        		mat = rend.materials;
	        		// This assumes each drone renderer has at least two material slots and that
	        		// droneLevelMaterials has an entry for every droneLevel reached.
	        		mat[1] = droneLevelMaterials[droneLevel];
	        		// The array is assigned back because changes to the array returned by
	        		// materials do not reach the renderer until it is reassigned.
	        		rend.materials = mat;
	        	}
	        	// Reset per renderer so one match does not carry over to the next renderer.
	        	isDroneRender =false;
		    }
	        
		    levelHasChanged = false;
		}
		
	}
	
	/// <summary>
	/// Converts the ship's z rotation into a unit heading in the XY plane. z=0 gives (0,1,0),
	/// straight up, and z=90 gives (-1,0,0), so positive z turns counterclockwise from up.
	/// </summary>
	public virtual Vector3 QuaternionToUnitVector(Quaternion rot)
    {
		float Z = 360-rot.eulerAngles.z;
		float X = (Z + 90)%360;
		float angle = X*Mathf.Deg2Rad;
		
		return new Vector3(-1 * Mathf.Cos(angle), Mathf.Sin(angle), 0);
    }
	
	/// <summary>
	/// Inverse of QuaternionToUnitVector, giving the z angle in degrees within [0,360). Up (0,1)
	/// yields (90+270)%360 = 0 and left (-1,0) yields 450%360 = 90.
	/// </summary>
	public virtual float VectorToZ(Vector3 vec)
    {
       Vector3 norm = vec.normalized;
       return (Mathf.Atan2(norm.y,norm.x)*180/Mathf.PI+270)%360;
    }
	
	/// <summary>
	/// Shields absorb damage first and any overflow carries into hull. With shieldHP 5 and damage
	/// 10, shieldHP goes to -5, hitPoints drops by 5 and shieldHP is reset to 0.
	/// </summary>
	public virtual void ApplyDamage(int damage){
		shieldHP = shieldHP - damage;
		if(!(shieldHP >= 0)){
			hitPoints = hitPoints + shieldHP;
			shieldHP = 0;
		}
	}
	
	// Use this for initialization
	public virtual void Start () {
		mouseDown = false;
		turning = false;
		thrust = false;
		shipRadius = 5;
		
		newVector = Vector3.up;
		curVector = Vector3.up;
		
		stopped = true;
		
		normMidAngle = 0;
		fullTurn = this.transform.rotation;
		halfTurn = this.transform.rotation;
		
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
		
		pirateTimeInterval = 30;
		pirateTime = pirateTimeInterval;
		
		shieldHP = 40;
		maxShieldsHP = 40;
		
		gunAmmo = 100;
		gunAmmoMax = 100;
		gunAmmoMaxOrig = gunAmmoMax;
		
		missileOrder = 0;
		missileCount = 8;
		missileRegen = 0;
		missileMax = 8;
		
		fabrication = 1;
		
		money = 500;
		
		shotCost = 8;
		weaponDamage = 5;
		weaponRange = 150;
		
		laser.renderer.enabled = false;
		
		targetLock = false;
		
		paused = false;
		
		dronesLaunched = false;
		
		Time.timeScale = 1;
		
		Color curColor = notification.material.color;  
		curColor.a = 0;
		notification.material.color = curColor;
		
		killedEnemies = 0;
		
		getAway = false;
		WIN = false;
	}
	
	/// <summary>
	/// Starting a drag cancels any turn in progress, taking the current facing and speed as the new
	/// base vector, and shows the speed-limit marker scaled to maxVelocity.
	/// </summary>
	public virtual void OnMouseDown(){
		mouseDown = true;
		if( turning ){
			curVector = QuaternionToUnitVector(transform.rotation);
			curVector *= rigidbody.velocity.magnitude;
			fullTurn = transform.rotation;
			turning = false;
		}
		
		showLimit = Instantiate(vectorLimit, transform.position, Quaternion.Euler(270,0,0)) as GameObject;
		showLimit.transform.localScale  = showLimit.transform.localScale * maxVelocity;
	}
	
	public virtual void OnMouseUp(){
		mouseDown = false;
		// A release counts as a command only if the drag passed shipRadius (5) on either axis.
		// Anything shorter keeps the current course.
		if( tempVector.x >= shipRadius || tempVector.x <= -shipRadius || tempVector.y >= shipRadius || tempVector.y <= -shipRadius ){ //Don't change if mouse/drag not far enough
			newVector = Vector3.ClampMagnitude(tempVector, maxVelocity);
			curMaxV = newVector.magnitude;
			turning = true;
			//Calculate the turn rotation
			fullTurn = Quaternion.FromToRotation(Vector3.up, newVector);
			
			//Calculate the halfway rotation (used to calculate "snap" turning);
			float angle = 0.5f*(VectorToZ(curVector) + fullTurn.eulerAngles.z)%360;
			// This is the angular distance to the midpoint, and FixedUpdate uses it as the divisor
			// when scaling thrust through a turn.
			normMidAngle = Mathf.Abs(VectorToZ(curVector) - angle); //used for calculating percent done of turn
			
			halfTurn.eulerAngles = new Vector3(0,0,angle);
			
			//If halfTurn not "pointing away" from current direction adjust by 180 degrees
			if( Quaternion.Angle(Quaternion.FromToRotation(Vector3.up, curVector),halfTurn) > 90 ){
				angle = (angle + 180)%360;
				normMidAngle = 180 - normMidAngle;
				halfTurn.eulerAngles = new Vector3(0,0,angle);
			}
			
			//Only thrust if vector within ~75 degrees
			if( Quaternion.Angle(Quaternion.FromToRotation(Vector3.up, curVector), Quaternion.FromToRotation(Vector3.up, newVector)) > 75 ){
				thrust = false;
			}
			else{	
				halfTurn = fullTurn; //Don't do intermediate turn
				thrust = true;
			}
		}
		else{
			newVector = curVector;
		}
		Destroy(showLimit);
	}
	
	/// <summary>
	/// Turn rate scales from 1.0 at rest down to 0.75 at maxVelocity. At full speed the step is
	/// 3.6*0.75*40 = 108 degrees per second.
	/// </summary>
	public virtual void DoTurn(){	
		//Lower turn speed as first max speed diminishes
		float turnFactor = 0.75f+ 0.25f * (maxVelocity - rigidbody.velocity.magnitude)/(maxVelocity);
		
		Quaternion turnTo = halfTurn;
		
		
		if(paused) //Don't allow turning while paused
			turnTo = transform.rotation;
		
		
		//Turn lerp
		transform.rotation = Quaternion.RotateTowards
		(
        	    transform.rotation,
       	   		turnTo,
        	    turnSpeed * turnFactor * 40 * Time.deltaTime
        );
		
		//Don't just snap to the destination - it is a quaternion!
		if (Vector3.SqrMagnitude(transform.rotation.eulerAngles - halfTurn.eulerAngles) < 1)
			if(halfTurn != fullTurn){ //If first turn
				curVector = newVector; //Allow thrusting at halfway point
				thrust = true;
				halfTurn = fullTurn;
			}
			else //If full turn
				turning = false;
	}
	
	/// <summary>
	/// Rotates the local offset (X,Y) by the ship's z angle into world space.
	/// </summary>
	public virtual Vector3 RelativePos(float X, float Y){
		float deg = Mathf.Deg2Rad*transform.rotation.eulerAngles.z;
		
		return new Vector3(Mathf.Cos(deg) * X - Mathf.Sin(deg) * Y, Mathf.Sin(deg) * X + Mathf.Cos(deg) * Y, 0);
	}
	
	/// <summary>
	/// Called every frame. Each docked drone is spawned at most once, because its docked flag is
	/// cleared as it is launched.
	/// </summary>
	public virtual void LaunchDrones(){
		if( dronesLaunched ){
			GameObject newDrone = null;
			Vector3 launchVector = default(Vector3);
			if(drone1Docked){
				drone1Docked = false;
				drone1.renderer.enabled = false;
				launchVector = RelativePos(-2, 0.7f); //left part
				// The drone spawns 5 units out on its side and inherits the ship's velocity and
				// its stored HP.
				newDrone = Instantiate(fighterDrone, transform.position + 5 * launchVector, transform.rotation) as GameObject;
				newDrone.SendMessage("SetHP",drone1HP);
				newDrone.rigidbody.velocity = rigidbody.velocity;
			}
			
			if(drone2Docked){
				drone2Docked = false;
				drone2.renderer.enabled = false;
				launchVector = RelativePos(2, 0.7f); //right part
				newDrone = Instantiate(fighterDrone, transform.position + 5 * launchVector, transform.rotation) as GameObject;
				newDrone.SendMessage("SetHP",drone2HP);
				newDrone.rigidbody.velocity = rigidbody.velocity;
			}
		
			if( targetLock )
				BroadcastAll("Drone", "TargetAcquire", target); //Tell all drones to attack the target
		
			dockedDrones = 0;
		}
	}
	
	/// <summary>
	/// A negative hp means the drone arrives at full health, droneMaxHP. If both slots are already
	/// taken, the call does nothing.
	/// </summary>
	public virtual void AttachDrone(float hp){
		if(!drone1Docked){
			drone1Docked = true;
			if( hp < 0 )
				drone1HP = droneMaxHP;
			else
				drone1HP = hp; 
				
			drone1.renderer.enabled = true;
			dockedDrones++;
		}
		else if(!drone2Docked){
			drone2Docked = true;
			if( hp < 0 )
				drone2HP = droneMaxHP;
			else
				drone2HP = hp;
				
			drone2.renderer.enabled = true;
			dockedDrones++;
		}
	}
	
	public virtual void DeadDrone(){
		totalDrones--;
		if( Random.Range(0,2) < 1 )
			Camera.main.audio.PlayOneShot(explode1);
		else
			Camera.main.audio.PlayOneShot(explode2);
	}
	
	/// <summary>
	/// Shows the message at full opacity. After 2 seconds, Update starts fading it by 0.01 alpha
	/// per frame.
	/// </summary>
	public virtual IEnumerator NotifyFade(string message){
		notification.text = message;
		int alpha = 1;
		Color curColor = notification.material.color;  
		curColor.a = alpha;
		notification.material.color = curColor;
		notifyFade = false;
		yield return new WaitForSeconds(2);
		if( notification.text == message ) //a newer message keeps its own two seconds
			notifyFade = true;
	}
	
	
	//Allows the casting of a message to all objects with the specified tag
	public virtual void BroadcastAll(string tag, string fxn, object arg){
		GameObject[] objectsWithTag = GameObject.FindGameObjectsWithTag(tag);
		
		if( objectsWithTag.Length == 0 ) //If no objects with such tag
			return;
		
		foreach(GameObject targetObject in objectsWithTag)
			targetObject.SendMessage(fxn, arg);
	}
	
	/// <summary>
	/// Each helper appears 2 to 2.5 seconds later, 360 units from the player, and gets three
	/// upgrades. The null check covers the spawned ship being destroyed within the 0.1 second wait.
	/// </summary>
	public virtual IEnumerator SummonHelper(){
		yield return new WaitForSeconds(Random.Range(2f,2.5f));
		//Determine where to spawn
		float spawnRadius = 360.0f;
		float direction = Random.Range(0.01f, 360.0f) * Mathf.Deg2Rad; //Radians
		GameObject thisPirate = Instantiate(pirateShip, transform.position+new Vector3(Mathf.Cos(direction),Mathf.Sin(direction),0)*spawnRadius, Quaternion.identity) as GameObject;
		yield return new WaitForSeconds(0.1f);
		
		if(thisPirate != null){
			//throw artillery at it to make it stronger
			thisPirate.SendMessage("Upgrade",0);
			thisPirate.SendMessage("Upgrade",0);
			thisPirate.SendMessage("Upgrade",0);
		}
		
		
	}
	
	public virtual void DistressBeacon(){
		//Broadcast a notificaiton to all robots of our distress, drawing them here
		BroadcastAll("Enemy", "DistressCall", 0);
		//Show text on screen for dramatics
		StartCoroutine(NotifyFade("WARNING: LARGE NUMBER OF HOSTILE CRAFT INBOUND"));
		//Spawn 7, each with a random position and random heavy upgrades
		for(int i= 0 ; i < 7; i++){
			StartCoroutine(SummonHelper());
		}	
	
		// A shorter interval makes regular waves arrive more often after the beacon.
		pirateTimeInterval = 25;
	}
	
	public virtual void PerformUpgrade(){
		droneLevel+= 1;
		droneMaxHP += 3;
		changeLevelMaterial();
	}
	
	/// <summary>
	/// Clearing every enemy and merchant lock before broadcasting leaves the new target as the only
	/// lock.
	/// </summary>
	public virtual void EnemyTarget(GameObject enemy){
		targetLock = true;
		target = enemy;
		
		BroadcastAll("Enemy", "TargetClear", 0);	//Clear enemy target locks
		BroadcastAll("Merchant", "TargetClear", 0);
		
		BroadcastAll("Drone", "TargetAcquire", target); //Tell all drones to go on attack
		
		BroadcastAll("Missle", "TargetAcquire", target);
	}
	
	public virtual void MoneyGet(int amt){
		money += amt;
		
		if( Random.Range(0,2) < 1 )
			audio.PlayOneShot(pickup1);
		else
			audio.PlayOneShot(pickup2);
	}
	
	public virtual void DeadEnemy(GameObject enemy){
		if(enemy == target){
			target = null;
			targetLock = false;
		}
		
		if( enemy.tag != "Merchant" ){ //Play a noise to signify that enemies are dying
			if( Random.Range(0,2) < 1 )
				Camera.main.audio.PlayOneShot(explode1);
			else
				Camera.main.audio.PlayOneShot(explode2);
		}
		else{
			// A merchant kill starts the escape phase and slows the regular waves to 75 seconds.
			getAway = true;
			pirateTimeInterval = 75;
		}
		
		killedEnemies++;
		
		// Every 20th kill upgrades all enemies alive at that moment.
		if( killedEnemies % 20 == 0 )
			BroadcastAll("Enemy", "Upgrade", 0); //all enemies start leveling up
	}
	
	public virtual IEnumerator LaserFade(){
		laser.renderer.enabled = true;
		yield return new WaitForSeconds(0.1f);
		laser.renderer.enabled = false;
	}
	
	public virtual void GameOver(){
		Instantiate(deathExplosion, transform.position, transform.rotation);
		StartCoroutine(NotifyFade("GAME OVER"));
		Camera.main.gameObject.SendMessage("PlayerDeath");
		Destroy(gameObject);
	}
	
	/// <summary>
	/// missileCount is an int, so missileCount % 1 is 0 and the whole stock is fired. Each missile
	/// leaves in a random direction 0.06 seconds after the previous one.
	/// </summary>
	public virtual IEnumerator LaunchMissiles(){
		int numMissiles = missileCount - (missileCount % 1);
		missileCount = 0;
		float ejectForce = 100;
		float direction;
		Vector3 ejectVector;
		GameObject thisMissile = null;
		for(int i = 0; i < numMissiles ; i ++){
			direction = Random.Range(0.01f, 360.0f) * Mathf.Deg2Rad; //Radians
			ejectVector = ejectForce * RelativePos( Mathf.Cos(direction), Mathf.Sin(direction));
			thisMissile = Instantiate(missile, transform.position, transform.rotation)as GameObject;
			thisMissile.rigidbody.velocity = ejectVector;
			if( targetLock )
				thisMissile.SendMessage("TargetAcquire", target);
			yield return new WaitForSeconds(0.06f);
		}
	}
	
	// Update is called once per frame
	public virtual void Update () {	
		
		// GameOver destroys this object, but the rest of this frame's Update still runs.
		if( hitPoints <=0 )
			GameOver();
		
		if(WIN)
			return;
		
		if(Input.GetKeyDown(KeyCode.Escape)){
			Debug.Log("Toggling Pause");
			if(paused){
				paused = false;
				Time.timeScale = 1;
			}
			else{
				paused = true;
				// A timeScale of 0 freezes physics and deltaTime, which in turn freezes the timers
				// below.
				Time.timeScale = 0;
			}
		}
		
		if( missileOrder > 0)
			droneBombGrowth = true;
		
		if( !paused ){
			pirateTime -= Time.deltaTime;
			
			if( missileOrder > 0 ){
				// Regeneration gives one missile per 2 seconds while orders remain, and the count
				// is capped at missileMax.
				missileRegen += 0.5f * Time.deltaTime;
				
				
				if( missileRegen > 1 ){
					missileRegen = 0;
					missileCount += 1;
					missileOrder -= 1;
					droneBombGrowth = true;
				}
				
				if( missileCount >= missileMax ){
					missileCount = (int)missileMax;
					droneBombGrowth = false;
				}
			}
			
			
			if( Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift) ){
				StartCoroutine(LaunchMissiles());
			}
			
			if( Input.GetKeyDown(KeyCode.Space) ){
				if( dronesLaunched )
					dronesLaunched = false;
				else
					dronesLaunched = true;
			}
			
			LaunchDrones();
			
			//Control ship if W,S or A,D
			
			float turnFactor = 0.75f+ 0.25f * (maxVelocity - rigidbody.velocity.magnitude)/(maxVelocity);
			
			Quaternion turnTo;
			
			if (Input.GetKey("a") || Input.GetKey(KeyCode.LeftArrow)) {
				turning = false;
				turnTo = Quaternion.FromToRotation(Vector3.up, RelativePos(-1,0));
				transform.rotation = Quaternion.RotateTowards(transform.rotation, turnTo, turnSpeed*turnFactor*Time.deltaTime*40);
			} 
			else if (Input.GetKey("d") || Input.GetKey(KeyCode.RightArrow)) {
				turning = false;
				turnTo = Quaternion.FromToRotation(Vector3.up, RelativePos(1,0));
				if(paused)
					turnTo = transform.rotation;
				transform.rotation = Quaternion.RotateTowards(transform.rotation, turnTo, turnSpeed*turnFactor*Time.deltaTime*40);
			}
			
			
			if (Input.GetKey("w") || Input.GetKey(KeyCode.UpArrow)) {
				turning = false; //A command force turn cancels WSAD turn
				
				// The first forward press from rest sets speed cap 1. Each later frame adds 2 to
				// the vector and to the cap, both clamped to maxVelocity.
				if(stopped){ //Zero velocity, only thrust
					curVector = QuaternionToUnitVector(transform.rotation); //Update current vector if consolidated both thrust ands Wasd thrust
					curMaxV = 1;
					stopped = false;
				}
				else{
					curVector += QuaternionToUnitVector(transform.rotation) * 2;
					
					curVector = Vector3.ClampMagnitude(curVector, maxVelocity);
					curMaxV += 2;
					
					if( curMaxV > maxVelocity)
						curMaxV = maxVelocity;
				}
				
				newVector = curVector; //Make sure newVector is up to date again
				
				thrust = true;
			} 
			else if (Input.GetKey("s") || Input.GetKey(KeyCode.DownArrow)) {
				turning = false;
				//Backwards thrust
				if( curVector.magnitude < 1){
					curVector = Vector3.zero;
					thrust = false;
				}
				else {
					curVector -= curVector.normalized * 2;
					
					curMaxV -= 2;
					if( curMaxV < 0 )
						curMaxV = 0;
				}
				
				newVector = curVector; //Make sure newVector is up to date again
			}
			
			
		
			//Firing
			Vector3 pos = Input.mousePosition;
			laser.SetPosition(0, transform.position);
			
			// A fresh click fires the laser, but not while dragging or while the pointer is over
			// the GUI. Each shot costs shotCost (8) ammo.
			if (Input.GetMouseButtonDown(0) && !mouseDown && !GUI.mouseOver) {
				//fire ray
				
				if( gunAmmo >= shotCost){
					
					gunAmmo -= shotCost;
					
					//y is the position on the screen being aimed at
					Vector3 y = Camera.main.ScreenToWorldPoint(
						new Vector3(pos.x,pos.y,
						-1*Camera.main.transform.position.z)) - transform.position; 
				
					y.z = 0;
			
					//Set up ray
					RaycastHit hit = new RaycastHit();
			
					Ray ray = new Ray(transform.position, y + transform.position);
			
					ray.direction = y;
			
					Debug.Log(ray);
			
			
					// The layer mask 512 is bit 9, so only colliders on layer 9 can be hit.
					if( Physics.Raycast(ray, out hit, weaponRange, 512) ){ //Check within ~1 screens width
						laser.SetPosition(1, hit.point);
						hit.collider.gameObject.SendMessage("ApplyDamage", weaponDamage);
					}
					else{
						laser.SetPosition(1, y.normalized * weaponRange + transform.position);
					}
					
					StartCoroutine(LaserFade());
					
					if( Random.Range(0,2) < 1 )
						audio.PlayOneShot(laser1);
					else
						audio.PlayOneShot(laser2);
				}
			}
			else if(Input.GetMouseButton(0) && mouseDown){ //Updating line
				tempVector = Camera.main.ScreenToWorldPoint(
					new Vector3(pos.x,pos.y, -shipRadius - 1*Camera.main.transform.position.z))
					- transform.position; 	
				tempVector.z = 0;
				
				showLimit.transform.position = transform.position;
			
			}
			
			if(turning) //if doing force turn perform it
				DoTurn();
			else if (!Input.GetKey("s") && !Input.GetKey("w") && !Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.UpArrow)){ //If not performing a force turn or WSAD thrust, update current vector with current angle (Helps for smooth turns) and maxV with last
				curVector = QuaternionToUnitVector(transform.rotation);
				curVector *= newVector.magnitude; 
			}
			
			if( pirateTime <= 0 ){
				pirateTime = pirateTimeInterval;
				
				// One pirate spawns per 15 kills, rounded up, and each gets one upgrade per 20
				// kills, rounded up. With 31 kills that is 3 pirates with 2 upgrades each. With 0
				// kills no pirates spawn.
				for(int c = 0; c < killedEnemies; c += 15){
					//Determine where to spawn
					float spawnRadius = 360.0f;
					float direction = Random.Range(0.01f, 360.0f) * Mathf.Deg2Rad; //Radians
					GameObject thisPirate = Instantiate(pirateShip, transform.position+new Vector3(Mathf.Cos(direction),Mathf.Sin(direction),0)*spawnRadius, Quaternion.identity) as GameObject;
			
					for(int d = 0; d < killedEnemies; d += 20){
						thisPirate.SendMessage("Upgrade",0);
					}
				}
			}
		}
		
		/* ANIMATIONS */
		
		if(notifyFade){
		float alpha = notification.material.color.a - 0.01f;
		Color curColor = notification.material.color;  
		curColor.a = alpha;
		notification.material.color = curColor;
		
		if( notification.material.color.a <= 0 )
			notifyFade = false;
		}
		
		//WIN condition
		if( getAway ){
			// This restarts the notification every frame while escaping, which keeps it fully
			// visible.
			StartCoroutine(NotifyFade("DESTROY ALL ENEMIES WITHIN YOUR RADAR TO ESCAPE!!"));
			EnemiesOnRadar = false;
			
			GameObject[] objectsWithTag = GameObject.FindGameObjectsWithTag("Enemy");
		
			if( objectsWithTag.Length > 0){ //If enemy exists
				foreach(GameObject targetObject in objectsWithTag){
					// WIN is set only when no Enemy-tagged object is within 400 units.
					if( Vector3.Distance(targetObject.transform.position, transform.position) < 400){ //400 is a radar around the player
						EnemiesOnRadar = true;
						break; //no Need to keep checking
					}
				}
			}
			
			if( !EnemiesOnRadar )
				WIN = true;
		}
	}
	
	public virtual void FixedUpdate () {	
		bool normalMode = true;
		
		if (thrust) {
			if (stopped == normalMode){
				stopped = false;
			}

			Vector3 dir = QuaternionToUnitVector(transform.rotation);
			float turnAmt;
			
			// A turnAmt of 1 avoids dividing by zero and gives full force outside a force turn.
			if( normMidAngle == 0  || !turning ){ //Edge case to prevent zero divide, also allows instant vector updates
				turnAmt = 1;
			}
			else{ //decreaseing about when half way turned
				turnAmt = Mathf.Abs((normMidAngle - Quaternion.Angle(transform.rotation, fullTurn))/normMidAngle); 
			}
			
			// The force is 850*5 = 4250 per unit of the vector's magnitude. Speed is then capped
			// at curMaxV, so at rest (cap 0) the ship cannot move.
			int force = (int)(850*acceleration); //Enough so that max velocity takes 3 seconds from rest for either ship
			rigidbody.AddForce(dir * (curVector.magnitude*force * turnAmt));
			
			//Notice that normal driving doesn't involve curMaxV, so I don't have to worry about it
			rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, curMaxV);
			
			//update the emission rate to be a function of how fast the ship is going
			exhaustEmitter.emissionRate = curMaxV*25;
		}
		else
			exhaustEmitter.emissionRate = 0;
	}
	
	public virtual void OnCollisionEnter(Collision collision){ // players should be quite squishy
		
		if( collision.gameObject.tag == "Sun" ){
				StartCoroutine(NotifyFade("Flying into the sun is not advisable."));
				ApplyDamage(80);
		}
		else if( collision.gameObject.tag == "Flouratite" ){
			MoneyGet(Random.Range(22,39));
		}
		else if( collision.gameObject.tag != "Drone" && collision.gameObject.tag != "Missle" ){ //Such as asteroids or other terrain
			GameObject thisObject = collision.gameObject;
				
			ApplyDamage(10); //Scrape damage
			
			if(thisObject.tag != "Merchant")
				thisObject.SendMessage("ApplyDamage", 10); //Other ship
			else
				thisObject.SendMessage("ApplyDamage", 2); //Scrape!
			return;
		}
		
		
	}
	
	/// <summary>
	/// Accessing renderer.materials creates a per-renderer instance of each material, so each one
	/// is destroyed here to free it.
	/// </summary>
	public virtual void OnDestroy(){ //Checks for renderers and destroys them and all their materials when destroy is called
		Component[] droneRenders;
		droneRenders = GetComponentsInChildren( typeof(Renderer) );
	
		foreach (Renderer rend in droneRenders)
			foreach (Material mat in rend.renderer.materials)
				DestroyImmediate(mat);
				
	}
	
	public virtual void Main () {
		changeLevelMaterial();
	}
}
