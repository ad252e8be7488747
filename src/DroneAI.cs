using UnityEngine;

/// <summary>
/// Escort drone with level-coloured materials; the 400 leash is checked each frame rather than
/// through a sticky returnMode.
/// </summary>
[System.Serializable]
public class DroneAI : MonoBehaviour {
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
    public Material[] droneLevelMaterials;
    private bool levelHasChanged;
    private int lastLevel;

    /// <summary>
    /// Swaps material slot 1 on every child renderer that has a material whose name holds
    /// "Fighter", picking the entry for the ship's droneLevel.
    /// </summary>
    public virtual void changeLevelMaterial() {
        if(lastLevel < shipScript.droneLevel) {
            lastLevel = shipScript.droneLevel;
            levelHasChanged = true;
        }

        bool switched = false;
        Component[] renderers = GetComponentsInChildren(typeof(Renderer));

        foreach(Renderer r in renderers) {
            // Reading r.materials creates per-renderer instances, which OnDestroy cleans up.
            foreach(Material m in r.materials) {
                if(m.name.Contains("Fighter")) {
                    switched = true;
                    break;
                }
            }

            // Levels past the end of the array keep their current material instead of throwing an
            // index error.
            if(switched && shipScript.droneLevel < droneLevelMaterials.Length) {
                Material[] mats = r.materials;
                // This assumes a matching renderer has at least two materials.
                mats[1] = droneLevelMaterials[shipScript.droneLevel];
                r.materials = mats;
            }

            switched = false;
        }
        levelHasChanged = false;
    }

    public virtual Vector3 QuaternionToUnitVector(Quaternion rot) {
        float z = (360 - rot.eulerAngles.z + 90) % 360; //I figure the z rotation is broken since it's in a degree frame
        z *= Mathf.Deg2Rad; //convert to rad for my trig bullshit
        return new Vector3(-1 * Mathf.Cos(z),Mathf.Sin(z),0);
    }

    public virtual float VectorToZ(Vector3 vec) {
        Vector3 v = vec.normalized;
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

    public virtual void Upgrade(int newLevel) {
        // Capped at level 5.
        if(newLevel > 5) newLevel = 5;
        while(level < newLevel) {
            maxHP += 3 * shipScript.droneLevel;
            hitPoints += 3 * shipScript.droneLevel;
            weaponDamage += 2 * shipScript.droneLevel;
            turnSpeed += 0.3f * shipScript.droneLevel;
            maxVelocity += 5 * shipScript.droneLevel;
            // The material is swapped before level++, and it depends on droneLevel, not on level.
            changeLevelMaterial();
            level++;
        }
    }

    // Use this for initialization
    public virtual void Start () {
        playership = GameObject.FindWithTag("Ship");
        shipScript = playership.GetComponent(typeof(ShipControl)) as ShipControl;
        thrust = true;
        targetLock = false;
        speed = 80000;
        maxVelocity = 40;
        turnSpeed = 2.3f;
        weaponDamage = 6;
        reloadTimer = 0;

        laser.enabled = false;
        // lastLevel starts at the current level so that changeLevelMaterial only records later
        // rises.
        lastLevel = shipScript.droneLevel;

        indicator = Instantiate(droneIndicator,playership.transform.position,Quaternion.Euler(0,90,270)) as GameObject;
        indicator.renderer.enabled = false;

        // Applies the material for the current level at spawn.
        changeLevelMaterial();
    }

    public virtual void TurnTowardTarget() { //adapted from basic turning code, easier to understand
        Vector3 relativePos = target.transform.position - transform.position;
        Quaternion rotation = Quaternion.FromToRotation(Vector3.up,relativePos);
        
        if(shipScript.paused) rotation = transform.rotation; //will cause ship to stop rotating, if rotation code is still enabled

        transform.rotation = Quaternion.RotateTowards(transform.rotation,rotation,turnSpeed * 40 * Time.deltaTime);
        if(shipScript.paused) return; //thrust and lock keep their last state while paused
        
        if(Quaternion.Angle(transform.rotation,rotation) > 35f) { //stop thrust if we aren't looking at target
            thrust = false; 
        } else thrust = true;

        if(Quaternion.Angle(transform.rotation,rotation) > 10f) { //no lock if we aren't looking at target
            targetLock = false;
        } else targetLock = true;
    }

    //called by the mothership
    public virtual void ReturnToShip(int ignore) {
        playership.SendMessage("NotifyFade","Drones Returning To Ship");
        returnMode = true;
        turnSpeed = 5;
        speed *= 2;
        maxVelocity *= 2;
    }
    
    // Update is called once per frame
    public virtual void Update () {

        if(playership != null) { //the drone is still alive
            // Strictly below zero: a drone at exactly 0 hit points stays alive.
            if(hitPoints < 0) {
                Instantiate(deathExplosion,transform.position,transform.rotation);
                playership.SendMessage("DeadDrone");

                Destroy(indicator);
                Destroy(gameObject);
            }

            // The distance is taken before the stats are overwritten and is used by the leash
            // check below.
            float distance = Vector3.Distance(playership.transform.position,transform.position);
            if(shipScript.dronesLaunched) { //drone is out
                speed = 80000;

                maxHP = 16 + 3 * shipScript.droneLevel;
                weaponDamage = 6 + 2 * shipScript.droneLevel;
                turnSpeed = 2.3f + 0.3f * shipScript.droneLevel;
                maxVelocity = 40 + 5 * shipScript.droneLevel;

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

            // Any of these makes this frame a return: not launched, no enemy in range, or farther
            // than 400 from the ship.
            if(!shipScript.dronesLaunched || target == null || distance > 400) { //head back to ship and stay there
                turnSpeed = 5;
                speed = 160000;
                maxVelocity = 80;
                target = playership;
            }

            // target is never null here, because the check above falls back to the player ship.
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
            if(relativePos.y >= 0) angle = Mathf.Acos(relativePos.x) * Mathf.Rad2Deg;
            else angle = 180 + Mathf.Acos(-1 * relativePos.x) * Mathf.Rad2Deg;
            angle = 180 - angle;
            if(angle < 0) angle += 360;
            indicator.transform.rotation = Quaternion.Euler(angle,90,270);
            if(!renderer.isVisible) {
                indicator.renderer.enabled = true;

                // The indicator fades with distance d: alpha = 0.2 + 100/d, so at 500 it is 0.4;
                // it reaches 1 or more at 125 or less.
                float alpha = 0.2f + 0.8f / (0.008f * Vector3.Distance(transform.position,playership.transform.position));
                // Reading renderer.material gives this indicator its own material copy, so other
                // indicators keep their colour.
                var old = indicator.renderer.material.color;
                old.a = alpha;
                indicator.renderer.material.color = old;
            }
            else indicator.renderer.enabled = false;

            //behavior force depending on state
            distance = Vector3.Distance(target.transform.position,transform.position);
            if(distance < 70f) {
                if(target != playership) { //guns will be on, stop thrust and lock on target, fire shit
                    thrust = false;
                    if(reloadTimer == 0 && targetLock) {
                        reloadTimer = 1;
                        laserTime = 0.1f;
                        if(Random.Range(0,2) < 1) Camera.main.audio.PlayOneShot(laser1);
                        else Camera.main.audio.PlayOneShot(laser2);
                    }
                } else if(target == playership && distance < 10f && !shipScript.dronesLaunched) { //return to ship
                    target.SendMessage("AttachDrone",hitPoints);
                    Destroy(indicator);
                    Destroy(gameObject);
                } else if(target == playership && distance < 30f && shipScript.dronesLaunched) { //stop if near ship when deploying
                    thrust = false;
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
            rigidbody.AddForce(direction * speed); //add thrust
            rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity,maxVelocity); //cap max speed
       
            exhaustEmitter.emissionRate = rigidbody.velocity.magnitude * 5; //increase or decrease based on speed
        } else exhaustEmitter.emissionRate = 0; //turn off if there is no thrust
    }

    /// <summary>
    /// Frees the per-renderer material instances created by reading materials.
    /// </summary>
    public virtual void OnDestroy() { //destroy all materials
        Component[] renderers = GetComponentsInChildren(typeof(Renderer));

        foreach(Renderer r in renderers) {
            foreach(Material m in r.renderer.materials) DestroyImmediate(m);
        }
    }

}
