/*
 * Runs the ship's per-frame systems and draws its IMGUI heads-up display, reading and writing the
 * ShipControl found on the same GameObject. Update splits one unit of repair energy evenly across
 * the four systems that the pilot has enabled and that have something to restore. It applies that
 * energy to hull, shields, laser ammo, fighter construction and docked drone HP, fades the shield
 * mesh after hits, and carries out upgrade purchases. OnGUI rescales the layout when the screen
 * size changes, draws bars and buttons, and sets upgrade flags that the next Update consumes.
 * Start must run first, because it resolves control and creates the GUIStyle that the rescale
 * writes into.
 */
using System;
using UnityEngine;

[Serializable]
public class shipGUI : MonoBehaviour
{
    /// <summary>
    /// Receives the "AttachDrone" message when a fighter build completes.
    /// </summary>
    public GameObject ship;
    /// <summary>
    /// Only its renderer's material alpha is changed, every Update, to show shield strength and hit
    /// flashes.
    /// </summary>
    public GameObject shields;

    /// <summary>
    /// Reassigned in Start with GetComponent, so any value set in the inspector is replaced by the
    /// ShipControl on this GameObject.
    /// </summary>
    public ShipControl control;

    /// <summary>
    /// Each is recomputed every Update as 1/numActiveSystems when that system is enabled and busy,
    /// and 0 otherwise. Each is used both as a repair-rate factor and as the fill fraction of its
    /// energy bar.
    /// </summary>
    public float fighterRegenPower;
    public float healthRegenPower;
    public float shieldsRegenPower;
    public float gunRegenPower;

    /// <summary>
    /// Count of systems that are both enabled and busy. It is recounted at the end of the task
    /// checks, so each frame's powers use the previous frame's count. Starting at 4 gives each
    /// system 0.25 on the first frame.
    /// </summary>
    int numActiveSystems = 4;

    /// <summary>
    /// Pilot toggles, flipped by keys 1-4 and by the matching buttons in OnGUI.
    /// </summary>
    public bool fighterRegenBool = true;
    public bool healthRegenBool = true;
    public bool shieldsRegenBool = true;
    public bool gunRegenBool = true;

    /// <summary>
    /// True while the system has something to restore. They start true and are refreshed each
    /// Update after the powers are computed.
    /// </summary>
    bool fighterRegenHasTask = true;
    bool healthRegenHasTask = true;
    bool shieldsHasTask = true;
    bool gunHasTask = true;

    /// <summary>
    /// Rates per second at full power. For example, health at power 1 and fabrication 1 gains 1.5
    /// HP per second. The ammo rate grows by 1.2x with each gun upgrade.
    /// </summary>
    public float regenDroneHealthMultplier = 1.8f;
    public float regenHealthMultplier = 1.5f;
    public float regenShieldMultplier = 2.5f;
    public float regenAmmoMultplier = 9;

    /// <summary>
    /// Fighter build state: timeBuilding accumulates power-weighted seconds and percentFighterBuilt
    /// is its ratio to the build time. typeFighterBuilding indexes fighterList, and
    /// numDroneHealingMulti scales drone repair.
    /// </summary>
    bool currentlyBuilding;
    float timeBuilding;
    int typeFighterBuilding;
    float percentFighterBuilt;
    float numDroneHealingMulti;

    /// <summary>
    /// Measured in weighted seconds. At fighter power 1 and fabrication 1 a build takes 8 real
    /// seconds; at power 0.25 it takes 32.
    /// </summary>
    public float timeToBuildLaserFighter = 8f;

    /// <summary>
    /// True while missiles held plus missiles on order are below the missile cap.
    /// </summary>
    bool canBuildMissles;

    /// <summary>
    /// Each upgrade track has a price that rises by its added cost after every purchase, up to a
    /// purchase cap. For missiles this gives 500, 750, 1000, and then the track is capped.
    /// </summary>
    public int missileUpgradeCost = 500;
    int missileAddedCost = 250;
    int missileUpgradeTimes = 0;
    int maxmissileUpgrade = 3;

    public int fighterUpgradeCost = 600;
    int fighterAddedCost = 400;
    int fighterUpgradeTimes = 0;
    int maxFighterUpgrade = 3;

    public int gunUpgradeCost = 300;
    int gunAddedCost = 200;
    int gunUpgraededTimes = 0;
    int maxGunUpgrade = 5;

    public int shieldUpgradeCost = 400;
    int shieldAddedCost = 300;
    int shieldUpgradeTimes = 0;
    int maxShieldUpgrade = 5;

    public int fabricationUpgradeCost = 400;
    int fabricationAddedCost = 300;
    int fabricationUpgradeTimes = 0;
    int maxFabricationUpgrade = 5;

    /// <summary>
    /// Set by buttons in OnGUI and cleared by the next Update, whether or not the purchase could be
    /// afforded.
    /// </summary>
    bool upgradeMissileFlag;
    bool upgradeFighterFlag;
    bool upgradeShieldFlag;
    bool upgradeFabricationFlag;
    bool upgradeGunFlag;

    /// <summary>
    /// missleCost is charged per empty missile slot, not per order.
    /// </summary>
    public int fighterCost = 200;
    public int missleCost = 15;

    /// <summary>
    /// Cleared at the start of each OnGUI pass and set if the cursor lies over any control checked
    /// in that pass.
    /// </summary>
    public bool mouseOver;

    float lastTimeButtonPressed;

    /// <summary>
    /// Index into fighterList. Update only completes a build while this is 0.
    /// </summary>
    public int fighterBuildTypeSelection = 0;

    public string[] fighterList = {"Laser"};

    /// <summary>
    /// Reference resolution. Every INIT value is laid out for 1600x900 and scaled from it.
    /// </summary>
    int defWidth = 1600;
    int defHeight = 900;

    /// <summary>
    /// Reference-space sizes. The non-INIT copies below hold the values scaled to the current
    /// screen.
    /// </summary>
    int INITtopRightXSlid = 25;
    int INITsliderHeight = 35;
    int INITsliderWidth = 200;
    int INITtextBumper = 10;
    int INITbuttonWidth = 125;

    int topRightXSlid;
    int sliderHeight;
    int sliderWidth;
    int textBumper;
    int buttonWidth;

    /// <summary>
    /// Set in the constructor to 1400 in reference space. INITbuttonBumper keeps its default of 0,
    /// so upgrade rows are spaced by button height alone.
    /// </summary>
    int INITtopRightXUpgrade;
    int INITupgradeButtonHeight = 40;
    int INITupgradeButtonWidth = 170;
    int INITbuttonBumper;

    int topRightXUpgrade;
    int upgradeButtonHeight;
    int upgradeButtonWidth;
    int buttonBumper;

    Vector2 INITsizeHealth = new Vector2(200, 30);
    Vector2 INITsizeShields = new Vector2(200, 30);
    Vector2 INITsizeGunAmmo = new Vector2(200, 30);

    Vector2 sizeHealth;
    Vector2 sizeShields;
    Vector2 sizeGunAmmo;

    /// <summary>
    /// Reference positions, computed in the constructor relative to the bottom edge of a 900-high
    /// screen.
    /// </summary>
    Vector2 INITposHealth;
    Vector2 INITposShields;
    Vector2 INITposGunAmmo;
    Vector2 INITposDrone1;
    Vector2 INITposDrone2;

    Vector2 posHealth;
    Vector2 posShields;
    Vector2 posGunAmmo;
    Vector2 posDrone1;
    Vector2 posDrone2;

    int sizeAmmoInitX;

    /// <summary>
    /// Fill fractions for the bottom-left status bars, computed each Update as current over
    /// maximum.
    /// </summary>
    float healthBarDisplay;
    float shieldsBarDisplay;
    float ammoBarDisplay;

    public Texture2D barEmpty;
    public Texture2D healthBarFull;
    public Texture2D shieldsBarFull;
    public Texture2D ammoBarFull;
    public Texture2D buildingBar;
    public Texture2D energyBars;
    public Texture2D droneBarEmpty;

    /// <summary>
    /// Mirrors control.droneBombGrowth each OnGUI and decides whether the missile growth bar is
    /// drawn.
    /// </summary>
    bool droneBombGrowth;
    public Texture2D droneBombGrowthTexture;

    /// <summary>
    /// Screen size seen at the last check. It starts at the reference size, so the first OnGUI
    /// rescales only if the real screen differs.
    /// </summary>
    int lastHeight = 900;
    int lastWidth = 1600;

    string floratiteText = string.Empty;

    /// <summary>
    /// Created in Start. UpdateScreenSize writes its fontSize, so a rescale before Start would
    /// fail.
    /// </summary>
    GUIStyle style;

    /// <summary>
    /// Shield flash state. lastShieldHealth is the previous frame's shield value, used to detect a
    /// drop.
    /// </summary>
    float currShieldAlpha;
    bool justHit;
    float lastHitTime;
    float lastShieldHealth;

    /// <summary>
    /// Alpha values on a 0-255 scale, divided by 255 in Update to give material alpha.
    /// hitTimeOutSec is how long a hit flash lasts.
    /// </summary>
    public float hitShieldAlpha = 125;
    public float idleShieldAlpha = 15;
    public float hitTimeOutSec = 0.65f;

    /// <summary>
    /// Copies the INIT values into the working fields and builds the reference positions. For
    /// example, the health bar sits at (30, 853) and the drone bars at x = 1600 - 200 - 30 = 1370.
    /// Only private fields are set here.
    /// </summary>
    public shipGUI()
    {
        topRightXSlid = INITtopRightXSlid;
        sliderHeight = INITsliderHeight;
        sliderWidth = INITsliderWidth;
        textBumper = INITtextBumper;
        buttonWidth = INITbuttonWidth;
        INITtopRightXUpgrade = defWidth - 200;
        topRightXUpgrade = INITtopRightXUpgrade;
        upgradeButtonHeight = INITupgradeButtonHeight;
        upgradeButtonWidth = INITupgradeButtonWidth;
        buttonBumper = INITbuttonBumper;
        sizeHealth = INITsizeHealth;
        sizeShields = INITsizeShields;
        sizeGunAmmo = INITsizeGunAmmo;
        // Health, shields and ammo bars stack upward from the bottom at y 853, 817 and 780.
        INITposHealth = new Vector2(30, defHeight - 47);
        INITposShields = new Vector2(30, defHeight - 83);
        INITposGunAmmo = new Vector2(30, defHeight - 120);
        INITposDrone1 = new Vector2(defWidth - sizeHealth.x - 30, defHeight - 83);
        INITposDrone2 = new Vector2(defWidth - sizeHealth.x - 30, defHeight - 47);
        posHealth = INITposHealth;
        posShields = INITposShields;
        posGunAmmo = INITposGunAmmo;
        posDrone1 = INITposDrone1;
        posDrone2 = INITposDrone2;
        lastHeight = defHeight;
        lastWidth = defWidth;
    }

    /// <summary>
    /// Recomputes every scaled field from its INIT value rather than from the current one, so
    /// repeated resizes never compound. Font size is chosen by tier: a width up to 1280 or a height
    /// under 500 gives 14. Otherwise a width under 1600 or a height under 900 gives 16, and
    /// anything else gives 18. For example, 1366x768 gives 16 and 1920x1080 gives 18.
    /// </summary>
    public void UpdateScreenSize()
    {
        topRightXSlid = scrX(INITtopRightXSlid);
        sliderHeight = scrY(INITsliderHeight);
        sliderWidth = scrX(INITsliderWidth);
        textBumper = scrY(INITtextBumper);
        buttonWidth = scrX(INITbuttonWidth);
        topRightXUpgrade = scrX(INITtopRightXUpgrade);
        upgradeButtonHeight = scrY(INITupgradeButtonHeight);
        upgradeButtonWidth = scrX(INITupgradeButtonWidth);
        buttonBumper = scrY(INITbuttonBumper);
        sizeHealth.x = scrX(INITsizeHealth.x);
        sizeHealth.y = scrY(INITsizeHealth.y);
        sizeShields.x = scrX(INITsizeShields.x);
        sizeShields.y = scrY(INITsizeShields.y);
        sizeGunAmmo.x = scrX(INITsizeGunAmmo.x);
        sizeGunAmmo.y = scrY(INITsizeGunAmmo.y);
        posHealth.x = scrX(INITposHealth.x);
        posHealth.y = scrY(INITposHealth.y);
        posShields.x = scrX(INITposShields.x);
        posShields.y = scrY(INITposShields.y);
        posGunAmmo.x = scrX(INITposGunAmmo.x);
        posGunAmmo.y = scrY(INITposGunAmmo.y);
        posDrone1.x = scrX(INITposDrone1.x);
        posDrone1.y = scrY(INITposDrone1.y);
        posDrone2.x = scrX(INITposDrone2.x);
        posDrone2.y = scrY(INITposDrone2.y);

        if (Screen.width <= 1280 || Screen.height < 500)
        {
            style.fontSize = 14;
        }
        else
            if (Screen.width < 1600 || Screen.height < 900)
            {
                style.fontSize = 16;
            }
            else
            {
                style.fontSize = 18;
            }
    }

    /// <summary>
    /// Called at the top of every OnGUI, so the layout follows window resizes without any other
    /// hook.
    /// </summary>
    public void CheckScreenSizeChange()
    {
        if ((lastHeight != Screen.height) || (lastWidth != Screen.width))
        {
            UpdateScreenSize();
        }
        lastHeight = Screen.height;
        lastWidth = Screen.width;
    }

    /// <summary>
    /// Maps a reference x proportionally to pixels, truncating to int. At 1920 wide, 200 becomes
    /// 240.
    /// </summary>
    public int scrX(float x)
    {
        return (int)((x / defWidth) * Screen.width);
    }

    /// <summary>
    /// Same for y. At 1080 high, 30 becomes 36.
    /// </summary>
    public int scrY(float y)
    {
        return (int)((y / defHeight) * Screen.height);
    }

    /// <summary>
    /// Colours only the current value by its ratio to max: 0.6 and up is plain, 0.4 up to 0.6
    /// yellow, 0.2 up to 0.4 orange, and below 0.2 red. For example, 45/100 gives 0.45 and a yellow
    /// "45". If max is 0, the ratio is infinite, or NaN when curr is also 0; NaN fails every
    /// comparison and lands in red. The "#0" format keeps a lone 0 visible, where "##" prints
    /// nothing for zero.
    /// </summary>
    public string colorizePercentage(float curr, float max)
    {
        float amount = curr / max;
        string returner = null;
        if (amount >= 0.2)
        {
            if (amount >= 0.4)
            {
                if (amount >= 0.6)
                {
                    returner = curr.ToString("#0.") + "/" + max.ToString("##.");
                }
                else
                {
                    returner = "<color=Yellow>" + curr.ToString("#0.") + "</color>" + "/" + max.ToString("##.");
                }
            }
            else
            {
                returner = "<color=Orange>" + curr.ToString("#0.") + "</color>" + "/" + max.ToString("##.");
            }
        }
        else
        {
            returner = "<color=Red>" + curr.ToString("#0.") + "</color>" + "/" + max.ToString("##.");
        }
        return returner;
    }

    /// <summary>
    /// Wraps a price in green when control.money covers it and red otherwise, so the buttons show
    /// affordability every frame.
    /// </summary>
    public string colorizeMoneyBuy(int sourceAmount)
    {
        string returner = null;
        if (control.money >= sourceAmount)
            returner = "<color=green>" + sourceAmount.ToString("##.") + "</color>";
        else
            returner = "<color=red>" + sourceAmount.ToString("##.") + "</color>";
        return returner;
    }

    /// <summary>
    /// Captures the starting shield value so the first Update compares against the real shield
    /// level. sizeAmmoInitX records the unscaled ammo bar width.
    /// </summary>
    public void Start()
    {
        control = (ShipControl)GetComponent(typeof(ShipControl));
        style = new GUIStyle();
        style.fontSize = 16;
        style.normal.textColor = Color.white;
        lastShieldHealth = control.shieldHP;
        sizeAmmoInitX = (int)sizeGunAmmo.x;
    }

    /// <summary>
    /// Order matters here. Powers are derived from last frame's flags and count, then the flags and
    /// count are refreshed for the next frame, and only then are repairs, builds and upgrades
    /// applied.
    /// </summary>
    public void Update()
    {
        // Float division. A max of 0 would give an infinite or NaN fill.
        healthBarDisplay = control.hitPoints / control.maxHP;
        shieldsBarDisplay = control.shieldHP / control.maxShieldsHP;
        ammoBarDisplay = control.gunAmmo / control.gunAmmoMax;

        // The count can be 0 from last frame while a system now qualifies, for example one
        // switched on by a button in OnGUI. Without this guard its power would be 1f/0, which is
        // infinity. Forcing 1 caps it at full power.
        if (numActiveSystems == 0)
        {
            numActiveSystems = 1;
        }

        // Energy split evenly. With three systems active each gets about 0.333, and disabled or
        // idle systems get 0, so the powers never sum past 1.
        if (fighterRegenBool && fighterRegenHasTask)
            fighterRegenPower = 1f / numActiveSystems;
        else
            fighterRegenPower = 0;
        if (healthRegenBool && healthRegenHasTask)
            healthRegenPower = 1f / numActiveSystems;
        else
            healthRegenPower = 0;
        if (shieldsRegenBool && shieldsHasTask)
            shieldsRegenPower = 1f / numActiveSystems;
        else
            shieldsRegenPower = 0;
        if (gunRegenBool && gunHasTask)
            gunRegenPower = 1f / numActiveSystems;
        else
            gunRegenPower = 0;

        // The fighter system is busy while building. Otherwise it is busy only when a docked drone
        // is below its max HP.
        if (currentlyBuilding)
            fighterRegenHasTask = true;
        else
            if (control.dockedDrones > 0)
            {
                if ((control.drone1HP < control.droneMaxHP && control.drone1Docked) || (control.drone2HP < control.droneMaxHP && control.drone2Docked))
                    fighterRegenHasTask = true;
                else
                    fighterRegenHasTask = false;
            }
            else
                fighterRegenHasTask = false;
        if (control.hitPoints < control.maxHP)
            healthRegenHasTask = true;
        else
            healthRegenHasTask = false;
        if (control.shieldHP < control.maxShieldsHP)
            shieldsHasTask = true;
        else
            shieldsHasTask = false;
        if (control.gunAmmo < control.gunAmmoMax)
            gunHasTask = true;
        else
            gunHasTask = false;

        // Counts pending orders too, so ordered but undelivered missiles already fill slots.
        if (control.missileCount + control.missileOrder < control.missileMax)
            canBuildMissles = true;
        else
            canBuildMissles = false;

        // Recounted with the same conditions used for the powers, for use next frame.
        numActiveSystems = 0;

        if (fighterRegenBool && fighterRegenHasTask)
            numActiveSystems++;
        if (healthRegenBool && healthRegenHasTask)
            numActiveSystems++;
        if (shieldsRegenBool && shieldsHasTask)
            numActiveSystems++;
        if (gunRegenBool && gunHasTask)
            numActiveSystems++;

        // The key path checks the drone limit and build state here. fabricateFighter itself checks
        // only money.
        if (Input.GetKeyDown("f") && control.totalDrones < 2 && !currentlyBuilding)
            fabricateFighter();

        // fabricateMissles checks both money and canBuildMissles itself, so no guard is needed
        // here.
        if (Input.GetKeyDown("g"))
            fabricateMissles();

        if (Input.GetKeyDown(KeyCode.Alpha1))
            if (fighterRegenBool)
                fighterRegenBool = false;
            else
                fighterRegenBool = true;
        if (Input.GetKeyDown(KeyCode.Alpha2))
            if (healthRegenBool)
                healthRegenBool = false;
            else
                healthRegenBool = true;
        if (Input.GetKeyDown(KeyCode.Alpha3))
            if (shieldsRegenBool)
                shieldsRegenBool = false;
            else
                shieldsRegenBool = true;
        if (Input.GetKeyDown(KeyCode.Alpha4))
            if (gunRegenBool)
                gunRegenBool = false;
            else
                gunRegenBool = true;

        // A drop below last frame's value counts as a hit. The max check excludes one case: regen
        // can overshoot max, the next frame clamps it back, and that clamp would otherwise read as
        // a drop from the overshoot value.
        if (control.shieldHP < lastShieldHealth && control.shieldHP != control.maxShieldsHP)
        {
            justHit = true;
            lastHitTime = Time.timeSinceLevelLoad;
        }

        // The idle glow scales with shield fraction. At half shields it is 15 x 0.5 / 255, about
        // 0.029 alpha.
        if (control.shieldHP > 0)
        {
            currShieldAlpha = idleShieldAlpha * (control.shieldHP / control.maxShieldsHP) * (1f / 255);
        }
        else
        {
            currShieldAlpha = 0;
        }

        if (justHit)
        {
            // The flash adds 125/255 x 0.65, about 0.32 alpha, at the moment of the hit and falls
            // linearly to zero over hitTimeOutSec.
            currShieldAlpha += (hitShieldAlpha / 255) * (hitTimeOutSec - (Time.timeSinceLevelLoad - lastHitTime));
            if (Time.timeSinceLevelLoad > lastHitTime + hitTimeOutSec)
            {
                justHit = false;
            }
        }

        // Color is a struct, so the copy is edited and assigned back. Changing shieldColor alone
        // would not reach the material.
        Color shieldColor = shields.renderer.material.color;
        shieldColor.a = currShieldAlpha;
        shields.renderer.material.color = shieldColor;

        // Updated after the hit check so the next frame compares against this frame's value. The
        // shield clamp further down can still lower shieldHP after this point.
        lastShieldHealth = control.shieldHP;

        // Build speed is fighterRegenPower x fabrication. At power 0.5 and fabrication 1, a laser
        // fighter takes 16 seconds. On completion the drone count rises and the ship receives
        // "AttachDrone" with -1.
        if (currentlyBuilding)
        {
            timeBuilding += Time.deltaTime * fighterRegenPower * control.fabrication;
            percentFighterBuilt = timeBuilding / timeToBuildLaserFighter;
            if (fighterBuildTypeSelection == 0)
                if (timeBuilding >= timeToBuildLaserFighter)
                {
                    timeBuilding = 0;
                    currentlyBuilding = false;
                    control.totalDrones = control.totalDrones + 1;
                    ship.SendMessage("AttachDrone", -1);
                }
        }

        // Regen only adds while the system is busy and may overshoot max on the frame it finishes.
        // The overshoot is clamped on a later frame, once the flag turns false. Hull repair scales
        // with fabrication; shield and ammo repair do not.
        if (healthRegenHasTask)
            control.hitPoints += Time.deltaTime * healthRegenPower * regenHealthMultplier * control.fabrication;
        else
            if (control.hitPoints > control.maxHP)
                control.hitPoints = control.maxHP;
        if (shieldsHasTask)
            control.shieldHP += Time.deltaTime * shieldsRegenPower * regenShieldMultplier;
        else
            if (control.shieldHP > control.maxShieldsHP)
                control.shieldHP = control.maxShieldsHP;
        if (gunHasTask)
            control.gunAmmo += Time.deltaTime * gunRegenPower * regenAmmoMultplier;
        else
            if (control.gunAmmo > control.gunAmmoMax)
                control.gunAmmo = control.gunAmmoMax;
        // While a fighter is building, docked drones get no healing. When both are docked and
        // damaged each gets half the rate, so the total equals healing one drone.
        if (fighterRegenHasTask)
        {
            if (currentlyBuilding)
                numDroneHealingMulti = 0;
            else
                if ((control.drone1HP < control.droneMaxHP && control.drone1Docked) && (control.drone2HP < control.droneMaxHP && control.drone2Docked))
                    numDroneHealingMulti = .5f;
                else
                    numDroneHealingMulti = 1;
            if (control.drone1HP < control.droneMaxHP && control.drone1Docked)
                control.drone1HP += Time.deltaTime * fighterRegenPower * regenDroneHealthMultplier * numDroneHealingMulti * control.fabrication;
            if (control.drone2HP < control.droneMaxHP && control.drone2Docked)
                control.drone2HP += Time.deltaTime * fighterRegenPower * regenDroneHealthMultplier * numDroneHealingMulti * control.fabrication;
        }

        // Drone HP is clamped every frame, unlike the ship values, which are clamped only when
        // their system is idle.
        if (control.drone1HP > control.droneMaxHP)
        {
            control.drone1HP = control.droneMaxHP;
        }
        if (control.drone2HP > control.droneMaxHP)
        {
            control.drone2HP = control.droneMaxHP;
        }

        // Each upgrade follows the same steps: clear the flag, so a click is a single attempt,
        // then check the cap and the money, charge, and raise the price. Fighter prices run 600,
        // 1000, 1400. "PerformUpgrade" goes to every component on this GameObject.
        if (upgradeFighterFlag)
        {
            upgradeFighterFlag = false;
            if (fighterUpgradeTimes < maxFighterUpgrade && control.money >= fighterUpgradeCost)
            {
                fighterUpgradeTimes++;
                control.money -= fighterUpgradeCost;
                fighterUpgradeCost += fighterAddedCost;
                gameObject.SendMessage("PerformUpgrade");
            }
        }

        // Each gun upgrade adds 20 max ammo and multiplies the ammo rate by 1.2. After five
        // upgrades the rate is 9 x 1.2^5, about 22.4 per second, and prices run 300 up to 1100.
        if (upgradeGunFlag)
        {
            upgradeGunFlag = false;
            if (gunUpgraededTimes < maxGunUpgrade && control.money >= gunUpgradeCost)
            {
                gunUpgraededTimes++;
                control.money -= gunUpgradeCost;
                gunUpgradeCost += gunAddedCost;
                control.gunAmmoMax += 20;
                regenAmmoMultplier = regenAmmoMultplier * 1.2f;
            }
        }

        // Each shield upgrade adds 20 max shields. Prices run 400, 700, 1000, 1300, 1600.
        if (upgradeShieldFlag)
        {
            upgradeShieldFlag = false;
            if (shieldUpgradeTimes < maxShieldUpgrade && control.money >= shieldUpgradeCost)
            {
                shieldUpgradeTimes++;
                control.money -= shieldUpgradeCost;
                shieldUpgradeCost += shieldAddedCost;
                control.maxShieldsHP += 20;
            }
        }

        // fabrication multiplies hull repair, drone healing and build speed alike, so five
        // upgrades make all three about 2.49 times faster.
        if (upgradeFabricationFlag)
        {
            upgradeFabricationFlag = false;
            if (fabricationUpgradeTimes < maxFabricationUpgrade && control.money >= fabricationUpgradeCost)
            {
                fabricationUpgradeTimes++;
                control.money -= fabricationUpgradeCost;
                fabricationUpgradeCost += fabricationAddedCost;
                control.fabrication = control.fabrication * 1.2f;
            }
        }

        // Raises the cap by 2 and also puts those 2 on order at once, so the new slots are filled
        // without a missile charge.
        if (upgradeMissileFlag)
        {
            upgradeMissileFlag = false;
            if (missileUpgradeTimes < maxmissileUpgrade && control.money >= missileUpgradeCost)
            {
                missileUpgradeTimes++;
                control.money -= missileUpgradeCost;
                missileUpgradeCost += missileAddedCost;
                control.missileMax += 2;
                control.missileOrder += 2;
            }
        }
    }

    /// <summary>
    /// Unity may call OnGUI several times per frame, once per GUI event, so mouseOver is rebuilt on
    /// every pass. Upgrade clicks only set flags, while the fabricate buttons act immediately.
    /// </summary>
    public void OnGUI()
    {
        CheckScreenSizeChange();

        // Every control below that contains the cursor sets this again.
        mouseOver = false;

        // The left panel lays rows at multiples of sliderHeight, starting with this heading at row
        // 2.
        Rect labelRectFighter = new Rect(topRightXSlid, sliderHeight * 2, sliderWidth, scrY(30));
        GUI.Label(labelRectFighter, "<b>S</b>ystem <b>E</b>nergy", style);

        // Input.mousePosition has its origin at the bottom-left while GUI rects use the top-left,
        // hence Screen.height minus y in every hover test. Each energy row shows red when
        // disabled, yellow when idle, and otherwise a bar.
        Rect rectFighterHealth = new Rect(topRightXSlid, sliderHeight * 3, sliderWidth, scrY(30));
        if (rectFighterHealth.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (!fighterRegenBool)
            GUI.Label(rectFighterHealth, " <color=red>Disabled By <i>Pilot</i></color> ", style);
        else
            if (!fighterRegenHasTask)
                GUI.Label(rectFighterHealth, "<color=yellow>Fighter Fully Healed</color>", style);
            else
            {
                // The inner group clips a full-size texture to width x power, so the bar looks
                // partly filled instead of squashed.
                GUI.BeginGroup(rectFighterHealth);
                GUI.Box(new Rect(0, 0, rectFighterHealth.width, rectFighterHealth.height), barEmpty);
                GUI.BeginGroup(new Rect(0, 0, sizeHealth.x * fighterRegenPower, sizeHealth.y));
                GUI.DrawTexture(new Rect(0, 0, sizeHealth.x, sizeHealth.y), energyBars, ScaleMode.StretchToFill);
                GUI.EndGroup();
                GUI.EndGroup();
            }
        // The toggle button sits to the right of its bar, raised by 5 reference pixels to line up
        // with it.
        Rect rectFighterHealthButton = new Rect(topRightXSlid + sliderWidth + textBumper, sliderHeight * 3 - scrY(5), buttonWidth, scrY(30));
        if (rectFighterHealthButton.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (GUI.Button(rectFighterHealthButton, "Fighter Health (1)"))
            if (fighterRegenBool)
                fighterRegenBool = false;
            else
                fighterRegenBool = true;

        // Same row layout as above, for hull repair, on row 4.
        Rect rectHealth = new Rect(topRightXSlid, sliderHeight * 4, sliderWidth, scrY(30));
        if (rectHealth.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (!healthRegenBool)
            GUI.Label(rectHealth, " <color=red>Disabled By <i>Pilot</i></color> ", style);
        else
            if (!healthRegenHasTask)
                GUI.Label(rectHealth, "<color=yellow>Ship Fully Healed</color>", style);
            else
            {
                GUI.BeginGroup(rectHealth);
                GUI.Box(new Rect(0, 0, rectHealth.width, rectHealth.height), barEmpty);
                GUI.BeginGroup(new Rect(0, 0, sizeHealth.x * healthRegenPower, sizeHealth.y));
                GUI.DrawTexture(new Rect(0, 0, sizeHealth.x, sizeHealth.y), energyBars, ScaleMode.StretchToFill);
                GUI.EndGroup();
                GUI.EndGroup();
            }
        Rect rectHealthButton = new Rect(topRightXSlid + sliderWidth + textBumper, sliderHeight * 4 - scrY(5), buttonWidth, scrY(30));
        if (rectHealthButton.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (GUI.Button(rectHealthButton, "Ship Health (2)"))
            if (healthRegenBool)
                healthRegenBool = false;
            else
                healthRegenBool = true;

        // Shield repair row, on row 5.
        Rect rectShields = new Rect(topRightXSlid, sliderHeight * 5, sliderWidth, scrY(30));
        if (rectShields.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (!shieldsRegenBool)
            GUI.Label(rectShields, " <color=red>Disabled By <i>Pilot</i></color> ", style);
        else
            if (!shieldsHasTask)
                GUI.Label(rectShields, "<color=yellow>Shields Charged</color>", style);
            else
            {
                GUI.BeginGroup(rectShields);
                GUI.Box(new Rect(0, 0, rectShields.width, rectShields.height), barEmpty);
                GUI.BeginGroup(new Rect(0, 0, sizeHealth.x * shieldsRegenPower, sizeHealth.y));
                GUI.DrawTexture(new Rect(0, 0, sizeHealth.x, sizeHealth.y), energyBars, ScaleMode.StretchToFill);
                GUI.EndGroup();
                GUI.EndGroup();
            }
        Rect rectShieldButton = new Rect(topRightXSlid + sliderWidth + textBumper, sliderHeight * 5 - scrY(5), buttonWidth, scrY(30));
        if (rectShieldButton.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (GUI.Button(rectShieldButton, "Shields (3)"))
            if (shieldsRegenBool)
                shieldsRegenBool = false;
            else
                shieldsRegenBool = true;

        // Laser ammo row, on row 6.
        Rect rectGun = new Rect(topRightXSlid, sliderHeight * 6, sliderWidth, scrY(30));
        if (rectGun.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (!gunRegenBool)
            GUI.Label(rectGun, " <color=red>Disabled By <i>Pilot</i></color> ", style);
        else
            if (!gunHasTask)
                GUI.Label(rectGun, "<color=yellow>Weapons Charged</color>", style);
            else
            {
                GUI.BeginGroup(rectGun);
                GUI.Box(new Rect(0, 0, rectGun.width, rectGun.height), barEmpty);
                GUI.BeginGroup(new Rect(0, 0, sizeHealth.x * gunRegenPower, sizeHealth.y));
                GUI.DrawTexture(new Rect(0, 0, sizeHealth.x, sizeHealth.y), energyBars, ScaleMode.StretchToFill);
                GUI.EndGroup();
                GUI.EndGroup();
            }
        Rect rectGunButton = new Rect(topRightXSlid + sliderWidth + textBumper, sliderHeight * 6 - scrY(5), buttonWidth, scrY(30));
        if (rectGunButton.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();

        if (GUI.Button(rectGunButton, "Weapons (4)"))
            if (gunRegenBool)
                gunRegenBool = false;
            else
                gunRegenBool = true;

        // The upgrade panel starts at x 1400 in reference space. Rows are placed at -10 + 40 x n
        // reference pixels: fighters on row 2, missiles 3, fabrication 4, shields 5, laser 6.
        Rect labelRectUpgrades = new Rect(topRightXUpgrade, upgradeButtonHeight, scrX(160), scrY(40));
        GUI.Label(labelRectUpgrades, "<b>S</b>ystem <b>U</b>pgrades", style);

        Rect rectUpgradeMissle = new Rect(topRightXUpgrade, scrY(-10) + (upgradeButtonHeight + buttonBumper) * 3, upgradeButtonWidth, upgradeButtonHeight);
        if (rectUpgradeMissle.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        // Once a track reaches its cap, a label replaces the button, so no further flag can be
        // set.
        if (missileUpgradeTimes < maxmissileUpgrade)
        {
            if (GUI.Button(rectUpgradeMissle, "Missiles " + colorizeMoneyBuy(missileUpgradeCost)))
                upgradeMissileFlag = true;
        }
        else
            GUI.Label(rectUpgradeMissle, "Missiles Fully Upgraded", style);

        Rect rectUpgradeFighter = new Rect(topRightXUpgrade, scrY(-10) + (upgradeButtonHeight + buttonBumper) * 2, upgradeButtonWidth, upgradeButtonHeight);
        if (rectUpgradeFighter.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (fighterUpgradeTimes < maxFighterUpgrade)
        {
            if (GUI.Button(rectUpgradeFighter, "Fighters " + colorizeMoneyBuy(fighterUpgradeCost)))
                upgradeFighterFlag = true;
        }
        else
            GUI.Label(rectUpgradeFighter, "Fighters Fully Upgraded", style);

        Rect rectUpgradeFabrication = new Rect(topRightXUpgrade, scrY(-10) + (upgradeButtonHeight + buttonBumper) * 4, upgradeButtonWidth, upgradeButtonHeight);
        if (rectUpgradeFabrication.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (fabricationUpgradeTimes < maxFabricationUpgrade)
        {
            if (GUI.Button(rectUpgradeFabrication, "Heal/Build " + colorizeMoneyBuy(fabricationUpgradeCost)))
                upgradeFabricationFlag = true;
        }
        else
            GUI.Label(rectUpgradeFabrication, "Healing Fully Upgraded", style);

        Rect rectUpgradeShield = new Rect(topRightXUpgrade, scrY(-10) + (upgradeButtonHeight + buttonBumper) * 5, upgradeButtonWidth, upgradeButtonHeight);
        if (rectUpgradeShield.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (shieldUpgradeTimes < maxShieldUpgrade)
        {
            if (GUI.Button(rectUpgradeShield, "Shield Charge " + colorizeMoneyBuy(shieldUpgradeCost)))
                upgradeShieldFlag = true;
        }
        else
            GUI.Label(rectUpgradeShield, "Shields Fully Upgraded", style);

        Rect rectUpgradeGun = new Rect(topRightXUpgrade, scrY(-10) + (upgradeButtonHeight + buttonBumper) * 6, upgradeButtonWidth, upgradeButtonHeight);
        if (rectUpgradeGun.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
            MouseOver();
        if (gunUpgraededTimes < maxGunUpgrade)
        {
            if (GUI.Button(rectUpgradeGun, "Laser Charge " + colorizeMoneyBuy(gunUpgradeCost)))
                upgradeGunFlag = true;
        }
        else
            GUI.Label(rectUpgradeGun, "Laser Fully Upgraded", style);

        if (control.droneBombGrowth)
            droneBombGrowth = true;
        else
            droneBombGrowth = false;

        // The fill width is scrX(120) x control.missileRegen, so a value of 1 fills the bar.
        Rect labelMissleBar = new Rect(posDrone2.x + scrX(20), posDrone2.y - scrY(100), scrX(40), scrY(20));
        Rect missleBar = new Rect(posDrone2.x + scrX(20), posDrone2.y - scrY(110), scrX(120), scrY(50));
        if (droneBombGrowth)
        {

            GUI.BeginGroup(missleBar);
            GUI.BeginGroup(new Rect(0, 0, scrX(120) * control.missileRegen, scrY(50)));
            GUI.DrawTexture(new Rect(0, 0, scrX(120), scrY(50)), droneBombGrowthTexture, ScaleMode.StretchToFill);
            GUI.EndGroup();
            GUI.EndGroup();
        }

        // Shown only when a slot is free and no fighter is building. The price covers every empty
        // slot: with max 6, count 2 and order 1, that is 3 x 15 = 45.
        Rect rectFabricateMissle = new Rect(topRightXUpgrade, scrY(30) + (upgradeButtonHeight + buttonBumper) * 7, upgradeButtonWidth, upgradeButtonHeight);
        if (canBuildMissles && !currentlyBuilding)
        {
            if (rectFabricateMissle.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
                MouseOver();

            if (GUI.Button(rectFabricateMissle, "Missles (g) " + colorizeMoneyBuy((int)(missleCost * (control.missileMax - control.missileOrder - control.missileCount)))))
                fabricateMissles();
        }

        // The same slot shows either build progress or the buy button, and the button only while
        // fewer than two drones exist.
        Rect rectFabricate = new Rect(topRightXUpgrade, scrY(30) + (upgradeButtonHeight + buttonBumper) * 8, upgradeButtonWidth, upgradeButtonHeight);
        if (currentlyBuilding)
        {
            GUI.Label(new Rect(topRightXUpgrade, (upgradeButtonHeight + buttonBumper) * 8, scrX(160), scrY(40)), "Building " + fighterList[typeFighterBuilding] + " Drone", style);
            GUI.BeginGroup(rectFabricate);
            GUI.Box(new Rect(0, 0, rectFabricate.width, rectFabricate.height), barEmpty);
            // The fill is upgradeButtonWidth x percentFighterBuilt, and the texture covers only
            // the top half of the slot.
            GUI.BeginGroup(new Rect(0, 0, upgradeButtonWidth * percentFighterBuilt, upgradeButtonHeight));
            GUI.DrawTexture(new Rect(0, 0, upgradeButtonWidth, upgradeButtonHeight / 2), buildingBar, ScaleMode.StretchToFill);
            GUI.EndGroup();
            GUI.EndGroup();
        }
        else
            if (control.totalDrones < 2)
            {
                if (rectFabricate.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
                    MouseOver();
                if (GUI.Button(rectFabricate, "Fighter (f) " + colorizeMoneyBuy(fighterCost)))
                    fabricateFighter();
            }

        // The bottom-left status bars use the fractions computed in Update. Value text starts 80
        // reference pixels before each bar's right edge.
        GUI.BeginGroup(new Rect(posHealth.x, posHealth.y, sizeHealth.x, sizeHealth.y));
        GUI.Box(new Rect(0, 0, sizeHealth.x, sizeHealth.y), barEmpty);
        GUI.BeginGroup(new Rect(0, 0, sizeHealth.x * healthBarDisplay, sizeHealth.y));
        GUI.DrawTexture(new Rect(0, 0, sizeHealth.x, sizeHealth.y), healthBarFull, ScaleMode.StretchToFill);
        GUI.EndGroup();
        GUI.EndGroup();
        GUI.Label(new Rect(posHealth.x + scrX(20), posHealth.y + scrY(5), scrX(50), scrY(20)), "Health", style);
        GUI.Label(new Rect(posHealth.x + (sizeHealth.x - scrX(80)), posHealth.y + scrY(5), scrX(50), scrY(20)), colorizePercentage(control.hitPoints, control.maxHP), style);

        GUI.BeginGroup(new Rect(posShields.x, posShields.y, sizeShields.x, sizeShields.y));
        GUI.Box(new Rect(0, 0, sizeShields.x, sizeShields.y), barEmpty);
        GUI.BeginGroup(new Rect(0, 0, sizeShields.x * shieldsBarDisplay, sizeShields.y));
        GUI.DrawTexture(new Rect(0, 0, sizeShields.x, sizeShields.y), shieldsBarFull, ScaleMode.StretchToFill);
        GUI.EndGroup();
        GUI.EndGroup();
        GUI.Label(new Rect(posShields.x + scrX(20), posShields.y + scrY(5), scrX(50), scrY(20)), "Shields", style);
        GUI.Label(new Rect(posShields.x + (sizeShields.x - scrX(80)), posShields.y + scrY(5), scrX(50), scrY(20)), colorizePercentage(control.shieldHP, control.maxShieldsHP), style);

        GUI.BeginGroup(new Rect(posGunAmmo.x, posGunAmmo.y, sizeGunAmmo.x, sizeGunAmmo.y));
        GUI.Box(new Rect(0, 0, sizeGunAmmo.x, sizeGunAmmo.y), barEmpty);
        GUI.BeginGroup(new Rect(0, 0, sizeGunAmmo.x * ammoBarDisplay, sizeGunAmmo.y));
        GUI.DrawTexture(new Rect(0, 0, sizeGunAmmo.x, sizeGunAmmo.y), ammoBarFull, ScaleMode.StretchToFill);
        GUI.EndGroup();
        GUI.EndGroup();
        GUI.Label(new Rect(posGunAmmo.x + scrX(20), posGunAmmo.y + scrY(5), scrX(50), scrY(20)), "Laser", style);
        GUI.Label(new Rect(posGunAmmo.x + (sizeGunAmmo.x - scrX(80)), posGunAmmo.y + scrY(5), scrX(50), scrY(20)), colorizePercentage(control.gunAmmo, control.gunAmmoMax), style);

        // A drone's bar is drawn only while that drone is docked, 30 reference pixels above its
        // base position.
        if (control.drone1Docked)
        {
            GUI.BeginGroup(new Rect(posDrone1.x, posDrone1.y - scrY(30), sizeHealth.x, sizeHealth.y));
            GUI.Box(new Rect(0, 0, sizeHealth.x, sizeHealth.y), barEmpty);
            GUI.BeginGroup(new Rect(0, 0, sizeHealth.x * (control.drone1HP / control.droneMaxHP), sizeHealth.y));
            GUI.DrawTexture(new Rect(0, 0, sizeHealth.x, sizeHealth.y), healthBarFull, ScaleMode.StretchToFill);
            GUI.EndGroup();
            GUI.EndGroup();
            GUI.Label(new Rect(posDrone1.x + scrX(20), posDrone1.y - scrY(25), scrX(50), scrY(20)), "<b>D</b>rone 1", style);
            GUI.Label(new Rect(posDrone1.x + (sizeHealth.x - scrX(80)), posDrone1.y - scrY(25), scrX(50), scrY(20)), colorizePercentage(control.drone1HP, control.droneMaxHP), style);
        }
        if (control.drone2Docked)
        {
            GUI.BeginGroup(new Rect(posDrone2.x, posDrone2.y - scrY(30), sizeHealth.x, sizeHealth.y));
            GUI.Box(new Rect(0, 0, sizeHealth.x, sizeHealth.y), barEmpty);
            GUI.BeginGroup(new Rect(0, 0, sizeHealth.x * (control.drone2HP / control.droneMaxHP), sizeHealth.y));
            GUI.DrawTexture(new Rect(0, 0, sizeHealth.x, sizeHealth.y), healthBarFull, ScaleMode.StretchToFill);
            GUI.EndGroup();
            GUI.EndGroup();
            GUI.Label(new Rect(posDrone2.x + scrX(20), posDrone2.y - scrY(25), scrX(50), scrY(20)), "<b>D</b>rone 2", style);
            GUI.Label(new Rect(posDrone2.x + (sizeHealth.x - scrX(80)), posDrone2.y - scrY(25), scrX(50), scrY(20)), colorizePercentage(control.drone2HP, control.droneMaxHP), style);
        }
        // The missile count is always shown and is coloured by count over cap.
        GUI.Label(new Rect(posDrone2.x + scrX(20), posDrone2.y - scrY(100), scrX(40), scrY(20)), "<b>M</b>issiles", style);
        GUI.Label(new Rect(posDrone2.x + (sizeHealth.x - scrX(80)), posDrone2.y - scrY(100), scrX(40), scrY(20)), colorizePercentage(control.missileCount, control.missileMax), style);

        // Rebuilt every pass from money and kill count, and drawn just above the laser bar.
        floratiteText = "<b>F</b>loratite\t<color=green>" + control.money + "</color> | <b>K</b>ills " + control.killedEnemies;
        GUI.Label(new Rect(posGunAmmo.x + scrX(20), posGunAmmo.y - scrY(30), sizeGunAmmo.x + scrX(100), sizeGunAmmo.y + scrY(200)), floratiteText, style);

        // A win freezes game time. Time.timeScale is reset before loading "Title" because it is
        // global and would stay at 0 in the next scene.
        if (control.WIN)
        {
            Time.timeScale = 0;
            int w = 140, h = 40;
            if (GUI.Button(new Rect(0.5f * (Screen.width - w), 0.5f * (Screen.height - h), w, h), "YOU WIN!"))
            {
                Time.timeScale = 1;
                Application.LoadLevel("Title");
            }
        }
    }

    /// <summary>
    /// Checks only money; callers check the drone limit and whether a build is running. Forcing the
    /// fighter system on matters because build speed is proportional to fighterRegenPower, which is
    /// 0 while that system is disabled.
    /// </summary>
    public void fabricateFighter()
    {
        if (control.money >= fighterCost)
        {
            control.money -= fighterCost;
            currentlyBuilding = true;
            timeBuilding = 0;
            typeFighterBuilding = fighterBuildTypeSelection;
            fighterRegenBool = true;
        }
    }

    /// <summary>
    /// Buys every empty slot at once, charging missleCost each and adding the whole amount to
    /// missileOrder. When no slot is free, canBuildMissles is false and nothing happens.
    /// </summary>
    public void fabricateMissles()
    {
        if (control.money >= missleCost * (control.missileMax - control.missileOrder - control.missileCount) && canBuildMissles == true)
        {
            control.money = (int)(control.money - missleCost * (control.missileMax - control.missileOrder - control.missileCount));
            control.missileOrder = (int)(control.missileOrder + (control.missileMax - control.missileOrder - control.missileCount));
        }
    }

    /// <summary>
    /// Called by every hover test in OnGUI.
    /// </summary>
    public void MouseOver() { mouseOver = true; }
}
