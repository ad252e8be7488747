using UnityEngine;

/// <summary>
/// Escort drone behaviour: picks enemies within 400 of the player ship, fires a timed laser, and
/// docks on return.
/// </summary>
[System.Serializable]
public class d : MonoBehaviour {
    public GameObject playership;
    public ShipControl shipScript;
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
    public bool targetLock; //whether or not the drone has the target locked
    public bool returnMode; //whether or not the drone should return to the ship 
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

    public virtual Vector3 QuaternionToUnitVector(Quaternion rot) {
        // Converts the z rotation to the drone's facing direction in the XY plane; z = 0 gives
        // (0,1,0), the local up axis.
        float z = (360 - rot.eulerAngles.z + 90) % 360;
        z *= Mathf.Deg2Rad;
        return new Vector3(-1 * Mathf.Cos(z),Mathf.Sin(z),0);
    }

    public virtual float VectorToZ(Vector3 vec) {
        Vector3 v = vec.normalized;
        // Inverse of QuaternionToUnitVector: straight up (0,1) gives (90+270)%360 = 0.
        return (Mathf.Atan2(v.y,v.x) * Mathf.Rad2Deg + 270) % 360;
    }

    public virtual void SetHP(float hp) {
        hitPoints = hp;
    }

    public virtual void ApplyDamage(float damage) {
        hitPoints -= damage;
    }

    public virtual void TargetAcquire(GameObject enemy) {
        if(!returnMode) target = enemy;
    }

    /// <summary>
    /// Each level gained adds stats scaled by the ship's current droneLevel, not by the level
    /// reached.
    /// </summary>
    public virtual void Upgrade(int newLevel) {
        while(level < newLevel) {
            maxHP += 3 * shipScript.droneLevel;
            hitPoints += 3 * shipScript.droneLevel;
            weaponDamage += 2 * shipScript.droneLevel;
            turnSpeed += 0.3f * shipScript.droneLevel;
            maxVelocity += 5 * shipScript.droneLevel;
            level++;
        }
    }

    // Use this for initialization
    public virtual void Start () {
        playership = GameObject.FindWithTag("Ship");
        shipScript = playership.GetComponent(typeof(ShipControl)) as ShipControl;
        level = 0;
        thrust = true;
        targetLock = false;
        speed = 80000;
        maxVelocity = 40;
        turnSpeed = 2.3f;
        weaponDamage = 6;
        reloadTimer = 0;
        maxHP = 16;

        laser.enabled = false;

        // The off-screen indicator is a separate object, so every path that destroys the drone
        // also destroys it.
        indicator = Instantiate(droneIndicator,playership.transform.position,Quaternion.Euler(0,90,270)) as GameObject;
        indicator.renderer.enabled = false;
    }

    public virtual void TurnTowardTarget() { //adapted from basic turning code, easier to understand
        Vector3 relativePos = target.transform.position - transform.position;
        Quaternion rotation = Quaternion.FromToRotation(Vector3.up,relativePos);
        
        // While paused the target rotation equals the current one, so RotateTowards leaves the
        // drone still.
        if(shipScript.paused) rotation = transform.rotation; //will cause ship to stop rotating, if rotation code is still enabled

        // turnSpeed 2.3 gives 92 degrees per second.
        transform.rotation = Quaternion.RotateTowards(transform.rotation,rotation,turnSpeed * 40 * Time.deltaTime);
        if(shipScript.paused) return; //thrust and lock keep their last state while paused
        
        // Thrust needs the heading within 35 degrees and firing needs it within 10, so the drone
        // steers before it moves or shoots.
        if(Quaternion.Angle(transform.rotation,rotation) > 35f) { //stop thrust if we aren't looking at target
            thrust = false; 
        } else thrust = true;

        if(Quaternion.Angle(transform.rotation,rotation) > 10f) { //no lock if we aren't looking at target
            targetLock = false;
        } else targetLock = true;
    }

    //called by the mothership
    public virtual void ReturnToShip(int ignore) {
        // The int argument is unused; it only gives the method a one-parameter form.
        playership.SendMessage("NotifyFade","Drones Returning To Ship");
        returnMode = true;
        turnSpeed = 5;
        speed *= 2;
        maxVelocity *= 2;
    }
    
    // Update is called once per frame
    public virtual void Update () {

        if(playership != null) { //the drone is still alive
            // No return follows Destroy, so the rest of this frame still runs; Destroy takes
            // effect at the end of the frame.
            if(hitPoints <= 0) {
                Instantiate(deathExplosion,transform.position,transform.rotation);
                playership.SendMessage("DeadDrone");

                Destroy(indicator);
                Destroy(gameObject);
            }
            if(shipScript.dronesLaunched) { //drone is out
                // Launched stats are rebuilt every frame from droneLevel, undoing ReturnToShip's
                // doubling while launched.
                speed = 80000;

                maxHP = 16 + 3 * shipScript.droneLevel;
                weaponDamage = 6 + 2 * shipScript.droneLevel;
                turnSpeed = 2.3f + 0.3f * shipScript.droneLevel;
                maxVelocity = 40 + 5 * shipScript.droneLevel;

                // The first enemy in the list within 400 of the player ship is taken, not the
                // nearest one.
                if(target == null || target == playership) { //look for a new target to head to when we have no target or have been returned to the ship
                    GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
                    
                    for(int i = 0; i < enemies.Length; i++) { 
                        if(Vector3.Distance(playership.transform.position,enemies[i].transform.position) < 400) {
                            target = enemies[i];
                            break;
                        }
                    }
                }
            }

            // With no enemy in range the drone uses faster return stats and heads for the ship.
            if(!shipScript.dronesLaunched || target == null) { //head back to ship and stay there
                turnSpeed = 5;
                speed = 160000;
                maxVelocity = 80;
                target = playership;
            }

            float distance = Vector3.Distance(playership.transform.position,transform.position);
            // The 400 leash is measured from the player ship to the drone; returnMode is set here
            // and nowhere in this class clears it.
            if(!returnMode && distance > 400) {//send drones back to ship if they stray too far. While it will become an issue if you don't attach them, it may cause a freeze if they are out of the physics bounds
                ReturnToShip(0); //call the return ship method
            }
            if(returnMode) target = playership; //make the target the ship when in return mode
            else if(target == null || target == playership) { //if we somehow lost our target and aren't in return mode, find a new one, and if there are no more enenies, head to the player ship
                GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
                
                for(int i = 0; i < enemies.Length; i++) { 
                    if(Vector3.Distance(playership.transform.position,enemies[i].transform.position) < 400) {
                        target = enemies[i];
                        break;
                    }
                }
                // After the fallback above, target is not null here, so this branch appears not to
                // run.
                if(target == null) { //no enemies left, head back to the ship
                    target = playership;
                    returnMode = true;
                }
            }

            TurnTowardTarget(); //adjust our flight path

            if(reloadTimer > 0) { //reload
                reloadTimer -= Time.deltaTime;
                if(reloadTimer < 0) reloadTimer = 0;
            }

            indicator.transform.position = playership.transform.position; //move indicator with ship

            //the following code is a modified version of what is in EnemtAI.Update()
            Vector3 relativePos = transform.position - playership.transform.position;
            relativePos.Normalize();
            float angle = 0;
            // Angle of the drone's direction from the player ship, 0 to 360, built from acos and
            // the sign of y.
            if(relativePos.y >= 0) angle = Mathf.Acos(relativePos.x) * Mathf.Rad2Deg;
            else angle = 180 + Mathf.Acos(-1 * relativePos.x) * Mathf.Rad2Deg;
            // Mirrored and wrapped into 0 to 360 to match the indicator's fixed Euler(x,90,270)
            // base orientation.
            angle = 180 - angle;
            if(angle < 0) angle += 360;
            indicator.transform.rotation = Quaternion.Euler(angle,90,270);
            // The indicator shows only while this drone's renderer is off-screen for every camera.
            if(!renderer.isVisible) indicator.renderer.enabled = true;
            else indicator.renderer.enabled = false;

            //behavior force depending on state
            distance = Vector3.Distance(target.transform.position,transform.position);
            if(distance < 70f) {
                 if(target != playership) { //guns will be on, stop thrust and lock on target, fire shit
                    thrust = false;
                    if(reloadTimer == 0 && targetLock) {
                        // Fires at most once a second; the beam stays visible for 0.1 s.
                        reloadTimer = 1;
                        laserTime = 0.1f;
                        if(Random.Range(0,2) < 1) Camera.main.audio.PlayOneShot(laser1);
                        else Camera.main.audio.PlayOneShot(laser2);
                    }
                } else if(target == playership && distance < 25f) { //return to ship
                    // Docking passes the remaining hit points to the ship through AttachDrone.
                    target.SendMessage("AttachDrone",hitPoints);
                    Destroy(indicator);
                    Destroy(gameObject);
                } 
            }

            if(laserTime > 0 && target != playership && target != null) {
                laser.SetPosition(0,transform.position);
                laser.SetPosition(1,target.transform.position);
                laser.enabled = true;
                laserTime -= Time.deltaTime;
                if(laserTime <= 0) {
                    // Damage lands when the beam ends.
                    target.SendMessage("ApplyDamage",(int)weaponDamage);
                    // SetTarget tells the hit enemy which drone shot it.
                    target.SendMessage("SetTarget",gameObject);
                }
            } else laser.enabled = false;

        } else { //player dies with drones out
            Instantiate(deathExplosion,transform.position,transform.rotation);

            Destroy(indicator);
            Destroy(gameObject);
        }
    }

    //uses physics, applies thrust force (if thrust is true)
    public virtual void FixedUpdate () {
        if(thrust) {
            Vector3 direction = QuaternionToUnitVector(transform.rotation); //find what vector the ship is facing
            // The force is large because AddForce uses the rigidbody's mass; the velocity clamp
            // right after it sets the real top speed.
            rigidbody.AddForce(direction * speed); //add thrust
            rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity,maxVelocity); //cap max speed
       
            // For example, at the base cap of 40 the emission is 200 particles per second.
            exhaustEmitter.emissionRate = rigidbody.velocity.magnitude * 5; //increase or decrease based on speed
        } else exhaustEmitter.emissionRate = 0; //turn off if there is no thrust
    }
}
